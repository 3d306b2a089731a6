using MelveRel.Sync.System.Data;

namespace MelveRel.Sync.State.Tile.Entity
{
    /// <summary>
    /// Host, master and slave flags are separate settable bools, so one entity may hold several.
    /// </summary>
    public interface IJNTileEntity
    {
        /// <summary>
        /// 是否是主机
        /// </summary>
        bool IsHost { get; set; }
        /// <summary>
        /// 同步从
        /// </summary>
        bool IsSyncSlave { get; set; }
        /// <summary>
        /// 同步主
        /// </summary>
        bool IsSyncMaster { get; set; }
        /// <summary>
        /// Applies tile data received for this entity.
        /// </summary>
        void TileSyncData(ISTileData data);
    }
}
