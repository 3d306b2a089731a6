// Stand-in for TouchSocket (TouchSocket.Sockets), which is not served here: what the connection
// handlers are given.
using System;
using TouchSocket.Core;

namespace TouchSocket.Sockets
{
    public class ConnectingEventArgs : EventArgs
    {
    }

    public class ConnectedEventArgs : EventArgs
    {
    }

    public class DisconnectEventArgs : EventArgs
    {
    }

    public class ReceivedDataEventArgs : EventArgs
    {
        internal ReceivedDataEventArgs(ByteBlock byteBlock)
        {
            ByteBlock = byteBlock;
        }

        /// <summary>
        /// One packet when the connection has a data handling adapter, else the bytes as read.
        /// </summary>
        public ByteBlock ByteBlock { get; }
    }
}
