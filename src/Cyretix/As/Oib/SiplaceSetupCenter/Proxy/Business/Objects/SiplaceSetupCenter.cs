using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.ComponentModel;
using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;
using Cyretix.As.Oib.WS.Eventing.Contracts.Service;
using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;
using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Faults;
using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Service;
using Cyretix.As.Oib.Common.Proxy.Logging;
using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message;
using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Types;
using Cyretix.As.OIB.SiplaceSetupCenter.Proxy.Business.Types;
using System.Timers;


namespace Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects
{
    /// <summary>
    ///     Proxy Class for the OIB SiplaceSetupCenter 
    /// </summary>
    public class SiplaceSetupCenter : Interfaces.ISiplaceSetupCenter, Interfaces.IConfigure, IDisposable
    {
        #region  Public Events


        /// <summary>
        /// Event fired when the configuration for factory location, machineID or recipe changed .
        /// </summary>
        public event ConfigurationChangedEvent ConfigurationChanged;

        /// <summary>
        /// Event fired when a printer recipe was verified on the adapter side.
        /// </summary>
        public event PrinterRecipeVerifiedEvent PrinterRecipeVerified;

        /// <summary>
        /// Event fired when printer material verification state was verified on the adapter side.
        /// </summary>
        public event PrinterMaterialVerifiedEvent PrinterMaterialVerified;

        /// <summary>
        /// Event fired when printer tool verification state was verified on the adapter side.
        /// </summary>
        public event PrinterToolVerifiedEvent PrinterToolVerified;

        /// <summary>
        /// Event fired when the printer material verification state was changed on the adapter side.
        /// </summary>
        public event PrinterMaterialUnverifiedEvent PrinterMaterialUnverified;

        /// <summary>
        /// Event fired when the printer tool verification state was changed on the adapter side.
        /// </summary>
        public event PrinterToolUnverifiedEvent PrinterToolUnverified;

        /// <summary>
        /// Event fired when printer cover was opened or when it was closed but not confirmed by SetupCenter.
        /// </summary>
        public event PrinterCoverOpenedEvent PrinterCoverOpened;

        /// <summary>
        /// Event fired when printer cover was closed and confirmed by SetupCenter.
        /// </summary>
        public event PrinterCoverClosedEvent PrinterCoverClosed;

        /// <summary>
        /// Event fired when printer capabilities were changed.
        /// </summary>
        public event PrinterCapabilitiesChangedEvent PrinterCapabilitiesChanged;

        /// <summary>
        /// Event fired when Printer Device State changed on adapter side.
        /// </summary>
        [System.Obsolete]
        public event PrinterDeviceStateChangedEvent PrinterDeviceStateChanged;

        /// <summary>
        /// Event fired when ComponentLevelIndicatorThreshold changed on adapter side.
        /// </summary>
        [Obsolete("Please use the ConfigurationChanged event for SetupCenter >= 8.1")]
        public event ComponentLevelIndicatorThresholdChangedEvent ComponentLevelIndicatorThresholdChanged;

        /// <summary>
        /// Event fired when printer consumables were updated.
        /// </summary>
        public event PrinterConsumablesUpdatedEvent PrinterConsumablesUpdated;

        /// <summary>
        /// Event fired when the NewRecipeActive message was received by the adapter
        /// </summary>
        public event NewRecipeActiveEvent NewRecipeActive;

        /// <summary>
        /// Event fired when the FeederPlaced message was received by the adapter
        /// </summary>
        public event FeederPlacedEvent FeederPlaced;

        /// <summary>
        /// Event fired when the FeederRemoved message was received by the adapter
        /// </summary>
        public event FeederRemovedEvent FeederRemoved;

        /// <summary>
        /// Event fired when messages were received by the adapter
        /// </summary>
        public event MessagesReceivedEvent MessagesReceived;

        /// <summary>
        /// Event fired when the NewSetupActive message was received by the adapter
        /// </summary>
        public event NewSetupActiveEvent NewSetupActive;

        /// <summary>
        /// Event fired when the PackagingQuantityChanged message was received by the adapter
        /// </summary>
        public event PackagingQuantityChangedEvent PackagingQuantityChanged;

        /// <summary>
        /// Event fired when the SetupChanged message was received by the adapter
        /// </summary>
        public event SetupChangedEvent SetupChanged;

        /// <summary>
        /// Event fired when the MaterialReordered message was received by the adapter
        /// </summary>
        public event MaterialReorderedEvent MaterialReordered;

        /// <summary>
        /// Event fired when the PackagingUnitConsumed message was received by the adapter
        /// </summary>
        public event PackagingUnitConsumedEvent PackagingUnitConsumed;

        /// <summary>
        /// Event fired when the MaterialMoved message was received by the adapter
        /// </summary>
        public event MaterialMovedEvent MaterialMoved;

        /// <summary>
        /// Event fired when the TablePlaced message was received by the adapter
        /// </summary>
        public event TablePlacedEvent TablePlaced;

        /// <summary>
        /// Event fired when the TableRemoved message was received by the adapter
        /// </summary>
        public event TableRemovedEvent TableRemoved;

        /// <summary>
        /// Event fired when the PackagingUnitCreated message was received by the adapter
        /// </summary>
        public event PackagingUnitCreatedEvent PackagingUnitCreated;

        /// <summary>
        /// Event fired when the PackagingUnitUpdated message was received by the adapter
        /// </summary>
        public event PackagingUnitUpdatedEvent PackagingUnitUpdated;

        /// <summary>
        /// Event fired when the PackagingUnitDeleted message was received by the adapter
        /// </summary>
        public event PackagingUnitDeletedEvent PackagingUnitDeleted;

        /// <summary>
        /// Event fired when the LockStateChanged message was received by the adapter
        /// </summary>
        public event LockStateChangedEvent LockStateChanged;

        /// <summary>
        /// Event fired when the SpliceChainSplit message was received by the adapter
        /// </summary>
        public event SpliceChainSplitEvent SpliceChainSplit;

        /// <summary>
        /// Event fired when the InstantFeederPlaced message was received by the adapter
        /// </summary>
        public event InstantFeederPlacedEvent InstantFeederPlaced;        

        /// <summary>
        /// Event fired when the InstantFeederRemoved message was received by the adapter
        /// </summary>
        public event InstantFeederRemovedEvent InstantFeederRemoved;

        /// <summary>
        /// Event fired when a connection state between adapter, setup center or core has changed.
        /// </summary>
        public event ConnectionStateChangedEvent ConnectionStateChanged;

        #endregion



        #region Private Properties

        /// <summary>
        /// Data type the subscription filter is applied to.
        /// </summary>
        public FilterDataType FilterDataType { get; private set; } = FilterDataType.None;

        #region Connection State Properties

        /// <summary>
        /// Created with the default interval and disabled. StartConnectionCheckTimer sets its
        /// interval from CheckConnectionStateFrequency, and the first check's finally block enables
        /// it.
        /// </summary>
        private Timer _checkConnectionStateTimer = new Timer();

        /// <summary>
        /// Timeout used to renew subscriptions. Must be greater 1 hour. Default is 6 hours.
        /// </summary>
        public static TimeSpan SubscriptionTimeout
        {
            get { return s_subscriptionTimeout; }
            set
            {
                // Exactly one hour is accepted. The value is static and applies to every instance.
                // The renewal period is fixed from it when subscribing, while each renewal's
                // expiry uses the value current at that time, so set it before subscribing.
                if (value < TimeSpan.FromHours(1))
                    throw new ArgumentOutOfRangeException("value", value, "SubscriptionTimeout must be greater or equal to one hour!");
                s_subscriptionTimeout = value;
            }
        }
        private static TimeSpan s_subscriptionTimeout = new TimeSpan(6, 0, 0);

        /// <summary>
        /// Optional callback address setting. If callback address in WCF configuration file (e.g. app.config resp. web.config)
        /// is incomplete, second try is to use callback address.
        /// </summary>
        public string CallbackAddress
        {
            get { return _callbackUri; }
        }
        private string _callbackUri;

        /// <summary>
        /// Identifier of the current subscription at the Core, or null when there is none.
        /// </summary>
        public schemas.xmlsoap.org.ws._2004._08.eventing.Identifier SubscriptionId
        {
            get { return _subscription == null ? null : new schemas.xmlsoap.org.ws._2004._08.eventing.Identifier { Value = _subscription.Manager.Identifier.GuidString }; }
        }

        /// <summary>
        /// Data for XPathMessageFilter that is used to filter SetupCenter events. 
        /// <see cref="https://msdn.microsoft.com/de-de/library/system.servicemodel.dispatcher.xpathmessagefilter.aspx"/>
        /// </summary>
        public List<string> FilterStrings { get; private set; }
        
        /// <summary>
        /// Flag to indicate that the filter should be case invariant.
        /// </summary>
        public bool FilterIsCaseInvariant { get; private set; }

        private const int CheckConnectionStateFrequencyDefault = 60000;
        private const int CheckConnectionStateFrequencyLowerBound = 1000;
        private const int CheckConnectionStateFrequencyUpperBound = 3600000;

        /// <summary>
        /// Frequency of checking the alive state of the Adapter (in milliseconds).
        /// 
        /// The Adapter and the Core provide C# events concerning the connection between the different processes. 
        /// These events are raised based on a bidirectional ping-pong. The frequency of this ping-pong (in milliseconds) 
        /// can be configured via this property.
        /// 
        /// The default is 60.000 (1 minute) and can be adjusted via an application setting.
        /// <add key="Cyretix.As.Oib.SetupCenter.Proxy.CheckConnectionStateFrequency" value="60000" />
        /// 
        /// The lowest possible value is 1000 (1 second) and the highest possible value is 3600000 (1 hour).
        /// </summary>
        public static int CheckConnectionStateFrequency
        {
            get
            {
                // Zero marks a value not yet loaded. The first read takes the application setting
                // and clamps it to 1,000..3,600,000 ms, so 500 becomes 1,000 and 5,000,000 becomes
                // 3,600,000. The value is static and shared by all instances, and each instance
                // copies it into its timer only once, at construction.
                if (s_nCheckAliveFrequency == default(int))
                {
                    s_nCheckAliveFrequency = EndpointHelper.GetAppSettingInt("Cyretix.As.Oib.SetupCenter.Proxy.CheckConnectionStateFrequency", CheckConnectionStateFrequencyDefault);
                    if (s_nCheckAliveFrequency < CheckConnectionStateFrequencyLowerBound)
                        s_nCheckAliveFrequency = CheckConnectionStateFrequencyLowerBound;
                    else if (s_nCheckAliveFrequency > CheckConnectionStateFrequencyUpperBound)
                        s_nCheckAliveFrequency = CheckConnectionStateFrequencyUpperBound;
                }
                return s_nCheckAliveFrequency;
            }
            set
            {
                // Unlike the application setting, an out-of-range value is rejected rather than
                // clamped. Setting it before the first read means the application setting is never
                // consulted.
                if (value >= CheckConnectionStateFrequencyLowerBound && value <= CheckConnectionStateFrequencyUpperBound)
                {
                    s_nCheckAliveFrequency = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("value", value, "The CheckAliveFrequency must be greater or equal to 1 second (1000) and less or equal to 1 hour (3600000).");
                }
            }
        }
        private static int s_nCheckAliveFrequency;


        /// <summary>
        /// Cached Boolean value indicating whether or not the Adapter is connected to the SetupCenter.
        /// </summary>
        public bool? CurrentStateServiceToApplication
        {
            get { return _currentStateServiceToApplication; }
        }
        private bool? _currentStateServiceToApplication;


        /// <summary>
        /// Cached Boolean value indicating whether or not the Adapter is connected to the Core.
        /// </summary>
        public bool? CurrentStateServiceToCore
        {
            get { return _currentStateServiceToCore; }
        }
        private bool? _currentStateServiceToCore;

        /// <summary>
        /// Cached Boolean value indicating whether or not the Proxy is connected to the Service.
        /// </summary>
        public bool? CurrentStateProxyToService
        {
            get { return _currentStateProxyToService; }
        }
        private bool? _currentStateProxyToService;

        /// <summary>
        /// Cached Boolean value indicating whether or not the Proxy is connected to the Core.
        /// </summary>
        public bool? CurrentStateProxyToCore
        {
            get { return _currentStateProxyToCore; }
        }
        private bool? _currentStateProxyToCore;
        #endregion

        /// <summary>
        /// Null or empty means not set. The OIBCoreComputerName getter then takes the configured
        /// Core name, so passing an empty name falls back to the settings.
        /// </summary>
        private string _oibCoreComputerName;

        /// <summary>
        /// Name of the computer where OIB Core is installed.
        /// </summary>
        public string OIBCoreComputerName { get { if (string.IsNullOrEmpty(_oibCoreComputerName))
                    _oibCoreComputerName = ProxyEndpointHelper.OIBCoreName;
                return _oibCoreComputerName;} }

        private int _oibCorePort = -1;
        /// <summary>
        /// Port number on core where to connect to.
        /// </summary>
        public int OIBCorePort
        {
            get
            {
                // -1 means not yet known, so a constructor that passes -1 also falls back to the
                // configured Core port.
                if (_oibCorePort == -1)
                    _oibCorePort = ProxyEndpointHelper.OIBCorePort;
                return _oibCorePort;
            }
        }

        private bool? _useCoreTcpEndpoint;

        /// <summary>
        /// Use TCP binding when subscribing to the core.
        /// </summary>
        public bool UseCoreTcpEndpoint
        {
            get
            {
                // Null is the not-set marker here, so an explicit false passed by a constructor is
                // kept and the setting is not read.
                if (!_useCoreTcpEndpoint.HasValue)
                    _useCoreTcpEndpoint = ProxyEndpointHelper.UseCoreTcpEndpoint;
                return _useCoreTcpEndpoint.Value;
            }
        }

        private bool? _useCallbackTcpEndpoint;

        /// <summary>
        /// Use TCP binding for the callback address.
        /// </summary>
        public bool UseCallbackTcpEndpoint
        {
            get
            {
                if (!_useCallbackTcpEndpoint.HasValue)
                    _useCallbackTcpEndpoint = ProxyEndpointHelper.UseCallbackTcpEndpoint;
                return _useCallbackTcpEndpoint.Value;
            }
        }


        private string _callbackName;
        /// <summary>
        /// Indicates what is the name of the Callback of the Proxy.
        /// </summary>
        public string CallbackName
        {
            get
            {
                // An empty name is looked up again on every read. When the setting is empty too,
                // BuildCallBackUri uses a GUID path instead.
                if (string.IsNullOrEmpty(_callbackName))
                    _callbackName = ProxyEndpointHelper.CallbackName;
                return _callbackName;
            }
        }

        /// <summary>
        /// Indicates what is the port number of the machine where the callback services will be hosted.
        /// </summary>
        private int _callbackPort = -1;
        public int CallbackPort
        {
            get
            {
                // -1 means not yet known, so the configured callback port is used until a
                // SubscribeToCoreEvents overload sets one.
                if (_callbackPort == -1)
                    _callbackPort = ProxyEndpointHelper.CallbackPort;
                return _callbackPort;
            }
        }

        private ServiceHost _setupCenterNotifyReceiver;
        private Subscription _subscription;
        private Timer _subscriptionTimer;
        /// <summary>
        /// Set only by the six-argument constructor and false otherwise. It is passed to the
        /// adapter as ForceUpdateCoreConnectionState on every timer check.
        /// </summary>
        private readonly bool _alwaysCheckCoreConnection;
        /// <summary>
        /// The same topic is used to subscribe, look up, renew and unsubscribe, so all of these
        /// address one subscription at the Core.
        /// </summary>
        private const string SubscriptionTopic = "SIPLACE:OIB:SetupCenter:NotifyNew";
        /// <summary>
        /// True unless a SubscribeToCoreEvents overload or a SubscriptionDescription says
        /// otherwise. It decides whether the subscription gets an expiry and a renewal timer, and
        /// whether Dispose removes it.
        /// </summary>
        private bool _nonPermanentSubscribtion = true;


        /// <summary>
        /// Use this Url to access the WCF service in Browser.
        /// </summary>
        public static string GlobalServiceEndpoint
        {
            get { return ProxyEndpointHelper.GlobalServiceEndpoint; }
        }

        /// <summary>
        /// Timeout when waiting for first message in bytes. Maximum value is <see cref="TimeSpan.MaxValue" /> .
        /// </summary>
        public static TimeSpan ReceiveTimeout
        {
            get { return ProxyEndpointHelper.ReceiveTimeout; }
            // A static setting: it applies to every proxy in the process, not only this instance.
            set { ProxyEndpointHelper.ReceiveTimeout = value; }
        }

        /// <summary>
        /// This timeout is used when attempting to initiate a connection with a remote endpoint. If the timeout is exceeded an exception is thrown.
        /// </summary>
        public static TimeSpan OpenTimeout
        {
            get { return ProxyEndpointHelper.OpenTimeout; }
            set { ProxyEndpointHelper.OpenTimeout = value; }
        }

        /// <summary>
        /// This timeout is used when attempting to close a connection with a remote endpoint. If the timeout is exceeded an exception is thrown.
        /// </summary>
        public static TimeSpan CloseTimeout
        {
            get { return ProxyEndpointHelper.CloseTimeout; }
            set { ProxyEndpointHelper.CloseTimeout = value; }
        }

        /// <summary>
        /// This timeout is used when sending a message. If the timeout is exceeded an exception is thrown.
        /// </summary>
        public static TimeSpan SendTimeout
        {
            get { return ProxyEndpointHelper.SendTimeout; }
            set { ProxyEndpointHelper.SendTimeout = value; }
        }
        #endregion


        /// <summary>
        /// Serializes GetConnectionStateDetails, so the timer and a caller of the public overload
        /// do not interleave reads and updates of the cached states.
        /// </summary>
        private readonly object _connectionCheckLock = new object();


        #region Private Members
        ChannelFactory<ISiplaceSetupCenter> _factory;
        ISiplaceSetupCenter _proxy;
        /// <summary>
        /// Refreshed by every successful connection check and shown by ToString.
        /// </summary>
        private int _scAdapterProcessId;
        #endregion


        #region Constructors


        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <remarks>
        /// This constructor will look into the application configuration
        ///  to find the settings for an endpoint with the name specified
        /// as parameter.
        /// </remarks>
        public SiplaceSetupCenter()
        {
            Logger.DoLog(Logger.LogLevel.Debug, "SiplaceSetupCenter() constructor called");


            try
            {
                    _factory = ProxyEndpointHelper.GetChannelFactory<ISiplaceSetupCenter>("*");
                    
                    Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);
                    // Initialize(true) also subscribes when the application settings name a Core;
                    // no other constructor does this.
                    Initialize(true);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SiplaceSetupCenter Proxy Constructor ", Logger.LogLevel.Exception, ex);
                // If construction fails, Dispose stops the timers, removes a non-permanent
                // subscription and closes the factory. Its own failures are swallowed so that the
                // original exception is rethrown unchanged.
                try
                {
                    Dispose();
                }
                catch {}
                
                throw;
            }
            finally
            {
                Logger.DoLog(Logger.LogLevel.Debug, "SiplaceSetupCenter() constructor finished");
            }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="endpointConfigurationName">
        /// Endpoint name specified in the client configuration
        /// for a predefined SetupCenter
        /// </param>
        public SiplaceSetupCenter(string endpointConfigurationName)
        {
            Logger.DoLog(Logger.LogLevel.Debug, "SiplaceSetupCenter({0}) constructor called", endpointConfigurationName);
            try
            {
                _factory = ProxyEndpointHelper.GetChannelFactory<ISiplaceSetupCenter>(endpointConfigurationName);
                Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);
                Initialize();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SiplaceSetupCenter Proxy Constructor ", Logger.LogLevel.Exception, ex);
                try
                {
                    Dispose();
                }
                catch {}

                throw;
            }
            finally
            {
                Logger.DoLog(Logger.LogLevel.Debug, "SiplaceSetupCenter({0}) constructor finished", endpointConfigurationName);
            }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="endpointAddress">
        /// The address to which messages will be sent.
        /// </param>
        /// <param name="binding">
        /// The binding that will be used when communicating.
        /// </param>
        public SiplaceSetupCenter(EndpointAddress endpointAddress, System.ServiceModel.Channels.Binding binding)
        {
            Logger.DoLog(Logger.LogLevel.Debug, "SiplaceSetupCenter({0}, {1}) constructor called", endpointAddress.Uri, binding);
            try
            {
                _factory = new ChannelFactory<ISiplaceSetupCenter>(binding, endpointAddress);
                Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);
                Initialize();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SiplaceSetupCenter Proxy Constructor ", Logger.LogLevel.Exception, ex);
                try
                {
                    Dispose();
                }
                catch { }

                throw;
            }
            finally
            {
                Logger.DoLog(Logger.LogLevel.Debug, "SiplaceSetupCenter({0}, {1}) constructor finished", endpointAddress.Uri, binding);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="coreComputerName">
        /// Might be null or empty for connection to preconfigured/app setting SetupCenter endpoint.
        /// Is name of computer running OIB Core to locate in application network.
        /// </param>
        /// <param name="corePortNumber">
        /// Port number on core where to connect to.
        /// </param>
        /// <param name="useCoreTcpPort">
        /// SetupCenter will be accessible via default TCP port from Core's app.config/web.config. Default is false.
        /// </param>
        public SiplaceSetupCenter(string coreComputerName, int corePortNumber, bool useCoreTcpPort)
        {
            try
            {
                _factory = ProxyEndpointHelper.GetChannelFactory<ISiplaceSetupCenter>("*");
                Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);
                // Core name, port and binding are stored before Initialize, because its first
                // connection check uses OIBCoreComputerName to decide whether to ping the Core. An
                // empty name falls back to the configured one, and a port of -1 falls back to the
                // configured port.
                _oibCoreComputerName = coreComputerName;
                _oibCorePort = corePortNumber;
                _useCoreTcpEndpoint = useCoreTcpPort;
                Initialize();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SiplaceSetupCenter Proxy Constructor ", Logger.LogLevel.Exception, ex);
                try
                {
                    Dispose();
                }
                catch {}
                throw;
            }
        }

        /// <summary>
        /// Constructor for connection to the preconfigured SetupCenter service located on the given Core.
        /// </summary>
        /// <param name="endpointConfigurationName">
        /// Endpoint name specified in app.config/web.config which reflects one preconfigured SetupCenter service.
        /// </param>
        /// <param name="coreComputerName">
        /// Might be null or empty for connection to preconfigured/app setting SetupCenter endpoint.
        /// Is name of computer running OIB Core to locate in application network.
        /// </param>
        /// <param name="corePortNumber">
        /// Port number on core where to connect to.
        /// </param>
        /// <param name="useCoreTcpPort">
        /// SetupCenter will be accessible via default TCP port from Core's app.config/web.config. Default is false.
        /// </param>
        public SiplaceSetupCenter(
            string endpointConfigurationName, 
            string coreComputerName, 
            int corePortNumber, 
            bool useCoreTcpPort)
        {
            try
            {
                _factory = ProxyEndpointHelper.GetChannelFactory<ISiplaceSetupCenter>(endpointConfigurationName);
                Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);
                _oibCoreComputerName = coreComputerName;
                _oibCorePort = corePortNumber;
                _useCoreTcpEndpoint = useCoreTcpPort;
                Initialize();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SiplaceSetupCenter Proxy Constructor ", Logger.LogLevel.Exception, ex);
                try
                {
                    Dispose();
                }
                catch {}
                
                throw;
            }
        }

        /// <summary>
        /// Constructor for connection to the SetupCenter service located at the given endpoint.
        /// </summary>
        /// <param name="endpointAddress">
        /// The address to which messages will be sent.
        /// </param>
        /// <param name="binding">
        /// The binding that will be used when communicating.
        /// </param>
        /// <param name="coreComputerName">
        /// Might be null or empty for connection to preconfigured/app setting SetupCenter endpoint.
        /// Is name of computer running OIB Core to locate in application network.
        /// </param>
        /// <param name="corePortNumber">
        /// Port number on core where to connect to.
        /// </param>
        /// <param name="useCoreTcpPort">
        /// SetupCenter will be accessible via default TCP port from Core's app.config/web.config. Default is false.
        /// </param>
        public SiplaceSetupCenter(
            EndpointAddress endpointAddress,
            System.ServiceModel.Channels.Binding binding,
            string coreComputerName,
            int corePortNumber,
            bool useCoreTcpPort)
            : this(endpointAddress,binding,coreComputerName,corePortNumber,useCoreTcpPort,false) 
        {
        }

        /// <summary>
        /// Constructor for connection to the SetupCenter service located at the given endpoint.
        /// </summary>
        /// <param name="endpointAddress">
        /// The address to which messages will be sent.
        /// </param>
        /// <param name="binding">
        /// The binding that will be used when communicating.
        /// </param>
        /// <param name="coreComputerName">
        /// Might be null or empty for connection to preconfigured/app setting SetupCenter endpoint.
        /// Is name of computer running OIB Core to locate in application network.
        /// </param>
        /// <param name="corePortNumber">
        /// Port number on core where to connect to.
        /// </param>
        /// <param name="useCoreTcpPort">
        /// SetupCenter will be accessible via default TCP port from Core's app.config/web.config. Default is false.
        /// </param>
        /// <param name="alwaysCheckCoreConnection">
        /// if this bool is true, the proxy will always check the connectionState and not only the connectionState 
        /// between service and the appliaction. This means that the proxy will check if the adapter is still connected to the core.
        /// </param>
        public SiplaceSetupCenter(
            EndpointAddress endpointAddress,
            System.ServiceModel.Channels.Binding binding,
            string coreComputerName,
            int corePortNumber,
            bool useCoreTcpPort, 
            bool alwaysCheckCoreConnection)
        {
            try
            {
                // Stored first so that the connection check run inside Initialize already uses it.
                _alwaysCheckCoreConnection = alwaysCheckCoreConnection;
                _factory = new ChannelFactory<ISiplaceSetupCenter>(binding, endpointAddress);
                Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);
                _oibCoreComputerName = coreComputerName;
                _oibCorePort = corePortNumber;
                _useCoreTcpEndpoint = useCoreTcpPort;
                Initialize();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SiplaceSetupCenter Proxy Constructor ", Logger.LogLevel.Exception, ex);
                try
                {
                    Dispose();
                }
                catch { }

                throw;
            }
        }
        /// <summary>
        /// Constructor for connection to the SetupCenter service located at the given endpoint.
        /// </summary>
        /// <param name="endpointAddress">
        /// The address to which messages will be sent.
        /// </param>
        /// <param name="binding">
        /// The binding that will be used when communicating.
        /// </param>
        /// <param name="coreComputerName">
        /// Might be null or empty for connection to preconfigured/app setting SetupCenter endpoint.
        /// Is name of computer running OIB Core to locate in application network.
        /// </param>
        /// <param name="useCoreTcpPort">
        /// SetupCenter will be accessible via default TCP port from Core's app.config/web.config. Default is false.
        /// </param>
        public SiplaceSetupCenter(
            EndpointAddress endpointAddress,
            System.ServiceModel.Channels.Binding binding,
            string coreComputerName,
            bool useCoreTcpPort)
        {
            try
            {
                _factory = new ChannelFactory<ISiplaceSetupCenter>(binding, endpointAddress);
                Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);
                _oibCoreComputerName = coreComputerName;
                _useCoreTcpEndpoint = useCoreTcpPort;
                // The Core port follows the binding choice here and is never read from the
                // application settings.
                _oibCorePort = useCoreTcpPort ? 1406 : 1405;
                Initialize();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SiplaceSetupCenter Proxy Constructor ", Logger.LogLevel.Exception, ex);
                try
                {
                    Dispose();
                }
                catch { }

                throw;
            }
        }
        /// <summary>
        /// Constructor for connection to the SetupCenter service located at the given endpoint.
        /// </summary>
        /// <param name="endpointAddress">
        /// The address to which messages will be sent.
        /// </param>
        /// <param name="binding">
        /// The binding that will be used when communicating.
        /// </param>
        /// <param name="coreComputerName">
        /// Might be null or empty for connection to preconfigured/app setting SetupCenter endpoint.
        /// Is name of computer running OIB Core to locate in application network.
        /// </param>
        public SiplaceSetupCenter(
            EndpointAddress endpointAddress,
            System.ServiceModel.Channels.Binding binding,
            string coreComputerName)
        {
            try
            {
                _factory = new ChannelFactory<ISiplaceSetupCenter>(binding, endpointAddress);
                Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);
                _oibCoreComputerName = coreComputerName;
                _oibCorePort = 1405;
                _useCoreTcpEndpoint = false;
                Initialize();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SiplaceSetupCenter Proxy Constructor ", Logger.LogLevel.Exception, ex);
                try
                {
                    Dispose();
                }
                catch { }

                throw;
            }
        }
        #endregion


        #region Destructor


        /// <summary>
        /// Deallocate all resources.
        /// Notice that closing this client does not mean that closing the Core also.
        /// </summary>
        ~SiplaceSetupCenter()
        {
            // Runs the same cleanup as Dispose, including the remote unsubscribe, but without
            // GC.SuppressFinalize.
            Dispose(false);
        }
        #endregion


        #region Public Properties

        /// <summary>
        /// Indicates the actual endpoint of the service. It prints null if the Instances IConfigure.ConfigureByXXXX are not invoked.
        /// </summary>
        public string EndpointAddress
        {
            get
            {
                // Empty rather than null when there is no factory, for example after Dispose.
                if (_factory != null) return _factory.Endpoint.Address.ToString();

                return string.Empty;
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Checks if the license for the SetupCenter adapter exists.
        /// Returns true if the license is found, false if the license is missing.
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <returns>
        /// True if the license exists, False if not or if the service cannot be reached
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public bool HasAdapterLicense()
        {
            try
            {
                // CheckDisposed is inside the try, so a disposed proxy also answers false instead
                // of throwing ObjectDisposedException. Every service failure, a timeout included,
                // gives false as well.
                CheckDisposed();
                return GetProxy().HasAdapterLicense();
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Getting the current connection states between the caller and the applications involved.
        /// before this can be called the SetupCenter Proxy has to be created which will subscribe to messages from setup center
        /// this will be done automatically if the Adapter endpoint is configured in a configuration file or if two additional values in the ctor has been filled in.
        /// </summary>
        /// <returns>bool which tells if this call is working or not based on the connection between Caller and Services.</returns>
        public bool IsConnected()
        {
            // Unlike HasAdapterLicense, a disposed proxy throws here; only failures of the service
            // call turn into false.
            CheckDisposed();

            try
            {
                return GetProxy().IsConnected();
            }
            catch {
                return false;
            }

        }

        /// <summary>
        /// Returns the reduced setup calculated for a specific siplace machine
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <returns>
        /// MachineSetup
        /// see <see cref="MachineSetup"/> for details.
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public Contracts.Data.MachineSetup GetReducedActualSetup(string machineId)
        {
            // CheckDisposed sits outside the try, so ObjectDisposedException reaches the caller
            // without being logged. Every service failure is logged and rethrown unchanged, the
            // same as in the methods below.
            CheckDisposed();

            try
            {
                return GetProxy().GetReducedActualSetup(machineId);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetReducedActualSetup  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the reduced setup calculated for a specific siplace machine
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <returns>
        /// MachineSetup
        /// see <see cref="MachineSetups"/> for details.
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public Dictionary<string, Contracts.Data.MachineSetup> GetReducedActualSetups(List<string> machineIds)
        {
            CheckDisposed();

            try
            {
                return GetProxy().GetReducedActualSetups(machineIds);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetReducedActualSetups  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }


        /// <summary>
        /// Returns the actual setup for the physical allocation calculated for a specific siplace machine.
        /// It only returns setups that are available on the machines.
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <returns>
        /// Dictionary<string,Siplace.SetupCenter.Contracts.Data.GetActualSetupResponse>
        /// where
        /// the key is the machine ID
        /// the value is a <see cref="Siplace.SetupCenter.Contracts.Data.GetActualSetupResponse"/> object for each machine
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public Dictionary<string, Contracts.Data.MachineSetup> GetActualSetups(List<string> machineIds)
        {
            CheckDisposed();

            try
            {
                return GetProxy().GetActualSetups(machineIds);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetActualSetups  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Creates an array of PackagingUnit instances in SetupCenter
        /// </summary>
        /// <param name="packagingUnits">The Packaging Unit instances to create.</param>
        /// <returns>
        /// Returns an array of <see cref="PackagingUnitResult">PackagingUnitResult</see> indicating the results of the creation.
        /// The order of the request informations in the response is not specified.
        /// For each PU passed in, one litem will be created in the respone.
        /// 
        /// Typical response messages in <see cref="PackagingUnitResult.Message"/> are
        /// "Created PackagingUnit: machine: 'orb_hi_fi_do6_1', location: 'M2Nozzle3', MID: 'M987654', Qty: '24',
        /// BID: 'B987654', PID: 'MTECH', LOT: 'L987654', LOCKREASON: '' in FL: '1'."
        /// and
        /// "ERROR - Cannot create PackagingUnit:  ID not provided! machine: 'orb_hi_fi_do6_1', location: 'M2Nozzle3', MID: 'M987654', Qty: '24',
        /// BID: 'B987654', PID: 'MTECH', LOT: 'L987654', LOCKREASON: '' in FL: '1'."
        /// 
        /// Different results can be returned inspecting <see cref="PackagingUnitResult.ErrorCode"/>:
        ///  - 2007: Operation error; Database error; ManagementPUError
        ///  - 2008: Operation error; Exception error; PUDataError
        ///  - 2009: Operation error; Exception error; PUError
        ///   
        /// These error codes can mean in case of 'Create':
        ///  - Machine or location not present/configured really.
        ///  - PU is not accepted by machine.
        ///  - More detailed information, more <see cref="PackagingUnit"/> members unknown or wrongly set.
        ///  - Creation of PU was actually successful. But Adapter (and thus SetupCenter/Core) cannot determine PU acceptance due some restricted hard/software or due to limited machine reports.
        ///    In such cases a <see cref="SiplaceSetupCenterNotify.NewSetupAvailable"></see> or <see cref="SiplaceSetupCenterNotify.PackagingQuantityChanged"></see> event will follow
        ///    showing the current setup/PU situation as reported by the machine.
        ///    
        /// <see cref="SiplaceSetupCenterNotify.PackagingUnitCreated"></see> 
        /// See SiplaceSetupCenter reference  for detailed XML message and object structure.
        /// </returns>
        public Contracts.Data.PackagingUnitResult[] Create(Contracts.Data.PackagingUnit[] packagingUnits)
        {
            CheckDisposed();

            try
            {
                // The array is copied into the List the contract expects, and the result comes
                // back as a new array. A null array throws ArgumentNullException, which is logged
                // and rethrown like a service failure.
                return GetProxy().Create(new List<Contracts.Data.PackagingUnit>(packagingUnits)).ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Create  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Sets message level for TRACE and DETAIL messages generated by the SiplaceSetupCenter. 
        ///
        /// The tracing can be activated  and deactivated by calling SetMessageLevel.  
        ///
        /// The possible message level values are as follows:
        ///
        ///  TRACE_MESSAGE_DETAIL = 1,  // tracing turned on only for DETAIL messages
        ///  TRACE_MESSAGE = 2,         // tracing turned on for DETAIL and TRACE messages
        ///  TRACE_MESSAGE_DEFAULT = 4, // This is the default state and is the same as TRACE_ERROR_MESSAGE,            
        ///  TRACE_ERROR_MESSAGE = 8    // tracing turned off - just ERROR messages logged  
        ///
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      

        /// <returns>
        /// None
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public void SetMessageLevel(int messageLevel)
        {
            CheckDisposed();

            try
            {
                GetProxy().SetMessageLevel(messageLevel);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SetMessageLevel  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the actual Name of the database the API is connected to the SetupCenter.
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <returns>
        /// string name
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public string GetDatabaseName()
        {
            CheckDisposed();

            try
            {
                return GetProxy().GetDatabaseName();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetDatabaseName  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Sets packaging units (PU) to a given location of a placement machine on the SIPLACE assembly line.
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="packagingUnitLocations">a List of PackagingUnitLocation.</param>
        /// <returns>
        /// None
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        public void Set(Contracts.Data.PackagingUnitLocation[] packagingUnitLocations)
        {
            CheckDisposed();

            try
            {
                GetProxy().Set(new List<PackagingUnitLocation>(packagingUnitLocations));
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Set  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Refills packaging units (PU) of a given location of a placement machine on the SIPLACE assembly line.
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="packagingUnitLocations">a List of PackagingUnitLocation.</param>
        /// <returns>
        /// None
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        public void Refill(Contracts.Data.PackagingUnitLocation[] packagingUnitLocations)
        {
            CheckDisposed();

            try
            {
                GetProxy().Refill(new List<PackagingUnitLocation>(packagingUnitLocations));
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Refill  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Tears down component locations of a given board setup on the SIPLACE assembly line.
        /// Tearing down means that the corresponding packaging unit (PU) which is placed at the given location will
        /// be removed from the machine. Additionally the related packaging unit gets deactivated in the SetupCenter.
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>
        /// <param name="strSetup">PCB setup name</param>
        /// <param name="packagingUnitLocations">a List of ComponentLocation</param>
        /// <returns>
        /// None
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        public void TearDown(string strSetup, Contracts.Data.ComponentLocation[] componentLocations)
        {
            CheckDisposed();

            try
            {
                GetProxy().TearDown(strSetup, new List<ComponentLocation>(componentLocations));
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in TearDown  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Tears down packaging units (PU).
        /// Tearing down means that the corresponding packaging unit (PU) which is placed at the given location will
        /// be removed from the machine. Additionally the related packaging unit gets deactivated in the SetupCenter.
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>
        /// <param name="strSetup">PCB setup name</param>
        /// <param name="TearDownPackaginUnitsRequest">Request informations.</param>
        /// <returns>
        /// None
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        public PackagingUnitResponse TearDownPackaginUnits(TearDownPackaginUnitsRequest request)
        {
            CheckDisposed();

            try
            {
                return GetProxy().TearDownPackaginUnits(request);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in TearDown  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }


        /// <summary>
        /// Updates an array PackagingUnit instances in SetupCenter.
        /// </summary>
        /// <param name="packagingUnits">The Packaging Unit instances to update.</param>
        /// <returns>
        /// Returns an array of <see cref="PackagingUnitResult">PackagingUnitResult</see> indicating the results of the creation.
        /// The order of the request informations in the response is not specified.
        /// For each PU passed in, one litem will be created in the respone.
        /// Typical response messages in <see cref="PackagingUnitResult.Message"/> are
        /// "Updated PackagingUnit: ID: 'M987654' to FL: '1'"
        /// and
        /// "ERROR - Cannot update PackagingUnit ID: 'M987654', FL: '1' - PackagingUnit not found!"
        /// 
        /// Different results can be returned inspecting <see cref="PackagingUnitResult.ErrorCode"/>:
        ///  - 2007: Operation error; Database error; ManagementPUError
        ///  - 2008: Operation error; Exception error; PUDataError
        ///  - 2009: Operation error; Exception error; PUError
        ///   
        /// These error codes can mean in case of 'Update':
        ///  - PU not present/configured.
        ///  - "PU not found" in worst cases.
        ///  - but depending on machine setting such updates might not be accepted at all.
        ///  To avoid exception risks for update use instead <see cref="UpdateSinglePackagingUnit(PackagingUnit[])"/>.
        ///  
        /// <see cref="SiplaceSetupCenterNotify.PackagingUnitUpdated"></see>
        /// </returns>
        public Contracts.Data.PackagingUnitResult[] Update(Contracts.Data.PackagingUnit[] packagingUnits)
        {
            CheckDisposed();

            try
            {
                // Same array-to-List copy as in Create; a null array throws ArgumentNullException
                // before anything is sent.
                return GetProxy().Update(new List<Contracts.Data.PackagingUnit>(packagingUnits)).ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Update  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Gets an array of PackagingUnit instances from SetupCenter
        /// </summary>
        /// <param name="packagingUnits">The Packaging Unit ID instances to get.</param>
        /// <returns>
        /// Returns the status informations of the PackagingUnit.
        /// The order of the request informations in the response is not specified.
        /// For each PU passed in, one litem will be created in the respone.
        /// The response contains also PU location, domain data and all other SetupCenter capability when found
        /// Typical response messages in <see cref="PackagingUnitResult.Message"/> are
        /// "ERROR - PackagingUnit Not Found.  Starting Search with ID = 110166. ID = 40395"
        /// 
        /// Different results can be returned inspecting <see cref="PackagingUnitResult.ErrorCode"/>:
        ///  - 2007: Operation error; Database error; ManagementPUError
        ///  - 2008: Operation error; Exception error; PUDataError
        ///  - 2009: Operation error; Exception error; PUError
        ///   
        /// These error codes can mean in case of 'Get':
        ///  - PU is not configured but also does not exist on machine.
        ///  
        /// <see cref="SiplaceSetupCenterNotify.PackagingUnitUpdated"></see>
        /// </returns>
        public Contracts.Data.PackagingUnitResult[] Get(Contracts.Data.PackagingUnit[] packagingUnits)
        {
            CheckDisposed();
            try
            {
                // Same array-to-List copy as in Create; a null array throws ArgumentNullException
                // before anything is sent.
                return GetProxy().Get(new List<Contracts.Data.PackagingUnit>(packagingUnits)).ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Get  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes an array of PackagingUnit instances from SetupCenter
        /// Deletion may fail due to machine limitations and can be verified via <see cref="PackagingUnitResult.ErrorCode"/>:
        ///  - 2007: Operation error; Database error; ManagementPUError
        ///  - 2008: Operation error; Exception error; PUDataError
        ///  - 2009: Operation error; Exception error; PUError
        /// </summary>
        /// <param name="packagingUnits">The Packaging Unit instances to delete.</param>
        /// <returns>
        /// Returns an array of <see cref="PackagingUnitResult">PackagingUnitResult</see> indicating the results of the deletion.
        /// The order of the request status informations in the response is specified
        /// see <see cref="PackagingUnitResult"/> for details.
        /// <see cref="SiplaceSetupCenterNotify.PackagingUnitDeleted"></see>
        /// </returns>
        public Contracts.Data.PackagingUnitResult[] Delete(Contracts.Data.PackagingUnit[] packagingUnits)
        {
            CheckDisposed();
            try
            {
                // Same array-to-List copy as in Create; a null array throws ArgumentNullException
                // before anything is sent.
                return GetProxy().Delete(new List<Contracts.Data.PackagingUnit>(packagingUnits)).ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Delete  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Sets packaging units (PU) to a given location of a placement machine on the SIPLACE assembly line.
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="componentLocations">a List of ComponentLocation.</param>
        /// <returns>
        /// None
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        public void Activate(Contracts.Data.ComponentLocation[] componentLocations)
        {
            CheckDisposed();

            try
            {
                GetProxy().Activate(new List<ComponentLocation>(componentLocations));
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Activate  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Deactivates component locations of a given board setup on the SIPLACE assembly line.
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>
        /// <param name="componentLocations">a List of ComponentLocation.</param>
        /// <param name="reason">a reason for deactivating.</param>
        /// <returns>
        /// None
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        public void Deactivate(Contracts.Data.ComponentLocation[] componentLocations, string reason)
        {
            CheckDisposed();

            try
            {
                GetProxy().Deactivate(new List<ComponentLocation>(componentLocations), reason);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Deactivate  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Locks packaging units (PU).
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="puIDs">a array of PackagingUnit.</param>
        /// <param name="reason">a reason for locking.</param>
        /// <returns>
        /// None
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("Please use the new method PackagingUnitResponse LockPackagingUnits(List<PackagingUnit> puIDs, string reason) instead. It returns a detailed result for each PackagingUnit that  as passed in.")]
        public void Lock(Contracts.Data.PackagingUnit[] puIDs, string reason)
        {
            CheckDisposed();

            try
            {
                GetProxy().Lock(new List<PackagingUnit>(puIDs), reason);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Lock  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Unlocks packaging units (PU).
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="puIDs">a List of PackagingUnitID.</param>
        /// <returns>
        /// None
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("Please use the new method PackagingUnitResponse UnlockPackagingUnits(List<PackagingUnit> puIDs) instead. It returns a detailed result for each PackagingUnit that  as passed in.")]
        public void Unlock(Contracts.Data.PackagingUnit[] puIDs)
        {
            CheckDisposed();

            try
            {
                GetProxy().Unlock(new List<PackagingUnit>(puIDs));
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in Unlock  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Gets SetupCenter configuration. The configuration contains a list of recipeGroups.
        /// A recipeGroup refers to the production lot. Each recipeGroup contains a list of LineMachines.
        /// The recipeGroups contains a reference to the next setup. 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <returns>
        /// Configuration
        /// see <see cref="Configuration"/> for details.
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public Contracts.Data.Configuration GetConfiguration()
        {
            CheckDisposed();

            try
            {
                return GetProxy().GetConfiguration();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetConfiguration  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Fires instant feeder placed events for all machines, setups, feeders.
        /// This method is useful if the Adapter can not look up the already placed feeders.
        /// 
        /// Verification type must be set for filtering notification events:
        ///  - <see cref="VerificationType.ScannedIsVerified"/>: only filtered scanned feeder are never verified state fired as InstantFeederPlaced eventsevents.
        ///  - <see cref="VerificationType.ScannedIsNeverVerified"/>: only filtered scanned feeders already in verified state (to re-initialize) fired as InstantFeederPlaced events.
        /// </summary>
        /// <param name="verificationType">The feeders of the machine to filter the firing of instant events</param>
        public void FireInstantFeederPlacedEvents(VerificationType verificationType)
        {
            CheckDisposed();

            try
            {
                // The verification type is sent as its integer value, so the numbers behind
                // VerificationType must match what the service expects.
                GetProxy().FireInstantFeederPlacedEvents((int)verificationType);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in FireInstantFeederPlacedEvents(VerificationType verificationType)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns for each PU a ComponentLocation to detected the orientation of the PU on the feeder.
        /// Orientation for Regular to Irregular will not notify
        /// Irregular to Regular must be enabled to get notified
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="packagingUnits">Array of packaging units to get the comp locations for</param>
        /// <returns>
        /// Per fetched PU a <see cref="ComponentLocationResult">component location result</see>
        /// Inspect the PuId and corresponding componentLocation where:
        ///  - machineId (describes the machine )
        ///  - feederRow (describes the feeder, with the PU, on each machine )
        /// For another table and PU describing the component location <see cref="ComponentLocation.subZLocation"/> to know to which component the machineId and feederRow describe.
        /// </returns>
        public Contracts.Data.ComponentLocationResult[] GetPackagingUnitLocation(Contracts.Data.PackagingUnit[] packagingUnits)
        {
            CheckDisposed();

            try
            {
                // Same array-to-List copy as in Create; a null array throws ArgumentNullException
                // before anything is sent.
                return GetProxy().GetPackagingUnitLocation(new List<Contracts.Data.PackagingUnit>(packagingUnits)).ToArray();                
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetPackagingUnitLocation(List<PackagingUnit> packagingUnits)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Updates an array PackagingUnit instances. One PU per request update in SetupCenter. Main usage is for updating LVC only.
        /// </summary>
        /// <param name="packagingUnits">The Packaging Unit instances to update (only )</param>
        /// <returns>
        /// Returns an array of <see cref="PackagingUnitResult">PackagingUnitResult</see> indicating the results of the creation.
        /// The order of the request informations in the response is not specified.
        /// For each PU passed in, one litem will be created in the respone.
        /// Typical response messages in <see cref="PackagingUnitResult.Message"/> are
        /// "Updated PackagingUnit: ID: 'M987654' to FL: '1'"
        /// and
        /// "ERROR - Cannot update PackagingUnit ID: 'M987654', FL: '1' - PackagingUnit not found!"
        /// 
        /// Different results can be returned inspecting <see cref="PackagingUnitResult.ErrorCode"/>:
        ///  - 2007: Operation error; Database error; ManagementPUError
        ///  - 2008: Operation error; Exception error; PUDataError
        ///  - 2009: Operation error; Exception error; PUError
        ///   
        /// These error codes can mean in case of 'Update':
        ///  - PU not present/configured.
        ///  - "PU not found" in worst cases.
        ///  - but depending on machine setting such updates might not be accepted at all.
        ///  To avoid exception risks for update use instead <see cref="UpdateSinglePackagingUnit(PackagingUnit[])"/>.
        ///  
        /// <see cref="SiplaceSetupCenterNotify.PackagingUnitUpdated"></see>
        /// </returns>
        public Contracts.Data.PackagingUnitResult[] UpdateSinglePackagingUnit(Contracts.Data.PackagingUnit[] packagingUnits)
        {
            CheckDisposed();

            try
            {
                // Same array-to-List copy as in Create; a null array throws ArgumentNullException
                // before anything is sent.
                return GetProxy().UpdateSinglePackagingUnit(new List<Contracts.Data.PackagingUnit>(packagingUnits)).ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in UpdateSinglePackagingUnit(List<PackagingUnit> packagingUnits)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Sets packaging units (PU) to a given location of a placement machine on the SIPLACE assembly line.
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="packagingUnitLocations">a List of PackagingUnitLocation.</param>
        /// <returns>
        /// <see cref="PackagingUnitLocationResponse"/> with different reasons why the setpackagingunit for each location failed
        /// 
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy. Use it only for test purposes.")]
        public PackagingUnitLocationResponse SetPackagingUnits(List<Contracts.Data.PackagingUnitLocation> packagingUnitLocations)
        {
            CheckDisposed();

            try
            {
                return GetProxy().SetPackagingUnits(packagingUnitLocations);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SetPackagingUnits(List<PackagingUnitLocation> packagingUnitLocations)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Refills packaging units (PU) of a given location of a placement machine on the SIPLACE assembly line.
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="packagingUnitLocations">a List of PackagingUnitLocation.</param>
        /// <returns>
        /// <see cref="PackagingUnitLocationResponse"/> with different reasons why the refill for each location failed
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        public PackagingUnitLocationResponse RefillPackagingUnits(List<Contracts.Data.PackagingUnitLocation> packagingUnitLocations)
        {
            CheckDisposed();

            try
            {
                return GetProxy().RefillPackagingUnits(packagingUnitLocations);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in RefillPackagingUnits(List<PackagingUnitLocation> packagingUnitLocations)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Tears down component locations of a given board setup on the SIPLACE assembly line.
        /// Tearing down means that the corresponding packaging unit (PU) which is placed at the given location will
        /// be removed from the machine. Additionally the related packaging unit gets deactivated in the SetupCenter.
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="componentLocations">a List of ComponentLocation.</param>
        /// <returns>
        /// <see cref="ComponentLocationResponse"/> with different reasons why the teardown failed for a location
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        public ComponentLocationResponse TearDownComponentLocations(List<Contracts.Data.ComponentLocation> componentLocations)
        {
            CheckDisposed();

            try
            {
                return GetProxy().TearDownComponentLocations(componentLocations);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in TearDownComponentLocations(List<ComponentLocation> componentLocations)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Activates component locations of a given board setup on the SIPLACE assembly line.
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="componentLocations">a List of ComponentLocation.</param>
        /// <returns>
        /// <see cref="ComponentLocationResponse"/> with different reasons why the activation failed for a location
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposesDeactivate.")]
        public ComponentLocationResponse ActivateComponentLocations(List<Contracts.Data.ComponentLocation> componentLocations)
        {
            CheckDisposed();

            try
            {
                return GetProxy().ActivateComponentLocations(componentLocations);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in ActivateComponentLocations(List<ComponentLocation> componentLocations)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Deactivates component locations of a given board setup on the SIPLACE assembly line.
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>
        /// <param name="componentLocations">a List of ComponentLocation.</param>
        /// <param name="reason">a reason for deactivating.</param>
        /// <returns>
        /// <see cref="ComponentLocationResponse"/> with different reasons why the deactivation failed for a location
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        public ComponentLocationResponse DeactivateComponentLocations(List<Contracts.Data.ComponentLocation> componentLocations, string reason)
        {
            CheckDisposed();

            try
            {
                return GetProxy().DeactivateComponentLocations(componentLocations, reason);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in DeactivateComponentLocations(List<ComponentLocation> componentLocations, string reason)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Locks packaging units (PU).
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="puIDs">a array of PackagingUnit.</param>
        /// <param name="reason">a reason for locking.</param>
        /// <returns>
        /// <see cref="PackagingUnitResponse"/> with different reasons why the locking failed for a packagingunit and locking more filters before lock failed
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public PackagingUnitResponse LockPackagingUnits(List<Contracts.Data.PackagingUnit> puIDs, string reason)
        {
            CheckDisposed();

            try
            {
                return GetProxy().LockPackagingUnits(puIDs, reason);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in LockPackagingUnits(List<PackagingUnit> puIDs, string reason)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Unlocks packaging units (PU).
        /// 
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="puIDs">a List of PackagingUnitID.</param>
        /// <returns>
        /// <see cref="PackagingUnitResponse"/> with different reasons why the unlocking failed for a packagingunit and locking more filters before unlock failed
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public PackagingUnitResponse UnlockPackagingUnits(List<Contracts.Data.PackagingUnit> puIDs)
        {
            CheckDisposed();

            try
            {
                return GetProxy().UnlockPackagingUnits(puIDs);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in UnlockPackagingUnits(List<PackagingUnit> puIDs)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }



        /// <summary>
        /// Gets the current ConnectionStateChanged since this proxy instance has been created.
        /// Generates an event of type ConnectionStateChanged containing the
        /// states between:
        /// Service &lt; - &gt; Application
        /// Service &lt; - &gt; Core
        /// Proxy &lt; - &gt; Service
        /// Proxy &lt; - &gt; Core
        /// </summary>
        /// <returns>ConnectionStateDetails which provides all states for each connection.</returns>
        public ConnectionStateDetails GetConnectionStateDetails()
        {
            // Passes false, so the adapter is not asked to refresh its Core connection state. The
            // timer passes _alwaysCheckCoreConnection instead.
            return GetConnectionStateDetails(false);
        }

        /// <summary>
        /// Each reading is compared with the cached value from the previous call, and then the
        /// cache is overwritten. Disconnected is reported on the very first reading or on a
        /// true-to-false switch. Connected is reported only on a false-to-true switch, so a link
        /// that is up from the start never produces a Connected change. Every call consumes the
        /// changes it sees, so a change found by a caller of the public overload is not reported
        /// again by the next timer check.
        /// </summary>
        internal ConnectionStateDetails GetConnectionStateDetails(bool forceUpdateCoreConnectionState)
        {
            Logger.DoLog("GetConnectionStateDetails() called");

            var connectionState = new ConnectionStateDetails();

            // Only allow one call at a time so that event will be fired as its currently defined.
            lock (_connectionCheckLock)
            {
                CheckConnectionStateResponse adapterState = null;

                // The Proxy-to-Core link is pinged only when a Core computer name is known, either
                // given directly or taken from the application settings. Otherwise the cached
                // value stays as it is and is still reported at the end.
                if (!string.IsNullOrEmpty(OIBCoreComputerName))
                {
                    Logger.DoLog("Checking connection from proxy to core...");
                    ISubscriptionManager proxy = null;
                    bool? isProxyToCoreConnected;
                    try
                    {
                        // Set to true before the call so that only a failure flips it to false.
                        // Any exception counts as disconnected, including one thrown while the
                        // channel is being built.
                        isProxyToCoreConnected = true;
                        proxy = GetSubscriptionManager();
                        proxy.GetServiceUtcTime(new UtcTimeRequest());
                    }
                    catch (Exception ex)
                    {
                        Logger.DoLog(Logger.LogLevel.Debug, "SubscriptionManagerClient().GetServiceUtcTime() returned exception: " + ex);
                        isProxyToCoreConnected = false;
                    }
                    finally
                    {
                        // The subscription manager channel exists only for this one ping and is
                        // closed even when the call failed.
                        EndpointHelper.CloseChannel(proxy);
                    }

                    if (!isProxyToCoreConnected.Value) // Disconnected
                    {
                        if (!_currentStateProxyToCore.HasValue || _currentStateProxyToCore.Value) // Initial call or changed?
                        {
                            connectionState.StateChangeProxyToCore = ConnectionStateChange.Disconnected;
                            connectionState.StateChangeProxyToCoreDetectedUTC = DateTime.UtcNow;
                        }
                    }
                    else // Connected
                    {
                        if (_currentStateProxyToCore.HasValue && !_currentStateProxyToCore.Value)// Different from initial value?
                        {
                            connectionState.StateChangeProxyToCore = ConnectionStateChange.Connected;
                            connectionState.StateChangeProxyToCoreDetectedUTC = DateTime.UtcNow;
                        }
                    }

                    _currentStateProxyToCore = isProxyToCoreConnected;
                }


                try
                {
                    adapterState = GetProxy().CheckConnectionState(new CheckConnectionStateRequest { ForceUpdateCoreConnectionState = forceUpdateCoreConnectionState });

                    // Store OIB adapters process id, so in case setup center disconnects/reconnects we know it
                    // Could be that a new adapter registered.
                    _scAdapterProcessId = adapterState.SetupCenterAdapterProcessId;

                    connectionState.CurrentlyConnectedServiceToApplication = adapterState.IsAdapterConnectedToSC;
                    connectionState.CurrentlyConnectedServiceToCore = adapterState.IsAdapterConnectedToCore;
                    // Getting an answer at all is the Proxy-to-Service reading; the two
                    // service-side flags are the adapter's own view of its links.
                    connectionState.CurrentlyConnectedProxyToService = true;
                }
                catch (Exception ex)
                {
                    Logger.DoLog(Logger.LogLevel.Debug, "SetupCenter GetProxy().CheckConnectionState() returned exception: " + ex);
                    // When the service cannot be reached, the two service-side flags stay null.
                    // The blocks below then keep their cached values instead of treating them as
                    // disconnected.
                    connectionState.CurrentlyConnectedProxyToService = false;
                }


                if (!connectionState.CurrentlyConnectedProxyToService.Value) // Disconnected
                {
                    if (!_currentStateProxyToService.HasValue || _currentStateProxyToService.Value) // Initial call or changed?
                    {
                        connectionState.StateChangeProxyToService = ConnectionStateChange.Disconnected;
                        connectionState.StateChangeProxyToServiceDetectedUTC = DateTime.UtcNow;
                    }
                }
                else // Connected
                {
                    if (_currentStateProxyToService.HasValue && !_currentStateProxyToService.Value) // Different from initial value?
                    {
                        connectionState.StateChangeProxyToService = ConnectionStateChange.Connected;
                        connectionState.StateChangeProxyToServiceDetectedUTC = DateTime.UtcNow;
                    }
                }

                _currentStateProxyToService = connectionState.CurrentlyConnectedProxyToService;


                // Only a reading that came from the adapter updates these two states. Their change
                // times come from the adapter's report, while the proxy-side change times use the
                // local clock.
                if (connectionState.CurrentlyConnectedServiceToApplication.HasValue)
                {
                    if (!connectionState.CurrentlyConnectedServiceToApplication.Value) // Disconnected
                    {
                        if (!_currentStateServiceToApplication.HasValue || _currentStateServiceToApplication.Value) // Initial call or changed?
                        {
                            connectionState.StateChangeServiceToApplication = ConnectionStateChange.Disconnected;
                            if (adapterState != null)
                                connectionState.StateChangeServiceToApplicationDetectedUTC = adapterState.AdapterToSCStateChangeDetected;
                        }
                    }
                    else // Connected
                    {
                        if (_currentStateServiceToApplication.HasValue && !_currentStateServiceToApplication.Value) // Different from initial value?
                        {
                            connectionState.StateChangeServiceToApplication = ConnectionStateChange.Connected;
                            if (adapterState != null)
                                connectionState.StateChangeServiceToApplicationDetectedUTC = adapterState.AdapterToSCStateChangeDetected;
                        }
                    }

                    _currentStateServiceToApplication = connectionState.CurrentlyConnectedServiceToApplication;
                }


                if (connectionState.CurrentlyConnectedServiceToCore.HasValue)
                {
                    if (!connectionState.CurrentlyConnectedServiceToCore.Value) // Disconnected
                    {
                        if (!_currentStateServiceToCore.HasValue || _currentStateServiceToCore.Value) // Initial call or changed?
                        {
                            connectionState.StateChangeServiceToCore = ConnectionStateChange.Disconnected;
                            if (adapterState != null)
                                connectionState.StateChangeServiceToCoreDetectedUTC = adapterState.AdapterToCoreStateChangeDetected;
                        }
                    }
                    else // Connected
                    {
                        if (_currentStateServiceToCore.HasValue && !_currentStateServiceToCore.Value) // Different from initial value?
                        {
                            connectionState.StateChangeServiceToCore = ConnectionStateChange.Connected;
                            if (adapterState != null)
                                connectionState.StateChangeServiceToCoreDetectedUTC = adapterState.AdapterToCoreStateChangeDetected;
                        }
                    }

                    _currentStateServiceToCore = connectionState.CurrentlyConnectedServiceToCore;
                }

                // This is the cached value. When no Core name is known it repeats the last result
                // of a subscribe or an earlier ping, or null if there was none.
                connectionState.CurrentlyConnectedProxyToCore = _currentStateProxyToCore;
            }

            Logger.DoLog("GetConnectionStateDetails() finished, returning {0}", connectionState);

            return connectionState;
        }

        /// <summary>
        /// Gets the active setup ids and active recipe ids for a list of machines.
        /// Additional the machines lineConfigFileArchiveGuid and lineConfigFileArchiveName are returned.
        /// This method does not return the machine ids for machines where the necessary circuitboard data is missing.
        /// To receive informations about missing parameters use <see cref="FieldCheckSummary.OIB0081_MACHINE_INCOMPLETE_FOR_GET_ACTIVE_SETUP_AND_RECIPE"/>
        /// Raises a <see cref="TimeoutException"/> if connection to the web service
        /// cannot be established or timeout between exceeds the current timeout
        /// settings.
        /// </summary>      
        /// <param name="machineIds">a list of machine Ids.</param>
        /// <returns>
        /// <see cref="GetActiveSetupAndRecipeResponse"/>
        /// </returns>
        /// <exception cref="TimeoutException">
        /// </exception>
        public GetActiveSetupAndRecipeResponse GetActiveSetupAndRecipe(List<string> machineIds)
        {
            CheckDisposed();

            try
            {
                return GetProxy().GetActiveSetupAndRecipe(machineIds);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetActiveSetupAndRecipe(List<string> machineIds)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns for each machine the current ComponentLevelIndicatorThresholds.
        /// </summary>
        /// <param name="machineIds">List of machines to get the states from</param>
        /// <returns>
        /// List of results containing the machineId, the result state and for valid requests the ComponentLevelIndicatorThresholds
        /// </returns>
        [Obsolete("Please use the GetConfiguration() method for SetupCenter >= 8.1")]
        public GetComponentLevelIndicatorThresholdsResponse GetComponentLevelIndicatorThresholds(List<string> machineIds)
        {
            CheckDisposed();
            try
            {
                return GetProxy().GetComponentLevelIndicatorThresholds(machineIds);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetComponentLevelIndicatorThresholds(List<string> machineIds)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        ///  Gets the current printer consumables for the given lines.
        /// </summary>
        /// <param name="machineIds">List of machines to get the states from</param>
        /// <returns>
        /// Returns a list of the latest printer consumables, if the adapter has successfully recieved the consumables otherwise a failure message.
        /// </returns>
        public GetPrinterConsumablesResponse GetPrinterConsumables(List<string> machineIds)
        {
            CheckDisposed();
            try
            {
                return GetProxy().GetPrinterConsumables(machineIds);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetPrinterConsumables(List<string> machineIds)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns for each machine the current PrinterDeviceState.
        /// </summary>
        /// <param name="machineIds">List of machines to get the states from</param>
        /// <returns>
        /// List of results containing the machineId, the result state and for valid requests the PrinterDeviceState
        /// </returns>
        [Obsolete]
        public GetPrinterDeviceStateResponse GetPrinterDeviceState(List<string> machineIds)
        {
            CheckDisposed();
            try
            {
                return GetProxy().GetPrinterDeviceState(machineIds);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetPrinterDeviceState(List<string> machineIds)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }




        /// <summary>
        /// Unverifies the current printer material on this the adapter.
        /// the print manager needs to verify the stencil on the adapter level, if he wants to begin a print process.
        /// </summary>
        /// <param name="request">Describes the unverification</param>
        /// <returns>
        /// result state and error description if failed.
        /// </returns>
        public UnverifyPrinterMaterialResponse UnverifyPrinterMaterial(UnverifyPrinterMaterialRequest request)
        {
            CheckDisposed();
            try
            {
                return GetProxy().UnverifyPrinterMaterial(request);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in UnverifyPrinterMaterial(UnverifyPrinterMaterialRequest request)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Unverifies the current printer tool on this the adapter.
        /// the print manager needs to verify the current printer tool on the adapter, if he want to begin a print process.
        /// </summary>
        /// <param name="request">Describes the unverification</param>
        /// <returns>result state and error description if failed.</returns>
        public UnverifyPrinterToolResponse UnverifyPrinterTool(UnverifyPrinterToolRequest request)
        {
            CheckDisposed();
            try
            {
                return GetProxy().UnverifyPrinterTool(request);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in UnverifyPrinterTool(UnverifyPrinterToolRequest request)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Get printer capabilities of the adapters.
        /// </summary>
        /// <param name="request">Describes the capabilities</param>
        /// <returns>result state and capabilities if successful.</returns>
        public GetPrinterCapabilitiesResponse GetPrinterCapabilities(GetPrinterCapabilitiesRequest request)
        {
            CheckDisposed();
            try
            {
                return GetProxy().GetPrinterCapabilities(request);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in GetPrinterCapabilities(GetPrinterCapabilitiesRequest request)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Locks online feeders on modular machine system like the P&P machines, without using the maintain functions on the machines.
        /// The locking is based on the functionality of the packaging unit class. The lock on the PU is automatically reset as soon
        /// 
        /// as such a PU is set or removed from the setup.
        /// 
        /// If coders are released / locked in a machine module at the time of module removal locking information is lost. 
        /// Since the feeders could be moved to another module or even another machine. 
        /// If locking is not possible on the current machine during maintenance, it can be moved to another (external) machine. 
        /// On the new machine locking option can be used there.
        /// 
        /// Once locked, a feeder cannot be picked up (and therefore also varied) so the action would return a WARNING "Nothing varied."
        /// 
        /// The feeder locks are stored within the SetupCenter database and can be retrieved from there by a print client.
        /// </summary>
        /// <param name="request">Describes the lock operation.</param>
        /// <returns>
        /// LockOnlineFeedersResponse for the request.
        /// Where Locked is a subset of the requested PU which have been locked.
        /// AlreadyLocked is a subset of the requested PU which have also been requested or locked.
        /// NotLocked is a subset of the requested PU which have been not been locked per operation.
        /// </returns>
        public LockOnlineFeedersResponse LockOnlineFeeders(LockOnlineFeedersRequest request)
        {
            CheckDisposed();
            try
            {
                return GetProxy().LockOnlineFeeders(request);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in LockOnlineFeeders(LockOnlineFeedersRequest request)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Unlocks online feeders which are locked before.
        /// </summary>
        /// <param name="request">Request details.</param>
        /// <returns>
        /// UnlockOnlineFeedersResponse for the request.
        /// Where Unlocked is a subset of the requested PU which have been unlocked.
        /// AlreadyUnLocked is a subset of the requested PU those are still not locked.
        /// NotUnlocked is a subset of the requested PU which have been not been unlocked per operation.
        /// </returns>
        public UnlockOnlineFeedersResponse UnlockOnlineFeeders(UnlockOnlineFeedersRequest request)
        {
            CheckDisposed();
            try
            {
                return GetProxy().UnlockOnlineFeeders(request);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in UnlockOnlineFeeders(UnlockOnlineFeedersRequest request)  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        #endregion

        #region ToString

        /// <summary>
        /// Creates a printable versions of the proxy as string.
        /// </summary>
        /// <returns>
        /// The printable version of this instance.
        /// </returns>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // A getter that throws ends the text at that point; the part built so far is returned
            // rather than an exception.
            try
            {
                stringBuilder.AppendFormatSafe("AdapterEndpoint: {0}, ", EndpointAddress);
                stringBuilder.AppendFormatSafe("AdapterProcessId: {0}, ", _scAdapterProcessId);

                stringBuilder.AppendFormatSafe("OIBCoreComputerName: {0}, ", OIBCoreComputerName);
                stringBuilder.AppendFormatSafe("SubscriptionTimeout: {0}, ", SubscriptionTimeout);

                stringBuilder.AppendFormatSafe("SubscriptionId: {0}, ", SubscriptionId?.Value);
                stringBuilder.AppendFormatSafe("CallbackAddress: {0}, ", CallbackAddress);

                stringBuilder.AppendFormatSafe("OIBCorePort: {0}, ", OIBCorePort);
                stringBuilder.AppendFormatSafe("UseCoreTcpEndpoint: {0}, ", UseCoreTcpEndpoint);

                stringBuilder.AppendFormatSafe("CurrentStateProxyToService: {0}, ", _currentStateProxyToService);

                stringBuilder.AppendFormatSafe("CurrentStateServiceToApplication: {0}, ", _currentStateServiceToApplication);

                stringBuilder.AppendFormatSafe("CurrentStateServiceToCore: {0}, ", _currentStateServiceToCore);

                stringBuilder.AppendFormatSafe("CurrentStateProxyToCore: {0}", _currentStateProxyToCore);
            }
            catch (Exception)
            { }


            return stringBuilder.ToString();
        }

        #endregion

        #region Disposable Implementation

        private bool _disposed;


        /// <summary>
        /// Deallocate all resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }


        /// <summary>
        /// Dispose member data.
        /// Notice that closing this client does not mean that closing the Core also.
        /// </summary>
        /// <param name="bDisposing"></param>
        private void Dispose(bool bDisposing)
        {
            Logger.DoLog(Logger.LogLevel.Debug, "Dispose({0}) called", bDisposing);
            // A second call returns at once, so Dispose and the finalizer do not repeat the
            // cleanup.
            if (_disposed) return;
            try
            {
                // The timers are stopped first, so no renewal or connection check runs while the
                // subscription is being removed. Each one is disabled, unhooked, disposed and set
                // to null, and the Elapsed handlers test that field before re-enabling.
                if (_subscriptionTimer != null)
                {
                    _subscriptionTimer.Enabled = false;
                    _subscriptionTimer.Elapsed -= m_subscriptionTimer_Elapsed;
                    _subscriptionTimer.Dispose();
                    _subscriptionTimer = null;
                }

                if (_checkConnectionStateTimer != null)
                {
                    _checkConnectionStateTimer.Enabled = false;
                    _checkConnectionStateTimer.Elapsed -= CheckConnectionStateTimerOnElapsed;
                    _checkConnectionStateTimer.Dispose();
                    _checkConnectionStateTimer = null;
                }

                // Only a non-permanent subscription is removed at the Core. A permanent one stays
                // registered after this proxy is gone; only its callback host is closed here.
                if (_nonPermanentSubscribtion)
                {
                    InternalUnsubscribeFromCoreEvents();
                }
                else
                {
                    EndpointHelper.CloseCommunicationObject(_setupCenterNotifyReceiver, TimeSpan.FromSeconds(2));
                    _setupCenterNotifyReceiver = null;
                }
            }
            catch (CommunicationException exception)
            {
                Logger.DoLog("During Unsubscribe got communication exception: " + exception, Logger.LogLevel.Exception);
            }
            catch (Exception exception)
            {
                Logger.DoLog("During Unsubscribe got exception: " + exception, Logger.LogLevel.Exception);
            }

            // The service channel and the factory are released even when unsubscribing failed,
            // because the catch blocks above only log.
            RelaseProxy(); 

            if (_factory != null)
            {
                _factory.Close();
                _factory = null;
            }

            _disposed = true;

            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            if (bDisposing) GC.SuppressFinalize(this);
        }

        private void RelaseProxy()
        {
            // Closes the cached service channel and clears the field, so the next GetProxy builds
            // a new one from the current factory.
            if (_proxy != null)
            {
                Common.Utilities.EndpointHelper.CloseChannel(_proxy);
                _proxy = null;
            }
        }

        #endregion

        #region IConfigure Members


        /// <summary>
        /// Changes the existing configuration.
        /// </summary>      
        /// <returns>
        /// None.
        /// </returns>
        public void ConfigureByEndpoint(string strEndpoint, string strBinding)
        {
            CheckDisposed();

            try
            {
                // The cached channel is released before the factory is replaced, so the next call
                // builds its channel from the new factory, and the previous factory is closed.
                // Failures below are logged and passed on to the caller.
                RelaseProxy();
                System.ServiceModel.Channels.Binding binding = EndpointHelper.CreateBindingFromEndpointString(strEndpoint, strBinding);
                var previousFactory = _factory;
                _factory = new ChannelFactory<ISiplaceSetupCenter>(binding, strEndpoint);
                EndpointHelper.CloseCommunicationObject(previousFactory, null);
                Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);

                CheckForSubscriptionFromConfig();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in ConfigureByEndpoint  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// Changes the existing configuration.
        /// </summary>      
        /// <returns>
        /// None.
        /// </returns>
        public void ConfigureByConfiguration(string strEndpoinConfigurationName)
        {
            CheckDisposed();

            try
            {
                RelaseProxy();
                var previousFactory = _factory;
                _factory = new ChannelFactory<ISiplaceSetupCenter>(strEndpoinConfigurationName);
                EndpointHelper.CloseCommunicationObject(previousFactory, null);
                Common.Utilities.EndpointHelper.AddWellKnownApplicationBehavior(_factory.Endpoint);

                CheckForSubscriptionFromConfig();
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in ConfigureByConfiguration  ", Logger.LogLevel.Exception, ex);
                throw;
            }
        }

        #endregion

        #region Subscribe Methods

        /// <summary>
        /// Subscribes to the events by using the Core's computer name.
        /// </summary>
        /// <param name="coreComputerName">The name of the machine where the Core has been started.</param>
        /// <returns>
        /// Returns true if subscribe was successful, false, if not.
        /// </returns>
        public bool SubscribeToCoreEvents(string coreComputerName)
        {
            Logger.DoLog("SubscribeToCoreEvents({0}) called", coreComputerName);
            CheckDisposed();
            // This overload keeps the callback address built earlier and changes only the Core
            // name. Any existing subscription is removed, then one is found or made again.
            _oibCoreComputerName = coreComputerName;

            bool result = InternalSubscribeToCoreEvents();
            Logger.DoLog("SubscribeToCoreEvents({0}) finished, returning {1}", coreComputerName, result);
            return result;
        }

        /// <summary>
        /// Subscribes to the events by using the Core's computer name.
        /// The name of the callback is provided.
        /// </summary>
        /// <param name="coreComputerName">The name of the machine where the Core has been started.</param>
        /// <param name="strCallbackName">Name of the callback of the proxy</param>
        /// <returns>
        /// Returns true if subscribe was successful, false, if not.
        /// </returns>
        public bool SubscribeToCoreEvents(string coreComputerName, string strCallbackName)
        {
            Logger.DoLog("SubscribeToCoreEvents({0}, {1}) called", coreComputerName, strCallbackName);
            CheckDisposed();

            _oibCoreComputerName = coreComputerName;
            _callbackName = strCallbackName;
            // The callback name is stored before BuildCallBackUri because the address is built
            // from these fields.
            BuildCallBackUri();

            bool result = InternalSubscribeToCoreEvents();

            Logger.DoLog("SubscribeToCoreEvents({0}, {1}) finished, returning {2}", coreComputerName, strCallbackName, result);
            return result;
        }

        /// <summary>
        /// Subscribes to the events by using the Core's computer name.
        /// The name of the callback is provided.
        /// </summary>
        /// <param name="coreComputerName">The name of the machine where the Core has been started.</param>
        /// <param name="strCallbackName">Name of the callback of the proxy</param>
        /// <param name="bNonPermanentSubscribtion">Indicates if the subscription is permanent or not. Default is non permanent</param>
        /// <returns>
        /// Returns true if subscribe was successful, false, if not.
        /// </returns>
        public bool SubscribeToCoreEvents(string coreComputerName, string strCallbackName, bool bNonPermanentSubscribtion)
        {
            Logger.DoLog("SubscribeToCoreEvents({0}, {1}, {2}) called", coreComputerName, strCallbackName, bNonPermanentSubscribtion);
            CheckDisposed();

            _oibCoreComputerName = coreComputerName;
            _callbackName = strCallbackName;
            _nonPermanentSubscribtion = bNonPermanentSubscribtion;
            BuildCallBackUri();

            bool result = InternalSubscribeToCoreEvents();

            Logger.DoLog("SubscribeToCoreEvents({0}, {1}, {2}) finished, returning {3}", coreComputerName, strCallbackName, bNonPermanentSubscribtion, result);
            return result;
        }

        /// <summary>
        /// Subscribes to the events by using the Core's computer name.
        /// The port number of the machine where the callback services will be hosted is provided.
        /// </summary>
        /// <param name="coreComputerName">The name of the machine where the Core has been started.</param>
        /// <param name="strCallbackName">Name of the callback of the proxy</param>
        /// <param name="nPortNumber">The port number of the machine where the callback services will be hosted</param>
        /// <returns>
        /// Returns true if subscribe was successful, false, if not.
        /// </returns>
        public bool SubscribeToCoreEvents(string coreComputerName, string strCallbackName, int nPortNumber)
        {
            Logger.DoLog("SubscribeToCoreEvents({0}, {1}, {2}) called", coreComputerName, strCallbackName, nPortNumber);
            CheckDisposed();

            _oibCoreComputerName = coreComputerName;
            _callbackName = strCallbackName;
            _callbackPort = nPortNumber;
            BuildCallBackUri();

            bool result = InternalSubscribeToCoreEvents();

            Logger.DoLog("SubscribeToCoreEvents({0}, {1}, {2}) finished, returning {3}", coreComputerName, strCallbackName, nPortNumber, result);
            return result;
        }

        /// <summary>
        /// Subscribes to the events by using the Core's computer name.
        /// The name of the callback is provided.
        /// </summary>
        /// <param name="coreComputerName">The name of the machine where the Core has been started.</param>
        /// <param name="strCallbackName">Name of the callback of the proxy</param>
        /// <param name="callbackPort">The port number of the machine where the callback services will be hosted</param>
        /// <param name="bNonPermanentSubscribtion">Indicates if the subscription is permanent or not. Default is non permanent</param>
        /// <returns>
        /// Returns true if subscribe was successful, false, if not.
        /// </returns>
        public bool SubscribeToCoreEvents(string coreComputerName, string strCallbackName, int callbackPortNumber, bool bNonPermanentSubscribtion)
        {
            Logger.DoLog("SubscribeToCoreEvents({0}, {1}, {2}, {3}) called", coreComputerName, strCallbackName, callbackPortNumber, bNonPermanentSubscribtion);
            CheckDisposed();

            _callbackName = strCallbackName;
            _callbackPort = callbackPortNumber;
            BuildCallBackUri();
            _nonPermanentSubscribtion = bNonPermanentSubscribtion;
            _oibCoreComputerName = coreComputerName;

            bool result = InternalSubscribeToCoreEvents();
            Logger.DoLog("SubscribeToCoreEvents({0}, {1}, {2}, {3}) finished, returning {4}", coreComputerName, strCallbackName, callbackPortNumber, bNonPermanentSubscribtion, result);
            return result;
        }


        /// <summary>
        /// Subscribes to the events by using the Core's computer name.
        /// The name of the callback is provided.
        /// </summary>
        /// <param name="corePortNumber">The port number to reach the covre.</param>
        /// <param name="useCoreTcpPort">Indiates if core should be reached by tpc or http.</param>
        /// <param name="callbackPortNumber">The port number of the machine where the callback services will be hosted</param>
        /// <param name="useCallbackTcpPort">Indicates if callback should be provided via tpc or http.</param>
        /// <param name="coreComputerName">The name of the machine where the Core has been started.</param>
        /// <returns>
        /// Returns true if subscribe was successful, false, if not.
        /// </returns>
        public bool SubscribeToCoreEventsExtended(
            string coreComputerName, 
            int corePortNumber,
            bool useCoreTcpPort,
            int callbackPortNumber, 
            bool useCallbackTcpPort)
        {
            Logger.DoLog("SubscribeToCoreEventsExtended({0}, {1}, {2}, {3}, {4}) called", coreComputerName, corePortNumber,useCoreTcpPort,  callbackPortNumber, useCallbackTcpPort);
            CheckDisposed();
            _oibCorePort = corePortNumber;
            _useCoreTcpEndpoint = useCoreTcpPort;
            _callbackPort = callbackPortNumber;
            _useCallbackTcpEndpoint = useCallbackTcpPort;

            _oibCoreComputerName = coreComputerName;
            BuildCallBackUri();

            bool result = InternalSubscribeToCoreEvents();
            Logger.DoLog("SubscribeToCoreEventsExtended({0}, {1}, {2}, {3}, {4}) finished, returning {5}", coreComputerName, corePortNumber, useCoreTcpPort, callbackPortNumber, useCallbackTcpPort, result);
            return result;
        }

        /// <summary>
        /// Subscribes to the events by using the Core's computer name.
        /// The name of the callback is provided.
        /// </summary>
        /// <param name="corePortNumber">The port number to reach the covre.</param>
        /// <param name="useCoreTcpPort">Indiates if core should be reached by tpc or http.</param>
        /// <param name="coreComputerName">The name of the machine where the Core has been started.</param>
        /// <param name="strCallbackName">Name of the callback of the proxy</param>
        /// <param name="callbackPortNumber">The port number of the machine where the callback services will be hosted</param>
        /// <param name="useCallbackTcpPort">Indicates if callback should be provided via tpc or http.</param>
        /// <returns>
        /// Returns true if subscribe was successful, false, if not.
        /// </returns>
        public bool SubscribeToCoreEventsExtended(
            string coreComputerName,
            int corePortNumber,
            bool useCoreTcpPort,
            string strCallbackName, 
            int callbackPortNumber, 
            bool useCallbackTcpPort)
        {
            Logger.DoLog("SubscribeToCoreEventsExtended({0}, {1}, {2}, {3}, {4}, {5}) called", coreComputerName, corePortNumber, useCoreTcpPort,  strCallbackName, callbackPortNumber, useCallbackTcpPort);
            CheckDisposed();
            
            _callbackPort = callbackPortNumber;
            _useCallbackTcpEndpoint = useCallbackTcpPort;
            _oibCoreComputerName = coreComputerName;
            _oibCorePort = corePortNumber;
            _useCoreTcpEndpoint = useCoreTcpPort;

            _callbackName = strCallbackName;
            BuildCallBackUri();

            bool result = InternalSubscribeToCoreEvents();

            Logger.DoLog("SubscribeToCoreEventsExtended({0}, {1}, {2}, {3}, {4}, {5}) finished, returning {6}", coreComputerName, corePortNumber, useCoreTcpPort, strCallbackName, callbackPortNumber, useCallbackTcpPort, result);
            return result;
        }


        /// <summary>
        /// Subscribes to the events by using the Core's computer name.
        /// The name of the callback is provided.
        /// </summary>
        /// <param name="corePortNumber">The port number to reach the covre.</param>
        /// <param name="useCoreTcpPort">Indiates if core should be reached by tpc or http.</param>
        /// <param name="coreComputerName">The name of the machine where the Core has been started.</param>
        /// <param name="strCallbackName">Name of the callback of the proxy</param>
        /// <param name="callbackPortNumber">The port number of the machine where the callback services will be hosted</param>
        /// <param name="useCallbackTcpPort">Indicates if callback should be provided via tpc or http.</param>
        /// <param name="bNonPermanentSubscribtion">Indicates if the subscription is permanent or not. Default is non permanent</param>
        /// <returns>
        /// Returns true if subscribe was successful, false, if not.
        /// </returns>
        public bool SubscribeToCoreEventsExtended(
            string coreComputerName,
            int corePortNumber,
            bool useCoreTcpPort,
            string strCallbackName, 
            int callbackPortNumber, 
            bool useCallbackTcpPort, 
            bool bNonPermanentSubscribtion)
        {
            Logger.DoLog("SubscribeToCoreEventsExtended({0}, {1}, {2}, {3}, {4}, {5}, {6}) called", coreComputerName, corePortNumber, useCoreTcpPort, strCallbackName, callbackPortNumber, useCallbackTcpPort, bNonPermanentSubscribtion);
            CheckDisposed();

            _oibCorePort= corePortNumber;
            _useCoreTcpEndpoint = useCoreTcpPort;

            _oibCoreComputerName = coreComputerName;
            _callbackPort = callbackPortNumber;
            _useCallbackTcpEndpoint = useCallbackTcpPort;
            _callbackName = strCallbackName;
            _nonPermanentSubscribtion = bNonPermanentSubscribtion;
            BuildCallBackUri();

            bool result = InternalSubscribeToCoreEvents();

            Logger.DoLog("SubscribeToCoreEventsExtended({0}, {1}, {2}, {3}, {4}, {5}, {6}) finished, returning {7}", coreComputerName, corePortNumber, useCoreTcpPort, strCallbackName, callbackPortNumber, useCallbackTcpPort, bNonPermanentSubscribtion, result);
            return result;
        }

        /// <summary>
        /// Subscribes to the events by using a SubscrptionDescription.
        /// </summary>
        /// <param name="description">SubcriptionDescription with connection details</param>
        /// <returns>Subscription details</returns>
        public SubscriptionDescription SubscribeToCoreEvents(SubscriptionDescription description)
        {
            // All connection, callback and filter settings are taken from the description before
            // the address is built. With SubscriptionIdString set, the subscription with that id
            // is looked up and renewed instead of searching by endpoint.
            _oibCorePort = description.CorePortNumber;
            _useCoreTcpEndpoint = description.UseCoreTcpPort;
            _oibCoreComputerName = description.CoreComputerName;

            _callbackPort = description.CallbackPortNumber;
            _useCallbackTcpEndpoint = description.UseCallbackTcpPort;
            _callbackName = description.CallbackName;

            _nonPermanentSubscribtion = description.NonPermanentSubscription;

            FilterDataType = description.FilterDataType;
            // The caller's list is kept by reference, so changing it later changes the filter
            // built on the next subscribe.
            FilterStrings = description.FilterStrings;
            FilterIsCaseInvariant = description.FilterIsCaseInvariant;

            BuildCallBackUri();

            // The boolean result is not needed here because failures surface as exceptions.
            InternalSubscribeToCoreEvents(description.SubscriptionIdString);
            // The id of the subscription actually in use is written back. The caller can store it
            // and pass it in again to resume the same subscription, even from a new callback
            // address.
            description.SubscriptionIdString = _subscription.Manager.Identifier.GuidString;
            return description;
        }

        /// <summary>
        /// Indicates if unsubscribe can be used. The PrinctManager will maintain his own subscriptions.
        /// The Core will give messages only once messages to SetupCenter even if the Core got more than one notification.
        /// So if the PrintManager subscribes on an AutomanticSource and the SetupCenter on the GlobalSource the 
        /// SetupCenter will get no messages if the PrintManager unsubscribes.
        /// </summary>
        public void UnsubscribeToCoreEvents()
        {
            Logger.DoLog("UnsubscribeToCoreEvents() called");
            // Removes the subscription at the Core whether it is permanent or not, and shuts down
            // the callback host and the renewal timer.
            InternalUnsubscribeFromCoreEvents();

            Logger.DoLog("UnsubscribeToCoreEvents() finished");
        }

        /// <summary>
        /// Returns null when no filter type is set or there are no filter values; callers then
        /// subscribe without a filter.
        /// </summary>
        internal XPathMessageFilter CreateXPathMessageFilter()
        {
            XPathMessageFilter xpathMessageFilter = null;
            if ((FilterDataType != FilterDataType.None) && (FilterStrings != null) && (FilterStrings.Count > 0))
            {
                xpathMessageFilter = CreateXPathMessageFilterDataInput(FilterDataType, FilterStrings, FilterIsCaseInvariant);
            }
            return xpathMessageFilter;
        }

        private static XPathMessageFilter CreateXPathMessageFilterDataInput(FilterDataType xPathFilterDataType, List<string> listValues, bool caseInvariant)
        {
            string filterExpression = CreateFilterExpression(listValues, caseInvariant);

            const string nameSpacePrefixData = "b";
            const string nameSpacePrefixMessage = "h";

            // The element name is the FilterDataType enum name. FactoryLocation is matched under
            // prefix h, the message namespace, and every other type under prefix b, the data
            // namespace. Both prefixes must stay in step with CreateXmlNamespaceManager. Example:
            // FactoryLocation with ["1"] gives //h:FactoryLocation[. = "1"].
            var xpathExpression = xPathFilterDataType == FilterDataType.FactoryLocation ?
                string.Format("//{0}:{1}[{2}]", nameSpacePrefixMessage, xPathFilterDataType, filterExpression) :
                string.Format("//{0}:{1}[{2}]", nameSpacePrefixData, xPathFilterDataType, filterExpression);

            return new XPathMessageFilter(xpathExpression, CreateXmlNamespaceManager());
        }

        /// <summary>
        /// Builds the XPath predicate from the filter values, joined with " or " so that a node
        /// matching any one value passes. Example without case invariance: ["L1", "L2"] gives . =
        /// "L1" or . = "L2".
        /// </summary>
        private static string CreateFilterExpression(List<string> filters, bool caseInvariant)
        {
            StringBuilder filters_str = new StringBuilder();

            for (var i = 0; i < filters.Count; i++)
            {
                if (i > 0)
                    filters_str.Append(" or ");

                string filter = filters[i];
                // XPath 1.0 has no lower-case function, so translate maps each letter of the
                // filter to lower case. Only the distinct characters are listed, and each
                // uppercase character sits at the same position as its lowercase one. Example:
                // "AbA" gives translate(., 'AB','ab')  = "aba", and a node "aBa" becomes "aba" and
                // matches. Characters that are not in the filter are left as they are.
                if (caseInvariant)
                {
                    // query by all possible characters
                    string filterLower = new string(filter.ToLower().Distinct().ToArray());
                    string filterUpper = filterLower.ToUpper();

                    filters_str.AppendFormat("translate(., {0},{1})  = {2}", ToXPathLiteral(filterUpper, '\''), ToXPathLiteral(filterLower, '\''), ToXPathLiteral(filter.ToLower(), '"'));
                }
                else
                {
                    filters_str.AppendFormat(". = {0}", ToXPathLiteral(filter, '"'));
                }
            }

            return filters_str.ToString();
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character. The value is wrapped in the
        /// requested quote, or in the other quote if it contains the requested one, or built with
        /// concat() if it contains both. Example: O'Hara"s becomes concat('O',"'",'Hara"s'). A null
        /// value gives an empty literal.
        /// </summary>
        private static string ToXPathLiteral(string value, char quote)
        {
            value = value ?? string.Empty;
            if (value.IndexOf(quote) < 0) return quote + value + quote;
            char other = quote == '"' ? '\'' : '"';
            if (value.IndexOf(other) < 0) return other + value + other;
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// The empty LineConfiguration is serialized only to get a document whose name table backs
        /// the namespace manager; its content is not used. The prefixes a, s, i, h and b are bound
        /// explicitly below.
        /// </summary>
        private static XmlNamespaceManager CreateXmlNamespaceManager()
        {
            string xmlMessages = ConvertToXml(new LineConfiguration());
            XmlTextReader reader = new XmlTextReader(xmlMessages, XmlNodeType.Document, null);
            XPathDocument doc = new XPathDocument(reader);
            var nav = doc.CreateNavigator();
            if (nav.NameTable != null)
            {
                var ns = new XmlNamespaceManager(nav.NameTable);
                ns.AddNamespace("a", "http://www.w3.org/2005/08/addressing");
                ns.AddNamespace("s", "http://www.w3.org/2003/05/soap-envelope");
                ns.AddNamespace("i", "http://www.w3.org/2001/XMLSchema-instance");
                ns.AddNamespace("h", "http://www.siplace.com/OIB/2008/05/SetupCenter/Contracts/Message");
                ns.AddNamespace("b", "http://www.siplace.com/OIB/2008/05/SetupCenter/Contracts/Data");
                return ns;
            }
            return null;
        }
        /// <summary>
        /// Seriailizes a SIPLACE object to XML.
        /// </summary>
        /// <typeparam name="T">SIPLACE object type.</typeparam>
        /// <param name="siplaceData"><c>SIPLACE data</c> object that to be serialized.</param>
        /// <returns><c>XML</c> string.</returns>
        private static string ConvertToXml<T>(T siplaceData)
        {
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
            using (var memStream = new System.IO.MemoryStream())
            {
                serializer.WriteObject(memStream, siplaceData);
                return Encoding.Default.GetString(memStream.ToArray());
            }
        }

        #endregion

        #region Private Methods

        private ISubscriptionManager GetSubscriptionManager()
        {
            var subscriptionManagerEndpointBuilder = new UriBuilder
            {
                Scheme = UseCoreTcpEndpoint ? "net.tcp" : Uri.UriSchemeHttp,
                Host = OIBCoreComputerName,
                Port = OIBCorePort,
                Path = "Cyretix.As.Oib.WS.Eventing.Services/SubscriptionManager"
            };

            var subscriptionManagerEndpoint = new EndpointAddress(subscriptionManagerEndpointBuilder.Uri, new System.ServiceModel.Channels.AddressHeader[0]);
            System.ServiceModel.Channels.Binding subscriptionManagerBinding = EndpointHelper.CreateBindingFromEndpointString(subscriptionManagerEndpoint.ToString(), false, false);

            return ChannelFactory<ISubscriptionManager>.CreateChannel(subscriptionManagerBinding, subscriptionManagerEndpoint);
        }

        private bool InternalSubscribeToCoreEvents(string existingIdentifier = null)
        {
            // A subscription already held by this instance is removed at the Core first, and its
            // renewal timer is disposed; a fresh timer is created below.
            if(_subscription!=null)
            {
                InternalUnsubscribeFromCoreEvents();
                Logger.DoLog("InternalSubscribeToCoreEvents:  calling InternalUnsubscribeFromCoreEvents due to pending subscription ", Logger.LogLevel.Warn);
            }

            // open callback service

            var callBackEndpoint = new EndpointAddress(new Uri(_callbackUri), new System.ServiceModel.Channels.AddressHeader[0]);

            // _callbackUri must already be built, by Initialize or by an overload that calls
            // BuildCallBackUri. The same address is used for the callback host and as NotifyTo in
            // the subscription.
            try
            {
                // The callback host is created when there is none: at the first subscribe, and again
                // after an unsubscribe closed it. It wraps a single
                // SiplaceSetupCenterNotify object that holds this proxy, so notifications arriving
                // at the callback address are raised as this object's events.
                if (_setupCenterNotifyReceiver == null)
                {
                    var siplaceSetupCenterNotify = new SiplaceSetupCenterNotify(this);
                    _setupCenterNotifyReceiver = new ServiceHost(siplaceSetupCenterNotify);


                    // use service description binding for callbacks
                    var callbackBinding = EndpointHelper.CreateBindingFromEndpointString(_callbackUri, null);

                    // The endpoint listens at exactly _callbackUri, the address the Core is told
                    // to notify.
                    _setupCenterNotifyReceiver.AddServiceEndpoint(typeof(ISiplaceSetupCenterNotifyNewDuplex), callbackBinding, _callbackUri);

                    EndpointHelper.ApplyDefaultBehaviors(_setupCenterNotifyReceiver.Description);

                    EndpointHelper.OpenServiceHost(_setupCenterNotifyReceiver, true);
                }
            }
            catch (AddressAlreadyInUseException ex)
            {
                // The callback address is already taken on this machine, for example by another
                // proxy with the same CallbackName and port. The exception is logged as a warning
                // and passed on to the caller.
                Logger.DoLog("AddressAlreadyInUseException in SubscribeToCoreEvents initiating the callback service endpoint" + ex.Message, Logger.LogLevel.Warn);
                throw;
            }
            catch (Exception ex)
            {
                Logger.DoLog("Exception in SubscribeToCoreEvents initiating the callback service endpoint" + ex.Message, Logger.LogLevel.Exception, ex);
                throw;
            }

            // The renewal timer fires at a third of the subscription lifetime, so one failed
            // renewal is followed by another attempt before the subscription expires. With the
            // default of six hours it fires every two hours (7,200,000 ms); with the one-hour
            // minimum it fires every twenty minutes. The period is fixed here, and a later change
            // of SubscriptionTimeout only changes the expiry that each renewal asks for.
            _subscriptionTimer = new Timer(s_subscriptionTimeout.TotalMilliseconds / 3);
            _subscriptionTimer.Elapsed += m_subscriptionTimer_Elapsed;

            // subscribe to core
            ISubscriptionManager proxy = null;
            try
            {
                proxy = GetSubscriptionManager();

                // A non-permanent subscription expires SubscriptionTimeout after now, in UTC; a
                // permanent one asks for DateTime.MaxValue.
                var subscribe = new Subscribe
                {
                    Delivery = new Delivery
                    {
                        DeliveryMode = "http://schemas.xmlsoap.org/ws/2004/08/eventing/DeliveryModes/PushWithAckUnreliable",
                        NotifyTo = callBackEndpoint
                    },
                    Expires = new Expires
                    {
                        Value = (_nonPermanentSubscribtion ? (DateTime.Now.Add(s_subscriptionTimeout)).ToUniversalTime() : DateTime.MaxValue.ToUniversalTime()),

                    }
                };

                SubscriptionDescriptor subscriptionDescriptor;
                // Without an identifier, the existing subscription is searched by callback
                // endpoint and topic. An address built with a fresh GUID (no CallbackName) never
                // matches an earlier run, so a new subscription is made. A fixed CallbackName and
                // port give the same address again, so the earlier subscription is found and
                // renewed.
                if (existingIdentifier == null)
                {
                    subscriptionDescriptor = new SubscriptionDescriptor
                    {
                        Endpoint = System.ServiceModel.EndpointAddressAugust2004.FromEndpointAddress(callBackEndpoint),
                        Topic = SubscriptionTopic
                    };
                }
                else
                {
                    // With an identifier, usually one handed back through
                    // SubscriptionDescription.SubscriptionIdString, the lookup is by id only. The
                    // subscription found may still point at an older callback address, which is
                    // dealt with further down.
                    subscriptionDescriptor = new SubscriptionDescriptor
                    {
                        Id = existingIdentifier,
                    };
                }

                // check if subscription allready exist
                var subscriptions = proxy.GetSubscriptions(subscriptionDescriptor);
                if (subscriptions.Count > 0)
                {
                    // Only the first match is used; any further matches for the same endpoint and
                    // topic are left untouched.
                    _subscription = subscriptions[0];

                    // renew subscription
                    var renew = new Renew
                    {
                        Expires = subscribe.Expires
                    };

                    // The renewal reuses the Expires of the prepared Subscribe. A permanent
                    // subscription therefore gets DateTime.MaxValue again, and a non-permanent one
                    // gets the normal lifetime. The subscription returned by Renew replaces the
                    // one found by the lookup.
                    var response = proxy.Renew(new RenewRequest
                    {
                        Identifier = _subscription.Manager.Identifier,
                        SubscriptionTopic = SubscriptionTopic,
                        Body = renew
                    });
                    _subscription = response.Body.Subscription;
                    Logger.DoLog(Logger.LogLevel.Debug, "SubscribeToCoreEvents renewed subscription: " + _subscription);


                    var updateRequest = new UpdateSubscriptionRequest
                    {
                        GuidString = _subscription.Manager.Identifier.GuidString,
                    };

                    bool updateSubscription = false;


                    if (existingIdentifier != null)
                    {
                        // The check runs only for a lookup by id, because a lookup by endpoint
                        // already guarantees a matching address. The comparison ignores letter
                        // case, so addresses that differ only in case do not trigger an update.
                        if (_subscription.Delivery.NotifyTo.ToString().ToLowerInvariant() != callBackEndpoint.ToString().ToLowerInvariant())
                        {
                            // This is for the case that the Service got killed while the SetupCenter is up.
                            // The Subscription got restored from database but the endpoint is not correct because
                            // the port of the ServiceHost has changed or is another machine.
                            updateSubscription = true;
                            updateRequest.EndpointAddress = System.ServiceModel.EndpointAddressAugust2004.FromEndpointAddress(callBackEndpoint);
                        }
                    }

                    // If filterDataType is set but not contained in restored subscription, or its
                    // values differ from the restored filter, update filter
                    if (FilterDataType != FilterDataType.None)
                    {
                        var xpathMessageFilter = CreateXPathMessageFilter();
                        // CreateXPathMessageFilter returns null when FilterStrings is null or
                        // empty, and the subscription then keeps the filter it has.
                        if (xpathMessageFilter != null && (_subscription.Filter == null || _subscription.Filter.XPath != xpathMessageFilter.XPath))
                        {
                            updateRequest.Filter = xpathMessageFilter;
                            updateSubscription = true;
                        }
                    }
                    // If filterDataType is not set but filter exist in subscription, update filter
                    else if (FilterDataType == FilterDataType.None && _subscription.Filter != null)
                    {
                        // ClearFilter removes the stored filter, so a proxy that now asks for no
                        // filter receives every notification of the topic again.
                        updateRequest.ClearFilter = true;
                        updateSubscription = true;
                    }

                    // All differences found above are sent to the Core in one UpdateSubscription
                    // call, and its result becomes the current subscription.
                    if (updateSubscription)
                    {
                        var updateSubscriptionResponse = proxy.UpdateSubscription( updateRequest);
                        _subscription = updateSubscriptionResponse.UpdatedSubscription;
                        Logger.DoLog(Logger.LogLevel.Debug, "SubscribeToCoreEvents updated subscription: " + _subscription);
                    }
                }
                else
                {
                    if (FilterDataType != FilterDataType.None)
                    {
                        var xpathMessageFilter = CreateXPathMessageFilter();
                        if (xpathMessageFilter != null)
                        {
                            // For a new subscription the filter travels with the Subscribe request
                            // itself, so no later update is needed.
                            subscribe.Filter = xpathMessageFilter;
                        }
                    }

                    var response = proxy.Subscribe(new SubscribeRequest(subscribe)
                    {
                        SubscriptionTopic = SubscriptionTopic
                    });

                    _subscription = response.Body.Subscription;
                }

                // Only a non-permanent subscription is renewed; a permanent one was requested with
                // DateTime.MaxValue as expiry. The timer is still created above for both cases, so
                // Dispose and unsubscribe handle it the same way.
                if (_nonPermanentSubscribtion)
                {
                    _subscriptionTimer.Enabled = true;
                }

                // A successful subscribe counts as a live Proxy-to-Core link. Because the cache is
                // now true, a later failing ping reports Disconnected, and a later successful ping
                // reports no change.
                _currentStateProxyToCore = true;
            }
            catch (CommunicationException exception)
            {
                Logger.DoLog("SubscribeToCoreEvents got communication exception: " + exception, Logger.LogLevel.Exception);
                throw;
            }
            catch (Exception exception)
            {
                Logger.DoLog("SubscribeToCoreEvents got exception: " + exception, Logger.LogLevel.Exception);
                throw;
            }
            finally
            {
                EndpointHelper.CloseChannel(proxy);
            }
            // subscription successful.

            return true;
        }

        private void InternalUnsubscribeFromCoreEvents()
        {
            ISubscriptionManager proxy = null;
            try
            {
                // Nothing is sent to the Core without a subscription, but the callback host and
                // the timer below are still shut down.
                if (_subscription != null)
                {
                    proxy = GetSubscriptionManager();

                    var endPointAddress = System.ServiceModel.EndpointAddressAugust2004.FromEndpointAddress(new EndpointAddress(new Uri(_callbackUri), new System.ServiceModel.Channels.AddressHeader[0]));
                    var unsubscribe = new UnsubscribeRequest(_subscription.Manager.Identifier, SubscriptionTopic, endPointAddress);

                    proxy.Unsubscribe(unsubscribe);
                    // Cleared only after the Core accepted the request. After a failure
                    // _subscription keeps its value, so the next subscribe tries the unsubscribe
                    // again.
                    _subscription = null;
                }
            }
            catch(Exception exception)
            {
                Logger.DoLog("InternalUnsubscribeFromCoreEvents got exception during remote call: " + exception, Logger.LogLevel.Exception);
            }
            finally
            {
                EndpointHelper.CloseChannel(proxy);
            }


            try
            {
                // The callback host is closed, with a two-second limit, whether or not the remote
                // unsubscribe worked.
                EndpointHelper.CloseCommunicationObject(_setupCenterNotifyReceiver, TimeSpan.FromSeconds(2));
                _setupCenterNotifyReceiver = null;
            }
            catch (Exception exception)
            {
                Logger.DoLog("InternalUnsubscribeFromCoreEvents got exception during shutdown of callback host: " + exception, Logger.LogLevel.Exception);
            }

            if (_subscriptionTimer != null)
            {
                _subscriptionTimer.Enabled = false;
                _subscriptionTimer.Elapsed -= m_subscriptionTimer_Elapsed;
                _subscriptionTimer.Dispose();
                _subscriptionTimer = null;
            }
        }



        private void CheckConnectionStateTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // The timer is switched off while a check runs and back on in the finally block. A
            // slow check therefore does not get a second one started on top of it, and the next
            // check begins one full interval after this one ends. Dispose sets the field to null,
            // so the finally block does not restart a disposed timer.
            if (_checkConnectionStateTimer != null)
                _checkConnectionStateTimer.Enabled = false;

            try
            {
                Logger.DoLog("CheckConnectionStateTimerOnElapsed started.");
                var args = GetConnectionStateDetails(_alwaysCheckCoreConnection);
                if (args.ShouldFireEvent)
                {
                    Logger.DoLog(Logger.LogLevel.Debug, "SetupCenter.CheckConnectionState(): {0} state has changed: {1}", this, args);
                    FireConnectionStateChangedEvent(args);
                }
            }
            catch (Exception ex)
            {
                Logger.DoLog("CheckConnectionStateTimerOnElapsed threw Exception.", Logger.LogLevel.Exception, ex);
            }
            finally
            {
                Logger.DoLog("CheckConnectionStateTimerOnElapsed finished, got ServiceToApplication: {0}, ServiceToCore: {1}, ProxyToService: {2}, ProxyToCore: {3}", _currentStateServiceToApplication, _currentStateServiceToCore, _currentStateProxyToService, _currentStateProxyToCore);

                if (_checkConnectionStateTimer != null)
                    _checkConnectionStateTimer.Enabled = true;
            }
        }


        private void m_subscriptionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Same pattern as the connection check: the timer is paused while renewing, retries
            // included, and restarted in the finally block. This also happens after the early
            // return below.
            if (_subscriptionTimer != null) 
                _subscriptionTimer.Enabled = false;

            try
            {
                Logger.DoLog("m_subscriptionTimer_Elapsed started, renewing subscription.", Logger.LogLevel.Trace);

                // The Core name is needed to reach the subscription manager; without one the tick
                // does nothing.
                if (string.IsNullOrEmpty(OIBCoreComputerName))
                {
                    Logger.DoLog("m_subscriptionTimer_Elapsed, no subscriptions enabled yet.", Logger.LogLevel.Trace);
                    return;
                }

                bool renewSucceeded = false;
                // retry is decremented before each attempt, so the loop makes at most five
                // attempts (retry 4, 3, 2, 1, 0) and sleeps one minute after each of the first
                // four failures. One tick can block its thread for about four minutes plus call
                // time before giving up until the next tick.
                int retry = 5;
                do
                {
                    retry--;
                    if (retry < 0)
                    {
                        break;
                    }
                    ISubscriptionManager proxy = null;
                    try
                    {
                        proxy = GetSubscriptionManager();
                        // Each renewal moves the expiry to SubscriptionTimeout after now, using
                        // the value current at this moment rather than the one used when
                        // subscribing.
                        var renew = new Renew
                        {
                            Expires = new Expires
                            {
                                Value = (DateTime.Now.Add(s_subscriptionTimeout)).ToUniversalTime()
                            }
                        };

                        // The identifier comes from the subscription stored when subscribing; the
                        // response of this renewal is not stored.
                        var request = new RenewRequest(_subscription.Manager.Identifier, renew, SubscriptionTopic);
                        proxy.Renew(request);

                        Logger.DoLog("m_subscriptionTimer_Elapsed renewed subscription for id: {0} with Expires: {1}", _subscription.Manager.Identifier.Value, renew.Expires.Value);
                        renewSucceeded = true;
                    }
                    catch (Exception ex)
                    {
                        if (retry > 0)
                        {
                            Logger.DoLog("m_subscriptionTimer_Elapsed threw Exception during renew. Retrying in one minute...", Logger.LogLevel.Warn, ex);
                            System.Threading.Thread.Sleep(60000);
                        }
                        else
                        {
                            Logger.DoLog("m_subscriptionTimer_Elapsed threw Exception during renew. Giving up retrying.", Logger.LogLevel.Exception, ex);
                        }
                    }
                    finally
                    {
                        EndpointHelper.CloseChannel(proxy);
                    }
                } while (!renewSucceeded);
            }
            catch (Exception ex)
            {
                Logger.DoLog("m_subscriptionTimer_Elapsed threw Exception.", Logger.LogLevel.Exception, ex);
            }
            finally
            {
                if (_subscriptionTimer != null) 
                    _subscriptionTimer.Enabled = true;

                Logger.DoLog("m_subscriptionTimer_Elapsed finished.", Logger.LogLevel.Trace);
            }
        }


        private ISiplaceSetupCenter GetProxy()
        {
            // _proxy is passed by reference so the helper can keep one channel across calls;
            // RelaseProxy clears it.
            return EndpointHelper.GetProxyToService(true, _factory, ref _proxy);
        }

        private void CheckDisposed()
        {
            if (_disposed) throw new ObjectDisposedException("SiplaceSetupCenter");
        }

        /// <summary>
        /// Builds the callback address, optionally subscribes to the Core
        /// and starts the connection state check.
        /// </summary>        
        private void Initialize(bool withSubscription=false)
        {
            Logger.DoLog("Initialize(withSubscription:{0}) called", withSubscription);

            // The order matters. The callback address must exist before subscribing, and the
            // connection timer starts last, so its first check already sees the Proxy-to-Core
            // state set by a successful subscription. Only the parameterless constructor passes
            // withSubscription = true.
            CheckForCallbackFromConfig();
            if (withSubscription)
            {
                CheckForSubscriptionFromConfig();
            }

            StartConnectionCheckTimer();
            Logger.DoLog("Initialize(withSubscription:{0}) finished", withSubscription);
        }

        /// <summary>
        /// Probes the service once with GetConfiguration. A SiplaceSetupCenterFault with ErrorCode
        /// 100100 becomes a LicenseException, which ends the constructor. Any other failure is only
        /// logged, so a proxy can still be built while the service is unreachable. The callback
        /// address is built in every case.
        /// </summary>
        private void CheckForCallbackFromConfig()
        {
            Logger.DoLog("CheckForCallbackFromConfig() called");

            try
            {
                GetProxy().GetConfiguration();
            }
            catch (FaultException<SiplaceSetupCenterFault> ex)
            {
                Logger.DoLog("CheckForCallbackFromConfig(): Exception in GetConfiguration  " + ex);
                if (ex.Detail.ErrorCode == 100100)
                {
                    throw new LicenseException(GetType(), this, ex.Detail.ExtendedMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.DoLog(Logger.LogLevel.Warn, "CheckForCallbackFromConfig(): Got Exception: " + ex);

            }
            BuildCallBackUri();
            Logger.DoLog("CheckForCallbackFromConfig() finished");
        }


        private void CheckForSubscriptionFromConfig()
        {

            Logger.DoLog("CheckForSubscriptionFromConfig() called");

            // Subscribes only when the application settings name a Core and this instance has no
            // subscription yet. The configured name then replaces any Core name stored on the
            // instance.
            if (!string.IsNullOrEmpty(ProxyEndpointHelper.OIBCoreName))
            {
                if (_subscription == null)
                {
                    // Exceptions from subscribing are not caught here. They abort the
                    // parameterless constructor, and in ConfigureByEndpoint and
                    // ConfigureByConfiguration they are logged and passed on.
                    SubscribeToCoreEvents(ProxyEndpointHelper.OIBCoreName);
                }
            }

            Logger.DoLog("CheckForSubscriptionFromConfig() finished");
        }

        private void BuildCallBackUri()
        {
            if (UseCallbackTcpEndpoint)
            {
                if (!string.IsNullOrEmpty(CallbackName))
                {
                    _callbackUri = "net.tcp://"
                        + Common.Utilities.EndpointHelper.MachineName + ":" + CallbackPort
                        + "/" + CallbackName;
                }
                else
                {
                    _callbackUri = "net.tcp://"
                        + Common.Utilities.EndpointHelper.MachineName + ":" + CallbackPort
                        + "/SiplaceSetupCenterNotify/" + System.Guid.NewGuid();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(CallbackName))
                {
                    _callbackUri = "http://"
                        + Common.Utilities.EndpointHelper.MachineName + ":" + CallbackPort
                        + "/" + CallbackName;
                }
                else
                {
                    _callbackUri = "http://"
                        + Common.Utilities.EndpointHelper.MachineName + ":" + CallbackPort
                        + "/SiplaceSetupCenterNotify/" + System.Guid.NewGuid();
                }
            }
        }

        private void StartConnectionCheckTimer()
        {
            _checkConnectionStateTimer.Elapsed += CheckConnectionStateTimerOnElapsed;
            _checkConnectionStateTimer.Interval = CheckConnectionStateFrequency;
            // This synchronous first check is also what starts the timer: the Elapsed handler
            // switches the timer back on in its finally block, and nothing else sets Enabled to
            // true. The first check runs on the constructing thread, so an unreachable service
            // holds up the constructor for as long as CheckConnectionState takes to fail.
            CheckConnectionStateTimerOnElapsed(null, null); // initial call to GetCurrentAliveState
        }

        internal void FireConnectionStateChangedEvent(ConnectionStateDetails args)
        {
            // Handler exceptions are caught and logged so they do not reach the timer thread or
            // the caller. A handler that throws stops the remaining handlers of the event, because
            // the multicast delegate is invoked in one call.
            try
            {
                if (ConnectionStateChanged != null)
                {
                    Logger.DoLog("FireConnectionStateChangedEvent({0}) calling callback.", args);
                    ConnectionStateChanged(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("ConnectionStateChanged callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireMessagesReceivedEvent(Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message.MessagesReceivedReportRequest request)
        {
            // As in every Fire method below, an exception thrown by a subscriber is logged and not
            // passed on, and it keeps later handlers of the same event from running.
            try
            {
                if (MessagesReceived != null)
                {
                    Logger.DoLog("FireMessagesReceivedEvent({0}) calling callback.", request);
                    MessagesReceived(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("MessagesReceived callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireFeederPlacedEvent(FeederPlacedReportRequest request)
        {
            try
            {
                if (FeederPlaced != null)
                {
                    Logger.DoLog("FireFeederPlacedEvent({0}) calling callback.", request);
                    FeederPlaced(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FeederPlaced callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireFeederRemovedEvent(FeederRemovedReportRequest request)
        {
            try
            {
                if (FeederRemoved != null)
                {
                    Logger.DoLog("FireFeederRemovedEvent({0}) calling callback.", request);
                    FeederRemoved(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FeederRemoved callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireNewSetupActiveEvent(NewSetupActiveReportRequest request)
        {
            try
            {
                if (NewSetupActive != null)
                {
                    Logger.DoLog("FireNewSetupActiveEvent({0}) calling callback.", request);
                    NewSetupActive(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("NewSetupActive callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePackagingQuantityChangedEvent(PackagingQuantityChangedReportRequest request)
        {
            try
            {
                if (PackagingQuantityChanged != null)
                {
                    Logger.DoLog("FirePackagingQuantityChangedEvent({0}) calling callback.", request);
                    PackagingQuantityChanged(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("PackagingQuantityChanged callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireSetupChangedEvent(SetupChangedReportRequest request)
        {
            try
            {
                if (SetupChanged != null)
                {
                    Logger.DoLog("FireSetupChangedEvent({0}) calling callback.", request);
                    SetupChanged(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("SetupChanged callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireMaterialReorderedEvent(MaterialReorderReportRequest request)
        {
            try
            {
                if (MaterialReordered != null)
                {
                    Logger.DoLog("FireMaterialReorderedEvent({0}) calling callback.", request);
                    MaterialReordered(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("MaterialReordered callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePackagingUnitConsumedEvent(PackagingUnitConsumedReportRequest request)
        {
            try
            {
                if (PackagingUnitConsumed != null)
                {
                    Logger.DoLog("FirePackagingUnitConsumedEvent({0}) calling callback.", request);
                    PackagingUnitConsumed(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("PackagingUnitConsumed callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireMaterialMovedEvent(MaterialMovedReportRequest request)
        {
            try
            {
                if (MaterialMoved != null)
                {
                    Logger.DoLog("FireMaterialMovedEvent({0}) calling callback.", request);
                    MaterialMoved(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("MaterialMoved callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireTablePlacedEvent(TablePlacedReportRequest request)
        {
            try
            {
                if (TablePlaced != null)
                {
                    Logger.DoLog("FireTablePlacedEvent({0}) calling callback.", request);
                    TablePlaced(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("TablePlaced callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireTableRemovedEvent(TableRemovedReportRequest request)
        {
            try
            {
                if (TableRemoved != null)
                {
                    Logger.DoLog("FireTableRemovedEvent({0}) calling callback.", request);
                    TableRemoved(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("TableRemoved callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePackagingUnitCreatedEvent(PackagingUnitCreatedReportRequest request)
        {
            try
            {
                if (PackagingUnitCreated != null)
                {
                    Logger.DoLog("FirePackagingUnitCreatedEvent({0}) calling callback.", request);
                    PackagingUnitCreated(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("PackagingUnitCreated callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePackagingUnitUpdatedEvent(PackagingUnitUpdatedReportRequest request)
        {
            try
            {
                if (PackagingUnitUpdated != null)
                {
                    Logger.DoLog("FirePackagingUnitUpdatedEvent({0}) calling callback.", request);
                    PackagingUnitUpdated(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("PackagingUnitUpdated callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePackagingUnitDeletedEvent(PackagingUnitDeletedReportRequest request)
        {
            try
            {
                if (PackagingUnitDeleted != null)
                {
                    Logger.DoLog("FirePackagingUnitDeletedEvent({0}) calling callback.", request);
                    PackagingUnitDeleted(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("PackagingUnitDeleted callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireLockStateChangedEvent(LockStateChangedReportRequest request)
        {
            try
            {
                if (LockStateChanged != null)
                {
                    Logger.DoLog("FireLockStateChangedEvent({0}) calling callback.", request);
                    LockStateChanged(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("LockStateChanged callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireSpliceChainSplitEvent(SpliceChainSplitReportRequest request)
        {
            try
            {
                if (SpliceChainSplit != null)
                {
                    Logger.DoLog("FireSpliceChainSplitEvent({0}) calling callback.", request);
                    SpliceChainSplit(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("SpliceChainSplit callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireInstantFeederPlacedEvent(FeederPlacedReportRequest request)
        {
            // InstantFeederPlaced carries the same FeederPlacedReportRequest type as FeederPlaced;
            // only the event raised differs.
            try
            {
                if (InstantFeederPlaced != null)
                {
                    Logger.DoLog("FireInstantFeederPlacedEvent({0}) calling callback.", request);
                    InstantFeederPlaced(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("InstantFeederPlaced callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireInstantFeederRemovedEvent(FeederRemovedReportRequest request)
        {
            try
            {
                if (InstantFeederRemoved != null)
                {
                    Logger.DoLog("FireInstantFeederRemovedEvent({0}) calling callback.", request);
                    InstantFeederRemoved(request);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("InstantFeederRemoved callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireNewRecipeActiveEvent(NewRecipeActiveReport args)
        {
            try
            {
                if (NewRecipeActive != null)
                {
                    Logger.DoLog("FireNewRecipeActiveEvent({0}) calling callback.", args);
                    NewRecipeActive(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("NewRecipeActive callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireComponentLevelIndicatorThresholdChangedEvent(ComponentLevelIndicatorThresholdChangedReport args)
        {
            try
            {
                if (ComponentLevelIndicatorThresholdChanged != null)
                {
                    Logger.DoLog("FireComponentLevelIndicatorThresholdChangedEvent({0}) calling callback.", args);
                    ComponentLevelIndicatorThresholdChanged(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("ComponentLevelIndicatorThresholdChanged callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePrinterConsumablesUpdatedEvent(Contracts.Data.PrinterConsumablesUpdatedReport args)
        {
            try
            {
                if (PrinterConsumablesUpdated != null)
                {
                    Logger.DoLog("FirePrinterConsumablesUpdatedEvent({0}) calling callback.", args);
                    PrinterConsumablesUpdated(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("PrinterConsumablesUpdated callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        [Obsolete]
        internal void FirePrinterDeviceStateChangedEvent(Contracts.Data.PrinterDeviceStateChangedReport args)
        {
            try
            {
                if (PrinterDeviceStateChanged != null)
                {
                    Logger.DoLog("FirePrinterDeviceStateChangeEvent({0}) calling callback.", args);
                    PrinterDeviceStateChanged(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("PrinterDeviceStateChanged callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePrinterRecipeVerifiedEvent(Contracts.Data.PrinterRecipeVerifiedReport args)
        {
            try
            {
                if (PrinterRecipeVerified != null)
                {
                    Logger.DoLog("FirePrinterRecipeVerifiedEvent({0}) calling callback.", args);
                    PrinterRecipeVerified(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FirePrinterRecipeVerifiedEvent callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FireConfigurationChangedEvent(Contracts.Data.ConfigurationChangedReport args)
        {
            try
            {
                if (ConfigurationChanged != null)
                {
                    Logger.DoLog("FireConfigurationChangedEvent({0}) calling callback.", args);
                    ConfigurationChanged(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FireConfigurationChangedEvent callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }


        internal void FirePrinterMaterialVerifiedEvent(Contracts.Data.PrinterMaterialVerifiedReport args)
        {
            try
            {
                if (PrinterMaterialVerified != null)
                {
                    Logger.DoLog("FirePrinterMaterialVerifiedEvent({0}) calling callback.", args);
                    PrinterMaterialVerified(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FirePrinterMaterialVerifiedEvent callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }


        internal void FirePrinterToolVerifiedEvent(Contracts.Data.PrinterToolVerifiedReport args)
        {
            try
            {
                if (PrinterToolVerified != null)
                {
                    Logger.DoLog("FirePrinterToolVerifiedEvent({0}) calling callback.", args);
                    PrinterToolVerified(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FirePrinterToolVerifiedEvent callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }


        internal void FirePrinterMaterialUnverifiedEvent(Contracts.Data.PrinterMaterialUnverifiedReport args)
        {
            try
            {
                if (PrinterMaterialUnverified != null)
                {
                    Logger.DoLog("FirePrinterMaterialUnverifiedEvent({0}) calling callback.", args);
                    PrinterMaterialUnverified(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FirePrinterMaterialUnverifiedEvent callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePrinterToolUnverifiedEvent(Contracts.Data.PrinterToolUnverifiedReport args)
        {
            try
            {
                if (PrinterToolUnverified != null)
                {
                    Logger.DoLog("FirePrinterToolUnverifiedEvent({0}) calling callback.", args);
                    PrinterToolUnverified(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FirePrinterToolUnverifiedEvent callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }


        internal void FirePrinterCoverOpenedEvent(Contracts.Data.PrinterCoverOpenedReport args)
        {
            try
            {
                if (PrinterCoverOpened != null)
                {
                    Logger.DoLog("FirePrinterCoverOpenedEvent({0}) calling callback.", args);
                    PrinterCoverOpened(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FirePrinterCoverOpenedEvent callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePrinterCoverClosedEvent(Contracts.Data.PrinterCoverClosedReport args)
        {
            try
            {
                if (PrinterCoverClosed != null)
                {
                    Logger.DoLog("FirePrinterCoverClosedEvent({0}) calling callback.", args);
                    PrinterCoverClosed(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FirePrinterCoverClosedEvent callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }

        internal void FirePrinterCapabilitiesChangedEvent(Contracts.Data.PrinterCapabilitiesChangedReport args)
        {
            try
            {
                if (PrinterCapabilitiesChanged != null)
                {
                    Logger.DoLog("FirePrinterCapabilitiesChangedEvent({0}) calling callback.", args);
                    PrinterCapabilitiesChanged(args);
                }
            }
            catch (Exception exception)
            {
                Logger.DoLog("FirePrinterCapabilitiesChangedEvent callback got exception: " + exception, Logger.LogLevel.Exception);
            }
        }



        #endregion
    }
}
