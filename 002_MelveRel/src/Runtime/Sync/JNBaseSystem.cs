/*
 * Sync system base whose GetSystem forwards to its assigned Sync service.
 */
using Entitas;

namespace MelveRel.Runtime.Sync;

public abstract class JNBaseSystem : ISystem
{
    public JNSyncService Sync;

    public T GetSystem<T>() where T : JNBaseSystem
    {
        return Sync.GetSystem<T>();
    }
}
