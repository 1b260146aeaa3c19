/*
 * Runs the setup form with XDG_DATA_HOME pointed at a new temporary folder and pumps messages for
 * up to 30 seconds until the form disposes itself. It then checks that four bundled files were
 * unpacked byte-for-byte equal to the built ones and that the started process is the unpacked
 * program. The finally block kills that process and restores the environment.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class SetupTests
    {
        [Fact]
        public void SetupUnpacksTheBundledProgramAndStartsIt()
        {
            string home = Path.Combine(Path.GetTempPath(), "setup-test-" + Guid.NewGuid().ToString("N"));
            string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // Points XDG_DATA_HOME at a throwaway folder; the files are then expected under its
            // Temp subfolder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            Setup.MainForm form = new Setup.MainForm();
            Process widget = null;
            try
            {
                form.Show();
                DateTime end = DateTime.Now.AddSeconds(30);
                while (!form.IsDisposed && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                // Read before the assertions, so the finally block can stop the process even when
                // one fails.
                widget = (Process)typeof(Setup.MainForm).GetField("widget", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Assert.True(form.IsDisposed, "Setup closes once the program is started");

                string unpacked = Path.Combine(home, "Temp", "SP Widget 3.0");
                string built = Path.GetDirectoryName(typeof(PrilaNor._0.MainForm).Assembly.Location);
                foreach (string name in new[] { "SP Widget 3.0.exe", "SP Widget 3.0.exe.config", "JALVAVEL-Aes-Decryption.exe", "libwin32stub.so" })
                    Assert.Equal(File.ReadAllBytes(Path.Combine(built, name)), File.ReadAllBytes(Path.Combine(unpacked, name)));
                Assert.Equal(Path.Combine(unpacked, "SP Widget 3.0.exe"), widget.StartInfo.FileName);
                // Passes when the program is still running or has exited with code 0.
                Assert.False(widget.HasExited && widget.ExitCode != 0);
            }
            finally
            {
                // Killed and waited for, so the folder can be deleted afterwards.
                if (widget != null && !widget.HasExited)
                {
                    widget.Kill();
                    widget.WaitForExit(10000);
                }
                if (!form.IsDisposed)
                    form.Dispose();
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }
    }
}
