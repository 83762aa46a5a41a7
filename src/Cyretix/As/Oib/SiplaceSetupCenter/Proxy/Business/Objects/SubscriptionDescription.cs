namespace Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects
{
    using System.Collections.Generic;

    /// <summary>
    /// Everything a subscription to the Core's events is made from. After subscribing, SubscriptionIdString
    /// holds the id of the subscription, with which a later subscribe resumes it.
    /// </summary>
    public class SubscriptionDescription
    {
        /// <summary>Computer name of the Core.</summary>
        public string CoreComputerName { get; set; }

        /// <summary>Port of the Core; -1 for the configured one.</summary>
        public int CorePortNumber { get; set; } = -1;

        /// <summary>Whether the Core is reached over net.tcp.</summary>
        public bool UseCoreTcpPort { get; set; }

        /// <summary>Path of the callback service; empty for a new unique one.</summary>
        public string CallbackName { get; set; }

        /// <summary>Port of the callback service; -1 for the configured one.</summary>
        public int CallbackPortNumber { get; set; } = -1;

        /// <summary>Whether the callback service listens on net.tcp.</summary>
        public bool UseCallbackTcpPort { get; set; }

        /// <summary>Whether the subscription expires and is removed on dispose.</summary>
        public bool NonPermanentSubscription { get; set; } = true;

        /// <summary>What the filter strings are compared with.</summary>
        public FilterDataType FilterDataType { get; set; }

        /// <summary>Values of which one must match for an event to pass.</summary>
        public List<string> FilterStrings { get; set; }

        /// <summary>Whether the filter ignores letter case.</summary>
        public bool FilterIsCaseInvariant { get; set; }

        /// <summary>Id of the subscription to resume; set by the subscribe to the id in use.</summary>
        public string SubscriptionIdString { get; set; }
    }
}
