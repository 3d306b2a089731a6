/*
 * Feature that records added systems implementing IJNSyncCycle in add order, and finds systems by
 * type among the subclass's AllSystems.
 */
using System;
using System.Collections.Generic;
using Entitas;
using MelveRel.Sync;

namespace MelveRel.Runtime.Sync;

public abstract class JNSyncService : Feature
{
    protected abstract JNBaseSystem[] AllSystems { get; }

    public abstract int DeltaTime { get; }

    /// <summary>
    /// Every added system that takes part in the sync cycle, in add order.
    /// </summary>
    protected readonly List<IJNSyncCycle> _syncSystems = new List<IJNSyncCycle>();

    public override Systems Add(ISystem system)
    {
        if (system is IJNSyncCycle syncSystem)
        {
            _syncSystems.Add(syncSystem);
        }

        return base.Add(system);
    }

    /// <summary>
    /// Returns the first match in AllSystems order, so an instance of a derived type also answers a
    /// request for its base type. Throws if nothing matches.
    /// </summary>
    public T GetSystem<T>() where T : JNBaseSystem
    {
        foreach (var jnBaseSystem in AllSystems)
        {
            if (jnBaseSystem is T re)
            {
                return re;
            }
        }

        throw new InvalidOperationException("No Service of type " + typeof(T).Name + " was found.");
    }
}
