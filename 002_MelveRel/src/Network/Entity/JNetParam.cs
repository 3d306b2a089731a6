/*
 * Holds one message: the reply-matching ID, the HId type, and either a protobuf Data to send or
 * raw Bytes taken from a received frame. Build and the two chaining setters are the only writers.
 */
using Google.Protobuf;
using System;

namespace MelveRel.Network.Entity
{
    public class JNetParam
    {
        /// <summary>
        /// 消息类型，默认此消息类型取消息结构体的Hash
        /// </summary>
        private int _hId;
        public int HId
        {
            get { return _hId; }
        }
        /// <summary>
        /// 消息id，用于异步返回时区分对应的返回，对应的同一个id的另一端应该有返回
        /// </summary>
        private int _id;
        public int ID
        {
            get { return _id; }
        }
        /// <summary>
        /// 数据
        /// protobuf message对象
        /// </summary>
        private IMessage _data;
        public IMessage Data
        {
            get { return _data; }
        }
        private byte[] _bytes;
        public byte[] Bytes
        {
            get { return _bytes; }
        }
        /// <summary>
        /// The order is id first, then hId, as Build and Parse pass them.
        /// </summary>
        public JNetParam(int id, int hId)
        {
            _hId = hId;
            _id = id;
            // Bytes starts empty rather than null, until SetByte replaces it.
            _bytes = Array.Empty<byte>();
        }
        public static JNetParam Build(int id, int hId)
        {
            return new JNetParam(id, hId);
        }
        public JNetParam SetData(IMessage data)
        {
            _data = data;
            return this;
        }
        public JNetParam SetByte(byte[] bytes)
        {
            _bytes = bytes;
            return this;
        }
    }
}
