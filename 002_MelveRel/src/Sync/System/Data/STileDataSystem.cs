/*
 * Extends the state data system to tile sync, where items mirror entities in a JNTileContext.
 * Snapshots are built from context entities. Received packets update Data and, on a server, are
 * pushed into the context by destroying, updating or creating entities. Under a tile server
 * service, a master only reports entities it hosts. Outgoing packets go to an all-data hook and,
 * on a master, are also split into master and slave hooks by entity flags. Helpers read or clear
 * the items of one tile, matched by the tile index of each item's position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MelveRel.Math;
using MelveRel.Sync.System.Data;
using MelveRel.Sync.State.Tile;
using MelveRel.Sync.State.Tile.Entity;

namespace MelveRel.Sync.System.Data {
    public abstract class ISTileData : ISStateData{
        /// <summary>
        /// Set by BindEntity, which also copies the entity's Id so the item and its entity share
        /// one key.
        /// </summary>
        public JNTileEntity Entity;
        public abstract LVector3 GetDataPosition();

        public virtual void BindEntity(JNTileEntity entity) {
            Entity = entity;
            Id = entity.Id;
        }

        /// <summary>
        /// When set, the next tile server update queues this item's full bytes once and clears the
        /// flag.
        /// </summary>
        public bool IsActiveSyncOnce = false;
    }
    /// <summary>
    /// 局部状态数据系统
    /// </summary>
    public abstract class STileDataSystem<T,E> : SStateDataSystem<T> , ISTileDataSystem where T : ISTileData,new() where E : JNTileEntity, new()
    {
        public abstract JNTileContext<E> NodeContext { get; }
        
        public abstract void OnSendAllData(Dictionary<ulong, byte[]> bytes);

        /// <summary>
        /// Null when Sync is not a tile server service; then IsMaster and IsSlave are both false.
        /// </summary>
        public JNSSTileServerService TileSync => Sync as JNSSTileServerService;
        public bool IsMaster => TileSync != null && TileSync.IsMaster;
        public bool IsSlave => TileSync != null && TileSync.IsSlave;

        protected STileDataSystem(SStateDataEnum type) : base(type) {
            
        }

        /// <summary>
        /// A master, or a server outside tile sync (where every entity is host), reports only the
        /// entities it hosts, while a slave reports every entity in its context. Each item takes its
        /// Id from the bound entity.
        /// </summary>
        public override ConcurrentDictionary<ulong, T> GetLatest(){
            var da = new ConcurrentDictionary<ulong, T>();
            E[] hentity =  null;
            if (!IsSlave) {
                hentity = NodeContext.GetHostEntities();
            }
            else {
                hentity = NodeContext.GetEntities();            
            }
            foreach (var child in hentity) {
                var cd = new T();
                cd.BindEntity(child);
                da[child.Id] =cd;    
            }
            return da;
        }

        public override void OnUByteUpdate(Dictionary<ulong, byte[]> bytes) {
            base.OnUByteUpdate(bytes);
            // Only a server mirrors received packets into its entity context; a client only
            // updates Data.
            if (isServer) {
                OnDataSyncContext(bytes);
            }
        }
        public override void OnSyncUpdate(int dt) {
            // Outside tile server sync the base update runs, and it deletes ids by their absence
            // from the snapshot.
            if (!(Sync is JNSSTileServerService)) {
                base.OnSyncUpdate(dt);
                return;
            }
            while (WaitUBytes.Count > 0) {
                OnUByteUpdate(WaitUBytes.Dequeue());
            }
            if (isServer) {
                var data = GetLatest();
                foreach (var id in data.Keys) {
                    if (Data.ContainsKey(id)) {
                        Update(data[id]);
                    }
                    else {
                        Add(data[id]);
                    }
                }
                foreach (var child in  Data) {
                    // Deletion is decided by the context, not by GetLatest. An Id is dropped only
                    // when its entity cannot be found, so on a master the non-host entities left
                    // out of the snapshot stay in Data.
                    if (NodeContext.Query(child.Key) == null) {
                        Delete(child.Key);
                    }
                    // Set by OnDataSyncContext on a slave for entities it has just received.
                    if (child.Value.IsActiveSyncOnce) {
                        child.Value.IsActiveSyncOnce = false;
                        UBytes[child.Key] = child.Value.GetByte();
                    }
                }
                if (UBytes.Count > 0) {
                    // Own packets update Data only: pushed into the context, they would mark a
                    // slave's entities for a whole resend again, every tick.
                    base.OnUByteUpdate(UBytes);
                    OnSendUBytes(UBytes);
                    UBytes.Clear();
                }
            }
        }
        
        public override void OnSendUBytes(Dictionary<ulong, byte[]> bytes) {
            // Filled only on a master; on other roles both stay empty, yet the master and slave
            // hooks are still called.
            Dictionary<ulong, byte[]> master = new Dictionary<ulong, byte[]>();
            Dictionary<ulong, byte[]> slave = new Dictionary<ulong, byte[]>();
            foreach (var child in bytes) {
                var ca = NodeContext.Query(child.Key);
                if (IsMaster) {
                    if (ca != null && ca.IsSyncMaster) {
                        master[child.Key] = child.Value;
                    }
                    if (ca != null && ca.IsSyncSlave) {
                        slave[child.Key] = child.Value;
                    }
                    else if (child.Value == SDByteOperate.Delete) {
                        // Matches the marker by reference, which holds because Delete stores the
                        // shared SDByteOperate.Delete array. This lets a delete reach the slave
                        // channel after its entity is gone.
                        slave[child.Key] = child.Value;
                    }
                }
            }
            // Every packet goes out through OnSendAllData. On a master, packets for entities
            // flagged IsSyncMaster are also sent on the master channel, and packets for entities
            // flagged IsSyncSlave, and deletes, on the slave channel.
            OnSendAllData(bytes);
            OnSendMasterData(master);
            OnSendSlaveData(slave);
        }
        
        public virtual void OnSendMasterData(Dictionary<ulong, byte[]> bytes) {
        }
        public virtual void OnSendSlaveData(Dictionary<ulong, byte[]> bytes) {
        }
        protected virtual void OnDataSyncContext(Dictionary<ulong, byte[]> bytes = null) {
            // A working copy. Entries are removed as they match existing entities, so what remains
            // is data that has no entity yet.
            var data = new Dictionary<ulong, T>(Data);
            if (bytes != null) {
                foreach (var child in bytes) {
                    // Entities of deleted ids are destroyed first. base.OnUByteUpdate has already
                    // removed those ids from Data, so the copy does not hold them.
                    if (SDByteOperate.IsDelete(child.Value)) {
                        var c = NodeContext.Query(child.Key);
                        if (c != null) {
                            c.Destroy();
                        }
                    }
                }
            }
            foreach (var child in NodeContext.GetEntities()) {
                if (data.Remove(child.Id, out var ch)) {
                    // Host entities keep their own state; only non-host entities take the received
                    // data.
                    if (!child.IsHost) {
                        child.TileSyncData(ch);    
                        if (IsSlave) {
                            ch.IsActiveSyncOnce = true;
                        }
                    }
                }
            }
            foreach (var child in data) {
                // Leftover ids get a new entity, and a null result is skipped. On a slave the
                // entity is flagged IsSyncSlave and the item is marked for one full resend. The
                // entity then takes the data, runs HostUpdate and is bound to the item.
                var en = NodeContext.TileSyncCreate(child.Key);
                if (en != null) {
                    if (IsSlave) {
                        en.IsSyncSlave = true;
                        if (IsSlave) {
                            child.Value.IsActiveSyncOnce = true;
                        }
                    }
                    en?.TileSyncData(child.Value);
                    en?.HostUpdate();
                    child.Value.BindEntity(en);
                }
            }
        }
        public override void Update(T data) {
            var entity = NodeContext.Query( data.Id);
            // On a master, changes for entities it cannot find or does not host are dropped; other
            // roles pass every change through.
            if (IsMaster && (entity == null || !entity.IsHost)) {
                return;
            }
            base.Update(data);
        }

        public override void Add(T data) {
            var entity = NodeContext.Query( data.Id);
            if (IsMaster && (entity == null || !entity.IsHost)) {
                return;
            }
            base.Add(data);
        }
        
        /// <summary>
        /// The tile index comes from whichever tile service Sync is. If it is neither, the key
        /// stays -1, and only a tileId of -1 matches.
        /// </summary>
        public bool IsTileInside(int tileId, T data) {
            var key = -1;
            JNSSTileClientService cclient = Sync as JNSSTileClientService;
            if (cclient != null) {
                key = cclient.GetTileIndex(data.GetDataPosition());
            }
            JNSSTileServerService cserver = Sync as JNSSTileServerService;
            if (cserver != null) {
                key = cserver.GetTileIndex(data.GetDataPosition());
            }
            return key == tileId;
        }
        public void ClearTileData(int index) {
            lock (Data) {
                // Ids are collected first and removed after the loop; each removal also destroys
                // the bound entity, if any.
                List<ulong> child = new List<ulong>();
                foreach (var ca in Data) {
                    if (IsTileInside(index, ca.Value)) {
                        child.Add(ca.Key);
                    }
                }
                child.ForEach((id =>  {
                    Data[id].Entity?.Destroy();
                    Data.Remove(id ,out T ca);
                }));
            }
        }
        
        /// <summary>
        /// Host items whose entity is flagged IsSyncSlave and also passes the caller's filter; a
        /// null filter accepts all.
        /// </summary>
        public Dictionary<ulong, byte[]> GetHostDataBytesFilterSlave(Func<JNTileEntity,bool> filter = null) {
            if (filter == null) {
                filter = entity => true;
            }
            return GetHostDataBytes(entity => entity.IsSyncSlave && filter(entity));
        }
        
        /// <summary>
        /// Full bytes of items whose entity exists, is host and passes the filter.
        /// </summary>
        public Dictionary<ulong, byte[]> GetHostDataBytes(Func<JNTileEntity,bool> filter = null) {
            if (filter == null) {
                filter = entity => true;
            }
            Dictionary<ulong, byte[]> data = new Dictionary<ulong, byte[]>();
            lock (Data) {
                foreach (var child in Data) {
                    var entity = NodeContext.Query(child.Key);
                    if (entity != null && entity.IsHost) {
                        if(filter(entity)) {
                            data[child.Key] = child.Value.GetByte();
                        }
                    }
                }
            }
            return data;
        }
        
        /// <summary>
        /// Full bytes of items located in the given tile. The filter gets the Query result, which
        /// is null for an Id without an entity.
        /// </summary>
        public Dictionary<ulong, byte[]> GetTileDataBytes(int index ,Func<JNTileEntity,bool> filter = null) {
            if (filter == null) {
                filter = entity => true;
            }
            Dictionary<ulong, byte[]> data = new Dictionary<ulong, byte[]>();
            lock (Data) {
                foreach (var child in Data) {
                    var entity = NodeContext.Query(child.Key);
                    if (IsTileInside(index, child.Value) && filter(entity)) {
                        data[child.Key] = child.Value.GetByte();
                    }
                }
            }
            return data;
        }
    }
}
