/*
 * Stand-in for AppLimit.CloudComputing.SharpBox (the Dropbox provider only), with just the members
 * that CloudForm.cs and ProcessForm.cs (types 7 and 8) call.
 * A local folder stands in for the Dropbox account: its path is read from the environment variable
 * SHARPBOX_DROPBOX_ROOT. Without that folder, getting a token, Open and the account information
 * throw. Cloud paths such as "/a/b" are folders and files under it; the account's name is the
 * folder's name. The security token is a small XML text holding the folder and an account id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using AppLimit.CloudComputing.SharpBox.StorageProvider.DropBox;

namespace AppLimit.CloudComputing.SharpBox
{
    public enum nSupportedCloudConfigurations
    {
        DropBox
    }

    public interface ICloudStorageConfiguration
    {
    }

    public interface ICloudStorageAccessToken
    {
    }

    public interface ICloudFileSystemEntry
    {
        string Name { get; }
        long Length { get; }
        DateTime Modified { get; }
    }

    public interface ICloudDirectoryEntry : ICloudFileSystemEntry, IEnumerable<ICloudFileSystemEntry>
    {
    }

    /// <summary>Progress of one upload or download; setting Cancel stops it.</summary>
    public class FileDataTransferEventArgs : EventArgs
    {
        public int PercentageProgress { get; internal set; }
        public bool Cancel { get; set; }
    }

    public delegate void FileOperationProgressChanged(object sender, FileDataTransferEventArgs e);

    public class CloudStorage
    {
        private string root;                                        // the opened account's folder

        public static ICloudStorageConfiguration GetCloudConfigurationEasy(nSupportedCloudConfigurations configtype)
        {
            return DropBoxConfiguration.GetStandardConfiguration();
        }

        /// <summary>Opens the account the token names; it must be the folder that is set now.</summary>
        public ICloudStorageAccessToken Open(ICloudStorageConfiguration configuration, ICloudStorageAccessToken token)
        {
            if (!(configuration is DropBoxConfiguration))
                throw new ArgumentException("Only the Dropbox configuration is supported", "configuration");
            DropBoxToken t = token as DropBoxToken;
            if (t == null)
                throw new ArgumentException("Not a Dropbox token", "token");
            string folder = LocalAccount.Root();
            if (t.Root != folder || t.UserId != LocalAccount.IdOf(folder))
                throw new UnauthorizedAccessException("The token belongs to another account");
            root = folder;
            return token;
        }

        public void Close()
        {
            root = null;
        }

        /// <summary>The token as a small XML text, at position 0.</summary>
        public Stream SerializeSecurityToken(ICloudStorageAccessToken token)
        {
            DropBoxToken t = (DropBoxToken)token;
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter w = XmlWriter.Create(ms, settings))
            {
                w.WriteStartElement("DropBoxToken");
                w.WriteAttributeString("root", t.Root);
                w.WriteAttributeString("userId", t.UserId.ToString());
                w.WriteEndElement();
            }
            ms.Position = 0;
            return ms;
        }

        public ICloudStorageAccessToken DeserializeSecurityToken(Stream tokenStream)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(tokenStream);
            XmlElement e = doc.DocumentElement;
            if (e.Name != "DropBoxToken" || !e.HasAttribute("root") || !e.HasAttribute("userId"))
                throw new FormatException("Not a Dropbox token");
            return new DropBoxToken(e.GetAttribute("root"), int.Parse(e.GetAttribute("userId")));
        }

        /// <summary>The folder at a path such as "/a/b", or null when there is none.</summary>
        public ICloudDirectoryEntry GetFolder(string path)
        {
            string local = LocalPath(path);
            return Directory.Exists(local) ? new DirectoryEntry(new DirectoryInfo(local)) : null;
        }

        /// <summary>Creates the folder and any missing parents.</summary>
        public ICloudDirectoryEntry CreateFolder(string path)
        {
            return new DirectoryEntry(Directory.CreateDirectory(LocalPath(path)));
        }

        /// <summary>Uploads a local file into a cloud folder, replacing a file of the same name when it completes.</summary>
        public ICloudFileSystemEntry UploadFile(string filePath, string targetContainer, FileOperationProgressChanged delProgress)
        {
            string folder = LocalPath(targetContainer);
            if (!Directory.Exists(folder))
                throw new DirectoryNotFoundException(targetContainer);
            string name = Path.GetFileName(filePath);
            string target = Path.Combine(folder, name);
            string part = Path.Combine(folder, "." + name + "." + Guid.NewGuid().ToString("N") + ".part");
            try
            {
                using (FileStream src = File.OpenRead(filePath))
                using (FileStream dst = new FileStream(part, FileMode.CreateNew))
                {
                    Transfer(src, dst, src.Length, delProgress);
                }
                if (File.Exists(target))
                    File.Delete(target);
                File.Move(part, target);
            }
            catch
            {
                if (File.Exists(part))
                    File.Delete(part);
                throw;
            }
            return new FileEntry(new FileInfo(target));
        }

        /// <summary>Downloads a cloud file into a local folder; a cancelled or failed download leaves nothing.</summary>
        public void DownloadFile(string filePath, string targetPath, FileOperationProgressChanged delProgress)
        {
            string source = LocalPath(filePath);
            if (!File.Exists(source))
                throw new FileNotFoundException("No such file in the account", filePath);
            string target = Path.Combine(targetPath, Path.GetFileName(source));
            bool opened = false;
            try
            {
                using (FileStream src = File.OpenRead(source))
                using (FileStream dst = new FileStream(target, FileMode.Create))
                {
                    opened = true;
                    Transfer(src, dst, src.Length, delProgress);
                }
            }
            catch
            {
                if (opened && File.Exists(target))
                    File.Delete(target);
                throw;
            }
        }

        private void Transfer(Stream src, Stream dst, long total, FileOperationProgressChanged delProgress)
        {
            byte[] buffer = new byte[0x10000];
            long done = 0;
            FileDataTransferEventArgs e = new FileDataTransferEventArgs();
            do
            {
                int read = src.Read(buffer, 0, buffer.Length);
                if (read <= 0 && done < total)
                    throw new EndOfStreamException();
                dst.Write(buffer, 0, read);
                done += read;
                if (delProgress != null)
                {
                    e.PercentageProgress = total == 0 ? 100 : (int)(done * 100 / total);
                    delProgress(this, e);
                    if (e.Cancel)
                        throw new OperationCanceledException("Transfer cancelled");
                }
            } while (done < total);
        }

        /// <summary>The local path of a cloud path; ".." and "." are refused.</summary>
        private string LocalPath(string path)
        {
            if (root == null)
                throw new InvalidOperationException("The storage is not opened");
            string local = root;
            foreach (string part in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part == "." || part == "..")
                    throw new ArgumentException("Invalid cloud path", "path");
                local = Path.Combine(local, part);
            }
            return local;
        }
    }

    internal class FileEntry : ICloudFileSystemEntry
    {
        protected FileSystemInfo info;

        public FileEntry(FileSystemInfo info)
        {
            this.info = info;
        }

        public string Name { get { return info.Name; } }
        public virtual long Length { get { return ((FileInfo)info).Length; } }
        public DateTime Modified { get { return info.LastWriteTime; } }
    }

    internal class DirectoryEntry : FileEntry, ICloudDirectoryEntry
    {
        public DirectoryEntry(DirectoryInfo info) : base(info)
        {
        }

        public override long Length { get { return 0; } }

        public IEnumerator<ICloudFileSystemEntry> GetEnumerator()
        {
            FileSystemInfo[] items = ((DirectoryInfo)info).GetFileSystemInfos();
            Array.Sort(items, (a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            foreach (FileSystemInfo item in items)
            {
                if (item is DirectoryInfo)
                    yield return new DirectoryEntry((DirectoryInfo)item);
                else
                    yield return new FileEntry(item);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The folder that stands in for the Dropbox account.</summary>
    internal static class LocalAccount
    {
        public const string Variable = "SHARPBOX_DROPBOX_ROOT";

        /// <summary>The full path of the account's folder; throws when it is not set or not there.</summary>
        public static string Root()
        {
            string value = Environment.GetEnvironmentVariable(Variable);
            if (string.IsNullOrEmpty(value))
                throw new InvalidOperationException("No Dropbox account: " + Variable + " is not set");
            string full = Path.GetFullPath(value);
            if (full.Length > 1)
                full = full.TrimEnd(Path.DirectorySeparatorChar);
            if (!Directory.Exists(full))
                throw new DirectoryNotFoundException("No Dropbox account: " + full + " does not exist");
            return full;
        }

        /// <summary>A stable account id made from the folder's path (FNV-1a).</summary>
        public static int IdOf(string root)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(root))
                hash = (hash ^ b) * 16777619;
            return (int)(hash & 0x7FFFFFFF);
        }
    }
}
