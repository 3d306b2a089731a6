// Stand-in for TouchSocket (TouchSocket.Core), which is not served here: the settings a client or
// service is set up with. Plugins and container entries are kept here for the stand-in's
// clients to read.
using System;
using TouchSocket.Sockets;

namespace TouchSocket.Core
{
    public class TouchSocketConfig
    {
        internal string RemoteIPHost;
        internal Func<SingleStreamDataHandlingAdapter> TcpDataHandlingAdapter;
        internal readonly PluginManager Plugins = new PluginManager();
        internal readonly Registrator Container = new Registrator();

        public TouchSocketConfig ConfigurePlugins(Action<IPluginManager> action)
        {
            action?.Invoke(Plugins);
            return this;
        }

        public TouchSocketConfig ConfigureContainer(Action<IRegistrator> action)
        {
            action?.Invoke(Container);
            return this;
        }

        /// <summary>
        /// Prints a line when a console logger was added.
        /// </summary>
        internal void Log(string message)
        {
            if (Container.ConsoleLogger)
            {
                Console.WriteLine($"[TouchSocket] {message}");
            }
        }
    }

    public interface IPluginManager
    {
    }

    public interface IRegistrator
    {
    }

    internal class PluginManager : IPluginManager
    {
        /// <summary>
        /// Null unless reconnection was asked for.
        /// </summary>
        internal ReconnectionOption Reconnection;
    }

    internal class Registrator : IRegistrator
    {
        internal bool ConsoleLogger;
    }

    public static class RegistratorExtension
    {
        /// <summary>
        /// The client then prints its connects, losses and reconnects to the console.
        /// </summary>
        public static IRegistrator AddConsoleLogger(this IRegistrator registrator)
        {
            ((Registrator)registrator).ConsoleLogger = true;
            return registrator;
        }
    }
}
