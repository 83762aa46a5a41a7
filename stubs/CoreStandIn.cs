// Stand-in of the Core's WS-Eventing subscription manager, which can't be had here. It keeps subscriptions
// in memory and relays each event posted to its notification endpoint to every live subscription of the
// event's topic whose filter matches, through the IOneWay contract.
namespace SetupCenterStandIns
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Xml;
    using System.Xml.XPath;
    using Cyretix.As.Oib.Common.Utilities;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Service;
    using schemas.xmlsoap.org.ws._2004._08.eventing;

    /// <summary>
    /// Where publishers post events; the SOAP header "Topic" in the eventing namespace names their topic.
    /// </summary>
    [ServiceContract(Namespace = EventingNamespace.Uri)]
    public interface INotificationSink
    {
        [OperationContract(IsOneWay = true, Action = "*")]
        void Notify(Message message);
    }

    /// <summary>
    /// The Core stand-in.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public class CoreStandIn : ISubscriptionManager, INotificationSink
    {
        /// <summary>Paths of the subscription manager and of the notification endpoint.</summary>
        public const string ManagerPath = "Cyretix.As.Oib.WS.Eventing.Services/SubscriptionManager", NotificationPath = "Cyretix.As.Oib.WS.Eventing.Services/NotificationManager";

        /// <summary>Name of the topic header.</summary>
        public const string TopicHeader = "Topic";

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// A channel to the subscription manager of a Core at a base address.
        /// </summary>
        public static ISubscriptionManager Connect(string coreAddress)
        {
            string address = coreAddress + "/" + ManagerPath;
            return ChannelFactory<ISubscriptionManager>.CreateChannel(EndpointHelper.CreateBindingFromEndpointString(address, null), new EndpointAddress(address));
        }

        public DateTime GetServiceUtcTime(UtcTimeRequest request)
        {
            return DateTime.UtcNow;
        }

        public List<Subscription> GetSubscriptions(SubscriptionDescriptor descriptor)
        {
            lock (_subscriptions)
            {
                if (descriptor.Id != null) return Live().Where(subscription => string.Equals(subscription.Manager.Identifier.GuidString, descriptor.Id, StringComparison.OrdinalIgnoreCase)).ToList();
                var endpoint = descriptor.Endpoint.ToEndpointAddress().Uri;
                return Live().Where(subscription => subscription.Topic == descriptor.Topic && subscription.Delivery.NotifyTo.Uri == endpoint).ToList();
            }
        }

        public SubscriptionResponse Subscribe(SubscribeRequest request)
        {
            var subscription = new Subscription
            {
                Manager = new SubscriptionManager { Identifier = new Identifier { Value = "uuid:" + Guid.NewGuid() } },
                Delivery = request.Body.Delivery,
                Topic = request.SubscriptionTopic,
                Expires = request.Body.Expires,
                FilterXPath = request.Body.FilterXPath,
                FilterNamespaces = request.Body.FilterNamespaces,
            };
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return new SubscriptionResponse { Body = new SubscriptionResponseBody { Subscription = subscription } };
        }

        public SubscriptionResponse Renew(RenewRequest request)
        {
            lock (_subscriptions)
            {
                var subscription = Find(request.Identifier.GuidString);
                subscription.Expires = request.Body.Expires;
                return new SubscriptionResponse { Body = new SubscriptionResponseBody { Subscription = subscription } };
            }
        }

        public UpdateSubscriptionResponse UpdateSubscription(UpdateSubscriptionRequest request)
        {
            lock (_subscriptions)
            {
                var subscription = Find(request.GuidString);
                if (request.EndpointAddress != null) subscription.Delivery.NotifyTo = request.EndpointAddress.ToEndpointAddress();
                if (request.ClearFilter || request.FilterXPath != null)
                {
                    subscription.FilterXPath = request.FilterXPath;
                    subscription.FilterNamespaces = request.FilterNamespaces;
                }
                return new UpdateSubscriptionResponse { UpdatedSubscription = subscription };
            }
        }

        public void Unsubscribe(UnsubscribeRequest request)
        {
            lock (_subscriptions)
            {
                _subscriptions.Remove(Find(request.Identifier.GuidString));
            }
        }

        public void Notify(Message message)
        {
            int header = message.Headers.FindHeader(TopicHeader, EventingNamespace.Uri);
            string topic = header < 0 ? null : message.Headers.GetHeader<string>(header);
            var buffer = message.CreateBufferedCopy(int.MaxValue);
            XPathNavigator document;
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream))
                {
                    buffer.CreateMessage().WriteMessage(writer);
                }
                stream.Position = 0;
                document = new XPathDocument(stream).CreateNavigator();
            }

            List<Subscription> receivers;
            lock (_subscriptions)
            {
                receivers = Live().Where(subscription => subscription.Topic == topic && Matches(subscription, document)).ToList();
            }

            foreach (var subscription in receivers)
            {
                var address = subscription.Delivery.NotifyTo;
                var target = ChannelFactory<IOneWay>.CreateChannel(EndpointHelper.CreateBindingFromEndpointString(address.Uri.ToString(), null), address);
                try
                {
                    // The relay goes to the subscriber, without the HTTP headers of the incoming request.
                    var relayed = buffer.CreateMessage();
                    relayed.Headers.To = address.Uri;
                    relayed.Properties.Remove(HttpRequestMessageProperty.Name);
                    target.OneWay(relayed);
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine("Relaying to {0} failed: {1}", address.Uri, exception.Message);
                }
                finally
                {
                    EndpointHelper.CloseChannel(target);
                }
            }
        }

        /// <summary>
        /// Whether the message passes the subscription's filter: true without one, else whether its XPath
        /// selects a node of the message or is true.
        /// </summary>
        private static bool Matches(Subscription subscription, XPathNavigator document)
        {
            var filter = subscription.Filter;
            if (filter == null) return true;
            var expression = XPathExpression.Compile(filter.XPath);
            expression.SetContext(filter.Namespaces);
            var result = document.Evaluate(expression);
            var nodes = result as XPathNodeIterator;
            return nodes != null ? nodes.MoveNext() : result is bool ? (bool)result : result != null;
        }

        private IEnumerable<Subscription> Live()
        {
            _subscriptions.RemoveAll(subscription => subscription.Expires.Value < DateTime.UtcNow);
            return _subscriptions;
        }

        private Subscription Find(string guidString)
        {
            var subscription = Live().FirstOrDefault(candidate => string.Equals(candidate.Manager.Identifier.GuidString, guidString, StringComparison.OrdinalIgnoreCase));
            if (subscription == null) throw new FaultException("Unknown subscription: " + guidString);
            return subscription;
        }
    }

    /// <summary>
    /// Posts SetupCenter events to a Core, as the adapter or a machine does.
    /// </summary>
    public static class Publisher
    {
        /// <summary>The topic of the SetupCenter's events.</summary>
        public const string SetupCenterTopic = "SIPLACE:OIB:SetupCenter:NotifyNew";

        /// <summary>
        /// Posts an event to the notification endpoint of the Core at a base address.
        /// </summary>
        public static void Publish(string coreAddress, Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message.SetupCenterEventDataRequest request)
        {
            string address = coreAddress + "/" + CoreStandIn.NotificationPath;
            var channel = ChannelFactory<Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Service.ISiplaceSetupCenterNotifyNewDuplex>.CreateChannel(
                EndpointHelper.CreateBindingFromEndpointString(address, null), new EndpointAddress(address));
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader(CoreStandIn.TopicHeader, EventingNamespace.Uri, SetupCenterTopic));
                    channel.SetupCenterEvent(request);
                }
            }
            finally
            {
                EndpointHelper.CloseChannel(channel);
            }
        }
    }
}
