/*
 * Scene singleton that owns the systems passed to Init. Init awaits each system's OnInit one after
 * another in array order, skipping nulls. Close calls OnClose on each non-null system. Close runs
 * on application quit and again when the singleton is destroyed.
 */
using Cysharp.Threading.Tasks;
using MelveRel.Runtime.System;
using MelveRel.Runtime.Util;

namespace MelveRel.Runtime
{
    public class JNetGame : SingletonScene<JNetGame>
    {
        SystemBase[] _systems;
        public async UniTask Init(SystemBase[] systems)
        {
            _systems = systems;
            foreach (var system in _systems)
            {
                if (system != null)
                {
                    await system.OnInit();
                }
            }
        }

        public void Close()
        {
            if (_systems != null)
            {
                foreach (var item in _systems)
                {
                    item?.OnClose();
                }
            }
        }
        private void OnApplicationQuit()
        {
            Close();
        }
        protected override void OnDispose()
        {
            Close();
        }
    }
}
