// Stand-in for TouchSocket (TouchSocket.Core), which is not served here: packet framing for a TCP
// stream. FixedHeaderPackageAdapter puts a 4-byte length (little-endian) before each packet and
// cuts the received stream back into whole packets, however TCP splits or joins the bytes.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace TouchSocket.Core
{
    /// <summary>
    /// Framing for one connection. Each connection gets its own instance, since it keeps the
    /// bytes of a packet not yet complete.
    /// </summary>
    public abstract class SingleStreamDataHandlingAdapter
    {
        /// <summary>
        /// The bytes to write for one packet.
        /// </summary>
        internal abstract byte[] Pack(byte[] data);

        /// <summary>
        /// Takes received bytes and adds each packet they complete to packets, in order.
        /// Throws when the stream cannot be read as packets.
        /// </summary>
        internal abstract void Input(byte[] buffer, int offset, int count, List<ByteBlock> packets);
    }

    public class FixedHeaderPackageAdapter : SingleStreamDataHandlingAdapter
    {
        private const int HeaderSize = 4;

        private readonly byte[] _header = new byte[HeaderSize];
        private int _headerCount;
        private byte[] _body;
        private int _bodyCount;

        internal override byte[] Pack(byte[] data)
        {
            var packet = new byte[HeaderSize + data.Length];
            BinaryPrimitives.WriteInt32LittleEndian(packet, data.Length);
            Array.Copy(data, 0, packet, HeaderSize, data.Length);
            return packet;
        }

        internal override void Input(byte[] buffer, int offset, int count, List<ByteBlock> packets)
        {
            while (count > 0)
            {
                if (_body == null)
                {
                    var n = Math.Min(HeaderSize - _headerCount, count);
                    Array.Copy(buffer, offset, _header, _headerCount, n);
                    _headerCount += n;
                    offset += n;
                    count -= n;
                    if (_headerCount < HeaderSize)
                    {
                        return;
                    }
                    var length = BinaryPrimitives.ReadInt32LittleEndian(_header);
                    _headerCount = 0;
                    _body = new byte[length];
                    _bodyCount = 0;
                }
                // An empty packet is complete as soon as its header is.
                var take = Math.Min(_body.Length - _bodyCount, count);
                Array.Copy(buffer, offset, _body, _bodyCount, take);
                _bodyCount += take;
                offset += take;
                count -= take;
                if (_bodyCount == _body.Length)
                {
                    packets.Add(new ByteBlock(_body, _body.Length));
                    _body = null;
                }
            }
        }
    }
}
