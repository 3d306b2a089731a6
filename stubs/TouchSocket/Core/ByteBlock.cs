// Stand-in for TouchSocket (TouchSocket.Core), which is not served here: a block of received
// bytes. Only the first Len bytes of Buffer belong to the packet.
namespace TouchSocket.Core
{
    public class ByteBlock
    {
        internal ByteBlock(byte[] buffer, int len)
        {
            Buffer = buffer;
            Len = len;
        }

        public byte[] Buffer { get; }

        public int Len { get; }

        /// <summary>
        /// A copy of the block's Len bytes.
        /// </summary>
        public static explicit operator byte[](ByteBlock byteBlock)
        {
            if (byteBlock == null)
            {
                return null;
            }
            var bytes = new byte[byteBlock.Len];
            global::System.Array.Copy(byteBlock.Buffer, bytes, byteBlock.Len);
            return bytes;
        }
    }
}
