// Part of the stand-ins in stubs/: a machine of the SetupCenter adapter stand-in, read from machines.txt.
namespace SetupCenterStandIns
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// A placement machine or a printer of the adapter stand-in.
    /// </summary>
    public class Machine
    {
        public string Id;
        public string LinePath;
        public string SetupName;
        public string RecipeName;
        public bool IsPrinter;
        public string MaterialId;
        public string ToolId;
        public bool MaterialVerified;
        public bool ToolVerified;

        /// <summary>Thresholds of a placement machine, consumable levels of a printer.</summary>
        public Dictionary<string, int> Values = new Dictionary<string, int>();

        /// <summary>
        /// Reads the seed file: returns the machines and sets the factory location.
        /// </summary>
        public static List<Machine> Load(string path, out string factoryLocation)
        {
            factoryLocation = null;
            var machines = new List<Machine>();
            foreach (var line in File.ReadAllLines(path))
            {
                var words = line.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                if (words[0] == "FactoryLocation")
                {
                    factoryLocation = words[1];
                    continue;
                }

                var machine = new Machine { Id = words[1], LinePath = words[2], SetupName = words[3], RecipeName = words[4], IsPrinter = words[0] == "Printer" };
                int fixedWords = 5;
                if (machine.IsPrinter)
                {
                    machine.MaterialId = words[5];
                    machine.ToolId = words[6];
                    machine.MaterialVerified = machine.ToolVerified = true;
                    fixedWords = 7;
                }
                foreach (var pair in words.Skip(fixedWords).Select(word => word.Split('=')))
                {
                    machine.Values[pair[0]] = int.Parse(pair[1]);
                }
                machines.Add(machine);
            }
            return machines;
        }
    }
}
