namespace Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects
{
    using System;
    using System.Text;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Types;

    /// <summary>
    /// The states of the four links (proxy to service, proxy to Core, service to application, service to Core)
    /// at one check, and how each changed since the check before.
    /// </summary>
    public class ConnectionStateDetails
    {
        /// <summary>Whether the proxy reached the service; null when unknown.</summary>
        public bool? CurrentlyConnectedProxyToService { get; set; }

        /// <summary>Whether the proxy reached the Core; null when unknown.</summary>
        public bool? CurrentlyConnectedProxyToCore { get; set; }

        /// <summary>Whether the service is connected to the application, as it reports; null when unknown.</summary>
        public bool? CurrentlyConnectedServiceToApplication { get; set; }

        /// <summary>Whether the service is connected to the Core, as it reports; null when unknown.</summary>
        public bool? CurrentlyConnectedServiceToCore { get; set; }

        /// <summary>How the proxy-to-service link changed.</summary>
        public ConnectionStateChange StateChangeProxyToService { get; set; }

        /// <summary>How the proxy-to-Core link changed.</summary>
        public ConnectionStateChange StateChangeProxyToCore { get; set; }

        /// <summary>How the service-to-application link changed.</summary>
        public ConnectionStateChange StateChangeServiceToApplication { get; set; }

        /// <summary>How the service-to-Core link changed.</summary>
        public ConnectionStateChange StateChangeServiceToCore { get; set; }

        /// <summary>When the proxy-to-service change was detected.</summary>
        public DateTime? StateChangeProxyToServiceDetectedUTC { get; set; }

        /// <summary>When the proxy-to-Core change was detected.</summary>
        public DateTime? StateChangeProxyToCoreDetectedUTC { get; set; }

        /// <summary>When the service-to-application change was detected.</summary>
        public DateTime? StateChangeServiceToApplicationDetectedUTC { get; set; }

        /// <summary>When the service-to-Core change was detected.</summary>
        public DateTime? StateChangeServiceToCoreDetectedUTC { get; set; }

        /// <summary>True when any link changed.</summary>
        public bool ShouldFireEvent
        {
            get
            {
                return StateChangeProxyToService != ConnectionStateChange.NoChange
                    || StateChangeProxyToCore != ConnectionStateChange.NoChange
                    || StateChangeServiceToApplication != ConnectionStateChange.NoChange
                    || StateChangeServiceToCore != ConnectionStateChange.NoChange;
            }
        }

        /// <summary>
        /// The state, change and detection time of each link.
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder();
            Append(text, "ProxyToService", CurrentlyConnectedProxyToService, StateChangeProxyToService, StateChangeProxyToServiceDetectedUTC);
            Append(text, "ProxyToCore", CurrentlyConnectedProxyToCore, StateChangeProxyToCore, StateChangeProxyToCoreDetectedUTC);
            Append(text, "ServiceToApplication", CurrentlyConnectedServiceToApplication, StateChangeServiceToApplication, StateChangeServiceToApplicationDetectedUTC);
            Append(text, "ServiceToCore", CurrentlyConnectedServiceToCore, StateChangeServiceToCore, StateChangeServiceToCoreDetectedUTC);
            return text.ToString();
        }

        private static void Append(StringBuilder text, string link, bool? connected, ConnectionStateChange change, DateTime? detected)
        {
            if (text.Length > 0) text.Append(", ");
            text.AppendFormat("{0}: {1} ({2} {3:o})", link, connected, change, detected);
        }
    }
}
