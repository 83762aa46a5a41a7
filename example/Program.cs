/*
 * Runs a sample session through the SetupCenter proxy. It subscribes to two events, prints the
 * configuration, and builds two packaging units on the first machine of the first line. It then
 * creates them, reads them back and locks the first one, printing each result's error code and
 * message. Finally it waits and prints the connection state before the proxy is disposed.
 */
namespace Example
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Cyretix.As.Oib.SiplaceSetupCenter.Contracts.Data;
    using Cyretix.As.Oib.SiplaceSetupCenter.Proxy.Business.Objects;

    /// <summary>
    /// Connects to the SetupCenter adapter and the Core named in App.config, creates and locks packaging units,
    /// and prints what comes back and the events that arrive.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (var proxy = new SiplaceSetupCenter())
            {
                // Handlers are attached before any call so that reports raised by the Create and
                // Lock calls below can be printed.
                proxy.PackagingUnitCreated += request => Console.WriteLine("Event PackagingUnitCreated on {0}: {1}", request.Report.LinePath, Ids(request.Report.PackagingUnits));
                proxy.LockStateChanged += request => Console.WriteLine("Event LockStateChanged on {0}: {1}", request.Report.LinePath, Ids(request.Report.PackagingUnits));

                var configuration = proxy.GetConfiguration();
                Console.WriteLine("Factory location {0}", configuration.FactoryLocation);
                foreach (var line in configuration.Lines)
                {
                    Console.WriteLine("  Line {0}: {1}", line.LinePath, string.Join(", ", line.MachineIds));
                }

                // Needs at least one line with at least one machine; an empty list throws
                // ArgumentOutOfRangeException here.
                string machineId = configuration.Lines[0].MachineIds[0];
                // The 14-digit UTC stamp makes ids unique per run, giving Example-<stamp>-1 at
                // Track-1 and Example-<stamp>-2 at Track-2; two runs in the same second repeat
                // them.
                string stamp = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
                var units = new[] { 1, 2 }.Select(number => new PackagingUnit
                {
                    Id = "Example-" + stamp + "-" + number,
                    ComponentName = "R0402-10k",
                    Quantity = 5000,
                    ComponentLocation = new ComponentLocation { MachineId = machineId, Location = "Track-" + number },
                }).ToArray();

                foreach (var result in proxy.Create(units)) Console.WriteLine("Create: {0} {1}", result.ErrorCode, result.Message);
                foreach (var result in proxy.Get(units)) Console.WriteLine("Get: {0} {1}", result.ErrorCode, result.Message);
                // Only units[0] is locked, so the second unit stays unlocked.
                foreach (var result in proxy.LockPackagingUnits(new List<PackagingUnit> { units[0] }, "Example lock").Results) Console.WriteLine("Lock: {0} {1}", result.ErrorCode, result.Message);

                // The pause lets events that arrive within a second print before the connection
                // state is read and the proxy disposed.
                Thread.Sleep(1000);
                Console.WriteLine("Connection state: {0}", proxy.GetConnectionStateDetails());
            }
        }

        /// <summary>
        /// Joins the ids with ", "; an empty report gives an empty string.
        /// </summary>
        private static string Ids(IEnumerable<PackagingUnit> units)
        {
            return string.Join(", ", units.Select(unit => unit.Id));
        }
    }
}
