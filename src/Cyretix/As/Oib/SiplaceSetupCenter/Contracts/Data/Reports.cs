namespace Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Base of the reports the service sends as events: the line and machine they come from.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public abstract class Report
    {
        /// <summary>Path of the line.</summary>
        [DataMember]
        public string LinePath { get; set; }

        /// <summary>Id of the machine.</summary>
        [DataMember]
        public string MachineId { get; set; }
    }

    /// <summary>
    /// Base of the reports about packaging units.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public abstract class PackagingUnitsReport : Report
    {
        /// <summary>The units, as they are now.</summary>
        [DataMember]
        public List<PackagingUnit> PackagingUnits { get; set; }
    }

    /// <summary>
    /// Base of the reports about packaging units at locations.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public abstract class PackagingUnitLocationsReport : Report
    {
        /// <summary>The units and their locations.</summary>
        [DataMember]
        public List<PackagingUnitLocation> PackagingUnitLocations { get; set; }
    }

    /// <summary>
    /// A printer material was unverified.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterMaterialUnverifiedReport : Report
    {
        /// <summary>Id of the material.</summary>
        [DataMember]
        public string MaterialId { get; set; }
    }

    /// <summary>
    /// A printer tool was unverified.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterToolUnverifiedReport : Report
    {
        /// <summary>Id of the tool.</summary>
        [DataMember]
        public string ToolId { get; set; }
    }

    /// <summary>The PackagingQuantityChanged report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingQuantityChangedReport : PackagingUnitsReport
    {
    }

    /// <summary>The PackagingUnitConsumed report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingUnitConsumedReport : PackagingUnitsReport
    {
    }

    /// <summary>The PackagingUnitCreated report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingUnitCreatedReport : PackagingUnitsReport
    {
    }

    /// <summary>The PackagingUnitUpdated report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingUnitUpdatedReport : PackagingUnitsReport
    {
    }

    /// <summary>The PackagingUnitDeleted report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PackagingUnitDeletedReport : PackagingUnitsReport
    {
    }

    /// <summary>The LockStateChanged report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class LockStateChangedReport : PackagingUnitsReport
    {
    }

    /// <summary>The FeederPlaced report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class FeederPlacedReport : PackagingUnitLocationsReport
    {
    }

    /// <summary>The FeederRemoved report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class FeederRemovedReport : PackagingUnitLocationsReport
    {
    }

    /// <summary>The TablePlaced report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class TablePlacedReport : PackagingUnitLocationsReport
    {
    }

    /// <summary>The TableRemoved report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class TableRemovedReport : PackagingUnitLocationsReport
    {
    }

    /// <summary>The MaterialMoved report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class MaterialMovedReport : PackagingUnitLocationsReport
    {
    }

    /// <summary>The MessagesReceived report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class MessagesReceivedReport : Report
    {
    }

    /// <summary>The NewSetupActive report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class NewSetupActiveReport : Report
    {
    }

    /// <summary>The SetupChanged report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class SetupChangedReport : Report
    {
    }

    /// <summary>The MaterialReorder report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class MaterialReorderReport : Report
    {
    }

    /// <summary>The SpliceChainSplit report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class SpliceChainSplitReport : Report
    {
    }

    /// <summary>The NewRecipeActive report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class NewRecipeActiveReport : Report
    {
    }

    /// <summary>The ComponentLevelIndicatorThresholdChanged report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class ComponentLevelIndicatorThresholdChangedReport : Report
    {
    }

    /// <summary>The ConfigurationChanged report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class ConfigurationChangedReport : Report
    {
    }

    /// <summary>The PrinterCapabilitiesChanged report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterCapabilitiesChangedReport : Report
    {
    }

    /// <summary>The PrinterConsumablesUpdated report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterConsumablesUpdatedReport : Report
    {
    }

    /// <summary>The PrinterCoverClosed report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterCoverClosedReport : Report
    {
    }

    /// <summary>The PrinterCoverOpened report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterCoverOpenedReport : Report
    {
    }

    /// <summary>The PrinterDeviceStateChanged report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterDeviceStateChangedReport : Report
    {
    }

    /// <summary>The PrinterMaterialVerified report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterMaterialVerifiedReport : Report
    {
    }

    /// <summary>The PrinterRecipeVerified report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterRecipeVerifiedReport : Report
    {
    }

    /// <summary>The PrinterToolVerified report.</summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class PrinterToolVerifiedReport : Report
    {
    }
}
