/*
 * Keeps the filament spool inventory as one XML document under the user's local application data
 * folder and holds the current copy in the static Data field. Every change works on a deep copy
 * from Clone, validates it and passes it to Save. Save first copies the current file into the
 * backups folder, then writes the new file through a temporary file, and only then replaces Data,
 * so Data is unchanged when validation or writing throws. Each change also appends a Movement
 * entry recording the new balance. Filter and Export read from Data without changing it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Xml;
namespace FilamentLite
{
public static class Store
{
    public static string Root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FilamentLite");
    public static string LicenseFile => System.IO.Path.Combine(Root, "license.key");
    public static string DataFile => System.IO.Path.Combine(Root, "filament-stock.xml");
    /// <summary>
    /// Replaced as a whole by Load and Save and never edited in place by the methods below.
    /// </summary>
    public static InventoryData Data = new InventoryData();
    static XmlSerializer serializer = new XmlSerializer(typeof(InventoryData));
    public static void EnsureFolders() { Directory.CreateDirectory(Root); Directory.CreateDirectory(System.IO.Path.Combine(Root, "backups")); }
    public static InventoryData Read(string path)
    {
        // DTDs are rejected, no external resources are resolved, and input is capped at 50,000,000
        // characters.
        var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, MaxCharactersInDocument = 50000000 };
        using (var reader = XmlReader.Create(path, settings)) { var value = (InventoryData)serializer.Deserialize(reader); Validate(value); return value; }
    }
    public static void Load()
    {
        EnsureFolders();
        if (File.Exists(DataFile)) Data = Read(DataFile);
    }
    /// <summary>
    /// Makes a deep copy by serializing to memory and reading it back, so changes to the copy never
    /// reach Data until Save succeeds.
    /// </summary>
    public static InventoryData Clone(InventoryData value)
    {
        using (var ms = new MemoryStream())
        {
            serializer.Serialize(ms, value); ms.Position = 0; return (InventoryData)serializer.Deserialize(ms);
        }
    }
    public static void ValidateSpool(Spool s)
    {
        if (string.IsNullOrWhiteSpace(s.Brand) || string.IsNullOrWhiteSpace(s.Material) || string.IsNullOrWhiteSpace(s.Color)) throw new InvalidDataException(L.T("Täida tootja, materjal ja värv."));
        // Remaining weight must lie between 0 and InitialGrams, and InitialGrams must be above 0
        // and at most 100000.
        if (s.InitialGrams <= 0 || s.InitialGrams > 100000 || s.RemainingGrams < 0 || s.RemainingGrams > s.InitialGrams || s.TareGrams < 0 || s.TareGrams > 10000 || s.PurchasePrice < 0 || s.PurchasePrice > 1000000 || s.LowGrams < 0 || s.LowGrams > 100000 || s.Diameter <= 0 || s.Diameter > 10)
            throw new InvalidDataException(L.T("Kontrolli kaalu, jääki ja hinda."));
        // A null Hex is tested as an empty string, so it fails the pattern.
        if (!Regex.IsMatch(s.Hex ?? "", "^#[0-9A-Fa-f]{6}$")) throw new InvalidDataException(L.T("Värvikood peab olema kujul #RRGGBB."));
    }
    public static void Validate(InventoryData data)
    {
        // NextId equal to int.MaxValue is rejected because Add increments it after building each
        // id.
        if (data == null || data.Version != 1 || data.Spools == null || data.Movements == null || data.NextId < 1 || data.NextId == int.MaxValue) throw new InvalidDataException(L.T("Vigane varukoopia."));
        var ids = new HashSet<string>();
        // Spool ids must be non-blank and unique, and the set built here is used to check the
        // movements below.
        foreach (var s in data.Spools) { if (s == null) throw new InvalidDataException(); ValidateSpool(s); if (string.IsNullOrWhiteSpace(s.Id) || !ids.Add(s.Id)) throw new InvalidDataException(L.T("Vigane varukoopia.")); }
        // Every movement must point at a spool still in the list, so deleted spools stay stored to
        // keep their history valid.
        foreach (var m in data.Movements) { if (m == null || !ids.Contains(m.SpoolId) || m.Balance < 0) throw new InvalidDataException(L.T("Vigane varukoopia.")); }
    }
    static void WriteAtomic(string path, InventoryData data)
    {
        // The random suffix keeps concurrent writers from colliding, and CreateNew fails rather
        // than overwriting an existing file.
        var tmp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            using (var stream = new FileStream(tmp, FileMode.CreateNew, FileAccess.Write, FileShare.None)) { serializer.Serialize(stream, data); stream.Flush(true); }
            // The target is only replaced after the data is flushed to disk, and finally removes
            // the temporary file if any step throws.
            if (File.Exists(path)) File.Replace(tmp, path, null); else File.Move(tmp, path);
        }
        finally { if (File.Exists(tmp)) File.Delete(tmp); }
    }
    public static void Save(InventoryData next)
    {
        Validate(next); EnsureFolders();
        // The name starts with a sortable UTC timestamp, so ordering names in descending order
        // puts the newest backups first.
        if (File.Exists(DataFile)) File.Copy(DataFile, System.IO.Path.Combine(Root, "backups", DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fffffff") + "-" + Guid.NewGuid().ToString("N") + ".xml"));
        WriteAtomic(DataFile, next); Data = next;
        // Keeps the 20 newest backups, and failures while pruning are ignored because the save has
        // already finished.
        try { foreach (var old in Directory.GetFiles(System.IO.Path.Combine(Root, "backups"), "*.xml").OrderByDescending(x => x).Skip(20)) File.Delete(old); } catch { }
    }
    public static void Backup(string path) { Validate(Data); WriteAtomic(path, Data); }
    /// <summary>
    /// Read validates the file, and Save validates it again, backs up the current data and then
    /// replaces it.
    /// </summary>
    public static void Restore(string path) { Save(Read(path)); }
    static void Log(InventoryData data, Spool spool, string kind, decimal delta, string note)
    { data.Movements.Add(new Movement { Time = DateTime.Now, SpoolId = spool.Id, Product = spool.Brand + " · " + spool.Material + " · " + spool.Color, Kind = kind, Delta = delta, Balance = spool.RemainingGrams, Note = note ?? "" }); }
    public static void Add(Spool template, int quantity)
    {
        // The template is checked before any copy is made, so a bad template adds nothing.
        ValidateSpool(template); if (quantity < 1 || quantity > 100) throw new ArgumentException(L.T("Poolide arv peab olema 1–100."));
        var next = Clone(Data);
        for (int i = 0; i < quantity; i++)
        {
            var s = template.Copy();
            // With NextId 7 the id becomes FL-00007 and NextId 8, and ids already in use are
            // skipped.
            do s.Id = "FL-" + next.NextId++.ToString("D5"); while (next.Spools.Any(x => x.Id == s.Id));
            s.Archived = false; s.Deleted = false; next.Spools.Add(s); Log(next, s, "Sissetulek", s.RemainingGrams, s.Notes);
        }
        Save(next);
    }
    public static void Edit(Spool edited)
    {
        ValidateSpool(edited);
        var next = Clone(Data); int i = next.Spools.FindIndex(x => x.Id == edited.Id); if (i < 0) throw new InvalidOperationException();
        var current = next.Spools[i]; if (current.Deleted) throw new InvalidOperationException(L.T("Pool on kustutatud."));
        // Weight fields must match the stored spool, so weight changes go through Change, which
        // logs them.
        if (current.RemainingGrams != edited.RemainingGrams || current.InitialGrams != edited.InitialGrams) throw new InvalidOperationException(L.T("Muuda jääki kaalumise kaudu."));
        // Logs a zero delta because this edit cannot change the weight.
        next.Spools[i] = edited.Copy(); Log(next, edited, "Andmete muutmine", 0, ""); Save(next);
    }
    public static void Change(string id, decimal amount, bool absolute, string note)
    {
        // Single throws when no spool, or more than one spool, has the id.
        var next = Clone(Data); var s = next.Spools.Single(x => x.Id == id);
        if (s.Deleted || s.Archived || (!absolute && amount <= 0)) throw new InvalidOperationException(L.T("Kontrolli kogust."));
        // Relative use of 150 on 800 g gives 650 and a delta of -150, while an absolute reading of
        // 900 on 650 g with 1000 g initial gives +250.
        decimal newValue = absolute ? amount : s.RemainingGrams - amount; if (newValue < 0 || newValue > s.InitialGrams) throw new InvalidOperationException(L.T("Jääk peab olema 0 ja algkaalu vahel."));
        var delta = newValue - s.RemainingGrams; s.RemainingGrams = newValue; Log(next, s, absolute ? "Kaalumine / parandus" : "Kasutamine", delta, note); Save(next);
    }
    public static void Archive(string id)
    {
        var next = Clone(Data); var s = next.Spools.Single(x => x.Id == id); if (s.Deleted) throw new InvalidOperationException(L.T("Pool on kustutatud."));
        // Only empty spools can be archived, and each call flips the flag, so the same call also
        // restores a spool.
        if (s.RemainingGrams != 0) throw new InvalidOperationException(L.T("Arhiveerida saab ainult tühja pooli.")); s.Archived = !s.Archived; Log(next, s, s.Archived ? "Arhiveeritud" : "Taastatud", 0, ""); Save(next);
    }
    public static void Delete(string id)
    {
        var next = Clone(Data); var s = next.Spools.Single(x => x.Id == id); if (s.Deleted) throw new InvalidOperationException(L.T("Pool on kustutatud."));
        // The spool is kept with zero weight and the Deleted flag, and the log entry records the
        // lost grams as a negative delta.
        decimal loss = s.RemainingGrams; s.RemainingGrams = 0; s.Deleted = true; Log(next, s, "Kustutatud", -loss, L.T("Pool eemaldati laost. Ajalugu säilib.")); Save(next);
    }
    public static IEnumerable<Spool> Filter(string search, string material, string color, string brand, int status)
    {
        IEnumerable<Spool> q = Data.Spools.Where(s => !s.Deleted);
        // Status 4 shows archived spools only, and every other value shows spools that are not
        // archived.
        q = status == 4 ? q.Where(s => s.Archived) : q.Where(s => !s.Archived);
        // Status 1 keeps spools with stock left, 2 keeps those with stock left and IsLow, 3 keeps
        // empty ones, and 0 or any other value adds no filter.
        if (status == 1) q = q.Where(s => s.RemainingGrams > 0); if (status == 2) q = q.Where(s => s.RemainingGrams > 0 && s.IsLow); if (status == 3) q = q.Where(s => s.RemainingGrams == 0);
        if (!string.IsNullOrEmpty(material)) q = q.Where(s => s.Material == material); if (!string.IsNullOrEmpty(color)) q = q.Where(s => s.Color == color); if (!string.IsNullOrEmpty(brand)) q = q.Where(s => s.Brand == brand);
        foreach (var part in (search ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // Copies the loop variable so that each deferred Where keeps its own term.
            var p = part;
            // Each word must appear somewhere in the joined fields, ignoring case, so the words
            // are combined with AND.
            q = q.Where(s => (s.Id + " " + s.Brand + " " + s.Material + " " + s.Variant + " " + s.Color + " " + s.ColorLabel + " " + s.Location + " " + s.Supplier + " " + s.Notes).IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0);
        }
        return q;
    }
    /// <summary>
    /// A value starting with =, +, -, @, a tab or a line break gets a leading apostrophe so
    /// spreadsheets do not read it as a formula. Embedded quotes are doubled.
    /// </summary>
    static string CsvCell(string value) { value = value ?? ""; if (value.Length > 0 && "=+-@\t\r\n".IndexOf(value[0]) >= 0) value = "'" + value; return "\"" + value.Replace("\"", "\"\"") + "\""; }
    public static void Export(string path, IEnumerable<Spool> rows)
    {
        var lines = new List<string>();
        lines.Add(string.Join(";", new[] { "ID", L.T("Tootja"), L.T("Materjal"), L.T("Variant"), L.T("Värv"), L.T("Asukoht"), L.T("Jääk (g)"), L.T("Algkaal (g)"), L.T("Ostuhind / pool (€)"), L.T("Jäägi väärtus (€)"), "EUR/kg" }.Select(CsvCell)));
        // Numbers use the current culture, so the semicolon separator avoids a clash with decimal
        // commas.
        foreach (var s in rows.Where(r => !r.Deleted)) lines.Add(string.Join(";", new[] { s.Id, s.Brand, s.Material, s.Variant, s.ColorLabel, s.Location, s.RemainingGrams.ToString(CultureInfo.CurrentCulture), s.InitialGrams.ToString(CultureInfo.CurrentCulture), s.PurchasePrice.ToString(CultureInfo.CurrentCulture), Math.Round(s.RemainingValue, 2).ToString(CultureInfo.CurrentCulture), Math.Round(s.PricePerKg, 2).ToString(CultureInfo.CurrentCulture) }.Select(CsvCell)));
        // Writes UTF-8 with a byte order mark so spreadsheet programs detect the encoding.
        File.WriteAllLines(path, lines, new UTF8Encoding(true));
    }
}
}
