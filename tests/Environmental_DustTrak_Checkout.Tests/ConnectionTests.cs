/*
 * Checks that connecting where nothing listens fails: the source should find no device, and its
 * error text should name the address and say there was no response.
 */
using System.Net;
using System.Net.Sockets;
using Environmental_DustTrak_Checkout.Services;
using Xunit;

namespace Environmental_DustTrak_Checkout.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void NothingListening_DeviceNotFound_AndLastErrorNamesTheAddress()
        {
            // A port that was free a moment ago: nothing listens on it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            // Stopping frees the port again, so the connection attempt that follows is refused.
            probe.Stop();

            var source = new EnvDustTrakDataSource("127.0.0.1", port);

            Assert.False(source.DeviceFound);
            Assert.Contains("127.0.0.1", source.LastError);
            Assert.Contains("No response from instrument", source.LastError);
            source.Disconnect();
        }
    }
}
