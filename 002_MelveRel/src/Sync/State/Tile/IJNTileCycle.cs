using MelveRel.Sync.State.Tile.Entity;

namespace MelveRel.Sync.State.Tile
{
    //瓦片服务接口
    public enum TileMasterSlaveEnum
    {
        /// <summary>
        /// Master owns and sends a tile's state; Slave only receives it.
        /// </summary>
        Master,
        Slave
    }
    /// <summary>
    /// Hooks called as an entity joins or leaves a tile, separately for leaving as slave.
    /// </summary>
    public interface IJNTileCycle
    {
        /// <summary>
        /// 进入瓦片格子
        /// </summary>
        void OnTileEnter();
        /// <summary>
        /// 退出瓦片格子
        /// </summary>
        void OnTileExit();
        /// <summary>
        /// 从格子退出
        /// </summary>
        void OnTileSlaveExit();
    }
}
