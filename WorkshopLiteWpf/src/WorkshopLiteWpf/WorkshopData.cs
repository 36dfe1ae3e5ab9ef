/*
 * Defines the object graph saved as the workshop XML file. The root holds the intake profile,
 * machines, parts, repair guides, debtors, categories and the theme and language settings. Every
 * class uses public fields with default initializers, so elements missing from the file keep those
 * defaults. Each class has an XmlAnyElement array that catches unknown elements, so a
 * load-and-save cycle keeps data this model does not know about. Machines point to parts through
 * UsedPart entries that store their own name, number, quantity and price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WorkshopLiteWpf
{
    [Serializable]
    public class WorkshopData
    {
        public IntakeProfile IntakeProfile = new IntakeProfile();
        public List<Machine> Machines = new List<Machine>();
        public List<Part> Parts = new List<Part>();
        public List<RepairGuide> RepairGuides = new List<RepairGuide>();
        public List<Debtor> Debtors = new List<Debtor>();
        public List<string> Categories = new List<string>();
        public string Theme = "ClassicLight";
        public string Language = "et";
        /// <summary>
        /// Unknown child elements of the root are collected here and written back on save.
        /// </summary>
        [System.Xml.Serialization.XmlAnyElement] public System.Xml.XmlElement[] AdditionalData;
    }
    [Serializable]
    public class Machine
    {
        public decimal EstimatedPrice = 0m;
        public bool AutoCalculatePrice = false;
        /// <summary>
        /// This total is computed, not serialized. A null UsedParts list counts as empty; for
        /// example, 2 × 15.50 + 1 × 4 gives 35.
        /// </summary>
        [XmlIgnore] public decimal PartsTotal { get { return (UsedParts ?? new List<UsedPart>()).Sum(p => p.Quantity * p.SellPrice); } }
        /// <summary>
        /// With AutoCalculatePrice, an EstimatedPrice of 50 and a PartsTotal of 35 give 85; without
        /// it the result stays 50.
        /// </summary>
        [XmlIgnore] public decimal TotalEstimate { get { return AutoCalculatePrice ? EstimatedPrice + PartsTotal : EstimatedPrice; } }
        /// <summary>
        /// FinalPrice is stored on its own and is not derived from either estimate.
        /// </summary>
        public decimal FinalPrice = 0m;
        public bool Paid = false;
        public IntakeDetails Intake = new IntakeDetails();
        public bool Archived = false;
        public bool Deleted = false;
        public bool DeletedWasArchived = false;
        /// <summary>
        /// Each instance starts with a new 32-character hex Guid. A value in the file overwrites it
        /// on load, but an element without an Id gets a fresh one on every load.
        /// </summary>
        public string Id = Guid.NewGuid().ToString("N");
        public string TrNo = "";
        /// <summary>
        /// Dates are plain strings, and no format is enforced here.
        /// </summary>
        public string DateIn = "";
        public string Client = "";
        public string Phone = "";
        public string Company = "";
        public string Manufacturer = "";
        public string Model = "";
        public string SerialNo = "";
        public string PictureKind = "other";
        public string Fault = "";
        public string DoneWork = "";
        public string Notes = "";
        public string Status = "Ootab";
        public string DateOut = "";
        public string PaymentMethod = "";
        public string DeliveryMethod = "";
        public string TrackingCode = "";
        public string DeletedAt = "";
        public List<UsedPart> UsedParts = new List<UsedPart>();
        public List<MachinePhoto> Photos = new List<MachinePhoto>();
        [System.Xml.Serialization.XmlAnyElement] public System.Xml.XmlElement[] AdditionalData;
    }
    [Serializable]
    public class Part
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string Name = "";
        public string Manufacturer = "";
        public string PartNo = "";
        public string Fits = "";
        /// <summary>
        /// Stock and the stock limits are decimals, so fractional quantities are allowed.
        /// </summary>
        public decimal Stock = 0m;
        public decimal PurchasePrice = 0m;
        public decimal SellPrice = 0m;
        public decimal MinStock = 0m;
        public string Notes = "";
        public string ImageFile = "";
        public string PictureKind = "auto";
        public string Category = "";
        public string Location = "";
        public string Supplier = "";
        public bool Deleted = false;
        public string DeletedAt = "";
        [System.Xml.Serialization.XmlAnyElement] public System.Xml.XmlElement[] AdditionalData;
    }
    [Serializable]
    public class UsedPart
    {
        public string Id = Guid.NewGuid().ToString("N");
        /// <summary>
        /// PartId is a plain string, and nothing in this model checks that a matching Part exists.
        /// </summary>
        public string PartId = "";
        public string Name = "";
        public string PartNo = "";
        public decimal Quantity = 0m;
        /// <summary>
        /// The price is stored on the used part itself, so changing Part.SellPrice later does not
        /// change PartsTotal.
        /// </summary>
        public decimal SellPrice = 0m;
        public string AddedAt = "";
        [System.Xml.Serialization.XmlAnyElement] public System.Xml.XmlElement[] AdditionalData;
    }
    [Serializable]
    public class MachinePhoto
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string FileName = "";
        public string Caption = "";
        /// <summary>
        /// Nothing here limits a machine to one Primary photo.
        /// </summary>
        public bool Primary = false;
        public string AddedAt = "";
        [System.Xml.Serialization.XmlAnyElement] public System.Xml.XmlElement[] AdditionalData;
    }
}
