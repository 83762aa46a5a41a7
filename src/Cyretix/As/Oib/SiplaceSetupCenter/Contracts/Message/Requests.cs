namespace Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;

    /// <summary>
    /// Asks the adapter for the state of its links.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class CheckConnectionStateRequest
    {
        /// <summary>Makes the adapter check its link to the Core anew.</summary>
        [DataMember]
        public bool ForceUpdateCoreConnectionState { get; set; }
    }

    /// <summary>
    /// The adapter's links and when each last changed.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class CheckConnectionStateResponse
    {
        /// <summary>Process id of the adapter.</summary>
        [DataMember]
        public int SetupCenterAdapterProcessId { get; set; }

        /// <summary>Whether the adapter is connected to the SetupCenter application.</summary>
        [DataMember]
        public bool IsAdapterConnectedToSC { get; set; }

        /// <summary>Whether the adapter is connected to the Core.</summary>
        [DataMember]
        public bool IsAdapterConnectedToCore { get; set; }

        /// <summary>When the link to the SetupCenter application last changed, in UTC.</summary>
        [DataMember]
        public DateTime AdapterToSCStateChangeDetected { get; set; }

        /// <summary>When the link to the Core last changed, in UTC.</summary>
        [DataMember]
        public DateTime AdapterToCoreStateChangeDetected { get; set; }
    }

    /// <summary>
    /// Removes packaging units of a setup from the machines.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class TearDownPackaginUnitsRequest
    {
        /// <summary>Name of the setup.</summary>
        [DataMember]
        public string Setup { get; set; }

        /// <summary>The units.</summary>
        [DataMember]
        public List<PackagingUnit> PackagingUnits { get; set; }
    }

    /// <summary>
    /// Result for one machine. ErrorMessage says why it did not succeed.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class MachineResult
    {
        /// <summary>Id of the machine.</summary>
        [DataMember]
        public string MachineId { get; set; }

        /// <summary>Whether the request succeeded for the machine.</summary>
        [DataMember]
        public bool Succeeded { get; set; }

        /// <summary>Why it did not.</summary>
        [DataMember]
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The active setup and recipe of a machine.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class ActiveSetupAndRecipe : MachineResult
    {
        /// <summary>Name of the active setup.</summary>
        [DataMember]
        public string SetupName { get; set; }

        /// <summary>Name of the active recipe.</summary>
        [DataMember]
        public string RecipeName { get; set; }
    }

    /// <summary>
    /// Active setups and recipes of the machines asked for.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class GetActiveSetupAndRecipeResponse
    {
        /// <summary>One result per machine.</summary>
        [DataMember]
        public List<ActiveSetupAndRecipe> Results { get; set; }
    }

    /// <summary>
    /// The component level indicator thresholds of a machine, by name.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class ComponentLevelIndicatorThresholds : MachineResult
    {
        /// <summary>The thresholds.</summary>
        [DataMember]
        public Dictionary<string, int> Thresholds { get; set; }
    }

    /// <summary>
    /// Component level indicator thresholds of the machines asked for.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class GetComponentLevelIndicatorThresholdsResponse
    {
        /// <summary>One result per machine.</summary>
        [DataMember]
        public List<ComponentLevelIndicatorThresholds> Results { get; set; }
    }

    /// <summary>
    /// The consumables of a printer and their levels in percent.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class PrinterConsumables : MachineResult
    {
        /// <summary>The levels, by consumable.</summary>
        [DataMember]
        public Dictionary<string, int> Levels { get; set; }
    }

    /// <summary>
    /// Consumables of the printers asked for.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class GetPrinterConsumablesResponse
    {
        /// <summary>One result per machine.</summary>
        [DataMember]
        public List<PrinterConsumables> Results { get; set; }
    }

    /// <summary>
    /// The device state of a printer.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class PrinterDeviceState : MachineResult
    {
        /// <summary>The state.</summary>
        [DataMember]
        public string DeviceState { get; set; }
    }

    /// <summary>
    /// Device states of the printers asked for.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class GetPrinterDeviceStateResponse
    {
        /// <summary>One result per machine.</summary>
        [DataMember]
        public List<PrinterDeviceState> Results { get; set; }
    }

    /// <summary>
    /// Unverifies the material of a printer.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class UnverifyPrinterMaterialRequest
    {
        /// <summary>Id of the printer.</summary>
        [DataMember]
        public string MachineId { get; set; }

        /// <summary>Id of the material.</summary>
        [DataMember]
        public string MaterialId { get; set; }
    }

    /// <summary>
    /// Result of unverifying a printer material.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class UnverifyPrinterMaterialResponse : MachineResult
    {
    }

    /// <summary>
    /// Unverifies the tool of a printer.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class UnverifyPrinterToolRequest
    {
        /// <summary>Id of the printer.</summary>
        [DataMember]
        public string MachineId { get; set; }

        /// <summary>Id of the tool.</summary>
        [DataMember]
        public string ToolId { get; set; }
    }

    /// <summary>
    /// Result of unverifying a printer tool.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class UnverifyPrinterToolResponse : MachineResult
    {
    }

    /// <summary>
    /// Asks for the capabilities of printers.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class GetPrinterCapabilitiesRequest
    {
        /// <summary>Ids of the printers.</summary>
        [DataMember]
        public List<string> MachineIds { get; set; }
    }

    /// <summary>
    /// The capabilities of a printer.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class PrinterCapabilities : MachineResult
    {
        /// <summary>The capabilities.</summary>
        [DataMember]
        public List<string> Capabilities { get; set; }
    }

    /// <summary>
    /// Capabilities of the printers asked for.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class GetPrinterCapabilitiesResponse
    {
        /// <summary>One result per machine.</summary>
        [DataMember]
        public List<PrinterCapabilities> Results { get; set; }
    }

    /// <summary>
    /// Locks the packaging units of online feeders.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class LockOnlineFeedersRequest
    {
        /// <summary>The units.</summary>
        [DataMember]
        public List<PackagingUnit> PackagingUnits { get; set; }

        /// <summary>Why they are locked.</summary>
        [DataMember]
        public string Reason { get; set; }
    }

    /// <summary>
    /// The units of a <see cref="LockOnlineFeedersRequest"/>, split by what happened to them.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class LockOnlineFeedersResponse
    {
        /// <summary>Units locked now.</summary>
        [DataMember]
        public List<PackagingUnit> Locked { get; set; }

        /// <summary>Units that were locked before.</summary>
        [DataMember]
        public List<PackagingUnit> AlreadyLocked { get; set; }

        /// <summary>Units that could not be locked: unknown or not at a location.</summary>
        [DataMember]
        public List<PackagingUnit> NotLocked { get; set; }
    }

    /// <summary>
    /// Unlocks the packaging units of online feeders.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class UnlockOnlineFeedersRequest
    {
        /// <summary>The units.</summary>
        [DataMember]
        public List<PackagingUnit> PackagingUnits { get; set; }
    }

    /// <summary>
    /// The units of an <see cref="UnlockOnlineFeedersRequest"/>, split by what happened to them.
    /// </summary>
    [DataContract(Namespace = Namespaces.Message)]
    public class UnlockOnlineFeedersResponse
    {
        /// <summary>Units unlocked now.</summary>
        [DataMember]
        public List<PackagingUnit> Unlocked { get; set; }

        /// <summary>Units that were not locked.</summary>
        [DataMember]
        public List<PackagingUnit> AlreadyUnlocked { get; set; }

        /// <summary>Units that could not be unlocked: unknown or not at a location.</summary>
        [DataMember]
        public List<PackagingUnit> NotUnlocked { get; set; }
    }
}
