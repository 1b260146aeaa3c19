/*
 * Drives the setup screen and the main window through reflection to check language switching, the
 * log viewer and the manual download. Each test gets a fresh temporary folder holding a shell
 * script named xdg-open, put first on PATH, that records the path it was asked to open. The manual
 * tests route web requests through a one-shot TCP listener on the loopback address that acts as
 * the HTTP proxy. Helpers click private handlers, read private fields and pump the message loop
 * until a condition holds or 15 seconds pass. Dispose restores PATH, the default proxy, the
 * synchronization context and the stored language.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PrilaNor._0;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The setup screen: the language choice, View log file and the user's manual. The desktop's
    /// handler is a stand-in xdg-open that writes down what it was asked to open; the manual's
    /// address is reached through a proxy on this machine, so nothing leaves it.
    /// </summary>
    public class SettingTests : IDisposable
    {
        /// <summary>
        /// Private instance members, used to reach the forms' controls and click handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        const string Key = @"SOFTWARE\JALVAVEL Widget";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own uniquely named
        /// folder.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "SettingTests_" + Guid.NewGuid().ToString("N"));
        readonly string opened;
        readonly string path = Environment.GetEnvironmentVariable("PATH");
        /// <summary>
        /// Read once, before any test changes it, so Dispose can write the stored language back.
        /// </summary>
        readonly object language = Registry.CurrentUser.CreateSubKey(Key).GetValue("Language");
        readonly string manualFolder = Path.Combine(Application.StartupPath, "Manual");
        /// <summary>
        /// Saved so tests that swap in their own proxy do not leak it into later tests.
        /// </summary>
        readonly IWebProxy proxy = WebRequest.DefaultWebProxy;
        readonly SynchronizationContext context = SynchronizationContext.Current;

        public SettingTests()
        {
            Directory.CreateDirectory(root);
            opened = Path.Combine(root, "opened.txt");
            string handler = Path.Combine(root, "xdg-open");
            // The script writes its first argument to a .part file and then renames it, so the
            // file only appears once it is complete and a reader waiting on File.Exists never sees
            // a partial path.
            File.WriteAllText(handler, "#!/bin/sh\nprintf '%s' \"$1\" > '" + opened + ".part' && mv '" + opened + ".part' '" + opened + "'\n");
            // The script must be executable before a PATH lookup will run it.
            System.Diagnostics.Process.Start("chmod", "+x '" + handler + "'").WaitForExit();
            // Prepending the folder makes this xdg-open win over any installed one.
            Environment.SetEnvironmentVariable("PATH", root + ":" + path);
            // Clears any manual left by an earlier run, so the download test must fetch a new
            // copy.
            if (Directory.Exists(manualFolder)) Directory.Delete(manualFolder, true);
            // As Application.Run does: the download's completion comes back to this thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        public void Dispose()
        {
            // Undoes each change the constructor and the tests made.
            SynchronizationContext.SetSynchronizationContext(context);
            WebRequest.DefaultWebProxy = proxy;
            Environment.SetEnvironmentVariable("PATH", path);
            if (language != null) Registry.CurrentUser.CreateSubKey(Key).SetValue("Language", language);
            if (Directory.Exists(manualFolder)) Directory.Delete(manualFolder, true);
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Reads a private instance field by name; a misspelt name makes GetField return null and
        /// the call throw.
        /// </summary>
        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, Private).GetValue(owner);
        }

        static void Click(object form, string handler)
        {
            // Invokes a private event handler with a null sender and empty arguments, as a click
            // would reach it.
            form.GetType().GetMethod(handler, Private).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        static void Pump(Func<bool> done)
        {
            // Polls every 20 ms for at most 15 seconds; a timeout returns quietly and the
            // assertions that follow report the failure.
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!done() && DateTime.Now < end)
            {
                // Lets timers, painting and posted completions run while the test thread waits.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Answers the first message box that opens and hands back its text.
        /// </summary>
        static System.Windows.Forms.Timer AnswerNotice(Action<string> seen)
        {
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
            // The tick runs on the UI thread whenever the loop is pumped, by Pump or by a modal
            // dialog.
            answer.Interval = 100;
            answer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    // Message box windows are classes nested inside MessageBox, which is how they
                    // are told apart from the application's own forms.
                    if (open.GetType().DeclaringType == typeof(MessageBox))
                    {
                        answer.Stop();
                        // Every private string field of the box is joined with "|", so callers
                        // split on it to find the shown text among them.
                        seen(string.Join("|", open.GetType().GetFields(Private).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(open))));
                        open.Close();
                        return;
                    }
                }
            };
            answer.Start();
            // Returned so the caller can dispose it even when no box ever opens.
            return answer;
        }

        static SettingForm ShowSetting()
        {
            // The texts must be loaded before the form is built.
            Language texts = new Language();
            texts.initialContent();
            SettingForm form = new SettingForm(texts, new TaskQueue());
            form.Show();
            // Waits until the language list is visible, so the form is ready to be clicked.
            Pump(() => ((Control)Field(form, "comboBoxLanguage")).Visible);
            return form;
        }

        /// <summary>
        /// One request to a proxy on this machine: the address asked for is handed back, the
        /// answer is the given bytes.
        /// </summary>
        static TcpListener Serve(byte[] body, string[] requested)
        {
            // Port 0 lets the system pick a free port; callers read it back from LocalEndpoint.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            server.BeginAcceptTcpClient(ar =>
            {
                try
                {
                    using (TcpClient client = server.EndAcceptTcpClient(ar))
                    using (NetworkStream stream = client.GetStream())
                    {
                        StringBuilder head = new StringBuilder();
                        // Reads one byte at a time until the blank line that ends the request
                        // headers.
                        while (!head.ToString().Contains("\r\n\r\n"))
                            head.Append((char)stream.ReadByte());
                        requested[0] = head.ToString().Split(' ')[1];
                        // Content-Length matches the body, so the client knows where the file
                        // ends.
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: application/pdf\r\nContent-Length: " + body.Length + "\r\n\r\n");
                        stream.Write(answer, 0, answer.Length);
                        stream.Write(body, 0, body.Length);
                    }
                }
                catch (ObjectDisposedException)
                {
                    // stopped before anything asked
                }
            }, null);
            // Only the first connection is accepted; a second request would get no answer.
            return server;
        }

        [Fact]
        public void EachLanguageRelabelsSetupAndTheMainWindowAndIsReadAtTheNextStart()
        {
            // Arrays are indexed by language id, 0 to 4.
            string[] label = { "Language :", "語言 :", "语言 :", "言語 :", "Язык :" };
            string[] setup = { "Setup", "設定", "設定", "セット", "Настроить" };
            string[] back = { "Back", "返回", "返回", "戻る", "Назад" };
            MainForm main = new MainForm(new string[0]);
            try
            {
                main.Show();
                // The order ends on id 0, so the last choice saved is index 0.
                foreach (int id in new[] { 4, 3, 2, 1, 0 })
                {
                    string shown = null;
                    // The assertions right after Click expect this timer to have chosen and closed
                    // the form already, so the handler must keep pumping messages until the form
                    // closes, as a modal dialog does.
                    System.Windows.Forms.Timer choose = new System.Windows.Forms.Timer();
                    choose.Interval = 100;
                    choose.Tick += (s, e) =>
                    {
                        foreach (Form open in Application.OpenForms)
                        {
                            if (open is SettingForm && open.Visible)
                            {
                                choose.Stop();
                                ((ComboBox)Field(open, "comboBoxLanguage")).SelectedIndex = id;
                                shown = ((Label)Field(open, "labelLanguage")).Text;
                                open.Close();
                                return;
                            }
                        }
                    };
                    choose.Start();
                    Click(main, "setting_Click");
                    choose.Dispose();

                    Assert.Equal(label[id], shown);
                    // Reads the public text field of the main window's private setting control.
                    Assert.Equal(setup[id], (string)Field(main, "setting").GetType().GetField("text").GetValue(Field(main, "setting")));
                    // The decryptor takes the same language.
                    using (LanleVel.AesForm decryptor = new LanleVel.AesForm(new[] { "none.spe" }))
                        Assert.Equal(id, (int)Field(decryptor, "language"));
                    // A new Language reads the saved choice back, as a restarted program would.
                    Language restarted = new Language();
                    restarted.initialContent();
                    Assert.Equal(id, restarted.language);
                    // The text for "Back" must follow the saved language too.
                    Assert.Equal(back[id], restarted.ReadString("Back", true));
                }
            }
            finally
            {
                main.Close();
                main.Dispose();
            }
        }

        [Fact]
        public void AFirstStartTakesTheSystemLanguageInBothPrograms()
        {
            string locale = Environment.GetEnvironmentVariable("LC_ALL");
            try
            {
                string[] system = { "en_US.UTF-8", "zh_TW.UTF-8", "zh_CN.UTF-8", "ja_JP.UTF-8", "ru_RU.UTF-8" };
                for (int id = 0; id < system.Length; id++)
                {
                    Environment.SetEnvironmentVariable("LC_ALL", system[id]);
                    // A stored -1 makes the constructor work the language out from LC_ALL.
                    Registry.CurrentUser.CreateSubKey(Key).SetValue("Language", -1);
                    Assert.Equal(id, new Language().language);
                    // The detected id, for example 3 for ja_JP.UTF-8, must also be written back to
                    // the registry.
                    Assert.Equal(id, Registry.CurrentUser.CreateSubKey(Key).GetValue("Language"));
                    // Reset again so the decryptor has to do its own detection instead of reading
                    // the id just stored.
                    Registry.CurrentUser.CreateSubKey(Key).SetValue("Language", -1);
                    using (LanleVel.AesForm decryptor = new LanleVel.AesForm(new[] { "none.spe" }))
                        Assert.Equal(id, (int)Field(decryptor, "language"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("LC_ALL", locale);
            }
        }

        [Fact]
        public void ViewLogFileHandsTheLogThatBackupsWriteToTheDesktopHandler()
        {
            // The helper class is fetched by name and called through reflection.
            Type library = typeof(MainForm).Assembly.GetType("PrilaNor._0.PublicLibrary");
            string log = (string)library.GetMethod("getLogFileName").Invoke(null, null);
            // Records whether the log folder and log existed, so the finally block can put things
            // back as they were.
            bool madeFolder = !Directory.Exists(Path.GetDirectoryName(log));
            byte[] before = File.Exists(log) ? File.ReadAllBytes(log) : null;
            SettingForm form = null;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(log));
                library.GetMethod("writeLog").Invoke(null, new object[] { "Backup Task : SettingTests" });
                form = ShowSetting();
                Click(form, "pictureBox_record_Click");
                Pump(() => File.Exists(opened));

                Assert.Equal(log, File.ReadAllText(opened));
                // The log is read with code page 950 and must hold the line written above.
                Assert.Contains("Backup Task : SettingTests", File.ReadAllText(log, Encoding.GetEncoding(950)));
            }
            finally
            {
                if (form != null) form.Dispose();
                // Restores the old log, or removes the folder or file this test created.
                if (before != null) File.WriteAllBytes(log, before);
                else if (madeFolder) Directory.Delete(Path.GetDirectoryName(log), true);
                else File.Delete(log);
            }
        }

        [Fact]
        public void UserManualIsDownloadedFromTheAddressOfTheChosenLanguageAndOpened()
        {
            byte[] manual = Encoding.ASCII.GetBytes("%PDF-1.4 manual of SettingTests\n%%EOF\n");
            string[] requested = new string[1];
            TcpListener server = Serve(manual, requested);
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
            SettingForm form = ShowSetting();
            string notice = null;
            System.Windows.Forms.Timer answer = AnswerNotice(text => notice = text);
            try
            {
                // The expected download folder depends on the language the form shows, so the list
                // is indexed by the selected index.
                string folder = new[] { "utf8", "big5", "gb2312", "sjis", "koi8r" }[((ComboBox)Field(form, "comboBoxLanguage")).SelectedIndex];
                Click(form, "pictureBox_manual_Click");
                // Waits for either outcome: the handler opening a file or a message box appearing.
                Pump(() => File.Exists(opened) || notice != null);

                // Any message box here means the download failed.
                Assert.Null(notice);

                string to = Path.Combine(manualFolder, "JALVAVEL Widget V3.0 Manual.pdf");
                // The space in the file name must reach the server encoded as %20.
                Assert.Equal("http://www.vendor.example/support/file/lang/" + folder + "/JALVAVEL%20Widget%20V3.0%20Manual.pdf", requested[0]);
                Assert.Equal(manual, File.ReadAllBytes(to));
                Assert.Equal(to, File.ReadAllText(opened));
            }
            finally
            {
                answer.Dispose();
                form.Dispose();
                server.Stop();
            }
        }

        [Fact]
        public void UnreachableServerShowsFailedAndOpensNothing()
        {
            // Binding to port 0 and stopping straight away gives a port where nothing listens, so
            // the proxy connection is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
            SettingForm form = ShowSetting();
            ((ComboBox)Field(form, "comboBoxLanguage")).SelectedIndex = 0;
            string notice = null;
            System.Windows.Forms.Timer answer = AnswerNotice(text => notice = text);
            try
            {
                Click(form, "pictureBox_manual_Click");
                Pump(() => notice != null);

                // The box text must contain "Failed" as one of the joined strings.
                Assert.Contains("Failed", (notice ?? "").Split('|'));
                Assert.False(File.Exists(opened));
                // After the failure the manual button must be usable again.
                Assert.True(((Control)Field(form, "pictureBox_manual")).Enabled);
            }
            finally
            {
                answer.Dispose();
                form.Dispose();
            }
        }
    }
}
