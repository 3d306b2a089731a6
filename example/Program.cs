// The start: no engine is here, so this console program does the engine's part and no more. It
// loads the configuration, builds the UI, starts the network systems through JNetGame, steps a
// state-sync service while running the main-thread dispatcher, then sends the engine's quit.
// Usage: dotnet run --project example -- [dataDir] [uiDir] [port]
using System;
using System.IO;
using System.Threading.Tasks;
using Common;
using Cysharp.Threading.Tasks;
using FairyGUI;
using GameConfig;
using Google.Protobuf.WellKnownTypes;
using Hall;
using Luban;
using MainUI;
using MelveRel.Network;
using MelveRel.Runtime;
using MelveRel.Runtime.System;
using MelveRel.Runtime.Util;
using MelveRel.Sync.State;
using MelveRel.Sync.System;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        var dataDir = args.Length > 0 ? args[0] : "001_GameConfig/Data";
        var uiDir = args.Length > 1 ? args[1] : "001_GameConfig/UI";
        // The port is shared by the server and the client; a third argument that is not an integer
        // makes int.Parse throw.
        var port = args.Length > 2 ? int.Parse(args[2]) : 9001;

        // Configuration
        var tables = new Tables(name => new ByteBuf(File.ReadAllBytes(dataDir + "/" + name + ".bytes")));
        Console.WriteLine("[config] " + tables.TbGGlobal.DataList[0]);
        Console.WriteLine("[config] " + tables.TbGRole.DataList[0]);
        Console.WriteLine("[config] " + tables.TbGGift.DataList[0]);

        // UI
        UIPackage.AddPackage(uiDir + "/Common");
        UIPackage.AddPackage(uiDir + "/Hall");
        UIPackage.AddPackage(uiDir + "/MainUI");
        // Binding runs after the packages load and before any CreateInstance, so CreateObject
        // builds the generated UI_ classes and the casts inside CreateInstance and on
        // m_StartSeason hold.
        CommonBinder.BindAll();
        HallBinder.BindAll();
        MainUIBinder.BindAll();
        var mainUI = UI_MainUI.CreateInstance();
        Console.WriteLine($"[ui] {mainUI.GetType().Name}: m_View={mainUI.m_View.name}, m_Tip={mainUI.m_Tip.name}");
        var hallUI = UI_HallUI.CreateInstance();
        var start = (UI_ButtonDefault)hallUI.m_StartSeason;
        Console.WriteLine($"[ui] {hallUI.GetType().Name}: m_StartSeason={start.GetType().Name} (m_bg={start.m_bg.name}, m_name={start.m_name.name})");

        // Network systems started through JNetGame
        var server = new ExampleServer(port);
        var client = new ExampleClient(port);
        // RunContinuationsAsynchronously stops the code awaiting this task from running inline
        // inside the client's listener when the result is set.
        var received = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        // A type 100 message is logged, then answered with a type 101 message to the same client.
        server.AddListener(100, param =>
        {
            Console.WriteLine($"[server] from {param.Client}: {StringValue.Parser.ParseFrom(param.Message).Value}");
            server.Send(param.Client, 101, new StringValue { Value = "welcome" });
        });
        // A type 102 message is answered through SendCallback with the request's MessageID, which
        // lets the client's awaiting SendCallback take it as its reply.
        server.AddListener(102, param => server.SendCallback(param.Client, param.MessageID, new StringValue { Value = "pong" }));
        // TrySetResult ignores any later 101 message instead of throwing.
        client.AddListener(101, bytes => received.TrySetResult(StringValue.Parser.ParseFrom(bytes).Value));
        // Init starts the systems in array order and skips the null entry.
        await JNetGame.Instance.Init(new SystemBase[] { server, null, client });
        // Polls up to 100 times at 50 ms, about 5 s, then sends whether or not the client is open.
        for (var i = 0; i < 100 && !client.IsOpen; i++)
        {
            await Task.Delay(50);
        }
        client.Send(100, new StringValue { Value = "hello" });
        // WhenAny yields whichever task ends first, so comparing the result with received.Task
        // tells a reply from the 5000 ms delay.
        var first = await Task.WhenAny(received.Task, Task.Delay(5000));
        Console.WriteLine("[client] " + (first == received.Task ? received.Task.Result : "no message"));
        var reply = await client.SendCallback(102, new StringValue { Value = "ping" }, 5000);
        // A null reply is printed as a timeout.
        Console.WriteLine("[client] callback: " + (reply == null ? "timeout" : StringValue.Parser.ParseFrom(reply).Value));

        // A state-sync service stepped by the host, the dispatcher updated each frame
        var service = new ExampleStateService();
        service.Initialize();
        // The frame time is set by hand to 0.04 s before the five stepped frames.
        UnityEngine.Time.deltaTime = 0.04f;
        for (var frame = 0; frame < 5; frame++)
        {
            service.MExecute();
            // SendMessage invokes the dispatcher's private Update, which runs on this thread every
            // action queued since the last frame.
            SingletonScene<UnityMainThreadDispatcher>.Instance.SendMessage("Update");
        }
        service.Dispose();

        // The engine quits: JNetGame closes its systems.
        JNetGame.Instance.SendMessage("OnApplicationQuit");
        Console.WriteLine("[example] closed");
        return 0;
    }

    private class ExampleServer : JNTCPServer
    {
        private readonly int _port;
        public ExampleServer(int port) => _port = port;

        protected override async UniTask<int> GetPort()
        {
            await UniTask.NextFrame();
            return _port;
        }
    }

    private class ExampleClient : JNTCPClient
    {
        private readonly int _port;
        public ExampleClient(int port) => _port = port;

        protected override async UniTask<string> GetEndPoint()
        {
            await UniTask.NextFrame();
            return "127.0.0.1:" + _port;
        }
    }

    private class ExampleStateService : JNSStateServerService
    {
        /// <summary>
        /// The service is given a single logic system, TickLog.
        /// </summary>
        public override SLogicSystem[] NewLogicSystems() => new SLogicSystem[] { new TickLog() };
    }

    private class TickLog : SLogicSystem
    {
        private int _steps;
        public override void OnSyncUpdate(int dt)
        {
            // The counter belongs to the instance, so steps print as 1, 2, 3 and so on.
            Console.WriteLine($"[sync] simulate step {++_steps}, dt={dt} ms");
        }
    }
}
