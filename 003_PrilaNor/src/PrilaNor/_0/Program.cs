/*
 * Starts the main form unless another process with the same name is already running; in that case
 * it signals the running copy and exits. With arguments, the running copy is woken by a broadcast
 * message and then receives the first argument through WM_COPYDATA. Without arguments it only gets
 * the broadcast.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace PrilaNor._0
{
    static class Program
    {
        /// <summary>
        /// Managed layout of the data block sent with WM_COPYDATA.
        /// </summary>
        public struct COPYDATASTRUCT 
        {
            public IntPtr dwData;                      
            /// <summary>
            /// Byte count of lpData.
            /// </summary>
            public int cbData;                        
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;    // 傳遞的字串.
        }
        private const int WM_COPYDATA = 0x004A;
        private const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Private message value broadcast to the running copy.
        /// </summary>
        private const int SP_ACTIVE = 0xFFFE;

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("User32.dll", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("user32.dll ", EntryPoint = "SwitchToThisWindow", SetLastError = true)]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "SendNotifyMessage", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SendNotifyMessage(int hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll", EntryPoint = "PostMessage", SetLastError = true)]
        static extern int PostMessage(int hWnd, uint Msg, int wParam, int lParam);
        [DllImport("user32.dll", EntryPoint = "UpdateWindow")]
        private static extern bool UpdateWindow(IntPtr hWnd);

        [STAThread]
        static void Main(string[] args)
        {
            // The list includes this process, so one entry means no other copy is running.
            Process thisProc = Process.GetCurrentProcess();
            List<Process> runningCopies = new List<Process>();
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    // Under Mono another copy is named after mono; its program is in its command line.
                    if (p.ProcessName == "SP Widget 3.0" || p.ProcessName.StartsWith("mono") && System.IO.File.Exists("/proc/" + p.Id + "/cmdline") && Array.Exists(System.IO.File.ReadAllText("/proc/" + p.Id + "/cmdline").Split('\0'), a => System.IO.Path.GetFileNameWithoutExtension(a) == "SP Widget 3.0"))
                        runningCopies.Add(p);
                }
                catch (Exception)
                {
                    continue; // it ended after the list was taken
                }
            }

            // With no other copy, the application runs here and MainForm gets all arguments.
            if (runningCopies.Count <= 1)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm(args));
            }
            else
            {
                if (args.Length != 0)
                {
                    foreach (Process p in runningCopies)
                    {
                        if (p.Id != thisProc.Id)
                        {
                            // SendNotifyMessage returns without waiting, and the sleep then pauses
                            // before the data is sent. The broadcast is repeated once for each
                            // other copy found.
                            SendNotifyMessage(HWND_BROADCAST, SP_ACTIVE, 0, 0);
                            Thread.Sleep(1000);

                            COPYDATASTRUCT cd = new COPYDATASTRUCT();

                            cd.dwData = (IntPtr)3;
                            // cbData counts the bytes plus one for the terminating null of the
                            // ANSI string that lpData is marshalled to; e.g. "abc" gives 4.
                            cd.cbData = System.Text.Encoding.Default.GetByteCount(args[0]) + 1;
                            cd.lpData = args[0];
                            // SendMessage blocks until that window has handled the message; only
                            // args[0] is forwarded.
                            SendMessage(p.MainWindowHandle, WM_COPYDATA, 0, ref cd);
                        }
                    }
                }
                else
                {
                    // PostMessage queues the broadcast and returns without waiting.
                    PostMessage(HWND_BROADCAST, SP_ACTIVE, 0, 0);
                }
            }
        }
    }
}
