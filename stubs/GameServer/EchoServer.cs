// Stand-in for the game's WebSocket server, which is not part of this program: a small WebSocket
// server on 127.0.0.1 (System.Net.HttpListener), at a port its caller chooses, that sends each
// binary message it receives back to its sender. Text messages get no answer.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public class EchoServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<WebSocket, byte> _sockets = new ConcurrentDictionary<WebSocket, byte>();
        private int _stopped;

        public EchoServer(int port)
        {
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public int Port { get; }

        /// <summary>
        /// The url clients connect to.
        /// </summary>
        public string Url => $"ws://127.0.0.1:{Port}/";

        /// <summary>
        /// Starts listening. Throws when the port is taken.
        /// </summary>
        public void Start()
        {
            _listener.Start();
            _ = AcceptLoopAsync();
        }

        /// <summary>
        /// Stops listening and drops every connection. Stopping again does nothing.
        /// </summary>
        public void Stop()
        {
            if (Interlocked.Exchange(ref _stopped, 1) != 0)
            {
                return;
            }
            foreach (var socket in _sockets.Keys)
            {
                socket.Abort();
            }
            _listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task AcceptLoopAsync()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Stopped.
                    return;
                }
                _ = ServeAsync(context);
            }
        }

        private async Task ServeAsync(HttpListenerContext context)
        {
            if (!context.Request.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                return;
            }
            WebSocket socket;
            try
            {
                socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            }
            catch (Exception)
            {
                return;
            }
            _sockets[socket] = 0;
            if (Volatile.Read(ref _stopped) != 0)
            {
                socket.Abort();
            }
            var buffer = new byte[8192];
            var message = new MemoryStream();
            try
            {
                while (true)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        if (result.MessageType == WebSocketMessageType.Binary)
                        {
                            await socket.SendAsync(new ArraySegment<byte>(message.ToArray()), WebSocketMessageType.Binary, true, CancellationToken.None);
                        }
                        message.SetLength(0);
                    }
                }
            }
            catch (Exception)
            {
                // The client went away or the server stopped.
            }
            _sockets.TryRemove(socket, out _);
            socket.Dispose();
        }
    }
}
