/*
 * Keeps a list of clients that all share the group's EventDispatcher, so a listener added on the
 * group for an hId hears that message from any member. AddClient hands over the shared dispatcher
 * before starting the client. Closing the group closes each client and empties the list.
 */
using Google.Protobuf;
using MelveRel.Runtime.System;
using MelveRel.Util;
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using System.Threading.Tasks;

namespace MelveRel.Network.Group
{
    public class JNClientGroup<T> : SystemBase where T : JNClientBase
    {
        public List<T> group = new List<T>();
        protected EventDispatcher _event = new EventDispatcher();
        public override async Task OnInit()
        {
            await UniTask.NextFrame();
        }
        public override void OnClose()
        {
            base.OnClose();
            foreach (var client in group)
            {
                client.OnClose();
            }
            group.Clear();
        }
        public virtual void AddClient(T client)
        {
            group.Add(client);
            client.SetEvent(this._event);
            client.OnInit();
        }
        public virtual void RemoveClient(T client)
        {
            // A fresh dispatcher detaches the client from the group's listeners before it is
            // closed and removed.
            client.SetEvent(new EventDispatcher());
            client.OnClose();
            group.Remove(client);
        }
        public void AddListener(int hId, Action<byte[]> listener)
        {
            // The hId becomes its decimal string as the key, so 100 is "100".
            _event.AddListener($"{hId}", listener);
        }
        public void RemoveListener(int hId, Action<byte[]> listener)
        {
            _event.RemoveListener($"{hId}", listener);
        }
        /// <summary>
        /// 发送普通消息
        /// </summary>
        /// <param name="hId"></param>
        /// <param name="data"></param>
        /// <param name="filter">可选，过滤条件，为true则发送，为false则不发送</param>
        public void Send(int hId, IMessage data = null, Func<T, bool> filter = null)
        {
            // With no filter every client receives the message; otherwise each client is tested in
            // list order.
            filter ??= (client=>true);
            group.ForEach(child =>
            {
                if (filter.Invoke(child))
                {
                    child.Send(hId, data);
                }
            });
        }
    }
}
