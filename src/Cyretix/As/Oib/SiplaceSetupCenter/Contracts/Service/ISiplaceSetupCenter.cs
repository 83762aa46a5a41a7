/*
 * Declares the WCF contracts of the SetupCenter adapter. ISiplaceSetupCenter holds the
 * request-reply operations a client calls. ISiplaceSetupCenterNotifyNewDuplex holds the one-way
 * operation over which events arrive as SetupCenterEventDataRequest messages. Both contracts use
 * Namespaces.Service, and WCF builds each action from that namespace and the method name, so
 * renaming either breaks peers built from the old contract. Several packaging-unit and
 * component-location operations come in pairs that take the same arguments, where one returns void
 * and the other returns a response object.
 */
namespace Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Service
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Faults;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message;

    /// <summary>
    /// The SetupCenter adapter service. The proxy's methods of the same names describe each operation.
    /// </summary>
    [ServiceContract(Namespace = Namespaces.Service)]
    public interface ISiplaceSetupCenter
    {
        /// <summary>
        /// Like every operation in this interface, this one is request-reply, so the caller blocks
        /// until the service answers or the binding's send timeout elapses.
        /// </summary>
        [OperationContract]
        bool HasAdapterLicense();

        [OperationContract]
        bool IsConnected();

        [OperationContract]
        MachineSetup GetReducedActualSetup(string machineId);

        [OperationContract]
        Dictionary<string, MachineSetup> GetReducedActualSetups(List<string> machineIds);

        [OperationContract]
        Dictionary<string, MachineSetup> GetActualSetups(List<string> machineIds);

        [OperationContract]
        List<PackagingUnitResult> Create(List<PackagingUnit> packagingUnits);

        [OperationContract]
        List<PackagingUnitResult> Update(List<PackagingUnit> packagingUnits);

        [OperationContract]
        List<PackagingUnitResult> Get(List<PackagingUnit> packagingUnits);

        [OperationContract]
        List<PackagingUnitResult> Delete(List<PackagingUnit> packagingUnits);

        [OperationContract]
        List<PackagingUnitResult> UpdateSinglePackagingUnit(List<PackagingUnit> packagingUnits);

        [OperationContract]
        List<ComponentLocationResult> GetPackagingUnitLocation(List<PackagingUnit> packagingUnits);

        /// <summary>
        /// Returns nothing; SetPackagingUnits takes the same list and returns a
        /// PackagingUnitLocationResponse instead.
        /// </summary>
        [OperationContract]
        void Set(List<PackagingUnitLocation> packagingUnitLocations);

        [OperationContract]
        void Refill(List<PackagingUnitLocation> packagingUnitLocations);

        [OperationContract]
        void TearDown(string setup, List<ComponentLocation> componentLocations);

        /// <summary>
        /// WCF derives the action from this method name, so the name must stay exactly as the
        /// service declares it.
        /// </summary>
        [OperationContract]
        PackagingUnitResponse TearDownPackaginUnits(TearDownPackaginUnitsRequest request);

        [OperationContract]
        void Activate(List<ComponentLocation> componentLocations);

        [OperationContract]
        void Deactivate(List<ComponentLocation> componentLocations, string reason);

        /// <summary>
        /// Returns nothing; LockPackagingUnits takes the same arguments and returns a
        /// PackagingUnitResponse instead.
        /// </summary>
        [OperationContract]
        void Lock(List<PackagingUnit> packagingUnits, string reason);

        [OperationContract]
        void Unlock(List<PackagingUnit> packagingUnits);

        [OperationContract]
        PackagingUnitResponse LockPackagingUnits(List<PackagingUnit> packagingUnits, string reason);

        [OperationContract]
        PackagingUnitResponse UnlockPackagingUnits(List<PackagingUnit> packagingUnits);

        [OperationContract]
        PackagingUnitLocationResponse SetPackagingUnits(List<PackagingUnitLocation> packagingUnitLocations);

        [OperationContract]
        PackagingUnitLocationResponse RefillPackagingUnits(List<PackagingUnitLocation> packagingUnitLocations);

        /// <summary>
        /// Takes the same list as TearDown but no setup string, and returns a
        /// ComponentLocationResponse.
        /// </summary>
        [OperationContract]
        ComponentLocationResponse TearDownComponentLocations(List<ComponentLocation> componentLocations);

        [OperationContract]
        ComponentLocationResponse ActivateComponentLocations(List<ComponentLocation> componentLocations);

        [OperationContract]
        ComponentLocationResponse DeactivateComponentLocations(List<ComponentLocation> componentLocations, string reason);

        [OperationContract]
        void SetMessageLevel(int messageLevel);

        [OperationContract]
        string GetDatabaseName();

        /// <summary>
        /// This is the only operation here with a FaultContract, so only its
        /// SiplaceSetupCenterFault reaches the client as a typed FaultException; faults from the
        /// other operations arrive untyped.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(SiplaceSetupCenterFault))]
        Configuration GetConfiguration();

        [OperationContract]
        void FireInstantFeederPlacedEvents(int verificationType);

        [OperationContract]
        CheckConnectionStateResponse CheckConnectionState(CheckConnectionStateRequest request);

        [OperationContract]
        GetActiveSetupAndRecipeResponse GetActiveSetupAndRecipe(List<string> machineIds);

        [OperationContract]
        GetComponentLevelIndicatorThresholdsResponse GetComponentLevelIndicatorThresholds(List<string> machineIds);

        [OperationContract]
        GetPrinterConsumablesResponse GetPrinterConsumables(List<string> machineIds);

        [OperationContract]
        GetPrinterDeviceStateResponse GetPrinterDeviceState(List<string> machineIds);

        [OperationContract]
        UnverifyPrinterMaterialResponse UnverifyPrinterMaterial(UnverifyPrinterMaterialRequest request);

        [OperationContract]
        UnverifyPrinterToolResponse UnverifyPrinterTool(UnverifyPrinterToolRequest request);

        [OperationContract]
        GetPrinterCapabilitiesResponse GetPrinterCapabilities(GetPrinterCapabilitiesRequest request);

        [OperationContract]
        LockOnlineFeedersResponse LockOnlineFeeders(LockOnlineFeedersRequest request);

        [OperationContract]
        UnlockOnlineFeedersResponse UnlockOnlineFeeders(UnlockOnlineFeedersRequest request);
    }

    /// <summary>
    /// The callback through which the Core delivers the adapter's events.
    /// </summary>
    [ServiceContract(Namespace = Namespaces.Service)]
    public interface ISiplaceSetupCenterNotifyNewDuplex
    {
        /// <summary>
        /// One-way: the sender gets no reply and does not wait for the handler to finish, so an
        /// exception thrown while handling the event never returns to the sender. WCF requires a
        /// one-way operation to return void.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetupCenterEvent(SetupCenterEventDataRequest request);
    }
}
