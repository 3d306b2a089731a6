/*
 * Server counterpart of the state client service, with the same 66 ms fixed step, started by
 * Initialize, and OnRunSimulate as the override point for each step.
 */
using MelveRel.Runtime.Sync;

namespace MelveRel.Sync.State
{
    public class JNSStateServerService : JNSyncDefaultService
    {
        protected int dtTime;
        private bool _isStart;
        public override int DeltaTime => 66;

        public bool IsStart => _isStart;
        public override bool IsStartGame => _isStart;
        

        public override void Initialize()
        {
            base.Initialize();
            _isStart = true;
        }

        public override void Execute()
        {
            if (!IsStart)
            {
                return;
            }

            base.Execute();
            dtTime += TickTime;
            // At most one step runs per Execute, and a longer tick leaves its excess in dtTime for
            // later calls.
            if (DeltaTime <= dtTime)
            {
                dtTime -= DeltaTime;
                OnRunSimulate();
            }
        }

        protected virtual void OnRunSimulate()
        {
            Simulate();
        }
    }
}
