// Stand-in for TouchSocket (TouchSocket.Sockets), which is not served here: a TCP client over
// System.Net.Sockets, with the framing and reconnection its config asks for.
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;

namespace TouchSocket.Sockets
{
    public interface ITcpClientBase
    {
    }

    public interface ITcpClient : ITcpClientBase
    {
    }

    public class TcpClient : ITcpClient, IDisposable
    {
        private const int ConnectTimeout = 5000;

        private readonly object _lock = new object();
        private TouchSocketConfig _config = new TouchSocketConfig();
        private TcpConnection _connection;
        private CancellationTokenSource _stop = new CancellationTokenSource();
        private string _host;
        private int _port;
        private bool _closed;

        public Func<ITcpClient, ConnectingEventArgs, Task> Connecting { get; set; }

        public Func<ITcpClient, ConnectedEventArgs, Task> Connected { get; set; }

        public Func<ITcpClientBase, DisconnectEventArgs, Task> Disconnected { get; set; }

        public Func<TcpClient, ReceivedDataEventArgs, Task> Received { get; set; }

        public bool Online
        {
            get
            {
                var connection = _connection;
                return connection != null && !connection.Closed;
            }
        }

        public Task SetupAsync(TouchSocketConfig config)
        {
            _config = config ?? new TouchSocketConfig();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Connects to "host:port". Throws when the server cannot be reached; reconnection only
        /// follows a connection that was made.
        /// </summary>
        public async Task ConnectAsync(string ipHost)
        {
            var colon = ipHost?.LastIndexOf(':') ?? -1;
            if (colon <= 0 || !int.TryParse(ipHost.Substring(colon + 1), out var port))
            {
                throw new ArgumentException($"Expected host:port, got {ipHost}", nameof(ipHost));
            }
            lock (_lock)
            {
                _host = ipHost.Substring(0, colon);
                _port = port;
            }
            await ConnectCoreAsync();
        }

        /// <summary>
        /// Throws when not online.
        /// </summary>
        public void Send(byte[] data)
        {
            var connection = _connection;
            if (connection == null || connection.Closed)
            {
                throw new InvalidOperationException("The client is not connected");
            }
            connection.Send(data);
        }

        /// <summary>
        /// Closes the connection (raising Disconnected) and stops reconnecting. Closing again does
        /// nothing.
        /// </summary>
        public void Close()
        {
            TcpConnection connection;
            CancellationTokenSource stop;
            lock (_lock)
            {
                _closed = true;
                stop = _stop;
                connection = _connection;
            }
            stop.Cancel();
            connection?.Close();
        }

        public void Dispose()
        {
            Close();
        }

        private async Task ConnectCoreAsync()
        {
            await EventInvoker.InvokeAsync<ITcpClient, ConnectingEventArgs>(Connecting, this, new ConnectingEventArgs());
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                using var timeout = new CancellationTokenSource(ConnectTimeout);
                await socket.ConnectAsync(_host, _port, timeout.Token);
            }
            catch (Exception)
            {
                socket.Dispose();
                throw;
            }
            var connection = new TcpConnection(socket, _config.TcpDataHandlingAdapter);
            connection.Received = block => EventInvoker.InvokeAsync(Received, this, new ReceivedDataEventArgs(block));
            connection.Ended = () => OnEndedAsync(connection);
            lock (_lock)
            {
                if (_closed)
                {
                    // Closed while connecting.
                    connection.Close();
                    throw new OperationCanceledException("The client was closed while connecting");
                }
                _connection = connection;
            }
            _config.Log($"connected to {_host}:{_port}");
            await EventInvoker.InvokeAsync<ITcpClient, ConnectedEventArgs>(Connected, this, new ConnectedEventArgs());
            connection.Start();
        }

        private async Task OnEndedAsync(TcpConnection connection)
        {
            ReconnectionOption reconnection = null;
            CancellationToken token;
            lock (_lock)
            {
                if (_connection == connection && !_closed)
                {
                    reconnection = _config.Plugins.Reconnection;
                }
                token = _stop.Token;
            }
            _config.Log($"disconnected from {_host}:{_port}");
            await EventInvoker.InvokeAsync<ITcpClientBase, DisconnectEventArgs>(Disconnected, this, new DisconnectEventArgs());
            if (reconnection != null)
            {
                _ = reconnection.RunAsync($"{_host}:{_port}", ConnectCoreAsync, token);
            }
        }
    }
}
