/*
 * Tests tile-partitioned state sync. Small subclasses plug a 3x3 grid, a Probe component that
 * records its callbacks, and Spot data holding raw x and z into the engine's server, client and
 * data-system base classes. Each test starts a service, places entities, calls Simulate and checks
 * hosting, callbacks and the packets the data systems captured. To model master-to-slave or
 * server-to-client transfer, a test passes a captured packet to another system's OnInsertUBytes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Entitas;
using MelveRel.Math;
using MelveRel.Runtime.Sync;
using MelveRel.Runtime.Util.Types;
using MelveRel.Sync.Debuger;
using MelveRel.Sync.Entity;
using MelveRel.Sync.Frame.Entity.Components;
using MelveRel.Sync.State;
using MelveRel.Sync.State.Tile;
using MelveRel.Sync.State.Tile.Entity;
using MelveRel.Sync.State.Tile.Entity.Component;
using MelveRel.Sync.System;
using MelveRel.Sync.System.Data;
using Xunit;
using Bytes = System.Collections.Generic.Dictionary<ulong, byte[]>;
using Color = UnityEngine.Color;
using Kind = MelveRel.Sync.System.Data.SStateDataEnum;
#pragma warning disable CS1998

namespace Tests;

// Tile sync on 3x3 tiles of size 10: tile 5 spans x and z from 10 to 20, tile 6 x from 20 to 30.
public class TileSyncTests
{
    /// <summary>
    /// Columns map to x and rows to z: tile 6 (row 1, column 2) spans x 20 to 30 and z 10 to 20,
    /// and tile 9 (row 2, column 2) reaches (30, 30).
    /// </summary>
    public static readonly int[][] Grid = { new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 7, 8, 9 } };
    const TileMasterSlaveEnum Master = TileMasterSlaveEnum.Master, Slave = TileMasterSlaveEnum.Slave;

    /// <summary>
    /// Counts OnSyncUpdate calls and records the tile callbacks in the order they fire, so tests
    /// can check which of enter, exit and slaveExit ran.
    /// </summary>
    public class Probe : JNTileComponent
    {
        public int Updates;
        public List<string> Events = new();
        public override void OnSyncUpdate(int dt) => Updates++;
        public override void OnTileEnter() => Events.Add("enter");
        public override void OnTileExit() => Events.Add("exit");
        public override void OnTileSlaveExit() => Events.Add("slaveExit");
    }

    /// <summary>
    /// Binds the base indices first, then stores the next index for Probe, and BindType registers
    /// that same index for the Probe type so GetComponent&lt;Probe&gt; can resolve it.
    /// </summary>
    public class UnitLookup : JNEntityLookup
    {
        public int Probe { get; set; }
        protected override void BindIndex() { base.BindIndex(); Probe = Next(); }
        protected override void BindType(KeyValue<int, Type> types) { base.BindType(types); types.Add(Probe, typeof(Probe)); }
    }

    public class Unit : JNTileEntity
    {
        public override JNEntityLookup NewCLookup() => new UnitLookup();
        /// <summary>
        /// Each Unit adds its Probe here, and the tests read u.Probe after the first Simulate.
        /// </summary>
        public override void OnSyncStart() => AddComponent<Probe>();
        /// <summary>
        /// Received Spot data moves the transform, which is how a slave's copy follows the master's
        /// position.
        /// </summary>
        public override void TileSyncData(ISTileData data) => Transform.Position = data.GetDataPosition();
        public Probe Probe => GetComponent<Probe>();
    }

    public class World : JNTileContexts
    {
        public readonly JNTileContext<Unit> Units = new();
        public override IContext[] allContexts => new IContext[] { Units };
    }

    /// <summary>
    /// Fetch defaults to returning the constructor's tile id at once. RandomSize sets the entity id
    /// block: with 3, the first test expects ids between 300000000001 and 399999999999.
    /// </summary>
    public class TileServer : JNSSTileServerService
    {
        readonly TileMasterSlaveEnum _role;
        readonly SDataSystemBase[] _data;
        /// <summary>
        /// An object initializer replaces Fetch before Start calls Initialize, so tests can delay
        /// or fail the id lookup.
        /// </summary>
        public Func<UniTask<int>> Fetch;
        /// <summary>
        /// Empty by default; the gizmo test sets it so linked tiles are drawn.
        /// </summary>
        public int[] Links = new int[0];
        public TileServer(int tid, TileMasterSlaveEnum role = Master, int randomSize = 1, params SDataSystemBase[] data)
        { Fetch = () => Now(tid); _role = role; RandomSize = randomSize; _data = data; }
        protected override int[][] Tiles => Grid;
        protected override int TileSize => 10;
        protected override UniTask<int> FetchTileId() => Fetch();
        public override TileMasterSlaveEnum MSRole => _role;
        protected override JNTileContexts CreateTileContexts() => new World();
        public override SDataSystemBase[] NewDataSystems() => _data;
        public override int[] GetLinkTiles() => Links;
        /// <summary>
        /// The cast holds because CreateTileContexts always returns a World.
        /// </summary>
        public JNTileContext<Unit> Units => ((World)Contexts).Units;
    }

    public class TileClient : JNSSTileClientService
    {
        protected override int[][] Tiles => Grid;
        protected override int TileSize => 10;
        /// <summary>
        /// Exposes the protected TileShow list so tests can check which tiles are kept.
        /// </summary>
        public List<int> Shown => TileShow;
    }

    /// <summary>
    /// These primary constructors hand their data systems to the base services. WorldServer also
    /// supplies World contexts, so a tile data system can find Units without tile sync.
    /// </summary>
    public class StateServer(params SDataSystemBase[] data) : JNSStateServerService { public override SDataSystemBase[] NewDataSystems() => data; }
    public class WorldServer(params SDataSystemBase[] data) : StateServer(data) { public override JNContexts CreateContexts() => new World(); }
    public class StateClient(params SDataSystemBase[] data) : JNSStateClientService { public override SDataSystemBase[] NewDataSystems() => data; }

    // A whole state is raw x, z; a difference is the new state behind a flag byte.
    public class Spot : ISTileData
    {
        /// <summary>
        /// X and Z are raw LFloat values, where 15000 is 15.
        /// </summary>
        public long X, Z;
        /// <summary>
        /// The true argument builds each LFloat from its raw value; y is always 0.
        /// </summary>
        public override LVector3 GetDataPosition() => new(new LFloat(true, X), 0, new LFloat(true, Z));
        public override void BindEntity(JNTileEntity e) { base.BindEntity(e); X = e.Position.x.rawValue; Z = e.Position.z.rawValue; }
        public override bool IsEquals(ISData data) => data is Spot s && s.X == X && s.Z == Z;
        public override byte[] GetByte() => BitConverter.GetBytes(X).Concat(BitConverter.GetBytes(Z)).ToArray();
        /// <summary>
        /// Equal data gives an empty array. Otherwise the result is a flag byte 1 followed by the
        /// argument's bytes, not this instance's.
        /// </summary>
        public override byte[] GetByteDifference(ISData data = null) => IsEquals(data) ? new byte[0] : new byte[] { 1 }.Concat(((Spot)data).GetByte()).ToArray();
        /// <summary>
        /// b.Length % 2 skips the flag when present. A 16-byte whole state reads X at offset 0 and
        /// Z at 8; a 17-byte difference reads X at 1 and Z at 9.
        /// </summary>
        public override void UByte(byte[] b) { X = BitConverter.ToInt64(b, b.Length % 2); Z = BitConverter.ToInt64(b, b.Length - 8); }
    }

    // Spots are replicated too, with a value in X.
    public class Spots(Kind kind) : SStateDataSystem<Spot>(kind)
    {
        /// <summary>
        /// Source values become Spot.X through Latest. Each outgoing packet is copied into Sent so
        /// tests can inspect every one later.
        /// </summary>
        public Dictionary<ulong, int> Source = new();
        public List<Bytes> Sent = new();
        public override int NetID => 1;
        public override ConcurrentDictionary<ulong, Spot> GetLatest() => Latest(Source);
        public override void OnSendUBytes(Bytes bytes) => Sent.Add(new(bytes));
    }

    /// <summary>
    /// Has no send hook; the test only checks that Data is replaced by each update's Source.
    /// </summary>
    public class FrameSpots : SFrameDataSystem<Spot>
    {
        public Dictionary<ulong, int> Source = new();
        public override ConcurrentDictionary<ulong, Spot> GetLatest() => Latest(Source);
    }

    /// <summary>
    /// A server-kind tile system over World.Units. It keeps separate copies of the all, master and
    /// slave packets.
    /// </summary>
    public class SpotSystem() : STileDataSystem<Spot, Unit>(Kind.Server)
    {
        public List<Bytes> All = new(), MasterSent = new(), SlaveSent = new();
        public override int NetID => 2;
        public override JNTileContext<Unit> NodeContext => ((World)Contexts).Units;
        public override void OnSendAllData(Bytes bytes) => All.Add(new(bytes));
        public override void OnSendMasterData(Bytes bytes) => MasterSent.Add(new(bytes));
        public override void OnSendSlaveData(Bytes bytes) => SlaveSent.Add(new(bytes));
    }

    /// <summary>
    /// Now completes synchronously with the id. Fail's exception is carried by the returned task
    /// rather than thrown at the call.
    /// </summary>
    static async UniTask<int> Now(int tid) => tid;
    static async UniTask<int> Fail() => throw new InvalidOperationException("no tile id");
    /// <summary>
    /// Builds a Spot per key with X set to the int value and Z left at 0; Values reads X back to
    /// int.
    /// </summary>
    static ConcurrentDictionary<ulong, Spot> Latest(Dictionary<ulong, int> s) => new(s.ToDictionary(kv => kv.Key, kv => new Spot { Id = kv.Key, X = kv.Value }));
    static Dictionary<ulong, int> Values(IEnumerable<KeyValuePair<ulong, Spot>> d) => d.ToDictionary(kv => kv.Key, kv => (int)kv.Value.X);
    static LVector3 P(int x, int z) => new(x, 0, z);
    /// <summary>
    /// Returns raw pairs; the LVector3 overload takes x and z and drops y.
    /// </summary>
    static (long, long) R(LVector2 v) => (v.x.rawValue, v.y.rawValue);
    static (long, long) R(LVector3 v) => (v.x.rawValue, v.z.rawValue);
    static T[] Sorted<T>(IEnumerable<T> l) => l.Order().ToArray();
    /// <summary>
    /// Whole-state bytes for a position: At(15, 15) holds raw 15000 for both x and z.
    /// </summary>
    static byte[] At(int x, int z) => new Spot { X = x * 1000L, Z = z * 1000L }.GetByte();
    static Unit Put(Unit u, int x, int z) { u.Transform.Position = P(x, z); return u; }
    static T Start<T>(T s) where T : JNSyncDefaultService { s.Initialize(); return s; }
    /// <summary>
    /// A started tile-5 server with one SpotSystem, returned together so tests can inspect its
    /// packets.
    /// </summary>
    static (TileServer, SpotSystem) Tile(TileMasterSlaveEnum role) { var d = new SpotSystem(); return (Start(new TileServer(5, role, 1, d)), d); }

    [Fact]
    public void TileServerTakesItsTileBoundsAndIdBlock()
    {
        // A slave for tile 5 with an id block of 3.
        var s = Start(new TileServer(5, Slave, 3));
        Assert.Equal((true, 5, true, false), (s.IsStart, s.TID, s.IsSlave, s.IsMaster));
        // Tile 5's bounds of 10 to 20 appear in raw units.
        Assert.Equal(((10000L, 10000L), (20000L, 20000L)), (R(s.MinContains), R(s.MaxContains)));
        Assert.Equal((true, false, 6), (s.IsContains(P(15, 15)), s.IsContains(P(25, 15)), s.GetTileIndex(P(25, 15))));
        // The pair comes back as (max, min).
        var (max, min) = s.GetTileContains(6);
        Assert.Equal(((30000L, 20000L), (20000L, 10000L)), (R(max), R(min)));
        // The centre tile's neighbourhood is the whole 3x3 grid.
        Assert.Equal(Enumerable.Range(1, 9), Sorted(s.GetTileGridIndex(5)));
        Assert.InRange(s.Units.CreateEntity().Id, 300000000001UL, 399999999999UL);
    }

    [Fact]
    public void TileServerStartsOnlyOnceItsTileIdArrives()
    {
        // The pending completion source keeps the service unstarted until TrySetResult.
        var id = new UniTaskCompletionSource<int>();
        var waiting = Start(new TileServer(0) { Fetch = () => id.Task });
        Assert.False(waiting.IsStart);
        id.TrySetResult(9);
        // Start may finish on another thread, so this waits up to ten seconds; the barrier comes
        // before reading the bounds it set.
        Assert.True(SpinWait.SpinUntil(() => waiting.IsStart, 10000));
        Thread.MemoryBarrier();
        Assert.Equal((30000L, 30000L), R(waiting.MaxContains));
        // A failing fetch leaves the service unstarted.
        Assert.False(Start(new TileServer(0) { Fetch = Fail }).IsStart);
        var unknown = Start(new TileServer(42)); // not in the grid: started, default bounds
        Assert.Equal((true, (0L, 0L), (0L, 0L)), (unknown.IsStart, R(unknown.MinContains), R(unknown.MaxContains)));
    }

    [Fact]
    public void IsContainsIsHalfOpenOnXAndZ()
    {
        // Never initialized: this overload takes explicit max (20, 20) and min (10, 10), so it
        // needs no tile bounds.
        var s = new TileServer(5);
        LFloat a = new(true, 19999), b = new(true, 9999);
        // Expected results in order: the min corner is inside; 19.999 is inside and y = -500 is
        // ignored; x = 20 and z = 20 are outside; 9.999 on either axis is outside.
        var at = new[] { P(10, 10), new(a, -500, a), P(20, 15), P(15, 20), new(b, 0, 15), new(15, 0, b) };
        Assert.Equal(new[] { true, true, false, false, false, false }, at.Select(p => s.IsContains(p, new(20, 20), new(10, 10))));
    }

    [Fact]
    public void TileToolTakesGridNeighboursAndFloorsPositions()
    {
        // Corner tile 1 has four tiles in its neighbourhood, counting itself; edge tile 2 has six.
        Assert.Equal(new[] { 1, 2, 4, 5 }, Sorted(JNSSTileTool.GetTileGridIndex(Grid, 10, 1)));
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Sorted(JNSSTileTool.GetTileGridIndex(Grid, 10, 2)));
        // Zeros in the grid are holes: tile 4's neighbourhood returns them as 0 entries. Asking
        // for the position of id 0, or for tile 42 in Grid, throws.
        var holes = new[] { new[] { 1, 0 }, new[] { 0, 4 } };
        Assert.Equal(new[] { 0, 0, 1, 4 }, Sorted(JNSSTileTool.GetTileGridIndex(holes, 10, 4)));
        Assert.Throws<Exception>(() => JNSSTileTool.GetTileIDXY(holes, 0));
        Assert.Throws<Exception>(() => JNSSTileTool.GetTileGridIndex(Grid, 10, 42));
        // Results come as (x index, z index) and are floored: x 9.999 gives column 0 and z 10
        // gives row 1; x -0.001 gives -1 and z 29 gives 2.
        Assert.Equal((0, 1), JNSSTileTool.GetXYIndex(Grid, 10, new(new LFloat(true, 9999), 0, 10)));
        Assert.Equal((-1, 2), JNSSTileTool.GetXYIndex(Grid, 10, new(new LFloat(true, -1), 0, 29)));
    }

    [Fact]
    public void TileClientLocatesAndKeepsEachShownTileOnce()
    {
        // A client locates tiles without Initialize.
        var c = new TileClient();
        Assert.Equal(6, c.GetTileIndex(P(25, 15)));
        Assert.Equal(new[] { 2, 3, 5, 6, 8, 9 }, Sorted(c.GetTileGridIndex(P(25, 15))));
        // Adding tile 6 twice keeps one entry, and removing tile 7, which is not shown, changes
        // nothing.
        c.AddTileShow(6); c.AddTileShow(6); c.AddTileShow(2);
        c.RemoveTileShow(6); c.RemoveTileShow(7);
        Assert.Equal(new[] { 2 }, c.Shown);
    }

    [Fact]
    public void EntityIsHostAndSimulatesWhileInsideTheBounds()
    {
        // Only entities inside the tile 5 bounds get OnSyncUpdate.
        var s = Start(new TileServer(5));
        var u = Put(s.Units.CreateEntity(), 15, 15);
        var outside = Put(s.Units.CreateEntity(), 5, 5);
        s.Simulate();
        Assert.Equal((1, 0), (u.Probe.Updates, outside.Probe.Updates));
        Assert.Equal(new[] { "exit" }, outside.Probe.Events); // it starts as host
        Assert.Equal(new[] { u }, s.Units.GetHostEntities());
        // Moving to x 25 leaves the bounds and drops host. Moving to (19, 10) re-enters, since the
        // min edge is inclusive.
        Put(u, 25, 15);
        s.Simulate();
        Assert.False(u.IsHost);
        // No update is counted while outside, so Updates reaches only 2.
        Put(u, 19, 10);
        s.Simulate();
        Assert.Equal((true, 2), (u.IsHost, u.Probe.Updates));
        Assert.Equal(new[] { "exit", "enter" }, u.Probe.Events);
    }

    [Fact]
    public void OnASlaveOnlySelfCreatedEntitiesHostAndLeavingFiresSlaveExit()
    {
        // On a slave, only entities it creates itself become host.
        var s = Start(new TileServer(5, Slave));
        var own = Put(s.Units.CreateEntity(), 15, 15);
        // TileSyncCreate uses the given id and marks the entity as not self-created.
        var mirrored = Put(s.Units.TileSyncCreate(77), 15, 15);
        Assert.Equal((77UL, false), (mirrored.Id, mirrored.IsSelfCreate));
        Assert.Null(s.Units.TileSyncCreate(77)); // the id is taken
        s.Simulate();
        Assert.Equal((true, false, 1, 0), (own.IsHost, mirrored.IsHost, own.Probe.Updates, mirrored.Probe.Updates));
        // Leaving on a slave fires exit and then slaveExit; the mirrored entity fires nothing.
        Put(own, 35, 15);
        s.Simulate();
        Assert.Equal(new[] { "exit", "slaveExit" }, own.Probe.Events);
        Assert.Empty(mirrored.Probe.Events);
    }

    [Fact]
    public void ServerDiffsItsStateIntoPacketsThatAClientApplies()
    {
        // A received packet changes a client's Data only on its next Simulate; null is ignored.
        Spots sys = new(Kind.Server), got = new(Kind.Client);
        var (server, client) = (Start(new StateServer(sys)), Start(new StateClient(got)));
        sys.Source = new() { [1] = 10, [2] = 20 };
        server.Simulate();
        got.OnInsertUBytes(Assert.Single(sys.Sent));
        got.OnInsertUBytes(null);
        Assert.Empty(got.Data);
        client.Simulate();
        Assert.Equal(sys.Source, Values(got.Data));
        // Key 1 changes, key 2 disappears and key 3 is new, so the packet carries all three, with
        // a delete marker for 2.
        sys.Source = new() { [1] = 11, [3] = 30 };
        server.Simulate();
        var change = sys.Sent[1];
        Assert.Equal(new ulong[] { 1, 2, 3 }, Sorted(change.Keys));
        Assert.True(SDByteOperate.IsDelete(change[2]));
        // Passing true applies the packet at once, without a client Simulate.
        got.OnInsertUBytes(change, true);
        Assert.Equal(sys.Source, Values(got.Data));
        Assert.Equal(sys.GetDataBytes(), got.GetDataBytes());
        server.Simulate();
        Assert.Equal(2, sys.Sent.Count); // nothing changed, nothing sent
    }

    [Fact]
    public void ServerClientAppliesReceivedPacketsBeforeItDiffs()
    {
        var sys = new Spots(Kind.ServerClient) { Source = { [1] = 5 } };
        var s = Start(new StateServer(sys));
        // The received state already equals Source, so the ServerClient has no difference to send.
        sys.OnInsertUBytes(new() { [1] = new Spot { X = 5 }.GetByte() });
        s.Simulate();
        Assert.Empty(sys.Sent);
        Assert.Equal(5, sys.Data[1].X);
    }

    [Fact]
    public void FrameDataSystemReplacesItsDataEachUpdate()
    {
        // Each update's Source replaces all of Data, so key 1 and 2 are gone after the second
        // Simulate.
        var sys = new FrameSpots { Source = { [1] = 1, [2] = 2 } };
        var s = Start(new StateServer(sys));
        s.Simulate();
        Assert.Equal(sys.Source, Values(sys.Data));
        sys.Source = new() { [3] = 3 };
        s.Simulate();
        Assert.Equal(sys.Source, Values(sys.Data));
    }

    [Fact]
    public void MasterPacketsCreateMoveAndDestroyEntitiesOnASlave()
    {
        var (master, mSys) = Tile(Master);
        var (slave, sSys) = Tile(Slave);
        var u = Put(master.Units.CreateEntity(), 15, 15);
        var id = u.Id;
        // One transfer: the master gathers, its latest full packet goes to the slave system, and
        // the slave applies it.
        void Pass() { master.Simulate(); sSys.OnInsertUBytes(mSys.All.Last()); slave.Simulate(); }
        Pass();
        var copy = slave.Units.Query(id);
        // The copy is created at the master's position and is a sync slave, not a host.
        Assert.Equal(((15000L, 15000L), false, true), (R(copy.Position), copy.IsHost, copy.IsSyncSlave));
        Put(u, 17, 12);
        Pass();
        Assert.Equal((17000L, 12000L), R(copy.Position));
        u.Destroy();
        Pass();
        // Destroying on the master sends a delete marker, which removes both the slave's entity
        // and its data.
        Assert.True(SDByteOperate.IsDelete(mSys.All.Last()[id]));
        Assert.Null(slave.Units.Query(id));
        Assert.Empty(sSys.Data);
    }

    [Fact]
    public void MasterReportsItsHostsAndSlaveAllEntities()
    {
        // Only the master's host entities are reported.
        var (s, sys) = Tile(Master);
        var u = Put(s.Units.CreateEntity(), 15, 15);
        var stay = Put(s.Units.CreateEntity(), 12, 12);
        s.Simulate();
        Put(u, 25, 15);
        s.Simulate(); // u is still host while data is gathered, and leaves afterwards
        Assert.Equal(new[] { stay.Id }, sys.GetLatest().Keys);
        var sent = sys.All.Count;
        s.Simulate();
        Assert.Equal(sent, sys.All.Count); // u has left the bounds, not the context: no delete

        // A slave reports its own entities, even outside its bounds, and mirrored ones alike.
        var (slave, slaveSys) = Tile(Slave);
        var own = Put(slave.Units.CreateEntity(), 35, 35);
        slave.Units.TileSyncCreate(7);
        Assert.Equal(Sorted(new[] { own.Id, 7UL }), Sorted(slaveSys.GetLatest().Keys));
    }

    [Fact]
    public void OutsideTileSyncEveryEntityIsHostAndReported()
    {
        // Without tile sync, an entity at (35, 35), outside tile 5, is still reported with its
        // full state.
        var sys = new SpotSystem();
        var s = Start(new WorldServer(sys));
        var u = Put(((World)s.Contexts).Units.CreateEntity(), 35, 35);
        s.Simulate();
        Assert.Equal(At(35, 35), Assert.Single(sys.All).Single(kv => kv.Key == u.Id).Value);
    }

    [Fact]
    public void SlaveResendsReceivedEntitiesWholeOnce()
    {
        // A received entity is re-sent whole on the next Simulate and not again while unchanged.
        var (s, sys) = Tile(Slave);
        sys.OnInsertUBytes(new() { [7] = At(15, 15) });
        s.Simulate();
        Assert.Equal(At(15, 15), Assert.Single(sys.All).Single().Value);
        s.Simulate();
        Assert.Single(sys.All);
        // The difference is applied and re-sent as one whole state, At(16, 15).
        sys.OnInsertUBytes(new() { [7] = new byte[] { 1 }.Concat(At(16, 15)).ToArray() }); // a difference
        s.Simulate();
        s.Simulate();
        Assert.Equal(2, sys.All.Count);
        Assert.Equal(At(16, 15), sys.All.Last()[7]);
    }

    [Fact]
    public void ClearTileDataDropsTheTilesEntitiesAndData()
    {
        var (s, sys) = Tile(Slave);
        // Passing true creates entity 501 in tile 5 and 502 in tile 6 immediately.
        sys.OnInsertUBytes(new() { [501] = At(15, 15), [502] = At(25, 15) }, true);
        var right = s.Units.Query(502);
        // Only entities inside tile 6 are disabled, removed from the context and dropped from
        // Data.
        sys.ClearTileData(6);
        Assert.Equal((false, null, true), (right.isEnabled, s.Units.Query(502), s.Units.Query(501) != null));
        Assert.Equal(new ulong[] { 501 }, sys.Data.Keys);
    }

    [Fact]
    public void MasterPicksEntitiesByHostSyncSlaveAndTile()
    {
        // Entity u is marked sync master, shared is marked sync slave, and outside is neither.
        var (s, sys) = Tile(Master);
        var u = Put(s.Units.CreateEntity(), 15, 15);
        var shared = Put(s.Units.CreateEntity(), 12, 12);
        var outside = Put(s.Units.CreateEntity(), 5, 5); // reported once while it starts as host
        var (id, both) = (u.Id, Sorted(new[] { u.Id, shared.Id }));
        shared.IsSyncSlave = true;
        u.IsSyncMaster = true;
        s.Simulate();
        // The full packet holds all three entities, including outside on its first frame.
        Assert.Equal(3, sys.All.Last().Count);
        Assert.Equal(new[] { shared.Id }, sys.SlaveSent.Last().Keys);
        Assert.Equal(new[] { id }, sys.MasterSent.Last().Keys);
        // After that frame, outside is no longer host, so only u and shared count.
        Assert.Equal(both, Sorted(sys.GetHostDataBytes().Keys));
        Assert.Equal(new[] { id }, sys.GetHostDataBytes(e => e == u).Keys);
        // The slave filter keeps host entities marked sync slave, so only shared remains; u fails
        // it.
        Assert.Equal(At(12, 12), Assert.Single(sys.GetHostDataBytesFilterSlave()).Value);
        Assert.Empty(sys.GetHostDataBytesFilterSlave(e => e == u));
        Assert.Equal(both, Sorted(sys.GetTileDataBytes(5).Keys));
        // Tile 1 selects outside by its position, even though it is not host.
        Assert.Equal(new[] { outside.Id }, sys.GetTileDataBytes(1).Keys);
        Assert.Equal(new[] { shared.Id }, sys.GetTileDataBytes(5, e => e.IsSyncSlave).Keys);
        u.Destroy();
        s.Simulate();
        // Entity u was never marked sync slave.
        Assert.True(SDByteOperate.IsDelete(sys.SlaveSent.Last()[id])); // deletes go on it too
    }
}

[CollectionDefinition("Tile gizmos", DisableParallelization = true)]
public class TileGizmoCollection { }

// The debugger and the Console are process-wide, so this runs alone.
[Collection("Tile gizmos")]
public class TileGizmoTests
{
    /// <summary>
    /// Builds the four edge lines as "Gizmos.DrawLine a b colour" from corners at y 0, in the order
    /// (v1, v2), (v3, v4), (v1, v3), (v2, v4).
    /// </summary>
    static string[] Rect(int minX, int minZ, int maxX, int maxZ, Color c)
    {
        UnityEngine.Vector3 v1 = new(maxX, 0, maxZ), v2 = new(minX, 0, maxZ), v3 = new(maxX, 0, minZ), v4 = new(minX, 0, minZ);
        return new[] { (v1, v2), (v3, v4), (v1, v3), (v2, v4) }.Select(l => $"Gizmos.DrawLine {l.Item1} {l.Item2} {c}").ToArray();
    }

    [Fact]
    public void DrawsStartedServicesBoundsRedAndLinkedTilesCyan()
    {
        // Started on tile 5, so its bounds and linked tile 6 should be drawn.
        new TileSyncTests.TileServer(5) { Links = new[] { 6 } }.Initialize();
        // The fetch never completes, so this service never starts.
        new TileSyncTests.TileServer(0) { Links = new[] { 7 }, Fetch = () => new UniTaskCompletionSource<int>().Task }.Initialize();
        // Console output is captured for the draw call and restored in finally, even if
        // SendMessage throws.
        var (old, w) = (Console.Out, new StringWriter());
        Console.SetOut(w);
        try { JNTileServerDebuger.Instance.SendMessage("OnDrawGizmos"); }
        finally { Console.SetOut(old); }
        // Each captured line is matched against the expected rectangle lines.
        var lines = w.ToString().Split(Environment.NewLine);
        Assert.All(Rect(10, 10, 20, 20, Color.red).Concat(Rect(20, 10, 30, 20, Color.cyan)), l => Assert.Contains(l, lines));
        // The service still waiting for its id is skipped, so its linked tile 7 is not drawn.
        Assert.All(Rect(0, 20, 10, 30, Color.cyan), l => Assert.DoesNotContain(l, lines));
    }
}
