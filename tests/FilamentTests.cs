/*
 * Exercises the filament inventory's Store the way its windows use it: batch adds, edits, usage
 * and weighings, archiving, soft deletion, filtering, CSV export and backup restore. Each test
 * gets its own temporary data folder and an empty InventoryData, and Dispose deletes the folder.
 */
extern alias filament;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using filament::FilamentLite;

// FilamentLite's jobs through Store, as MainWindow calls it after SpoolWindow and BalanceWindow.
public class FilamentTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a folder of its own.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "filament-" + Guid.NewGuid().ToString("N"));

    public FilamentTests() { Store.Root = folder; Store.Data = new InventoryData(); L.Code = "et"; }
    public void Dispose() { if (Directory.Exists(folder)) Directory.Delete(folder, true); }

    /// <summary>
    /// grams sets only RemainingGrams. Template(100) is therefore a spool with 100 of its 1000
    /// initial grams left, which is below its LowGrams of 150.
    /// </summary>
    static Spool Template(decimal grams = 1000) => new Spool { Brand = "Prusament", Material = "PLA", Color = "Punane", Hex = "#C0392B", Diameter = 1.75m, InitialGrams = 1000, RemainingGrams = grams, PurchasePrice = 25, LowGrams = 150, Location = "Riiul A", Notes = "uus" };

    [Fact]
    public void AddingSpoolsGivesIdsAndMovementsAndSaves()
    {
        Store.Add(Template(), 3);
        Assert.Equal(new[] { "FL-00001", "FL-00002", "FL-00003" }, Store.Data.Spools.Select(s => s.Id));
        Assert.Equal(3, Store.Data.Movements.Count(m => m.Kind == "Sissetulek" && m.Delta == 1000));
        Assert.Equal(3, Store.Read(Store.DataFile).Spools.Count);
        // Counts of 0 and 101 are refused, as is a colour that is not a hex code. The count of
        // three afterwards shows that a refused Add adds nothing.
        Assert.Throws<ArgumentException>(() => Store.Add(Template(), 101));
        Assert.Throws<ArgumentException>(() => Store.Add(Template(), 0));
        var bad = Template(); bad.Hex = "red";
        Assert.Throws<InvalidDataException>(() => Store.Add(bad, 1));
        Assert.Equal(3, Store.Data.Spools.Count);
    }

    [Fact]
    public void EditKeepsWeightsAndLogsTheChange()
    {
        Store.Add(Template(), 1);
        var edited = Store.Data.Spools[0].Copy(); edited.Brand = "Sunlu";
        Store.Edit(edited);
        Assert.Equal("Sunlu", Store.Data.Spools[0].Brand);
        Assert.Equal("Andmete muutmine", Store.Data.Movements.Last().Kind);
        var heavier = Store.Data.Spools[0].Copy(); heavier.RemainingGrams = 900;
        // An edit that changes RemainingGrams is refused, and the stored 1000 grams stay.
        Assert.Throws<InvalidOperationException>(() => Store.Edit(heavier));
        Assert.Equal(1000, Store.Data.Spools[0].RemainingGrams);
    }

    [Fact]
    public void UsageAndWeighingMoveTheBalanceWithinBounds()
    {
        Store.Add(Template(), 1);
        // With false the amount is usage: 1000 - 30 = 970, logged as a delta of -30. With true it
        // is the weighed total: 990 against 970 gives +20 under the weighing kind.
        Store.Change("FL-00001", 30, false, "detail");
        Assert.Equal(970, Store.Data.Spools[0].RemainingGrams);
        Assert.Equal(-30, Store.Data.Movements.Last().Delta);
        Store.Change("FL-00001", 990, true, "");
        Assert.Equal(20, Store.Data.Movements.Last().Delta);
        Assert.Equal("Kaalumine / parandus", Store.Data.Movements.Last().Kind);
        // Using 991 exceeds the 990 left, weighing 1001 exceeds the 1000 initial grams, and a
        // usage of 0 is refused; none of them moves the balance.
        Assert.Throws<InvalidOperationException>(() => Store.Change("FL-00001", 991, false, ""));
        Assert.Throws<InvalidOperationException>(() => Store.Change("FL-00001", 1001, true, ""));
        Assert.Throws<InvalidOperationException>(() => Store.Change("FL-00001", 0, false, ""));
        Assert.Equal(990, Store.Data.Spools[0].RemainingGrams);
    }

    [Fact]
    public void OnlyAnEmptySpoolIsArchivedAndRestored()
    {
        Store.Add(Template(), 1);
        // Archiving is refused while grams remain, and weighing to 0 allows it. An archived spool
        // cannot be weighed, and a second Archive call restores it.
        Assert.Throws<InvalidOperationException>(() => Store.Archive("FL-00001"));
        Store.Change("FL-00001", 0, true, "");
        Store.Archive("FL-00001");
        Assert.True(Store.Data.Spools[0].Archived);
        Assert.Throws<InvalidOperationException>(() => Store.Change("FL-00001", 10, true, ""));
        Store.Archive("FL-00001");
        Assert.False(Store.Data.Spools[0].Archived);
        Assert.Equal("Taastatud", Store.Data.Movements.Last().Kind);
    }

    [Fact]
    public void DeleteIsSoftAndKeepsHistory()
    {
        Store.Add(Template(), 2);
        Store.Delete("FL-00001");
        var gone = Store.Data.Spools.Single(s => s.Id == "FL-00001");
        // Deletion keeps the record, zeroes its weight and logs -1000, so the file holds three
        // movements: two incomings and the deletion. A second delete is refused.
        Assert.True(gone.Deleted); Assert.Equal(0, gone.RemainingGrams);
        Assert.Equal(-1000, Store.Data.Movements.Last().Delta);
        Assert.Equal(3, Store.Read(Store.DataFile).Movements.Count);
        Assert.Throws<InvalidOperationException>(() => Store.Delete("FL-00001"));
        Assert.Equal(new[] { "FL-00002" }, Store.Filter("", "", "", "", 0).Select(s => s.Id));
    }

    [Fact]
    public void FilterMatchesEveryWordAndTheStatus()
    {
        Store.Add(Template(), 1);
        var low = Template(100); low.Material = "PETG"; low.Location = "Kapp B"; Store.Add(low, 1);
        var empty = Template(0); empty.Brand = "Sunlu"; Store.Add(empty, 1);
        // Every search word must match some field: "petg kapp" matches spool 2's material and
        // location, while "petg riiul" finds nothing. Status 1 gives spools with grams left, 2 the
        // low one at 100 grams, 3 the empty one and 4 the archived one; the fourth argument
        // filters by brand.
        Assert.Equal(new[] { "FL-00002" }, Store.Filter("petg kapp", "", "", "", 0).Select(s => s.Id));
        Assert.Empty(Store.Filter("petg riiul", "", "", "", 0));
        Assert.Equal(new[] { "FL-00001", "FL-00002" }, Store.Filter("", "", "", "", 1).Select(s => s.Id));
        Assert.Equal(new[] { "FL-00002" }, Store.Filter("", "", "", "", 2).Select(s => s.Id));
        Assert.Equal(new[] { "FL-00003" }, Store.Filter("", "", "", "", 3).Select(s => s.Id));
        Assert.Equal(new[] { "FL-00003" }, Store.Filter("", "", "", "Sunlu", 0).Select(s => s.Id));
        Store.Archive("FL-00003");
        Assert.Equal(new[] { "FL-00003" }, Store.Filter("", "", "", "", 4).Select(s => s.Id));
    }

    [Fact]
    public void CsvExportQuotesCellsAndDefusesFormulas()
    {
        // Every cell is quoted with ';' between cells, inner quotes are doubled, and a cell
        // starting with '=' gets a leading apostrophe. The file holds a header line and one row.
        var s = Template(); s.Variant = "=SUM(A1)"; s.Location = "Riiul \"A\""; Store.Add(s, 1);
        string path = Path.Combine(folder, "out.csv");
        Store.Export(path, Store.Data.Spools);
        var lines = File.ReadAllLines(path, Encoding.UTF8);
        Assert.Equal(2, lines.Length);
        Assert.Contains("\"'=SUM(A1)\"", lines[1]);
        Assert.Contains("\"Riiul \"\"A\"\"\"", lines[1]);
        Assert.StartsWith("\"FL-00001\";\"Prusament\"", lines[1]);
    }

    [Fact]
    public void BackupRestoresAndDamagedFileIsRefused()
    {
        Store.Add(Template(), 2);
        string backup = Path.Combine(folder, "copy.xml");
        Store.Backup(backup);
        Store.Delete("FL-00001");
        Store.Restore(backup);
        Assert.False(Store.Data.Spools[0].Deleted);
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(folder, "backups")));
        // With FL-00001 and FL-00002 present, a NextId of 0 is refused on read. A truncated file
        // makes Restore throw while the two live spools stay.
        File.WriteAllText(backup, File.ReadAllText(backup).Replace("<NextId>3</NextId>", "<NextId>0</NextId>"));
        Assert.Throws<InvalidDataException>(() => Store.Read(backup));
        File.WriteAllText(backup, "<InventoryData><Version>1");
        Assert.ThrowsAny<Exception>(() => Store.Restore(backup));
        Assert.Equal(2, Store.Data.Spools.Count(x => !x.Deleted));
    }
}
