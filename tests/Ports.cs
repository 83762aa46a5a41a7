/*
 * Yields a loopback TCP port that was free a moment ago, for tests to bind.
 */
namespace SiplaceSetupCenter.Proxy.Tests
{
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// Free ports of this machine.
    /// </summary>
    internal static class Ports
    {
        public static int Free()
        {
            // Port 0 lets the system choose any unused port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
