// Starts and stops the stand-ins of stubs/: the SetupCenter adapter and the Core's subscription manager.
namespace SetupCenterStandIns
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using System.Threading;
    using Cyretix.As.Oib.Common.Utilities;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Service;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Service;

    /// <summary>
    /// The two stand-ins, hosted over HTTP (and the Core also over net.tcp when a port is given).
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        /// <summary>Path of the adapter's endpoint.</summary>
        public const string AdapterPath = "SiplaceSetupCenter";

        private readonly string _host;
        private readonly int _coreTcpPort;
        private ServiceHost _adapterHost;
        private ServiceHost _coreHost;

        /// <summary>
        /// Creates the stand-ins; <see cref="Start"/> opens them.
        /// </summary>
        public StandIns(string host, int adapterPort, int corePort, int coreTcpPort, string seedFile)
        {
            _host = host;
            _coreTcpPort = coreTcpPort;
            AdapterAddress = "http://" + host + ":" + adapterPort + "/" + AdapterPath;
            CoreAddress = "http://" + host + ":" + corePort;
            Core = new CoreStandIn();
            Adapter = new AdapterStandIn(seedFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "machines.txt"), CoreAddress);
        }

        /// <summary>The adapter stand-in.</summary>
        public AdapterStandIn Adapter { get; private set; }

        /// <summary>The Core stand-in.</summary>
        public CoreStandIn Core { get; private set; }

        /// <summary>Address of the adapter.</summary>
        public string AdapterAddress { get; private set; }

        /// <summary>Base address of the Core over HTTP.</summary>
        public string CoreAddress { get; private set; }

        /// <summary>
        /// Opens both hosts.
        /// </summary>
        public void Start()
        {
            // An event holds a pool thread at each synchronous hop (adapter, Core, subscriber), and the pool
            // grows slowly; without this, hops in one process wait on each other for seconds.
            ThreadPool.SetMinThreads(64, 64);
            StartCore();
            _adapterHost = new ServiceHost(Adapter);
            _adapterHost.AddServiceEndpoint(typeof(ISiplaceSetupCenter), EndpointHelper.CreateBindingFromEndpointString(AdapterAddress, null), AdapterAddress);
            EndpointHelper.OpenServiceHost(_adapterHost, true);
        }

        /// <summary>
        /// Opens the Core's host.
        /// </summary>
        public void StartCore()
        {
            _coreHost = new ServiceHost(Core);
            _coreHost.AddServiceEndpoint(typeof(ISubscriptionManager), EndpointHelper.CreateBindingFromEndpointString(CoreAddress, null), CoreAddress + "/" + CoreStandIn.ManagerPath);
            _coreHost.AddServiceEndpoint(typeof(INotificationSink), EndpointHelper.CreateBindingFromEndpointString(CoreAddress, null), CoreAddress + "/" + CoreStandIn.NotificationPath);
            if (_coreTcpPort > 0)
            {
                string tcpAddress = "net.tcp://" + _host + ":" + _coreTcpPort + "/" + CoreStandIn.ManagerPath;
                _coreHost.AddServiceEndpoint(typeof(ISubscriptionManager), EndpointHelper.CreateBindingFromEndpointString(tcpAddress, null), tcpAddress);
            }
            EndpointHelper.OpenServiceHost(_coreHost, true);
        }

        /// <summary>
        /// Aborts both hosts, as a crash would; the stand-ins keep their state for the next <see cref="Start"/>.
        /// </summary>
        public void Stop()
        {
            if (_adapterHost != null) _adapterHost.Abort();
            StopCore();
        }

        /// <summary>
        /// Aborts the Core's host; the Core keeps its subscriptions for the next <see cref="StartCore"/>.
        /// </summary>
        public void StopCore()
        {
            if (_coreHost != null) _coreHost.Abort();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Runs the stand-ins until the process is stopped.
        /// Arguments: [--host localhost] [--adapter-port 1404] [--core-port 1405] [--core-tcp-port 1406] [--seed machines.txt]
        /// </summary>
        public static void Main(string[] args)
        {
            string host = Argument(args, "--host", "localhost");
            var standIns = new StandIns(host, int.Parse(Argument(args, "--adapter-port", "1404")), int.Parse(Argument(args, "--core-port", "1405")),
                int.Parse(Argument(args, "--core-tcp-port", "1406")), Argument(args, "--seed", null));
            standIns.Start();
            Console.WriteLine("SetupCenter adapter stand-in: " + standIns.AdapterAddress);
            Console.WriteLine("Core stand-in: " + standIns.CoreAddress + "/" + CoreStandIn.ManagerPath);
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Argument(string[] args, string name, string defaultValue)
        {
            int index = Array.IndexOf(args, name);
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : defaultValue;
        }
    }
}
