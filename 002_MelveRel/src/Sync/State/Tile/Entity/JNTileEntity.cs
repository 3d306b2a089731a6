/*
 * Tile entity that tracks whether this server hosts it. Under any sync service other than the tile
 * server it is always host. Under the tile server, HostUpdate is called each step by JNTileContext
 * and recomputes host state from the entity's position and the server's tile bounds. It then
 * raises enter and exit hooks on the entity's tile components.
 */
using MelveRel.Sync.Entity;
using MelveRel.Sync.Frame.Entity;
using MelveRel.Sync.State.Tile.Entity.Component;
using MelveRel.Sync.System.Data;
using UnityEngine;

namespace MelveRel.Sync.State.Tile.Entity
{
    public abstract class JNTileEntity:JNEntity,IJNTileCycle,IJNTileEntity
    {
        public bool IsHost { get; set; }
        public bool IsSelfCreate { get; set; }

        public bool IsSyncSlave { get; set; }
        public bool IsSyncMaster { get; set; }
        
        private JNSSTileServerService SyncTile=>Context.GetSync() as JNSSTileServerService;

        public override void OnInit(IJNContext context,ulong id=0)
        {
            base.OnInit(context,id);
            if (Context.GetSync() is not JNSSTileServerService)
            {
                IsHost = true;
                IsSelfCreate = true;
            }
        }

        public abstract void TileSyncData(ISTileData data);
        
        public virtual void HostUpdate()
        {
            if (Context.GetSync() is not JNSSTileServerService)
                return;
            var isHost=SyncTile.IsContains(Position);
            var lastIsHost = IsHost;
            // On a slave server, entities not created locally never become host, whatever their
            // position.
            if (SyncTile.IsSlave && !IsSelfCreate)
            {
                isHost = false;
            }
            IsHost = isHost;
            if (!lastIsHost && isHost)
            {
                OnTileEnter();
            }

            // For example, on a slave server an entity that leaves the bounds gets OnTileExit and
            // then OnTileSlaveExit, while on a master it gets only OnTileExit.
            if (lastIsHost && !isHost)
            {
                OnTileExit();
                if (SyncTile.IsSlave)
                {
                    OnTileSlaveExit();
                }
            }
        }

        public virtual void OnTileEnter()
        {
            foreach (var component in GetComponents())
            {
                (component as JNTileComponent)?.OnTileEnter();
            }
        }

        public virtual void OnTileExit()
        {
            foreach (var component in GetComponents())
            {
                (component as JNTileComponent)?.OnTileExit();
            }
        }

        public virtual void OnTileSlaveExit()
        {
            foreach (var component in GetComponents())
            {
                (component as JNTileComponent)?.OnTileSlaveExit();
            }
        }
        
        
    }
}
