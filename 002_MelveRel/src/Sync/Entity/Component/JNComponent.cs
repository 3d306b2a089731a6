/*
 * Base for components attached to JN entities. JNEntity calls OnInit with the owner before adding
 * the component, so GetSystem can reach the owner's sync service, and then drives the empty
 * lifecycle hooks.
 */
using Entitas;
using MelveRel.Sync.System;
namespace MelveRel.Sync.Entity.Component
{
    public class JNComponent: IComponent, IJNSyncCycle
    {
        public IJNEntity Entity;

        public void OnInit(IJNEntity entity)
        {
            Entity = entity;
        }

        public T GetSystem<T>() where T : SLogicSystem
        {
            return Entity.GetContext().GetSync().GetSystem<T>();
        }

        public virtual void OnSyncStart()
        {

        }

        public virtual void OnSyncUpdate(int dt)
        {

        }

        public virtual void OnSyncDestroy()
        {

        }
    }
}
