// Stand-in for TouchSocket (TouchSocket.Sockets), which is not served here: one TCP connection
// of a client or service, over System.Net.Sockets. It reads until the peer or its owner closes
// it, hands each packet to its owner in order, and tells its owner once when it has ended.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;

namespace TouchSocket.Sockets
{
    internal class TcpConnection
    {
        private readonly Socket _socket;
        private readonly NetworkStream _stream;
        private readonly SingleStreamDataHandlingAdapter _adapter;
        private readonly object _sendLock = new object();
        private int _closed;

        internal TcpConnection(Socket socket, Func<SingleStreamDataHandlingAdapter> adapterFactory)
        {
            socket.NoDelay = true;
            _socket = socket;
            _stream = new NetworkStream(socket, false);
            _adapter = adapterFactory();
        }

        /// <summary>
        /// Called with each packet, awaited before the next is read.
        /// </summary>
        internal Func<ByteBlock, Task> Received;

        /// <summary>
        /// Called once, after reading has stopped.
        /// </summary>
        internal Func<Task> Ended;

        internal bool Closed => Volatile.Read(ref _closed) != 0;

        internal void Start()
        {
            _ = ReceiveLoopAsync();
        }

        /// <summary>
        /// Writes at once under the connection's lock, so packets keep the order of the calls.
        /// A failed write closes the connection and throws.
        /// </summary>
        internal void Send(byte[] data)
        {
            if (Closed)
            {
                throw new InvalidOperationException("The connection is closed");
            }
            var packet = _adapter.Pack(data);
            lock (_sendLock)
            {
                try
                {
                    _stream.Write(packet, 0, packet.Length);
                }
                catch (Exception)
                {
                    Close();
                    throw;
                }
            }
        }

        /// <summary>
        /// Closing again does nothing.
        /// </summary>
        internal void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
            {
                return;
            }
            try
            {
                _socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
                // Already reset by the peer.
            }
            _socket.Close();
        }

        private async Task ReceiveLoopAsync()
        {
            var buffer = new byte[8192];
            var packets = new List<ByteBlock>();
            try
            {
                while (!Closed)
                {
                    var count = await _stream.ReadAsync(buffer, 0, buffer.Length);
                    if (count == 0)
                    {
                        break;
                    }
                    packets.Clear();
                    _adapter.Input(buffer, 0, count, packets);
                    foreach (var packet in packets)
                    {
                        await Received(packet);
                    }
                }
            }
            catch (Exception e)
            {
                // Reading fails when the owner closes the socket; anything else is a lost connection.
                if (!Closed)
                {
                    Console.Error.WriteLine($"[TouchSocket] connection lost: {e.Message}");
                }
            }
            Close();
            await Ended();
        }
    }
}
