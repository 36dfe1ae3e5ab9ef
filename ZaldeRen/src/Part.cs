/*
 * Serializable types for the parts inventory. Part is a stock item with purchase, sell and
 * minimum-stock values. UsedPart records a part applied to a machine and keeps its own name,
 * number, quantity and sell price. Machine.PartsTotal reads those UsedPart values, not the current
 * Part price. MachinePhoto references an image file by name, with a caption and a Primary flag.
 */
using System;
using System.Collections.Generic;

namespace ZaldeRen
{
    [System.Serializable]
    public class Part
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string Name = "";
        public string Manufacturer = "";
        public string PartNo = "";
        public List<string> CompatibleMachines = new List<string>();
        public string Fits = "";
        public string Notes = "";
        public string ImageFile = "";
        /// <summary>
        /// Stock and quantities are decimal, so fractional amounts can be held.
        /// </summary>
        public decimal Stock = 0m;
        public decimal PurchasePrice = 0m;
        public decimal SellPrice = 0m;
        public decimal MinStock = 0m;
        public string Category = "";
        public string Location = "";
        public string Supplier = "";
        public bool Deleted = false;
        public string DeletedAt = "";
    }

    [System.Serializable]
    public class UsedPart
    {
        public string Id = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Holds the Id of the Part this entry was taken from.
        /// </summary>
        public string PartId = "";
        public string Name = "";
        public string PartNo = "";
        public decimal Quantity = 0m;
        public decimal SellPrice = 0m;
        public string AddedAt = "";
    }

    [System.Serializable]
    public class MachinePhoto
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string FileName = "";
        public string Caption = "";
        public bool Primary = false;
        public string AddedAt = "";
    }
}
