/*
 * Entitas context for JN entities that also keeps an id-to-entity dictionary and builds every
 * entity through a fixed pipeline. CreateEntity takes an entity and gives it the context's shared
 * lookup, runs OnInit to assign an id and register it, and adds the transform component. Only then
 * does it call OnSyncStart, so start logic can read Position. Subclasses change single steps by
 * overriding the Bind methods.
 */
using System;
using System.Collections.Generic;
using Entitas;
using MelveRel.Runtime.Sync;
using MelveRel.Sync.Entity;
using MelveRel.Sync.Entity.Component;
using MelveRel.Sync.Frame.Entity.Component.Components;
using MelveRel.Sync.Frame.Entity.Components;
using MelveRel.Sync.System;

namespace MelveRel.Sync.Frame.Entity
{
    public abstract class JNContext<T> : Context<T>,IJNContext,IJNSyncCycle where T:JNEntity,new()
    {
        public JNSyncService Sync { get; private set; }
        
        public Dictionary<ulong, T> Entities = new Dictionary<ulong, T>();
        public JNEntityLookup CLookup; 

        protected T NewEntity()
        {
            var entity = base.CreateEntity();
            entity.CLookup = CLookup;
            return entity;
        }

        protected virtual T BindInitialize(T entity)
        {
            entity.OnInit(this);
            return entity;
        }
        
        protected virtual T BindComponent(T entity)
        {
            entity.AddComponent<JNTransformComponent>();
            return entity;
        }

        protected virtual T BindLifeCycle(T entity)
        {
            entity.OnSyncStart();
            return entity;
        }

        public override T CreateEntity()
        {
            var entity = NewEntity();
            BindInitialize(entity);
            BindComponent(entity);
            BindLifeCycle(entity);
            return entity;
        }

        public JNSyncService GetSync()
        {
            return Sync;
        }

        public void InitReference(JNSyncService sync)
        {
            Sync = sync;
        }

        public T Query(ulong id)
        {
            // Gives null for an unknown id.
            Entities.TryGetValue(id,out var entity);
            return entity;
        }

        public void AddEntity(ulong id,JNEntity entity)
        {
            // An entity that is not a T is stored as null under its id.
            Entities[id] = entity as T;
        }
        
        public void RemoveEntity(ulong id)
        {
            Entities.Remove(id);
        }

        public T0 GetService<T0>() where T0 : SLogicSystem
        {
            return Sync.GetSystem<T0>();
        }

        /// <summary>
        /// Builds a throwaway entity only to size the context by its lookup's component count.
        /// </summary>
        public JNContext():this(new T().NewCLookup().Count, () => new T())
        {
        }

        public JNContext(int totalComponents, Func<T> entityFactory) : this(totalComponents, 0,
            null, null, entityFactory)
        {
            
        }

        public JNContext(int totalComponents, int startCreationIndex, ContextInfo contextInfo,
            Func<IEntity, IAERC> aercFactory, Func<T> entityFactory) : base(totalComponents, startCreationIndex, contextInfo,
            aercFactory, entityFactory)
        {
            // There is one lookup per context, shared by every entity it creates through
            // NewEntity.
            CLookup = new T().NewCLookup();
        }
        public void DelayDestroy()
        {
            // Entitas hands back a cached array, so destroying entities inside the loop does not
            // disturb iteration.
            foreach (var entity in GetEntities())
            {
                if (entity.IsDelayDestroy)
                {
                    entity.Destroy();
                }
            }
        }

        public virtual void OnSyncStart()
        {
            
        }

        public virtual void OnSyncUpdate(int dt)
        {
            foreach (var entity in GetEntities())
            {
                // Destroyed entities report isEnabled false and are skipped.
                if(entity.isEnabled)
                    entity.OnSyncUpdate(dt);
            }
        }

        public virtual void OnSyncDestroy()
        {
            
        }
    }
}
