/*
 * State-sync client service that runs one Simulate per 66 ms of accumulated tick time and counts
 * as started once Initialize has run.
 */
using MelveRel.Runtime.Sync;
using MelveRel.Sync.Entity;

namespace MelveRel.Sync.State
{
    public class JNSStateClientService : JNSyncDefaultService
    {
        protected int dtTime;
        private bool _isStart;
        public bool IsStart => _isStart;
        public override bool IsStartGame => IsStart;

        public override int DeltaTime => 66;
        
        public override void Initialize()
        {
            base.Initialize();
            _isStart = true;
        }

        public override void Execute()
        {
            if(!IsStart)
                return;
            
            base.Execute();
            dtTime += TickTime;
            if (DeltaTime <= dtTime)
            {
                // Subtracting keeps the remainder: ticks of 40 and 40 reach 80, run one step and
                // leave 14. At most one step runs per Execute.
                dtTime -= DeltaTime;
                OnRunSimulate();
            }
        }

        public sealed override JNContexts CreateContexts()
        {
            return base.CreateContexts();
        }

        protected virtual void OnRunSimulate()
        {
            Simulate();
        }
    }
}
