/*
 * Context contract extending IJNSyncCycle: holds a JNSyncService reference and adds or removes
 * entities by ulong id.
 */
using MelveRel.Runtime.Sync;
using MelveRel.Sync.Entity;
using MelveRel.Sync.Frame.Entity;
using UnityEngine;

namespace MelveRel.Sync.Frame.Entity
{
    public interface IJNContext : IJNSyncCycle
    {
        JNSyncService GetSync();
        void InitReference(JNSyncService sync);
        void AddEntity(ulong id, JNEntity entity);
        void RemoveEntity(ulong id);
        void DelayDestroy();
    }
}
