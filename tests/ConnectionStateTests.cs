namespace SiplaceSetupCenter.Proxy.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.ServiceModel;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Types;
    using SetupCenterStandIns;
    using Xunit;

    /// <summary>
    /// Connection-state monitoring against stand-ins of its own, which it stops and starts.
    /// </summary>
    public sealed class ConnectionStateTests : IDisposable
    {
        private readonly int _corePort = Ports.Free();
        private readonly StandIns _standIns;

        public ConnectionStateTests()
        {
            _standIns = new StandIns("localhost", Ports.Free(), _corePort, 0, null);
            _standIns.Start();
            SiplaceSetupCenter.CheckConnectionStateFrequency = 1000;
        }

        [Fact]
        public void ALiveConnectionReportsAllFourLinksConnected()
        {
            using (var proxy = Proxy(false))
            {
                var details = proxy.GetConnectionStateDetails();
                Assert.True(details.CurrentlyConnectedProxyToService);
                Assert.True(details.CurrentlyConnectedProxyToCore);
                Assert.True(details.CurrentlyConnectedServiceToApplication);
                Assert.True(details.CurrentlyConnectedServiceToCore);
                // With all four links up and nothing changed, the reading is not marked as one
                // that needs an event.
                Assert.False(details.ShouldFireEvent);
            }
        }

        [Fact]
        public void StoppingAndStartingTheStandInsRaisesDisconnectedThenConnected()
        {
            using (var proxy = Proxy(false))
            {
                var changes = new BlockingCollection<ConnectionStateDetails>();
                // Events are raised off the test thread, so they are queued for Next to wait on.
                proxy.ConnectionStateChanged += changes.Add;

                _standIns.Stop();
                var lost = Next(changes);

                Assert.Equal(ConnectionStateChange.Disconnected, lost.StateChangeProxyToService);
                Assert.Equal(ConnectionStateChange.Disconnected, lost.StateChangeProxyToCore);
                Assert.False(lost.CurrentlyConnectedProxyToService);

                _standIns.Start();
                var back = Next(changes);
                Assert.Equal(ConnectionStateChange.Connected, back.StateChangeProxyToService);
                Assert.Equal(ConnectionStateChange.Connected, back.StateChangeProxyToCore);
                Assert.True(back.CurrentlyConnectedProxyToService);
            }
        }

        [Fact]
        public void TheServiceChecksItsCoreLinkAnewOnlyForAProxyThatAlwaysChecksIt()
        {
            using (var plain = Proxy(false))
            {
                _standIns.StopCore();
                // The adapter keeps its last reading of the Core link.
                Assert.True(plain.GetConnectionStateDetails().CurrentlyConnectedServiceToCore);

                // A proxy made with alwaysCheckCoreConnection true makes the service check its
                // Core link again. The test expects the plain proxy's next reading to show both
                // Core links down.
                using (Proxy(true))
                {
                    var details = plain.GetConnectionStateDetails();
                    Assert.False(details.CurrentlyConnectedServiceToCore);
                    Assert.False(details.CurrentlyConnectedProxyToCore);
                }
            }
        }

        public void Dispose()
        {
            _standIns.Dispose();
        }

        private SiplaceSetupCenter Proxy(bool alwaysCheckCoreConnection)
        {
            return new SiplaceSetupCenter(new EndpointAddress(_standIns.AdapterAddress), new WSHttpBinding(SecurityMode.None), "localhost", _corePort, false, alwaysCheckCoreConnection);
        }

        private static ConnectionStateDetails Next(BlockingCollection<ConnectionStateDetails> changes)
        {
            ConnectionStateDetails change;
            // The wait is limited to 15 seconds, and the assertion fails with its message when no
            // change arrives in that time.
            Assert.True(changes.TryTake(out change, TimeSpan.FromSeconds(15)), "No ConnectionStateChanged");
            return change;
        }
    }
}
