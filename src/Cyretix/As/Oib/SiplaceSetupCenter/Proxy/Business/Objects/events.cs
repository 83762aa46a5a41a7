/*
 * Receives event callbacks from the setup center service and passes them on to the proxy's own
 * events. A single SiplaceSetupCenterNotify object serves as the callback target for the duplex
 * contract and holds the SiplaceSetupCenter it was built with. SetupCenterEvent takes one request
 * that can carry several report fields at once. It checks them in a fixed order and calls the
 * matching Fire method for each one that is set. Each dispatch has its own try/catch, so a failing
 * handler is logged and the remaining reports in the same request are still delivered. The
 * delegate types declared beside the class set the argument type each Fire method hands to
 * subscribers.
 */
namespace Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects
{
    using Cyretix.As.Oib.Common.Proxy.Logging;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Service;
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Occurs when a new setup is active.
    /// </summary>
    public delegate void NewSetupActiveEvent(NewSetupActiveReportRequest request);

    /// <summary>
    /// Occurs when the setup is changed.
    /// </summary>
    public delegate void SetupChangedEvent(SetupChangedReportRequest request);

    /// <summary>
    /// Occurs when a packaging quantity has changed.
    /// </summary>
    public delegate void PackagingQuantityChangedEvent(PackagingQuantityChangedReportRequest request);

    /// <summary>
    /// Occurs when a packaging unit has been consumed.
    /// </summary>
    public delegate void PackagingUnitConsumedEvent(PackagingUnitConsumedReportRequest request);

    /// <summary>
    /// Occurs when a material has been re-ordered.
    /// </summary>
    public delegate void MaterialReorderedEvent(MaterialReorderReportRequest request);

    /// <summary>
    /// Occurs when a material has been moved by a material manager.
    /// </summary>
    public delegate void MaterialMovedEvent(MaterialMovedReportRequest request);

    /// <summary>
    /// Occurs whenever a new table is placed.
    /// </summary>
    public delegate void TablePlacedEvent(TablePlacedReportRequest request);

    /// <summary>
    /// Occurs whenever a table is removed.
    /// </summary>
    public delegate void TableRemovedEvent(TableRemovedReportRequest request);

    /// <summary>
    /// Occurs when a feeder is placed.
    /// </summary>
    public delegate void FeederPlacedEvent(FeederPlacedReportRequest request);

    /// <summary>
    /// Occurs when a feeder is removed.
    /// </summary>
    public delegate void FeederRemovedEvent(FeederRemovedReportRequest request);

    /// <summary>
    /// Occurs when a feeder is placed.
    /// </summary>
    public delegate void InstantFeederPlacedEvent(FeederPlacedReportRequest request);

    /// <summary>
    /// Occurs when a feeder is removed.
    /// </summary>
    public delegate void InstantFeederRemovedEvent(FeederRemovedReportRequest request);

    /// <summary>
    /// Occurs when a packaging unit called here by customer is created.
    /// </summary>
    public delegate void PackagingUnitCreatedEvent(PackagingUnitCreatedReportRequest request);

    /// <summary>
    /// Occurs when a packaging unit called here by customer is updated.
    /// </summary>
    public delegate void PackagingUnitUpdatedEvent(PackagingUnitUpdatedReportRequest request);

    /// <summary>
    /// Occurs when a packaging unit called here by customer is deleted.
    /// </summary>
    public delegate void PackagingUnitDeletedEvent(PackagingUnitDeletedReportRequest request);

    /// <summary>
    /// Occurs when a packaging unit has been locked or unlocked.
    /// </summary>
    public delegate void LockStateChangedEvent(LockStateChangedReportRequest request);

    /// <summary>
    /// Occurs when a splice chain split message is received.
    /// </summary>
    public delegate void SpliceChainSplitEvent(SpliceChainSplitReportRequest request);

    /// <summary>
    /// Occurs when a new recipe is active.
    /// </summary>
    public delegate void NewRecipeActiveEvent(NewRecipeActiveReport args);

    /// <summary>
    /// Occurs when the ComponentLevelIndicatorThreshold has changed.
    /// </summary>
    [Obsolete]
    public delegate void ComponentLevelIndicatorThresholdChangedEvent(ComponentLevelIndicatorThresholdChangedReport args);

    /// <summary>
    /// Occurs when messages have been received.
    /// </summary>
    public delegate void MessagesReceivedEvent(MessagesReceivedReportRequest request);

    /// <summary>
    /// Occurs when the configuration has changed.
    /// </summary>
    public delegate void ConfigurationChangedEvent(ConfigurationChangedReport args);

    /// <summary>
    /// Occurs when the connection state has changed.
    /// </summary>
    public delegate void ConnectionStateChangedEvent(ConnectionStateDetails args);

    /// <summary>
    /// Occurs when the printer capabilities have changed.
    /// </summary>
    public delegate void PrinterCapabilitiesChangedEvent(PrinterCapabilitiesChangedReport args);

    /// <summary>
    /// Occurs when the printer consumables have been updated.
    /// </summary>
    public delegate void PrinterConsumablesUpdatedEvent(PrinterConsumablesUpdatedReport args);

    /// <summary>
    /// Occurs when the printer cover has been closed.
    /// </summary>
    public delegate void PrinterCoverClosedEvent(PrinterCoverClosedReport args);

    /// <summary>
    /// Occurs when the printer cover has been opened.
    /// </summary>
    public delegate void PrinterCoverOpenedEvent(PrinterCoverOpenedReport args);

    /// <summary>
    /// Occurs when the printer device state has changed.
    /// </summary>
    [Obsolete]
    public delegate void PrinterDeviceStateChangedEvent(PrinterDeviceStateChangedReport args);

    /// <summary>
    /// Occurs when a printer material has been unverified.
    /// </summary>
    public delegate void PrinterMaterialUnverifiedEvent(PrinterMaterialUnverifiedReport args);

    /// <summary>
    /// Occurs when a printer material has been verified.
    /// </summary>
    public delegate void PrinterMaterialVerifiedEvent(PrinterMaterialVerifiedReport args);

    /// <summary>
    /// Occurs when a printer recipe has been verified.
    /// </summary>
    public delegate void PrinterRecipeVerifiedEvent(PrinterRecipeVerifiedReport args);

    /// <summary>
    /// Occurs when a printer tool has been unverified.
    /// </summary>
    public delegate void PrinterToolUnverifiedEvent(PrinterToolUnverifiedReport args);

    /// <summary>
    /// Occurs when a printer tool has been verified.
    /// </summary>
    public delegate void PrinterToolVerifiedEvent(PrinterToolVerifiedReport args);

    /// <summary>
    /// Specifies the data type of the filter.
    /// </summary>
    public enum FilterDataType
    {
        /// <summary>
        /// No filter
        /// </summary>
        None = 0,

        /// <summary>
        /// Filter by factory location
        /// </summary>
        FactoryLocation = 1,

        /// <summary>
        /// Filter by line path
        /// </summary>
        LinePath = 2,
    }

    /// <summary>
    /// Class which implements the ISiplaceSetupCenterNotifyNewDuplex interface in a callback function.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class SiplaceSetupCenterNotify : ISiplaceSetupCenterNotifyNewDuplex
    {
        /// <summary>
        /// The proxy object whose Fire methods raise the public events; it is set once in the
        /// constructor and every report received is routed to it.
        /// </summary>
        private readonly SiplaceSetupCenter _instance;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal SiplaceSetupCenterNotify(SiplaceSetupCenter instance)
        {
            // The constructor does not check for null; a null instance would only surface later as
            // a NullReferenceException in the first dispatch, and that exception would be caught
            // and logged rather than thrown.
            _instance = instance;
        }

        /// <summary>
        /// Call back function for all events(from SetupCenterNotify.SetupCenterEvent function)
        /// </summary>
        public void SetupCenterEvent(SetupCenterEventDataRequest request)
        {
            // A null request has nothing to dispatch and is ignored without a log entry, so a
            // malformed callback cannot throw back into the service channel from here.
            if (null == request)
            {
                return;
            }

            // Every report field is checked independently, not with else-if, so one request
            // carrying both a feeder placed and a feeder removed report raises both events, in the
            // order the checks appear.
            if (null != request.FeederPlacedReport)
            {
                // The try covers both building the request wrapper and the Fire call, so a failure
                // in either is contained to this one report.
                try
                {
                    _instance.FireFeederPlacedEvent(new FeederPlacedReportRequest(request.FeederPlacedReport));
                }
                catch (Exception e)
                {
                    // The exception is swallowed after logging, so it never reaches the sending
                    // service and never stops the checks below; subscribers learn nothing of it
                    // except through the log.
                    Logger.DoLog("Exception in FeederPlaced callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.FeederRemovedReport)
            {
                try
                {
                    _instance.FireFeederRemovedEvent(new FeederRemovedReportRequest(request.FeederRemovedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in FeederRemoved callback ", Logger.LogLevel.Error, e);
                }
            }

            // Messages are dispatched before setup-level reports. When a request carries both,
            // MessagesReceived handlers run before NewSetupActive handlers.
            if (null != request.MessagesReceivedReport)
            {
                try
                {
                    _instance.FireMessagesReceivedEvent(new MessagesReceivedReportRequest(request.MessagesReceivedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in MessagesReceived callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.NewSetupActiveReport)
            {
                try
                {
                    // As with the reports above, the raw contract report is wrapped in its
                    // *ReportRequest type because the NewSetupActiveEvent delegate takes the
                    // request wrapper, not the bare report.
                    _instance.FireNewSetupActiveEvent(new NewSetupActiveReportRequest(request.NewSetupActiveReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in NewSetupActive callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.PackagingQuantityChangedReport)
            {
                try
                {
                    _instance.FirePackagingQuantityChangedEvent(new PackagingQuantityChangedReportRequest(request.PackagingQuantityChangedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PackagingQuantityChanged callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.SetupChangedReport)
            {
                try
                {
                    _instance.FireSetupChangedEvent(new SetupChangedReportRequest(request.SetupChangedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in SetupChanged callback ", Logger.LogLevel.Error, e);
                }
            }
            
            // The report property is MaterialReorderReport, but the wrapper and event use the name
            // MaterialReordered. The wrapper type MaterialReorderReportRequest matches the
            // MaterialReorderedEvent delegate signature.
            if (null != request.MaterialReorderReport)
            {
                try
                {
                    _instance.FireMaterialReorderedEvent(new MaterialReorderReportRequest(request.MaterialReorderReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in MaterialReordered callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.PackagingUnitConsumedReport)
            {
                try
                {
                    _instance.FirePackagingUnitConsumedEvent(new PackagingUnitConsumedReportRequest(request.PackagingUnitConsumedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PackagingUnitConsumed callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.MaterialMovedReport)
            {
                try
                {
                    _instance.FireMaterialMovedEvent(new MaterialMovedReportRequest(request.MaterialMovedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in MaterialMoved callback ", Logger.LogLevel.Error, e);
                }
            }

            // Table reports come after the feeder reports in this sequence. A request holding both
            // a FeederPlacedReport and a TablePlacedReport raises the feeder event first, even if
            // the table was placed first.
            if (null != request.TablePlacedReport)
            {
                try
                {
                    _instance.FireTablePlacedEvent(new TablePlacedReportRequest(request.TablePlacedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in TablePlaced callback ", Logger.LogLevel.Error, e);
                }
            }
            
            if (null != request.TableRemovedReport)
            {
                try
                {
                    _instance.FireTableRemovedEvent(new TableRemovedReportRequest(request.TableRemovedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in TableRemoved callback ", Logger.LogLevel.Error, e);
                }
            }
            
            // The packaging unit created, updated and deleted reports are handled in separate
            // blocks. If a created handler throws, the updated and deleted handlers for the same
            // request still run.
            if (null != request.PackagingUnitCreatedReport)
            {
                try
                {
                    _instance.FirePackagingUnitCreatedEvent(new PackagingUnitCreatedReportRequest(request.PackagingUnitCreatedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PackagingUnitCreated callback ", Logger.LogLevel.Error, e);
                }
            }
            
            if (null != request.PackagingUnitUpdatedReport)
            {
                try
                {
                    _instance.FirePackagingUnitUpdatedEvent(new PackagingUnitUpdatedReportRequest(request.PackagingUnitUpdatedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PackagingUnitUpdated callback ", Logger.LogLevel.Error, e);
                }
            }             
            
            if (null != request.PackagingUnitDeletedReport)
            {
                try
                {
                    _instance.FirePackagingUnitDeletedEvent(new PackagingUnitDeletedReportRequest(request.PackagingUnitDeletedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PackagingUnitDeleted callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.LockStateChangedReport)
            {
                try
                {
                    _instance.FireLockStateChangedEvent(new LockStateChangedReportRequest(request.LockStateChangedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in LockStateChanged callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.SpliceChainSplitReport)
            {
                try
                {
                    _instance.FireSpliceChainSplitEvent(new SpliceChainSplitReportRequest(request.SpliceChainSplitReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in SpliceChainSplit callback ", Logger.LogLevel.Error, e);
                }
            }

            // The instant feeder reports reuse the ordinary FeederPlacedReportRequest wrapper.
            // They still go to a separate Fire method, so handlers of FeederPlacedEvent and
            // InstantFeederPlacedEvent stay apart even though both receive the same argument type.
            if (null != request.InstantFeederPlacedReport)
            {
                try
                {
                    _instance.FireInstantFeederPlacedEvent(new FeederPlacedReportRequest(request.InstantFeederPlacedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in InstantFeederPlaced callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.InstantFeederRemovedReport)
            {
                try
                {
                    // Mirrors the instant placed case: the removal report is wrapped in the same
                    // FeederRemovedReportRequest type that the normal FeederRemoved path uses, and
                    // is then raised through its own event.
                    _instance.FireInstantFeederRemovedEvent(new FeederRemovedReportRequest(request.InstantFeederRemovedReport));
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in InstantFeederRemoved callback ", Logger.LogLevel.Error, e);
                }
            }

            // From here on the reports are passed to the Fire methods as they arrived, without a
            // request wrapper. This matches the delegates declared above, which take the bare
            // report types such as NewRecipeActiveReport.
            if (null != request.NewRecipeActiveReport)
            {
                try
                {
                    _instance.FireNewRecipeActiveEvent(request.NewRecipeActiveReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in NewRecipeActive callback ", Logger.LogLevel.Error, e);
                }
            }

            // The matching delegate is marked Obsolete, but a report received on this field is
            // still forwarded. Existing subscribers keep receiving it.
            if (null != request.ComponentLevelIndicatorThresholdChangedReport)
            {
                try
                {
                    _instance.FireComponentLevelIndicatorThresholdChangedEvent(request.ComponentLevelIndicatorThresholdChangedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in ComponentLevelIndicatorThresholdChanged callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.PrinterConsumablesUpdatedReport)
            {
                try
                {
                    _instance.FirePrinterConsumablesUpdatedEvent(request.PrinterConsumablesUpdatedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterConsumablesUpdated callback ", Logger.LogLevel.Error, e);
                }
            }

            // PrinterDeviceStateChangedEvent is also marked Obsolete and is still dispatched. Its
            // log text differs slightly from the report name, so searches of the log for this
            // failure should use the wording in the string below.
            if (null != request.PrinterDeviceStateChangedReport)
            {
                try
                {
                    _instance.FirePrinterDeviceStateChangedEvent(request.PrinterDeviceStateChangedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterDeviceStateChange callback ", Logger.LogLevel.Error, e);
                }
            }

            // The printer reports are checked one after another in the order shown: consumables,
            // device state, recipe verified, material and tool verified, material and tool
            // unverified, cover opened and closed, then capabilities. A multi-report request fires
            // them in that order.
            if (null != request.PrinterRecipeVerifiedReport)
            {
                try
                {
                    _instance.FirePrinterRecipeVerifiedEvent(request.PrinterRecipeVerifiedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterRecipeVerified callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.PrinterMaterialVerifiedReport)
            {
                try
                {
                    _instance.FirePrinterMaterialVerifiedEvent(request.PrinterMaterialVerifiedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterMaterialVerified callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.PrinterToolVerifiedReport)
            {
                try
                {
                    _instance.FirePrinterToolVerifiedEvent(request.PrinterToolVerifiedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterToolVerified callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.PrinterMaterialUnverifiedReport)
            {
                try
                {
                    _instance.FirePrinterMaterialUnverifiedEvent(request.PrinterMaterialUnverifiedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterMaterialUnverified callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.PrinterToolUnverifiedReport)
            {
                try
                {
                    _instance.FirePrinterToolUnverifiedEvent(request.PrinterToolUnverifiedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterToolUnverified callback ", Logger.LogLevel.Error, e);
                }
            }

            // Cover opened is checked before cover closed. If a single request held both,
            // subscribers would see opened then closed, whatever order the printer actually
            // reported them in.
            if (null != request.PrinterCoverOpenedReport)
            {
                try
                {
                    _instance.FirePrinterCoverOpenedEvent(request.PrinterCoverOpenedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterCoverOpened callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.PrinterCoverClosedReport)
            {
                try
                {
                    _instance.FirePrinterCoverClosedEvent(request.PrinterCoverClosedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterCoverClosed callback ", Logger.LogLevel.Error, e);
                }
            }

            if (null != request.PrinterCapabilitiesChangedReport)
            {
                try
                {
                    _instance.FirePrinterCapabilitiesChangedEvent(request.PrinterCapabilitiesChangedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in PrinterCapabilitiesChanged callback ", Logger.LogLevel.Error, e);
                }
            }

            // Configuration changes are dispatched last. Any handler that rereads configuration in
            // response runs only after all other reports in the same request have been delivered.
            if (null != request.ConfigurationChangedReport)
            {
                try
                {
                    // A ConnectionStateDetails report has no check in this method, so
                    // ConnectionStateChangedEvent is not raised from these callbacks. Adding a new
                    // report type means adding a new null check and try/catch block here.
                    _instance.FireConfigurationChangedEvent(request.ConfigurationChangedReport);
                }
                catch (Exception e)
                {
                    Logger.DoLog("Exception in ConfigurationChanged callback ", Logger.LogLevel.Error, e);
                }
            }
        }
    }
}
