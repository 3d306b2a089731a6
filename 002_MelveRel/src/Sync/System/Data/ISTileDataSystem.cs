/*
 * Tile data queries that return entity byte buffers keyed by ulong id, optionally narrowed by a
 * JNTileEntity predicate.
 */
using MelveRel.Sync.State.Tile.Entity;
using System;
using System.Collections.Generic;

namespace MelveRel.Sync.System.Data
{
    //瓦片数据系统
    public interface ISTileDataSystem
    {
        void ClearTileData(int index);
        /// <summary> 获取实体缓冲数据缓冲数据 主机 </summary>
        Dictionary<ulong, byte[]> GetHostDataBytes(Func<JNTileEntity, bool> filter = null);
        /// <summary> 获取实体缓冲数据缓冲数据 主机，且身上实体中不包含IJNSlaveEntity </summary>
        Dictionary<ulong, byte[]> GetHostDataBytesFilterSlave(Func<JNTileEntity, bool> filter = null);
        /// <summary>
        /// Same result shape as the host queries, but limited to one tile index.
        /// </summary>
        Dictionary<ulong, byte[]> GetTileDataBytes(int index, Func<JNTileEntity, bool> filter = null);
    }
}
