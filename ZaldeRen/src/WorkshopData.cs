/*
 * Serializable root object that groups every machine, part, debtor and category together with the
 * intake profile and the display theme and language settings.
 */
using System.Collections.Generic;

namespace ZaldeRen
{
    [System.Serializable]
    public class WorkshopData
    {
        public IntakeProfile IntakeProfile = new IntakeProfile();
        public List<Machine> Machines = new List<Machine>();
        public List<Part> Parts = new List<Part>();
        public List<Debtor> Debtors = new List<Debtor>();
        public List<string> Categories = new List<string>();
        public string Theme = "ClassicLight";
        public string Language = "et";
    }
}
