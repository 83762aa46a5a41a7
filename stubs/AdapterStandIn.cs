// Stand-in of the SetupCenter adapter service, which commands placement machines and can't be had here.
// It keeps a few machines (machines.txt) and their packaging units in memory, answers every operation of
// the service contract from that state, and posts each change of the state to the Core stand-in as an event.
namespace SetupCenterStandIns
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Message;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Service;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;

    /// <summary>
    /// The SetupCenter adapter stand-in.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public class AdapterStandIn : ISiplaceSetupCenter
    {
        /// <summary>Database, exception and data errors of a packaging unit operation.</summary>
        public const int ManagementPUError = 2007, PUDataError = 2008, PUError = 2009;

        private static readonly int[] MessageLevels = { 1, 2, 4, 8 };

        private readonly object _lock = new object();
        private readonly Dictionary<string, Machine> _machines;
        private readonly Dictionary<string, PackagingUnit> _units = new Dictionary<string, PackagingUnit>();
        private readonly string _factoryLocation;
        private readonly string _databaseName;
        private readonly string _coreAddress;
        private readonly DateTime _started = DateTime.UtcNow;
        private bool? _connectedToCore;
        private DateTime _coreStateChanged;
        private int _messageLevel = 4;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="seedFile">The machines.</param>
        /// <param name="coreAddress">Base address of the Core stand-in ("http://host:port"); null for none.</param>
        public AdapterStandIn(string seedFile, string coreAddress)
        {
            string factoryLocation;
            _machines = Machine.Load(seedFile, out factoryLocation).ToDictionary(machine => machine.Id);
            _factoryLocation = factoryLocation;
            _databaseName = System.IO.Path.GetFileNameWithoutExtension(seedFile);
            _coreAddress = coreAddress;
            _coreStateChanged = _started;
        }

        public bool HasAdapterLicense()
        {
            // The stand-in holds no licence.
            return false;
        }

        public bool IsConnected()
        {
            return true;
        }

        public MachineSetup GetReducedActualSetup(string machineId)
        {
            lock (_lock)
            {
                return Setup(FindMachine(machineId), true);
            }
        }

        public Dictionary<string, MachineSetup> GetReducedActualSetups(List<string> machineIds)
        {
            lock (_lock)
            {
                return machineIds.Where(_machines.ContainsKey).ToDictionary(id => id, id => Setup(_machines[id], true));
            }
        }

        public Dictionary<string, MachineSetup> GetActualSetups(List<string> machineIds)
        {
            // Only machines with packaging units placed have a setup.
            lock (_lock)
            {
                return machineIds.Where(_machines.ContainsKey).Select(id => Setup(_machines[id], false))
                    .Where(setup => setup.PackagingUnitLocations.Count > 0).ToDictionary(setup => setup.MachineId);
            }
        }

        public List<PackagingUnitResult> Create(List<PackagingUnit> packagingUnits)
        {
            return ForEachUnit(packagingUnits, unit =>
            {
                if (string.IsNullOrEmpty(unit.Id)) return Failure(unit, PUDataError, "ERROR - Cannot create PackagingUnit: ID not provided! " + Describe(unit));
                if (_units.ContainsKey(unit.Id)) return Failure(unit, PUError, "ERROR - Cannot create PackagingUnit: already exists! " + Describe(unit));
                if (unit.ComponentLocation != null && !_machines.ContainsKey(unit.ComponentLocation.MachineId ?? string.Empty))
                    return Failure(unit, ManagementPUError, "ERROR - Cannot create PackagingUnit: machine not configured! " + Describe(unit));
                _units[unit.Id] = unit;
                return Success(unit, "Created PackagingUnit: " + Describe(unit));
            }, units => PostUnits(units, () => new PackagingUnitCreatedReport(), (request, report) => request.PackagingUnitCreatedReport = report));
        }

        public List<PackagingUnitResult> Update(List<PackagingUnit> packagingUnits)
        {
            // Only units of the actual setup, those at a location, are updated.
            return UpdateUnits(packagingUnits, true);
        }

        public List<PackagingUnitResult> UpdateSinglePackagingUnit(List<PackagingUnit> packagingUnits)
        {
            return UpdateUnits(packagingUnits, false);
        }

        public List<PackagingUnitResult> Get(List<PackagingUnit> packagingUnits)
        {
            return ForEachUnit(packagingUnits, unit => _units.ContainsKey(unit.Id ?? string.Empty)
                ? Success(_units[unit.Id], "Found PackagingUnit: " + Describe(_units[unit.Id]))
                : Failure(unit, PUError, "ERROR - PackagingUnit Not Found. ID = " + unit.Id), null);
        }

        public List<PackagingUnitResult> Delete(List<PackagingUnit> packagingUnits)
        {
            return ForEachUnit(packagingUnits, unit =>
            {
                PackagingUnit stored;
                if (!_units.TryGetValue(unit.Id ?? string.Empty, out stored)) return Failure(unit, PUError, "ERROR - Cannot delete PackagingUnit ID: '" + unit.Id + "' - PackagingUnit not found!");
                _units.Remove(stored.Id);
                return Success(stored, "Deleted PackagingUnit ID: '" + stored.Id + "'");
            }, units => PostUnits(units, () => new PackagingUnitDeletedReport(), (request, report) => request.PackagingUnitDeletedReport = report));
        }

        public List<ComponentLocationResult> GetPackagingUnitLocation(List<PackagingUnit> packagingUnits)
        {
            lock (_lock)
            {
                return packagingUnits.Select(unit =>
                {
                    PackagingUnit stored;
                    if (!_units.TryGetValue(unit.Id ?? string.Empty, out stored)) return LocationResult(unit.Id, null, PUError, "ERROR - PackagingUnit Not Found. ID = " + unit.Id);
                    if (stored.ComponentLocation == null) return LocationResult(unit.Id, null, PUError, "ERROR - PackagingUnit is not at a location. ID = " + unit.Id);
                    return LocationResult(unit.Id, stored.ComponentLocation, 0, "Located PackagingUnit ID = " + unit.Id);
                }).ToList();
            }
        }

        public void Set(List<PackagingUnitLocation> packagingUnitLocations)
        {
            ThrowOnError(SetPackagingUnits(packagingUnitLocations).Results);
        }

        public void Refill(List<PackagingUnitLocation> packagingUnitLocations)
        {
            ThrowOnError(RefillPackagingUnits(packagingUnitLocations).Results);
        }

        public void TearDown(string setup, List<ComponentLocation> componentLocations)
        {
            lock (_lock)
            {
                var wrongSetup = componentLocations.FirstOrDefault(location => _machines.ContainsKey(location.MachineId ?? string.Empty) && _machines[location.MachineId].SetupName != setup);
                if (wrongSetup != null) throw new FaultException("Machine '" + wrongSetup.MachineId + "' does not run setup '" + setup + "'");
                ThrowOnError(TearDownComponentLocations(componentLocations).Results);
            }
        }

        public PackagingUnitResponse TearDownPackaginUnits(TearDownPackaginUnitsRequest request)
        {
            var removed = new List<PackagingUnitLocation>();
            var results = ForEachUnit(request.PackagingUnits, unit =>
            {
                PackagingUnit stored;
                if (!_units.TryGetValue(unit.Id ?? string.Empty, out stored) || stored.ComponentLocation == null)
                    return Failure(unit, PUError, "ERROR - PackagingUnit is not at a location. ID = " + unit.Id);
                if (_machines[stored.ComponentLocation.MachineId].SetupName != request.Setup)
                    return Failure(unit, ManagementPUError, "ERROR - PackagingUnit is not part of setup '" + request.Setup + "'. ID = " + unit.Id);
                removed.Add(new PackagingUnitLocation { PackagingUnit = stored, ComponentLocation = stored.ComponentLocation });
                stored.ComponentLocation = null;
                stored.Active = false;
                return Success(stored, "Removed PackagingUnit ID = " + unit.Id);
            }, units => PostLocations(removed, () => new FeederRemovedReport(), (message, report) => message.FeederRemovedReport = report));
            return new PackagingUnitResponse { Results = results };
        }

        public void Activate(List<ComponentLocation> componentLocations)
        {
            ThrowOnError(ActivateComponentLocations(componentLocations).Results);
        }

        public void Deactivate(List<ComponentLocation> componentLocations, string reason)
        {
            ThrowOnError(DeactivateComponentLocations(componentLocations, reason).Results);
        }

        public void Lock(List<PackagingUnit> packagingUnits, string reason)
        {
            LockPackagingUnits(packagingUnits, reason);
        }

        public void Unlock(List<PackagingUnit> packagingUnits)
        {
            UnlockPackagingUnits(packagingUnits);
        }

        public PackagingUnitResponse LockPackagingUnits(List<PackagingUnit> packagingUnits, string reason)
        {
            return new PackagingUnitResponse { Results = ChangeLocks(packagingUnits, true, reason) };
        }

        public PackagingUnitResponse UnlockPackagingUnits(List<PackagingUnit> packagingUnits)
        {
            return new PackagingUnitResponse { Results = ChangeLocks(packagingUnits, false, null) };
        }

        public PackagingUnitLocationResponse SetPackagingUnits(List<PackagingUnitLocation> packagingUnitLocations)
        {
            var placed = new List<PackagingUnitLocation>();
            var results = ForEachLocation(packagingUnitLocations, (unit, location) =>
            {
                var occupant = UnitAt(location);
                if (occupant != null && occupant.Id != unit.Id) return LocationResult(unit.Id, location, PUError, "ERROR - Location is taken by PackagingUnit ID = " + occupant.Id);
                unit.ComponentLocation = location;
                placed.Add(new PackagingUnitLocation { PackagingUnit = unit, ComponentLocation = location });
                return LocationResult(unit.Id, location, 0, "Set PackagingUnit ID = " + unit.Id);
            }, () => PostLocations(placed, () => new FeederPlacedReport(), (request, report) => request.FeederPlacedReport = report));
            return new PackagingUnitLocationResponse { Results = results };
        }

        public PackagingUnitLocationResponse RefillPackagingUnits(List<PackagingUnitLocation> packagingUnitLocations)
        {
            var refilled = new List<PackagingUnit>();
            var results = ForEachLocation(packagingUnitLocations, (unit, location) =>
            {
                if (UnitAt(location) != unit) return LocationResult(unit.Id, location, PUError, "ERROR - PackagingUnit is not at this location. ID = " + unit.Id);
                unit.Quantity = packagingUnitLocations.First(entry => entry.PackagingUnit.Id == unit.Id).PackagingUnit.Quantity;
                refilled.Add(unit);
                return LocationResult(unit.Id, location, 0, "Refilled PackagingUnit ID = " + unit.Id + " to " + unit.Quantity);
            }, () => PostUnits(refilled, () => new PackagingQuantityChangedReport(), (request, report) => request.PackagingQuantityChangedReport = report));
            return new PackagingUnitLocationResponse { Results = results };
        }

        public ComponentLocationResponse TearDownComponentLocations(List<ComponentLocation> componentLocations)
        {
            var removed = new List<PackagingUnitLocation>();
            return AtLocations(componentLocations, unit =>
            {
                removed.Add(new PackagingUnitLocation { PackagingUnit = unit, ComponentLocation = unit.ComponentLocation });
                unit.ComponentLocation = null;
                unit.Active = false;
            }, "Removed", () => PostLocations(removed, () => new FeederRemovedReport(), (request, report) => request.FeederRemovedReport = report));
        }

        public ComponentLocationResponse ActivateComponentLocations(List<ComponentLocation> componentLocations)
        {
            var changed = new List<PackagingUnit>();
            return AtLocations(componentLocations, unit => { unit.Active = true; changed.Add(unit); }, "Activated",
                () => PostUnits(changed, () => new PackagingUnitUpdatedReport(), (request, report) => request.PackagingUnitUpdatedReport = report));
        }

        public ComponentLocationResponse DeactivateComponentLocations(List<ComponentLocation> componentLocations, string reason)
        {
            // Waste empties the unit; None and Ignore leave its quantity.
            var changed = new List<PackagingUnit>();
            return AtLocations(componentLocations, unit =>
            {
                unit.Active = false;
                if (reason == "Waste") unit.Quantity = 0;
                changed.Add(unit);
            }, "Deactivated", () => PostUnits(changed, () => new PackagingUnitUpdatedReport(), (request, report) => request.PackagingUnitUpdatedReport = report));
        }

        public void SetMessageLevel(int messageLevel)
        {
            if (!MessageLevels.Contains(messageLevel)) throw new FaultException("Unknown message level " + messageLevel);
            _messageLevel = messageLevel;
        }

        public string GetDatabaseName()
        {
            return _databaseName;
        }

        public Configuration GetConfiguration()
        {
            lock (_lock)
            {
                return new Configuration
                {
                    FactoryLocation = _factoryLocation,
                    Lines = _machines.Values.GroupBy(machine => machine.LinePath.Substring(0, machine.LinePath.LastIndexOf('/')))
                        .Select(line => new LineConfiguration { LinePath = line.Key, MachineIds = line.Select(machine => machine.Id).ToList() }).ToList(),
                };
            }
        }

        public void FireInstantFeederPlacedEvents(int verificationType)
        {
            if (verificationType < 1 || verificationType > 3) throw new FaultException("Unknown verification type " + verificationType);
            lock (_lock)
            {
                var placed = _units.Values.Where(unit => unit.ComponentLocation != null)
                    .Select(unit => new PackagingUnitLocation { PackagingUnit = unit, ComponentLocation = unit.ComponentLocation }).ToList();
                PostLocations(placed, () => new FeederPlacedReport(), (request, report) => request.InstantFeederPlacedReport = report);
            }
        }

        public CheckConnectionStateResponse CheckConnectionState(CheckConnectionStateRequest request)
        {
            lock (_lock)
            {
                if (request.ForceUpdateCoreConnectionState || !_connectedToCore.HasValue)
                {
                    UpdateCoreState(PingCore());
                }
                return new CheckConnectionStateResponse
                {
                    SetupCenterAdapterProcessId = Process.GetCurrentProcess().Id,
                    IsAdapterConnectedToSC = true,
                    IsAdapterConnectedToCore = _connectedToCore.Value,
                    AdapterToSCStateChangeDetected = _started,
                    AdapterToCoreStateChangeDetected = _coreStateChanged,
                };
            }
        }

        public GetActiveSetupAndRecipeResponse GetActiveSetupAndRecipe(List<string> machineIds)
        {
            return new GetActiveSetupAndRecipeResponse
            {
                Results = ForEachMachine(machineIds, false, machine => new ActiveSetupAndRecipe { SetupName = machine.SetupName, RecipeName = machine.RecipeName }),
            };
        }

        public GetComponentLevelIndicatorThresholdsResponse GetComponentLevelIndicatorThresholds(List<string> machineIds)
        {
            return new GetComponentLevelIndicatorThresholdsResponse
            {
                Results = ForEachMachine(machineIds, false, machine => machine.IsPrinter ? null : new ComponentLevelIndicatorThresholds { Thresholds = machine.Values }),
            };
        }

        public GetPrinterConsumablesResponse GetPrinterConsumables(List<string> machineIds)
        {
            return new GetPrinterConsumablesResponse { Results = ForEachMachine(machineIds, true, machine => new PrinterConsumables { Levels = machine.Values }) };
        }

        public GetPrinterDeviceStateResponse GetPrinterDeviceState(List<string> machineIds)
        {
            return new GetPrinterDeviceStateResponse
            {
                Results = ForEachMachine(machineIds, true, machine => new PrinterDeviceState { DeviceState = machine.MaterialVerified && machine.ToolVerified ? "Verified" : "Unverified" }),
            };
        }

        public UnverifyPrinterMaterialResponse UnverifyPrinterMaterial(UnverifyPrinterMaterialRequest request)
        {
            return ForEachMachine(new List<string> { request.MachineId }, true, machine =>
            {
                if (machine.MaterialId != request.MaterialId) return null;
                machine.MaterialVerified = false;
                Post(machine.Id, new PrinterMaterialUnverifiedReport { MaterialId = machine.MaterialId }, (message, report) => message.PrinterMaterialUnverifiedReport = report);
                return new UnverifyPrinterMaterialResponse();
            })[0];
        }

        public UnverifyPrinterToolResponse UnverifyPrinterTool(UnverifyPrinterToolRequest request)
        {
            return ForEachMachine(new List<string> { request.MachineId }, true, machine =>
            {
                if (machine.ToolId != request.ToolId) return null;
                machine.ToolVerified = false;
                Post(machine.Id, new PrinterToolUnverifiedReport { ToolId = machine.ToolId }, (message, report) => message.PrinterToolUnverifiedReport = report);
                return new UnverifyPrinterToolResponse();
            })[0];
        }

        public GetPrinterCapabilitiesResponse GetPrinterCapabilities(GetPrinterCapabilitiesRequest request)
        {
            return new GetPrinterCapabilitiesResponse
            {
                Results = ForEachMachine(request.MachineIds, true, machine => new PrinterCapabilities
                {
                    Capabilities = new[] { machine.MaterialId != null ? "MaterialVerification" : null, machine.ToolId != null ? "ToolVerification" : null }
                        .Concat(machine.Values.Keys.Select(consumable => consumable + "Monitoring")).Where(capability => capability != null).ToList(),
                }),
            };
        }

        public LockOnlineFeedersResponse LockOnlineFeeders(LockOnlineFeedersRequest request)
        {
            var split = SplitOnlineUnits(request.PackagingUnits, true, request.Reason);
            return new LockOnlineFeedersResponse { Locked = split[0], AlreadyLocked = split[1], NotLocked = split[2] };
        }

        public UnlockOnlineFeedersResponse UnlockOnlineFeeders(UnlockOnlineFeedersRequest request)
        {
            var split = SplitOnlineUnits(request.PackagingUnits, false, null);
            return new UnlockOnlineFeedersResponse { Unlocked = split[0], AlreadyUnlocked = split[1], NotUnlocked = split[2] };
        }

        private List<PackagingUnitResult> UpdateUnits(List<PackagingUnit> packagingUnits, bool onlyActualSetup)
        {
            return ForEachUnit(packagingUnits, unit =>
            {
                PackagingUnit stored;
                if (!_units.TryGetValue(unit.Id ?? string.Empty, out stored)) return Failure(unit, PUError, "ERROR - Cannot update PackagingUnit ID: '" + unit.Id + "', FL: '" + _factoryLocation + "' - PackagingUnit not found!");
                if (onlyActualSetup && stored.ComponentLocation == null) return Failure(unit, ManagementPUError, "ERROR - Cannot update PackagingUnit ID: '" + unit.Id + "' - not part of the actual setup!");
                stored.ComponentName = unit.ComponentName;
                stored.Quantity = unit.Quantity;
                return Success(stored, "Updated PackagingUnit: ID: '" + unit.Id + "' to FL: '" + _factoryLocation + "'");
            }, units => PostUnits(units, () => new PackagingUnitUpdatedReport(), (request, report) => request.PackagingUnitUpdatedReport = report));
        }

        private List<PackagingUnitResult> ChangeLocks(List<PackagingUnit> packagingUnits, bool locked, string reason)
        {
            return ForEachUnit(packagingUnits, unit =>
            {
                PackagingUnit stored;
                if (!_units.TryGetValue(unit.Id ?? string.Empty, out stored)) return Failure(unit, PUError, "ERROR - PackagingUnit Not Found. ID = " + unit.Id);
                stored.Locked = locked;
                stored.LockReason = reason;
                return Success(stored, (locked ? "Locked" : "Unlocked") + " PackagingUnit ID = " + unit.Id);
            }, units => PostUnits(units, () => new LockStateChangedReport(), (request, report) => request.LockStateChangedReport = report));
        }

        /// <summary>
        /// Locks or unlocks the units at a location, split into changed, unchanged and unknown or not at a location.
        /// </summary>
        private List<PackagingUnit>[] SplitOnlineUnits(List<PackagingUnit> packagingUnits, bool locked, string reason)
        {
            var split = new[] { new List<PackagingUnit>(), new List<PackagingUnit>(), new List<PackagingUnit>() };
            lock (_lock)
            {
                foreach (var unit in packagingUnits)
                {
                    PackagingUnit stored;
                    if (!_units.TryGetValue(unit.Id ?? string.Empty, out stored) || stored.ComponentLocation == null) split[2].Add(unit);
                    else if (stored.Locked == locked) split[1].Add(stored);
                    else
                    {
                        stored.Locked = locked;
                        stored.LockReason = reason;
                        split[0].Add(stored);
                    }
                }
                PostUnits(split[0], () => new LockStateChangedReport(), (request, report) => request.LockStateChangedReport = report);
            }
            return split;
        }

        /// <summary>
        /// Applies an operation to each unit under the lock, then reports the units it succeeded for.
        /// </summary>
        private List<PackagingUnitResult> ForEachUnit(List<PackagingUnit> packagingUnits, Func<PackagingUnit, PackagingUnitResult> operation, Action<List<PackagingUnit>> report)
        {
            lock (_lock)
            {
                var results = packagingUnits.Select(operation).ToList();
                if (report != null) report(results.Where(result => result.ErrorCode == 0).Select(result => result.PackagingUnit).ToList());
                return results;
            }
        }

        /// <summary>
        /// Applies an operation to each known unit at a known location under the lock, then reports.
        /// </summary>
        private List<ComponentLocationResult> ForEachLocation(List<PackagingUnitLocation> packagingUnitLocations, Func<PackagingUnit, ComponentLocation, ComponentLocationResult> operation, Action report)
        {
            lock (_lock)
            {
                var results = packagingUnitLocations.Select(entry =>
                {
                    string id = entry.PackagingUnit == null ? null : entry.PackagingUnit.Id;
                    PackagingUnit stored;
                    if (!_units.TryGetValue(id ?? string.Empty, out stored)) return LocationResult(id, entry.ComponentLocation, PUError, "ERROR - PackagingUnit Not Found. ID = " + id);
                    if (entry.ComponentLocation == null || !_machines.ContainsKey(entry.ComponentLocation.MachineId ?? string.Empty))
                        return LocationResult(id, entry.ComponentLocation, ManagementPUError, "ERROR - Machine not configured. ID = " + id);
                    return operation(stored, entry.ComponentLocation);
                }).ToList();
                report();
                return results;
            }
        }

        /// <summary>
        /// Applies an action to the unit at each location under the lock, then reports.
        /// </summary>
        private ComponentLocationResponse AtLocations(List<ComponentLocation> componentLocations, Action<PackagingUnit> action, string verb, Action report)
        {
            lock (_lock)
            {
                var results = componentLocations.Select(location =>
                {
                    var unit = UnitAt(location);
                    if (unit == null) return LocationResult(null, location, PUError, "ERROR - No PackagingUnit at " + location.MachineId + "/" + location.Location);
                    action(unit);
                    return LocationResult(unit.Id, location, 0, verb + " PackagingUnit ID = " + unit.Id);
                }).ToList();
                report();
                return new ComponentLocationResponse { Results = results };
            }
        }

        /// <summary>
        /// One result per machine: unknown machines, placement machines asked for printer data (and printers
        /// for machine data), and answers that are null fail.
        /// </summary>
        private List<T> ForEachMachine<T>(List<string> machineIds, bool printers, Func<Machine, T> answer) where T : MachineResult, new()
        {
            lock (_lock)
            {
                return machineIds.Select(id =>
                {
                    Machine machine;
                    T result = null;
                    string error = "Unknown machine";
                    if (_machines.TryGetValue(id ?? string.Empty, out machine))
                    {
                        error = printers && !machine.IsPrinter ? "Not a printer" : "Not available for this machine";
                        if (!printers || machine.IsPrinter) result = answer(machine);
                    }
                    result = result ?? new T { ErrorMessage = error + ": " + id };
                    result.MachineId = id;
                    result.Succeeded = result.ErrorMessage == null;
                    return result;
                }).ToList();
            }
        }

        private MachineSetup Setup(Machine machine, bool reduced)
        {
            return new MachineSetup
            {
                MachineId = machine.Id,
                SetupName = machine.SetupName,
                LinePath = machine.LinePath,
                PackagingUnitLocations = _units.Values.Where(unit => unit.ComponentLocation != null && unit.ComponentLocation.MachineId == machine.Id)
                    .Select(unit => new PackagingUnitLocation { PackagingUnit = reduced ? new PackagingUnit { Id = unit.Id } : unit, ComponentLocation = unit.ComponentLocation }).ToList(),
            };
        }

        private Machine FindMachine(string machineId)
        {
            Machine machine;
            if (!_machines.TryGetValue(machineId ?? string.Empty, out machine)) throw new FaultException("Unknown machine: " + machineId);
            return machine;
        }

        private PackagingUnit UnitAt(ComponentLocation location)
        {
            return _units.Values.FirstOrDefault(unit => unit.ComponentLocation != null
                && unit.ComponentLocation.MachineId == location.MachineId && unit.ComponentLocation.Location == location.Location);
        }

        private string Describe(PackagingUnit unit)
        {
            var location = unit.ComponentLocation ?? new ComponentLocation();
            return string.Format("machine: '{0}', location: '{1}', ID: '{2}', Qty: '{3}', PID: '{4}', LOCKREASON: '{5}' in FL: '{6}'.",
                location.MachineId, location.Location, unit.Id, unit.Quantity, unit.ComponentName, unit.LockReason, _factoryLocation);
        }

        private static PackagingUnitResult Success(PackagingUnit unit, string message)
        {
            return new PackagingUnitResult { PackagingUnit = unit, Message = message };
        }

        private static PackagingUnitResult Failure(PackagingUnit unit, int errorCode, string message)
        {
            return new PackagingUnitResult { PackagingUnit = unit, ErrorCode = errorCode, Message = message };
        }

        private static ComponentLocationResult LocationResult(string unitId, ComponentLocation location, int errorCode, string message)
        {
            return new ComponentLocationResult { PackagingUnitId = unitId, ComponentLocation = location, ErrorCode = errorCode, Message = message };
        }

        private static void ThrowOnError(List<ComponentLocationResult> results)
        {
            var errors = results.Where(result => result.ErrorCode != 0).Select(result => result.Message).ToList();
            if (errors.Count > 0) throw new FaultException(string.Join(" ", errors));
        }

        /// <summary>
        /// Reports units, one event per machine.
        /// </summary>
        private void PostUnits<TReport>(List<PackagingUnit> units, Func<TReport> create, Action<SetupCenterEventDataRequest, TReport> put) where TReport : PackagingUnitsReport
        {
            foreach (var machine in units.GroupBy(unit => unit.ComponentLocation == null ? null : unit.ComponentLocation.MachineId))
            {
                var report = create();
                report.PackagingUnits = machine.ToList();
                Post(machine.Key, report, put);
            }
        }

        /// <summary>
        /// Reports units at locations, one event per machine.
        /// </summary>
        private void PostLocations<TReport>(List<PackagingUnitLocation> locations, Func<TReport> create, Action<SetupCenterEventDataRequest, TReport> put) where TReport : PackagingUnitLocationsReport
        {
            foreach (var machine in locations.GroupBy(location => location.ComponentLocation.MachineId))
            {
                var report = create();
                report.PackagingUnitLocations = machine.ToList();
                Post(machine.Key, report, put);
            }
        }

        /// <summary>
        /// Posts one report, with the machine's line path and the factory location, to the Core.
        /// </summary>
        private void Post<TReport>(string machineId, TReport report, Action<SetupCenterEventDataRequest, TReport> put) where TReport : Report
        {
            Machine machine;
            report.MachineId = machineId;
            report.LinePath = _machines.TryGetValue(machineId ?? string.Empty, out machine) ? machine.LinePath : null;
            var request = new SetupCenterEventDataRequest { FactoryLocation = _factoryLocation };
            put(request, report);
            if (_messageLevel <= 2) Console.WriteLine("Event of machine '{0}': {1}", machineId, typeof(TReport).Name);
            if (_coreAddress == null) return;
            try
            {
                Publisher.Publish(_coreAddress, request);
                UpdateCoreState(true);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("Posting an event to the Core failed: " + exception.Message);
                UpdateCoreState(false);
            }
        }

        private bool PingCore()
        {
            if (_coreAddress == null) return false;
            var manager = CoreStandIn.Connect(_coreAddress);
            try
            {
                manager.GetServiceUtcTime(new UtcTimeRequest());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                Cyretix.As.Oib.Common.Utilities.EndpointHelper.CloseChannel(manager);
            }
        }

        private void UpdateCoreState(bool connected)
        {
            if (_connectedToCore != connected) _coreStateChanged = DateTime.UtcNow;
            _connectedToCore = connected;
        }
    }
}
