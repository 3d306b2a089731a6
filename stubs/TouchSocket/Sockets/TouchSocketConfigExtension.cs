// Stand-in for TouchSocket (TouchSocket.Sockets), which is not served here: the socket settings
// and the reconnection plugin.
using System;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;

namespace TouchSocket.Sockets
{
    public static class TouchSocketConfigExtension
    {
        /// <summary>
        /// The address a client connects to; for a WebSocket client, its ws:// url.
        /// </summary>
        public static TouchSocketConfig SetRemoteIPHost(this TouchSocketConfig config, string value)
        {
            config.RemoteIPHost = value;
            return config;
        }

        /// <summary>
        /// The factory is called once per connection.
        /// </summary>
        public static TouchSocketConfig SetTcpDataHandlingAdapter(this TouchSocketConfig config, Func<SingleStreamDataHandlingAdapter> value)
        {
            config.TcpDataHandlingAdapter = value;
            return config;
        }
    }

    public static class ReconnectionPluginExtension
    {
        /// <summary>
        /// After a connection is lost (not closed by its owner), the client tries again every
        /// sleepTime ms, at most tryCount times (-1: without limit), printing each try when
        /// printLog is set.
        /// </summary>
        public static IPluginManager UseReconnection(this IPluginManager pluginManager, int tryCount, bool printLog, int sleepTime)
        {
            ((PluginManager)pluginManager).Reconnection = new ReconnectionOption(tryCount, printLog, sleepTime);
            return pluginManager;
        }
    }

    internal class ReconnectionOption
    {
        private readonly int _tryCount;
        private readonly bool _printLog;
        private readonly int _sleepTime;

        internal ReconnectionOption(int tryCount, bool printLog, int sleepTime)
        {
            _tryCount = tryCount;
            _printLog = printLog;
            _sleepTime = Math.Max(0, sleepTime);
        }

        /// <summary>
        /// Calls connect until it succeeds, the tries run out, or token is cancelled.
        /// </summary>
        internal async Task RunAsync(string name, Func<Task> connect, CancellationToken token)
        {
            for (var attempt = 1; _tryCount < 0 || attempt <= _tryCount; attempt++)
            {
                try
                {
                    await Task.Delay(_sleepTime, token);
                    await connect();
                    if (_printLog)
                    {
                        Console.WriteLine($"[TouchSocket] {name} reconnected");
                    }
                    return;
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception e)
                {
                    if (_printLog)
                    {
                        Console.WriteLine($"[TouchSocket] {name} reconnect try {attempt} failed: {e.Message}");
                    }
                }
            }
        }
    }
}
