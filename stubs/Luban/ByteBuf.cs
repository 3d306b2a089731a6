// Stand-in for the Luban config runtime (Luban): it is not served here, so this reads the exported
// tables in a plain layout. int, float and size are 4 bytes little-endian; a string is its byte
// count (a size) followed by that many UTF-8 bytes.
using System;
using System.Buffers.Binary;
using System.Runtime.Serialization;
using System.Text;

namespace Luban
{
    public sealed class ByteBuf
    {
        private readonly byte[] _bytes;
        private int _readerIndex;

        public ByteBuf(byte[] bytes)
        {
            _bytes = bytes ?? throw new ArgumentNullException(nameof(bytes));
        }

        /// <summary>Bytes left to read.</summary>
        public int Size => _bytes.Length - _readerIndex;

        public int ReadInt()
        {
            EnsureRead(4);
            int v = BinaryPrimitives.ReadInt32LittleEndian(_bytes.AsSpan(_readerIndex, 4));
            _readerIndex += 4;
            return v;
        }

        public float ReadFloat()
        {
            EnsureRead(4);
            float v = BinaryPrimitives.ReadSingleLittleEndian(_bytes.AsSpan(_readerIndex, 4));
            _readerIndex += 4;
            return v;
        }

        /// <summary>A count of elements or bytes; a negative one means the data is corrupt.</summary>
        public int ReadSize()
        {
            int n = ReadInt();
            if (n < 0)
            {
                throw new SerializationException("negative size " + n + " at byte " + (_readerIndex - 4));
            }
            return n;
        }

        public string ReadString()
        {
            int n = ReadSize();
            EnsureRead(n);
            string s = Encoding.UTF8.GetString(_bytes, _readerIndex, n);
            _readerIndex += n;
            return s;
        }

        private void EnsureRead(int n)
        {
            if (n > Size)
            {
                throw new SerializationException("read of " + n + " bytes at byte " + _readerIndex + " passes the end (" + Size + " left)");
            }
        }
    }
}
