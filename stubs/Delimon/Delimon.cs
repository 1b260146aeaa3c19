/*
 * Stand-in for Delimon.Win32.IO, the long-path file library, with just the members that
 * PublicLibrary.cs, DialogDelete.cs, CloudForm.cs and EncryptionForm.cs call. Every call is handed
 * to System.IO: Mono on Linux has no 260-character path limit to work around. File.OpenRead
 * returns a System.IO.FileStream, as the callers expect.
 */
using System;

namespace Delimon.Win32.IO
{
    /// <summary>Same values as System.IO.FileAttributes (the callers test them as numbers).</summary>
    [Flags]
    public enum FileAttributes
    {
        ReadOnly = 1,
        Hidden = 2,
        System = 4,
        Directory = 16,
        Archive = 32,
        Device = 64,
        Normal = 128,
        Temporary = 256,
        SparseFile = 512,
        ReparsePoint = 1024,
        Compressed = 2048,
        Offline = 4096,
        NotContentIndexed = 8192,
        Encrypted = 16384
    }

    public static class Path
    {
        public static char[] GetInvalidFileNameChars()
        {
            return System.IO.Path.GetInvalidFileNameChars();
        }

        public static string GetFileName(string path)
        {
            return System.IO.Path.GetFileName(path);
        }

        public static string Combine(string path1, string path2)
        {
            return System.IO.Path.Combine(path1, path2);
        }
    }

    public static class File
    {
        public static bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public static void Delete(string path)
        {
            System.IO.File.Delete(path);
        }

        /// <summary>Works for folders too (Directory is set then).</summary>
        public static FileAttributes GetAttributes(string path)
        {
            return (FileAttributes)System.IO.File.GetAttributes(path);
        }

        public static System.IO.FileStream OpenRead(string path)
        {
            return System.IO.File.OpenRead(path);
        }
    }

    public static class Directory
    {
        public static bool Exists(string path)
        {
            return System.IO.Directory.Exists(path);
        }

        public static void CreateDirectory(string path)
        {
            System.IO.Directory.CreateDirectory(path);
        }

        /// <summary>Full paths of the files directly in path.</summary>
        public static string[] GetFiles(string path)
        {
            return System.IO.Directory.GetFiles(path);
        }

        /// <summary>Full paths of the folders directly in path.</summary>
        public static string[] GetDirectories(string path)
        {
            return System.IO.Directory.GetDirectories(path);
        }

        public static void Delete(string path, bool recursive)
        {
            System.IO.Directory.Delete(path, recursive);
        }
    }
}
