namespace Cyretix.As.Oib.Common.Utilities
{
    using System;
    using System.Configuration;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.Text;

    /// <summary>
    /// Builds bindings, channels and service hosts for the OIB services and reads application settings.
    /// </summary>
    public static class EndpointHelper
    {
        /// <summary>
        /// Name of this computer, used in the addresses of the services it hosts.
        /// </summary>
        public static string MachineName
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// Reads an integer application setting; a missing or unreadable value gives the default.
        /// </summary>
        public static int GetAppSettingInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }

        /// <summary>
        /// Lets every operation of the endpoint carry object graphs of any size, as whole setups need.
        /// </summary>
        public static void AddWellKnownApplicationBehavior(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                var serializerBehavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (serializerBehavior != null)
                {
                    serializerBehavior.MaxItemsInObjectGraph = int.MaxValue;
                }
            }
        }

        /// <summary>
        /// Creates the binding for an address: "basicHttpBinding", "wsHttpBinding" or "netTcpBinding" by name,
        /// or, with no name, net.tcp for a net.tcp address and SOAP 1.2 with WS-Addressing over HTTP otherwise.
        /// </summary>
        public static Binding CreateBindingFromEndpointString(string endpoint, string bindingName)
        {
            if (string.IsNullOrEmpty(bindingName))
            {
                bindingName = new Uri(endpoint).Scheme == Uri.UriSchemeNetTcp ? "netTcpBinding" : "wsHttpBinding";
            }

            switch (bindingName)
            {
                case "basicHttpBinding":
                    return new BasicHttpBinding(BasicHttpSecurityMode.None);
                case "wsHttpBinding":
                    return new WSHttpBinding(SecurityMode.None);
                case "netTcpBinding":
                    return new NetTcpBinding(SecurityMode.None);
                default:
                    throw new ArgumentException("Unknown binding: " + bindingName, "bindingName");
            }
        }

        /// <summary>
        /// Creates the binding for an address, as the form with a binding name does with none given.
        /// </summary>
        /// <param name="endpoint">The address.</param>
        /// <param name="basicHttp">Use the basic HTTP binding (SOAP 1.1) for an HTTP address.</param>
        /// <param name="streamed">Stream message bodies instead of buffering them.</param>
        public static Binding CreateBindingFromEndpointString(string endpoint, bool basicHttp, bool streamed)
        {
            var binding = CreateBindingFromEndpointString(endpoint, basicHttp && new Uri(endpoint).Scheme != Uri.UriSchemeNetTcp ? "basicHttpBinding" : null);
            if (streamed)
            {
                var basicHttpBinding = binding as BasicHttpBinding;
                var netTcpBinding = binding as NetTcpBinding;
                if (basicHttpBinding != null) basicHttpBinding.TransferMode = TransferMode.Streamed;
                else if (netTcpBinding != null) netTcpBinding.TransferMode = TransferMode.Streamed;
                else throw new ArgumentException("Streaming needs the basic HTTP or the net.tcp binding", "streamed");
            }
            return binding;
        }

        /// <summary>
        /// Returns the cached channel, or creates one from the factory when there is none or, with
        /// <paramref name="renewUnusable"/>, when the cached one is faulted or closed.
        /// </summary>
        public static T GetProxyToService<T>(bool renewUnusable, ChannelFactory<T> factory, ref T proxy) where T : class
        {
            var channel = proxy as ICommunicationObject;
            if (renewUnusable && channel != null && channel.State != CommunicationState.Created && channel.State != CommunicationState.Opened)
            {
                channel.Abort();
                proxy = null;
            }
            if (proxy == null)
            {
                proxy = factory.CreateChannel();
            }
            return proxy;
        }

        /// <summary>
        /// Closes a channel, or aborts it when it cannot be closed. Null is ignored.
        /// </summary>
        public static void CloseChannel(object channel)
        {
            CloseCommunicationObject(channel as ICommunicationObject, null);
        }

        /// <summary>
        /// Closes a communication object within the timeout, or aborts it when it cannot be closed. Null is ignored.
        /// </summary>
        public static void CloseCommunicationObject(ICommunicationObject communicationObject, TimeSpan? timeout)
        {
            if (communicationObject == null) return;
            try
            {
                if (communicationObject.State == CommunicationState.Opened)
                {
                    if (timeout.HasValue) communicationObject.Close(timeout.Value);
                    else communicationObject.Close();
                }
                else
                {
                    communicationObject.Abort();
                }
            }
            catch (Exception)
            {
                communicationObject.Abort();
            }
        }

        /// <summary>
        /// Opens a service host; on failure it is aborted when <paramref name="abortOnFailure"/> is set, and the
        /// exception is passed on.
        /// </summary>
        public static void OpenServiceHost(ServiceHost host, bool abortOnFailure)
        {
            try
            {
                host.Open();
            }
            catch (Exception)
            {
                if (abortOnFailure) host.Abort();
                throw;
            }
        }

        /// <summary>
        /// Lets faults carry the details of the exception behind them.
        /// </summary>
        public static void ApplyDefaultBehaviors(ServiceDescription description)
        {
            var debugBehavior = description.Behaviors.Find<ServiceDebugBehavior>();
            if (debugBehavior == null)
            {
                debugBehavior = new ServiceDebugBehavior();
                description.Behaviors.Add(debugBehavior);
            }
            debugBehavior.IncludeExceptionDetailInFaults = true;
        }

        /// <summary>
        /// Appends a formatted string; a format that does not fit its arguments is appended as it is.
        /// </summary>
        public static StringBuilder AppendFormatSafe(this StringBuilder stringBuilder, string format, params object[] args)
        {
            try
            {
                return stringBuilder.AppendFormat(format, args);
            }
            catch (FormatException)
            {
                return stringBuilder.Append(format);
            }
        }
    }
}
