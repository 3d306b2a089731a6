using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelveRel.Runtime.Util
{
    /// <summary>
    /// Runs queued actions on the engine's main thread: any thread may Enqueue, and the engine's
    /// Update runs what was queued, in order.
    /// </summary>
    public class UnityMainThreadDispatcher : MonoBehaviour
    {
        private readonly Queue<Action> _executionQueue = new Queue<Action>();

        public void Enqueue(Action action)
        {
            lock (_executionQueue)
            {
                _executionQueue.Enqueue(action);
            }
        }

        private void Update()
        {
            Action[] actions;
            lock (_executionQueue)
            {
                actions = _executionQueue.ToArray();
                _executionQueue.Clear();
            }
            foreach (var action in actions)
            {
                action.Invoke();
            }
        }
    }
}
