// A stand-in Loupe-enabled application: it logs through the stand-in agent Garvatec.Monitor.Log.
// Usage: StandInApp.exe <product> <application>, then one "<Severity> <caption>" line of standard
// input for each message; the session ends as Normal at the end of input.
using System;

using Garvatec.Monitor;

using Loupe.Extensibility.Data;

namespace Garvatec.StandInApp {
    internal static class Program {
        private static void Main(string[] args) {
            Log.Initializing += (sender, e) => {
                e.Configuration.Publisher.ProductName = args[0];
                e.Configuration.Publisher.ApplicationName = args[1];
            };
            Log.StartSession(null, 0, "Starting the stand-in application");

            string line;
            while ((line = Console.ReadLine()) != null) {
                string[] parts = line.Split(new[] { ' ' }, 2);
                if (Enum.TryParse(parts[0], true, out LogMessageSeverity severity)) {
                    Log.Write(severity, "StandIn", parts.Length > 1 ? parts[1] : "", null);
                }
                else {
                    Console.Error.WriteLine("Unknown severity: " + parts[0]);
                }
            }

            Log.EndSession(SessionStatus.Normal, 0, "End of input");
        }
    }
}
