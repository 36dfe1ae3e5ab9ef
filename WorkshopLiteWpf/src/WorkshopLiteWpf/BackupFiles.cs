/*
 * Shared file helpers for the backup code: XML reading and writing, path containment,
 * reparse-point checks, SHA-256 hashing and guarded recursive deletion. Child and NoLinks run
 * before most file access, and RemoveOwnedTree applies both to every entry it deletes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;

namespace WorkshopLiteWpf
{
    public static class BackupFiles
    {
        public static T ReadXml<T>(string path)
        {
            // DTDs are prohibited and no resolver is set, so a document with a DTD throws and no
            // external resource is fetched.
            using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            }))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public static void WriteXml<T>(string path, T value)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
                stream.Flush(true);
            }
        }

        public static string Child(string parent, string relative)
        {
            // The trailing separator keeps a sibling such as E:\Backups2 from passing as inside
            // E:\Backups. Child(E:\B, ..\x) gives E:\x, which lacks the E:\B\ prefix and throws.
            string root = Path.GetFullPath(parent).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, relative));
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new IOException(Texts.Get("folderError"));
            return full;
        }

        /// <summary>
        /// Walks from the path up to the drive root and throws if any existing component is a
        /// reparse point; components that do not exist are skipped.
        /// </summary>
        public static void NoLinks(string path)
        {
            string current = Path.GetFullPath(path);
            while (!string.IsNullOrEmpty(current))
            {
                if ((Directory.Exists(current) || File.Exists(current)) &&
                    (File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0)
                    throw new IOException(Texts.Get("linksError"));
                DirectoryInfo parent = Directory.GetParent(current);
                current = parent == null ? null : parent.FullName;
            }
        }

        public static string Hash(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
        }

        /// <summary>
        /// path must be a direct child of parent. Each entry is checked for links before it is
        /// recursed into or deleted, so a link throws instead of being followed.
        /// </summary>
        public static void RemoveOwnedTree(string parent, string path)
        {
            string expected = Child(parent, Path.GetFileName(path));
            if (!string.Equals(Path.GetFullPath(path), expected, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Invalid cleanup path.");
            NoLinks(path);
            foreach (string entry in Directory.GetFileSystemEntries(path))
            {
                NoLinks(entry);
                if (Directory.Exists(entry)) RemoveOwnedTree(path, entry);
                else File.Delete(entry);
            }
            Directory.Delete(path);
        }
    }
}
