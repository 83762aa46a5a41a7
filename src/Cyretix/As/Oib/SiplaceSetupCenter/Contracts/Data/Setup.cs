namespace Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// A packaging unit (reel, tray, stick) of components.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingUnit
    {
        /// <summary>Id of the unit.</summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>Name of the component it holds.</summary>
        [DataMember]
        public string ComponentName { get; set; }

        /// <summary>Number of components left.</summary>
        [DataMember]
        public int Quantity { get; set; }

        /// <summary>Where the unit is on a machine; null when it is not.</summary>
        [DataMember]
        public ComponentLocation ComponentLocation { get; set; }

        /// <summary>Whether the unit is locked.</summary>
        [DataMember]
        public bool Locked { get; set; }

        /// <summary>Why the unit is locked.</summary>
        [DataMember]
        public string LockReason { get; set; }

        /// <summary>Whether the unit is active at its location.</summary>
        [DataMember]
        public bool Active { get; set; }
    }

    /// <summary>
    /// A location on a placement machine: a feeder position of a table.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class ComponentLocation
    {
        /// <summary>Id of the machine.</summary>
        [DataMember]
        public string MachineId { get; set; }

        /// <summary>The position on the machine.</summary>
        [DataMember]
        public string Location { get; set; }
    }

    /// <summary>
    /// A packaging unit at a location.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingUnitLocation
    {
        /// <summary>The unit.</summary>
        [DataMember]
        public PackagingUnit PackagingUnit { get; set; }

        /// <summary>Its location.</summary>
        [DataMember]
        public ComponentLocation ComponentLocation { get; set; }
    }

    /// <summary>
    /// Result of an operation on one packaging unit. ErrorCode 0 is success.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingUnitResult
    {
        /// <summary>The unit as it is after the operation.</summary>
        [DataMember]
        public PackagingUnit PackagingUnit { get; set; }

        /// <summary>0, or the error.</summary>
        [DataMember]
        public int ErrorCode { get; set; }

        /// <summary>What happened.</summary>
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>
    /// Result of an operation on one location or of locating one unit. ErrorCode 0 is success.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class ComponentLocationResult
    {
        /// <summary>Id of the unit.</summary>
        [DataMember]
        public string PackagingUnitId { get; set; }

        /// <summary>The location.</summary>
        [DataMember]
        public ComponentLocation ComponentLocation { get; set; }

        /// <summary>0, or the error.</summary>
        [DataMember]
        public int ErrorCode { get; set; }

        /// <summary>What happened.</summary>
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>
    /// Results of an operation on packaging units.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingUnitResponse
    {
        /// <summary>One result per unit.</summary>
        [DataMember]
        public List<PackagingUnitResult> Results { get; set; }
    }

    /// <summary>
    /// Results of an operation on packaging unit locations.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingUnitLocationResponse
    {
        /// <summary>One result per location.</summary>
        [DataMember]
        public List<ComponentLocationResult> Results { get; set; }
    }

    /// <summary>
    /// Results of an operation on component locations.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class ComponentLocationResponse
    {
        /// <summary>One result per location.</summary>
        [DataMember]
        public List<ComponentLocationResult> Results { get; set; }
    }

    /// <summary>
    /// The setup of a machine: the packaging units at their locations.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class MachineSetup
    {
        /// <summary>Id of the machine.</summary>
        [DataMember]
        public string MachineId { get; set; }

        /// <summary>Name of the setup.</summary>
        [DataMember]
        public string SetupName { get; set; }

        /// <summary>Line path of the machine.</summary>
        [DataMember]
        public string LinePath { get; set; }

        /// <summary>The units placed.</summary>
        [DataMember]
        public List<PackagingUnitLocation> PackagingUnitLocations { get; set; }
    }

    /// <summary>
    /// The lines of a factory location.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class Configuration
    {
        /// <summary>The factory location.</summary>
        [DataMember]
        public string FactoryLocation { get; set; }

        /// <summary>Its lines.</summary>
        [DataMember]
        public List<LineConfiguration> Lines { get; set; }
    }

    /// <summary>
    /// A line and its machines.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class LineConfiguration
    {
        /// <summary>Path of the line.</summary>
        [DataMember]
        public string LinePath { get; set; }

        /// <summary>Ids of its machines.</summary>
        [DataMember]
        public List<string> MachineIds { get; set; }
    }
}
