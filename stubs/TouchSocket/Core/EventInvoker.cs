// Stand-in for TouchSocket (TouchSocket.Core), which is not served here: how the stand-in calls
// the handlers its owner set.
using System;
using System.Threading.Tasks;

namespace TouchSocket.Core
{
    internal static class EventInvoker
    {
        /// <summary>
        /// Awaits the handler. Its exception is printed and does not stop the connection.
        /// </summary>
        internal static async Task InvokeAsync<TSender, TArgs>(
            Func<TSender, TArgs, Task> handler, TSender sender, TArgs e)
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                var task = handler(sender, e);
                if (task != null)
                {
                    await task;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"[TouchSocket] handler failed: {ex}");
            }
        }
    }
}
