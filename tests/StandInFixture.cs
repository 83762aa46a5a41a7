namespace SiplaceSetupCenter.Proxy.Tests
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects;
    using SetupCenterStandIns;
    using Xunit;

    /// <summary>
    /// The stand-ins of stubs/, started once on free localhost ports for the tests of the collection.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public StandInFixture()
        {
            CorePort = Ports.Free();
            CoreTcpPort = Ports.Free();
            StandIns = new StandIns("localhost", Ports.Free(), CorePort, CoreTcpPort, null);
            StandIns.Start();
        }

        public StandIns StandIns { get; private set; }

        public int CorePort { get; private set; }

        public int CoreTcpPort { get; private set; }

        /// <summary>A proxy to the adapter stand-in that knows the Core stand-in.</summary>
        public SiplaceSetupCenter ProxyWithCore()
        {
            return new SiplaceSetupCenter(new EndpointAddress(StandIns.AdapterAddress), new WSHttpBinding(SecurityMode.None), "localhost", CorePort, false);
        }

        /// <summary>A proxy to the adapter stand-in, made with an endpoint and a binding.</summary>
        public SiplaceSetupCenter Proxy()
        {
            return new SiplaceSetupCenter(new EndpointAddress(StandIns.AdapterAddress), new WSHttpBinding(SecurityMode.None));
        }

        /// <summary>A packaging unit with a new id, at a new location of the machine, or at none.</summary>
        public static PackagingUnit Unit(string machineId = null)
        {
            string id = Guid.NewGuid().ToString("N");
            return new PackagingUnit
            {
                Id = id,
                ComponentName = "C-" + id.Substring(0, 4),
                Quantity = 100,
                ComponentLocation = machineId == null ? null : Location(machineId),
            };
        }

        /// <summary>A new location of the machine.</summary>
        public static ComponentLocation Location(string machineId)
        {
            return new ComponentLocation { MachineId = machineId, Location = "Track-" + Guid.NewGuid().ToString("N") };
        }

        public void Dispose()
        {
            StandIns.Dispose();
        }
    }

    [CollectionDefinition("stand-ins")]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }

    /// <summary>
    /// Runs code in an application domain of its own whose configuration file holds the given content of
    /// &lt;configuration&gt;.
    /// </summary>
    public sealed class ConfiguredDomain : IDisposable
    {
        private readonly AppDomain _domain;
        private readonly string _configurationFile = Path.GetTempFileName();

        public ConfiguredDomain(string configuration)
        {
            File.WriteAllText(_configurationFile, "<?xml version=\"1.0\"?><configuration>" + configuration + "</configuration>");
            _domain = AppDomain.CreateDomain("configured", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = _configurationFile });
        }

        /// <summary>Creates an object of the type inside the domain.</summary>
        public T Create<T>() where T : MarshalByRefObject
        {
            return (T)_domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        /// <summary>A client endpoint for the adapter contract, over SOAP 1.2 with WS-Addressing on HTTP.</summary>
        public static string ClientEndpoint(string name, string address)
        {
            return "<endpoint name=\"" + name + "\" address=\"" + address + "\" binding=\"customBinding\" bindingConfiguration=\"soap12\" contract=\"Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Service.ISiplaceSetupCenter\"/>";
        }

        /// <summary>The system.serviceModel section with these client endpoints.</summary>
        public static string ServiceModel(params string[] endpoints)
        {
            return "<system.serviceModel><bindings><customBinding><binding name=\"soap12\"><textMessageEncoding messageVersion=\"Soap12WSAddressing10\"/><httpTransport/></binding></customBinding></bindings><client>"
                + string.Concat(endpoints) + "</client></system.serviceModel>";
        }

        /// <summary>The appSettings section with the proxy's settings, given as name and value pairs.</summary>
        public static string ProxySettings(params string[] nameValues)
        {
            var settings = "<appSettings>";
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                settings += "<add key=\"Cyretix.As.Oib.SetupCenter.Proxy." + nameValues[i] + "\" value=\"" + nameValues[i + 1] + "\"/>";
            }
            return settings + "</appSettings>";
        }

        public void Dispose()
        {
            AppDomain.Unload(_domain);
            File.Delete(_configurationFile);
        }
    }
}
