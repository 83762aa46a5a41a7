namespace Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message
{
    using System.ServiceModel;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;

    /// <summary>
    /// An event of the SetupCenter adapter: the factory location it comes from and one or more reports.
    /// Reports that are not part of the event are null.
    /// </summary>
    [MessageContract(WrapperNamespace = Namespaces.Message)]
    public class SetupCenterEventDataRequest
    {
        /// <summary>The factory location.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 0)]
        public string FactoryLocation { get; set; }

        /// <summary>A FeederPlaced report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 1)]
        public FeederPlacedReport FeederPlacedReport { get; set; }

        /// <summary>A FeederRemoved report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 2)]
        public FeederRemovedReport FeederRemovedReport { get; set; }

        /// <summary>A MessagesReceived report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 3)]
        public MessagesReceivedReport MessagesReceivedReport { get; set; }

        /// <summary>A NewSetupActive report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 4)]
        public NewSetupActiveReport NewSetupActiveReport { get; set; }

        /// <summary>A PackagingQuantityChanged report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 5)]
        public PackagingQuantityChangedReport PackagingQuantityChangedReport { get; set; }

        /// <summary>A SetupChanged report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 6)]
        public SetupChangedReport SetupChangedReport { get; set; }

        /// <summary>A MaterialReorder report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 7)]
        public MaterialReorderReport MaterialReorderReport { get; set; }

        /// <summary>A PackagingUnitConsumed report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 8)]
        public PackagingUnitConsumedReport PackagingUnitConsumedReport { get; set; }

        /// <summary>A MaterialMoved report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 9)]
        public MaterialMovedReport MaterialMovedReport { get; set; }

        /// <summary>A TablePlaced report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 10)]
        public TablePlacedReport TablePlacedReport { get; set; }

        /// <summary>A TableRemoved report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 11)]
        public TableRemovedReport TableRemovedReport { get; set; }

        /// <summary>A PackagingUnitCreated report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 12)]
        public PackagingUnitCreatedReport PackagingUnitCreatedReport { get; set; }

        /// <summary>A PackagingUnitUpdated report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 13)]
        public PackagingUnitUpdatedReport PackagingUnitUpdatedReport { get; set; }

        /// <summary>A PackagingUnitDeleted report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 14)]
        public PackagingUnitDeletedReport PackagingUnitDeletedReport { get; set; }

        /// <summary>A LockStateChanged report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 15)]
        public LockStateChangedReport LockStateChangedReport { get; set; }

        /// <summary>A SpliceChainSplit report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 16)]
        public SpliceChainSplitReport SpliceChainSplitReport { get; set; }

        /// <summary>A InstantFeederPlaced report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 17)]
        public FeederPlacedReport InstantFeederPlacedReport { get; set; }

        /// <summary>A InstantFeederRemoved report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 18)]
        public FeederRemovedReport InstantFeederRemovedReport { get; set; }

        /// <summary>A NewRecipeActive report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 19)]
        public NewRecipeActiveReport NewRecipeActiveReport { get; set; }

        /// <summary>A ComponentLevelIndicatorThresholdChanged report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 20)]
        public ComponentLevelIndicatorThresholdChangedReport ComponentLevelIndicatorThresholdChangedReport { get; set; }

        /// <summary>A PrinterConsumablesUpdated report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 21)]
        public PrinterConsumablesUpdatedReport PrinterConsumablesUpdatedReport { get; set; }

        /// <summary>A PrinterDeviceStateChanged report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 22)]
        public PrinterDeviceStateChangedReport PrinterDeviceStateChangedReport { get; set; }

        /// <summary>A PrinterRecipeVerified report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 23)]
        public PrinterRecipeVerifiedReport PrinterRecipeVerifiedReport { get; set; }

        /// <summary>A PrinterMaterialVerified report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 24)]
        public PrinterMaterialVerifiedReport PrinterMaterialVerifiedReport { get; set; }

        /// <summary>A PrinterToolVerified report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 25)]
        public PrinterToolVerifiedReport PrinterToolVerifiedReport { get; set; }

        /// <summary>A PrinterMaterialUnverified report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 26)]
        public PrinterMaterialUnverifiedReport PrinterMaterialUnverifiedReport { get; set; }

        /// <summary>A PrinterToolUnverified report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 27)]
        public PrinterToolUnverifiedReport PrinterToolUnverifiedReport { get; set; }

        /// <summary>A PrinterCoverOpened report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 28)]
        public PrinterCoverOpenedReport PrinterCoverOpenedReport { get; set; }

        /// <summary>A PrinterCoverClosed report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 29)]
        public PrinterCoverClosedReport PrinterCoverClosedReport { get; set; }

        /// <summary>A PrinterCapabilitiesChanged report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 30)]
        public PrinterCapabilitiesChangedReport PrinterCapabilitiesChangedReport { get; set; }

        /// <summary>A ConfigurationChanged report, or null.</summary>
        [MessageBodyMember(Namespace = Namespaces.Message, Order = 31)]
        public ConfigurationChangedReport ConfigurationChangedReport { get; set; }
    }

    /// <summary>
    /// Base of the event arguments that wrap one report.
    /// </summary>
    public abstract class ReportRequest<TReport>
    {
        /// <summary>Constructor.</summary>
        protected ReportRequest(TReport report)
        {
            Report = report;
        }

        /// <summary>The report.</summary>
        public TReport Report { get; private set; }
    }

    /// <summary>Argument of the FeederPlaced event.</summary>
    public class FeederPlacedReportRequest : ReportRequest<FeederPlacedReport>
    {
        /// <summary>Constructor.</summary>
        public FeederPlacedReportRequest(FeederPlacedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the FeederRemoved event.</summary>
    public class FeederRemovedReportRequest : ReportRequest<FeederRemovedReport>
    {
        /// <summary>Constructor.</summary>
        public FeederRemovedReportRequest(FeederRemovedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the LockStateChanged event.</summary>
    public class LockStateChangedReportRequest : ReportRequest<LockStateChangedReport>
    {
        /// <summary>Constructor.</summary>
        public LockStateChangedReportRequest(LockStateChangedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the MaterialMoved event.</summary>
    public class MaterialMovedReportRequest : ReportRequest<MaterialMovedReport>
    {
        /// <summary>Constructor.</summary>
        public MaterialMovedReportRequest(MaterialMovedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the MaterialReorder event.</summary>
    public class MaterialReorderReportRequest : ReportRequest<MaterialReorderReport>
    {
        /// <summary>Constructor.</summary>
        public MaterialReorderReportRequest(MaterialReorderReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the MessagesReceived event.</summary>
    public class MessagesReceivedReportRequest : ReportRequest<MessagesReceivedReport>
    {
        /// <summary>Constructor.</summary>
        public MessagesReceivedReportRequest(MessagesReceivedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the NewSetupActive event.</summary>
    public class NewSetupActiveReportRequest : ReportRequest<NewSetupActiveReport>
    {
        /// <summary>Constructor.</summary>
        public NewSetupActiveReportRequest(NewSetupActiveReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the PackagingQuantityChanged event.</summary>
    public class PackagingQuantityChangedReportRequest : ReportRequest<PackagingQuantityChangedReport>
    {
        /// <summary>Constructor.</summary>
        public PackagingQuantityChangedReportRequest(PackagingQuantityChangedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the PackagingUnitConsumed event.</summary>
    public class PackagingUnitConsumedReportRequest : ReportRequest<PackagingUnitConsumedReport>
    {
        /// <summary>Constructor.</summary>
        public PackagingUnitConsumedReportRequest(PackagingUnitConsumedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the PackagingUnitCreated event.</summary>
    public class PackagingUnitCreatedReportRequest : ReportRequest<PackagingUnitCreatedReport>
    {
        /// <summary>Constructor.</summary>
        public PackagingUnitCreatedReportRequest(PackagingUnitCreatedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the PackagingUnitDeleted event.</summary>
    public class PackagingUnitDeletedReportRequest : ReportRequest<PackagingUnitDeletedReport>
    {
        /// <summary>Constructor.</summary>
        public PackagingUnitDeletedReportRequest(PackagingUnitDeletedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the PackagingUnitUpdated event.</summary>
    public class PackagingUnitUpdatedReportRequest : ReportRequest<PackagingUnitUpdatedReport>
    {
        /// <summary>Constructor.</summary>
        public PackagingUnitUpdatedReportRequest(PackagingUnitUpdatedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the SetupChanged event.</summary>
    public class SetupChangedReportRequest : ReportRequest<SetupChangedReport>
    {
        /// <summary>Constructor.</summary>
        public SetupChangedReportRequest(SetupChangedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the SpliceChainSplit event.</summary>
    public class SpliceChainSplitReportRequest : ReportRequest<SpliceChainSplitReport>
    {
        /// <summary>Constructor.</summary>
        public SpliceChainSplitReportRequest(SpliceChainSplitReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the TablePlaced event.</summary>
    public class TablePlacedReportRequest : ReportRequest<TablePlacedReport>
    {
        /// <summary>Constructor.</summary>
        public TablePlacedReportRequest(TablePlacedReport report) : base(report)
        {
        }
    }

    /// <summary>Argument of the TableRemoved event.</summary>
    public class TableRemovedReportRequest : ReportRequest<TableRemovedReport>
    {
        /// <summary>Constructor.</summary>
        public TableRemovedReportRequest(TableRemovedReport report) : base(report)
        {
        }
    }
}
