/*
 * Exercises using, returning and adjusting part stock, debtor lookup and job numbering against the
 * static Store. The constructor gives every test a fresh WorkshopData holding one part with stock
 * 5 and one job, and xUnit creates a new instance per test. Results are checked in memory and, for
 * part use, also in the file read back from Store.DataFile.
 */
extern alias workshop;
using System;
using System.Linq;
using Xunit;
using workshop::WorkshopLiteWpf;

// WorkshopLite's machine, part and debtor jobs through the code the main window's handlers and
// UsedPartsWindow call; every stock change is saved at once.
public class WorkshopJobTests
{
    static WorkshopJobTests() { PresentationCoreNames.Install(); }

    readonly Part oil = new Part { Name = "Õli", PartNo = "OIL-1", Stock = 5, SellPrice = 12.5m };
    readonly Machine job = new Machine { TrNo = "TR-2026-0001" };

    public WorkshopJobTests()
    {
        // Store is static and shared, so it is reset here; otherwise parts and machines from
        // earlier tests would remain.
        Store.LoadFailed = false; Store.Data = new WorkshopData();
        Store.Data.Parts.Add(oil); Store.Data.Machines.Add(job);
    }

    [Fact]
    public void UsingAPartLowersStockAndRecordsItAtItsPrice()
    {
        StockOperations.Use(job, oil, 2);
        Assert.Equal(3, oil.Stock);
        var used = job.UsedParts.Single();
        // The used entry keeps the part's id, name and sell price at the time of use, with the
        // quantity as a decimal.
        Assert.Equal(new object[] { oil.Id, "Õli", 2m, 12.5m }, new object[] { used.PartId, used.Name, used.Quantity, used.SellPrice });
        // 2 units at 12.5 give a parts total of 25.
        Assert.Equal(25m, job.PartsTotal);
        // Reading the data file back shows the new stock was saved to disk as well as changed in
        // memory.
        Assert.Equal(3, BackupFiles.ReadXml<WorkshopData>(Store.DataFile).Parts.Single().Stock);
    }

    [Fact]
    public void UsingMoreThanInStockOrNothingIsRefusedAndChangesNothing()
    {
        // 6 exceeds the stock of 5, and 0 uses nothing.
        Assert.Throws<ArgumentException>(() => StockOperations.Use(job, oil, 6));
        Assert.Throws<ArgumentException>(() => StockOperations.Use(job, oil, 0));
        oil.Deleted = true;
        Assert.Throws<ArgumentException>(() => StockOperations.Use(job, oil, 1));
        // None of the refused calls changed the stock or added a used entry.
        Assert.Equal(5, oil.Stock);
        Assert.Empty(job.UsedParts);
    }

    [Fact]
    public void ReturningAUsedPartPutsItBack()
    {
        StockOperations.Use(job, oil, 2);
        StockOperations.Return(job, job.UsedParts[0]);
        Assert.Equal(5, oil.Stock);
        Assert.Empty(job.UsedParts);
    }

    [Fact]
    public void StockAdjustmentBelowZeroIsRefused()
    {
        // Going to exactly zero is allowed, but one more below it is refused.
        StockOperations.Adjust(oil, -5);
        Assert.Equal(0, oil.Stock);
        Assert.Throws<ArgumentException>(() => StockOperations.Adjust(oil, -1));
        Assert.Equal(0, oil.Stock);
    }

    [Fact]
    public void DebtorIsFoundByPhoneWrittenEitherWayAndByCompany()
    {
        Store.Data.Debtors.Add(new Debtor { Client = "Jaan", Phone = "5123 4567", Company = "Puit OÜ" });
        // The stored local number matches with either the +372 or the 00372 prefix, and the
        // company matches ignoring case and extra spaces.
        Assert.Single(DebtorCheck.Find("+372 5123 4567", "", ""));
        Assert.Single(DebtorCheck.Find("0037251234567", "", ""));
        Assert.Single(DebtorCheck.Find("", " puit  oü ", ""));
        Assert.Empty(DebtorCheck.Find("+44 5123 4567", "Other OÜ", "Jaan"));
    }

    [Fact]
    public void NextTrContinuesThisYearsNumbers()
    {
        string prefix = "TR-" + DateTime.Now.Year + "-";
        Store.Data.Machines.Clear();
        Assert.Equal(prefix + "0001", Store.NextTr());
        Store.Data.Machines.Add(new Machine { TrNo = prefix + "0007" });
        // Numbers from other years are ignored, so this year's 0007 leads to 0008.
        Store.Data.Machines.Add(new Machine { TrNo = "TR-1999-0042" });
        Assert.Equal(prefix + "0008", Store.NextTr());
    }
}
