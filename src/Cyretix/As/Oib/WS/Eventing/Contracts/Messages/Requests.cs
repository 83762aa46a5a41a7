namespace Cyretix.As.Oib.WS.Eventing.Contracts.Messages
{
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
    using schemas.xmlsoap.org.ws._2004._08.eventing;

    /// <summary>
    /// Subscribes to a topic.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class SubscribeRequest
    {
        /// <summary>Constructor.</summary>
        public SubscribeRequest(Subscribe body)
        {
            Body = body;
        }

        /// <summary>The topic.</summary>
        [DataMember]
        public string SubscriptionTopic { get; set; }

        /// <summary>The subscription asked for.</summary>
        [DataMember]
        public Subscribe Body { get; set; }
    }

    /// <summary>
    /// Renews a subscription.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class RenewRequest
    {
        /// <summary>Constructor.</summary>
        public RenewRequest()
        {
        }

        /// <summary>Constructor.</summary>
        public RenewRequest(Identifier identifier, Renew body, string subscriptionTopic)
        {
            Identifier = identifier;
            Body = body;
            SubscriptionTopic = subscriptionTopic;
        }

        /// <summary>The subscription.</summary>
        [DataMember]
        public Identifier Identifier { get; set; }

        /// <summary>The topic.</summary>
        [DataMember]
        public string SubscriptionTopic { get; set; }

        /// <summary>The new expiry.</summary>
        [DataMember]
        public Renew Body { get; set; }
    }

    /// <summary>
    /// The subscription after a subscribe or a renewal.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class SubscriptionResponse
    {
        /// <summary>The subscription.</summary>
        [DataMember]
        public SubscriptionResponseBody Body { get; set; }
    }

    /// <summary>
    /// Body of a <see cref="SubscriptionResponse"/>.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class SubscriptionResponseBody
    {
        /// <summary>The subscription.</summary>
        [DataMember]
        public Subscription Subscription { get; set; }
    }

    /// <summary>
    /// Changes the delivery address or the filter of a subscription.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class UpdateSubscriptionRequest : FilteredRequest
    {
        /// <summary>The subscription's GUID.</summary>
        [DataMember]
        public string GuidString { get; set; }

        /// <summary>The new delivery address; null to keep it.</summary>
        [DataMember]
        public EndpointAddressAugust2004 EndpointAddress { get; set; }

        /// <summary>Removes the filter.</summary>
        [DataMember]
        public bool ClearFilter { get; set; }
    }

    /// <summary>
    /// The subscription after an update.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class UpdateSubscriptionResponse
    {
        /// <summary>The subscription.</summary>
        [DataMember]
        public Subscription UpdatedSubscription { get; set; }
    }

    /// <summary>
    /// Selects subscriptions: by id, or by delivery address and topic.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class SubscriptionDescriptor
    {
        /// <summary>The subscription's GUID.</summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>The delivery address.</summary>
        [DataMember]
        public EndpointAddressAugust2004 Endpoint { get; set; }

        /// <summary>The topic.</summary>
        [DataMember]
        public string Topic { get; set; }
    }

    /// <summary>
    /// Ends a subscription.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class UnsubscribeRequest
    {
        /// <summary>Constructor.</summary>
        public UnsubscribeRequest(Identifier identifier, string subscriptionTopic, EndpointAddressAugust2004 endpoint)
        {
            Identifier = identifier;
            SubscriptionTopic = subscriptionTopic;
            Endpoint = endpoint;
        }

        /// <summary>The subscription.</summary>
        [DataMember]
        public Identifier Identifier { get; set; }

        /// <summary>The topic.</summary>
        [DataMember]
        public string SubscriptionTopic { get; set; }

        /// <summary>The delivery address of the subscription.</summary>
        [DataMember]
        public EndpointAddressAugust2004 Endpoint { get; set; }
    }

    /// <summary>
    /// Asks for the Core's clock.
    /// </summary>
    [DataContract(Namespace = EventingNamespace.Uri)]
    public class UtcTimeRequest
    {
    }
}
