/*
 * State data contract: the client applies id-keyed byte buffers to entities, and the enum records
 * which side produces the data.
 */
using MelveRel.Sync.State.Tile;
using MelveRel.Sync.State.Tile.Entity;
using MelveRel.Sync.System.Data;
using System.Collections.Generic;
using UnityEngine;

namespace MelveRel.Sync.System.Data
{
    public interface ISStateDataSystem
    {
        int NetID { get; }

        /// <summary>
        /// 同步数据到实体上，客户端执行
        /// </summary>
        void OnInsertUBytes(Dictionary<ulong, byte[]> bytes, bool isUpdate = false);

        /// <summary>
        /// Returns buffers keyed by entity id, the same shape OnInsertUBytes accepts.
        /// </summary>
        Dictionary<ulong, byte[]> GetDataBytes();

        
    }

    //瓦片数据类型
    public enum SStateDataEnum
    {
        //只是服务器产生数据
        Server,
        //只是客户端产生数据
        Client,
        //服务器和客户端产生数据
        ServerClient
    }
}
