namespace Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using System.ServiceModel.Configuration;
    using Cyretix.As.Oib.Common.Utilities;

    /// <summary>
    /// The proxy's settings, read from the appSettings keys "Cyretix.As.Oib.SetupCenter.Proxy.&lt;Name&gt;",
    /// and the channel factories built from the client endpoints of the configuration.
    /// </summary>
    internal static class ProxyEndpointHelper
    {
        private const string SettingPrefix = "Cyretix.As.Oib.SetupCenter.Proxy.";

        /// <summary>Timeout for receiving, applied to the factories made here.</summary>
        public static TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);

        /// <summary>Timeout for opening, applied to the factories made here.</summary>
        public static TimeSpan OpenTimeout { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>Timeout for closing, applied to the factories made here.</summary>
        public static TimeSpan CloseTimeout { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>Timeout for sending, applied to the factories made here.</summary>
        public static TimeSpan SendTimeout { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>Computer name of the Core; empty when not configured.</summary>
        public static string OIBCoreName
        {
            get { return ConfigurationManager.AppSettings[SettingPrefix + "OIBCoreName"]; }
        }

        /// <summary>Port of the Core: the setting, else 1406 for net.tcp and 1405 for HTTP.</summary>
        public static int OIBCorePort
        {
            get { return EndpointHelper.GetAppSettingInt(SettingPrefix + "OIBCorePort", UseCoreTcpEndpoint ? 1406 : 1405); }
        }

        /// <summary>Whether the Core is reached over net.tcp.</summary>
        public static bool UseCoreTcpEndpoint
        {
            get { return GetAppSettingBool("UseCoreTcpEndpoint"); }
        }

        /// <summary>Whether the callback service listens on net.tcp.</summary>
        public static bool UseCallbackTcpEndpoint
        {
            get { return GetAppSettingBool("UseCallbackTcpEndpoint"); }
        }

        /// <summary>Path of the callback service; empty when not configured.</summary>
        public static string CallbackName
        {
            get { return ConfigurationManager.AppSettings[SettingPrefix + "CallbackName"]; }
        }

        /// <summary>Port of the callback service: the setting, else a port that is free now.</summary>
        public static int CallbackPort
        {
            get
            {
                int port = EndpointHelper.GetAppSettingInt(SettingPrefix + "CallbackPort", 0);
                if (port != 0) return port;

                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }
        }

        /// <summary>Address under which the service can be browsed; empty when not configured.</summary>
        public static string GlobalServiceEndpoint
        {
            get { return ConfigurationManager.AppSettings[SettingPrefix + "GlobalServiceEndpoint"]; }
        }

        /// <summary>
        /// Creates a factory from the client endpoint of that name in the configuration ("*": the first one
        /// for the contract), with the timeouts above.
        /// </summary>
        public static ChannelFactory<T> GetChannelFactory<T>(string endpointConfigurationName)
        {
            if (endpointConfigurationName == "*")
            {
                var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
                var first = client == null ? null : client.Endpoints.Cast<ChannelEndpointElement>().FirstOrDefault(endpoint => endpoint.Contract == typeof(T).FullName);
                if (first != null) endpointConfigurationName = first.Name;
            }

            var factory = new ChannelFactory<T>(endpointConfigurationName);
            var binding = factory.Endpoint.Binding;
            binding.ReceiveTimeout = ReceiveTimeout;
            binding.OpenTimeout = OpenTimeout;
            binding.CloseTimeout = CloseTimeout;
            binding.SendTimeout = SendTimeout;
            return factory;
        }

        private static bool GetAppSettingBool(string name)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[SettingPrefix + name], out value) && value;
        }
    }
}
