// Stand-in for Entitas (not served here): an entity holds one component slot per component index.
using System;
using System.Collections.Generic;

namespace Entitas
{
    public class Entity : IEntity
    {
        private IComponent[] _components = Array.Empty<IComponent>();
        private bool _isEnabled;

        internal event Action<Entity> OnDestroyEntity;

        public bool isEnabled => _isEnabled;

        internal void Initialize(int totalComponents)
        {
            _components = new IComponent[totalComponents];
            _isEnabled = true;
        }

        /// <summary>
        /// Ignores index and always makes a new T; Entitas reuses one from that index's component
        /// pool when it holds one.
        /// </summary>
        public T CreateComponent<T>(int index) where T : new()
        {
            return new T();
        }

        /// <summary>
        /// Adds to a destroyed entity too; Entitas throws when a component is added to an entity
        /// that is not enabled.
        /// </summary>
        public void AddComponent(int index, IComponent component)
        {
            if (_components[index] != null)
            {
                throw new InvalidOperationException($"Entity already has a component at index {index}.");
            }

            _components[index] = component;
        }

        public void RemoveComponent(int index)
        {
            if (_components[index] == null)
            {
                throw new InvalidOperationException($"Entity has no component at index {index}.");
            }

            _components[index] = null;
        }

        /// <summary>Null when the entity has no component at this index.</summary>
        public IComponent GetComponent(int index)
        {
            return index >= 0 && index < _components.Length ? _components[index] : null;
        }

        public IComponent[] GetComponents()
        {
            var list = new List<IComponent>();
            foreach (var component in _components)
            {
                if (component != null)
                {
                    list.Add(component);
                }
            }

            return list.ToArray();
        }

        public virtual void RemoveAllComponents()
        {
            Array.Clear(_components);
        }

        /// <summary>Disables the entity, drops its components and takes it out of its context.</summary>
        public virtual void Destroy()
        {
            if (!_isEnabled)
            {
                throw new InvalidOperationException("Entity is already destroyed.");
            }

            _isEnabled = false;
            RemoveAllComponents();
            OnDestroyEntity?.Invoke(this);
            OnDestroyEntity = null;
        }
    }
}
