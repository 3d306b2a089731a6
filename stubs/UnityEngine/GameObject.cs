// Stand-in for the Unity engine (UnityEngine): a named scene object holding its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        /// <summary>
        /// Unlike Unity, no Transform is added here.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.name = name;
            _components.Add(component);
            return component;
        }
    }
}
