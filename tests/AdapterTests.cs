namespace SiplaceSetupCenter.Proxy.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.ServiceModel;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Faults;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects;
    using Cyretix.As.OIB.SiplaceSetupCenter.Proxy.Business.Types;
    using SetupCenterStandIns;
    using Xunit;

    /// <summary>
    /// Every service call of the proxy, through the adapter stand-in.
    /// </summary>
    [Collection("stand-ins")]
    public class AdapterTests
    {
        /// <summary>
        /// xUnit makes one collection fixture for all tests of the collection, so units created by
        /// one test stay in the adapter for the next; the tests therefore use their own units and
        /// never count the whole store.
        /// </summary>
        private readonly StandInFixture _fixture;

        public AdapterTests(StandInFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Create, Get, Update and Delete each return one result per unit, in the order the units
        /// were given, rather than failing the whole call.
        /// </summary>
        [Fact]
        public void PackagingUnitsAreCreatedReadUpdatedAndDeleted()
        {
            using (var proxy = _fixture.Proxy())
            {
                var first = StandInFixture.Unit("M1");
                var second = StandInFixture.Unit("M1");
                Assert.All(proxy.Create(new[] { first, second }), result => Assert.Equal(0, result.ErrorCode));

                // An empty Id is refused with PUDataError and a message; an id that already exists
                // gives PUError.
                var noId = proxy.Create(new[] { new PackagingUnit { Id = "" } }).Single();
                Assert.Equal(AdapterStandIn.PUDataError, noId.ErrorCode);
                Assert.StartsWith("ERROR - Cannot create PackagingUnit: ID not provided!", noId.Message);
                Assert.Equal(AdapterStandIn.PUError, proxy.Create(new[] { first }).Single().ErrorCode);

                var read = proxy.Get(new[] { new PackagingUnit { Id = first.Id }, new PackagingUnit { Id = second.Id } });
                // Results come back in request order, so the two component names line up with
                // first and second.
                Assert.Equal(new[] { first.ComponentName, second.ComponentName }, read.Select(result => result.PackagingUnit.ComponentName));

                first.Quantity = 7;
                // first sits on M1, part of an actual setup; the next test shows that Update
                // refuses units that are on none.
                Assert.Equal(0, proxy.Update(new[] { first }).Single().ErrorCode);
                Assert.Equal(7, proxy.Get(new[] { first }).Single().PackagingUnit.Quantity);

                Assert.All(proxy.Delete(new[] { first, second }), result => Assert.Equal(0, result.ErrorCode));
                // After Delete both ids are unknown, so Get reports PUError per unit and a second
                // Delete does the same.
                Assert.All(proxy.Get(new[] { first, second }), result => Assert.Equal(AdapterStandIn.PUError, result.ErrorCode));
                Assert.Equal(AdapterStandIn.PUError, proxy.Delete(new[] { first }).Single().ErrorCode);
            }
        }

        /// <summary>
        /// A unit made by Unit() without a machine is on no setup: Update refuses it with
        /// ManagementPUError, while UpdateSinglePackagingUnit stores the new quantity.
        /// </summary>
        [Fact]
        public void UpdateTakesOnlyUnitsOfTheActualSetupWhileUpdateSingleTakesAny()
        {
            using (var proxy = _fixture.Proxy())
            {
                var offline = StandInFixture.Unit();
                proxy.Create(new[] { offline });
                offline.Quantity = 3;

                Assert.Equal(AdapterStandIn.ManagementPUError, proxy.Update(new[] { offline }).Single().ErrorCode);
                Assert.Equal(0, proxy.UpdateSinglePackagingUnit(new[] { offline }).Single().ErrorCode);
                Assert.Equal(3, proxy.Get(new[] { offline }).Single().PackagingUnit.Quantity);
                // This unit was never created, so its id is unknown and gives PUError rather than
                // ManagementPUError.
                Assert.Equal(AdapterStandIn.PUError, proxy.UpdateSinglePackagingUnit(new[] { StandInFixture.Unit() }).Single().ErrorCode);
                // Creating a unit on a machine that is not in the seed file is refused with
                // ManagementPUError.
                Assert.Equal(AdapterStandIn.ManagementPUError, proxy.Create(new[] { StandInFixture.Unit("NoSuchMachine") }).Single().ErrorCode);
            }
        }

        [Fact]
        public void PackagingUnitsAreLockedAndUnlocked()
        {
            using (var proxy = _fixture.Proxy())
            {
                var online = StandInFixture.Unit("M1");
                var offline = StandInFixture.Unit();
                proxy.Create(new[] { online, offline });

                // One created unit and one that was never created: the results line up by
                // position, 0 then PUError, and the failure leaves the first lock in place.
                var locked = proxy.LockPackagingUnits(new List<PackagingUnit> { online, StandInFixture.Unit() }, "damaged").Results;
                Assert.Equal(new[] { 0, AdapterStandIn.PUError }, locked.Select(result => result.ErrorCode));
                var stored = proxy.Get(new[] { online }).Single().PackagingUnit;
                Assert.True(stored.Locked);
                Assert.Equal("damaged", stored.LockReason);

                // online is unlocked here and offline at the Unlock below, so both are unlocked
                // when LockOnlineFeeders runs and the split depends only on whether each unit is
                // on a machine.
                proxy.UnlockPackagingUnits(new List<PackagingUnit> { online });
                Assert.False(proxy.Get(new[] { online }).Single().PackagingUnit.Locked);

                proxy.Lock(new[] { offline }, "expired");
                Assert.Equal("expired", proxy.Get(new[] { offline }).Single().PackagingUnit.LockReason);
                proxy.Unlock(new[] { offline });
                Assert.False(proxy.Get(new[] { offline }).Single().PackagingUnit.Locked);

                // offline exists but has no machine location, so it lands in NotLocked, not in
                // Locked.
                var onlineLock = proxy.LockOnlineFeeders(new LockOnlineFeedersRequest { PackagingUnits = new List<PackagingUnit> { online, offline }, Reason = "audit" });
                Assert.Equal(online.Id, onlineLock.Locked.Single().Id);
                Assert.Equal(offline.Id, onlineLock.NotLocked.Single().Id);
                // online is still locked from the call above, so a second call lists it under
                // AlreadyLocked; the reason can be left out.
                Assert.Equal(online.Id, proxy.LockOnlineFeeders(new LockOnlineFeedersRequest { PackagingUnits = new List<PackagingUnit> { online } }).AlreadyLocked.Single().Id);

                // The same split for unlocking: Unlocked the first time, AlreadyUnlocked the
                // second.
                var onlineUnlock = proxy.UnlockOnlineFeeders(new UnlockOnlineFeedersRequest { PackagingUnits = new List<PackagingUnit> { online } });
                Assert.Equal(online.Id, onlineUnlock.Unlocked.Single().Id);
                Assert.Equal(online.Id, proxy.UnlockOnlineFeeders(new UnlockOnlineFeedersRequest { PackagingUnits = new List<PackagingUnit> { online } }).AlreadyUnlocked.Single().Id);
            }
        }

        [Fact]
        public void SetupsAreQueried()
        {
            using (var proxy = _fixture.Proxy())
            {
                var unit = StandInFixture.Unit("M2");
                proxy.Create(new[] { unit });

                // The reduced setup of M2 names SetupA and keeps each unit's location but not its
                // component name.
                var reduced = proxy.GetReducedActualSetup("M2");
                Assert.Equal("SetupA", reduced.SetupName);
                var reducedUnit = reduced.PackagingUnitLocations.Single(entry => entry.PackagingUnit.Id == unit.Id);
                Assert.Null(reducedUnit.PackagingUnit.ComponentName);
                Assert.Equal(unit.ComponentLocation.Location, reducedUnit.ComponentLocation.Location);
                // For one unknown machine the single call faults, while the list call below leaves
                // that machine out of its keys.
                Assert.ThrowsAny<FaultException>(() => proxy.GetReducedActualSetup("NoSuchMachine"));
                Assert.Equal(new[] { "M2" }, proxy.GetReducedActualSetups(new List<string> { "M2", "NoSuchMachine" }).Keys);

                // P1 is a printer and has no actual setup, so only M2 comes back.
                var actual = proxy.GetActualSetups(new List<string> { "M2", "P1" });
                Assert.Equal(new[] { "M2" }, actual.Keys);
                Assert.Contains(actual["M2"].PackagingUnitLocations, entry => entry.PackagingUnit.ComponentName == unit.ComponentName);

                // One result per unit, by position: index 0 is the unit placed on M2, index 1 is a
                // unit that was never created and gives PUError.
                var located = proxy.GetPackagingUnitLocation(new[] { unit, StandInFixture.Unit() });
                Assert.Equal("M2", located[0].ComponentLocation.MachineId);
                Assert.Equal(AdapterStandIn.PUError, located[1].ErrorCode);

                // An unknown machine gives an unsuccessful result at its position instead of a
                // fault.
                var active = proxy.GetActiveSetupAndRecipe(new List<string> { "M3", "NoSuchMachine" }).Results;
                Assert.Equal("RecipeB", active[0].RecipeName);
                Assert.False(active[1].Succeeded);

                // M1's Warning threshold of 500 comes from the seed file; P1 is a printer and gets
                // no thresholds.
                var thresholds = proxy.GetComponentLevelIndicatorThresholds(new List<string> { "M1", "P1" }).Results;
                Assert.Equal(500, thresholds[0].Thresholds["Warning"]);
                Assert.False(thresholds[1].Succeeded);
            }
        }

        [Fact]
        public void TestPurposeSetupCallsPlaceRefillActivateAndRemoveUnits()
        {
            using (var proxy = _fixture.Proxy())
            {
                var unit = StandInFixture.Unit();
                var other = StandInFixture.Unit();
                proxy.Create(new[] { unit, other });
                // The test relies on each Location call naming a different slot on M3; the refill
                // and activate calls "elsewhere" below only fail if it does.
                var location = StandInFixture.Location("M3");

                proxy.Set(new[] { new PackagingUnitLocation { PackagingUnit = unit, ComponentLocation = location } });
                Assert.Equal(location.Location, proxy.GetPackagingUnitLocation(new[] { unit }).Single().ComponentLocation.Location);
                // The slot already holds unit, so the list call reports PUError for other, while
                // the array call Set faults for a unit that was never created.
                var taken = proxy.SetPackagingUnits(new List<PackagingUnitLocation> { new PackagingUnitLocation { PackagingUnit = other, ComponentLocation = location } });
                Assert.Equal(AdapterStandIn.PUError, taken.Results.Single().ErrorCode);
                Assert.ThrowsAny<FaultException>(() => proxy.Set(new[] { new PackagingUnitLocation { PackagingUnit = StandInFixture.Unit(), ComponentLocation = location } }));

                // A unit that carries only its id and the new quantity is enough; afterwards the
                // stored quantity is 999.
                proxy.Refill(new[] { new PackagingUnitLocation { PackagingUnit = new PackagingUnit { Id = unit.Id, Quantity = 999 }, ComponentLocation = location } });
                Assert.Equal(999, proxy.Get(new[] { unit }).Single().PackagingUnit.Quantity);
                // The unit sits at location, not at this new slot, so refilling there gives
                // PUError.
                var elsewhere = proxy.RefillPackagingUnits(new List<PackagingUnitLocation> { new PackagingUnitLocation { PackagingUnit = unit, ComponentLocation = StandInFixture.Location("M3") } });
                Assert.Equal(AdapterStandIn.PUError, elsewhere.Results.Single().ErrorCode);

                // Activation works by location and marks the unit that is there as Active;
                // deactivating with "Waste" clears Active and sets the quantity to 0.
                proxy.Activate(new[] { location });
                Assert.True(proxy.Get(new[] { unit }).Single().PackagingUnit.Active);
                proxy.Deactivate(new[] { location }, "Waste");
                var wasted = proxy.Get(new[] { unit }).Single().PackagingUnit;
                Assert.False(wasted.Active);
                Assert.Equal(0, wasted.Quantity);
                // The list variants on the same slot succeed, and a slot that holds no unit gives
                // PUError.
                Assert.Equal(0, proxy.ActivateComponentLocations(new List<ComponentLocation> { location }).Results.Single().ErrorCode);
                Assert.Equal(0, proxy.DeactivateComponentLocations(new List<ComponentLocation> { location }, "None").Results.Single().ErrorCode);
                Assert.Equal(AdapterStandIn.PUError, proxy.ActivateComponentLocations(new List<ComponentLocation> { StandInFixture.Location("M3") }).Results.Single().ErrorCode);

                // The test expects the unit's machine to be in SetupB: tearing down under SetupA
                // faults, and under SetupB it clears the unit's ComponentLocation.
                Assert.ThrowsAny<FaultException>(() => proxy.TearDown("SetupA", new[] { location }));
                proxy.TearDown("SetupB", new[] { location });
                Assert.Null(proxy.Get(new[] { unit }).Single().PackagingUnit.ComponentLocation);

                // Each teardown variant removes the unit, so it is placed again before the next
                // one.
                proxy.SetPackagingUnits(new List<PackagingUnitLocation> { new PackagingUnitLocation { PackagingUnit = unit, ComponentLocation = location } });
                // The per-unit variant reports the wrong setup as ManagementPUError in its result
                // instead of a fault.
                var wrongSetup = proxy.TearDownPackaginUnits(new TearDownPackaginUnitsRequest { Setup = "SetupA", PackagingUnits = new List<PackagingUnit> { unit } });
                Assert.Equal(AdapterStandIn.ManagementPUError, wrongSetup.Results.Single().ErrorCode);
                Assert.Equal(0, proxy.TearDownPackaginUnits(new TearDownPackaginUnitsRequest { Setup = "SetupB", PackagingUnits = new List<PackagingUnit> { unit } }).Results.Single().ErrorCode);

                proxy.SetPackagingUnits(new List<PackagingUnitLocation> { new PackagingUnitLocation { PackagingUnit = unit, ComponentLocation = location } });
                Assert.Equal(0, proxy.TearDownComponentLocations(new List<ComponentLocation> { location }).Results.Single().ErrorCode);
                // The slot was emptied by the call above, so the same teardown now gives PUError.
                Assert.Equal(AdapterStandIn.PUError, proxy.TearDownComponentLocations(new List<ComponentLocation> { location }).Results.Single().ErrorCode);
            }
        }

        [Fact]
        public void ConfigurationAndDiagnosticsAreAnswered()
        {
            using (var proxy = _fixture.Proxy())
            {
                Assert.False(proxy.HasAdapterLicense());
                Assert.True(proxy.IsConnected());

                var configuration = proxy.GetConfiguration();
                // The factory location and the machines of /Line1, in order, come from the seed
                // file.
                Assert.Equal("1", configuration.FactoryLocation);
                Assert.Equal(new[] { "M1", "M2", "P1" }, configuration.Lines.Single(line => line.LinePath == "/Line1").MachineIds);
                Assert.Equal("machines", proxy.GetDatabaseName());

                // Level 8 is accepted and level 3 is refused with a fault;
                // FireInstantFeederPlacedEvents below is only checked not to throw.
                proxy.SetMessageLevel(8);
                Assert.ThrowsAny<FaultException>(() => proxy.SetMessageLevel(3));
                proxy.FireInstantFeederPlacedEvents(VerificationType.Both);

                var details = proxy.GetConnectionStateDetails();
                Assert.True(details.CurrentlyConnectedProxyToService);
                Assert.True(details.CurrentlyConnectedServiceToApplication);
                Assert.True(details.CurrentlyConnectedServiceToCore);
            }
        }

        [Fact]
        public void PrinterCallsAnswerForPrintersOnly()
        {
            using (var proxy = _fixture.Proxy())
            {
                // Results follow the request order: P1's SolderPaste level of 80 comes from the
                // seed file, and M1 fails because it is not a printer.
                var consumables = proxy.GetPrinterConsumables(new List<string> { "P1", "M1" }).Results;
                Assert.Equal(80, consumables[0].Levels["SolderPaste"]);
                Assert.False(consumables[1].Succeeded);
                Assert.Contains("MaterialVerification", proxy.GetPrinterCapabilities(new GetPrinterCapabilitiesRequest { MachineIds = new List<string> { "P1" } }).Results.Single().Capabilities);
                Assert.Equal("Verified", proxy.GetPrinterDeviceState(new List<string> { "P1" }).Results.Single().DeviceState);

                // The test expects P1's material to be Stencil-7: unverifying another id fails,
                // and unverifying Stencil-7 succeeds.
                Assert.False(proxy.UnverifyPrinterMaterial(new UnverifyPrinterMaterialRequest { MachineId = "P1", MaterialId = "Stencil-1" }).Succeeded);
                Assert.True(proxy.UnverifyPrinterMaterial(new UnverifyPrinterMaterialRequest { MachineId = "P1", MaterialId = "Stencil-7" }).Succeeded);
                Assert.True(proxy.UnverifyPrinterTool(new UnverifyPrinterToolRequest { MachineId = "P1", ToolId = "Squeegee-3" }).Succeeded);
                // The same tool id on M1 fails, because M1 is not a printer.
                Assert.False(proxy.UnverifyPrinterTool(new UnverifyPrinterToolRequest { MachineId = "M1", ToolId = "Squeegee-3" }).Succeeded);
                // After the unverify calls above, the device state reads Unverified instead of
                // Verified.
                Assert.Equal("Unverified", proxy.GetPrinterDeviceState(new List<string> { "P1" }).Results.Single().DeviceState);
            }
        }

        [Fact]
        public void AnExistingProxyIsSwitchedOverToTheStandIn()
        {
            // A free port with no service behind it, so the new proxy starts out unconnected.
            string absent = "http://localhost:" + Ports.Free() + "/SiplaceSetupCenter";
            using (var proxy = new SiplaceSetupCenter(new EndpointAddress(absent), new WSHttpBinding(SecurityMode.None)))
            {
                Assert.False(proxy.IsConnected());
                // ConfigureByEndpoint moves the existing proxy to the adapter, and EndpointAddress
                // shows the new address.
                proxy.ConfigureByEndpoint(_fixture.StandIns.AdapterAddress, null);
                Assert.Equal(_fixture.StandIns.AdapterAddress, proxy.EndpointAddress);
                Assert.True(proxy.IsConnected());
            }
        }

        [Fact]
        public void ConfiguredEndpointsAndSettingsReachTheStandIn()
        {
            string absent = "http://localhost:" + Ports.Free() + "/SiplaceSetupCenter";
            int callbackPort = Ports.Free();
            string configuration = ConfiguredDomain.ServiceModel(ConfiguredDomain.ClientEndpoint("first", absent), ConfiguredDomain.ClientEndpoint("adapter", _fixture.StandIns.AdapterAddress))
                + ConfiguredDomain.ProxySettings("CallbackName", "Notify", "CallbackPort", callbackPort.ToString());
            using (var domain = new ConfiguredDomain(configuration))
            {
                // ConfiguredProxy derives from MarshalByRefObject, so Run executes inside the
                // configured domain and only its string comes back.
                var result = domain.Create<ConfiguredProxy>().Run();
                // Read in order: the parameterless proxy is not connected (the test expects it to
                // take the unreachable "first" endpoint), it connects after switching to
                // "adapter", the proxy named "adapter" connects, and the callback address is built
                // from the machine name, the port and "Notify".
                Assert.Equal("False|True|True|http://" + Environment.MachineName + ":" + callbackPort + "/Notify", result);
            }
        }

        [Fact]
        public void AFaultOfMissingLicenceEndsTheConstructorAndOtherFaultsDoNot()
        {
            // Only GetConfiguration is hosted, under the adapter's contract name and namespace, so
            // the proxy constructor's call reaches this service.
            string address = "http://localhost:" + Ports.Free() + "/Unlicensed";
            var service = new FaultingAdapter();
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IConfigurationOnly), new WSHttpBinding(SecurityMode.None), address);
            host.Open();
            try
            {
                // With this error code the constructor ends in a LicenseException that carries the
                // fault's message.
                service.ErrorCode = 100100;
                var exception = Assert.Throws<LicenseException>(() => new SiplaceSetupCenter(new EndpointAddress(address), new WSHttpBinding(SecurityMode.None)));
                Assert.Equal("no licence", exception.Message);

                service.ErrorCode = 100101;
                // With another code the constructor still completes; the fault does not end it.
                new SiplaceSetupCenter(new EndpointAddress(address), new WSHttpBinding(SecurityMode.None)).Dispose();
            }
            finally
            {
                // The host is closed in finally, so its port is released even when an assertion
                // fails.
                host.Close();
            }
        }

        /// <summary>
        /// Made in a <see cref="ConfiguredDomain"/>: the proxies that the configuration makes.
        /// </summary>
        public class ConfiguredProxy : MarshalByRefObject
        {
            public string Run()
            {
                using (var first = new SiplaceSetupCenter())
                using (var named = new SiplaceSetupCenter("adapter"))
                {
                    bool firstConnected = first.IsConnected();
                    first.ConfigureByConfiguration("adapter");
                    // string.Join writes bools as "False" and "True", which gives the capitalised
                    // words that the expected string holds.
                    return string.Join("|", firstConnected, first.IsConnected(), named.IsConnected(), named.CallbackAddress);
                }
            }
        }

        /// <summary>The adapter's GetConfiguration alone, answering with a fault.</summary>
        [ServiceContract(Name = "ISiplaceSetupCenter", Namespace = Namespaces.Service)]
        public interface IConfigurationOnly
        {
            [OperationContract]
            [FaultContract(typeof(SiplaceSetupCenterFault))]
            Configuration GetConfiguration();
        }

        /// <summary>
        /// A single instance lets the test change ErrorCode on the same object that the host calls.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class FaultingAdapter : IConfigurationOnly
        {
            /// <summary>
            /// This value is read on every call, so the test sets it before each constructor.
            /// </summary>
            public int ErrorCode;

            public Configuration GetConfiguration()
            {
                // "no licence" is both the fault's reason and its ExtendedMessage; the licence
                // test compares it with the exception message.
                throw new FaultException<SiplaceSetupCenterFault>(new SiplaceSetupCenterFault { ErrorCode = ErrorCode, ExtendedMessage = "no licence" }, "no licence");
            }
        }
    }
}
