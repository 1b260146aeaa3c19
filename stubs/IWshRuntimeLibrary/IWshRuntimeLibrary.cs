/*
 * Stand-in for Interop.IWshRuntimeLibrary, the COM interop of the Windows Script Host, of which
 * the program uses only the shortcut: WshShell, CreateShortcut and IWshShortcut with TargetPath,
 * Arguments, WorkingDirectory, Description and Save.
 * There are no .lnk files off Windows: Save writes, at the .lnk path given, a small text file in
 * the freedesktop .desktop form ([Desktop Entry], Type=Application, Name=<file name>,
 * Exec=mono "<TargetPath>" <Arguments>, and Path, Comment when set).
 */
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        /// <summary>
        /// A new shortcut, written at pathLink (a path ending in .lnk) by its Save.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            if (pathLink == null || !pathLink.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The shortcut path must end in .lnk.", "pathLink");
            return new WshShortcut(pathLink);
        }
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        void Save();
    }

    internal class WshShortcut : IWshShortcut
    {
        private string fullName;

        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string Description { get; set; }

        internal WshShortcut(string fullName)
        {
            this.fullName = fullName;
            TargetPath = Arguments = WorkingDirectory = Description = "";
        }

        public void Save()
        {
            StringBuilder text = new StringBuilder();
            text.Append("[Desktop Entry]\n");
            text.Append("Type=Application\n");
            // The name is the file name without .lnk, whichever slash the path uses.
            string name = fullName.Substring(fullName.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            text.Append("Name=" + OneLine(name.Substring(0, name.Length - 4)) + "\n");
            text.Append("Exec=mono \"" + OneLine(TargetPath) + "\"");
            if (!string.IsNullOrEmpty(Arguments))
                text.Append(" " + OneLine(Arguments));
            text.Append("\n");
            if (!string.IsNullOrEmpty(WorkingDirectory))
                text.Append("Path=" + OneLine(WorkingDirectory) + "\n");
            if (!string.IsNullOrEmpty(Description))
                text.Append("Comment=" + OneLine(Description) + "\n");
            File.WriteAllText(fullName, text.ToString(), new UTF8Encoding(false));
        }

        private static string OneLine(string value)
        {
            return (value ?? "").Replace("\r", " ").Replace("\n", " ");
        }
    }
}
