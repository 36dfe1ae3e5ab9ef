/*
 * Serializable record of one machine in the workshop: client, vehicle details, fault, work done,
 * pricing, status, payment and archive/delete flags, plus the parts it needs, the parts used on it
 * and its photos. Two read-only properties derive the price from UsedParts; both are marked
 * XmlIgnore, so they are recalculated on each read and never serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace ZaldeRen
{
    [System.Serializable]
    public class Machine
    {
        /// <summary>
        /// Each new instance gets a GUID formatted as 32 hex digits without hyphens.
        /// </summary>
        public string Id = Guid.NewGuid().ToString("N");
        public string TrNo = "";
        public string DateIn = "";
        public string Client = "";
        public string Phone = "";
        public string Company = "";
        public string Manufacturer = "";
        public string Model = "";
        public string SerialNo = "";
        public string PictureKind = "car";
        public string Registration = "";
        public string VehicleYear = "";
        public string Mileage = "";
        public string Engine = "";
        public string Fuel = "";
        public string Fault = "";
        public string DoneWork = "";
        public string Notes = "";
        public decimal EstimatedPrice = 0m;
        public bool AutoCalculatePrice = false;
        public decimal FinalPrice = 0m;
        public string Status = "Ootab";
        public string DateOut = "";
        public bool Paid = false;
        public string PaymentMethod = "";
        public bool Archived = false;
        public bool Deleted = false;
        public string DeletedAt = "";
        public bool DeletedWasArchived = false;
        public List<string> RequiredPartIds = new List<string>();
        public List<UsedPart> UsedParts = new List<UsedPart>();
        public List<MachinePhoto> Photos = new List<MachinePhoto>();
        public IntakeDetails Intake = new IntakeDetails();
        [XmlIgnore]
        public decimal PartsTotal
        {
            get
            {
                // A null UsedParts list counts as empty and gives 0; for example, 2 × 15.50 plus 1
                // × 4.00 gives 35.00.
                return (UsedParts ?? new List<UsedPart>()).Sum(p => p.Quantity * p.SellPrice);
            }
        }
        [XmlIgnore]
        public decimal TotalEstimate
        {
            get
            {
                // With auto-calculation off, the parts cost is ignored; with it on, an
                // EstimatedPrice of 50 and a PartsTotal of 35 give 85.
                if (!AutoCalculatePrice)
                    return EstimatedPrice;
                return EstimatedPrice + PartsTotal;
            }
        }
    }
}
