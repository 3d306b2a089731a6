// Stand-in for TouchSocket (TouchSocket.Sockets), which is not served here: a TCP server over
// System.Net.Sockets, listening on this machine (loopback) only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;

namespace TouchSocket.Sockets
{
    /// <summary>
    /// One connected client as the service sees it.
    /// </summary>
    public class SocketClient
    {
        internal SocketClient(string id, TcpConnection connection)
        {
            Id = id;
            Connection = connection;
        }

        public string Id { get; }

        internal TcpConnection Connection { get; }
    }

    public class TcpService
    {
        private readonly object _lock = new object();
        private readonly ConcurrentDictionary<string, SocketClient> _clients = new ConcurrentDictionary<string, SocketClient>();
        private TouchSocketConfig _config = new TouchSocketConfig();
        private TcpListener _listener;
        private int _nextId;

        public Func<SocketClient, ConnectingEventArgs, Task> Connecting { get; set; }

        public Func<SocketClient, ConnectedEventArgs, Task> Connected { get; set; }

        public Func<SocketClient, DisconnectEventArgs, Task> Disconnected { get; set; }

        public Func<SocketClient, ReceivedDataEventArgs, Task> Received { get; set; }

        public Task SetupAsync(TouchSocketConfig config)
        {
            _config = config ?? new TouchSocketConfig();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Listens on 127.0.0.1 at port. Throws when the port is taken.
        /// </summary>
        public Task StartAsync(int port)
        {
            TcpListener listener;
            lock (_lock)
            {
                if (_listener != null)
                {
                    throw new InvalidOperationException("The service is already started");
                }
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                _listener = listener;
            }
            _ = AcceptLoopAsync(listener);
            return Task.CompletedTask;
        }

        public Task SendAsync(string id, byte[] data)
        {
            if (id == null || !_clients.TryGetValue(id, out var client))
            {
                return Task.FromException(new InvalidOperationException($"No client with id {id}"));
            }
            try
            {
                client.Connection.Send(data);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public IEnumerable<SocketClient> GetClients()
        {
            return _clients.Values.ToArray();
        }

        /// <summary>
        /// Stops listening and closes every client, each raising Disconnected. Stopping again does
        /// nothing.
        /// </summary>
        public void Stop()
        {
            TcpListener listener;
            lock (_lock)
            {
                listener = _listener;
                _listener = null;
            }
            listener?.Stop();
            foreach (var client in _clients.Values)
            {
                client.Connection.Close();
            }
        }

        private async Task AcceptLoopAsync(TcpListener listener)
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = await listener.AcceptSocketAsync();
                }
                catch (Exception)
                {
                    // Stopped.
                    return;
                }
                _ = AddClientAsync(listener, socket);
            }
        }

        private async Task AddClientAsync(TcpListener listener, Socket socket)
        {
            var client = new SocketClient(Interlocked.Increment(ref _nextId).ToString(),
                new TcpConnection(socket, _config.TcpDataHandlingAdapter));
            var connection = client.Connection;
            connection.Received = block => EventInvoker.InvokeAsync(Received, client, new ReceivedDataEventArgs(block));
            connection.Ended = () =>
            {
                _clients.TryRemove(client.Id, out _);
                return EventInvoker.InvokeAsync(Disconnected, client, new DisconnectEventArgs());
            };
            await EventInvoker.InvokeAsync(Connecting, client, new ConnectingEventArgs());
            lock (_lock)
            {
                if (_listener != listener)
                {
                    // Stopped while this client was connecting.
                    connection.Close();
                    return;
                }
                _clients[client.Id] = client;
            }
            await EventInvoker.InvokeAsync(Connected, client, new ConnectedEventArgs());
            connection.Start();
        }
    }
}
