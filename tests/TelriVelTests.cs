/*
 * Tests the workshop program's job numbering, backups, vehicle lookup, label payloads, debtor
 * matching and crash logs through the calls its windows make. The constructor gives each test an
 * empty WorkshopData, and the static constructor registers the PresentationCore names before any
 * test runs.
 */
extern alias telrivel;
using System;
using System.IO;
using System.Linq;
using Xunit;
using telrivel::ZaldeRen;

// TelriVel's jobs through the code its windows call. The store lives under XDG_DATA_HOME, which
// tests/run.sh points at a fresh folder.
public class TelriVelTests
{
    /// <summary>
    /// Only the in-memory data is reset; files under the store folder carry over between tests.
    /// </summary>
    public TelriVelTests() { Store.Data = new WorkshopData(); }

    static TelriVelTests() { PresentationCoreNames.Install(); }

    static Machine Car(string tr, string vin, string registration) => new Machine { TrNo = tr, SerialNo = vin, Registration = registration, Client = "Mari Maasikas", Phone = "5123 4567", DateIn = "01.02.2026", Manufacturer = "Toyota", Model = "Corolla" };

    [Fact]
    public void StoreSavesBacksUpRestoresAndNumbersJobs()
    {
        string year = DateTime.Now.Year.ToString();
        // Empty data starts the current year at 0001. With 0041 from this year and 0099 from an
        // earlier year, the next number is 0042, so other years are ignored.
        Assert.Equal("TR-" + year + "-0001", Store.NextTr());
        Store.Data.Machines.Add(Car("TR-" + year + "-0041", "", ""));
        Store.Data.Machines.Add(Car("TR-2001-0099", "", ""));
        Assert.Equal("TR-" + year + "-0042", Store.NextTr());
        string backup = Store.Backup();
        Assert.True(File.Exists(Path.Combine(backup, "workshop_data.xml")));
        Store.Data.Machines.Clear(); Store.Save();
        Store.Restore(backup);
        Assert.Equal(2, Store.Data.Machines.Count);
        // A folder path ending in .partial is refused. A damaged data file makes Restore throw,
        // and the two machines in memory remain.
        Assert.Throws<IOException>(() => Store.Restore(backup + ".partial"));
        File.WriteAllText(Path.Combine(backup, "workshop_data.xml"), "<WorkshopData><Machines>");
        Assert.ThrowsAny<Exception>(() => Store.Restore(backup));
        Assert.Equal(2, Store.Data.Machines.Count);
    }

    [Fact]
    public void VehicleSearchAndSameVehicleUseTheIdentifier()
    {
        Assert.Equal("123ABC", VehicleRecords.Identifier(" 123-abc "));
        var old = Car("TR-2025-0001", "JTDBR32E720012345", "123 ABC");
        var newer = Car("TR-2026-0003", "", "123abc");
        var gone = Car("TR-2026-0004", "", "123ABC"); gone.Deleted = true;
        var other = Car("TR-2026-0002", "WVWZZZ1JZXW000001", "777 XYZ");
        var all = new[] { old, newer, gone, other };
        // "1-" reduces to "1", under the two-character minimum, so nothing is found. "123 a"
        // becomes 123A, which matches both live cars by registration, newest TR number first, and
        // the deleted car is skipped. "e72001" matches only inside the first car's VIN.
        Assert.Empty(VehicleRecords.Search(all, "1-"));
        Assert.Equal(new[] { newer, old }, VehicleRecords.Search(all, "123 a"));
        Assert.Equal(new[] { old }, VehicleRecords.Search(all, "e72001"));
        // These cars match on registration although the newer one has no VIN; two cars with empty
        // identifiers do not match.
        Assert.True(VehicleRecords.SameVehicle(old, newer));
        Assert.False(VehicleRecords.SameVehicle(old, other));
        Assert.False(VehicleRecords.SameVehicle(Car("a", "", ""), Car("b", "", "")));
    }

    [Fact]
    public void LabelPayloadCarriesOnlyTheChosenFields()
    {
        var car = Car("TR-2026-0007", "JTDBR32E720012345", "123 ABC");
        var label = LabelContent.Create(car, new LabelFields { Client = true, Serial = true });
        // The payload is the program name and TR number, then one line per chosen field, with
        // Serial giving both a VIN line and a registration line. The QR matrix is square.
        Assert.Equal("TelriVel\nTR-2026-0007\nKlient: Mari Maasikas\nVIN: JTDBR32E720012345\nRegistrinumber: 123 ABC", label.Payload);
        Assert.Equal(label.Matrix.Count, label.Matrix[0].Length);
        Assert.Equal("TelriVel\nTR-2026-0007", LabelContent.Create(car, new LabelFields()).Payload);
        // A blank TR number is refused, and a 4000-character client name is too long for a QR
        // code.
        Assert.Throws<InvalidOperationException>(() => LabelContent.Create(Car(" ", "", ""), new LabelFields()));
        car.Client = new string('x', 4000);
        Assert.Throws<QRCoder.Exceptions.DataTooLongException>(() => LabelContent.Create(car, new LabelFields { Client = true }));
    }

    [Fact]
    public void DebtorIsFoundByPhoneWrittenEitherWayOrByCompany()
    {
        Store.Data.Debtors.Add(new Debtor { Client = "Jaan", Phone = "+372 5123 4567", Company = "Acme  OÜ" });
        // The stored phone with its country prefix matches both the bare number and the
        // 00-prefixed form. Company matching ignores case and the doubled space.
        Assert.Single(DebtorCheck.Find("51234567", "", ""));
        Assert.Single(DebtorCheck.Find("00372 5123 4567", "", ""));
        Assert.Single(DebtorCheck.Find("", "acme oü", ""));
        Assert.Empty(DebtorCheck.Find("5555 0000", "", ""));
        Assert.Empty(DebtorCheck.Find("", "", ""));
        Assert.Contains("Acme  OÜ", DebtorCheck.Describe(DebtorCheck.Find("51234567", "", "")));
    }

    [Fact]
    public void CrashLogIsWrittenWithItsFields()
    {
        string path = CrashLogger.Write("Test.Source", new InvalidOperationException("boom"));
        // Logs go under Store.LogDir with a crash_ prefix, and a null exception writes a
        // placeholder line in its place.
        Assert.StartsWith(Path.Combine(Store.LogDir, "crash_"), path);
        string text = File.ReadAllText(path);
        foreach (string part in new[] { "TelriVel crash log", "Allikas: Test.Source", "Versioon: 1.30.0", "Andmefail olemas", "InvalidOperationException: boom" })
            Assert.Contains(part, text);
        Assert.Contains("(exception puudub)", File.ReadAllText(CrashLogger.Write("x", null)));
    }
}
