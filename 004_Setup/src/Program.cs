/*
 * Starts the unpacking form only when no process whose name or Mono command line contains "SP
 * Widget 3.0" is running. Otherwise it posts SP_ACTIVE to all top-level windows and exits.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Setup
{
    static class Program
    {
        private const int HWND_BROADCAST = 0xffff;
        private const int SP_ACTIVE = 0xfffe;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int PostMessage(int hWnd, uint Msg, int wParam, int lParam);

        [STAThread]
        static void Main()
        {
            List<System.Diagnostics.Process> procs = new List<System.Diagnostics.Process>();

            foreach ( System.Diagnostics.Process proc in System.Diagnostics.Process.GetProcesses())
            {
                string name;
                string[] command;
                // Reading a process's name or command line can throw if it ended after the list
                // was taken.
                try
                {
                    name = proc.ProcessName;
                    // Under Mono a program's process is named after mono; its program is in its
                    // command line.
                    command = name.StartsWith("mono") && System.IO.File.Exists("/proc/" + proc.Id + "/cmdline") ? System.IO.File.ReadAllText("/proc/" + proc.Id + "/cmdline").Split('\0') : new string[0];
                }
                catch (Exception)
                {
                    continue; // it ended after the list was taken
                }
                // Under Mono, each command-line argument's file name is checked after backslashes
                // are changed to slashes.
                if (name.IndexOf("SP Widget 3.0") != -1 || Array.Exists(command, a => System.IO.Path.GetFileNameWithoutExtension(a.Replace('\\', '/')).IndexOf("SP Widget 3.0") != -1))
                {
                    procs.Add(proc);
                }
            }
            if (procs.Count == 0)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
            }
            else
            {
                // With HWND_BROADCAST, the message goes to every top-level window.
                PostMessage(HWND_BROADCAST, SP_ACTIVE, 0, 0);
            }
        }
    }
}
