using System.Net;
using System.Net.Sockets;

namespace LorreVel.Tests
{
    /// <summary>
    /// The stand-in servers of stubs/Servers, started once on a free loopback port.
    /// </summary>
    internal static class StandIn
    {
        public static readonly string Url = Start();

        public static string FreeUrl()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        private static string Start()
        {
            var url = FreeUrl();
            StubServers.StubServers.Start(url);
            return url;
        }
    }
}
