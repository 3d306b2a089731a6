/*
 * The sync data layer's base types. A data system keeps a concurrent map from item Id to item. A
 * state data system turns changes between that map and the latest snapshot into per-Id byte
 * packets. Each packet is the item's full bytes, a difference, or the one-element delete marker.
 * On each sync update a state system first applies queued incoming packets. When it acts as a
 * server, it then diffs GetLatest() against Data, applies the resulting packets to itself and
 * passes them to OnSendUBytes.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using MelveRel.Math;
using MelveRel.Runtime.Sync;
using MelveRel.Sync.Frame.Service;
using UnityEngine;

namespace MelveRel.Sync.System.Data {

    public abstract class SFrameDataSystem<T> :SDataSystem<T> where T : ISData,new(){

        public override void OnSyncUpdate(int dt) {
            // Replaces the whole map every tick. The base GetLatest returns an empty map, so a
            // subclass that does not override it ends each update with no data.
            Data = this.GetLatest();
        }
    }

    public static class SDByteOperate{
        public static readonly byte[] Delete = new byte[1];

        public static bool IsDelete(byte[] value){
            // Compares by content rather than by reference, so a marker that was copied or
            // received from elsewhere still counts as a delete.
            return value.Length == 1 && value[0] == Delete[0];
        }
    }
}

namespace MelveRel.Sync.System {

    public abstract class SDataSystem<T> : SDataSystemBase where T : ISData, new() {
        
        
        /// <summary>
        /// Zero until OnSyncStart draws it from the random system.
        /// </summary>
        public ulong Id { get; private set; }
        public JNRandomSystem  Random => this.GetSystem<JNRandomSystem>();

        public ConcurrentDictionary<ulong, T> Data = new ConcurrentDictionary<ulong, T>();

        /// <summary>
        /// An array copy of the values at the moment of the call; later changes to Data do not show
        /// in it.
        /// </summary>
        public virtual T[] Datas => Data.Values.ToArray();

        public override void OnSyncStart() {
            Id = Random.NextId();
        }
        
        public virtual ConcurrentDictionary<ulong, T> GetLatest() {
            return new ConcurrentDictionary<ulong, T>();
        }
    }
    
     public abstract class ISData : IJNSyncId{
        public ulong Id { get; set; }
        public abstract bool IsEquals(ISData data);
    }
    public abstract class SDataSystemBase : SBaseSystem, IJNSyncCycle {
        public abstract void OnSyncStart();

        public abstract void OnSyncUpdate(int dt);

        public virtual void OnSyncDestroy() {
        }
    }   
}

namespace MelveRel.Sync.System.Data {
    
    /// <summary>
    /// UByte must accept both the full bytes from GetByte and the differences from
    /// GetByteDifference. An empty difference means nothing changed, because Update skips packets
    /// of length zero.
    /// </summary>
    public abstract class ISStateData : ISData{
        public abstract byte[] GetByte();
        public abstract byte[] GetByteDifference(ISData diffValue = null);
        public abstract void UByte(byte[] bytes);
    }

    public abstract class SStateDataSystem<T> : SDataSystem<T> ,ISStateDataSystem where T : ISStateData, new() {
        
        public SStateDataEnum Type;
        
        /// <summary>
        /// Outgoing packets built during one server update, one per Id; a later write for the same
        /// Id in the same tick overwrites the earlier one.
        /// </summary>
        protected Dictionary<ulong, byte[]> UBytes = new Dictionary<ulong, byte[]>();
        /// <summary>
        /// Incoming batches from OnInsertUBytes, applied in arrival order at the start of the next
        /// update.
        /// </summary>
        protected Queue<Dictionary<ulong, byte[]>> WaitUBytes = new Queue<Dictionary<ulong, byte[]>>();
        public bool isServer => Type == SStateDataEnum.ServerClient || Type == SStateDataEnum.Server;
        public bool isClient => Type == SStateDataEnum.ServerClient || Type == SStateDataEnum.Client;

        public abstract int NetID { get; }
        protected SStateDataSystem(SStateDataEnum type) {
            Type = type;
        }

        public override void OnSyncUpdate(int dt) {
            // Draining incoming packets first means the server diff below compares against state
            // that already includes what was received.
            while (WaitUBytes.Count > 0) {
                OnUByteUpdate(WaitUBytes.Dequeue());
            }
            // Ids in the snapshot and in Data get Update, new ids get Add, and ids that have left
            // the snapshot get Delete. For example, Data {1,2} and snapshot {2,3} give Update(2),
            // Add(3) and Delete(1).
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
                    if (!data.ContainsKey(child.Key)) {
                        Delete(child.Key);
                    }
                }
                if (UBytes.Count > 0) {
                    // Applying its own packets keeps Data equal to what was sent, so the next
                    // tick's diff starts from there.
                    OnUByteUpdate(UBytes);
                    OnSendUBytes(UBytes);
                    UBytes.Clear();
                }
            }
        }

        /// <summary>
        /// With isUpdate the batch is applied at once on the caller's thread; otherwise it waits
        /// for the next OnSyncUpdate. A null batch is logged and dropped.
        /// </summary>
        public void OnInsertUBytes(Dictionary<ulong, byte[]> bytes,bool isUpdate = false){
            if (bytes != null) {
                if (isUpdate) {
                    OnUByteUpdate(bytes);
                }
                else {
                    WaitUBytes.Enqueue(bytes);
                }
            }
            else {
                Debug.Log("有数据是空");
            }
        }

        public Dictionary<ulong, byte[]> GetDataBytes() {
            Dictionary<ulong, byte[]> data = new Dictionary<ulong, byte[]>();
            foreach (var child in Data) {
                data[child.Key] = child.Value.GetByte();
            }
            return data;
        }
        
        /// <summary>
        /// The delete marker removes the Id. A known Id has the bytes applied in place. An unknown
        /// Id is built by NewObject, so the first packet seen for an Id must decode as full bytes.
        /// </summary>
        public virtual void OnUByteUpdate(Dictionary<ulong, byte[]> bytes) {
            if (bytes == null) {
                return;
            }
            foreach (var child in bytes) {
                if (SDByteOperate.IsDelete(child.Value)) {
                    Data.Remove(child.Key, out var cobject);
                }
                else {
                    if (Data.TryGetValue(child.Key, out var cobject)) {
                        cobject.UByte(child.Value);
                    }
                    else {
                        Data[child.Key] = NewObject(child.Key, child.Value);
                    }
                }
            }
        }

        public virtual void Update(T data) {
            if (Data.TryGetValue(data.Id, out var t)) {
                // Difference of the stored item against the new one; an empty result queues
                // nothing.
                var diff = t.GetByteDifference(data);
                if (diff.Length > 0) {
                    UBytes[data.Id] = diff;
                }
            }
            else {
                UBytes[data.Id] = data.GetByte();
            }
        }
        public virtual void Add(T data) {
            UBytes[data.Id] = data.GetByte();
        }

        public virtual void Delete(ulong id) {
            UBytes[id] = SDByteOperate.Delete;
        }

        public T NewObject(ulong id,byte[] bytes) {
            var ca = new T();
            // The Id is set before UByte, so decoding already sees the item's Id.
            ca.Id = id;
            ca.UByte(bytes);
            return ca;
        }
    
        public abstract void OnSendUBytes(Dictionary<ulong, byte[]> bytes);
    }
}
