namespace Cyretix.As.OIB.SiplaceSetupCenter.Proxy.Business.Types
{
    /// <summary>
    /// Specifies the verification type. Applies to
    /// <see cref="Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Interfaces.ISiplaceSetupCenter.FireInstantFeederPlacedEvents"/>
    /// </summary>
    public enum VerificationType
    {
        /// <summary>
        /// Offline verification
        /// </summary>
        Offline = 1,

        /// <summary>
        /// Online verification
        /// </summary>
        Online = 2,

        /// <summary>
        /// Online/Offline verification
        /// </summary>
        Both = 3,
    }
}

namespace Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Types
{
    /// <summary>
    /// Specifies how the connection state has changed.
    /// </summary>
    public enum ConnectionStateChange
    {
        /// <summary>
        /// The connection state has not changed
        /// </summary>
        NoChange = 0,

        /// <summary>
        /// The connection has been lost
        /// </summary>
        Disconnected = 1,

        /// <summary>
        /// The connection has been established
        /// </summary>
        Connected = 2,
    }
}
