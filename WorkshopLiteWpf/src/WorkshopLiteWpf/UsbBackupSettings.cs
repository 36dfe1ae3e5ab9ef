/*
 * Holds the USB backup configuration, checks it, and stores it as usb_backup_settings.xml under
 * Store.Root. Load falls back to defaults with an error message when the file is unreadable or
 * fails Validate. Save validates before writing through a temporary file.
 */
using System;
using System.IO;

namespace WorkshopLiteWpf
{
    public class UsbBackupSettings
    {
        public bool Enabled;
        public int IntervalMinutes = 60;
        public int KeepCopies = 10;
        public bool BackupOnClose;
        /// <summary>
        /// Each new instance gets a fresh random id. Cleanup only prunes backups whose manifest
        /// carries the same id, so defaults returned by Load leave earlier backups alone.
        /// </summary>
        public string InstallationId = Guid.NewGuid().ToString("N");
        public string VolumeId = "";
        public string RelativeFolder = "";
        public string DisplayPath = "";
        public DateTime LastSuccessUtc = DateTime.MinValue;
        public string LastBackup = "";

        public UsbBackupSettings Copy()
        {
            // This shallow copy is independent, since every field is a value type or a string.
            return (UsbBackupSettings)MemberwiseClone();
        }

        public void Validate()
        {
            Guid parsedInstallationId;
            if (!Guid.TryParseExact(InstallationId, "N", out parsedInstallationId))
                throw new IOException("Invalid backup installation ID.");
            if (IntervalMinutes < 1 || IntervalMinutes > 10080)
                throw new IOException(Texts.Get("intervalError"));
            if (KeepCopies < 1 || KeepCopies > 100)
                throw new IOException(Texts.Get("retentionError"));
            // RelativeFolder must stay relative: no root, no colon, and no . or .. segment, so
            // Backups\..\x is rejected.
            if (!string.IsNullOrEmpty(RelativeFolder) &&
                (Path.IsPathRooted(RelativeFolder) ||
                 Array.Exists(RelativeFolder.Split(new char[] { '\\', '/' }), delegate(string part)
                 {
                     return part == ".." || part == ".";
                 }) || RelativeFolder.IndexOf(':') >= 0))
                throw new IOException(Texts.Get("folderError"));
            if ((Enabled || BackupOnClose) && string.IsNullOrEmpty(VolumeId))
                throw new IOException(Texts.Get("chooseFirst"));
        }

        public static UsbBackupSettings Load(out string error)
        {
            error = "";
            string path = Path.Combine(Store.Root, "usb_backup_settings.xml");
            if (!File.Exists(path)) return new UsbBackupSettings();
            try
            {
                UsbBackupSettings settings = BackupFiles.ReadXml<UsbBackupSettings>(path);
                settings.Validate();
                return settings;
            }
            catch (Exception exception)
            {
                error = Texts.Get("settingsReadError") + " " + exception.Message;
                return new UsbBackupSettings();
            }
        }

        public void Save()
        {
            Validate();
            Directory.CreateDirectory(Store.Root);
            string path = Path.Combine(Store.Root, "usb_backup_settings.xml");
            string temporary = path + ".tmp";
            BackupFiles.WriteXml(temporary, this);
            // File.Replace swaps the new file in and keeps the old one as .bak; a first save has
            // nothing to replace and just moves the file.
            if (File.Exists(path)) File.Replace(temporary, path, path + ".bak", true);
            else File.Move(temporary, path);
        }
    }
}
