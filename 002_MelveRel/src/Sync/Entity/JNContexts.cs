/*
 * Groups the contexts of one sync service and steps them together. Subclasses supply allContexts.
 * InitReference hands the service to each context and must run before Simulate, which reads
 * Sync.DeltaTime.
 */
using System;
using Entitas;
using MelveRel.Runtime.Sync;
using MelveRel.Sync.Frame.Entity;

namespace MelveRel.Sync.Entity
{
    public class JNContexts:IContexts
    {
        public JNSyncService Sync;
        public virtual IContext[] allContexts { get{return Array.Empty<IContext>();} }

        public JNContexts()
        {
            for (var i = 0; i < allContexts.Length; i++)
            {
                (allContexts[i] as IJNContext)?.OnSyncStart();
            }
        }

        public virtual void Simulate()
        {
            for (var i = 0; i < allContexts.Length; i++)
            {
                (allContexts[i] as IJNContext)?.OnSyncUpdate(Sync.DeltaTime);
            }
            
            // This is a second pass, so every context finishes its update before any flagged
            // entity is destroyed, including entities flagged by a context updated later in the
            // same step.
            for (var i = 0; i < allContexts.Length; i++)
            {
                (allContexts[i] as IJNContext)?.DelayDestroy();
            }
        }

        /// <summary>
        /// Returns the first context assignable to T.
        /// </summary>
        public T GetContext<T>() where T : IContext
        {
            for (var i = 0; i < allContexts.Length; i++)
            {
                if (allContexts[i] is T context)
                {
                    return context;
                }
            }

            throw new InvalidOperationException("No context of type " +
                                                typeof(T).Name + " was found.");
        }
        
        public void InitReference(JNSyncService sync)
        {
            Sync = sync;
            foreach (var context in allContexts)
            {
                (context as IJNContext)?.InitReference(sync);
            }
        } 
    }

}
