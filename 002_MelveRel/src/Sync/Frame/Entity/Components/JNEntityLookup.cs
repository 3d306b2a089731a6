/*
 * Maps component types to Entitas component indices for JN entities. This lookup binds only the
 * transform slot.
 */
using System;
using MelveRel.Runtime.Entitas;
using MelveRel.Sync.Entity.Component;
using MelveRel.Sync.Frame.Entity.Component.Components;
using MelveRel.Sync.System;

namespace MelveRel.Sync.Frame.Entity.Components
{
    public class JNEntityLookup:JNLookup
    {
        public int Transform { get; set; }
        
        protected override void BindIndex()
        {
            Transform=Next();
        }

        protected override void BindType(Runtime.Util.Types.KeyValue<int, Type> types)
        {
            types.Add(Transform, typeof(JNTransformComponent));
        }
        
        
        /// <summary>
        /// Resolves T's index, then casts whatever the entity holds there, giving null when that is
        /// not a T.
        /// </summary>
        public T Query<T>(Entitas.Entity entity)where T:class,Entitas.IComponent
        {
            var index = GetIndex<T>();
            return  entity.GetComponent(index) as T;
        }
    }
}
