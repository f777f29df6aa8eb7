using System.Net;
using System.Net.Sockets;
using Xunit;

// The tests share static state (AllGlobalData, the proxy setting), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RaldaBex.Common.Tests
{
    /// <summary>
    /// Starts the game-box service replacement once, on a free port of this machine, and points the
    /// library's web requests at it through the proxy setting.
    /// </summary>
    static class GameBoxService
    {
        static GameBoxServer.Server server;

        public static GameBoxServer.Server Start()
        {
            lock (typeof(GameBoxService))
            {
                if (server == null)
                {
                    int port = FreePort();
                    server = GameBoxServer.Server.Start(port);
                    WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
                }
                return server;
            }
        }

        /// <summary>A port of this machine that nothing listens on.</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
