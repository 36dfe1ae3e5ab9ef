/*
 * Holds the workshop's persistent state in one static WorkshopData object and manages its XML
 * file, backups and images, plus helpers for matching debtor entries and choosing the startup
 * language. Load fills Store.Data from the main file, then the .bak, then the newest automatic
 * snapshot, and throws if none of them can be read. Save writes a temporary file, reads it back,
 * and only then swaps it in with File.Replace, which keeps the old file as .bak. Save, Backup and
 * Restore all read and replace Store.Data, as do the debtor lookups and the TR number generator.
 * Imported photos are stored under Root, and only their file names go into the data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZaldeRen
{
/// <summary>
/// One debtor entry, serialized as part of WorkshopData; it holds strings only, and AddedAt is
/// stored as preformatted text rather than a DateTime.
/// </summary>
[System.Serializable]
public class Debtor
{
    /// <summary>
    /// Every new entry gets a 32-character hex GUID as Id and empty strings instead of nulls, so
    /// the matching code can call Trim and Regex on the fields without null checks.
    /// </summary>
    public Debtor() { Id = Guid.NewGuid().ToString("N"); Client = Phone = Company = Notes = ""; 
        Kind = "Võlg tasumata"; // serialisatsioonis keelest sõltumatu võti
        AddedAt = DateTime.Now.ToString("dd.MM.yyyy"); }
    public string Id { get; set; }
    public string Client { get; set; }
    public string Phone { get; set; }
    public string Company { get; set; }
    public string Kind { get; set; }
    public string Notes { get; set; }
    public string AddedAt { get; set; }
    // Olek tuletatakse liigist ja seda ei serialiseerita.
    [System.Xml.Serialization.XmlIgnore] public string State { get { return L.T(Kind); } }
}

public static class DebtorCheck
{
    /// <summary>
    /// Reduces a phone number to a comparison key: "+372 5123 4567" gives digits 37251234567, the
    /// 372 is dropped (11 digits) and 51234567 is returned. "0037251234567" gives the same key once
    /// the leading 00 is stripped. "+44 20 7946 0000" is kept as "+442079460000". Any result
    /// shorter than 7 digits gives "", which Find treats as no phone.
    /// </summary>
    public static string PhoneKey(string value)
    {
        var raw = (value ?? "").Trim();
        var digits = System.Text.RegularExpressions.Regex.Replace(raw, "[^0-9]", "");
        // 00 is an international prefix, so 00372... and +372... identify the same Estonian subscriber.
        bool international = raw.StartsWith("+") || digits.StartsWith("00");
        if (digits.StartsWith("00")) digits = digits.Substring(2);
        // The 372 is stripped only when the whole number is 10 or 11 digits long, and also when no
        // + or 00 was written, so "37251234567" and "51234567" match.
        if (digits.StartsWith("372") && digits.Length >= 10 && digits.Length <= 11) digits = digits.Substring(3);
        else if (international)
        {
            if (digits.Length < 7) return "";
            return "+" + digits;
        }
        // Domestic numbers keep no + sign, so a foreign number typed without its prefix never
        // equals the same number typed with "+".
        return digits.Length >= 7 ? digits : "";
    }

    /// <summary>
    /// Applies NFKC normalization, trims, collapses whitespace runs to one space and upper-cases
    /// with the invariant culture, so "  ab   cd " and "AB CD" give the same key "AB CD".
    /// </summary>
    public static string CompanyKey(string value)
    {
        return System.Text.RegularExpressions.Regex.Replace((value ?? "").Normalize(System.Text.NormalizationForm.FormKC).Trim(), @"\s+", " ").ToUpperInvariant();
    }

    /// <summary>
    /// Returns every stored debtor whose phone key equals the given phone's key, or whose non-empty
    /// company key equals the key of either the given company or the given client. Empty input keys
    /// never match, because a stored entry with an empty company key is skipped before comparing
    /// and an empty phone key is checked first.
    /// </summary>
    public static List<Debtor> Find(string phone, string company, string client)
    {
        var p = PhoneKey(phone); var c = CompanyKey(company);
        // The old form used "Client / contact" for this place. Keep matching those entries too, but
        // never show the value as both client and company.
        var oldClient = CompanyKey(client);
        // CompanyKey(x.Company) is worked out again for each comparison, so a lookup runs the
        // normalization up to three times per stored entry.
        return Records.Debts().Where(x => x != null &&
            ((!string.IsNullOrEmpty(p) && PhoneKey(x.Phone) == p) ||
             (!string.IsNullOrEmpty(CompanyKey(x.Company)) && (CompanyKey(x.Company) == c || CompanyKey(x.Company) == oldClient)))).ToList();
    }

    /// <summary>
    /// Each entry becomes a line of its non-blank client, company and phone joined by " • ", then a
    /// line with the Kind passed through L.T and, when there are notes, " — " and the notes.
    /// Entries are separated by a blank line.
    /// </summary>
    public static string Describe(IEnumerable<Debtor> entries)
    {
        return string.Join("\n\n", entries.Select(x => string.Join(" • ", new[] { x.Client, x.Company, x.Phone }.Where(v => !string.IsNullOrWhiteSpace(v))) + "\n" + L.T(x.Kind) + (string.IsNullOrWhiteSpace(x.Notes) ? "" : " — " + x.Notes)));
    }
}

public static class StartupLanguage
{
    /// <summary>
    /// Maps the installer's numeric language value to en, ru or et. Any other value, including
    /// null, gives null, and callers then leave the language unchanged.
    /// </summary>
    public static string FromInstaller(string value)
    {
        if (value == "1033") return "en";
        if (value == "1049") return "ru";
        if (value == "1061") return "et";
        return null;
    }

    /// <summary>
    /// The command line comes first: the first /language= argument with a known value wins and ends
    /// the method. The registry value is used only when neither the data file nor its .bak exists.
    /// The result is written into the current Store.Data, so a later Load that assigns a new object
    /// replaces it.
    /// </summary>
    public static void Apply()
    {
        foreach (var argument in Environment.GetCommandLineArgs().Skip(1))
            if (argument.StartsWith("/language=", StringComparison.OrdinalIgnoreCase))
            {
                // The substring starts at 10, the length of "/language=", so "/language=1061"
                // gives "1061". Unknown values are skipped and the loop goes on to later
                // arguments.
                var fromInstaller = FromInstaller(argument.Substring(10));
                if (fromInstaller != null) { Store.Data.Language = fromInstaller; return; }
            }
        // A valid old/current data file can already carry the customer's language. Do not let a stale
        // HKCU value silently replace it on startup.
        if (System.IO.File.Exists(Store.DataFile) || System.IO.File.Exists(Store.DataBakFile)) return;
        try
        {
            // A missing key gives null, which FromInstaller maps to null. Access errors are
            // swallowed below, so a locked-down registry only means no language is set.
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\TelriVel"))
            {
                var fromInstaller = FromInstaller(key == null ? null : Convert.ToString(key.GetValue("InstallerLanguage"), System.Globalization.CultureInfo.InvariantCulture));
                if (fromInstaller != null) Store.Data.Language = fromInstaller;
            }
        }
        catch (System.Security.SecurityException) { }
        catch (UnauthorizedAccessException) { }
    }
}

public static class Store
{
    /// <summary>
    /// All files live under the user's LocalApplicationData folder. The .bak and .tmp paths are
    /// derived from DataFile because Save and Load depend on those exact names.
    /// </summary>
    public static readonly string Root = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "TelriVel");
    public static readonly string DataFile = Path.Combine(Root, "workshop_data.xml");
    public static readonly string DataBakFile = DataFile + ".bak";
    public static readonly string DataTmpFile = DataFile + ".tmp";
    public static readonly string ImageDir = Path.Combine(Root, "images");
    public static readonly string MachineImageDir = Path.Combine(Root, "machine_images");
    public static readonly string LicenseFile = Path.Combine(Root, "license.key");
    public static readonly string BackupDir = Path.Combine(Root, "backups");
    public static readonly string AutoBackupDir = Path.Combine(BackupDir, "auto");
    public static readonly string LogDir = Path.Combine(Root, "logs");
    /// <summary>
    /// Upper limit of Auto_ snapshot folders kept by CleanupAutoBackups. Older ones by name order
    /// are deleted.
    /// </summary>
    public const int MaxAutoBackups = 30;
    /// <summary>
    /// Shared mutable model that the whole file reads and replaces. Load, Restore and
    /// NormalizeAfterLoad assign a new instance, so references taken earlier can point to a
    /// replaced object.
    /// </summary>
    public static WorkshopData Data = new WorkshopData();

    /// <summary>
    /// Both totals skip soft-deleted parts and multiply stock by the unit price, so two live parts
    /// with stock 3 at 10 and stock 1 at 5 give 35.
    /// </summary>
    public static decimal InventoryPurchaseValue { get { return Data.Parts.Where(p => !p.Deleted).Sum(p => p.Stock * p.PurchasePrice); } }
    public static decimal InventorySaleValue { get { return Data.Parts.Where(p => !p.Deleted).Sum(p => p.Stock * p.SellPrice); } }

    public static void EnsureFolders()
    {
        Directory.CreateDirectory(Root);
        Directory.CreateDirectory(ImageDir);
        Directory.CreateDirectory(MachineImageDir);
        Directory.CreateDirectory(BackupDir);
        Directory.CreateDirectory(AutoBackupDir);
        Directory.CreateDirectory(LogDir);
    }

    /// <summary>
    /// Tries the main file, then the .bak, then the newest Auto_ snapshot. The first one that
    /// deserializes and passes NormalizeAfterLoad becomes Data, and a recovered file is copied back
    /// over DataFile. If all of them fail, it shows the last error and throws InvalidDataException,
    /// leaving the files on disk untouched.
    /// </summary>
    public static void Load()
    {
        EnsureFolders();
        // First launch: there is no workshop file yet. Start with empty data and write nothing.
        if (!File.Exists(DataFile) && !File.Exists(DataBakFile)) { Data = new WorkshopData(); NormalizeAfterLoad(); return; }

        Exception lastError = null;
        // NormalizeAfterLoad runs inside this try, so a file with null records is treated like an
        // unreadable one and the loop moves on to the .bak.
        foreach (var candidate in new[] { DataFile, DataBakFile })
        {
            if (!File.Exists(candidate)) continue;
            try
            {
                var loaded = Deserialize(candidate);
                if (loaded == null) continue;
                Data = loaded;
                NormalizeAfterLoad();
                // Only a load from the .bak gets here. The copy restores a readable main file, and
                // a failed copy still leaves the recovered data in memory.
                if (!string.Equals(candidate, DataFile, StringComparison.OrdinalIgnoreCase))
                {
                    try { File.Copy(candidate, DataFile, true); } catch { }
                    System.Windows.MessageBox.Show(L.T("Põhiandmefail ei avanenud. Taastasin automaatselt viimase .bak faili."), "TelriVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
                // Snapshots the file that just loaded so today has a known-good copy. A failure
                // here must not stop startup.
                try { AutoBackupIfNeeded("startup"); } catch { }
                return;
            }
            catch (Exception ex) { lastError = ex; }
        }

        // Last usable candidate: prefer an automatic backup rather than asking the customer to recover by hand.
        try
        {
            // Snapshot folder names embed yyyy-MM-dd_HH-mm-ss, so ordering by name in descending
            // order puts the newest first. Folders without a workshop_data.xml are passed over.
            var auto = Directory.GetDirectories(AutoBackupDir, "Auto_*").OrderByDescending(x => x).Select(x => Path.Combine(x, "workshop_data.xml")).FirstOrDefault(File.Exists);
            if (!string.IsNullOrWhiteSpace(auto))
            {
                var loaded = Deserialize(auto);
                if (loaded != null)
                {
                    Data = loaded; NormalizeAfterLoad(); try { File.Copy(auto, DataFile, true); } catch { }
                    System.Windows.MessageBox.Show(L.T("Põhiandmefail ja .bak ei avanenud. Taastasin automaatselt viimase töötava auto-backup'i."), "TelriVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
            }
        }
        catch { }
        // Do not call Save() here: the file may be unreadable but still be a real customer backup.
        // A hard deserialize failure can mean a corrupt XML or an I/O/locked state. Never overwrite either file.
        System.Windows.MessageBox.Show(L.F("Andmefaili avamine ebaõnnestus{0}\n\nVigast faili ei kirjutatud üle. Proovi varukoopiast taastamist.", lastError == null ? "." : ":\n\n" + lastError.Message), "TelriVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        // Reached only when every candidate failed, so callers must treat Load as able to throw.
        throw new InvalidDataException("Andmefaili ei saanud avada. Säilita failid ja võta ühendust info@support.example.");
    }

    /// <summary>
    /// DTDs are prohibited, external resolution is off and documents are capped at 50,000,000
    /// characters. A malformed file throws here, and Load and Save rely on that exception to reject
    /// it.
    /// </summary>
    static WorkshopData Deserialize(string file)
    {
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(WorkshopData));
        using (var reader = System.Xml.XmlReader.Create(file, new System.Xml.XmlReaderSettings
        { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null, MaxCharactersInDocument = 50000000 }))
            return (WorkshopData)serializer.Deserialize(reader);
    }

    /// <summary>
    /// Replaces missing lists, profile and string fields with empty values so the rest of the
    /// program can iterate without null checks. The lists must be filled before the Any checks
    /// below, or Any on a null list would throw instead of the intended InvalidDataException.
    /// </summary>
    static void NormalizeAfterLoad()
    {
        if (Data == null) Data = new WorkshopData();
        if (Data.IntakeProfile == null) Data.IntakeProfile = new IntakeProfile();
        if (Data.Machines == null) Data.Machines = new List<Machine>();
        if (Data.Parts == null) Data.Parts = new List<Part>();
        if (Data.Debtors == null) Data.Debtors = new List<Debtor>();
        if (Data.Categories == null) Data.Categories = new List<string>();
        // Migrate the briefly-released built-in dark theme to the focused non-blue graphite theme.
        if (string.IsNullOrWhiteSpace(Data.Theme) || string.Equals(Data.Theme, "Light", StringComparison.OrdinalIgnoreCase)) Data.Theme = "ClassicLight";
        // Runs after the Light mapping, so "Light" and blank become ClassicLight and "Dark"
        // becomes Graphite. Any other theme name is kept as it is.
        if (string.Equals(Data.Theme, "Dark", StringComparison.OrdinalIgnoreCase)) Data.Theme = "Graphite";
        Data.Language = L.Normalize(Data.Language);
        // The XML serializer can leave null entries if an older build ever wrote one. Full validation at
        // load time marks such a file as unusable and uses backup/repair instead of limping into UI bugs.
        if (Data.Machines.Any(x => x == null) || Data.Parts.Any(x => x == null) || Data.Debtors.Any(x => x == null))
            throw new InvalidDataException("Invalid empty record");
        foreach (var m in Data.Machines)
        {
            if (m.RequiredPartIds == null) m.RequiredPartIds = new List<string>();
            if (m.Intake == null) m.Intake = new IntakeDetails();
            if (m.UsedParts == null) m.UsedParts = new List<UsedPart>();
            if (m.Photos == null) m.Photos = new List<MachinePhoto>();
        }
        foreach (var p in Data.Parts)
        {
            if (p.CompatibleMachines == null) p.CompatibleMachines = new List<string>();
            if (p.Category == null) p.Category = "";
            if (p.Location == null) p.Location = "";
            if (p.Supplier == null) p.Supplier = "";
            // old versions/backups can have this as null; delete undo and audit code uses it as a string
            if (p.DeletedAt == null) p.DeletedAt = "";
        }
        foreach (var m in Data.Machines)
            if (m.DeletedAt == null) m.DeletedAt = "";
    }

    /// <summary>
    /// Order matters: the daily snapshot copies the still-unchanged file first. The temporary file
    /// is flushed to disk and parsed back before it replaces anything, so a serialization or parse
    /// failure throws and leaves DataFile and the .bak as they were.
    /// </summary>
    public static void Save()
    {
        EnsureFolders();
        // Snapshot the current file before replacing it when today's auto-backup does not exist yet.
        try { AutoBackupIfNeeded("save"); } catch { }

        // File.Replace keeps the previous file as .bak; Move is only the first-write fallback.
        // The candidate is complete and readable before it replaces anything; failed serialization keeps the old file.
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(WorkshopData));
        using (var stream = new FileStream(DataTmpFile, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            serializer.Serialize(stream, Data);
            // Flush(true) forces the bytes to disk before the swap, not just out of the stream
            // buffer.
            stream.Flush(true);
        }
        // Only the exception matters here; the returned object is discarded.
        Deserialize(DataTmpFile);
        // File.Replace moves the previous DataFile to DataBakFile, so after each save the .bak
        // holds the version from just before it.
        if (File.Exists(DataFile)) File.Replace(DataTmpFile, DataFile, DataBakFile, true);
        else { File.Move(DataTmpFile, DataFile); try { File.Copy(DataFile, DataBakFile, true); } catch { } }
    }

    /// <summary>
    /// Makes at most one snapshot per calendar day, checked by looking for any Auto_ folder with
    /// today's date prefix. It does nothing when DataFile does not exist yet.
    /// </summary>
    public static void AutoBackupIfNeeded(string reason)
    {
        EnsureFolders();
        // Missing file is a legitimate first-run state: there is no last-known-good set to preserve.
        if (!File.Exists(DataFile)) return;
        // One automatic snapshot per day.
        var today = "Auto_" + DateTime.Now.ToString("yyyy-MM-dd") + "_";
        if (Directory.GetDirectories(AutoBackupDir, today + "*").Length > 0) return;
        CreateAutoBackup(reason);
    }

    public static string CreateAutoBackup(string reason)
    {
        EnsureFolders();
        if (!File.Exists(DataFile)) return "";
        // The name carries the timestamp and the reason, with a blank reason becoming "auto". The
        // date comes first so that name order is time order, which AutoBackupIfNeeded, Load and
        // CleanupAutoBackups rely on.
        var daily = Path.Combine(AutoBackupDir, "Auto_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "_" + (string.IsNullOrWhiteSpace(reason) ? "auto" : reason));
        Directory.CreateDirectory(daily);
        File.Copy(DataFile, Path.Combine(daily, "workshop_data.xml"), true);
        CleanupAutoBackups();
        return daily;
    }

    /// <summary>
    /// Keeps the 30 newest Auto_ folders by name and deletes the rest. Each delete fails on its own
    /// without stopping the others.
    /// </summary>
    static void CleanupAutoBackups()
    {
        try
        {
            var all = Directory.GetDirectories(AutoBackupDir, "Auto_*").OrderByDescending(x => x).ToList();
            foreach (var old in all.Skip(MaxAutoBackups))
                try { Directory.Delete(old, true); } catch { }
        }
        catch { }
    }

    /// <summary>
    /// Scans every machine, deleted ones included, for TR numbers of the current year and returns
    /// the highest number plus one, padded to four digits. With TR-&lt;year&gt;-0007 and
    /// TR-&lt;year&gt;-0012 present it returns TR-&lt;year&gt;-0013. Numbers from other years are
    /// ignored, so numbering starts again at 0001 each year.
    /// </summary>
    public static string NextTr()
    {
        int y = DateTime.Now.Year, maxNo = 0;
        string prefix = "TR-" + y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "-";
        int n;
        foreach (var m in Data.Machines)
            if (m.TrNo != null && m.TrNo.StartsWith(prefix) && int.TryParse(m.TrNo.Substring(prefix.Length), out n) && n > maxNo) maxNo = n;
        return prefix + (maxNo + 1).ToString("0000", System.Globalization.CultureInfo.InvariantCulture);
    }

    static string SafeImagePath(string root, string file)
    {
        return SafeStorage.ImagePath(root, file);
    }

    public static string ImagePath(Part p)
    {
        if (p == null) return "";
        if (string.IsNullOrWhiteSpace(p.ImageFile)) return "";
        return SafeImagePath(ImageDir, p.ImageFile);
    }

    /// <summary>
    /// Returns a 140-pixel-wide thumbnail, or null when the path is empty, the file is missing or
    /// decoding fails. OnLoad reads the whole file during EndInit so the file is not kept open, and
    /// Freeze lets the image be used from other threads.
    /// </summary>
    public static System.Windows.Media.Imaging.BitmapImage LoadBitmap(Part p)
    {
        var path = ImagePath(p);
        if (!File.Exists(path)) return null;
        try
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.DecodePixelWidth = 140;
            image.UriSource = new Uri(path, UriKind.Absolute);
            image.EndInit(); image.Freeze();
            return image;
        }
        catch { return null; }
    }

    /// <summary>
    /// Same as LoadBitmap but decodes to 1000 pixels wide, for a larger preview.
    /// </summary>
    public static System.Windows.Media.Imaging.BitmapImage LoadPartPreviewBitmap(Part p)
    {
        var path = ImagePath(p);
        if (!File.Exists(path)) return null;
        try
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.DecodePixelWidth = 1000;
            image.UriSource = new Uri(path, UriKind.Absolute);
            image.EndInit(); image.Freeze();
            return image;
        }
        catch { return null; }
    }

    /// <summary>
    /// Returns only the new file name inside targetDir, never a full path. The name is the prefix,
    /// a millisecond timestamp and 8 GUID hex characters, so repeated imports do not collide.
    /// </summary>
    public static string ImportOptimizedImage(string sourceFile, string targetDir, string prefix)
    {
        EnsureFolders();
        Directory.CreateDirectory(targetDir);
        var ext = Path.GetExtension(sourceFile).ToLowerInvariant();
        try
        {
            using (var src = System.Drawing.Image.FromFile(sourceFile))
            {
                ApplyExifOrientation(src);
                // A file is copied unchanged only if its longest side is at most 1920 and its size
                // is known and at most 1,200,000 bytes. Any other image is scaled and saved as
                // JPEG.
                const int maxSide = 1920;
                long fileLength = 0; try { fileLength = new FileInfo(sourceFile).Length; } catch { }
                // Small images are copied as they are; larger ones are scaled down and saved as JPEG.
                if (Math.Max(src.Width, src.Height) <= maxSide && fileLength > 0 && fileLength <= 1200000)
                {
                    var safeExt = string.IsNullOrWhiteSpace(ext) ? ".jpg" : ext;
                    var name = prefix + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + safeExt;
                    File.Copy(sourceFile, Path.Combine(targetDir, name), true);
                    return name;
                }
                // Scales the longest side to 1920: for 4000×3000, the scale is 0.48 and the output
                // is 1920×1440. Max(1, …) keeps very thin images at least one pixel wide.
                double baseScale = Math.Min(1.0, (double)maxSide / Math.Max(src.Width, src.Height));
                int newWidth = Math.Max(1, (int)Math.Round(src.Width * baseScale));
                int newHeight = Math.Max(1, (int)Math.Round(src.Height * baseScale));
                // The 24-bit bitmap has no alpha channel and is cleared to white first, so
                // transparent areas end up white in the JPEG.
                using (var bmp = new System.Drawing.Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    using (var g = System.Drawing.Graphics.FromImage(bmp))
                    {
                        g.Clear(System.Drawing.Color.White);
                        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        g.DrawImage(src, 0, 0, newWidth, newHeight);
                    }
                    var name = prefix + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".jpg";
                    var path = Path.Combine(targetDir, name);
                    // Saves at quality 88 when a JPEG encoder is found, and with the default
                    // settings otherwise.
                    var jpeg = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().FirstOrDefault(x => x.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
                    if (jpeg != null)
                    {
                        using (var ep = new System.Drawing.Imaging.EncoderParameters(1))
                        {
                            ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 88L);
                            bmp.Save(path, jpeg, ep);
                        }
                    }
                    else bmp.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
                    return name;
                }
            }
        }
        catch
        {
            // Any failure above, such as a format the image library cannot open, falls back to
            // copying the file under a new name with its own extension.
            var safeExt = string.IsNullOrWhiteSpace(ext) ? ".jpg" : ext;
            var name = prefix + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + safeExt;
            File.Copy(sourceFile, Path.Combine(targetDir, name), true);
            return name;
        }
    }

    /// <summary>
    /// Rotates the bitmap in memory for EXIF orientations 3, 6 and 8 and removes the tag so a
    /// viewer does not rotate it a second time. Other values leave the pixels as they are, though
    /// the tag is still removed. An unchanged copy of a small image keeps its original bytes, so
    /// this only affects resized output.
    /// </summary>
    static void ApplyExifOrientation(System.Drawing.Image image)
    {
        // Apply the EXIF orientation (0x0112) before saving so the photo stays upright.
        try
        {
            // 274 is the decimal form of the 0x0112 tag. Images without it are left alone.
            if (!image.PropertyIdList.Contains(274)) return;
            var prop = image.GetPropertyItem(274);
            int value = BitConverter.ToUInt16(prop.Value, 0);
            if (value == 3) image.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
            else if (value == 6) image.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
            else if (value == 8) image.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
            try { image.RemovePropertyItem(274); } catch { }
        }
        catch { }
    }

    public static string MachinePhotoPath(MachinePhoto p)
    {
        if (p == null) return "";
        if (string.IsNullOrWhiteSpace(p.FileName)) return "";
        return SafeImagePath(MachineImageDir, p.FileName);
    }

    /// <summary>
    /// A decodeWidth of zero or less decodes the photo at full size. Otherwise it works like
    /// LoadBitmap: null on a missing or unreadable file, and no file handle is kept.
    /// </summary>
    public static System.Windows.Media.Imaging.BitmapImage LoadMachineBitmap(MachinePhoto p, int decodeWidth)
    {
        var path = MachinePhotoPath(p);
        if (!File.Exists(path)) return null;
        try
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            if (decodeWidth > 0) image.DecodePixelWidth = decodeWidth;
            image.UriSource = new Uri(path, UriKind.Absolute);
            image.EndInit(); image.Freeze();
            return image;
        }
        catch { return null; }
    }

    /// <summary>
    /// Saves first so the copied XML matches memory, then copies the data file and the top-level
    /// files of both image folders into a new folder. Subfolders of the image folders are not
    /// copied. Returns the new folder's path.
    /// </summary>
    public static string Backup()
    {
        EnsureFolders();
        Save();
        // The timestamp plus a full GUID keeps two backups made in the same second apart.
        var target = Path.Combine(BackupDir, "TelriVel_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(target);
        File.Copy(DataFile, Path.Combine(target, "workshop_data.xml"), true);
        var imageCopy = Path.Combine(target, "images");
        Directory.CreateDirectory(imageCopy);
        foreach (var f in Directory.GetFiles(ImageDir))
            File.Copy(f, Path.Combine(imageCopy, Path.GetFileName(f)), true);
        var machineCopy = Path.Combine(target, "machine_images");
        Directory.CreateDirectory(machineCopy);
        foreach (var f in Directory.GetFiles(MachineImageDir))
            File.Copy(f, Path.Combine(machineCopy, Path.GetFileName(f)), true);
        return target;
    }

    /// <summary>
    /// Validates the chosen backup before touching anything, saves the current state, then hands
    /// the folder to SafeStorage.Restore together with the validator. Data is replaced only when
    /// that call returns without an exception.
    /// </summary>
    public static void Restore(string folder)
    {
        // A folder still named .partial is an unfinished backup and is refused.
        var dataFile = Path.Combine(folder, "workshop_data.xml");
        // Only a trailing DirectorySeparatorChar is trimmed before checking for the .partial
        // suffix.
        if (folder.TrimEnd(Path.DirectorySeparatorChar).EndsWith(".partial", StringComparison.OrdinalIgnoreCase))
            throw new IOException("Incomplete backup / Pooleliolev varukoopia");
        WorkshopData candidate = null;
        // Unlike NormalizeAfterLoad, this also rejects null photos and null used parts inside
        // machines. Each call replaces candidate, so Data ends up as the last file this delegate
        // checked.
        Action<string> validateData = path =>
        {
            // Validates the selected data before anything is replaced.
            candidate = Deserialize(path);
            if (candidate == null || (candidate.Machines != null && candidate.Machines.Any(x =>
                x == null || (x.Photos != null && x.Photos.Any(y => y == null)) || (x.UsedParts != null && x.UsedParts.Any(y => y == null))))
                || (candidate.Parts != null && candidate.Parts.Any(x => x == null)) || (candidate.Debtors != null && candidate.Debtors.Any(x => x == null)))
                throw new InvalidDataException("Vigane varukoopia / Invalid backup");
        };
        validateData(dataFile);
        // Saving here writes the current in-memory state to disk before the restore starts.
        Save();

        SafeStorage.Restore(folder, DataFile, ImageDir, MachineImageDir, BackupDir, validateData);

        // The in-memory model is replaced only after the restore has been committed.
        Data = candidate;

        // Fills empty lists and default values on the restored model, the same way as after Load.
        NormalizeAfterLoad();
    }

}
}
