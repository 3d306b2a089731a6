/*
 * Base entity for the sync layer, built on Entitas entities. OnInit gives an entity an id and a
 * place in its context's id dictionary. It reaches systems through the context's sync service and
 * finds components through the context's shared JNEntityLookup. Component add, remove and update
 * calls are forwarded to JNComponent hooks, and destruction is either immediate through Destroy or
 * deferred through DelayDestroy until the context's end-of-step pass.
 */
using System;
using Entitas;
using MelveRel.Sync.Entity.Component;
using MelveRel.Sync.Frame.Entity;
using MelveRel.Sync.Frame.Entity.Components;
using MelveRel.Sync.Frame.Entity.Component.Components;
using MelveRel.Sync.Frame.Service;
using MelveRel.Sync.System;
using MelveRel.Math;
namespace MelveRel.Sync.Entity
{
    public abstract class JNEntity : Entitas.Entity, IJNEntity, IJNSyncCycle,IJNSyncId, IComparable
    {
        /// <summary>
        /// Lets a context build a component lookup, and learn its component count, without an
        /// existing entity.
        /// </summary>
        public abstract JNEntityLookup NewCLookup();

        private ulong _id; 
        public ulong Id => _id;
        public IJNContext Context { get; private set; }
        public JNEntityLookup CLookup { get; set; }
        public JNTransformComponent Transform=> CLookup.Query<JNTransformComponent>(this);
        public LVector3 Position => Transform.Position;
        public bool IsDelayDestroy { get; private set; }

        public virtual void OnInit(IJNContext context,ulong id=0)
        {
            Context = context;
            _id = id;
            // Id 0 means none was given, so a fresh one comes from JNRandomSystem, which needs the
            // Context assigned just above.
            if (_id <= 0)
            {
                _id= this.GetSystem<JNRandomSystem>().NextId();
            }

            Context.AddEntity(Id, this);
        }

        public T GetSystem<T>() where T : SLogicSystem
        {
            return Context.GetSync().GetSystem<T>();
        }

        public T GetComponent<T>() where T : JNComponent
        {
            return CLookup.Query<T>(this);
        }

        public JNComponent AddComponent<T>() where T : JNComponent, new()
        {
            var index = CLookup.GetIndex<T>();
            // OnInit runs before the component is attached, so the owner is already set when
            // Entitas raises its add event. OnSyncStart runs only once the component is attached.
            var component = this.CreateComponent<T>(index);
            component.OnInit(this);
            AddComponent(index, component);
            component.OnSyncStart();
            return component;
        }

        public void RemoveComponent<T>() where T : JNComponent, new()
        {
            var index = CLookup.GetIndex<T>();
            // The hook runs while the component is still attached, since Query looks it up by
            // index.
            CLookup.Query<T>(this).OnSyncDestroy();
            RemoveComponent(index);
        }
        
        public override void RemoveAllComponents()
        {
            foreach (var component in GetComponents())
            {
                (component as JNComponent)?.OnSyncDestroy();
            }
            base.RemoveAllComponents();
        }

        public int CompareTo(object obj)
        {
            if (obj is IJNEntity entry)
            {
                return Id.CompareTo(entry.Id);
            }

            // Anything that is not an entity sorts after every entity.
            return 1;
        }

        public IJNContext GetContext()
        {
            return Context;
        }

        public override void Destroy()
        {
            // Unregistering comes first because OnSyncDestroy resets the id to 0, after which
            // RemoveEntity would miss the entry.
            Context.RemoveEntity(Id);
            OnSyncDestroy();
            RemoveAllComponents();
            base.Destroy();
        }

        public void DelayDestroy()
        {
            IsDelayDestroy = true;
        }

        public virtual void OnSyncStart()
        {

        }
        
        public virtual void OnSyncUpdate(int dt)
        {
            foreach (var component in GetComponents())
            {
                (component as JNComponent)?.OnSyncUpdate(dt);
            }
        }

        public virtual void OnSyncDestroy()
        {
            _id = 0;
            IsDelayDestroy = false;
        }
    }
}
