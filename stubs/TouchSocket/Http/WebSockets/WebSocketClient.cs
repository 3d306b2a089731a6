// Stand-in for TouchSocket (TouchSocket.Http.WebSockets), which is not served here: a WebSocket
// client over System.Net.WebSockets.ClientWebSocket, with the reconnection its config asks for.
// ClientWebSocket gives messages, not wire frames, so each whole message arrives as one frame
// with FIN set.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;

namespace TouchSocket.Http.WebSockets
{
    public class WebSocketClient : IDisposable
    {
        private const int ConnectTimeout = 5000;
        private const int CloseTimeout = 1000;

        private readonly object _lock = new object();
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private TouchSocketConfig _config = new TouchSocketConfig();
        private CancellationTokenSource _stop = new CancellationTokenSource();
        private ClientWebSocket _socket;
        private Task _receiveLoop = Task.CompletedTask;
        private bool _closed;

        public event Func<WebSocketClient, WSDataFrameEventArgs, Task> Received;

        public Task SetupAsync(TouchSocketConfig config)
        {
            _config = config ?? new TouchSocketConfig();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Connects to the config's remote host (a ws:// url). Throws when the server cannot be
        /// reached; reconnection only follows a connection that was made.
        /// </summary>
        public void Connect()
        {
            ConnectCoreAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends data as one binary message. Sends keep the order of the calls.
        /// </summary>
        public async Task SendAsync(byte[] data)
        {
            var socket = _socket;
            if (socket == null || socket.State != WebSocketState.Open)
            {
                throw new InvalidOperationException("The client is not connected");
            }
            await _sendLock.WaitAsync();
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        /// <summary>
        /// Closes the connection with a close handshake (aborting it when the server does not
        /// answer in time) and stops reconnecting. Closing again does nothing.
        /// </summary>
        public void Close()
        {
            ClientWebSocket socket;
            Task receiveLoop;
            CancellationTokenSource stop;
            lock (_lock)
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;
                stop = _stop;
                socket = _socket;
                receiveLoop = _receiveLoop;
            }
            stop.Cancel();
            if (socket == null)
            {
                return;
            }
            try
            {
                if (_sendLock.Wait(CloseTimeout))
                {
                    try
                    {
                        using var timeout = new CancellationTokenSource(CloseTimeout);
                        socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, timeout.Token).GetAwaiter().GetResult();
                    }
                    finally
                    {
                        _sendLock.Release();
                    }
                }
                receiveLoop.Wait(CloseTimeout);
            }
            catch (Exception)
            {
                // The connection was already gone.
            }
            socket.Abort();
            socket.Dispose();
        }

        public void Dispose()
        {
            Close();
        }

        private async Task ConnectCoreAsync()
        {
            var url = _config.RemoteIPHost;
            var socket = new ClientWebSocket();
            try
            {
                using var timeout = new CancellationTokenSource(ConnectTimeout);
                await socket.ConnectAsync(new Uri(url), timeout.Token);
            }
            catch (Exception)
            {
                socket.Dispose();
                throw;
            }
            lock (_lock)
            {
                if (_closed)
                {
                    // Closed while connecting.
                    socket.Abort();
                    socket.Dispose();
                    throw new OperationCanceledException("The client was closed while connecting");
                }
                _socket = socket;
                _receiveLoop = ReceiveLoopAsync(socket);
            }
            _config.Log($"connected to {url}");
        }

        private async Task ReceiveLoopAsync(ClientWebSocket socket)
        {
            // Run the loop off the caller's thread, so Connect returns at once.
            await Task.Yield();
            var buffer = new byte[8192];
            var message = new MemoryStream();
            try
            {
                while (true)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (socket.State == WebSocketState.CloseReceived)
                        {
                            // The server closed first: answer it.
                            using var timeout = new CancellationTokenSource(CloseTimeout);
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, timeout.Token);
                        }
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        var payload = message.ToArray();
                        message.SetLength(0);
                        var opcode = result.MessageType == WebSocketMessageType.Binary ? WSDataType.Binary : WSDataType.Text;
                        var frame = new WSDataFrame(opcode, true, new ByteBlock(payload, payload.Length));
                        await EventInvoker.InvokeAsync(Received, this, new WSDataFrameEventArgs(frame));
                    }
                }
            }
            catch (Exception e)
            {
                // Receiving fails when the owner aborts the socket; anything else is a lost connection.
                if (!_closed)
                {
                    Console.Error.WriteLine($"[TouchSocket] connection lost: {e.Message}");
                }
            }
            OnEnded(socket);
        }

        private void OnEnded(ClientWebSocket socket)
        {
            bool lost;
            CancellationToken token;
            lock (_lock)
            {
                // A socket closed by Close is disposed there.
                lost = _socket == socket && !_closed;
                token = _stop.Token;
            }
            if (!lost)
            {
                return;
            }
            socket.Abort();
            socket.Dispose();
            _config.Log($"disconnected from {_config.RemoteIPHost}");
            _ = _config.Plugins.Reconnection?.RunAsync(_config.RemoteIPHost, ConnectCoreAsync, token);
        }
    }
}
