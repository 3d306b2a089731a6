namespace MelveRel.Runtime.Util
{
    /// <summary>
    /// Int and 4-byte conversions for the message frames, big-endian (most significant byte
    /// first), so the bytes read the same on every machine.
    /// </summary>
    public static class ByteUtil
    {
        /// <summary>
        /// Reads the first 4 bytes as a big-endian int.
        /// </summary>
        public static int Byte4ToInt(this byte[] bytes)
        {
            return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
        }

        /// <summary>
        /// Writes the int as 4 bytes, big-endian.
        /// </summary>
        public static byte[] IntToByte4(this int value)
        {
            return new byte[]
            {
                (byte)(value >> 24),
                (byte)(value >> 16),
                (byte)(value >> 8),
                (byte)value
            };
        }
    }
}
