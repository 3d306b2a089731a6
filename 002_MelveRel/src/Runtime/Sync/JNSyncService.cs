using System;
using Entitas;

namespace MelveRel.Runtime.Sync;

public abstract class JNSyncService : Feature
{
    protected abstract JNBaseSystem[] AllSystems { get; }

    public abstract int DeltaTime { get; }

    /// <summary>
    /// Returns the first system assignable to T, in AllSystems order. Throws
    /// InvalidOperationException when none matches.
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
