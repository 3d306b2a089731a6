// Stand-in for TouchSocket (TouchSocket.Http.WebSockets), which is not served here: a received
// WebSocket data frame.
using System;
using TouchSocket.Core;

namespace TouchSocket.Http.WebSockets
{
    /// <summary>
    /// The frame opcodes a data frame can carry, with their protocol numbers.
    /// </summary>
    public enum WSDataType
    {
        Text = 1,
        Binary = 2
    }

    public class WSDataFrame
    {
        internal WSDataFrame(WSDataType opcode, bool fin, ByteBlock payloadData)
        {
            Opcode = opcode;
            FIN = fin;
            PayloadData = payloadData;
        }

        public WSDataType Opcode { get; }

        /// <summary>
        /// True on the last frame of a message.
        /// </summary>
        public bool FIN { get; }

        public ByteBlock PayloadData { get; }
    }

    public class WSDataFrameEventArgs : EventArgs
    {
        internal WSDataFrameEventArgs(WSDataFrame dataFrame)
        {
            DataFrame = dataFrame;
        }

        public WSDataFrame DataFrame { get; }
    }
}
