namespace Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Faults
{
    using System.Runtime.Serialization;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;

    /// <summary>
    /// Fault of the SetupCenter service. ErrorCode 100100 means the adapter has no licence.
    /// </summary>
    [DataContract(Namespace = Namespaces.Faults)]
    public class SiplaceSetupCenterFault
    {
        /// <summary>The error.</summary>
        [DataMember]
        public int ErrorCode { get; set; }

        /// <summary>What went wrong.</summary>
        [DataMember]
        public string ExtendedMessage { get; set; }
    }
}
