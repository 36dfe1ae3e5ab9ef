/*
 * Keeps the whole workshop dataset in one shared static object and persists it as a single XML
 * file under the user's local application data folder, alongside image folders, backups and logs.
 * Load tries the main file, then its .bak copy, then the newest automatic backup, and sets
 * LoadFailed when all of them fail, which makes Save refuse to write. Save writes to a temporary
 * file, re-reads it to check it, then swaps it in and keeps the previous file as .bak. The class
 * also imports and scales photos, loads them as frozen WPF bitmaps, numbers repair records and
 * builds full backups and restores.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace WorkshopLiteWpf
{
    public static class Store
    {
        /// <summary>
        /// Upper limit on automatic backup folders; CleanupAutoBackups deletes any beyond the
        /// newest 30.
        /// </summary>
        public const int MaxAutoBackups = 30;
        public static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WorkshopLite");
        public static readonly string DataFile = Path.Combine(Root, "workshop_data.xml");
        public static readonly string DataBakFile = Path.Combine(Root, "workshop_data.xml.bak");
        /// <summary>
        /// Save serializes here first, so a failed write never touches DataFile.
        /// </summary>
        public static readonly string DataTmpFile = Path.Combine(Root, "workshop_data.xml.tmp");
        public static readonly string ImageDir = Path.Combine(Root, "images");
        public static readonly string MachineImageDir = Path.Combine(Root, "machine_images");
        public static readonly string BackupDir = Path.Combine(Root, "backups");
        public static readonly string AutoBackupDir = Path.Combine(BackupDir, "auto");
        public static readonly string LogDir = Path.Combine(Root, "logs");
        /// <summary>
        /// Shared in-memory dataset; Load and Restore replace the whole object rather than editing
        /// it in place.
        /// </summary>
        public static WorkshopData Data = new WorkshopData();
        /// <summary>
        /// Set when every load source failed; Save then throws so the empty replacement data cannot
        /// overwrite the damaged file.
        /// </summary>
        public static bool LoadFailed;

        /// <summary>
        /// Sums Stock times PurchasePrice over parts not marked Deleted; with no parts the result
        /// is 0.
        /// </summary>
        public static decimal InventoryPurchaseValue
        {
            get { return Data.Parts.Where(p => !p.Deleted).Sum(p => p.Stock * p.PurchasePrice); }
        }
        public static decimal InventorySaleValue
        {
            get { return Data.Parts.Where(p => !p.Deleted).Sum(p => p.Stock * p.SellPrice); }
        }

        /// <summary>
        /// CreateDirectory does nothing for folders that already exist, so this runs before every
        /// file operation.
        /// </summary>
        public static void EnsureFolders()
        {
            Directory.CreateDirectory(Root);
            Directory.CreateDirectory(ImageDir);
            Directory.CreateDirectory(MachineImageDir);
            Directory.CreateDirectory(BackupDir);
            Directory.CreateDirectory(AutoBackupDir);
            Directory.CreateDirectory(LogDir);
        }

        public static void Load()
        {
            LoadFailed = false;
            EnsureFolders();
            // A first run with neither file starts with empty data and is not a failure.
            if (!File.Exists(DataFile) && !File.Exists(DataBakFile)) { Data = new WorkshopData(); NormalizeAfterLoad(); return; }
            Exception lastError = null;
            // Tried in this order; a file that throws is recorded in lastError and the next one is
            // tried.
            var candidates = new[] { DataFile, DataBakFile };
            foreach (var candidate in candidates)
            {
                if (!File.Exists(candidate)) continue;
                try
                {
                    var loaded = Deserialize(candidate);
                    if (loaded == null) continue;
                    Data = loaded; NormalizeAfterLoad();
                    // When only the .bak file loaded, it is copied over the main file, and the
                    // user is warned that the main file could not be opened.
                    if (!string.Equals(candidate, DataFile, StringComparison.OrdinalIgnoreCase))
                    {
                        try { File.Copy(candidate, DataFile, true); } catch { }
                        MessageBox.Show(L.T("Põhiandmefail ei avanenud. Taastasin automaatselt viimase .bak faili."), "Workshop Lite", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    // Startup takes at most one automatic backup per day; a failure there must not
                    // undo a successful load.
                    try { AutoBackupIfNeeded("startup"); } catch { }
                    return;
                }
                catch (Exception ex)
                {
                    lastError = ex;
                }
            }
            try
            {
                // Folder names start with a zero-padded timestamp, so descending name order puts
                // the newest backup first; folders without a data file are skipped.
                var autoFile = Directory.GetDirectories(AutoBackupDir, "Auto_*")
                    .OrderByDescending(x => x)
                    .Select(x => Path.Combine(x, "workshop_data.xml"))
                    .FirstOrDefault(x => File.Exists(x));
                if (!string.IsNullOrWhiteSpace(autoFile))
                {
                    var loaded = Deserialize(autoFile);
                    if (loaded != null)
                    {
                        Data = loaded; NormalizeAfterLoad();
                        try { File.Copy(autoFile, DataFile, true); } catch { }
                        MessageBox.Show(L.T("Põhiandmefail ja .bak ei avanenud. Taastasin automaatselt viimase töötava auto-backup'i."), "Workshop Lite", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }
            catch { }
            // lastError is null only when neither file existed or every candidate deserialized to
            // null.
            MessageBox.Show(L.F("Andmefaili avamine ebaõnnestus{0}\n\nVigast faili ei kirjutatud üle. Proovi varukoopiast taastamist.", lastError == null ? "." : ":\n\n" + lastError.Message), "Workshop Lite", MessageBoxButton.OK, MessageBoxImage.Error);
            // Empty data keeps the UI working, while LoadFailed blocks Save.
            Data = new WorkshopData(); LoadFailed = true; NormalizeAfterLoad();
        }

        /// <summary>
        /// Shared by Load, Save and Restore, so every file read passes the same checks: a DTD in
        /// the document throws, no external resources are resolved, and documents over 50,000,000
        /// characters throw.
        /// </summary>
        static WorkshopData Deserialize(string file)
        {
            var serializer = new XmlSerializer(typeof(WorkshopData));
            using (var stream = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, MaxCharactersInDocument = 50000000 }))
            {
                var result = (WorkshopData)serializer.Deserialize(stream);
                ValidateRecords(result);
                return result;
            }
        }

        /// <summary>
        /// Null lists are allowed here because NormalizeAfterLoad fills them; only a null root or a
        /// null entry inside the machine, part, debtor or guide lists (or their photo and used-part
        /// lists) throws.
        /// </summary>
        static void ValidateRecords(WorkshopData data)
        {
            if (data == null ||
                (data.Machines != null && data.Machines.Any(x => x == null ||
                    (x.Photos != null && x.Photos.Any(p => p == null)) ||
                    (x.UsedParts != null && x.UsedParts.Any(p => p == null)))) ||
                (data.Parts != null && data.Parts.Any(x => x == null)) ||
                (data.Debtors != null && data.Debtors.Any(x => x == null)) ||
                (data.RepairGuides != null && data.RepairGuides.Any(x => x == null || (x.Photos != null && x.Photos.Any(p => p == null))))
            ) throw new InvalidDataException("Vigane andmekirje / Invalid data record / Повреждённая запись");
        }

        /// <summary>
        /// Replaces every missing list and text field with an empty value, so the rest of the code
        /// can read them without null checks.
        /// </summary>
        static void NormalizeAfterLoad()
        {
            if (Data == null) Data = new WorkshopData();
            if (Data.IntakeProfile == null) Data.IntakeProfile = new IntakeProfile();
            if (Data.Machines == null) Data.Machines = new List<Machine>();
            if (Data.Parts == null) Data.Parts = new List<Part>();
            if (Data.RepairGuides == null) Data.RepairGuides = new List<RepairGuide>();
            if (Data.Debtors == null) Data.Debtors = new List<Debtor>();
            if (Data.Categories == null) Data.Categories = new List<string>();
            // Empty or "Light" theme becomes "ClassicLight" and "Dark" becomes "Graphite",
            // compared case-insensitively; other values are kept.
            if (string.IsNullOrWhiteSpace(Data.Theme) || string.Equals(Data.Theme, "Light", StringComparison.OrdinalIgnoreCase)) Data.Theme = "ClassicLight";
            if (string.Equals(Data.Theme, "Dark", StringComparison.OrdinalIgnoreCase)) Data.Theme = "Graphite";
            Data.Language = L.Normalize(Data.Language);
            // Checked again here because Data can arrive without having passed through
            // Deserialize.
            if (Data.Machines.Any(x => x == null) || Data.Parts.Any(x => x == null) || Data.Debtors.Any(x => x == null)) throw new InvalidDataException("Invalid empty record");
            foreach (var m in Data.Machines)
            {
                if (m.Intake == null) m.Intake = new IntakeDetails();
                if (m.UsedParts == null) m.UsedParts = new List<UsedPart>();
                if (m.Photos == null) m.Photos = new List<MachinePhoto>();
            }
            foreach (var p in Data.Parts)
            {
                p.PictureKind = PartArt.Normalize(p.PictureKind);
                if (p.Category == null) p.Category = "";
                if (p.Location == null) p.Location = "";
                if (p.Supplier == null) p.Supplier = "";
                if (p.DeletedAt == null) p.DeletedAt = "";
            }
            foreach (var m in Data.Machines)
            {
                if (m.DeletedAt == null) m.DeletedAt = "";
            }
            foreach (var g in Data.RepairGuides)
            {
                if (g.Photos == null) g.Photos = new List<MachinePhoto>();
            }
        }

        /// <summary>
        /// Order matters: validate, take the daily backup of the current file, write the temporary
        /// file, re-read it, then replace.
        /// </summary>
        public static void Save()
        {
            if (LoadFailed) throw new IOException(L.T("Andmefail on vigane. Taasta esmalt varukoopia."));
            ValidateRecords(Data);
            EnsureFolders();
            // Runs before the write, so the day's automatic backup holds the file as it was before
            // this save.
            try { AutoBackupIfNeeded("save"); } catch { }
            var ser = new XmlSerializer(typeof(WorkshopData));
            using (var fs = new FileStream(DataTmpFile, FileMode.Create, FileAccess.Write, FileShare.None))
            { ser.Serialize(fs, Data); fs.Flush(true); }
            // Re-reads the written file; if it does not parse or validate, the exception stops the
            // save before DataFile is replaced.
            Deserialize(DataTmpFile);
            if (File.Exists(DataFile))
                File.Replace(DataTmpFile, DataFile, DataBakFile, true);
            else
            {
                // First save: there is nothing to replace, so the .bak copy is made separately.
                File.Move(DataTmpFile, DataFile);
                try { File.Copy(DataFile, DataBakFile, true); } catch { }
            }
        }
        /// <summary>
        /// Any folder whose name starts with today's "Auto_yyyy-MM-dd_" counts, so at most one
        /// backup per calendar day is taken, whatever the reason.
        /// </summary>
        public static void AutoBackupIfNeeded(string reason)
        {
            EnsureFolders();
            if (!File.Exists(DataFile)) return;
            string prefix = "Auto_" + DateTime.Now.ToString("yyyy-MM-dd") + "_";
            if (Directory.GetDirectories(AutoBackupDir, prefix + "*").Length > 0) return;
            CreateAutoBackup(reason);
        }
        /// <summary>
        /// Returns the new folder path, or "" when there is no data file yet; an empty reason
        /// becomes "auto" in the folder name.
        /// </summary>
        public static string CreateAutoBackup(string reason)
        {
            EnsureFolders();
            if (!File.Exists(DataFile)) return "";
            string folder = Path.Combine(AutoBackupDir, "Auto_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "_" + (string.IsNullOrWhiteSpace(reason) ? "auto" : reason));
            Directory.CreateDirectory(folder); File.Copy(DataFile, Path.Combine(folder, "workshop_data.xml"), true); CleanupAutoBackups(); return folder;
        }
        static void CleanupAutoBackups()
        {
            try
            {
                // Newest first by name, so Skip keeps the 30 most recent folders; delete errors
                // are ignored per folder.
                var dirs = Directory.GetDirectories(AutoBackupDir, "Auto_*").OrderByDescending(x => x).ToList();
                foreach (var old in dirs.Skip(MaxAutoBackups)) { try { Directory.Delete(old, true); } catch { } }
            }
            catch { }
        }

        /// <summary>
        /// Counts every machine, deleted or not, whose TrNo starts with "TR-&lt;current year&gt;-".
        /// For example, existing "TR-&lt;year&gt;-0007" and "TR-&lt;year&gt;-0012" give
        /// "TR-&lt;year&gt;-0013"; with no match the result ends in "0001", and the counter
        /// restarts each year. Suffixes that are not numbers are ignored.
        /// </summary>
        public static string NextTr()
        {
            int year = DateTime.Now.Year; int max = 0; string prefix = "TR-" + year.ToString(CultureInfo.InvariantCulture) + "-";
            foreach (var m in Data.Machines)
            {
                if (m.TrNo != null && m.TrNo.StartsWith(prefix))
                {
                    int v; if (int.TryParse(m.TrNo.Substring(prefix.Length), out v)) max = Math.Max(max, v);
                }
            }
            return prefix + (max + 1).ToString("0000", CultureInfo.InvariantCulture);
        }
        public static string ImagePath(Part p) { if (p == null || string.IsNullOrWhiteSpace(p.ImageFile)) return ""; return SafeStorage.ImagePath(ImageDir, p.ImageFile); }
        public static BitmapImage LoadBitmap(Part p)
        {
            // OnLoad reads the whole file during EndInit, so the image file is not kept open;
            // Freeze lets the bitmap be used from other threads. Only the width is set (140 for
            // thumbnails), so the height scales in proportion; any load error returns null.
            string path = ImagePath(p); if (!File.Exists(path)) return null;
            try
            {
                var bi = new BitmapImage(); bi.BeginInit(); bi.CacheOption = BitmapCacheOption.OnLoad; bi.DecodePixelWidth = 140; bi.UriSource = new Uri(path, UriKind.Absolute); bi.EndInit(); bi.Freeze(); return bi;
            }
            catch { return null; }
        }

        public static BitmapImage LoadPartPreviewBitmap(Part p)
        {
            string path = ImagePath(p);
            if (!File.Exists(path)) return null;
            try
            {
                var bi = new BitmapImage();
                bi.BeginInit();
                bi.CacheOption = BitmapCacheOption.OnLoad;
                // Larger decode than LoadBitmap, for the detail preview.
                bi.DecodePixelWidth = 1000;
                bi.UriSource = new Uri(path, UriKind.Absolute);
                bi.EndInit();
                bi.Freeze();
                return bi;
            }
            catch { return null; }
        }
        /// <summary>
        /// Returns only the new file name inside targetDir, built from the prefix, a millisecond
        /// timestamp and 8 hex characters of a new GUID so that imports made at the same moment
        /// still get different names.
        /// </summary>
        public static string ImportOptimizedImage(string sourceFile, string targetDir, string prefix)
        {
            EnsureFolders();
            Directory.CreateDirectory(targetDir);
            string ext = Path.GetExtension(sourceFile).ToLowerInvariant();
            try
            {
                using (var src = System.Drawing.Image.FromFile(sourceFile))
                {
                    // Rotates the in-memory image before the size check, so width and height match
                    // the upright picture.
                    ApplyExifOrientation(src);
                    const int maxLongEdge = 1920;
                    long srcSize = 0;
                    try { srcSize = new FileInfo(sourceFile).Length; } catch { }
                    // Small files are copied unchanged: the long edge must be at most 1920 px and
                    // the size known and at most 1,200,000 bytes. A file size that could not be
                    // read (0) forces re-encoding.
                    if (Math.Max(src.Width, src.Height) <= maxLongEdge && srcSize > 0 && srcSize <= 1200000L)
                    {
                        string keepExt = string.IsNullOrWhiteSpace(ext) ? ".jpg" : ext;
                        string direct = prefix + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + keepExt;
                        File.Copy(sourceFile, Path.Combine(targetDir, direct), true);
                        return direct;
                    }
                    // Scale for the longest edge; for example 4000x3000 gives 0.48 and a 1920x1440
                    // output.
                    double scale = Math.Min(1.0, (double)maxLongEdge / Math.Max(src.Width, src.Height));
                    int nw = Math.Max(1, (int)Math.Round(src.Width * scale));
                    int nh = Math.Max(1, (int)Math.Round(src.Height * scale));
                    using (var target = new Bitmap(nw, nh, PixelFormat.Format24bppRgb))
                    {
                        using (var g = System.Drawing.Graphics.FromImage(target))
                        {
                            // The output is 24-bit with no alpha, so transparent areas are painted
                            // over white.
                            g.Clear(Color.White);
                            g.CompositingQuality = CompositingQuality.HighQuality;
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.SmoothingMode = SmoothingMode.HighQuality;
                            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                            g.DrawImage(src, 0, 0, nw, nh);
                        }
                        string outName = prefix + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".jpg";
                        string outPath = Path.Combine(targetDir, outName);
                        var encoder = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().FirstOrDefault(x => x.FormatID == ImageFormat.Jpeg.Guid);
                        if (encoder != null)
                        {
                            using (var ep = new EncoderParameters(1))
                            {
                                // JPEG quality 88; if no JPEG encoder is found, the default JPEG
                                // save is used instead.
                                ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 88L);
                                target.Save(outPath, encoder, ep);
                            }
                        }
                        else target.Save(outPath, ImageFormat.Jpeg);
                        return outName;
                    }
                }
            }
            catch
            {
                // If the image cannot be decoded or saved, the original file is copied with its
                // own extension; an error in this copy reaches the caller.
                string fallbackExt = string.IsNullOrWhiteSpace(ext) ? ".jpg" : ext;
                string fallback = prefix + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + fallbackExt;
                File.Copy(sourceFile, Path.Combine(targetDir, fallback), true);
                return fallback;
            }
        }

        /// <summary>
        /// Reads the standard EXIF Orientation tag (0x112) and applies rotations 3, 6 and 8;
        /// mirrored values are left unchanged. The tag is removed afterwards so viewers do not
        /// rotate the saved image a second time. Any error leaves the image as it is.
        /// </summary>
        static void ApplyExifOrientation(System.Drawing.Image image)
        {
            try
            {
                if (!image.PropertyIdList.Contains(0x112)) return;
                var prop = image.GetPropertyItem(0x112);
                int orientation = BitConverter.ToUInt16(prop.Value, 0);
                if (orientation == 3) image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                else if (orientation == 6) image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                else if (orientation == 8) image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                try { image.RemovePropertyItem(0x112); } catch { }
            }
            catch { }
        }
        public static string MachinePhotoPath(MachinePhoto p) { if (p == null || string.IsNullOrWhiteSpace(p.FileName)) return ""; return SafeStorage.ImagePath(MachineImageDir, p.FileName); }
        public static BitmapImage LoadMachineBitmap(MachinePhoto p, int decodeWidth)
        {
            string path = MachinePhotoPath(p); if (!File.Exists(path)) return null;
            try
            {
                // decodeWidth of 0 or less decodes at full size.
                var bi = new BitmapImage(); bi.BeginInit(); bi.CacheOption = BitmapCacheOption.OnLoad; if (decodeWidth > 0) bi.DecodePixelWidth = decodeWidth; bi.UriSource = new Uri(path, UriKind.Absolute); bi.EndInit(); bi.Freeze(); return bi;
            }
            catch { return null; }
        }

        /// <summary>
        /// Save runs first, so a backup is refused while LoadFailed is set and always holds the
        /// current data. The timestamp and full GUID make each folder name unique. Only the
        /// top-level files of each image folder are copied.
        /// </summary>
        public static string Backup()
        {
            EnsureFolders(); Save();
            string folder = Path.Combine(BackupDir, "WorkshopLite_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_fff") + "_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder); File.Copy(DataFile, Path.Combine(folder, "workshop_data.xml"), true); string imgDir = Path.Combine(folder, "images"); Directory.CreateDirectory(imgDir);
            foreach (string file in Directory.GetFiles(ImageDir)) File.Copy(file, Path.Combine(imgDir, Path.GetFileName(file)), true);
            string machineImgDir = Path.Combine(folder, "machine_images"); Directory.CreateDirectory(machineImgDir);
            foreach (string file in Directory.GetFiles(MachineImageDir)) File.Copy(file, Path.Combine(machineImgDir, Path.GetFileName(file)), true);
            return folder;
        }

        public static void Restore(string folder)
        {
            string src = Path.Combine(folder, "workshop_data.xml");
            // Folders ending in ".partial" are refused before any file is read.
            if (folder.TrimEnd(Path.DirectorySeparatorChar).EndsWith(".partial", StringComparison.OrdinalIgnoreCase))
                throw new IOException("Incomplete backup / Pooleliolev varukoopia");
            WorkshopData candidate = null;
            // candidate is reassigned every time this delegate runs, so after SafeStorage.Restore,
            // Data holds the last dataset it validated.
            Action<string> validateCandidate = path =>
            {
                candidate = Deserialize(path);
                if (candidate == null || (candidate.Machines != null && candidate.Machines.Any(x => x == null || (x.Photos != null && x.Photos.Any(y => y == null)) || (x.UsedParts != null && x.UsedParts.Any(y => y == null)))) ||
                    (candidate.Parts != null && candidate.Parts.Any(x => x == null)) ||
                    (candidate.Debtors != null && candidate.Debtors.Any(x => x == null))) throw new InvalidDataException("Vigane varukoopia / Invalid backup");
            };
            validateCandidate(src);
            if (File.Exists(Path.Combine(folder, "backup_manifest.xml")))
                UsbBackupEngine.Verify(folder, System.Threading.CancellationToken.None);
            // Current data is saved first unless the load failed, in which case Save would throw.
            if (!LoadFailed) Save();
            SafeStorage.Restore(folder, DataFile, ImageDir, MachineImageDir, BackupDir, validateCandidate);
            Data = candidate;
            // A successful restore clears the failed-load state, so saving works again.
            LoadFailed = false;
            NormalizeAfterLoad();
        }
    }
}
