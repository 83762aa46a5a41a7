/*
 * Checks that a proxy pointed at a port with no listener reports being disconnected, and that
 * calls on it fail with ObjectDisposedException after Dispose.
 */
namespace SiplaceSetupCenter.Proxy.Tests
{
    using System;
    using System.ServiceModel;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Types;
    using Xunit;

    public class ProxyWithoutServerTests
    {
        [Fact]
        public void ProxyToAnAbsentServiceIsDisconnectedAndRefusesCallsAfterDispose()
        {
            // Ports.Free gives a port that nothing listens on, so the proxy finds no service at
            // this address.
            string address = "http://localhost:" + Ports.Free() + "/SiplaceSetupCenter";
            var proxy = new SiplaceSetupCenter(new EndpointAddress(address), new WSHttpBinding(SecurityMode.None));

            Assert.False(proxy.IsConnected());
            var details = proxy.GetConnectionStateDetails();
            Assert.False(details.CurrentlyConnectedProxyToService);
            // The constructor's first check already reported the change.
            Assert.Equal(ConnectionStateChange.NoChange, details.StateChangeProxyToService);

            proxy.Dispose();
            Assert.Throws<ObjectDisposedException>(() => proxy.GetDatabaseName());
        }
    }
}
