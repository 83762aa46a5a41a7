namespace Cyretix.As.Oib.WS.Eventing.Contracts.Data
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Dispatcher;
    using System.Xml;
    using schemas.xmlsoap.org.ws._2004._08.eventing;

    /// <summary>
    /// Namespace of the eventing contracts.
    /// </summary>
    public static class EventingNamespace
    {
        /// <summary>The URI.</summary>
        public const string Uri = "http://www.cyretix.com/OIB/WS/Eventing/Contracts";
    }

    /// <summary>
    /// A subscription held by the Core: what was subscribed (delivery, expiry, filter), its id and its topic.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class Subscription : Subscribe
    {
        /// <summary>The subscription manager's reference to this subscription.</summary>
        [DataMember]
        public SubscriptionManager Manager { get; set; }

        /// <summary>Topic of the notifications.</summary>
        [DataMember]
        public string Topic { get; set; }
    }

    /// <summary>
    /// Reference to a subscription at the subscription manager.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class SubscriptionManager
    {
        /// <summary>The subscription's identifier.</summary>
        [DataMember]
        public Identifier Identifier { get; set; }
    }

    /// <summary>
    /// A request to subscribe.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class Subscribe : FilteredRequest
    {
        /// <summary>Where notifications are to be delivered.</summary>
        [DataMember]
        public Delivery Delivery { get; set; }

        /// <summary>The requested expiry.</summary>
        [DataMember]
        public Expires Expires { get; set; }
    }

    /// <summary>
    /// A request to renew a subscription.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class Renew
    {
        /// <summary>The requested expiry.</summary>
        [DataMember]
        public Expires Expires { get; set; }
    }

    /// <summary>
    /// Delivery of notifications.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class Delivery
    {
        /// <summary>The WS-Eventing delivery mode URI.</summary>
        [DataMember]
        public string DeliveryMode { get; set; }

        /// <summary>The address notifications go to.</summary>
        public EndpointAddress NotifyTo { get; set; }

        [DataMember(Name = "NotifyTo")]
        private EndpointAddressAugust2004 NotifyToData
        {
            get { return NotifyTo == null ? null : EndpointAddressAugust2004.FromEndpointAddress(NotifyTo); }
            set { NotifyTo = value == null ? null : value.ToEndpointAddress(); }
        }
    }

    /// <summary>
    /// Expiry of a subscription.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class Expires
    {
        /// <summary>The time, in UTC.</summary>
        [DataMember]
        public DateTime Value { get; set; }
    }

    /// <summary>
    /// Base of the contracts that carry an XPath filter. The filter travels as its XPath and its namespace
    /// prefixes, and is rebuilt on the other side.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public abstract class FilteredRequest
    {
        /// <summary>XPath of the filter; null for none.</summary>
        [DataMember]
        public string FilterXPath { get; set; }

        /// <summary>Namespaces of the filter's XPath, by prefix.</summary>
        [DataMember]
        public Dictionary<string, string> FilterNamespaces { get; set; }

        /// <summary>The filter, or null for none.</summary>
        public XPathMessageFilter Filter
        {
            get
            {
                if (FilterXPath == null) return null;
                var namespaces = new XmlNamespaceManager(new NameTable());
                foreach (var prefix in FilterNamespaces ?? new Dictionary<string, string>())
                {
                    namespaces.AddNamespace(prefix.Key, prefix.Value);
                }
                return new XPathMessageFilter(FilterXPath, namespaces);
            }
            set
            {
                FilterXPath = value == null ? null : value.XPath;
                FilterNamespaces = value == null ? null : new Dictionary<string, string>(value.Namespaces.GetNamespacesInScope(XmlNamespaceScope.Local));
            }
        }
    }
}
