/*
 * Component base with tile host hooks, which JNTileEntity calls when its host state changes.
 * IsHost is false and TileEntity is null when the owner is not a tile entity.
 */
using MelveRel.Sync.Entity.Component;
using MelveRel.Sync.System;
using MelveRel.Sync.System.Data;

namespace MelveRel.Sync.State.Tile.Entity.Component
{
    public class JNTileComponent:JNComponent,IJNTileCycle
    {
        public bool IsHost=> Entity is IJNTileEntity { IsHost: true };
        public IJNTileEntity TileEntity => Entity as IJNTileEntity;

        public virtual void OnTileEnter()
        {
            
        }

        public virtual void OnTileExit()
        {
        }

        public virtual void OnTileSlaveExit()
        {
        }
    }
}
