/*
 * Identifies the backup drive by the volume name from GetVolumeNameForVolumeMountPoint rather than
 * by its drive letter. Select stores that name and the folder's path below the drive root. Resolve
 * later scans ready removable or fixed drives for the same volume and rebuilds the folder path, so
 * the drive is still found under a new letter.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace WorkshopLiteWpf
{
    public static class UsbVolumes
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVolumeNameForVolumeMountPoint(string mount, StringBuilder name, int size);

        public static string Identity(string root)
        {
            StringBuilder value = new StringBuilder(128);
            // A false return from the call becomes an IOException.
            if (!GetVolumeNameForVolumeMountPoint(root, value, value.Capacity))
                throw new IOException(Texts.Get("volumeError"));
            return value.ToString();
        }

        public static void Select(UsbBackupSettings settings, string folder)
        {
            folder = System.IO.Path.GetFullPath(folder);
            BackupFiles.NoLinks(folder);
            string root = System.IO.Path.GetPathRoot(folder);
            DriveInfo drive = new DriveInfo(root);
            if (!drive.IsReady || (drive.DriveType != DriveType.Removable && drive.DriveType != DriveType.Fixed))
                throw new IOException(Texts.Get("driveError"));
            string volume = Identity(root);
            // Refuses a folder on the same volume as the program's data root.
            if (string.Equals(volume, Identity(System.IO.Path.GetPathRoot(Store.Root)), StringComparison.OrdinalIgnoreCase))
                throw new IOException(Texts.Get("differentDrive"));
            settings.VolumeId = volume;
            // E:\Backups\Shop\ gives root E:\ and RelativeFolder Backups\Shop. Resetting
            // LastSuccessUtc makes the next Due check true at once.
            settings.RelativeFolder = folder.Substring(root.Length).TrimEnd('\\', '/');
            settings.DisplayPath = folder;
            settings.LastSuccessUtc = DateTime.MinValue;
            settings.LastBackup = "";
        }

        public static string Resolve(UsbBackupSettings settings)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (!drive.IsReady || (drive.DriveType != DriveType.Removable && drive.DriveType != DriveType.Fixed))
                        continue;
                    if (!string.Equals(Identity(drive.RootDirectory.FullName), settings.VolumeId, StringComparison.OrdinalIgnoreCase))
                        continue;
                    string folder = string.IsNullOrEmpty(settings.RelativeFolder)
                        ? drive.RootDirectory.FullName : BackupFiles.Child(drive.RootDirectory.FullName, settings.RelativeFolder);
                    BackupFiles.NoLinks(folder);
                    return folder;
                }
                catch (IOException) { continue; }
                catch (UnauthorizedAccessException) { continue; }
            }
            throw new IOException(Texts.Get("driveMissing"));
        }
    }
}
