/*
 * Runs CloudForm against a temporary folder that the Dropbox provider treats as the signed-in
 * account, reaching private fields and handlers by reflection. The constructor builds the account
 * (Photos and a.txt), points SHARPBOX_DROPBOX_ROOT and XDG_DESKTOP_DIR at test folders, writes a
 * serialized token file into Browser and sets the Dropbox setting to the account name. A Windows
 * Forms timer then answers whatever dialog each handler opens. Tests and timer share two fields:
 * pick, which the test fills before an upload, and message, which the timer fills when it closes a
 * message box. Dispose removes everything the constructor made or set.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AppLimit.CloudComputing.SharpBox;
using AppLimit.CloudComputing.SharpBox.StorageProvider.DropBox;
using PrilaNor._0;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Cloud Data: CloudForm with a stored Dropbox account (the SharpBox stand-in's folder), and
    /// ProcessForm types 7 and 8 as CloudForm starts them. The dialogs it opens are answered by a
    /// timer: the file dialog with the names in <see cref="pick"/>, the folder dialog with its
    /// Desktop (XDG_DESKTOP_DIR, the download folder here), the ProcessForm closed once finished.
    /// </summary>
    public class CloudTests : IDisposable
    {
        /// <summary>
        /// Used by Field and Call to reach the forms' private instance fields and handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// A unique folder for each test instance, so runs cannot see each other's files; Dispose
        /// deletes it with everything in it.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "CloudTests_" + Guid.NewGuid().ToString("N"));
        readonly string account, src, down, name, tokenFile;
        /// <summary>
        /// Browser and Logo Info sit beside the program and may already exist; madeBrowser and
        /// madeLogFolder record whether this test made them, so Dispose deletes only folders it
        /// created.
        /// </summary>
        readonly string browser = Path.Combine(Application.StartupPath, "Browser");
        readonly string logFolder = Path.Combine(Application.StartupPath, "Logo Info");
        readonly bool madeBrowser, madeLogFolder;
        /// <summary>
        /// Tick runs on the UI thread, so it fires only while a modal dialog or DoEvents pumps
        /// messages; that is when the dialogs a handler opens get answered.
        /// </summary>
        readonly System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Paths typed into the file dialog; each upload test sets them before calling
        /// upload_Click.
        /// </summary>
        string[] pick = new string[0];
        /// <summary>
        /// Text of the last message box the timer closed; stays null when no message box appeared,
        /// which the tests assert.
        /// </summary>
        string message;

        public CloudTests()
        {
            // The random name is used three times: as the account folder, the token file name and
            // the Dropbox setting, so the form finds its stored token by it.
            name = "account" + Guid.NewGuid().ToString("N").Substring(0, 8);
            account = Path.Combine(root, name);
            src = Path.Combine(root, "src");
            down = Path.Combine(root, "down");
            // Gives the account root the listing Photos, a.txt that the tests expect.
            Directory.CreateDirectory(Path.Combine(account, "Photos"));
            File.WriteAllText(Path.Combine(account, "a.txt"), "old");
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(down);
            // These are process-wide variables; Dispose sets both back to null.
            Environment.SetEnvironmentVariable("SHARPBOX_DROPBOX_ROOT", account);
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", down);
            // The workers log there; the program makes the folder when it starts.
            madeLogFolder = !Directory.Exists(logFolder);
            Directory.CreateDirectory(logFolder);

            // A stored account, as CloudForm.BuildUserToken writes it after the first sign-in.
            madeBrowser = !Directory.Exists(browser);
            Directory.CreateDirectory(browser);
            // The token file is Browser/<name>.txt.
            tokenFile = Path.Combine(browser, name) + ".txt";
            DropBoxConfiguration config = DropBoxConfiguration.GetStandardConfiguration();
            // Runs the sign-in flow once (request token, then exchange), which yields a token for
            // the folder named by SHARPBOX_DROPBOX_ROOT.
            ICloudStorageAccessToken token = DropBoxStorageProviderTools.ExchangeDropBoxRequestTokenIntoAccessToken(config, "", "", DropBoxStorageProviderTools.GetDropBoxRequestToken(config, "", ""));
            using (Stream stream = new CloudStorage().SerializeSecurityToken(token))
            using (FileStream fs = File.Create(tokenFile))
                stream.CopyTo(fs);
            // Settings.Default.Dropbox names the stored account; set after the token file exists.
            Dropbox = name;

            // Answers open dialogs every 100 ms.
            answer.Interval = 100;
            answer.Tick += Answer;
            answer.Start();
        }

        public void Dispose()
        {
            // Stops the timer first, so no tick runs against half-removed folders.
            answer.Dispose();
            Dropbox = "";
            Environment.SetEnvironmentVariable("SHARPBOX_DROPBOX_ROOT", null);
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);
            Directory.Delete(root, true);
            if (File.Exists(tokenFile)) File.Delete(tokenFile);
            if (madeBrowser) Directory.Delete(browser, true);
            if (madeLogFolder) Directory.Delete(logFolder, true);
        }

        /// <summary>Settings.Default.Dropbox (the Settings class is internal).</summary>
        static string Dropbox
        {
            get { return (string)Settings.GetType().GetProperty("Dropbox").GetValue(Settings); }
            set { Settings.GetType().GetProperty("Dropbox").SetValue(Settings, value); }
        }

        static object Settings
        {
            // Settings.Default is a static property, hence GetValue(null); the type is found by
            // full name in CloudForm's assembly.
            get { return typeof(CloudForm).Assembly.GetType("PrilaNor._0.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        static object Field(object form, string field)
        {
            // If the field is missing, GetField returns null and the test fails with a
            // NullReferenceException instead of reading another value.
            return form.GetType().GetField(field, Private).GetValue(form);
        }

        static void Call(CloudForm form, string method, params object[] args)
        {
            // Invokes the private handler directly instead of clicking; an exception inside it
            // arrives wrapped in TargetInvocationException.
            typeof(CloudForm).GetMethod(method, Private).Invoke(form, args);
        }

        static ListView List(CloudForm form)
        {
            return (ListView)Field(form, "listViewContent");
        }

        static string[] Listed(CloudForm form)
        {
            // Texts in displayed order, so assertions also check the sort order.
            return List(form).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        static Control[] Parts(Control control)
        {
            // Depth-first: each control comes before its own children, so controls nested in
            // panels are found too.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Parts(c))).ToArray();
        }

        void Answer(object sender, EventArgs e)
        {
            // Works on a copy, because closing a form changes Application.OpenForms during the
            // loop.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
            {
                Control[] parts = Parts(open);
                if (open is ProcessForm)
                {
                    // A ProcessForm is left open until its private isFinished flag is true.
                    if ((bool)Field(open, "isFinished"))
                        open.Close();
                }
                else if (open.GetType().Name.Contains("MessageBox"))
                {
                    // Joins the text of every child control and then the caption, so the recorded
                    // message holds the box's wording.
                    message = string.Join(" ", parts.Select(p => p.Text)) + open.Text;
                    open.Close();
                }
                else if (parts.OfType<TreeView>().Any())
                {
                    // A form with a TreeView is taken as the folder dialog: its first root node is
                    // chosen and the dialog accepted.
                    TreeView tree = parts.OfType<TreeView>().First();
                    tree.SelectedNode = tree.Nodes[0];
                    ((IButtonControl)open.AcceptButton).PerformClick();
                }
                else if (open.AcceptButton != null && parts.OfType<ComboBox>().Any())
                {
                    // The file dialog gets the paths quoted and space-separated, e.g. "/x/a.txt"
                    // "/x/c.txt" for two picks; First throws if no editable DropDown combo box is
                    // present.
                    parts.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = string.Join(" ", pick.Select(p => "\"" + p + "\""));
                    ((IButtonControl)open.AcceptButton).PerformClick();
                }
            }
        }

        /// <summary>A CloudForm as MainForm opens it, with Dropbox clicked.</summary>
        CloudForm Open()
        {
            // Created without Show; the click handler is called with a null sender.
            CloudForm form = new CloudForm(new Language(0), new TaskQueue());
            Call(form, "dropbox_Click", null, EventArgs.Empty);
            return form;
        }

        [Fact]
        public void StoredAccountOpensAndListsItsRoot()
        {
            using (CloudForm form = Open())
            {
                Assert.Null(message);
                // At the account root the path box reads Home/.
                Assert.Equal("Home/", ((TextBox)Field(form, "textBoxPath")).Text);
                // The folder comes before the file.
                Assert.Equal(new[] { "Photos", "a.txt" }, Listed(form));
            }
        }

        [Fact]
        public void FolderOpensAndDotDotGoesBack()
        {
            File.WriteAllText(Path.Combine(account, "Photos", "p.txt"), "p");
            using (CloudForm form = Open())
            {
                // Only this test shows the form before it selects and activates items.
                form.Show();
                // Item 0 is Photos at the root; after entering it, item 0 is the ".." entry, which
                // goes back up.
                List(form).Items[0].Selected = true;
                Call(form, "listViewContent_ItemActivate", null, EventArgs.Empty);
                Assert.Equal("Home/Photos", ((TextBox)Field(form, "textBoxPath")).Text);
                Assert.Equal(new[] { "..", "p.txt" }, Listed(form));

                List(form).Items[0].Selected = true;
                Call(form, "listViewContent_ItemActivate", null, EventArgs.Empty);
                Assert.Equal(new[] { "Photos", "a.txt" }, Listed(form));
            }
        }

        [Fact]
        public void UploadSkipsOrOverridesNamesThatExist()
        {
            // The source a.txt holds "new" and the account's holds "old", so skip and override
            // leave different contents.
            File.WriteAllText(Path.Combine(src, "a.txt"), "new");
            File.WriteAllText(Path.Combine(src, "c.txt"), "c");
            using (CloudForm form = Open())
            {
                ((RadioButton)Field(form, "radioButton_Same2Skip")).Checked = true;
                pick = new[] { Path.Combine(src, "a.txt"), Path.Combine(src, "c.txt") };
                Call(form, "upload_Click", null, EventArgs.Empty);
                Assert.Equal("old", File.ReadAllText(Path.Combine(account, "a.txt")));
                Assert.Equal("c", File.ReadAllText(Path.Combine(account, "c.txt")));
                // The listing is refreshed after the upload and now holds c.txt.
                Assert.Equal(new[] { "Photos", "a.txt", "c.txt" }, Listed(form));

                ((RadioButton)Field(form, "radioButton_Same2Override")).Checked = true;
                pick = new[] { Path.Combine(src, "a.txt") };
                Call(form, "upload_Click", null, EventArgs.Empty);
                Assert.Equal("new", File.ReadAllText(Path.Combine(account, "a.txt")));
                Assert.Null(message);
            }
        }

        [Fact]
        public void DroppedFolderIsUploadedWithItsTree()
        {
            // Builds tree/t.txt and tree/sub/s.txt, two levels to upload.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(src, "tree", "sub")).FullName, "s.txt"), "s");
            File.WriteAllText(Path.Combine(src, "tree", "t.txt"), "t");
            using (CloudForm form = Open())
            {
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { Path.Combine(src, "tree") });
                // Calls the drop handler with FileDrop data naming the folder path.
                Call(form, "listViewContent_DragDrop", null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                // The folder is scanned in the background; the upload starts when that completes.
                DateTime end = DateTime.Now.AddSeconds(20);
                // DoEvents lets the background completion and the timer ticks run; waits at most
                // 20 seconds for "tree" to appear in the listing.
                while (!Listed(form).Contains("tree") && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.Equal("t", File.ReadAllText(Path.Combine(account, "tree", "t.txt")));
                Assert.Equal("s", File.ReadAllText(Path.Combine(account, "tree", "sub", "s.txt")));
                // The new folder is listed among the folders, before a.txt.
                Assert.Equal(new[] { "Photos", "tree", "a.txt" }, Listed(form));
                Assert.Null(message);
            }
        }

        [Fact]
        public void CheckedFilesDownloadByteForByte()
        {
            // 300000 bytes from a fixed seed, so the content is the same on every run.
            byte[] bytes = new byte[300000];
            new Random(10).NextBytes(bytes);
            File.WriteAllBytes(Path.Combine(account, "big.bin"), bytes);
            using (CloudForm form = Open())
            {
                foreach (ListViewItem item in List(form).Items)
                    item.Checked = item.Text != "Photos";
                Call(form, "download_Click", null, EventArgs.Empty);
                // The download lands in down, the folder the timer's folder-dialog answer leads
                // to.
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(down, "big.bin")));
                Assert.Equal("old", File.ReadAllText(Path.Combine(down, "a.txt")));
                Assert.Null(message);
            }
        }

        /// <summary>The settings stores' files (LocalApplicationData\company\name\user.config).</summary>
        static string[] UserConfigs()
        {
            // Looks two folder levels below LocalApplicationData (company, then name) for a
            // user.config in each.
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (!Directory.Exists(local)) return new string[0];
            return Directory.GetDirectories(local).SelectMany(Directory.GetDirectories).Select(d => Path.Combine(d, "user.config")).Where(File.Exists).ToArray();
        }

        [Fact]
        public void LogoutClearsTheAccountAndTheNextTimeAsksAgain()
        {
            // Records the existing stores, so only those the logout creates are removed
            // afterwards.
            string[] stores = UserConfigs();
            try
            {
                using (CloudForm form = Open())
                    Call(form, "pictureBox_logout_Click", null, EventArgs.Empty);
            }
            finally
            {
                // Logout saves the settings: the store it made for the test runner goes again.
                foreach (string made in UserConfigs().Except(stores))
                {
                    // Deletes the new store's folder, then its company folder if that is now
                    // empty.
                    Directory.Delete(Path.GetDirectoryName(made), true);
                    string company = Path.GetDirectoryName(Path.GetDirectoryName(made));
                    if (!Directory.EnumerateFileSystemEntries(company).Any()) Directory.Delete(company);
                }
            }
            // Logout deletes the token file and empties the Dropbox setting.
            Assert.False(File.Exists(tokenFile));
            Assert.Equal("", Dropbox);

            // No stored account: the sign-in page is opened (it shows nothing under Mono).
            using (CloudForm form = Open())
            {
                // With no stored account, loginweb is set and nothing is listed.
                Assert.NotNull(Field(form, "loginweb"));
                Assert.Empty(Listed(form));
            }
        }
    }
}
