/*
 * Base system types. SBaseSystem carries the contexts. SLogicSystem draws a sync Id from the
 * random system when sync starts. SViewSystem gives empty sync hooks together with an Execute
 * step.
 */
using Entitas;
using MelveRel.Runtime.Sync;
using MelveRel.Sync.Entity;
using MelveRel.Sync.Frame.Service;

namespace MelveRel.Sync.System {
    public class SBaseSystem : JNBaseSystem {
        public JNContexts Contexts;
    }
    
    public class SLogicSystem : SBaseSystem,IJNSyncId,IJNSyncCycle  {
        /// <summary>
        /// Zero until OnSyncStart runs.
        /// </summary>
        private ulong _id;
        public ulong Id => _id;
        
        public virtual void OnSyncStart() {
            JNRandomSystem random;
            // When this system is itself the random system, it draws its Id from itself instead of
            // looking itself up.
            if (this is JNRandomSystem self) {
                random = self;
            }
            else {
                random = GetSystem<JNRandomSystem>();
            }
            _id = random.NextId();
        }
        public virtual void OnSyncUpdate(int dt) {
        }
        public virtual void OnSyncDestroy() {
        }
    }
    
    public class SViewSystem : SBaseSystem ,IJNSyncCycle,IExecuteSystem{

        public virtual void Execute() {
           
        }
        public virtual void OnSyncStart() {
        }

        public virtual void OnSyncUpdate(int dt) {
        }

        public virtual void OnSyncDestroy() {
        }
    }
}
