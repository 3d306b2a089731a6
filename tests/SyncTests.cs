using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Entitas;
using MelveRel.Runtime.Sync;
using MelveRel.Runtime.Util;
using MelveRel.Runtime.Util.Types;
using MelveRel.Sync;
using MelveRel.Sync.Entity;
using MelveRel.Sync.Entity.Component;
using MelveRel.Sync.Frame;
using MelveRel.Sync.Frame.Entity;
using MelveRel.Sync.Frame.Entity.Component.Components;
using MelveRel.Sync.Frame.Entity.Components;
using MelveRel.Sync.Frame.Service;
using MelveRel.Sync.State;
using MelveRel.Sync.System;
using MelveRel.Sync.System.View;
using MelveRel.Sync.View;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The sync framework. One collection: the main-thread dispatcher is a
    // process-wide singleton, so these tests check only their own effects on it.
    [Collection("Main-thread dispatcher")]
    public class SyncTests
    {
        // ---- the user's side: subclasses of the framework's abstract parts ----
        class Probe : JNComponent
        {
            public readonly List<string> Log = new();
            public Action OnUpdate;
            /// <summary>
            /// True while the entity still returns this probe; logged at start and destroy to show
            /// it is attached in both callbacks.
            /// </summary>
            bool Attached => ((Unit)Entity).GetComponent<Probe>() == this;
            public override void OnSyncStart() => Log.Add("start:" + Attached);
            public override void OnSyncUpdate(int dt) { Log.Add("update:" + dt); OnUpdate?.Invoke(); }
            public override void OnSyncDestroy() => Log.Add("destroy:" + Attached);
        }

        class UnitLookup : JNEntityLookup
        {
            public int ProbeIndex;
            /// <summary>
            /// Next hands out the index after the base ones; the transform holds 0, so the probe
            /// gets 1.
            /// </summary>
            protected override void BindIndex() { base.BindIndex(); ProbeIndex = Next(); }
            /// <summary>
            /// Maps the probe's index to its type so lookups by type find it.
            /// </summary>
            protected override void BindType(KeyValue<int, Type> types) { base.BindType(types); types.Add(ProbeIndex, typeof(Probe)); }
        }

        class Unit : JNEntity { public override JNEntityLookup NewCLookup() => new UnitLookup(); }
        class Units : JNContext<Unit> { }
        class Items : JNContext<Unit> { }
        /// <summary>
        /// Never put in GameContexts, so asking for it throws.
        /// </summary>
        class Absent : Units { }

        class GameContexts : JNContexts
        {
            /// <summary>
            /// Units update before Items, an order the DelayDestroy test relies on.
            /// </summary>
            readonly IContext[] _all = { new Units(), new Items() };
            public override IContext[] allContexts => _all;
        }

        class LogicSys : SLogicSystem { public Action<int> Update; public override void OnSyncUpdate(int dt) => Update?.Invoke(dt); }

        class DataSys : SDataSystemBase
        {
            public Action Update;
            public override void OnSyncStart() { }
            public override void OnSyncUpdate(int dt) => Update?.Invoke();
        }

        class ViewSys : SViewSystem
        {
            public int Executes;
            public Action Update;
            public override void Execute() => Interlocked.Increment(ref Executes);
            public override void OnSyncUpdate(int dt) => Update?.Invoke();
        }

        class Game : JNSyncDefaultService
        {
            public SLogicSystem[] Logics = Array.Empty<SLogicSystem>();
            public SDataSystemBase[] Datas = Array.Empty<SDataSystemBase>();
            public SViewSystem[] Views = Array.Empty<SViewSystem>();
            /// <summary>
            /// Written on the step thread, read by the test thread.
            /// </summary>
            public volatile Thread StepThread;
            public override bool IsStartGame => true;
            /// <summary>
            /// 10 ms per step shows up as update:10 and logic10.
            /// </summary>
            public override int DeltaTime => 10;
            public override JNContexts CreateContexts() => new GameContexts();
            public override SLogicSystem[] NewLogicSystems() => Logics;
            public override SDataSystemBase[] NewDataSystems() => Datas;
            public override SViewSystem[] NewViewSystems() => Views;
            public override void Execute() { StepThread = Thread.CurrentThread; base.Execute(); }
        }

        class Move : JNInputJson { public int X; }
        class Fire : JNInputJson { public bool On; }
        class Inputs : JNInputSystem
        {
            static readonly KeyValue<Type, int> Map = NewMap();
            /// <summary>
            /// Move gets NId 1 and Fire NId 2, ids the packets carry.
            /// </summary>
            static KeyValue<Type, int> NewMap() { var m = new KeyValue<Type, int>(); m.Add(typeof(Move), 1); m.Add(typeof(Fire), 2); return m; }
            protected override KeyValue<Type, int> TClass => Map;
        }

        class FrameGame : JNSyncFrameService
        {
            public readonly List<(int, int)> Asks = new();
            public readonly UniTaskCompletionSource<JNFrameInfos> Answer = new();
            public readonly List<JNFrameInputs> Sent = new();
            public int Gathers;
            public override bool IsStartGame => true;
            public override SLogicSystem[] NewLogicSystems() => new SLogicSystem[] { new Inputs() };
            protected override JNFrameInputs GetInputs() { Gathers++; return GetSystem<Inputs>().Dequeue(); }
            protected override void OnSendInput(JNFrameInputs inputs) => Sent.Add(inputs);
            /// <summary>
            /// Answer stays pending until the test completes it; Asks is locked because requests
            /// may come from another thread.
            /// </summary>
            protected override UniTask<JNFrameInfos> OnServerData(int start, int end) { lock (Asks) Asks.Add((start, end)); return Answer.Task; }
        }

        /// <summary>
        /// Items match by Id, so an item with an existing id keeps its view.
        /// </summary>
        class Item : ISData { public override bool IsEquals(ISData data) => data.Id == Id; }
        class ItemViews : ViewData<Item>
        {
            public Item[] Data = Array.Empty<Item>();
            public readonly List<string> Log = new();
            /// <summary>
            /// ViewData needs an SViewSystem; a fresh one is enough here.
            /// </summary>
            public ItemViews() : base(new SViewSystem()) { }
            public override Item[] GetData() => Data;
            public override GameObject NewView(Item data) { Log.Add("new" + data.Id); return new GameObject("v" + data.Id); }
            public override void ViewUpdate(Item data, GameObject view) => Log.Add("update" + data.Id + ":" + view.name);
            public override void ViewRemove(GameObject view) => Log.Add("remove:" + view.name);
        }

        static T Started<T>(T service) where T : JNSyncDefaultService { service.Initialize(); return service; }

        static void EngineUpdate() => SingletonScene<UnityMainThreadDispatcher>.Instance.SendMessage("Update");

        // Bounded wait: true as soon as done() holds, false after 5 s.
        static bool Poll(Func<bool> done, bool pumpDispatcher = false)
        {
            var end = DateTime.UtcNow.AddSeconds(5);
            while (DateTime.UtcNow < end)
            {
                if (pumpDispatcher) EngineUpdate();
                if (done()) return true;
                Thread.Sleep(2);
            }
            // One last check after the deadline.
            return done();
        }

        static void AddFrames(FrameGame g, int from, int count)
        {
            for (var i = from; i < from + count; i++) g.AddFrame(new JNFrameInfo { Index = i });
        }

        /// <summary>
        /// Sets the pending input, takes it back out as the only packet, and stamps the client id
        /// as if from the server.
        /// </summary>
        static JNFrameInput Packet<T>(Inputs s, Action<T> set, int clientId) where T : JNInputBase, new()
        {
            set(s.Input<T>());
            var packet = s.Dequeue().Inputs.Single();
            packet.ClientId = clientId;
            return packet;
        }

        // ---- entities and components ----

        [Fact]
        public void CreateEntity_QueryAndComponentLifecycle()
        {
            var g = Started(new Game());
            var units = g.Contexts.GetContext<Units>();
            // NextId used up lastId, so the entity gets the following id.
            var lastId = g.GetSystem<JNRandomSystem>().NextId();

            var e = units.CreateEntity();
            var id = e.Id;
            Assert.Equal(lastId + 1, id);
            Assert.Same(e, units.Query(id));
            Assert.IsType<JNTransformComponent>(e.Transform);
            var lookup = (UnitLookup)e.CLookup;
            // Transform at 0, probe at 1, two indexes in all.
            Assert.Equal((0, 1, 2), (lookup.GetIndex<JNTransformComponent>(), lookup.GetIndex(typeof(Probe)), lookup.Count));

            Assert.Null(e.GetComponent<Probe>());
            var p = (Probe)e.AddComponent<Probe>();
            Assert.Same(p, e.GetComponent<Probe>());
            e.RemoveComponent<Probe>();
            Assert.Null(e.GetComponent<Probe>());
            Assert.Equal(new[] { "start:True", "destroy:True" }, p.Log);

            var q = (Probe)e.AddComponent<Probe>();
            e.Destroy();
            // Destroy runs the destroy callback while the probe is still attached, then drops the
            // entity from Query and GetEntities.
            Assert.Equal(new[] { "start:True", "destroy:True" }, q.Log);
            Assert.Null(units.Query(id));
            Assert.Empty(units.GetEntities());
            Assert.Throws<InvalidOperationException>(() => g.Contexts.GetContext<Absent>());
        }

        [Fact]
        public void DelayDestroy_RemovesOnlyAfterEveryContextHasUpdated()
        {
            var g = Started(new Game());
            var units = g.Contexts.GetContext<Units>();
            var items = g.Contexts.GetContext<Items>();
            var a = units.CreateEntity();
            var b = items.CreateEntity();
            var id = a.Id;
            var pa = (Probe)a.AddComponent<Probe>();
            pa.OnUpdate = a.DelayDestroy;
            var seenByLaterContext = false;
            ((Probe)b.AddComponent<Probe>()).OnUpdate = () => seenByLaterContext = units.Query(id) != null;

            g.Simulate();

            // Items update after Units and still find the entity; it goes only after every context
            // has updated.
            Assert.True(seenByLaterContext);
            Assert.Null(units.Query(id));
            Assert.Empty(units.GetEntities());
            Assert.Same(b, Assert.Single(items.GetEntities()));
            Assert.Equal(new[] { "start:True", "update:10", "destroy:True" }, pa.Log);
        }

        // ---- sync service ----

        [Fact]
        public void InitializeOrdersSystems_SimulateUpdatesSystemsThenContexts()
        {
            var log = new List<string>();
            var view = new ViewSys { Update = () => log.Add("view") };
            var g = Started(new Game
            {
                Logics = new SLogicSystem[] { new LogicSys { Update = dt => log.Add("logic" + dt) } },
                Datas = new SDataSystemBase[] { new DataSys { Update = () => log.Add("data") } },
                Views = new SViewSystem[] { view },
            });
            Assert.IsType<JNRandomSystem>(g.GetSystem<SBaseSystem>());
            Assert.Same(view, g.GetSystem<SViewSystem>());
            // No Inputs system was added, so GetSystem throws rather than giving null.
            Assert.Throws<InvalidOperationException>(() => g.GetSystem<Inputs>());

            var e = g.Contexts.GetContext<Units>().CreateEntity();
            ((Probe)e.AddComponent<Probe>()).OnUpdate = () => log.Add("context");
            g.Simulate();

            // Logic, data and view systems step before the contexts update their entities.
            Assert.Equal(new[] { "logic10", "data", "view", "context" }, log);
        }

        [Fact]
        public void MExecute_StepRunsWhenDispatcherUpdates()
        {
            var view = new ViewSys();
            var g = Started(new Game { Views = new SViewSystem[] { view } });

            // MExecute only queues the step on the main-thread dispatcher; it runs at the next
            // Update.
            g.MExecute(16);
            Assert.Equal(0, view.Executes);
            EngineUpdate();
            Assert.Equal(1, view.Executes);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StepThread_EndsOnTStopExecuteOrDispose(bool dispose)
        {
            var view = new ViewSys();
            var g = Started(new Game { Views = new SViewSystem[] { view } });

            g.TStartExecute(5);
            g.TStartExecute(5); // a second start replaces the first thread
            // Pumping the dispatcher lets the steps the thread queues run.
            Assert.True(Poll(() => view.Executes >= 3, pumpDispatcher: true));
            var thread = g.StepThread;
            if (dispose) g.Dispose(); else g.TStopExecute();

            // Once the thread ends, one Update drains what was already queued; 50 ms later another
            // must add no executes.
            Assert.True(thread.Join(5000));
            EngineUpdate();
            var executes = view.Executes;
            Thread.Sleep(50);
            EngineUpdate();
            Assert.Equal(executes, view.Executes);
        }

        // ---- frame sync ----

        [Fact]
        public void FramesApplyInOrder_GapAskedOnceAndFilled_ThenStepped()
        {
            var g = Started(new FrameGame());
            var inputs = g.GetSystem<Inputs>();
            var first = new JNFrameInfo { Index = 0 };
            first.Inputs.Add(Packet<Move>(inputs, m => m.X = 5, 3));
            first.Inputs.Add(Packet<Fire>(inputs, f => f.On = true, 4));
            g.AddFrame(first);
            g.AddFrame(new JNFrameInfo { Index = 2 });
            g.AddFrame(new JNFrameInfo { Index = 3 });
            // Frames 2 and 3 wait behind the missing frame 1; only frame 0 and its empty entry are
            // queued, and one request goes out.
            Assert.Equal(0, g.NLocalFrame);
            Assert.Equal(2, g.NFrameQueue.Count);
            Assert.Equal(new[] { (0, 0) }, g.Asks);

            var answer = new JNFrameInfos();
            for (var i = 1; i <= 3; i++) answer.Frames.Add(new JNFrameInfo { Index = i });
            g.Answer.TrySetResult(answer);
            // Frames 1-3 fill the gap without doubling 2 and 3: four frames, each with its empty
            // entry, give 8.
            Assert.True(Poll(() => g.NFrameQueue.Count == 8));

            // Each network frame is followed by one empty entry: two 33 ms steps per frame.
            var queue = g.NFrameQueue.ToArray();
            Assert.Equal(new[] { 0, 1, 2, 3 }, queue.Where((_, i) => i % 2 == 0).Select(f => f.Index));
            Assert.All(queue.Where((_, i) => i % 2 == 1), f => Assert.Equal(new JNFrameInfo(), f));
            // Adding frame 3 while the gap was being asked for did not ask again.
            Assert.Single(g.Asks);

            // The first 20 ms is short of a step; the second applies frame 0, whose inputs are
            // then found by client id.
            g.MExecute(20);
            Assert.Equal(8, g.NFrameQueue.Count);
            Assert.Null(inputs.SInput<Move>(3));
            g.MExecute(20);
            Assert.Equal(7, g.NFrameQueue.Count);
            Assert.Equal(5, ((Move)inputs.SInput<Move>(3)).X);
            Assert.True(((Fire)inputs.SInput<Fire>(4)).On);
        }

        class FailingFrameGame : FrameGame
        {
            protected override async UniTask<JNFrameInfos> OnServerData(int start, int end)
            {
                lock (Asks) Asks.Add((start, end));
                throw new InvalidOperationException("server unreachable");
            }
        }

        [Fact]
        public void GapRequest_AfterAFailedAnswer_TheNextGapAsksAgain()
        {
            var g = Started(new FailingFrameGame());
            g.AddFrame(new JNFrameInfo { Index = 1 });
            // Frame 2 is added repeatedly until a second request appears, so a failed answer must
            // not leave the gap marked as asked.
            Assert.True(Poll(() =>
            {
                g.AddFrame(new JNFrameInfo { Index = 2 });
                lock (g.Asks) return g.Asks.Count >= 2;
            }));
            Assert.Equal((-1, 0), g.Asks[1]);
        }

        [Fact]
        public void Execute_StepsAtDyTimePace_IdleTimeDoesNotBuildUp()
        {
            var g = Started(new FrameGame());
            // 500 ms with an empty queue is dropped, not saved for later.
            g.MExecute(500);
            AddFrames(g, 0, 2);
            Assert.Equal(33, g.DyTime());

            var counts = new List<int>();
            for (var i = 0; i < 6; i++) { g.MExecute(20); counts.Add(g.NFrameQueue.Count); }

            // At a 33 ms pace with 20 ms calls: 20 no step, 40 step (7 left), 27 none, 47 step (14
            // left), 34 step (1 left), 21 none.
            Assert.Equal(new[] { 4, 3, 3, 2, 1, 1 }, counts);
            Assert.False(g.IsLoop);
        }

        [Theory]
        [InlineData(2, 33)]
        [InlineData(5, 20)]
        [InlineData(10, 0)]
        [InlineData(11, 0)]
        [InlineData(13, 0)]
        public void DyTime_ShrinksWithBacklogAndIsZeroFrom20Entries(int frames, int dyTime)
        {
            var g = Started(new FrameGame());
            AddFrames(g, 0, frames);
            Assert.Equal(dyTime, g.DyTime());
        }

        [Fact]
        public void Execute_LongBacklog_CatchesUpInABurst_ThenDrainsAtPace()
        {
            var g = Started(new FrameGame());
            AddFrames(g, 0, 15);

            // 15 frames make 30 entries; one call catches up in a loop down to 19, just under the
            // 20 where the pace is zero.
            g.MExecute(1);
            Assert.True(g.IsLoop);
            Assert.Equal(19, g.NFrameQueue.Count);

            // The 100-call cap bounds the loop.
            for (var i = 0; i < 100 && g.NFrameQueue.Count > 0; i++) g.MExecute(40);
            Assert.Empty(g.NFrameQueue);
            Assert.False(g.IsLoop);
        }

        [Fact]
        public void Inputs_GatheredEvery33ms_SentOnlyWhenThereAreAny()
        {
            var g = Started(new FrameGame());
            // Inputs are gathered on a timer: 20 ms is short, 40 ms gathers once, and an empty
            // gather sends nothing.
            g.MExecute(20);
            Assert.Equal(0, g.Gathers);
            g.MExecute(20);
            Assert.Equal(1, g.Gathers);
            Assert.Empty(g.Sent);

            g.GetSystem<Inputs>().Input<Fire>().On = true;
            // 33 ms more is still short of the next gather; one more ms reaches it.
            g.MExecute(33);
            Assert.Equal(1, g.Gathers);
            g.MExecute(1);
            Assert.Equal(2, g.Gathers);
            // One packet was sent, holding Fire with NId 2.
            Assert.Equal(2, Assert.Single(Assert.Single(g.Sent).Inputs).NId);
        }

        // ---- state sync ----

        [Fact]
        public void StateServices_OneSimulatePer66ms_KeepingRemainder()
        {
            foreach (var s in new JNSyncDefaultService[] { new JNSStateClientService(), new JNSStateServerService() })
            {
                s.Initialize();
                var steps = 0;
                // Added after Initialize, so Sync and Contexts are set by hand.
                s.Add(new LogicSys { Sync = s, Contexts = s.Contexts, Update = _ => steps++ });

                var seen = new List<int>();
                foreach (var ms in new[] { 50, 50, 50, 200, 0, 0, 0 }) { s.MExecute(ms); seen.Add(steps); }

                // At most one Simulate per call with the rest kept: 50 none, 100 one (34 left), 84
                // one (18), 218 one (152), then 86 one (20), then none.
                Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 5 }, seen);
            }
        }

        // ---- inputs ----

        [Fact]
        public void InputDequeueEnqueueThenSInputAfterSyncUpdate()
        {
            var g = Started(new Game { Logics = new SLogicSystem[] { new Inputs() } });
            var inputs = g.GetSystem<Inputs>();

            inputs.Input<Move>().X = 3;
            // Input gives the same pending object until Dequeue takes it.
            Assert.Same(inputs.Input<Move>(), inputs.Input<Move>());
            var packet = Assert.Single(inputs.Dequeue().Inputs);
            Assert.Equal((1, "{\"X\":3}"), (packet.NId, packet.Input.ToStringUtf8()));
            // Dequeue cleared the pending input.
            Assert.Empty(inputs.Dequeue().Inputs);

            packet.ClientId = 7;
            inputs.Enqueue(packet);
            // Enqueued inputs show up only after the next Simulate.
            Assert.Null(inputs.SInputOne<Move>());
            g.Simulate();

            Assert.Equal(3, ((Move)inputs.SInput<Move>(7)).X);
            Assert.Equal(3, ((Move)inputs.SInputOne<Move>()).X);
            Assert.Equal(new[] { 7 }, inputs.SInput<Move>().Keys);
        }

        [Fact]
        public void SInput_LaterInputOfAClientWins_AndEachUpdateRebuilds()
        {
            var g = Started(new Game { Logics = new SLogicSystem[] { new Inputs() } });
            var inputs = g.GetSystem<Inputs>();
            inputs.Enqueue(Packet<Move>(inputs, m => m.X = 1, 7));
            inputs.Enqueue(Packet<Move>(inputs, m => m.X = 2, 7));
            inputs.Enqueue(Packet<Fire>(inputs, f => f.On = true, 8));

            g.Simulate();
            Assert.Equal(2, ((Move)inputs.SInput<Move>(7)).X);
            // Inputs are kept per type and client; a later Move from client 7 replaces the earlier
            // one.
            Assert.Null(inputs.SInput<Move>(8));
            Assert.True(((Fire)inputs.SInput<Fire>(8)).On);

            g.Simulate();
            // A Simulate with no new inputs clears those of the last one.
            Assert.Empty(inputs.SInput<Move>());
            Assert.Null(inputs.SInputOne<Fire>());
        }

        // ---- random and ids ----

        [Fact]
        public void SameSeedDrawsSameSequence_InRange()
        {
            static long[] Draw(JNRandomSystem r) =>
                Enumerable.Range(0, 50).SelectMany(_ => new[] { r.Float().rawValue, r.Int(10, 5) }).ToArray();
            var a = Draw(new JNRandomSystem(42));

            Assert.Equal(a, Draw(new JNRandomSystem(42)));
            Assert.NotEqual(a, Draw(new JNRandomSystem(43)));
            // Float's raw values fall in 0 to 999 and Int(10, 5) in 5 to 9.
            Assert.All(a.Where((_, i) => i % 2 == 0), v => Assert.InRange(v, 0, 999));
            Assert.All(a.Where((_, i) => i % 2 == 1), v => Assert.InRange(v, 5, 9));
        }

        [Fact]
        public void NextId_CountsUp_SetIdValueOnlyRaises()
        {
            var r = new JNRandomSystem(1);
            Assert.Equal(1UL, r.NextId());
            r.SetIdValue(100, 200);
            Assert.Equal(101UL, r.NextId());
            // A lower value leaves the counter as it was.
            r.SetIdValue(50, 200);
            Assert.Equal(102UL, r.NextId());
        }

        // ---- view mirroring ----

        [Fact]
        public void ViewsFollowTheData()
        {
            var v = new ItemViews();
            string Step(params ulong[] ids)
            {
                v.Log.Clear();
                v.Data = ids.Select(id => new Item { Id = id }).ToArray();
                v.Execute();
                return string.Join(" ", v.Log);
            }

            // Each Execute updates existing items and creates then updates new ones in data order,
            // and removes views of missing items last.
            Assert.Equal("new1 update1:v1 new2 update2:v2", Step(1, 2));
            Assert.Equal("update2:v2 new3 update3:v3 remove:v1", Step(2, 3));
            Assert.Equal("update3:v3 remove:v2", Step(3));
            Assert.Equal("update3:v3", Step(3));
            Assert.Equal("remove:v3", Step());
        }
    }
}
