namespace SiplaceSetupCenter.Proxy.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;
    using SetupCenterStandIns;
    using Xunit;

    /// <summary>
    /// Subscribing to the Core stand-in and receiving the SetupCenter's events through the proxy.
    /// </summary>
    [Collection("stand-ins")]
    public class EventTests
    {
        /// <summary>
        /// Each single Take waits at most this long, so a missing event fails the test instead of
        /// blocking it.
        /// </summary>
        private static readonly TimeSpan EventTimeout = TimeSpan.FromSeconds(10);
        private readonly StandInFixture _fixture;

        public EventTests(StandInFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void EveryReportOfOneRequestIsRaisedAsItsEvent()
        {
            using (var proxy = _fixture.ProxyWithCore())
            {
                // Handlers are attached before subscribing so that no event arriving right after
                // subscription is lost.
                var raised = RecordAllEvents(proxy);
                Assert.True(proxy.SubscribeToCoreEvents("localhost"));

                var request = new SetupCenterEventDataRequest { FactoryLocation = "1" };
                // Every property except FactoryLocation is set to a new instance of its type, so
                // one request carries one report of each kind. Each property type must have a
                // parameterless constructor.
                foreach (var report in typeof(SetupCenterEventDataRequest).GetProperties().Where(property => property.Name != "FactoryLocation"))
                {
                    report.SetValue(request, Activator.CreateInstance(report.PropertyType));
                }
                Publisher.Publish(_fixture.StandIns.CoreAddress, request);

                // The expected names are all proxy events except ConnectionStateChanged, sorted.
                // The count of 31 guards against the reflection missing events, and sorting makes
                // the check independent of arrival order.
                var expected = typeof(SiplaceSetupCenter).GetEvents().Select(e => e.Name).Where(name => name != "ConnectionStateChanged").OrderBy(name => name).ToList();
                Assert.Equal(31, expected.Count);
                // Exactly 31 names are taken. An event raised twice while another is missing still
                // makes the sorted lists differ.
                Assert.Equal(expected, Take(raised, expected.Count).OrderBy(name => name));
                Assert.Contains("CurrentStateProxyToCore: True", proxy.ToString());
            }
        }

        [Fact]
        public void ChangesOfTheAdapterArriveAsEventsWithTheirLinePath()
        {
            using (var proxy = _fixture.ProxyWithCore())
            {
                var created = Record<PackagingUnitCreatedReportRequest>(handler => proxy.PackagingUnitCreated += handler.Invoke);
                var locks = Record<LockStateChangedReportRequest>(handler => proxy.LockStateChanged += handler.Invoke);
                var removed = Record<FeederRemovedReportRequest>(handler => proxy.FeederRemoved += handler.Invoke);
                var instant = Record<FeederPlacedReportRequest>(handler => proxy.InstantFeederPlaced += handler.Invoke);
                // A new callback name for each run keeps this subscription apart from others on
                // the shared Core.
                Assert.True(proxy.SubscribeToCoreEvents("localhost", "Created-" + Guid.NewGuid().ToString("N")));

                // The test expects a unit on machine M2 to report the line path "/Line1/M2".
                var unit = StandInFixture.Unit("M2");
                proxy.Create(new[] { unit });
                var report = Take(created).Report;
                Assert.Equal("/Line1/M2", report.LinePath);
                Assert.Equal(unit.Id, report.PackagingUnits.Single().Id);

                proxy.LockPackagingUnits(new List<PackagingUnit> { unit }, "damaged");
                Assert.Equal("damaged", Take(locks).Report.PackagingUnits.Single().LockReason);

                // Each Take in the loop below waits with its own time limit, so the loop fails
                // rather than spins when the unit's event never arrives.
                proxy.FireInstantFeederPlacedEvents(Cyretix.As.OIB.SiplaceSetupCenter.Proxy.Business.Types.VerificationType.Online);
                // One event per machine with units; the unit's machine is among them.
                while (!Take(instant).Report.PackagingUnitLocations.Any(entry => entry.PackagingUnit.Id == unit.Id))
                {
                }

                // Tearing down the unit's location must raise FeederRemoved naming exactly that
                // one location.
                proxy.TearDownComponentLocations(new List<ComponentLocation> { unit.ComponentLocation });
                Assert.Equal(unit.ComponentLocation.Location, Take(removed).Report.PackagingUnitLocations.Single().ComponentLocation.Location);
            }
        }

        [Fact]
        public void FiltersLetOnlyMatchingEventsThrough()
        {
            // The test expects both units to come from factory location "1". The case-invariant
            // path "/LINE1/M1" should match "/Line1/M1", while the exact one should not. The value
            // "2" alone matches neither unit, and "2" with "1" matches both.
            var lineInvariant = Subscribe(FilterDataType.LinePath, true, "/LINE1/M1");
            var lineExact = Subscribe(FilterDataType.LinePath, false, "/LINE1/M1");
            var otherFactory = Subscribe(FilterDataType.FactoryLocation, false, "2");
            var factory = Subscribe(FilterDataType.FactoryLocation, false, "2", "1");
            try
            {
                // This proxy has no subscription of its own; its adapter calls only cause the
                // reports the four subscribers filter.
                using (var proxy = _fixture.Proxy())
                {
                    proxy.Create(new[] { StandInFixture.Unit("M3") });
                    proxy.Create(new[] { StandInFixture.Unit("M1") });
                }

                // The factory subscriber receives both units in the order they were created, M3
                // first.
                Assert.Equal(new[] { "/Line2/M3", "/Line1/M1" }, Take(factory.Item2, 2).Select(request => request.Report.LinePath));
                Assert.Equal("/Line1/M1", Take(lineInvariant.Item2).Report.LinePath);
                // The pause gives any late event time to arrive before the other collections are
                // checked as empty.
                Thread.Sleep(500);
                Assert.Empty(lineInvariant.Item2);
                Assert.Empty(lineExact.Item2);
                Assert.Empty(otherFactory.Item2);
            }
            finally
            {
                // The subscriber proxies are disposed even when an assertion fails.
                foreach (var proxy in new[] { lineInvariant.Item1, lineExact.Item1, otherFactory.Item1, factory.Item1 }) proxy.Dispose();
            }
        }

        [Fact]
        public void ASubscriptionIsResumedByIdFromANewCallbackAddress()
        {
            string id;
            using (var first = _fixture.ProxyWithCore())
            {
                // Description makes a permanent subscription, so it must outlive the first proxy's
                // disposal.
                id = first.SubscribeToCoreEvents(Description(null)).SubscriptionIdString;
            }
            Assert.NotNull(CoreSubscription(id));

            using (var second = _fixture.ProxyWithCore())
            {
                var created = Record<PackagingUnitCreatedReportRequest>(handler => second.PackagingUnitCreated += handler.Invoke);
                var description = Description(id);
                description.FilterDataType = FilterDataType.FactoryLocation;
                description.FilterStrings = new List<string> { "1" };
                // Subscribing with an existing id resumes it and returns the same id instead of
                // making a new one.
                Assert.Equal(id, second.SubscribeToCoreEvents(description).SubscriptionIdString);

                var resumed = CoreSubscription(id);
                // After resuming, the Core delivers to the second proxy's callback address, and
                // the added filter is stored as an XPath.
                Assert.Equal(second.CallbackAddress, resumed.Delivery.NotifyTo.Uri.ToString());
                Assert.NotNull(resumed.FilterXPath);
                second.Create(new[] { StandInFixture.Unit("M1") });
                Take(created);

                var otherValues = Description(id);
                otherValues.FilterDataType = FilterDataType.FactoryLocation;
                otherValues.FilterStrings = new List<string> { "2" };
                using (var refiltered = _fixture.ProxyWithCore())
                {
                    // Resuming again with other filter values replaces the filter stored at the
                    // Core.
                    refiltered.SubscribeToCoreEvents(otherValues);
                    Assert.Contains("\"2\"", CoreSubscription(id).FilterXPath);
                }

                using (var third = _fixture.ProxyWithCore())
                {
                    // Resuming without a filter clears the stored filter; unsubscribing then
                    // removes the subscription, as the last assertion checks.
                    third.SubscribeToCoreEvents(Description(id));
                    Assert.Null(CoreSubscription(id).FilterXPath);
                    third.UnsubscribeToCoreEvents();
                }
            }
            Assert.Null(CoreSubscription(id));
        }

        [Fact]
        public void UnsubscribeAndDisposeRemoveOnlyNonPermanentSubscriptions()
        {
            string unsubscribed, disposed, permanent;
            using (var proxy = _fixture.ProxyWithCore())
            {
                var created = Record<PackagingUnitCreatedReportRequest>(handler => proxy.PackagingUnitCreated += handler.Invoke);
                proxy.SubscribeToCoreEvents("localhost");
                unsubscribed = proxy.SubscriptionId.Value;
                proxy.UnsubscribeToCoreEvents();
                proxy.Create(new[] { StandInFixture.Unit("M1") });
                // The pause gives a wrongly delivered event time to arrive before the collection
                // is checked as empty.
                Thread.Sleep(500);
                Assert.Empty(created);
            }
            using (var proxy = _fixture.ProxyWithCore())
            {
                // The true flag asks for a subscription that disposing the proxy removes from the
                // Core.
                proxy.SubscribeToCoreEvents("localhost", null, true);
                disposed = proxy.SubscriptionId.Value;
            }
            using (var proxy = _fixture.ProxyWithCore())
            {
                proxy.SubscribeToCoreEvents("localhost", null, false);
                permanent = proxy.SubscriptionId.Value;
            }

            Assert.Null(CoreSubscription(unsubscribed));
            Assert.Null(CoreSubscription(disposed));
            // A permanent subscription expires at DateTime.MaxValue, which the test reads back as
            // universal time.
            Assert.Equal(DateTime.MaxValue.ToUniversalTime(), CoreSubscription(permanent).Expires.Value);
            _fixture.StandIns.Core.Unsubscribe(new UnsubscribeRequest(CoreSubscription(permanent).Manager.Identifier, Publisher.SetupCenterTopic, null));
        }

        [Fact]
        public void EventsStillArriveAfterUnsubscribingOrSubscribingAgain()
        {
            // Unsubscribing and then subscribing again, or subscribing twice in a row, must still
            // deliver each report.
            using (var proxy = _fixture.ProxyWithCore())
            {
                var created = Record<PackagingUnitCreatedReportRequest>(handler => proxy.PackagingUnitCreated += handler.Invoke);
                proxy.SubscribeToCoreEvents("localhost");
                proxy.UnsubscribeToCoreEvents();
                proxy.SubscribeToCoreEvents("localhost");
                proxy.Create(new[] { StandInFixture.Unit("M1") });
                Take(created);

                proxy.SubscribeToCoreEvents("localhost");
                proxy.Create(new[] { StandInFixture.Unit("M1") });
                Take(created);
            }
        }

        [Fact]
        public void EverySubscribeFormReachesTheCoreAtTheCallbackAddressItNames()
        {
            // Each form with the part of the callback address that it sets.
            var forms = new List<Tuple<Func<SiplaceSetupCenter, int, bool>, Func<int, string>>>
            {
                Form((proxy, port) => proxy.SubscribeToCoreEvents("localhost", "Named-" + port), port => "/Named-" + port),
                Form((proxy, port) => proxy.SubscribeToCoreEvents("localhost", "Named-" + port, port), port => ":" + port + "/Named-" + port),
                Form((proxy, port) => proxy.SubscribeToCoreEvents("localhost", "Named-" + port, port, true), port => ":" + port + "/Named-" + port),
                Form((proxy, port) => proxy.SubscribeToCoreEventsExtended("localhost", _fixture.CorePort, false, port, false), port => "http://" + Environment.MachineName + ":" + port + "/"),
                Form((proxy, port) => proxy.SubscribeToCoreEventsExtended("localhost", _fixture.CorePort, false, "Named-" + port, port, false), port => ":" + port + "/Named-" + port),
                Form((proxy, port) => proxy.SubscribeToCoreEventsExtended("localhost", _fixture.CoreTcpPort, true, "Named-" + port, port, true, true), port => "net.tcp://" + Environment.MachineName + ":" + port + "/Named-" + port),
            };
            // Each form gets a new free port and a new proxy. The callback address must contain
            // the form's expected part and match the address the Core delivers to. A created unit
            // must then raise its event through that address; the last form uses the Core's TCP
            // port and a net.tcp callback.
            foreach (var form in forms)
            {
                int port = Ports.Free();
                using (var proxy = _fixture.ProxyWithCore())
                {
                    var created = Record<PackagingUnitCreatedReportRequest>(handler => proxy.PackagingUnitCreated += handler.Invoke);
                    Assert.True(form.Item1(proxy, port));
                    Assert.Contains(form.Item2(port), proxy.CallbackAddress);
                    Assert.Equal(proxy.CallbackAddress, CoreSubscription(proxy.SubscriptionId.Value).Delivery.NotifyTo.Uri.ToString());
                    proxy.Create(new[] { StandInFixture.Unit("M1") });
                    Take(created);
                }
            }
        }

        [Fact]
        public void TheParameterlessConstructorSubscribesWhenTheSettingsNameACore()
        {
            // The configuration names an "adapter" client endpoint and the proxy settings
            // OIBCoreName and OIBCorePort, which the parameterless constructor reads.
            string configuration = ConfiguredDomain.ServiceModel(ConfiguredDomain.ClientEndpoint("adapter", _fixture.StandIns.AdapterAddress))
                + ConfiguredDomain.ProxySettings("OIBCoreName", "localhost", "OIBCorePort", _fixture.CorePort.ToString());
            using (var domain = new ConfiguredDomain(configuration))
            {
                // ConfiguredSubscriber is a MarshalByRefObject, so Run executes inside the
                // configured domain, and only the line path string returns.
                Assert.Equal("/Line1/M1", domain.Create<ConfiguredSubscriber>().Run());
            }
        }

        /// <summary>
        /// Builds the typed tuple so the list of forms can be written with lambdas.
        /// </summary>
        private static Tuple<Func<SiplaceSetupCenter, int, bool>, Func<int, string>> Form(Func<SiplaceSetupCenter, int, bool> subscribe, Func<int, string> addressPart)
        {
            return Tuple.Create(subscribe, addressPart);
        }

        /// <summary>
        /// Made in a <see cref="ConfiguredDomain"/>: a proxy of the parameterless constructor, which creates a
        /// unit and answers the line path of the event that follows.
        /// </summary>
        public class ConfiguredSubscriber : MarshalByRefObject
        {
            /// <summary>
            /// Run never subscribes itself; the event arrives only if the parameterless constructor
            /// subscribed from the settings.
            /// </summary>
            public string Run()
            {
                using (var proxy = new SiplaceSetupCenter())
                {
                    var created = Record<PackagingUnitCreatedReportRequest>(handler => proxy.PackagingUnitCreated += handler.Invoke);
                    proxy.Create(new[] { StandInFixture.Unit("M1") });
                    return Take(created).Report.LinePath;
                }
            }
        }

        /// <summary>
        /// The returned proxy stays open and subscribed; the caller must dispose it.
        /// </summary>
        private Tuple<SiplaceSetupCenter, BlockingCollection<PackagingUnitCreatedReportRequest>> Subscribe(FilterDataType type, bool caseInvariant, params string[] values)
        {
            var proxy = _fixture.ProxyWithCore();
            var created = Record<PackagingUnitCreatedReportRequest>(handler => proxy.PackagingUnitCreated += handler.Invoke);
            var description = Description(null);
            description.FilterDataType = type;
            description.FilterStrings = values.ToList();
            description.FilterIsCaseInvariant = caseInvariant;
            proxy.SubscribeToCoreEvents(description);
            return Tuple.Create(proxy, created);
        }

        /// <summary>
        /// A null id makes a new subscription, while a given id resumes that one. Each call gets
        /// its own callback name and free port, and the subscription is always permanent.
        /// </summary>
        private SubscriptionDescription Description(string id)
        {
            return new SubscriptionDescription
            {
                CoreComputerName = "localhost",
                CorePortNumber = _fixture.CorePort,
                CallbackName = "Resume-" + Guid.NewGuid().ToString("N"),
                CallbackPortNumber = Ports.Free(),
                NonPermanentSubscription = false,
                SubscriptionIdString = id,
            };
        }

        private Subscription CoreSubscription(string id)
        {
            // The id is searched without its "uuid:" prefix. SingleOrDefault gives null when the
            // Core holds no such subscription.
            return _fixture.StandIns.Core.GetSubscriptions(new SubscriptionDescriptor { Id = id.Replace("uuid:", "") }).SingleOrDefault();
        }

        private static BlockingCollection<T> Record<T>(Action<Action<T>> subscribe)
        {
            var events = new BlockingCollection<T>();
            // The caller attaches the collection's Add as the event handler.
            subscribe(events.Add);
            return events;
        }

        private static BlockingCollection<string> RecordAllEvents(SiplaceSetupCenter proxy)
        {
            var raised = new BlockingCollection<string>();
            foreach (var e in typeof(SiplaceSetupCenter).GetEvents().Where(e => e.Name != "ConnectionStateChanged"))
            {
                // For each event, an expression tree builds a handler of the event's delegate
                // type. The handler takes one argument of the event's argument type, ignores it,
                // and adds the event's name to raised.
                var argument = Expression.Parameter(e.EventHandlerType.GetMethod("Invoke").GetParameters()[0].ParameterType);
                var handler = Expression.Lambda(e.EventHandlerType, Expression.Call(Expression.Constant(raised), "Add", null, Expression.Constant(e.Name)), argument);
                e.AddEventHandler(proxy, handler.Compile());
            }
            return raised;
        }

        private static T Take<T>(BlockingCollection<T> events)
        {
            T item;
            Assert.True(events.TryTake(out item, EventTimeout), "No " + typeof(T).Name + " arrived");
            return item;
        }

        private static List<T> Take<T>(BlockingCollection<T> events, int count)
        {
            // Items are taken one after another, each with its own time limit, so the list keeps
            // arrival order.
            return Enumerable.Range(0, count).Select(i => Take(events)).ToList();
        }
    }
}
