using System.Collections.Generic;
using System.Linq;

namespace ZaldeRen
{
    /// <summary>
    /// Finds earlier jobs of the same vehicle by registration number or VIN, whoever brought it in.
    /// </summary>
    public static class VehicleRecords
    {
        /// <summary>
        /// "123 abc" and "123-ABC" give the same identifier, 123ABC.
        /// </summary>
        public static string Identifier(string text)
        {
            return new string((text ?? "").ToUpperInvariant().Where(char.IsLetterOrDigit).ToArray());
        }

        public static List<Machine> Search(IEnumerable<Machine> machines, string text)
        {
            string key = Identifier(text);
            if (key.Length < 2) return new List<Machine>();
            return machines.Where(m => !m.Deleted && (Identifier(m.Registration).Contains(key) || Identifier(m.SerialNo).Contains(key))).OrderByDescending(m => m.TrNo).ToList();
        }

        public static bool SameVehicle(Machine a, Machine b)
        {
            string vin = Identifier(a.SerialNo), registration = Identifier(a.Registration);
            return (vin.Length > 0 && vin == Identifier(b.SerialNo)) || (registration.Length > 0 && registration == Identifier(b.Registration));
        }
    }
}
