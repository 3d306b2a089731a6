using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using GameServer;
using Google.Protobuf;
using MelveRel.Network;
using MelveRel.Network.Entity;
using MelveRel.Network.Group;
using MelveRel.Network.Util;
using Xunit;
using StringValue = Google.Protobuf.WellKnownTypes.StringValue;

namespace Tests
{
    /// <summary>
    /// Networking on loopback, on free ports chosen here through the GetPort, GetEndPoint
    /// and GetUrl overrides.
    /// </summary>
    public class NetworkTests
    {
        private class TestServer : JNTCPServer
        {
            private readonly int _port;
            public TestServer(int port) { _port = port; }
            protected override async UniTask<int> GetPort()
            {
                await UniTask.NextFrame();
                return _port;
            }
        }

        private class TestClient : JNTCPClient
        {
            private readonly int _port;
            public TestClient(int port) { _port = port; }
            protected override async UniTask<string> GetEndPoint()
            {
                await UniTask.NextFrame();
                return $"127.0.0.1:{_port}";
            }
        }

        private class TestSocket : JNSocket
        {
            private readonly string _url;
            public TestSocket(string url) { _url = url; }
            protected override async UniTask<string> GetUrl()
            {
                await UniTask.NextFrame();
                return _url;
            }
        }

        /// <summary>
        /// Binding port 0 lets the system pick an unused loopback port, released again for the
        /// server to bind.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Polls until done holds or the timeout passes.
        /// </summary>
        private static async Task<bool> WaitUntil(Func<bool> done, int timeout = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.ElapsedMilliseconds > timeout)
                {
                    return false;
                }
                // A timeout gives false instead of throwing, so each caller asserts the result.
                await Task.Delay(10);
            }
            return true;
        }

        private static StringValue Text(string value) => new StringValue { Value = value };

        private static string Read(byte[] bytes) => StringValue.Parser.ParseFrom(bytes).Value;

        [Fact]
        public void EncryptThenParse_GivesBackIdHIdAndBody()
        {
            var data = JNetParam.Build(7, 300).SetData(Text("hello")).Encrypt().Parse();
            Assert.Equal(7, data.ID);
            Assert.Equal(300, data.HId);
            Assert.Equal("hello", Read(data.Bytes));
        }

        [Fact]
        public void Frame_IsBigEndianIdThenHIdThenBody()
        {
            // Big-endian: 0x01020304 gives bytes 1,2,3,4 and 0x0A0B0C0D gives 10,11,12,13, then
            // the body as protobuf bytes.
            var bytes = JNetParam.Build(0x01020304, 0x0A0B0C0D).SetData(Text("ab")).Encrypt();
            Assert.Equal(new byte[] { 1, 2, 3, 4, 10, 11, 12, 13 }.Concat(Text("ab").ToByteArray()), bytes);
            // Without data the frame is the 8 header bytes; negative ids survive.
            var empty = JNetParam.Build(-1, 12).Encrypt();
            // -1 in two's complement is four 255 bytes; 12 is 0,0,0,12.
            Assert.Equal(new byte[] { 255, 255, 255, 255, 0, 0, 0, 12 }, empty);
            var back = empty.Parse();
            Assert.Equal(-1, back.ID);
            Assert.Equal(12, back.HId);
            Assert.Empty(back.Bytes);
        }

        [Fact]
        public void Client_Offline_DropsSends_AndGetByteSizeKeepsLastSizePerHId()
        {
            // Never connected: sends are dropped without an error, but still counted.
            var client = new JNTCPClient();
            client.Send(5, Text(new string('x', 100)));
            client.Send(5, Text("y"));
            client.Send(6);
            // Only the last send per hId is kept: the 100-char send is replaced by "y", 8 header
            // bytes plus its body.
            Assert.Equal(8 + Text("y").CalculateSize(), client.GetByteSize(5));
            // A send without a body counts the 8 header bytes alone; an hId never sent gives 0.
            Assert.Equal(8, client.GetByteSize(6));
            Assert.Equal(0, client.GetByteSize(7));
            // A reply nobody waits for is counted under hId 0, which the total includes.
            client.Dispatch(JNetParam.Build(1, 0).SetByte(new byte[3]));
            // The total is hId 5, hId 6's 8 bytes and 3 for the dispatched reply, which is counted
            // by its body alone.
            Assert.Equal(client.GetByteSize(5) + 8 + 3, client.GetByteSize());
        }

        [Fact]
        public async Task ConnectMessagesCallbacksAndDisconnect()
        {
            var port = FreePort();
            var server = new TestServer(port);
            var client = new TestClient(port);
            string clientId = null, closedId = null, pushed = null;
            JNServerParam request = null;
            int connects = 0, disconnects = 0;
            // Ids 11 and 12 carry connect and disconnect; on the server the parameter names the
            // client.
            server.AddListener(11, p => clientId = p.Client);
            server.AddListener(12, p => closedId = p.Client);
            server.AddListener(100, p => request = p);
            // Replying with the request's MessageID completes the client's awaiting SendCallback.
            server.AddListener(200, p => server.SendCallback(p.Client, p.MessageID, Text("re:" + Read(p.Message))));
            client.AddListener(11, _ => Interlocked.Increment(ref connects));
            client.AddListener(12, _ => Interlocked.Increment(ref disconnects));
            client.AddListener(101, b => pushed = Read(b));
            try
            {
                await server.OnInit();
                await client.OnInit();
                Assert.True(await WaitUntil(() => clientId != null && connects == 1));
                Assert.True(client.IsOpen);

                client.Send(100, Text("hi"));
                Assert.True(await WaitUntil(() => request != null));
                Assert.Equal(clientId, request.Client);
                Assert.Equal("hi", Read(request.Message));

                server.Send(clientId, 101, Text("push"));
                Assert.True(await WaitUntil(() => pushed != null));
                Assert.Equal("push", pushed);
                // The server counts its own sends per hId, 8 header bytes plus body.
                Assert.Equal(8 + Text("push").CalculateSize(), server.GetByteSize(101));

                Assert.Equal("re:q", Read(await client.SendCallback(200, Text("q"))));
                // Nobody listens on 201, so after 300 ms the call gives null.
                Assert.Null(await client.SendCallback(201, Text("nobody answers"), 300));

                client.OnClose();
                // A second close must not raise a second disconnect.
                client.OnClose();
                Assert.True(await WaitUntil(() => closedId == clientId && disconnects == 1));
                Assert.False(client.IsOpen);
            }
            finally
            {
                // Runs even after the closes above; repeated OnClose is part of what these tests
                // cover.
                client.OnClose();
                server.OnClose();
            }
        }

        [Fact]
        public async Task AllSend_WithFilter_ReachesOnlyKeptClients()
        {
            var port = FreePort();
            var server = new TestServer(port);
            var ids = new ConcurrentQueue<string>();
            server.AddListener(11, p => ids.Enqueue(p.Client));
            var a = new TestClient(port);
            var b = new TestClient(port);
            var gotA = new ConcurrentQueue<string>();
            var gotB = new ConcurrentQueue<string>();
            a.AddListener(300, x => gotA.Enqueue(Read(x)));
            b.AddListener(300, x => gotB.Enqueue(Read(x)));
            try
            {
                await server.OnInit();
                await a.OnInit();
                // b starts only once a's id is queued, so the single id is a's.
                Assert.True(await WaitUntil(() => ids.Count == 1));
                var idA = ids.Single();
                await b.OnInit();
                Assert.True(await WaitUntil(() => ids.Count == 2));

                // The filter sees each server-side connection; only a's id passes.
                server.AllSend(300, Text("kept"), c => c.Id == idA);
                server.AllSend(300, Text("all"));
                // Each connection keeps order, so once "all" is in, a stray "kept" would be too.
                Assert.True(await WaitUntil(() => gotA.Count == 2 && gotB.Count == 1));
                Assert.Equal(new[] { "kept", "all" }, gotA);
                Assert.Equal(new[] { "all" }, gotB);
            }
            finally
            {
                a.OnClose();
                b.OnClose();
                server.OnClose();
            }
        }

        [Fact]
        public async Task Client_DropsSendsWhileOffline_AndReconnectsAfterServerRestarts()
        {
            var port = FreePort();
            var first = new TestServer(port);
            // Same port as the first server; it binds only after the first has closed.
            var second = new TestServer(port);
            var client = new TestClient(port);
            int connects = 0, disconnects = 0;
            var got = new ConcurrentQueue<string>();
            client.AddListener(11, _ => Interlocked.Increment(ref connects));
            client.AddListener(12, _ => Interlocked.Increment(ref disconnects));
            second.AddListener(100, p => got.Enqueue(Read(p.Message)));
            try
            {
                await first.OnInit();
                await client.OnInit();
                Assert.True(await WaitUntil(() => connects == 1));
                first.OnClose();
                Assert.True(await WaitUntil(() => disconnects == 1));
                Assert.False(client.IsOpen);
                // Sent while offline; this must be dropped rather than held for later.
                client.Send(100, Text("offline"));

                await second.OnInit();
                // The client reconnects by itself to the restarted server.
                Assert.True(await WaitUntil(() => connects == 2));
                client.Send(100, Text("online"));
                // Had "offline" been kept for later, it would arrive first.
                Assert.True(await WaitUntil(() => !got.IsEmpty));
                Assert.Equal(new[] { "online" }, got);
            }
            finally
            {
                client.OnClose();
                first.OnClose();
                second.OnClose();
            }
        }

        [Fact]
        public async Task Socket_GetsBackWhatItSentThroughGameServer()
        {
            // The echo server sends back what it gets; using disposes it at the end.
            using var server = new EchoServer(FreePort());
            server.Start();
            var socket = new TestSocket(server.Url);
            var got = new ConcurrentQueue<string>();
            socket.AddListener(400, b => got.Enqueue(Read(b)));
            try
            {
                await socket.OnInit();
                socket.Send(400, Text("echo"));
                Assert.True(await WaitUntil(() => !got.IsEmpty));
                Assert.Equal(new[] { "echo" }, got);
            }
            finally
            {
                socket.OnClose();
                socket.OnClose();
            }
        }

        [Fact]
        public async Task Group_HearsEveryClient_AndFilteredSendReachesKeptOnes()
        {
            var port = FreePort();
            var server = new TestServer(port);
            var ids = new ConcurrentQueue<string>();
            var got = new ConcurrentQueue<(string client, string text)>();
            server.AddListener(11, p => ids.Enqueue(p.Client));
            server.AddListener(500, p => got.Enqueue((p.Client, Read(p.Message))));
            // Listeners on the group hear events from every client added to it, so two connects
            // are expected.
            var group = new JNClientGroup<TestClient>();
            var connects = 0;
            var heard = new ConcurrentQueue<string>();
            group.AddListener(11, _ => Interlocked.Increment(ref connects));
            group.AddListener(501, b => heard.Enqueue(Read(b)));
            var a = new TestClient(port);
            var b = new TestClient(port);
            try
            {
                await server.OnInit();
                await group.OnInit();
                group.AddClient(a);
                Assert.True(await WaitUntil(() => ids.Count == 1));
                var idA = ids.Single();
                group.AddClient(b);
                Assert.True(await WaitUntil(() => connects == 2 && ids.Count == 2));

                server.AllSend(501, Text("to all"));
                Assert.True(await WaitUntil(() => heard.Count == 2));

                // The filter gets the client objects, so a is matched by reference.
                group.Send(500, Text("kept"), c => c == a);
                group.Send(500, Text("all"));
                // Each connection keeps order, so once both "all" are in, a stray "kept" would be too.
                Assert.True(await WaitUntil(() => got.Count(x => x.text == "all") == 2));
                Assert.Equal(new[] { idA }, got.Where(x => x.text == "kept").Select(x => x.client));
            }
            finally
            {
                group.OnClose();
                server.OnClose();
            }
        }
    }
}
