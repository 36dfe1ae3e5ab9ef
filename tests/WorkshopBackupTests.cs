/*
 * Drives the workshop program's USB backup. The engine writes a backup folder into a temporary
 * folder that the resolver returns as the drive. Verify checks that folder, Restore reads it back,
 * the scheduler runs backups through the dispatcher, and BackupTiming decides when one is due. The
 * tests also cover damaged settings, the store's daily auto backup, crash logs and the text table.
 * Each test gets a fresh drive folder, an empty store and no saved USB settings.
 */
extern alias workshop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Xunit;
using workshop::WorkshopLiteWpf;

// WorkshopLite's settings and backup jobs through the store, the USB backup engine and the
// scheduler, as Program, SettingsWindow, BackupSettingsWindow and CloseBackupWindow call them.
public class WorkshopBackupTests : IDisposable
{
    readonly string drive = Path.Combine(Path.GetTempPath(), "usb-" + Guid.NewGuid().ToString("N"));

    static WorkshopBackupTests() { PresentationCoreNames.Install(); }

    public WorkshopBackupTests()
    {
        Store.LoadFailed = false; Store.Data = new WorkshopData();
        Directory.CreateDirectory(drive);
        string settings = Path.Combine(Store.Root, "usb_backup_settings.xml");
        // Store.Root is shared across tests, so removing this file makes each scheduler start from
        // defaults.
        if (File.Exists(settings)) File.Delete(settings);
    }
    public void Dispose() { Directory.Delete(drive, true); }

    UsbBackupSettings Target(int keep = 10) => new UsbBackupSettings { VolumeId = "test-volume", DisplayPath = drive, KeepCopies = keep };
    /// <summary>
    /// Returns the temporary folder whatever the settings hold.
    /// </summary>
    string Resolve(UsbBackupSettings s) => drive;
    /// <summary>
    /// Captures a snapshot at the call, passes the given time through, and keeps only the finished
    /// folder's path.
    /// </summary>
    string Run(UsbBackupSettings s, DateTime now) => UsbBackupEngine.Create(s, BackupSnapshot.Capture(), now, Resolve, CancellationToken.None).Folder;

    [Fact]
    public void UsbBackupIsCreatedVerifiedAndRestorable()
    {
        Store.Data.Machines.Add(new Machine { TrNo = "TR-2026-0001", Client = "Mari" });
        string folder = Run(Target(), DateTime.UtcNow);
        // A finished backup has no .partial suffix and holds the data file, the program,
        // instructions, a manifest and legal texts. Verify accepts it while it is untouched.
        Assert.DoesNotContain(".partial", folder);
        foreach (string file in new[] { "workshop_data.xml", "WorkshopLite.exe", "RESTORE.txt", "backup_manifest.xml", "legal/LICENSE_EN.txt" })
            Assert.True(File.Exists(Path.Combine(folder, file)), file);
        UsbBackupEngine.Verify(folder, CancellationToken.None);
        Store.Data.Machines.Clear();
        Store.Restore(folder);
        Assert.Equal("Mari", Store.Data.Machines.Single().Client);
    }

    [Fact]
    public void TamperedBackupFailsVerification()
    {
        string folder = Run(Target(), DateTime.UtcNow);
        // One extra byte in RESTORE.txt makes Verify fail with the invalidBackup text, and Restore
        // refuses the same folder with an IOException.
        File.AppendAllText(Path.Combine(folder, "RESTORE.txt"), "x");
        var error = Assert.Throws<IOException>(() => UsbBackupEngine.Verify(folder, CancellationToken.None));
        Assert.Equal(Texts.Get("invalidBackup"), error.Message);
        Assert.Throws<IOException>(() => Store.Restore(folder));
    }

    [Fact]
    public void FileChangedAfterTheSnapshotFailsTheRun()
    {
        Directory.CreateDirectory(Store.ImageDir);
        string image = Path.Combine(Store.ImageDir, "part.png");
        File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
        // The snapshot records the 3-byte image. Rewriting the image with 4 bytes before Create
        // makes the run fail with sourceChanged.
        var snapshot = BackupSnapshot.Capture();
        File.WriteAllBytes(image, new byte[] { 1, 2, 3, 4 });
        try
        {
            var error = Assert.Throws<IOException>(() => UsbBackupEngine.Create(Target(), snapshot, DateTime.UtcNow, Resolve, CancellationToken.None));
            Assert.Equal(Texts.Get("sourceChanged"), error.Message);
            // The single folder under WorkshopLite_Backups is left with no subfolders, so nothing
            // of the failed run remains.
            Assert.Empty(Directory.GetDirectories(Directory.GetDirectories(Path.Combine(drive, "WorkshopLite_Backups"))[0]));
        }
        finally { File.Delete(image); }
    }

    [Fact]
    public void KeepCopiesRemovesTheOldestBackups()
    {
        var settings = Target(2);
        DateTime start = DateTime.UtcNow;
        // With KeepCopies at 2 and runs a minute apart, the third run removes the first.
        string first = Run(settings, start), second = Run(settings, start.AddMinutes(1)), third = Run(settings, start.AddMinutes(2));
        Assert.False(Directory.Exists(first));
        Assert.True(Directory.Exists(second) && Directory.Exists(third));
    }

    /// <summary>
    /// Runs a nested dispatcher frame until a Changed event arrives with Busy false, so the
    /// scheduler's queued work can finish. If the scheduler is already idle, no frame is pushed.
    /// </summary>
    static void Pump(BackupScheduler scheduler)
    {
        var frame = new DispatcherFrame();
        EventHandler stop = (s, e) => { if (!scheduler.Busy) frame.Continue = false; };
        scheduler.Changed += stop;
        if (scheduler.Busy) Dispatcher.PushFrame(frame);
        scheduler.Changed -= stop;
    }

    [Fact]
    public void SchedulerRecordsSuccessReportsCloseAndRefusesInvalidSettings()
    {
        var scheduler = new BackupScheduler { Resolver = Resolve };
        // Before Apply the detail shows the off text. After RunNow the success time is stored, and
        // the same LastBackup reads back from the saved settings file.
        Assert.Equal(Texts.Get("off"), scheduler.Detail);
        scheduler.Apply(Target());
        scheduler.RunNow();
        Pump(scheduler);
        Assert.Contains(Texts.Get("lastSuccess"), scheduler.Detail);
        Assert.NotEqual(DateTime.MinValue, scheduler.Settings.LastSuccessUtc);
        string error;
        Assert.Equal(scheduler.Settings.LastBackup, UsbBackupSettings.Load(out error).LastBackup);

        var reports = new List<string>();
        scheduler.Resolver = s => { throw new IOException(Texts.Get("driveMissing")); };
        // With the resolver throwing, PrepareClose reports exactly once, with false and the
        // drive-missing message.
        scheduler.PrepareClose((ok, message) => reports.Add(ok + ":" + message));
        Pump(scheduler);
        Assert.Equal(new[] { "False:" + Texts.Get("driveMissing") }, reports);

        var invalid = Target(); invalid.KeepCopies = 0;
        // KeepCopies 0 is refused, and the applied settings keep 10.
        Assert.Throws<IOException>(() => scheduler.Apply(invalid));
        Assert.Equal(10, scheduler.Settings.KeepCopies);
    }

    [Fact]
    public void BackupIsDueByIntervalAndNotTwiceAMinute()
    {
        DateTime now = new DateTime(2026, 12, 1, 12, 0, 0, DateTimeKind.Utc);
        var settings = new UsbBackupSettings { Enabled = true, IntervalMinutes = 60 };
        // With an interval of 60 minutes: never attempted is due, and an attempt 30 seconds ago
        // blocks it. 59 minutes after the last success is not due, 60 is. A success dated a day
        // ahead counts as due, and a disabled schedule is not due.
        Assert.True(BackupTiming.Due(settings, now, DateTime.MinValue));
        Assert.False(BackupTiming.Due(settings, now, now.AddSeconds(-30)));
        settings.LastSuccessUtc = now.AddMinutes(-59);
        Assert.False(BackupTiming.Due(settings, now, DateTime.MinValue));
        settings.LastSuccessUtc = now.AddMinutes(-60);
        Assert.True(BackupTiming.Due(settings, now, DateTime.MinValue));
        settings.LastSuccessUtc = now.AddDays(1);
        Assert.True(BackupTiming.Due(settings, now, DateTime.MinValue));
        settings.Enabled = false;
        Assert.False(BackupTiming.Due(settings, now, DateTime.MinValue));
    }

    [Fact]
    public void DamagedUsbSettingsLoadAsDefaultsWithAnError()
    {
        Directory.CreateDirectory(Store.Root);
        File.WriteAllText(Path.Combine(Store.Root, "usb_backup_settings.xml"), "<UsbBackupSettings><KeepCopies>");
        string error;
        // A truncated settings file loads as defaults with Enabled off. The error starts with
        // settingsReadError, and a new scheduler shows the same text as its Detail.
        var settings = UsbBackupSettings.Load(out error);
        Assert.StartsWith(Texts.Get("settingsReadError"), error);
        Assert.False(settings.Enabled);
        Assert.Equal(error, new BackupScheduler().Detail);
    }

    [Fact]
    public void StoreSavesBacksUpAndMakesOneAutoBackupADay()
    {
        Store.Data.Machines.Add(new Machine { TrNo = "TR-2026-0009" });
        // Two saves leave both DataFile and DataBakFile, yet only one Auto_ folder exists for
        // today.
        Store.Save(); Store.Save();
        Assert.True(File.Exists(Store.DataFile) && File.Exists(Store.DataBakFile));
        string today = "Auto_" + DateTime.Now.ToString("yyyy-MM-dd") + "_";
        Assert.Single(Directory.GetDirectories(Store.AutoBackupDir, today + "*"));
        string backup = Store.Backup();
        Store.Data.Machines.Clear();
        Store.Restore(backup);
        Assert.Equal("TR-2026-0009", Store.Data.Machines.Single().TrNo);
        // Restoring from the Backup folder brings the job back, and a .partial path is refused.
        Assert.Throws<IOException>(() => Store.Restore(backup + ".partial"));
    }

    [Fact]
    public void CrashLogIsWritten()
    {
        string text = File.ReadAllText(CrashLogger.Write("Test", new ArgumentException("bad")));
        Assert.Contains("Workshop Lite crash log", text);
        Assert.Contains("ArgumentException: bad", text);
    }

    [Fact]
    public void EveryBackupTextExistsInAllThreeLanguages()
    {
        // Reads the private values table by reflection; every key in the used list must be
        // present.
        var table = (Dictionary<string, string[]>)typeof(Texts).GetField("values", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string[] used = { "settings", "heading", "folder", "browse", "enable", "minutes", "hours", "days", "onClose", "scheduleHelp", "keep", "contents", "privacy", "more", "status", "now", "last", "lastSuccess", "next", "intervalError", "retentionError", "folderError", "chooseFirst", "settingsReadError", "volumeError", "driveError", "differentDrive", "driveMissing", "linksError", "sourceChanged", "invalidBackup", "cleanupError", "closingTitle", "closingHelp", "closeFailed", "retry", "without", "back", "off", "waiting", "running" };
        Assert.Empty(used.Except(table.Keys));
        foreach (string language in new[] { "et", "en", "ru" })
        {
            Store.Data.Language = language;
            Assert.All(table.Keys, key => Assert.False(string.IsNullOrWhiteSpace(Texts.Get(key)), language + " " + key));
            // For each language every value must be non-blank, and the count of distinct values
            // must equal the key count, so no two keys share a text.
            Assert.Equal(table.Count, table.Keys.Select(Texts.Get).Distinct().Count());
        }
        Assert.Contains(".partial", Texts.RestoreInstructions);
    }
}
