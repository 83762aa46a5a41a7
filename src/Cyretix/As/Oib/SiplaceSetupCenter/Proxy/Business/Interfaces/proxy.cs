namespace Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Interfaces
{
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects;
    using Cyretix.As.OIB.SiplaceSetupCenter.Proxy.Business.Types;
    using System;

    /// <summary>
    /// Defines the configurator lib interface.
    /// </summary>
    public interface IConfigure
    {
        /// <summary>
        /// Configures an instance with the specified endpoint.
        /// </summary>
        /// <param name="strEndpoint">Service endpoint address.</param>
        /// <param name="strBinding">Binding type to use for the service connection.</param>
        void ConfigureByEndpoint(string strEndpoint, string strBinding);

        /// <summary>
        /// Configures an instance with the named endpoint configuration.
        /// </summary>
        /// <param name="strEndpoinConfigurationName">Named endpoint configuration.</param>
        void ConfigureByConfiguration(string strEndpoinConfigurationName);

        /// <summary>
        /// Gets endpoint address used for configuring.
        /// </summary>
        string EndpointAddress { get; }

        /// <summary>
        /// Subscribes to watch the specific core. If there is an error while subscribing
        /// the method will return false otherwise it will return true. Each time this
        /// instance is disposed it will attempt to unsubscribe from watching the core.
        /// </summary>
        /// <param name="coreComputerName">Computer name of the core you want to watch for events.</param>
        /// <returns>
        /// True if no errors were detected while subscribing. If an error occurs during the
        /// subscribe process then this method will return false.
        /// </returns>
        bool SubscribeToCoreEvents(string coreComputerName);

        /// <summary>
        /// Subscribes to watch the specific core. If there is an error while subscribing
        /// the method will return false otherwise it will return true. Each time this
        /// instance is disposed it will attempt to unsubscribe from watching the core.
        /// </summary>
        /// <param name="coreComputerName">Computer name of the core you want to watch for events.</param>
        /// <param name="strCallbackName">Name of the callback service.</param>
        /// <returns>
        /// True if no errors were detected while subscribing. If an error occurs during the
        /// subscribe process then this method will return false.
        /// </returns>
        bool SubscribeToCoreEvents(string coreComputerName, string strCallbackName);

        /// <summary>
        /// Subscribes to watch the specific core. If there is an error while subscribing
        /// the method will return false otherwise it will return true.
        /// </summary>
        /// <param name="coreComputerName">Computer name of the core you want to watch for events.</param>
        /// <param name="strCallbackName">Name of the callback service.</param>
        /// <param name="bUnsubscribeWhenDisposing"> Boolean parameter that specifies whether the UnsubscribeFromCoreEvents method will be performed during Dispose or not. Will default to true if overload is not used.</param>
        /// <returns>
        /// True if no errors were detected while subscribing. If an error occurs during the
        /// subscribe process then this method will return false.
        /// </returns>
        bool SubscribeToCoreEvents(string coreComputerName, string strCallbackName, bool bUnsubscribeWhenDisposing);
        
        /// <summary>
        /// Subscribes to watch the specific core. If there is an error while subscribing
        /// the method will return false otherwise it will return true. Each time this
        /// instance is disposed it will attempt to unsubscribe from watching the core.
        /// </summary>
        /// <param name="coreComputerName">Computer name of the core you want to watch for events.</param>
        /// <param name="strCallbackName">Name of the callback service.</param>
        /// <param name="nPortNumber">The port number of the WSSetupCenter on the core.</param>
        /// <returns>
        /// True if no errors were detected while subscribing. If an error occurs during the
        /// subscribe process then this method will return false.
        /// </returns>
        bool SubscribeToCoreEvents(string coreComputerName, string strCallbackName, int nPortNumber);

        /// <summary>
        /// Subscribes to watch the specific core. If there is an error while subscribing
        /// the method will return false otherwise it will return true.
        /// </summary>
        /// <param name="coreComputerName">Computer name of the core you want to watch for events.</param>
        /// <param name="strCallbackName">Name of the callback service.</param>
        /// <param name="nPortNumber">The port number of the WSSetupCenter on the core.</param>
        /// <param name="bUnsubscribeWhenDisposing"> Boolean parameter that specifies whether the UnsubscribeFromCoreEvents method will be performed during Dispose or not. Will default to true if overload is not used.</param>
        /// <returns>
        /// True if no errors were detected while subscribing. If an error occurs during the
        /// subscribe process then this method will return false.
        /// </returns>
        bool SubscribeToCoreEvents(string coreComputerName, string strCallbackName, int nPortNumber, bool bUnsubscribeWhenDisposing);

        /// <summary>
        /// Unsubscribe from watching this core's events. This might be usefull if you're watching multiple cores.
        /// </summary>
        void UnsubscribeToCoreEvents();
    }

    /// <summary>
    /// The interface for communication with the SetupCenter component.
    /// </summary>
    public interface ISiplaceSetupCenter
    {
        /// <summary>
        /// Returns whether the connection is opened.
        /// </summary>
        bool IsConnected();

        /// <summary>
        /// Stack the packaging units specified in the repository for the actual setup on the indicated table/tray location.
        /// Re-stacking is only allowed if the transport based placement is activated.
        /// If the table is already placed the TablePlaced event is fired.
        /// </summary>
        /// <param name="packagingUnitLocations">An array of packaging unit locations.</param>
        /// <remarks>
        /// This function is not supported anymore because it does not fit the CYRETIX integration
        /// strategy.  Use it only for test purposes.
        /// </remarks>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        void Set(PackagingUnitLocation[] packagingUnitLocations);

        /// <summary>
        /// Refill the packaging units specified for the actual setup on the indicated table/tray location.
        /// Refill is only allowed if the transport based placement is activated and the table is placed.
        /// If the packaging unit is already placed the FeederPlacedEvent is fired.
        /// </summary>
        /// <param name="packagingUnitLocations">An array of packaging unit locations.</param>
        /// <remarks>
        /// This function is not supported anymore because it does not fit the CYRETIX integration
        /// strategy.  Use it only for test purposes.
        /// </remarks>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        void Refill(PackagingUnitLocation[] packagingUnitLocations);

        /// <summary>
        /// Removes the specified packaging units from the machine.
        /// If the packaging unit is already placed the FeederRemovedEvent is fired.
        /// </summary>
        /// <param name="strSetup">Setup barcode number.</param>
        /// <param name="componentLocations">An array of packaging unit locations.</param>
        /// <remarks>
        /// This function is not supported anymore because it does not fit the CYRETIX integration
        /// strategy.  Use it only for test purposes.
        /// </remarks>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        void TearDown(string strSetup, ComponentLocation[] componentLocations);

        /// <summary>
        /// Gets the current setup only containing Id, version, name, feeders placed, and tables placed as well as
        /// the associated packaging units with their respective placed location
        /// </summary>
        /// <param name="machineId">Id of the machine</param>
        /// <returns>A machine setup object</returns>
        MachineSetup GetReducedActualSetup(string machineId);

        /// <summary>
        /// Updates the packaging unit specified. Packaging unit must be valid and be apart of the actual setup.
        /// </summary>
        /// <param name="packagingUnits">Packaging units you wish to update.</param>
        /// <returns>A array of packaging unit results, where each result reports whether the Update request to that packaging unit succeeded. If it failed additional information is provided.</returns>
        PackagingUnitResult[] Update(PackagingUnit[] packagingUnits);

        /// <summary>
        /// Gets the packaging unit specified(if the Get has been registered for packaging units).
        /// Setup must be valid and be apart of the actual setup. 
        /// </summary>
        /// <param name="packagingUnits">Packaging units you wish to get.</param>
        /// <returns>A array of packaging unit results, where each result reports whether the Get request to that packaging unit succeeded. If it failed additional information is provided.</returns>
        PackagingUnitResult[] Get(PackagingUnit[] packagingUnits);

        /// <summary>
        /// Creates the packaging unit specified.
        /// Packaging unit must be valid and must not already belong to the actual setup.
        /// </summary>
        /// <param name="packagingUnits">Packaging units you wish to create.</param>
        /// <returns>A array of packaging unit results, where each result reports whether the Create request to that packaging unit succeeded. If it failed additional information is provided.</returns>
        PackagingUnitResult[] Create(PackagingUnit[] packagingUnits);

        /// <summary>
        /// Deletes the packaging unit specified. Packaging unit must be valid and be apart of the actual setup.
        /// </summary>
        /// <param name="packagingUnits">Packaging units you wish to delete.</param>
        /// <returns>A array of packaging unit results, where each result reports whether the Delete request to that packaging unit succeeded. If it failed additional information is provided.</returns>
        PackagingUnitResult[] Delete(PackagingUnit[] packagingUnits);

        /// <summary>
        /// Activates the packaging units specified in a component location array. If the packaging unit is already
        /// active the PackagingUnitActivate event is fired. Applies only to packaging unit, which has full information
        /// for the setup splice chain
        /// </summary>
        /// <param name="componentLocations">An array of packaging unit addresses.</param>
        /// <remarks>
        /// This function is not supported anymore because it does not fit the CYRETIX integration
        /// strategy.  Use it only for test purposes.
        /// </remarks>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        void Activate(ComponentLocation[] componentLocations);

        /// <summary>
        /// Deactivates the packaging unit specified in the component location array.
        /// </summary>
        /// <param name="componentLocations">An array of packaging unit addresses.</param>
        /// <param name="reason">The behavior after consumption.
        ///    None (default)
        ///    Waste
        ///    Ignore (don't update inventory)
        /// </param>
        /// <remarks>
        /// This function is not supported anymore because it does not fit the CYRETIX integration
        /// strategy.  Use it only for test purposes.
        /// </remarks>
        [Obsolete("This function is not supported anymore because it does not fit the CYRETIX integration strategy.  Use it only for test purposes.")]
        void Deactivate(ComponentLocation[] componentLocations, string reason);

        /// <summary>
        /// Lock the packaging unit, so it cannot be removed or used.
        /// </summary>
        /// <param name="puIDs">A list of packaging unit Ids .</param>
        /// <param name="reason">The reason for locking.</param>
        void Lock(PackagingUnit[] puIDs, string reason);

        /// <summary>
        /// Unlock the packaging unit.
        /// </summary>
        /// <param name="puIDs">A list of packaging unit Ids .</param>
        void Unlock(PackagingUnit[] puIDs);

        /// <summary>
        /// Sets the message level.
        /// </summary>
        void SetMessageLevel(int messageLevel);

        /// <summary>
        /// Gets the database name.
        /// </summary>
        string GetDatabaseName();

        /// <summary> 
        /// Returns the current configuration of the SiplaceSetupCenter component. 
        /// </summary>
        Configuration GetConfiguration();

        /// <summary>
        /// This is part of the CYRETIX integration strategy.  It is only intended
        /// to be used by the CYRETIX services, not by other applications.  Since
        /// this is an CYRETIX event, it is not ISO complient.
        /// <para>
        /// When the hardware detect's a packaging unit located through the instant path, the instant
        /// feeder placed event is sent. If no feeder is present, one will be generated for both the on-line
        /// and off-line verification types. The verification type controls which verification(s)
        /// are preformed. If a feeder detection doesn't match the actual setup, then an InstantFeederRemoved event is
        /// sent.
        /// </para><para>
        /// If neither integrated server nor this component must compare transport positions
        /// with the actual setup, then this function simply has no effect.
        /// </para>
        /// </summary>
        /// <param name="verificationType">Offline, Online, or Both</param>
        void FireInstantFeederPlacedEvents(VerificationType verificationType);

        /// <summary>
        /// Returns indicated packaging unit location for the provided packaging unit number, if
        /// the package unit exists within the actual application data.  This is useful to update
        /// the hardware state when manually manipulating packging units in the hardware.
        /// </summary>
        /// <param name="packagingUnits">A packaging unit to be located, using only the id field.</param>
        ComponentLocationResult[] GetPackagingUnitLocation(PackagingUnit[] packagingUnits);
        
        /// <summary>
        /// Updates the specified packaging unit regardless of whether the given packaging unit is apart of the current setup or not.
        /// Can be used for setup's existing in the machine and setup's existing in the SIPLACE OIB DB.
        /// </summary>
        /// <param name="packagingUnits">Packaging unit to be updated.</param>
        /// <returns>An array of packaging unit results, where each result reports whether the update succeeded. If it
        /// failed additional information is provided.</returns>
        PackagingUnitResult[] UpdateSinglePackagingUnit(PackagingUnit[] packagingUnits);
    }
}
