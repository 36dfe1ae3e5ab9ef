/*
 * Makes full backups of the workshop data, the image folders and the program file into a
 * per-installation folder on the chosen drive. Capture records the data bytes and each source
 * file's size and write time. Create copies everything into a .partial folder, rejecting any
 * source that changed since capture, and writes a hashed manifest that Verify then re-reads from
 * disk. Only after that is the folder renamed to its final name, and Cleanup prunes older backups
 * of the same installation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace WorkshopLiteWpf
{
    public class BackupSourceFile
    {
        public string Source;
        public string Relative;
        public long Length;
        public DateTime ModifiedUtc;
    }

    public class BackupSnapshot
    {
        public byte[] Data;
        public List<BackupSourceFile> Files = new List<BackupSourceFile>();

        /// <summary>
        /// Store.Save runs before the data file is read. Image files are only recorded here and are
        /// read later by Create. Only top-level files are taken: a file photo.jpg in a folder named
        /// images gets the relative path images\photo.jpg.
        /// </summary>
        public static BackupSnapshot Capture()
        {
            Store.Save();
            BackupSnapshot snapshot = new BackupSnapshot { Data = File.ReadAllBytes(Store.DataFile) };
            string[] folders = new string[] { Store.ImageDir, Store.MachineImageDir };
            foreach (string folder in folders)
            {
                BackupFiles.NoLinks(folder);
                foreach (string file in Directory.GetFiles(folder))
                    snapshot.Add(file, Path.GetFileName(folder) + "\\" + Path.GetFileName(file));
            }
            snapshot.Add(Assembly.GetExecutingAssembly().Location, "WorkshopLite.exe");
            return snapshot;
        }

        /// <summary>
        /// Throws if the file is missing or any part of its path is a reparse point. The recorded
        /// length and UTC write time are the baseline for Create's change checks.
        /// </summary>
        public void Add(string source, string relative)
        {
            BackupFiles.NoLinks(source);
            FileInfo file = new FileInfo(source);
            if (!file.Exists) throw new IOException(Texts.Get("sourceChanged"));
            Files.Add(new BackupSourceFile
            {
                Source = source, Relative = relative, Length = file.Length, ModifiedUtc = file.LastWriteTimeUtc
            });
        }
    }

    public class BackupFileEntry
    {
        public string Path;
        public long Length;
        public string Sha256;
    }

    /// <summary>
    /// Verify and Cleanup accept a manifest only when Format is exactly this string; Cleanup also
    /// requires the same InstallationId.
    /// </summary>
    public class BackupManifest
    {
        public string Format = "WorkshopLite.FullBackup.1";
        public string Version = SuiteSupport.ModuleVersion;
        public string InstallationId;
        public DateTime CompletedUtc;
        public List<BackupFileEntry> Files = new List<BackupFileEntry>();
    }

    public class BackupResult
    {
        public string Folder;
        public string CleanupWarning = "";
    }

    public static class UsbBackupEngine
    {
        /// <summary>
        /// resolve is called once at the start and again just before the rename, so a drive swapped
        /// during the copy fails the backup. Cancellation throws. On any failure the staging folder
        /// is removed and the original exception is rethrown.
        /// </summary>
        public static BackupResult Create(UsbBackupSettings settings, BackupSnapshot snapshot,
            DateTime nowUtc, Func<UsbBackupSettings, string> resolve, CancellationToken cancel)
        {
            settings.Validate();
            cancel.ThrowIfCancellationRequested();
            string drive = resolve(settings);
            string installGroup = BackupFiles.Child(BackupFiles.Child(drive, "WorkshopLite_Backups"), settings.InstallationId);
            BackupFiles.NoLinks(installGroup);
            Directory.CreateDirectory(installGroup);
            // Names sort by UTC time to the millisecond; the 32-digit GUID suffix keeps two runs
            // in the same millisecond apart.
            string name = "USB_" + nowUtc.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + "_" + Guid.NewGuid().ToString("N");
            string final = BackupFiles.Child(installGroup, name);
            // Cleanup skips names with the .partial suffix, so an unfinished copy is never counted
            // or pruned as a backup.
            string staging = final + ".partial";
            Directory.CreateDirectory(staging);
            try
            {
                BackupManifest manifest = new BackupManifest
                {
                    InstallationId = settings.InstallationId,
                    CompletedUtc = nowUtc
                };
                string dataTarget = BackupFiles.Child(staging, "workshop_data.xml");
                WriteBytes(dataTarget, snapshot.Data);
                // Fails early if the captured bytes do not deserialize as WorkshopData.
                BackupFiles.ReadXml<WorkshopData>(dataTarget);
                AddManifest(manifest, staging, dataTarget);
                Directory.CreateDirectory(Path.Combine(staging, "images"));
                Directory.CreateDirectory(Path.Combine(staging, "machine_images"));
                foreach (BackupSourceFile entry in snapshot.Files)
                {
                    cancel.ThrowIfCancellationRequested();
                    BackupFiles.NoLinks(entry.Source);
                    FileInfo before = new FileInfo(entry.Source);
                    // Any change in existence, size or UTC write time since capture abandons the
                    // whole backup.
                    if (!before.Exists || before.Length != entry.Length || before.LastWriteTimeUtc != entry.ModifiedUtc)
                        throw new IOException(Texts.Get("sourceChanged"));
                    string target = BackupFiles.Child(staging, entry.Relative);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    string copiedHash;
                    // The output is opened with CreateNew, so two entries with the same Relative
                    // path throw instead of one overwriting the other.
                    using (FileStream input = new FileStream(entry.Source, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (FileStream output = new FileStream(target, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                    using (SHA256 sha = SHA256.Create())
                    {
                        byte[] buffer = new byte[128 * 1024];
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            cancel.ThrowIfCancellationRequested();
                            output.Write(buffer, 0, read);
                            // Hashing each buffer as it is written gives the hash of exactly the
                            // bytes sent to the target.
                            sha.TransformBlock(buffer, 0, read, buffer, 0);
                        }
                        sha.TransformFinalBlock(new byte[0], 0, 0);
                        // Uppercase hex without dashes, the same form as BackupFiles.Hash, so the
                        // ordinal comparison below holds.
                        copiedHash = BitConverter.ToString(sha.Hash).Replace("-", "");
                        output.Flush(true);
                    }
                    // After the copy, the source must still match the snapshot, and the target
                    // re-read from disk after Flush(true) must hash to what was streamed.
                    FileInfo after = new FileInfo(entry.Source);
                    if (after.Length != entry.Length || after.LastWriteTimeUtc != entry.ModifiedUtc ||
                        !string.Equals(copiedHash, BackupFiles.Hash(target), StringComparison.Ordinal))
                        throw new IOException(Texts.Get("sourceChanged"));
                    AddManifest(manifest, staging, target);
                }

                // Every embedded resource named with the SuiteLegal. prefix is copied under legal\
                // and listed in the manifest.
                foreach (string resource in Assembly.GetExecutingAssembly().GetManifestResourceNames()
                    .Where(delegate(string x) { return x.StartsWith("SuiteLegal.", StringComparison.Ordinal); }))
                {
                    // Substring(11) removes the "SuiteLegal." prefix from the resource name.
                    string target = BackupFiles.Child(staging, "legal\\" + resource.Substring(11));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream source = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                    using (MemoryStream bytes = new MemoryStream())
                    { source.CopyTo(bytes); WriteBytes(target, bytes.ToArray()); }
                    AddManifest(manifest, staging, target);
                }

                string instructions = Path.Combine(staging, "RESTORE.txt");
                WriteBytes(instructions, Encoding.UTF8.GetBytes(Texts.RestoreInstructions));
                AddManifest(manifest, staging, instructions);
                // The manifest is written last and is not listed in itself; Verify checks every
                // other file against it.
                BackupFiles.WriteXml(Path.Combine(staging, "backup_manifest.xml"), manifest);
                Verify(staging, cancel);
                cancel.ThrowIfCancellationRequested();
                // Both resolutions must give the same full path, with case ignored. A removed
                // drive or a different result stops the backup before it is committed.
                if (!string.Equals(Path.GetFullPath(drive), Path.GetFullPath(resolve(settings)), StringComparison.OrdinalIgnoreCase))
                    throw new IOException(Texts.Get("driveMissing"));
                // The rename is the commit point; a cleanup failure after it only produces a
                // warning.
                Directory.Move(staging, final);
                BackupResult result = new BackupResult { Folder = final };
                try { Cleanup(installGroup, settings, final); }
                catch (Exception cleanupError) { result.CleanupWarning = Texts.Get("cleanupError") + " " + cleanupError.Message; }
                return result;
            }
            catch
            {
                // Errors here are swallowed so that throw rethrows the original failure.
                try { if (Directory.Exists(staging)) BackupFiles.RemoveOwnedTree(installGroup, staging); } catch { }
                throw;
            }
        }

        private static void WriteBytes(string path, byte[] bytes)
        {
            using (FileStream output = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            { output.Write(bytes, 0, bytes.Length); output.Flush(true); }
        }

        /// <summary>
        /// Cuts off root plus one separator, so root ...\USB_x.partial and file
        /// ...\USB_x.partial\images\a.jpg give images\a.jpg, which stays valid after the rename.
        /// Length and hash are read back from the written file.
        /// </summary>
        private static void AddManifest(BackupManifest manifest, string root, string file)
        {
            manifest.Files.Add(new BackupFileEntry
            {
                Path = file.Substring(root.Length + 1),
                Length = new FileInfo(file).Length,
                Sha256 = BackupFiles.Hash(file)
            });
        }

        /// <summary>
        /// The manifest must have the expected format and list workshop_data.xml, and each listed
        /// file must exist with its listed length and hash. Entries go through Child, so one
        /// pointing outside the folder throws. Unlisted files are not checked.
        /// </summary>
        public static void Verify(string folder, CancellationToken cancel)
        {
            BackupFiles.NoLinks(folder);
            BackupManifest manifest = BackupFiles.ReadXml<BackupManifest>(Path.Combine(folder, "backup_manifest.xml"));
            if (manifest.Format != "WorkshopLite.FullBackup.1" || manifest.Files == null ||
                !manifest.Files.Any(delegate(BackupFileEntry x) { return x.Path == "workshop_data.xml"; }))
                throw new IOException(Texts.Get("invalidBackup"));
            foreach (BackupFileEntry entry in manifest.Files)
            {
                cancel.ThrowIfCancellationRequested();
                string file = BackupFiles.Child(folder, entry.Path);
                BackupFiles.NoLinks(file);
                if (!File.Exists(file) || new FileInfo(file).Length != entry.Length || BackupFiles.Hash(file) != entry.Sha256)
                    throw new IOException(Texts.Get("invalidBackup"));
            }
            BackupFiles.ReadXml<WorkshopData>(Path.Combine(folder, "workshop_data.xml"));
        }

        /// <summary>
        /// Keeps the newest backup plus KeepCopies - 1 others. Folders with an unreadable manifest,
        /// another format or another InstallationId are ignored and so never deleted. With
        /// KeepCopies 3 and five older backups, sorting newest first by CompletedUtc skips two and
        /// removes three; KeepCopies 1 removes all older ones.
        /// </summary>
        private static void Cleanup(string root, UsbBackupSettings settings, string latest)
        {
            List<KeyValuePair<string, DateTime>> backups = new List<KeyValuePair<string, DateTime>>();
            foreach (string candidate in Directory.GetDirectories(root, "USB_*"))
            {
                if (candidate.EndsWith(".partial", StringComparison.OrdinalIgnoreCase)) continue;
                try
                {
                    BackupFiles.NoLinks(candidate);
                    BackupManifest value = BackupFiles.ReadXml<BackupManifest>(Path.Combine(candidate, "backup_manifest.xml"));
                    if (value.Format == "WorkshopLite.FullBackup.1" && value.InstallationId == settings.InstallationId)
                        backups.Add(new KeyValuePair<string, DateTime>(candidate, value.CompletedUtc));
                }
                catch { }
            }
            IEnumerable<KeyValuePair<string, DateTime>> candidates = backups.Where(
                delegate(KeyValuePair<string, DateTime> x) { return x.Key != latest; });
            foreach (KeyValuePair<string, DateTime> remove in candidates.OrderByDescending(
                delegate(KeyValuePair<string, DateTime> x) { return x.Value; })
                .Skip(settings.KeepCopies - 1))
                BackupFiles.RemoveOwnedTree(root, remove.Key);
        }
    }
}
