using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MelveRel.Runtime;
using MelveRel.Runtime.System;
using MelveRel.Runtime.Util;
using MelveRel.Util;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// These tests use process-wide singletons such as JNetGame.Instance and the main-thread
    /// dispatcher, so this collection runs apart from other collections.
    /// </summary>
    [CollectionDefinition("Runtime", DisableParallelization = true)]
    public class RuntimeCollection
    {
    }

    [Collection("Runtime")]
    public class RuntimeTests
    {
        private class RecordingSystem : SystemBase
        {
            private readonly List<string> _log;
            private readonly string _name;
            private readonly int _delay;

            public RecordingSystem(List<string> log, string name, int delay)
            {
                _log = log;
                _name = name;
                _delay = delay;
            }

            public override async Task OnInit()
            {
                _log.Add(_name + " init");
                await Task.Delay(_delay);
                _log.Add(_name + " ready");
            }

            public override void OnClose()
            {
                _log.Add(_name + " close");
            }
        }

        [Fact]
        public async Task JNetGameStartsSystemsInOrderAndClosesThemOnQuitAndDestroy()
        {
            var log = new List<string>();
            var game = JNetGame.Instance;
            // The null entry is skipped; a's 50 ms delay shows each OnInit is awaited before the
            // next system starts.
            await game.Init(new SystemBase[] { new RecordingSystem(log, "a", 50), null, new RecordingSystem(log, "b", 0) });
            Assert.Equal(new[] { "a init", "a ready", "b init", "b ready" }, log);

            log.Clear();
            // Quitting closes every system in init order.
            game.SendMessage("OnApplicationQuit");
            Assert.Equal(new[] { "a close", "b close" }, log);

            log.Clear();
            // OnDestroy closes the systems again and drops the instance, so Instance gives a new
            // one.
            game.SendMessage("OnDestroy");
            Assert.Equal(new[] { "a close", "b close" }, log);
            Assert.NotSame(game, JNetGame.Instance);

            // JNSystemLoad.Init completes synchronously.
            Assert.True(new JNSystemLoad().Init().GetAwaiter().IsCompleted);
        }

        [Fact]
        public void EventDispatcherRunsListenersByIdAndSignature()
        {
            var events = new EventDispatcher();
            var heard = new List<string>();
            Action plain = () => heard.Add("plain");
            Action<string> typed = s => heard.Add("typed " + s);
            events.AddListener("e", plain);
            events.AddListener("e", typed);
            events.AddListener<int>("e", i => heard.Add("int " + i));
            events.AddListener("other", () => heard.Add("other"));

            events.Dispatch("e", "x");
            events.Dispatch("e");
            // Listeners are picked by argument signature: "x" reaches only the Action<string>, no
            // argument only the Action, and the int listener hears neither.
            Assert.Equal(new[] { "typed x", "plain" }, heard);

            heard.Clear();
            events.RemoveListener("e", plain);
            events.RemoveListener("e", typed);
            events.Dispatch("e", "x");
            events.Dispatch("e");
            events.Dispatch("e", 5);
            Assert.Equal(new[] { "int 5" }, heard);
        }

        [Fact]
        public void ListenersThatRemoveThemselvesWhileDispatchedLetTheOthersRun()
        {
            var events = new EventDispatcher();
            var heard = new List<string>();
            Action once = null;
            Action<string> typedOnce = null;
            once = () => { heard.Add("once"); events.RemoveListener("e", once); };
            typedOnce = s => { heard.Add("typed once"); events.RemoveListener("e", typedOnce); };
            events.AddListener("e", once);
            events.AddListener("e", typedOnce);
            events.AddListener("e", () => heard.Add("plain"));
            events.AddListener<string>("e", s => heard.Add("typed " + s));

            for (var i = 0; i < 2; i++)
            {
                events.Dispatch("e");
                events.Dispatch("e", "x");
            }
            // Second round: the self-removed listeners are gone, the rest still run.
            Assert.Equal(new[] { "once", "plain", "typed once", "typed x", "plain", "typed x" }, heard);
        }

        [Fact]
        public void TryMainDispatchRunsAtTheNextUpdateAndLogsAThrowingListener()
        {
            var events = new EventDispatcher();
            var heard = new List<string>();
            events.AddListener<string>("e", s => heard.Add(s));
            events.AddListener("bad", () => throw new InvalidOperationException("listener failed"));

            events.TryMainDispatch("e", "queued");
            events.TryMainDispatch("bad");
            // TryMainDispatch only queues; nothing runs until the dispatcher's Update.
            Assert.Empty(heard);

            var error = new StringWriter();
            var stderr = Console.Error;
            // stderr is captured to see the throwing listener logged; restored in finally for the
            // other tests.
            Console.SetError(error);
            try
            {
                SingletonScene<UnityMainThreadDispatcher>.Instance.SendMessage("Update");
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Equal(new[] { "queued" }, heard);
            Assert.Contains("listener failed", error.ToString());
        }

        [Fact]
        public void NewsContextLeavesNullDataOutOfItsJson()
        {
            var empty = JsonConvert.SerializeObject(new NewsContext<string> { state = 1, msg = "ok" });
            Assert.Equal("{\"state\":1,\"msg\":\"ok\"}", empty);

            var full = JsonConvert.SerializeObject(new NewsContext<string> { state = 0, msg = "ok", data = "d" });
            Assert.Contains("\"data\":\"d\"", full);
        }
    }
}
