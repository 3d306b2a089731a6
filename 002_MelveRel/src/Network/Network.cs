/*
 * Wraps TouchSocket WebSocket and TCP transports in client and server systems that exchange
 * JNetParam packets, each carrying a message id and a handler id (HId). Incoming bytes are parsed
 * into JNetParam and routed through an EventDispatcher keyed by the HId as a string. On the
 * client, packets with HId zero or below instead complete a pending SendCallback matched by
 * message id. Both sides number outgoing packets from an _id counter and record the size of the
 * last packet per HId for traffic statistics. Connect and disconnect events are dispatched as HId
 * 11 and 12, and subclasses supply the address or port and the client's SendBytes transport.
 */
using Google.Protobuf;
using MelveRel.Network.Entity;
using MelveRel.Network.Util;
using MelveRel.Runtime.System;
using MelveRel.Util;
using System;
using System.Collections.Generic;
using TouchSocket.Core;
using TouchSocket.Http.WebSockets;
using TouchSocket.Sockets;
using Cysharp.Threading.Tasks;
using UnityEngine;
using System.Threading.Tasks;

namespace MelveRel.Network
{
    /// <summary>
    /// 网络客户端抽象类
    /// </summary>
    public abstract class JNClientBase : SystemBase
    {
        /// <summary>
        /// Listeners are stored under the HId converted to a string. SetEvent swaps the whole
        /// dispatcher, so listeners added earlier stay on the old one.
        /// </summary>
        protected EventDispatcher _event = new EventDispatcher();
        public void SetEvent(EventDispatcher dispatcher)
        {
            _event = dispatcher;
        }
        /// <summary>
        /// 监听事件
        /// </summary>
        /// <param name="hId"></param>
        /// <param name="listener"></param>
        public void AddListener(int hId, Action<byte[]> listener)
        {
            _event.AddListener($"{hId}", listener);
        }
        /// <summary>
        /// 取消监听事件
        /// </summary>
        /// <param name="hId"></param>
        /// <param name="listener"></param>
        public void RemoveListener(int hId, Action<byte[]> listener)
        {
            _event.RemoveListener($"{hId}", listener);
        }
        /// <summary>
        /// Next outgoing message id. It is incremented by Send, SendCallback and the TCP client's
        /// connect and disconnect notifications.
        /// </summary>
        protected int _id = 0;
        //统计hid在此客户端的占用的字节大小
        protected Dictionary<int, int> _byteSize = new Dictionary<int, int>();
        //管理异步回调
        protected Dictionary<int, UniTaskCompletionSource<byte[]>> _callback = new Dictionary<int, UniTaskCompletionSource<byte[]>>();
        /// <summary>
        /// 派发数据
        /// </summary>
        /// <param name="data">netparam</param>
        public virtual void Dispatch(JNetParam data)
        {
            // The size is recorded before routing, so callback replies are also counted under
            // their own HId (0 or negative), and GetByteSize(0) includes them.
            _byteSize[data.HId] = data.Bytes.Length;
            // An HId of zero or below marks a reply to SendCallback, looked up by the packet's ID.
            // A reply arriving after the timeout has removed its entry is dropped here.
            if (data.HId <= 0)
            {
                _callback.TryGetValue(data.ID, out var task);
                if (task == null)
                {
                    return;
                }
                // With TrySetResult, a duplicate reply for an already completed id is ignored
                // instead of throwing.
                task.TrySetResult(data.Bytes);
            }
            else
            {
                // Ordinary messages go to every listener registered for this HId through
                // AddListener.
                _event.Dispatch($"{data.HId}", data.Bytes);
            }
        }
        public virtual void Send(int hId, IMessage data = null)
        {
            // Each send takes a new id; SetData then Encrypt produce the bytes handed to the
            // transport's SendBytes.
            var bytes = JNetParam.Build(_id++, hId).SetData(data).Encrypt();
            _byteSize[hId] = bytes.Length; //用最后发送的消息的字节大小统计此参数hid在此客户端占用的流量
            SendBytes(bytes);
        }
        public virtual async Task<byte[]> SendCallback(int hId, IMessage data = null, int timeout = 1000)
        {
            // The id is reserved and its completion source registered before sending, so a fast
            // reply seen by Dispatch already has an entry to complete.
            int id = _id++;
            _callback[id] = new UniTaskCompletionSource<byte[]>();
            var bytes = JNetParam.Build(id, hId).SetData(data).Encrypt();
            SendBytes(bytes);
            //返回超时时间，超过时间则返回
            var result = (await UniTask.WhenAny(_callback[id].Task, UniTask.Delay(timeout))).result;
            // The entry is removed in both outcomes, so _callback does not grow and late replies
            // fall through in Dispatch.
            _callback.Remove(id);
            return result;
        }
        /// <summary>
        /// Empty in the base, so Send and SendCallback put nothing on the wire unless a subclass
        /// overrides it.
        /// </summary>
        public virtual void SendBytes(byte[] data) { }
        /// <summary>
        /// hId=0则统计所有hid占用的字节总大小，>0则统计此Hid占用的大小
        /// </summary>
        /// <param name="hId"></param>
        /// <returns></returns>
        public int GetByteSize(int hId = 0)
        {
            // Zero sums the last recorded size of each HId. For example, HId 5 last at 40 bytes
            // and HId 7 last at 12 bytes gives 52. Any other HId returns its own last size, or 0
            // if it was never seen.
            if (hId == 0)
            {
                var byteSize = 0;
                foreach (var item in _byteSize) { byteSize += item.Value; }
                return byteSize;
            }
            return _byteSize.GetValueOrDefault(hId);
        }
    }
    /// <summary>
    /// 服务端
    /// </summary>
    public abstract class JNServerBase : SystemBase
    {
        /// <summary>
        /// Server listeners receive a JNServerParam and are keyed, as on the client, by the HId as
        /// a string.
        /// </summary>
        protected EventDispatcher _event = new EventDispatcher();
        protected int _id = 0;
        /// <summary>
        /// Filled by Send(string, ...); SendCallback replies are not recorded here.
        /// </summary>
        protected Dictionary<int, int> _byteSize = new Dictionary<int, int>();
        public void AddListener(int hId, Action<JNServerParam> listener)
        {
            _event.AddListener($"{hId}", listener);
        }
        public void Dispatch(int hId, JNServerParam data)
        {
            _event.Dispatch($"{hId}", data);
        }

        public int GetByteSize(int hId = 0)
        {
            if (hId == 0)
            {
                var byteSize = 0;
                // If enumeration throws, the exception is swallowed and the partial sum reached so
                // far is returned.
                try
                {
                    foreach (var item in _byteSize) { byteSize += item.Value; }
                }
                catch (Exception)
                {
                    
                }
                return byteSize;
            }
            return _byteSize.GetValueOrDefault(hId);
        }
    }
    /// <summary>
    /// WebSocket客户端
    /// </summary>
    public abstract class JNSocket : JNClientBase
    {
        private WebSocketClient client;
        public override async Task OnInit()
        {
            await StartConnect();
        }
        public async Task StartConnect()
        {
            client = new WebSocketClient();
            await client.SetupAsync(new TouchSocketConfig()
              .SetRemoteIPHost(await GetUrl())
              .ConfigurePlugins(a =>
              {
                  // Reconnection uses a retry count of -1 and a 1000 ms pause between attempts.
                  a.UseReconnection(-1, true, 1000);
              }).ConfigureContainer(a => a.AddConsoleLogger()));
            // The handler is attached before Connect so frames from the new connection reach
            // Dispatch.
            client.Received += OnReceived;
            client.Connect();
            Debug.Log("[JNSocket]连接WebSocket成功");
        }
        public override void OnClose()
        {
            client?.Close();
            client?.Dispose();
            Debug.Log("[JNTCPClient] 关闭对象");
            base.OnClose();
        }
        private Task OnReceived(WebSocketClient webSocketClient, WSDataFrameEventArgs e)
        {
            // Only complete binary frames are parsed; text frames and non-final fragments are
            // ignored.
            if (e.DataFrame.Opcode == WSDataType.Binary && e.DataFrame.FIN)
            {
                this.Dispatch(((byte[])e.DataFrame.PayloadData).Parse());
            }
            return Task.CompletedTask;
        }
        protected abstract UniTask<string> GetUrl();
        public override void SendBytes(byte[] data)
        {
            // SendAsync is not awaited, so send failures are not observed here.
            client.SendAsync(data);
        }
    }
    /// <summary>
    /// TCP客户端
    /// </summary>
    public class JNTCPClient : JNClientBase
    {
        private TcpClient tcpClient;
        public bool IsOpen
        {
            get
            {
                return tcpClient != null && tcpClient.Online;
            }
        }
        public override async Task OnInit()
        {
            tcpClient = new TcpClient();
            await tcpClient.SetupAsync(new TouchSocketConfig()
                .ConfigurePlugins(a =>
                {
                    a.UseReconnection(-1, true, 1000);
                })
                .SetTcpDataHandlingAdapter(() => new FixedHeaderPackageAdapter()));
            // Handlers are assigned before ConnectAsync so the first connection already triggers
            // OnConnecting and OnConnected.
            tcpClient.Connecting = OnConnecting;
            tcpClient.Connected = OnConnected;
            tcpClient.Disconnected = OnDisconnected;
            tcpClient.Received = OnReceived;
            await tcpClient.ConnectAsync(await GetEndPoint());
        }
        private async Task OnConnecting(ITcpClient client, ConnectingEventArgs e)
        {
            // The endpoint is fetched again only for the log line, which costs another frame wait.
            var endPoint = await GetEndPoint();
            Debug.Log($"[JNTCPClient] 开始连接服务器 {endPoint}");
        }
        private Task OnConnected(ITcpClient client, ConnectedEventArgs e)
        {
            Debug.Log($"[JNTCPClient] 服务器连接成功");
            // A locally built packet with HId 11, built without SetData, is dispatched to
            // listeners as the connection signal and never sent to the server.
            this.Dispatch(JNetParam.Build(_id++, 11));
            return Task.CompletedTask;
        }
        private Task OnDisconnected(ITcpClientBase client, DisconnectEventArgs e)
        {
            Debug.Log($"[JNTCPClient] 服务器断开");
            // Likewise, HId 12 signals disconnection to local listeners.
            this.Dispatch(JNetParam.Build(_id++, 12));
            return Task.CompletedTask;
        }
        private Task OnReceived(TcpClient client, ReceivedDataEventArgs e)
        {
            // Only the first Len bytes are copied, because the block's Buffer can be longer than
            // the received data.
            var bytes = new byte[e.ByteBlock.Len];
            Array.Copy(e.ByteBlock.Buffer, bytes, bytes.Length);
            var data = bytes.Parse();
            this.Dispatch(data);
            return Task.CompletedTask;
        }
        /// <summary>
        /// 发送bytes
        /// </summary>
        /// <param name="data"></param>
        public override void SendBytes(byte[] data)
        {
            // While offline, data is dropped rather than queued.
            if (IsOpen)
            {
                tcpClient.Send(data);
            }
        }
        public override void OnClose()
        {
            tcpClient?.Close();
            tcpClient?.Dispose();
            Debug.Log("[JNTCPClient] 关闭对象");
            base.OnClose();
        }
        protected virtual async UniTask<string> GetEndPoint()
        {
            // Waiting one frame keeps the call asynchronous; the base returns a fixed local
            // endpoint, which subclasses can override.
            await UniTask.NextFrame();
            return "127.0.0.1:9001";
        }
    }
    /// <summary>
    /// Client is the TouchSocket id of the connection, MessageID the sender's packet id and Message
    /// the payload bytes.
    /// </summary>
    public class JNServerParam
    {
        public string Client;
        public int MessageID;
        public byte[] Message;
    }
    public class JNTCPServer : JNServerBase
    {
        private TcpService service;
        private int _port;
        public int Port
        {
            get
            {
                return _port;
            }
        }
        public override async Task OnInit()
        {
            service = new TcpService();
            //设置包格式
            await service.SetupAsync(new TouchSocketConfig()
             .SetTcpDataHandlingAdapter(() => new FixedHeaderPackageAdapter()));
            service.Connecting = OnConnecting;
            service.Connected = OnConnected;
            service.Disconnected = OnDisconnected;
            service.Received = OnReceived;
            Debug.Log("[JNTCPServer] 启动服务端中");
            // _port is set from GetPort before listening starts, so Port reports the chosen port
            // once OnInit has run.
            await service.StartAsync(_port = await GetPort());  // 启动服务器
            Debug.Log("[JNTCPServer] 启动服务端成功");
        }
        /// <summary>
        /// 有客户端正在连接
        /// </summary>
        /// <param name="client"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private Task OnConnecting(SocketClient client, ConnectingEventArgs e)
        {
            Debug.Log($"[JNTCPServer] 有客户端正在连接");
            return Task.CompletedTask;
        }
        /// <summary>
        /// 客户端连接成功
        /// </summary>
        /// <param name="client"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private Task OnConnected(SocketClient client, ConnectedEventArgs e)
        {
            Debug.Log($"[JNTCPServer] 有客户端连接成功");
            // Server-side connection events reuse HId 11 and 12 with only Client set.
            this.Dispatch(11, new JNServerParam { Client = client.Id });
            return Task.CompletedTask;
        }
        /// <summary>
        /// 客户端断开链接
        /// </summary>
        /// <param name="client"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private Task OnDisconnected(SocketClient client, DisconnectEventArgs e)
        {
            Debug.Log($"[JNTCPServer] 有客户端断开连接");
            this.Dispatch(12, new JNServerParam { Client = client.Id });
            return Task.CompletedTask;
        }
        /// <summary>
        /// 收现客户端数据
        /// </summary>
        /// <param name="client"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private async Task OnReceived(SocketClient client, ReceivedDataEventArgs e)
        {
            var bytes = new byte[e.ByteBlock.Len];
            Array.Copy(e.ByteBlock.Buffer, bytes, bytes.Length);
            var info = bytes.Parse();
            // MessageID carries the client's packet id, so a handler can answer a client
            // SendCallback by calling SendCallback(Client, MessageID, ...).
            this.Dispatch(info.HId, new JNServerParam
            {
                Client = client.Id,
                MessageID = info.ID,
                Message = info.Bytes
            });
            // The handler's task completes only after the next frame.
            await UniTask.NextFrame();
        }
        public override void OnClose()
        {
            // base.OnClose runs before the service is stopped.
            base.OnClose();
            service?.Stop();
        }
        protected virtual async UniTask<int> GetPort()
        {
            await UniTask.NextFrame();
            return 9001;
        }
        /// <summary>
        /// 向客户端发送数据，数据为proto对象的数据格式
        /// </summary>
        /// <param name="client"></param>
        /// <param name="hId"></param>
        /// <param name="data"></param>
        public void Send(SocketClient client, int hId, IMessage data = null)
        {
            Send(client.Id, hId, data);
        }
        public void Send(string client, int hId, IMessage data = null)
        {
            // Each call takes a new id from the server counter, so in AllSend every recipient gets
            // a separately built packet with its own id.
            var bytes = JNetParam.Build(_id++, hId).SetData(data).Encrypt();
            _byteSize[hId] = bytes.Length; //用最后发送的消息的字节大小统计此参数hid在此客户端占用的流量
            service.SendAsync(client, bytes);
        }
        /// <summary>
        /// 向客户端发送数据，数据为字节流，用于异步回调
        /// </summary>
        /// <param name="client"></param>
        /// <param name="id"></param>
        /// <param name="data"></param>
        public void SendCallback(string client, int id, IMessage data = null)
        {
            // HId 0 together with the client's own id makes the client's Dispatch complete the
            // matching pending SendCallback instead of firing an event.
            var bytes = JNetParam.Build(id, 0).SetData(data).Encrypt();
            service.SendAsync(client, bytes);
        }
        public void AllSend(int hId, IMessage data = null, Func<SocketClient, bool> filter = null)
        {
            // A null filter becomes one that accepts every client.
            filter ??= (client) => true;
            foreach (SocketClient client in service.GetClients())
            {
                if (filter.Invoke(client))
                {
                    Send(client, hId, data);
                }
            }
        }

    }
}
