namespace Cyretix.As.Oib.WS.Eventing.Contracts.Service
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;

    /// <summary>
    /// The Core's WS-Eventing subscription manager.
    /// </summary>
    [ServiceContract(Namespace = EventingNamespace.Uri)]
    public interface ISubscriptionManager
    {
        /// <summary>The Core's clock, in UTC.</summary>
        [OperationContract]
        DateTime GetServiceUtcTime(UtcTimeRequest request);

        /// <summary>The subscriptions the descriptor selects.</summary>
        [OperationContract]
        List<Subscription> GetSubscriptions(SubscriptionDescriptor descriptor);

        /// <summary>Makes a subscription.</summary>
        [OperationContract]
        SubscriptionResponse Subscribe(SubscribeRequest request);

        /// <summary>Gives a subscription a new expiry.</summary>
        [OperationContract]
        SubscriptionResponse Renew(RenewRequest request);

        /// <summary>Changes a subscription's delivery address or filter.</summary>
        [OperationContract]
        UpdateSubscriptionResponse UpdateSubscription(UpdateSubscriptionRequest request);

        /// <summary>Ends a subscription.</summary>
        [OperationContract]
        void Unsubscribe(UnsubscribeRequest request);
    }
}
