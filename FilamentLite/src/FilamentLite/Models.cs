/*
 * Holds the data model for a filament spool inventory: individual spools with their weights and
 * prices, movement entries that log changes against a spool, and InventoryData, which carries both
 * lists together with settings and a running id counter. Properties marked XmlIgnore are computed
 * from the stored values, so XmlSerializer persists only the raw fields and these are recalculated
 * on every read. Catalog supplies fixed brand, material and colour lists, with a hex code looked
 * up for each colour.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace FilamentLite {
    public class Spool {
        public string Id { get; set; }
        public string Brand { get; set; }
        public string Material { get; set; }
        public string Variant { get; set; }
        public string Color { get; set; }
        public string Hex { get; set; }
        public decimal Diameter { get; set; }
        public decimal InitialGrams { get; set; }
        public decimal RemainingGrams { get; set; }
        public decimal TareGrams { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal LowGrams { get; set; }
        public string Location { get; set; }
        public string Supplier { get; set; }
        public string Notes { get; set; }
        public DateTime Purchased { get; set; }
        public bool Archived { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// Prorates the purchase price by the share still on the spool: price 20, initial 1000 g
        /// and remaining 250 g give 5. A zero initial weight returns 0 instead of dividing by zero.
        /// </summary>
        [XmlIgnore] public decimal RemainingValue { get { return InitialGrams == 0 ? 0 : PurchasePrice * RemainingGrams / InitialGrams; } }
        /// <summary>
        /// Scales the price to one kilogram of the initial weight: 18 paid for 750 g gives 18 *
        /// 1000 / 750 = 24.
        /// </summary>
        [XmlIgnore] public decimal PricePerKg { get { return InitialGrams == 0 ? 0 : PurchasePrice * 1000m / InitialGrams; } }
        /// <summary>
        /// Computed in decimal and cast to double only at the end: 250 g left of 1000 g gives 25.0.
        /// </summary>
        [XmlIgnore] public double Percent { get { return InitialGrams == 0 ? 0 : (double)(RemainingGrams * 100m / InitialGrams); } }
        [XmlIgnore] public string ColorLabel { get { return L.T(Color); } }
        /// <summary>
        /// Deleted and archived spools never count as low, and the comparison is strict, so a spool
        /// holding exactly LowGrams is not low.
        /// </summary>
        [XmlIgnore] public bool IsLow { get { return !Deleted && !Archived && RemainingGrams < LowGrams; } }
        /// <summary>
        /// The checks run in order: archived wins over everything, then exactly zero grams, then
        /// the low threshold, and anything else is in stock. The chosen Estonian key goes through
        /// L.T.
        /// </summary>
        [XmlIgnore] public string Status { get { return L.T(Archived ? "Arhiveeritud" : RemainingGrams == 0 ? "Tühi" : IsLow ? "Vähe alles" : "Laos"); } }
        /// <summary>
        /// MemberwiseClone is shallow, but every member here is a string, a number, a DateTime or a
        /// bool, so the copy shares no mutable state with the source.
        /// </summary>
        public Spool Copy() { return (Spool)MemberwiseClone(); }
    }
    public class Movement {
        public DateTime Time { get; set; }
        public string SpoolId { get; set; }
        public string Product { get; set; }
        public string Kind { get; set; }
        public decimal Delta { get; set; }
        public decimal Balance { get; set; }
        public string Note { get; set; }
        [XmlIgnore] public string KindLabel { get { return L.T(Kind); } }
    }
    public class InventoryData {
        public IntakeProfile IntakeProfile = new IntakeProfile();
        public int Version = 1;
        public int NextId = 1;
        public string Language = "et";
        public string Theme = "ocean";
        public List<Spool> Spools = new List<Spool>();
        public List<Movement> Movements = new List<Movement>();
    }
    public static class Catalog {
        public static readonly string[] Brands = {"Bambu Lab","Prusament","Polymaker","eSUN","SUNLU","Creality","Anycubic","Elegoo","Overture","Flashforge","Fiberlogy","Spectrum","AzureFilm","FormFutura","3DJake","Fillamentum","Extrudr","Verbatim"};
        public static readonly string[] Materials = {"PLA","PLA+","PETG","ABS","ASA","TPU","TPE","PA (Nylon)","PC","PCTG","PVB","PET","PP","PVA","HIPS","BVOH","PLA-CF","PETG-CF","PA-CF","PA-GF","PC-CF"};
        public static readonly string[] Colors = {"Must","Valge","Hall","Hõbedane","Punane","Oranž","Kollane","Roheline","Sinine","Lilla","Roosa","Pruun","Beež","Kuldne","Läbipaistev","Mitmevärviline"};
        public static readonly string[] Hexes = {"#242830","#F7F7F2","#8A929D","#B7C1CB","#DB414C","#F28C33","#EBCB3F","#43A66B","#4285D4","#9162BE","#EC88B4","#89604B","#D5C1A0","#C5A348","#DCEFF0","#A785C5"};
        /// <summary>
        /// Hexes is matched to Colors by position, and both hold 16 entries. The lookup is an
        /// exact, case-sensitive match, so any unknown or null colour falls back to the default
        /// grey-blue code.
        /// </summary>
        public static string HexFor(string color) { var i = Array.IndexOf(Colors, color); return i >= 0 ? Hexes[i] : "#8995A3"; }
    }
}
