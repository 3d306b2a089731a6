/*
 * Converts between JNetParam and the byte frame: a 4-byte ID, a 4-byte HId, then the body, with
 * the integers big-endian through ByteUtil. Encrypt writes the protobuf Data and ignores Bytes,
 * while Parse fills Bytes and leaves Data null. ID 1 with HId 100 gives 00 00 00 01 00 00 00 64,
 * then the body.
 */
using Google.Protobuf;
using MelveRel.Network.Entity;
using MelveRel.Runtime.Util;
using System;
using System.Linq;

namespace MelveRel.Network.Util
{
    public static class NDataUtil
    {
        public static JNetParam Parse(this byte[] data)
        {
            return JNetParam.Build(data.Skip(0).Take(4).ToArray().Byte4ToInt(), data.Skip(4).Take(4).ToArray().Byte4ToInt()).SetByte(data.Skip(8).Take(data.Length - 8).ToArray());
        }
        public static byte[] Encrypt(this JNetParam param)
        {
            var id = param.ID.IntToByte4();
            var hid = param.HId.IntToByte4();
            byte[] body = Array.Empty<byte>();
            if (param.Data != null)
            {
                body = param.Data.ToByteArray();
            }
            var send = new byte[hid.Length + id.Length + body.Length];
            Array.Copy(id, 0, send, 0, id.Length);
            Array.Copy(hid, 0, send, id.Length, hid.Length);
            Array.Copy(body, 0, send, id.Length + hid.Length, body.Length);
            return send;
        }
    }
}
