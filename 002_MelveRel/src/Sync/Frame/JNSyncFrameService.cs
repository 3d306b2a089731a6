/*
 * Runs lockstep frame simulation from an ordered stream of server frames. AddFrame accepts frames
 * strictly by index, parks out-of-order ones, asks the server to fill gaps, and queues each frame
 * followed by empty filler entries. Execute drains that queue one entry per step at a pace set by
 * DyTime, and switches to a bounded catch-up loop when the queue grows long. Alongside this, it
 * collects local inputs about every half server frame and hands them to OnSendInput.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MelveRel.Runtime.Sync;
using MelveRel.Runtime.Util;
using MelveRel.Sync.Entity;
using MelveRel.Sync.System.View;
using UnityEngine;

namespace MelveRel.Sync.Frame
{
    public abstract class JNSyncFrameService : JNSyncDefaultService
    {
        /// <summary>
        /// With the defaults, 67 / 2 gives 33 ms per step, using integer division.
        /// </summary>
        public override int DeltaTime => NSyncTime/ NDivideFrame;
        public int NSyncTime => _nSyncTime;
        public int NMaxFrameBan => _nMaxFrameBan;
        public int NMaxFrameLoopBan => _nMaxFrameLoopBan;
        public int NDivideFrame => _nDivideFrame;
        public int NLocalFrame => _nLocalFrame;
        public Queue<JNFrameInfo> NFrameQueue=>_nFrameQueue;

        public bool IsStart => _isStart;
        public bool IsLoop => _isLoop;

        /// <summary>
        /// Server frame length in ms. With _nDivideFrame at 2, each server frame is simulated as
        /// two steps.
        /// </summary>
        int _nSyncTime = 67;
        /// <summary>
        /// Queue lengths at which pacing starts to speed up (above 4) and at which the delay
        /// reaches 0 (20 and above).
        /// </summary>
        int _nMaxFrameBan = 4;
        int _nMaxFrameLoopBan = 20;
        int _nDivideFrame = 2;
        
        /// <summary>
        /// Starts at -1 so the first frame accepted in order has index 0.
        /// </summary>
        private int _nLocalFrame = -1;
        
        private Queue<JNFrameInfo> _nFrameQueue = new Queue<JNFrameInfo>();
        private Dictionary<int, JNFrameInfo> _nFrameTempQueue = new Dictionary<int, JNFrameInfo>();
        private bool _isRequestServerData;
        private int dtTotal;
        private int dtInputTotal;
        private bool _isStart;
        private bool _isLoop;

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
            var t = TickTime;
            dtTotal += t;
            dtInputTotal += t;
            try
            {
                var DyT=DyTime();
                
                // Normal pacing runs at most one step per call, once enough time has built up.
                if (DyT > 0)
                {
                    _isLoop = false;
                    if (dtTotal > DyT && _nFrameQueue.Count > 0)
                    {
                        OnRunSimulate();
                        dtTotal -= DyT;
                    }

                    // With nothing queued, idle time is dropped so it cannot later release a burst
                    // of steps.
                    if (_nFrameQueue.Count <= 0)
                    {
                        dtTotal = 0 ;
                    }
                }
                else
                {
                    // Catch-up runs steps back to back while the queue stays at 20 or more, capped
                    // at 100 ms of wall time. At 19 entries DyTime is 2, and the loop ends.
                    _isLoop = true;
                    var maxTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 100;
                    while (DyTime() == 0 && (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()<maxTime))
                    {
                        OnRunSimulate();
                    }
                    
                    dtTotal = 0 ;
                }

                // Input is gathered once more than 33 ms have passed. The counter resets to 0
                // rather than subtracting, so the remainder is dropped.
                if (dtInputTotal > _nSyncTime / _nDivideFrame)
                {
                    dtInputTotal = 0;
                    OnRunInput();
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the rest of this call's work is skipped.
                Debug.LogError(e.Message);
            }
        }

        public void OnRunInput()
        {
            var input = GetInputs();
            if (input.Inputs.Count > 0)
            {
                OnSendInput(input);
            }
        }

        protected abstract JNFrameInputs GetInputs();
        protected abstract void OnSendInput(JNFrameInputs inputs);

        /// <summary>
        /// Step delay in ms with the defaults. Up to 4 queued entries gives 33. At 10, count is 6,
        /// so (16 - 6) / 16 * 33 = 20.6, giving 20. At 20 the delay is 0, and above 20 it is 0 as
        /// well.
        /// </summary>
        public int DyTime()
        {
            var nSyncTime = _nSyncTime / _nDivideFrame;
            var nTime = nSyncTime;

            if (_nFrameQueue.Count > _nMaxFrameBan)
            {
                var count = _nFrameQueue.Count - _nMaxFrameBan;
                var _count = _nMaxFrameLoopBan - _nMaxFrameBan;
                var scaleTime = (_count - count) / (float)_count * nSyncTime;

                if (count <= _count)
                {
                    nTime = (int)scaleTime;
                }
                else
                {
                    nTime = 0;
                }
            }
            else
            {
                nTime = nSyncTime;
            }

            return nTime;
        }

        public void AddFrame(JNFrameInfo frame,bool isLatestData=true)
        {
            var index = _nLocalFrame + 1;

            if (frame.Index != index)
            {
                // A frame that is not next is parked by index, and TryAdd keeps the first copy of
                // a duplicate. If the next frame was parked earlier, it is applied instead of the
                // incoming one, which stays parked.
                _nFrameTempQueue.TryAdd(frame.Index, frame);
            
                if (_nFrameTempQueue.GetValueOrDefault(index) != null)
                {
                    frame = _nFrameTempQueue.GetValueOrDefault(index);
                }
                else
                {
                    // A gap requests frames from the server starting at _nLocalFrame. Only one
                    // request is in flight at a time, and its results past the last applied frame
                    // are fed back through AddFrame. A failed request is logged and lets the next
                    // gap ask again.
                    if (_isRequestServerData == false)
                    {
                        _isRequestServerData = true;
                        OnServerData(_nLocalFrame, 0).ContinueWith(infos =>
                        {
                            foreach (var info in infos.Frames)
                            {
                                if (info.Index > _nLocalFrame )
                                {
                                    AddFrame(info,false);
                                }
                            }
                            _isRequestServerData = false;
                        }).Forget(e =>
                        {
                            _isRequestServerData = false;
                            Debug.LogError(e.Message);
                        });
                    }
                    return;
                }
            }

            // Only one frame is applied per call. A parked frame that becomes next waits for a
            // later AddFrame call.
            _nFrameTempQueue.Remove(frame.Index);
            _nLocalFrame = index;
            _nFrameQueue.Enqueue(frame);
            // Filler entries make each server frame take _nDivideFrame steps. With the defaults,
            // frame 5 becomes [frame 5, empty], two 33 ms steps for one 67 ms frame.
            for (var i = 0; i < _nDivideFrame - 1; i++)
            {
                _nFrameQueue.Enqueue(new JNFrameInfo());
            }
        }

        protected abstract UniTask<JNFrameInfos> OnServerData(int start, int end);

        protected virtual void OnRunSimulate()
        {
            Debug.Log("Run OnRunSimulate");
            // An empty queue makes this a no-op, so no Simulate runs.
            if (!NFrameQueue.TryDequeue(out var frame))
            {
                return;
            }
            
            // The frame's inputs go to the input system, whose sync update in this step decodes them.
            foreach (var input in frame.Inputs)
            {
                GetSystem<JNInputSystem>().Enqueue(input);
            }
            Simulate();
        }
    }
}
