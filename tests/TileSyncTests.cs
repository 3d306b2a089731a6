using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Entitas;
using MelveRel.Math;
using MelveRel.Runtime.Util.Types;
using MelveRel.Sync.Debuger;
using MelveRel.Sync.Frame.Entity.Components;
using MelveRel.Sync.State;
using MelveRel.Sync.State.Tile;
using MelveRel.Sync.State.Tile.Entity;
using MelveRel.Sync.State.Tile.Entity.Component;
using MelveRel.Sync.System;
using MelveRel.Sync.System.Data;
using Xunit;
using Color = UnityEngine.Color;
using Vector3 = UnityEngine.Vector3;
using Bytes = System.Collections.Generic.Dictionary<ulong, byte[]>;
#pragma warning disable CS1998

namespace Tests
{
    // J15-J18: tile services, tile entities, state and tile replication. Grid of 3x3 tiles of size 10:
    // tile 5 spans x and z from 10 to 20, tile 6 x from 20 to 30.
    public class TileSyncTests
    {
        public static readonly int[][] Grid = { new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 7, 8, 9 } };
        public const TileMasterSlaveEnum Master = TileMasterSlaveEnum.Master, Slave = TileMasterSlaveEnum.Slave;

        public class Probe : JNTileComponent
        {
            public int Updates;
            public List<string> Events = new List<string>();
            public override void OnSyncUpdate(int dt) => Updates++;
            public override void OnTileEnter() => Events.Add("enter");
            public override void OnTileExit() => Events.Add("exit");
            public override void OnTileSlaveExit() => Events.Add("slaveExit");
        }

        public class UnitLookup : JNEntityLookup
        {
            public int Probe { get; set; }
            protected override void BindIndex() { base.BindIndex(); Probe = Next(); }
            protected override void BindType(KeyValue<int, Type> types) { base.BindType(types); types.Add(Probe, typeof(Probe)); }
        }

        public class Unit : JNTileEntity
        {
            public override JNEntityLookup NewCLookup() => new UnitLookup();
            public override void OnSyncStart() { base.OnSyncStart(); AddComponent<Probe>(); }
            public override void TileSyncData(ISTileData data) => Transform.Position = data.GetDataPosition();
            public Probe Probe => GetComponent<Probe>();
        }

        public class World : JNTileContexts
        {
            public readonly JNTileContext<Unit> Units = new JNTileContext<Unit>();
            public override IContext[] allContexts => new IContext[] { Units };
        }

        public class TileServer : JNSSTileServerService
        {
            private readonly TileMasterSlaveEnum _role;
            private readonly SDataSystemBase[] _data;
            public Func<UniTask<int>> Fetch;
            public int[] Links = new int[0];

            public TileServer(int tid, TileMasterSlaveEnum role = Master, int randomSize = 1, params SDataSystemBase[] data)
            {
                Fetch = () => Now(tid);
                _role = role;
                RandomSize = randomSize;
                _data = data;
            }

            protected override int[][] Tiles => Grid;
            protected override int TileSize => 10;
            protected override UniTask<int> FetchTileId() => Fetch();
            public override TileMasterSlaveEnum MSRole => _role;
            protected override JNTileContexts CreateTileContexts() => new World();
            public override SDataSystemBase[] NewDataSystems() => _data;
            public override int[] GetLinkTiles() => Links;
            public JNTileContext<Unit> Units => ((World)Contexts).Units;
        }

        public class TileClient : JNSSTileClientService
        {
            protected override int[][] Tiles => Grid;
            protected override int TileSize => 10;
            public List<int> Shown => TileShow;
        }

        public class StateServer : JNSStateServerService
        {
            private readonly SDataSystemBase[] _data;
            public StateServer(params SDataSystemBase[] data) => _data = data;
            public override SDataSystemBase[] NewDataSystems() => _data;
        }

        public class StateClient : JNSStateClientService
        {
            private readonly SDataSystemBase[] _data;
            public StateClient(params SDataSystemBase[] data) => _data = data;
            public override SDataSystemBase[] NewDataSystems() => _data;
        }

        public class Hp : ISStateData
        {
            public int V;
            public override bool IsEquals(ISData data) => data is Hp h && h.V == V;
            public override byte[] GetByte() => BitConverter.GetBytes(V);
            public override byte[] GetByteDifference(ISData data = null) => IsEquals(data) ? new byte[0] : data is Hp h ? h.GetByte() : GetByte();
            public override void UByte(byte[] bytes) => V = BitConverter.ToInt32(bytes, 0);
        }

        // Whole state: 16 bytes (x, z raw); a difference is the new state behind a leading flag byte.
        public class Spot : ISTileData
        {
            public long X, Z;
            public override LVector3 GetDataPosition() => new LVector3(new LFloat(true, X), 0, new LFloat(true, Z));
            public override void BindEntity(JNTileEntity entity) { base.BindEntity(entity); X = entity.Position.x.rawValue; Z = entity.Position.z.rawValue; }
            public override bool IsEquals(ISData data) => data is Spot s && s.X == X && s.Z == Z;
            public override byte[] GetByte() => BitConverter.GetBytes(X).Concat(BitConverter.GetBytes(Z)).ToArray();
            public override byte[] GetByteDifference(ISData data = null) => IsEquals(data) ? new byte[0] : new byte[] { 1 }.Concat(((Spot)data).GetByte()).ToArray();
            public override void UByte(byte[] bytes) { var o = bytes.Length == 17 ? 1 : 0; X = BitConverter.ToInt64(bytes, o); Z = BitConverter.ToInt64(bytes, o + 8); }
        }

        public class HpSystem : SStateDataSystem<Hp>
        {
            public Dictionary<ulong, int> Source = new Dictionary<ulong, int>();
            public List<Bytes> Sent = new List<Bytes>();
            public HpSystem(SStateDataEnum type) : base(type) { }
            public override int NetID => 1;
            public override ConcurrentDictionary<ulong, Hp> GetLatest() => Latest(Source);
            public override void OnSendUBytes(Bytes bytes) => Sent.Add(new Bytes(bytes));
        }

        public class FrameHp : SFrameDataSystem<Hp>
        {
            public Dictionary<ulong, int> Source = new Dictionary<ulong, int>();
            public override ConcurrentDictionary<ulong, Hp> GetLatest() => Latest(Source);
        }

        public class SpotSystem : STileDataSystem<Spot, Unit>
        {
            public List<Bytes> All = new List<Bytes>(), MasterSent = new List<Bytes>(), SlaveSent = new List<Bytes>();
            public SpotSystem(SStateDataEnum type = SStateDataEnum.Server) : base(type) { }
            public override int NetID => 2;
            public override JNTileContext<Unit> NodeContext => ((World)Contexts).Units;
            public override void OnSendAllData(Bytes bytes) => All.Add(new Bytes(bytes));
            public override void OnSendMasterData(Bytes bytes) => MasterSent.Add(new Bytes(bytes));
            public override void OnSendSlaveData(Bytes bytes) => SlaveSent.Add(new Bytes(bytes));
        }

        public static async UniTask<int> Now(int tid) => tid;
        static async UniTask<int> Fail() { throw new InvalidOperationException("no tile id"); }
        static ConcurrentDictionary<ulong, Hp> Latest(Dictionary<ulong, int> s) =>
            new ConcurrentDictionary<ulong, Hp>(s.Select(kv => KeyValuePair.Create(kv.Key, new Hp { Id = kv.Key, V = kv.Value })));
        static Dictionary<ulong, int> Values(IEnumerable<KeyValuePair<ulong, Hp>> d) => d.ToDictionary(kv => kv.Key, kv => kv.Value.V);
        static LVector3 P(int x, int z) => new LVector3(x, 0, z);
        static (long, long) R(LVector2 v) => (v.x.rawValue, v.y.rawValue);
        static (long, long) R(LVector3 v) => (v.x.rawValue, v.z.rawValue);
        static int[] Sorted(IEnumerable<int> l) => l.OrderBy(i => i).ToArray();
        static ulong[] Ids(IEnumerable<ulong> l) => l.OrderBy(i => i).ToArray();
        static byte[] At(int x, int z) => new Spot { X = x * 1000L, Z = z * 1000L }.GetByte();
        static Unit Put(Unit u, int x, int z) { u.Transform.Position = P(x, z); return u; }
        static TileServer Start(TileServer s) { s.Initialize(); return s; }

        // J15
        [Fact]
        public void TileServerTakesItsTileBoundsAndIdBlock()
        {
            var s = Start(new TileServer(5, Slave, 3));
            Assert.True(s.IsStart);
            Assert.Equal(5, s.TID);
            Assert.Equal((10000L, 10000L), R(s.MinContains));
            Assert.Equal((20000L, 20000L), R(s.MaxContains));
            Assert.True(s.IsContains(P(15, 15)));
            Assert.False(s.IsContains(P(25, 15)));
            Assert.Equal(6, s.GetTileIndex(P(25, 15)));
            var (max, min) = s.GetTileContains(6);
            Assert.Equal(((30000L, 20000L), (20000L, 10000L)), (R(max), R(min)));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, Sorted(s.GetTileGridIndex(5)));
            Assert.True(s.IsSlave && !s.IsMaster);
            Assert.InRange(s.Units.CreateEntity().Id, 300000000001UL, 399999999999UL);
        }

        [Fact]
        public void TileServerStartsOnlyOnceItsTileIdArrives()
        {
            var id = new UniTaskCompletionSource<int>();
            var waiting = Start(new TileServer(0) { Fetch = () => id.Task });
            Assert.False(waiting.IsStart);
            id.TrySetResult(9);
            Assert.True(SpinWait.SpinUntil(() => waiting.IsStart, 10000));
            Thread.MemoryBarrier();
            Assert.Equal((30000L, 30000L), R(waiting.MaxContains));

            Assert.False(Start(new TileServer(0) { Fetch = Fail }).IsStart);

            // An id not in the grid starts the service with default bounds.
            var unknown = Start(new TileServer(42));
            Assert.True(unknown.IsStart);
            Assert.Equal(((0L, 0L), (0L, 0L)), (R(unknown.MinContains), R(unknown.MaxContains)));
        }

        [Fact]
        public void IsContainsIsHalfOpenOnXAndZ()
        {
            var s = new TileServer(5);
            LVector2 max = new LVector2(20, 20), min = new LVector2(10, 10);
            LFloat under20 = new LFloat(true, 19999), under10 = new LFloat(true, 9999);
            Assert.True(s.IsContains(P(10, 10), max, min));
            Assert.True(s.IsContains(new LVector3(under20, -500, under20), max, min));
            Assert.False(s.IsContains(P(20, 15), max, min));
            Assert.False(s.IsContains(P(15, 20), max, min));
            Assert.False(s.IsContains(new LVector3(under10, 0, 15), max, min));
            Assert.False(s.IsContains(new LVector3(15, 0, under10), max, min));
        }

        [Fact]
        public void TileToolTakesNeighboursOnTheGridAndFloorsPositions()
        {
            Assert.Equal(new[] { 1, 2, 4, 5 }, Sorted(JNSSTileTool.GetTileGridIndex(Grid, 10, 1)));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Sorted(JNSSTileTool.GetTileGridIndex(Grid, 10, 2)));
            var holes = new[] { new[] { 1, 0 }, new[] { 0, 4 } };
            Assert.Equal(new[] { 0, 0, 1, 4 }, Sorted(JNSSTileTool.GetTileGridIndex(holes, 10, 4)));
            Assert.Throws<Exception>(() => JNSSTileTool.GetTileIDXY(holes, 0));
            Assert.Throws<Exception>(() => JNSSTileTool.GetTileGridIndex(Grid, 10, 42));
            Assert.Equal((0, 1), JNSSTileTool.GetXYIndex(Grid, 10, new LVector3(new LFloat(true, 9999), 0, 10)));
            Assert.Equal((-1, 2), JNSSTileTool.GetXYIndex(Grid, 10, new LVector3(new LFloat(true, -1), 0, 29)));
            Assert.Equal(8, JNSSTileTool.GetTileIndex(Grid, 10, P(10, 29)));
        }

        [Fact]
        public void TileClientLocatesPositionsAndKeepsEachShownTileOnce()
        {
            var c = new TileClient();
            Assert.Equal(6, c.GetTileIndex(P(25, 15)));
            Assert.Equal(new[] { 2, 3, 5, 6, 8, 9 }, Sorted(c.GetTileGridIndex(P(25, 15))));
            c.AddTileShow(6); c.AddTileShow(6); c.AddTileShow(2);
            c.RemoveTileShow(6); c.RemoveTileShow(7);
            Assert.Equal(new[] { 2 }, c.Shown);
        }

        // J16
        [Fact]
        public void EntityIsHostAndSimulatesWhileInsideTheBounds()
        {
            var s = Start(new TileServer(5));
            var u = Put(s.Units.CreateEntity(), 15, 15);
            var outside = Put(s.Units.CreateEntity(), 5, 5);
            s.Simulate();
            Assert.Equal((1, 0), (u.Probe.Updates, outside.Probe.Updates));
            Assert.Equal(new[] { "exit" }, outside.Probe.Events); // it starts as host
            Assert.Equal(new[] { u }, s.Units.GetHostEntities());

            Put(u, 25, 15);
            s.Simulate();
            Assert.False(u.IsHost);
            Put(u, 19, 10);
            s.Simulate();
            Assert.True(u.IsHost);
            Assert.Equal(new[] { "exit", "enter" }, u.Probe.Events);
            Assert.Equal(2, u.Probe.Updates);
        }

        [Fact]
        public void OnASlaveOnlySelfCreatedEntitiesHostAndLeavingAlsoFiresSlaveExit()
        {
            var s = Start(new TileServer(5, Slave));
            var own = Put(s.Units.CreateEntity(), 15, 15);
            var mirrored = Put(s.Units.TileSyncCreate(77), 15, 15);
            s.Simulate();
            Assert.Equal((true, false), (own.IsHost, mirrored.IsHost));
            Assert.Equal((1, 0), (own.Probe.Updates, mirrored.Probe.Updates));
            Put(own, 35, 15);
            s.Simulate();
            Assert.Equal(new[] { "exit", "slaveExit" }, own.Probe.Events);
            Assert.Empty(mirrored.Probe.Events);
        }

        [Fact]
        public void TileSyncCreateKeepsTheReceivedIdOnceAndHostsItOnAMasterInside()
        {
            var s = Start(new TileServer(5));
            var r = s.Units.TileSyncCreate(77);
            Assert.Equal((77UL, false, false), (r.Id, r.IsHost, r.IsSelfCreate));
            Assert.Null(s.Units.TileSyncCreate(77));
            Assert.Same(r, s.Units.Query(77));
            Put(r, 15, 15);
            s.Simulate();
            Assert.Equal(new[] { "enter" }, r.Probe.Events);
            Assert.Equal(1, r.Probe.Updates);
        }

        // J17
        [Fact]
        public void ServerDiffsItsStateIntoPacketsThatAClientApplies()
        {
            var sys = new HpSystem(SStateDataEnum.Server);
            var got = new HpSystem(SStateDataEnum.Client);
            var server = new StateServer(sys);
            var client = new StateClient(got);
            server.Initialize();
            client.Initialize();

            sys.Source = new Dictionary<ulong, int> { [1] = 10, [2] = 20 };
            server.Simulate();
            var add = Assert.Single(sys.Sent);
            got.OnInsertUBytes(add);
            got.OnInsertUBytes(null);
            Assert.Empty(got.Data);
            client.Simulate();
            Assert.Equal(sys.Source, Values(got.Data));

            sys.Source = new Dictionary<ulong, int> { [1] = 11, [3] = 30 };
            server.Simulate();
            var change = sys.Sent[1];
            Assert.Equal(new ulong[] { 1, 2, 3 }, Ids(change.Keys));
            Assert.True(SDByteOperate.IsDelete(change[2]));
            got.OnInsertUBytes(change, true);
            Assert.Equal(sys.Source, Values(got.Data));
            Assert.Equal(sys.Source, Values(sys.Data));
            Assert.Equal(server.GetSystem<HpSystem>().GetDataBytes(), got.GetDataBytes());

            server.Simulate();
            Assert.Equal(2, sys.Sent.Count); // nothing changed, nothing sent
        }

        [Fact]
        public void ServerClientAppliesReceivedPacketsBeforeItDiffs()
        {
            var sys = new HpSystem(SStateDataEnum.ServerClient) { Source = { [1] = 5 } };
            var s = new StateServer(sys);
            s.Initialize();
            sys.OnInsertUBytes(new Bytes { [1] = BitConverter.GetBytes(5) });
            s.Simulate();
            Assert.Empty(sys.Sent);
            Assert.Equal(5, sys.Data[1].V);
        }

        [Fact]
        public void FrameDataSystemReplacesItsDataEachUpdate()
        {
            var sys = new FrameHp { Source = { [1] = 1, [2] = 2 } };
            var s = new StateServer(sys);
            s.Initialize();
            s.Simulate();
            Assert.Equal(sys.Source, Values(sys.Data));
            sys.Source = new Dictionary<ulong, int> { [3] = 3 };
            s.Simulate();
            Assert.Equal(sys.Source, Values(sys.Data));
        }

        // J18
        [Fact]
        public void MasterPacketsCreateMoveAndDestroyEntitiesOnASlave()
        {
            var mSys = new SpotSystem();
            var sSys = new SpotSystem();
            var master = Start(new TileServer(5, Master, 1, mSys));
            var slave = Start(new TileServer(5, Slave, 2, sSys));
            var u = Put(master.Units.CreateEntity(), 15, 15);

            master.Simulate();
            sSys.OnInsertUBytes(mSys.All.Last());
            slave.Simulate();
            var copy = slave.Units.Query(u.Id);
            Assert.Equal((15000L, 15000L), R(copy.Position));
            Assert.Equal((false, true), (copy.IsHost, copy.IsSyncSlave));

            Put(u, 17, 12);
            master.Simulate();
            sSys.OnInsertUBytes(mSys.All.Last());
            slave.Simulate();
            Assert.Equal((17000L, 12000L), R(copy.Position));

            u.Destroy();
            master.Simulate();
            Assert.True(SDByteOperate.IsDelete(mSys.All.Last()[copy.Id]));
            sSys.OnInsertUBytes(mSys.All.Last());
            slave.Simulate();
            Assert.Null(slave.Units.Query(copy.Id));
            Assert.Empty(sSys.Data);
        }

        [Fact]
        public void MasterReportsItsHostsAndDeletesOnlyWhatLeftTheContext()
        {
            var sys = new SpotSystem();
            var s = Start(new TileServer(5, Master, 1, sys));
            var u = Put(s.Units.CreateEntity(), 15, 15);
            var gone = Put(s.Units.CreateEntity(), 12, 12);
            s.Simulate();
            Put(u, 25, 15);
            s.Simulate(); // u is still host while data is gathered, and leaves afterwards
            Assert.Equal(new[] { gone.Id }, sys.GetLatest().Keys);
            var sent = sys.All.Count;
            s.Simulate();
            Assert.Equal(sent, sys.All.Count); // u has left but is not deleted
            var id = gone.Id;
            gone.Destroy();
            s.Simulate();
            Assert.True(SDByteOperate.IsDelete(Assert.Single(sys.All.Last()).Value));
            Assert.Equal(id, sys.All.Last().Keys.Single());

            var slave = Start(new TileServer(5, Slave, 2, new SpotSystem()));
            var own = Put(slave.Units.CreateEntity(), 35, 35);
            slave.Units.TileSyncCreate(7);
            Assert.Equal(Ids(new[] { own.Id, 7UL }), Ids(slave.GetSystem<SpotSystem>().GetLatest().Keys));
        }

        [Fact]
        public void SlaveResendsReceivedEntitiesWholeOnce()
        {
            var sys = new SpotSystem();
            var s = Start(new TileServer(5, Slave, 1, sys));
            sys.OnInsertUBytes(new Bytes { [7] = At(15, 15) });
            s.Simulate();
            Assert.Equal(At(15, 15), Assert.Single(sys.All).Single().Value);
            s.Simulate();
            Assert.Single(sys.All);
            sys.OnInsertUBytes(new Bytes { [7] = new byte[] { 1 }.Concat(At(16, 15)).ToArray() });
            s.Simulate();
            Assert.Equal(At(16, 15), sys.All.Last()[7]);
            s.Simulate();
            Assert.Equal(2, sys.All.Count);
        }

        [Fact]
        public void MasterSendsSyncSlaveEntitiesAndDeletesOnTheSlaveChannelToo()
        {
            var sys = new SpotSystem();
            var s = Start(new TileServer(5, Master, 1, sys));
            var plain = Put(s.Units.CreateEntity(), 15, 15);
            var shared = Put(s.Units.CreateEntity(), 12, 12);
            shared.IsSyncSlave = true;
            s.Simulate();
            Assert.Equal(Ids(new[] { plain.Id, shared.Id }), Ids(sys.All.Last().Keys));
            Assert.Equal(new[] { shared.Id }, sys.SlaveSent.Last().Keys);
            Assert.Empty(sys.MasterSent.Last()); // nothing fills the master channel
            var id = plain.Id;
            plain.Destroy();
            s.Simulate();
            Assert.True(SDByteOperate.IsDelete(sys.SlaveSent.Last()[id]));
        }

        [Fact]
        public void ClearTileDataDropsTheTilesEntitiesAndData()
        {
            var sys = new SpotSystem();
            var s = Start(new TileServer(5, Slave, 1, sys));
            sys.OnInsertUBytes(new Bytes { [501] = At(15, 15), [502] = At(25, 15) }, true);
            var right = s.Units.Query(502);
            sys.ClearTileData(6);
            Assert.False(right.isEnabled);
            Assert.Null(s.Units.Query(502));
            Assert.Equal(new ulong[] { 501 }, sys.Data.Keys);
            Assert.NotNull(s.Units.Query(501));
        }

        [Fact]
        public void DataBytesAreFilteredByHostSyncSlaveAndTile()
        {
            var sys = new SpotSystem();
            var s = Start(new TileServer(5, Master, 1, sys));
            var u = Put(s.Units.CreateEntity(), 15, 15);
            var shared = Put(s.Units.CreateEntity(), 12, 12);
            shared.IsSyncSlave = true;
            var outside = Put(s.Units.CreateEntity(), 5, 5); // reported once while it starts as host
            s.Simulate();
            Assert.Equal(Ids(new[] { u.Id, shared.Id }), Ids(sys.GetHostDataBytes().Keys));
            Assert.Equal(new[] { u.Id }, sys.GetHostDataBytes(e => e == u).Keys);
            Assert.Equal(At(12, 12), Assert.Single(sys.GetHostDataBytesFilterSlave()).Value);
            Assert.Empty(sys.GetHostDataBytesFilterSlave(e => e == u));
            Assert.Equal(Ids(new[] { u.Id, shared.Id }), Ids(sys.GetTileDataBytes(5).Keys));
            Assert.Equal(new[] { outside.Id }, sys.GetTileDataBytes(1).Keys);
            Assert.Equal(new[] { shared.Id }, sys.GetTileDataBytes(5, e => e.IsSyncSlave).Keys);
        }
    }

    [CollectionDefinition("Tile gizmos", DisableParallelization = true)]
    public class TileGizmoCollection
    {
    }

    // J22: the debugger and the Console are process-wide, so these run alone.
    [Collection("Tile gizmos")]
    public class TileGizmoTests
    {
        static string[] Rect(int minX, int minZ, int maxX, int maxZ, Color c)
        {
            Vector3 v1 = new Vector3(maxX, 0, maxZ), v2 = new Vector3(minX, 0, maxZ), v3 = new Vector3(maxX, 0, minZ), v4 = new Vector3(minX, 0, minZ);
            return new[] { (v1, v2), (v3, v4), (v1, v3), (v2, v4) }.Select(l => $"Gizmos.DrawLine {l.Item1} {l.Item2} {c}").ToArray();
        }

        static string[] Draw()
        {
            var old = Console.Out;
            var w = new StringWriter();
            Console.SetOut(w);
            try { JNTileServerDebuger.Instance.SendMessage("OnDrawGizmos"); }
            finally { Console.SetOut(old); }
            return w.ToString().Split(Environment.NewLine);
        }

        [Fact]
        public void DrawsStartedServiceBoundsRedAndLinkedTilesCyan()
        {
            var s = new TileSyncTests.TileServer(5) { Links = new[] { 6 } };
            s.Initialize();
            var lines = Draw();
            Assert.All(Rect(10, 10, 20, 20, Color.red).Concat(Rect(20, 10, 30, 20, Color.cyan)), l => Assert.Contains(l, lines));
        }

        [Fact]
        public void SkipsServicesStillWaitingForTheirTileId()
        {
            var s = new TileSyncTests.TileServer(0) { Links = new[] { 7 }, Fetch = () => new UniTaskCompletionSource<int>().Task };
            s.Initialize();
            var lines = Draw();
            Assert.All(Rect(0, 20, 10, 30, Color.cyan), l => Assert.DoesNotContain(l, lines));
        }
    }
}
