/*
 * Stand-in for SevenZipSharp (SevenZipCompressor, SevenZipExtractor, their events and
 * ArchiveFileInfo), with just the members that ProcessForm.cs calls. The work is handed to the
 * `7z` program of Debian's p7zip-full: `7z a` to compress, `7z l -slt` to list, `7z e -so` to
 * extract one entry into the caller's stream. The password always goes on the command line (-p),
 * so 7z never asks for one on its standard input; an encrypted archive also has its headers
 * encrypted (-mhe), so a wrong password fails when the archive is opened, before any file is
 * written. A failure of 7z (a wrong password included) throws IOException with 7z's message.
 *
 * Entry names are those SevenZipSharp gives with directory structure: the file's path less its
 * first commonRootLength characters, or with commonRootLength 0 its full path less its root
 * (on Linux "/home/u/a.txt" becomes "home\u\a.txt"). FileName shows them with '\' as on Windows.
 * SetLibraryPath names the Windows 7z.dll, which has no use here: it does nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SevenZip
{
    public enum OutArchiveFormat
    {
        SevenZip
    }

    public enum CompressionMethod
    {
        Lzma
    }

    /// <summary>Zip archives only; a 7z archive is always encrypted with AES-256.</summary>
    public enum ZipEncryptionMethod
    {
        Aes256
    }

    public enum CompressionLevel
    {
        Normal
    }

    public enum CompressionMode
    {
        Create,
        Append
    }

    public class ProgressEventArgs : EventArgs
    {
        private readonly byte percentDone;

        public ProgressEventArgs(byte percentDone)
        {
            this.percentDone = percentDone;
        }

        /// <summary>0 to 100, for the whole call.</summary>
        public byte PercentDone
        {
            get { return percentDone; }
        }
    }

    public class FileNameEventArgs : EventArgs
    {
        private readonly string fileName;

        public FileNameEventArgs(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>Set to stop the compression before this file; the archive keeps what it had.</summary>
        public bool Cancel { get; set; }
    }

    public struct ArchiveFileInfo
    {
        /// <summary>Path inside the archive, with '\' between its parts.</summary>
        public string FileName { get; internal set; }
        public bool IsDirectory { get; internal set; }
        public DateTime CreationTime { get; internal set; }
        public DateTime LastAccessTime { get; internal set; }
        public DateTime LastWriteTime { get; internal set; }
        /// <summary>Windows attribute bits (System.IO.FileAttributes values).</summary>
        public uint Attributes { get; internal set; }
        internal string ArchivePath { get; set; }
    }

    public abstract class SevenZipBase
    {
        private static readonly Regex percentPattern = new Regex(@"^(\d{1,3})%");

        /// <summary>Does nothing: the 7z program does the work here, not 7z.dll.</summary>
        public static void SetLibraryPath(string libraryPath)
        {
        }

        /// <summary>Paths go to 7z as the system writes them: '\' becomes '/' on Linux.</summary>
        internal static string NativePath(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        /// <summary>
        /// Quotes one argument for Process.Start: Mono on Linux splits the argument string the way
        /// a POSIX shell does, .NET on Windows by the C runtime's rules.
        /// </summary>
        internal static string Quote(string arg)
        {
            StringBuilder sb = new StringBuilder("\"");
            if (Path.DirectorySeparatorChar == '/')
            {
                foreach (char c in arg)
                {
                    if (c == '\\' || c == '"' || c == '$' || c == '`')
                        sb.Append('\\');
                    sb.Append(c);
                }
            }
            else
            {
                int slashes = 0;
                foreach (char c in arg)
                {
                    if (c == '\\')
                    {
                        slashes++;
                        continue;
                    }
                    sb.Append('\\', c == '"' ? slashes * 2 + 1 : slashes);
                    sb.Append(c);
                    slashes = 0;
                }
                sb.Append('\\', slashes * 2);
            }
            return sb.Append('"').ToString();
        }

        /// <summary>
        /// Starts 7z with the given arguments (its console in UTF-8, its times in UTC) and closes
        /// its standard input.
        /// </summary>
        internal static Process Start7z(string workingDirectory, params string[] args)
        {
            StringBuilder line = new StringBuilder("-sccUTF-8");
            foreach (string arg in args)
                line.Append(' ').Append(Quote(arg));

            ProcessStartInfo psi = new ProcessStartInfo("7z", line.ToString());
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.StandardOutputEncoding = new UTF8Encoding(false);
            psi.StandardErrorEncoding = new UTF8Encoding(false);
            psi.EnvironmentVariables["TZ"] = "UTC";
            if (workingDirectory != null)
                psi.WorkingDirectory = workingDirectory;

            Process p = Process.Start(psi);
            p.StandardInput.Close();
            return p;
        }

        /// <summary>
        /// Reads 7z's progress output (pieces parted by backspaces and line ends) to its end.
        /// Calls percent for each "NN%" piece; returns the other pieces, one a line.
        /// </summary>
        internal static string ReadProgress(TextReader reader, Action<int> percent)
        {
            StringBuilder rest = new StringBuilder();
            StringBuilder piece = new StringBuilder();
            int c;
            do
            {
                c = reader.Read();
                if (c == -1 || c == '\b' || c == '\r' || c == '\n')
                {
                    string text = piece.ToString().Trim();
                    piece.Length = 0;
                    Match m = percentPattern.Match(text);
                    if (m.Success)
                        percent(Math.Min(100, int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)));
                    else if (text.Length != 0 && !text.EndsWith(" Scan", StringComparison.Ordinal))
                        rest.AppendLine(text);
                }
                else
                {
                    piece.Append((char)c);
                }
            } while (c != -1);
            return rest.ToString();
        }

        /// <summary>Waits for 7z; any exit code but 0 throws with its error text.</summary>
        internal static void Finish(Process p, string errors)
        {
            p.WaitForExit();
            int code = p.ExitCode;
            p.Dispose();
            if (code != 0)
            {
                errors = errors.Trim();
                throw new IOException("7z failed (exit code " + code + ")" + (errors.Length != 0 ? ": " + errors : ""));
            }
        }
    }

    public class SevenZipCompressor : SevenZipBase
    {
        public OutArchiveFormat ArchiveFormat { get; set; }
        public CompressionMethod CompressionMethod { get; set; }
        public ZipEncryptionMethod ZipEncryptionMethod { get; set; }
        public CompressionLevel CompressionLevel { get; set; }
        /// <summary>Create starts a new archive (an old one is removed); Append adds to it.</summary>
        public CompressionMode CompressionMode { get; set; }

        /// <summary>Progress of the whole call, in percent.</summary>
        public event EventHandler<ProgressEventArgs> Compressing;
        /// <summary>Raised before each file; Cancel stops the call there.</summary>
        public event EventHandler<FileNameEventArgs> FileCompressionStarted;

        public SevenZipCompressor()
        {
            ArchiveFormat = OutArchiveFormat.SevenZip;
            CompressionMethod = CompressionMethod.Lzma;
            ZipEncryptionMethod = ZipEncryptionMethod.Aes256;
            CompressionLevel = CompressionLevel.Normal;
            CompressionMode = CompressionMode.Create;
        }

        /// <summary>
        /// Adds the files to the archive, encrypted with password unless it is empty. Each entry
        /// is named by the file's path less its first commonRootLength characters (0: less its
        /// root). One 7z run per file, so that a cancel can come between two files.
        /// </summary>
        public void CompressFilesEncrypted(string archiveName, int commonRootLength, string password, params string[] fileFullNames)
        {
            string archive = Path.GetFullPath(NativePath(archiveName));
            string[] names = new string[fileFullNames.Length];
            long[] lengths = new long[fileFullNames.Length];
            long total = 0;
            for (int i = 0; i < fileFullNames.Length; i++)
            {
                names[i] = NativePath(fileFullNames[i]);
                lengths[i] = new FileInfo(names[i]).Length;
                total += lengths[i];
            }

            bool create = CompressionMode == CompressionMode.Create;
            double done = 0;
            int shown = -1;
            for (int i = 0; i < names.Length; i++)
            {
                FileNameEventArgs started = new FileNameEventArgs(fileFullNames[i]);
                if (FileCompressionStarted != null)
                    FileCompressionStarted(this, started);
                if (started.Cancel)
                    return;

                string folder, entry;
                if (commonRootLength > 0)
                {
                    folder = names[i].Substring(0, commonRootLength);
                    entry = names[i].Substring(commonRootLength).TrimStart('/', '\\');
                }
                else
                {
                    string full = Path.GetFullPath(names[i]);
                    folder = Path.GetPathRoot(full);
                    entry = full.Substring(folder.Length);
                }
                if (folder.Length == 0)
                    folder = ".";

                if (create && File.Exists(archive))
                    File.Delete(archive);
                create = false;

                List<string> args = new List<string>();
                args.Add("a");
                args.Add(FormatSwitch());
                args.Add(MethodSwitch());
                args.Add(LevelSwitch());
                args.Add("-mtc=on");
                args.Add("-mta=on");
                if (!string.IsNullOrEmpty(password))
                {
                    args.Add("-p" + password);
                    args.Add("-mhe=on");
                }
                args.Add("-y");
                args.Add("-spd");
                args.Add("-bso0");
                args.Add("-bse2");
                args.Add("-bsp1");
                args.Add("--");
                args.Add(archive);
                args.Add(entry);

                double share = total > 0 ? (double)lengths[i] / total : 1.0 / names.Length;
                Process p = Start7z(folder, args.ToArray());
                var errors = p.StandardError.ReadToEndAsync();
                ReadProgress(p.StandardOutput, delegate (int percent)
                {
                    int overall = (int)((done + share * percent / 100.0) * 100.0);
                    if (overall > shown && overall <= 100)
                    {
                        shown = overall;
                        OnCompressing(overall);
                    }
                });
                Finish(p, errors.Result);
                done += share;
            }
            if (shown < 100)
                OnCompressing(100);
        }

        private void OnCompressing(int percent)
        {
            if (Compressing != null)
                Compressing(this, new ProgressEventArgs((byte)percent));
        }

        private string FormatSwitch()
        {
            switch (ArchiveFormat)
            {
                default:
                    return "-t7z";
            }
        }

        private string MethodSwitch()
        {
            switch (CompressionMethod)
            {
                default:
                    return "-m0=LZMA";
            }
        }

        private string LevelSwitch()
        {
            switch (CompressionLevel)
            {
                default:
                    return "-mx=5";
            }
        }
    }

    public class SevenZipExtractor : SevenZipBase, IDisposable
    {
        private readonly string archive;
        private readonly string password;
        private ReadOnlyCollection<ArchiveFileInfo> files;

        /// <summary>Progress of the current ExtractFile, in percent.</summary>
        public event EventHandler<ProgressEventArgs> Extracting;

        public SevenZipExtractor(string archiveFullName)
            : this(archiveFullName, "")
        {
        }

        /// <summary>Opens and lists the archive; a wrong password throws here when the headers are encrypted.</summary>
        public SevenZipExtractor(string archiveFullName, string password)
        {
            this.archive = Path.GetFullPath(NativePath(archiveFullName));
            this.password = password ?? "";
            files = List();
        }

        /// <summary>The entries, in archive order (the index ExtractFile takes).</summary>
        public ReadOnlyCollection<ArchiveFileInfo> ArchiveFileData
        {
            get
            {
                if (files == null)
                    throw new ObjectDisposedException("SevenZipExtractor");
                return files;
            }
        }

        /// <summary>Writes the entry's data into stream, from its current position; leaves it open.</summary>
        public void ExtractFile(int index, Stream stream)
        {
            ArchiveFileInfo info = ArchiveFileData[index];
            if (info.IsDirectory)
                throw new ArgumentException("The entry is a folder: " + info.FileName, "index");

            Process p = Start7z(null, "e", "-so", "-y", "-spd", "-bse2", "-bsp2", "-p" + password, "--", archive, info.ArchivePath);
            int latest = -1;
            string errors = "";
            Thread progress = new Thread(delegate ()
            {
                errors = ReadProgress(p.StandardError, delegate (int percent) { latest = percent; });
            });
            progress.IsBackground = true;
            progress.Start();

            int shown = -1;
            try
            {
                Stream data = p.StandardOutput.BaseStream;
                byte[] buffer = new byte[81920];
                int n;
                while ((n = data.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, n);
                    int now = Volatile.Read(ref latest);
                    if (now > shown)
                    {
                        shown = now;
                        OnExtracting(now);
                    }
                }
            }
            catch
            {
                if (!p.HasExited)
                    p.Kill();
                throw;
            }
            finally
            {
                progress.Join();
            }
            Finish(p, errors);
            if (shown < 100)
                OnExtracting(100);
        }

        public void Dispose()
        {
            files = null;
        }

        private void OnExtracting(int percent)
        {
            if (Extracting != null)
                Extracting(this, new ProgressEventArgs((byte)percent));
        }

        /// <summary>Reads `7z l -slt`: after the "----------" line, one block of "Key = Value" lines per entry.</summary>
        private ReadOnlyCollection<ArchiveFileInfo> List()
        {
            if (!File.Exists(archive))
                throw new FileNotFoundException("No such archive", archive);

            Process p = Start7z(null, "l", "-slt", "-bse2", "-p" + password, "--", archive);
            var errors = p.StandardError.ReadToEndAsync();
            string output = p.StandardOutput.ReadToEnd();
            Finish(p, errors.Result);

            List<ArchiveFileInfo> list = new List<ArchiveFileInfo>();
            Dictionary<string, string> block = null;
            foreach (string raw in output.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (block == null)
                {
                    if (line == "----------")
                        block = new Dictionary<string, string>();
                    continue;
                }
                int eq = line.IndexOf(" = ", StringComparison.Ordinal);
                if (eq > 0)
                {
                    block[line.Substring(0, eq)] = line.Substring(eq + 3);
                }
                else if (line.Length == 0 && block.Count != 0)
                {
                    AddEntry(list, block);
                    block = new Dictionary<string, string>();
                }
            }
            if (block != null && block.Count != 0)
                AddEntry(list, block);
            return new ReadOnlyCollection<ArchiveFileInfo>(list);
        }

        private static void AddEntry(List<ArchiveFileInfo> list, Dictionary<string, string> block)
        {
            string path;
            if (!block.TryGetValue("Path", out path))
                return;

            ArchiveFileInfo info = new ArchiveFileInfo();
            info.ArchivePath = path;
            info.FileName = path.Replace('/', '\\');
            info.Attributes = ParseAttributes(Value(block, "Attributes"));
            info.IsDirectory = Value(block, "Folder") == "+" || (info.Attributes & 16) != 0;
            info.LastWriteTime = ParseTime(Value(block, "Modified"), default(DateTime));
            info.CreationTime = ParseTime(Value(block, "Created"), info.LastWriteTime);
            info.LastAccessTime = ParseTime(Value(block, "Accessed"), info.LastWriteTime);
            list.Add(info);
        }

        private static string Value(Dictionary<string, string> block, string key)
        {
            string value;
            return block.TryGetValue(key, out value) ? value.Trim() : "";
        }

        /// <summary>7z's letters for the Windows attribute bits, bit 0 first; the Unix mode after them is left out.</summary>
        private const string AttributeLetters = "RHS8DAdNTsLCOIEV";

        private static uint ParseAttributes(string text)
        {
            uint bits = 0;
            foreach (string word in text.Split(' '))
            {
                if (word.Length == 0 || word.Trim(AttributeLetters.ToCharArray()).Length != 0)
                    continue;
                foreach (char c in word)
                    bits |= 1u << AttributeLetters.IndexOf(c);
            }
            return bits;
        }

        /// <summary>"yyyy-MM-dd HH:mm:ss[.fraction]" in UTC (7z runs with TZ=UTC), given back as local time.</summary>
        private static DateTime ParseTime(string text, DateTime missing)
        {
            if (text.Length == 0)
                return missing;
            string whole = text;
            long ticks = 0;
            int dot = text.IndexOf('.');
            if (dot >= 0)
            {
                string fraction = (text.Substring(dot + 1) + "0000000").Substring(0, 7);
                ticks = long.Parse(fraction, CultureInfo.InvariantCulture);
                whole = text.Substring(0, dot);
            }
            DateTime utc = DateTime.ParseExact(whole, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            return utc.AddTicks(ticks).ToLocalTime();
        }
    }
}
