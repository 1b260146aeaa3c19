/*
 * Enables visual styles and GDI text rendering, then runs the message loop on an AesForm built
 * from the command-line arguments.
 */
using System;
using System.Windows.Forms;

namespace LanleVel
{
    static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new AesForm(args));
        }
    }
}
