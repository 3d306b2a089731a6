// Stand-in for Entitas (not served here): a context creates entities and keeps the live ones.
using System;
using System.Collections.Generic;

namespace Entitas
{
    public class Context<TEntity> : IContext where TEntity : class, IEntity
    {
        private readonly int _totalComponents;
        private readonly Func<TEntity> _entityFactory;
        private readonly List<TEntity> _entities = new List<TEntity>();

        public Context(int totalComponents, int startCreationIndex, ContextInfo contextInfo,
            Func<IEntity, IAERC> aercFactory, Func<TEntity> entityFactory)
        {
            _totalComponents = totalComponents;
            _entityFactory = entityFactory;
        }

        public virtual TEntity CreateEntity()
        {
            var entity = _entityFactory();
            var baseEntity = entity as Entity;
            baseEntity?.Initialize(_totalComponents);
            _entities.Add(entity);
            if (baseEntity != null)
            {
                baseEntity.OnDestroyEntity += e => _entities.Remove(entity);
            }

            return entity;
        }

        /// <summary>A copy, so entities may be destroyed while it is walked.</summary>
        public TEntity[] GetEntities()
        {
            return _entities.ToArray();
        }
    }
}
