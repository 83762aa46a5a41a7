namespace Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data
{
    /// <summary>
    /// XML namespaces of the SetupCenter contracts. Data and Message are the ones the proxy's event filters
    /// bind to the prefixes "b" and "h".
    /// </summary>
    public static class Namespaces
    {
        /// <summary>Data contracts.</summary>
        public const string Data = "http://www.siplace.com/OIB/2008/05/SetupCenter/Contracts/Data";

        /// <summary>Message contracts.</summary>
        public const string Message = "http://www.siplace.com/OIB/2008/05/SetupCenter/Contracts/Message";

        /// <summary>Service contracts.</summary>
        public const string Service = "http://www.siplace.com/OIB/2008/05/SetupCenter/Contracts/Service";

        /// <summary>Fault contracts.</summary>
        public const string Faults = "http://www.siplace.com/OIB/2008/05/SetupCenter/Contracts/Faults";
    }
}
