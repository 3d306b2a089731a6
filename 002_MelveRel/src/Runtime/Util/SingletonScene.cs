using UnityEngine;

namespace MelveRel.Runtime.Util
{
    /// <summary>
    /// Scene singleton: the first Instance makes a GameObject carrying T. When the engine destroys
    /// it, OnDispose runs and the next Instance makes a new one.
    /// </summary>
    public class SingletonScene<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static readonly object _lock = new object();
        private static T _instance;

        public static T Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    return _instance;
                }
            }
        }

        protected virtual void OnDispose()
        {
        }

        private void OnDestroy()
        {
            lock (_lock)
            {
                if (_instance == this)
                {
                    _instance = null;
                }
            }
            OnDispose();
        }
    }
}
