/*
 * Drives the encryption forms as a user would, reaching their private parts by reflection, each
 * test in its own temp folder. Encrypt runs DialogScan modally to expand the ticked items and then
 * hands the expanded list to ProcessForm. Run shows a ProcessForm while a Forms timer answers the
 * password dialog, then pumps messages until the private isFinished flag turns true. One
 * decryption test reads a container's table through EncryptionForm's private readers and feeds it
 * to ProcessForm type 2. The other clicks through the Decryption tab, with Answer replying to
 * every dialog that opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PrilaNor._0;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Data encryption: DialogScan and ProcessForm type 1 as EncryptionForm starts them for the
    /// ticked items, and ProcessForm type 2 with the table EncryptionForm reads from the .spe.
    /// </summary>
    public class EncryptionTests : IDisposable
    {
        /// <summary>
        /// Flags for the private instance members reached below, such as isFinished,
        /// pictureBox_confirm, OnClick and the EncryptionForm handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder under the
        /// temp path, deleted recursively in Dispose.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "EncryptionTests_" + Guid.NewGuid().ToString("N"));
        readonly string logFolder = Path.Combine(Application.StartupPath, "Logo Info");
        /// <summary>
        /// True only when this instance made the log folder, so Dispose removes it only then and
        /// keeps one that was already there.
        /// </summary>
        readonly bool madeLogFolder;
        readonly Language language = new Language(0);
        readonly TaskQueue queue = new TaskQueue();
        /// <summary>
        /// Every input file gets this last-write time, so a test can check that decryption restores
        /// it rather than stamping the current time.
        /// </summary>
        readonly DateTime written = new DateTime(2020, 5, 6, 7, 8, 9);

        public EncryptionTests()
        {
            Directory.CreateDirectory(root);
            // The workers log there; the program makes the folder when it starts.
            madeLogFolder = !Directory.Exists(logFolder);
            Directory.CreateDirectory(logFolder);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
            if (madeLogFolder) Directory.Delete(logFolder, true);
        }

        /// <summary>
        /// The parent folders are made first because File.WriteAllBytes does not create them.
        /// </summary>
        void Write(string path, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            File.SetLastWriteTime(path, written);
        }

        /// <summary>
        /// A fixed seed gives the same bytes on every run; a count of 0 gives an empty array.
        /// </summary>
        static byte[] Bytes(int count, int seed)
        {
            byte[] bytes = new byte[count];
            new Random(seed).NextBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// Shows the form; the password dialog it opens is filled and confirmed by a timer, and the
        /// form closes once the worker has finished. The timer waits as a user typing would: the
        /// form shows its parts 100 ms after loading, and the worker writes to them from its thread.
        /// </summary>
        void Run(ProcessForm form, string password)
        {
            // A Forms timer ticks on the UI thread, which the DoEvents loop below keeps pumping,
            // so its handler may touch dialog controls directly.
            System.Windows.Forms.Timer fill = new System.Windows.Forms.Timer();
            fill.Interval = 500;
            fill.Tick += (s, e) =>
            {
                // Each tick looks for one of the two password dialogs; until one is open the tick
                // does nothing.
                foreach (Form open in Application.OpenForms)
                {
                    if (open is DialogEncryption || open is DialogDecryption)
                    {
                        // Stopped before the click so the dialog is answered only once.
                        fill.Stop();
                        // All three box names are tried so one handler serves both dialogs; a name
                        // the open dialog lacks finds nothing and is skipped.
                        foreach (string name in new[] { "Encrypt_TextBox_Setup", "Encrypt_TextBox_Dcheck", "textBox_Decrypt" })
                            foreach (Control box in open.Controls.Find(name, true))
                                box.Text = password;
                        // The confirm picture box is private, so it is read by reflection and its
                        // protected OnClick is raised as a user's click would raise it.
                        object confirm = open.GetType().GetField("pictureBox_confirm", Private).GetValue(open);
                        typeof(Control).GetMethod("OnClick", Private).Invoke(confirm, new object[] { EventArgs.Empty });
                        return;
                    }
                }
            };
            // isFinished is private, so the loop polls it by reflection instead of waiting on an
            // event.
            FieldInfo finished = typeof(ProcessForm).GetField("isFinished", Private);
            try
            {
                fill.Start();
                form.Show();
                // A twenty-second limit turns a hung worker into a failed assertion instead of a
                // stalled run.
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!(bool)finished.GetValue(form) && DateTime.Now < end)
                {
                    // Pumping keeps the timer, the form's delayed display and the worker's updates
                    // moving on this thread.
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True((bool)finished.GetValue(form));
            }
            finally
            {
                fill.Dispose();
                // Close and Dispose run even after a failed assertion, so no window stays open for
                // the next test.
                form.Close();
                form.Dispose();
            }
        }

        /// <summary>
        /// Start on the Encryption tab: the explorer's ticked items through DialogScan, then
        /// ProcessForm type 1 with "Delete original files" as given.
        /// </summary>
        void Encrypt(List<string> ticked, string password, bool deleteOriginals)
        {
            // Ticked items use "d+" for a folder and "f+" for a file, as the calls below show;
            // ShowDialog returns once the scan has closed.
            DialogScan scan = new DialogScan(language, ticked);
            scan.ShowDialog();
            // Copied into a new list before the dialog is disposed.
            List<List<string>> expandList = new List<List<string>>(scan.expandList);
            scan.Dispose();

            ProcessForm form = new ProcessForm(language, queue, expandList, 1);
            form.IsDelSourceFiles = deleteOriginals;
            Run(form, password);
        }

        [Fact]
        public void EncryptWritesOneSpePerTickedItemBesideItAndRemovesTheOriginals()
        {
            string data = Path.Combine(root, "data");
            string single = Path.Combine(root, "single.txt");
            Write(Path.Combine(data, "sub1", "a.txt"), Encoding.ASCII.GetBytes("hello"));
            Write(Path.Combine(data, "sub2", "deep", "b.bin"), Bytes(5000, 1));
            Write(Path.Combine(data, "sub2", "empty.txt"), new byte[0]);
            Write(single, Bytes(33, 2));

            // Two ticked items, a folder with nested and empty files and a single file, should
            // become exactly two containers beside them in root.
            Encrypt(new List<string> { "d+" + data, "f+" + single }, "secret", true);

            string[] spe = Directory.GetFiles(root, "*.spe");
            // Sorted ordinally so the "data_" container comes before "single.txt_" whatever order
            // GetFiles returns; the rest of each name is not checked.
            Array.Sort(spe, StringComparer.Ordinal);
            Assert.Equal(2, spe.Length);
            Assert.StartsWith("data_", Path.GetFileName(spe[0]));
            Assert.StartsWith("single.txt_", Path.GetFileName(spe[1]));

            // The .spe table names each file by its path from the ticked item's folder, with
            // backslashes, as the decryptors read it.
            byte[] head = File.ReadAllBytes(spe[0]);
            Assert.Equal("<SP Widget 1.00>", Encoding.ASCII.GetString(head, 0, 16));
            // Bytes 16 to 19 hold the header length, read with BitConverter; the UTF-16 table runs
            // from byte 20 up to it, so a length of 120 would give 100 bytes, 50 characters.
            string table = Encoding.Unicode.GetString(head, 20, BitConverter.ToInt32(head, 16) - 20);
            Assert.Contains("data\\sub1\\a.txt*", table);
            Assert.Contains("data\\sub2\\deep\\b.bin*", table);

            Assert.False(File.Exists(Path.Combine(data, "sub1", "a.txt")));
            Assert.False(File.Exists(Path.Combine(data, "sub2", "deep", "b.bin")));
            Assert.False(File.Exists(Path.Combine(data, "sub2", "empty.txt")));
            // The files are removed but the folders stay, even one left empty.
            Assert.True(Directory.Exists(Path.Combine(data, "sub2", "deep")));
            Assert.False(File.Exists(single));
        }

        [Fact]
        public void DecryptWritesTheEntriesBesideTheSpeWithTheirContentsAndTimes()
        {
            string data = Path.Combine(root, "data");
            byte[] a = Encoding.ASCII.GetBytes("hello");
            // 70000 bytes from seed 3 make a large file whose exact contents and time are compared
            // after the round trip.
            byte[] b = Bytes(70000, 3);
            Write(Path.Combine(data, "sub1", "a.txt"), a);
            Write(Path.Combine(data, "sub2", "deep", "b.bin"), b);
            // The originals are kept here; only the container is moved below.
            Encrypt(new List<string> { "d+" + data }, "secret", false);

            // Decrypted in a fresh folder: the entries go beside the .spe.
            string fresh = Path.Combine(root, "fresh");
            Directory.CreateDirectory(fresh);
            string spe = Path.Combine(fresh, "data.spe");
            // Renamed to data.spe so destFolder can be found by cutting that name off its path.
            File.Move(Directory.GetFiles(root, "*.spe")[0], spe);

            // Browse: EncryptionForm reads the container's table.
            List<string> files;
            List<long> filesInfo;
            using (EncryptionForm reader = new EncryptionForm(language, queue))
            using (FileStream fs = File.OpenRead(spe))
            {
                // Invoke writes a ref or out argument back into the array, so head[1] holds the
                // value checkHead set: 1 for this container.
                object[] head = { fs, 0 };
                Assert.True((bool)typeof(EncryptionForm).GetMethod("checkHead", Private).Invoke(reader, head));
                Assert.Equal(1, head[1]);
                // The three readers are called in this order on the same stream; readFileList
                // fills the private files and filesInfo lists read next.
                int length = (int)typeof(EncryptionForm).GetMethod("readHeadLength", Private).Invoke(reader, new object[] { fs });
                Assert.True((bool)typeof(EncryptionForm).GetMethod("readFileList", Private).Invoke(reader, new object[] { fs, length }));
                files = (List<string>)typeof(EncryptionForm).GetField("files", Private).GetValue(reader);
                filesInfo = (List<long>)typeof(EncryptionForm).GetField("filesInfo", Private).GetValue(reader);
            }

            // Start with the root ticked: every entry, as EncryptionForm starts type 2.
            ProcessForm form = new ProcessForm(language, queue, new List<List<string>> { new List<string>(files) }, 2);
            form.ver2_0 = false;
            form.encryptionFile = spe;
            // The folder of the .spe with its trailing separator, so ".../fresh/data.spe" gives
            // ".../fresh/".
            form.destFolder = spe.Substring(0, spe.Length - "data.spe".Length);
            form.filesInfo = filesInfo;
            form.fileIndex = files;
            Run(form, "secret");

            // The entries land under fresh/data, since the table names them from the ticked
            // folder's own name.
            Assert.Equal(a, File.ReadAllBytes(Path.Combine(fresh, "data", "sub1", "a.txt")));
            Assert.Equal(b, File.ReadAllBytes(Path.Combine(fresh, "data", "sub2", "deep", "b.bin")));
            Assert.Equal(written, File.GetLastWriteTime(Path.Combine(fresh, "data", "sub2", "deep", "b.bin")));
        }

        /// <summary>
        /// Runs a modal step while a timer answers what it opens: Mono's file dialog with the
        /// path, the password dialog with the password, the worker's window once it has finished.
        /// </summary>
        static void Answer(string path, string password, Action modal)
        {
            DecryptorTests.WithTimer(open =>
            {
                // The file dialog's window is a nested type of CommonDialog, so it is told apart
                // by its declaring type.
                if (open.GetType().DeclaringType == typeof(CommonDialog))
                {
                    // The exact type check skips combo-box subclasses, leaving only the plain
                    // editable one to take the path.
                    open.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    open.Controls.OfType<Button>().First(b => b.Text.Contains("Open")).PerformClick();
                }
                else if (open is DialogDecryption d)
                {
                    // The password is set directly and the dialog closed with OK, without its
                    // confirm button.
                    d.password = password;
                    d.DialogResult = DialogResult.OK;
                }
                else if (open is ProcessForm p && (bool)typeof(ProcessForm).GetField("isFinished", Private).GetValue(p))
                    p.DialogResult = DialogResult.OK;
            }, modal);
        }

        [Fact]
        public void DecryptionTabTakesATickedEntryAndWhatLiesBelowItAlone()
        {
            string data = Path.Combine(root, "data");
            Write(Path.Combine(data, "docs", "a.txt"), Encoding.ASCII.GetBytes("a"));
            // a name whose UTF-16 holds the byte 2A of '*', and a folder that holds only a folder
            Write(Path.Combine(data, "docs", "\u4e2a.txt"), Encoding.ASCII.GetBytes("ge"));
            Write(Path.Combine(data, "docs", "deep", "inner", "x.txt"), Encoding.ASCII.GetBytes("x"));
            Write(Path.Combine(data, "docs2", "b.txt"), Encoding.ASCII.GetBytes("b"));
            Write(Path.Combine(data, "note.txt"), Encoding.ASCII.GetBytes("note"));
            Write(Path.Combine(data, "note.txt.bak"), Encoding.ASCII.GetBytes("bak"));
            // The originals are deleted, so every file found after decryption came from the
            // container.
            Encrypt(new List<string> { "d+" + data }, "secret", true);
            string spe = Directory.GetFiles(root, "*.spe")[0];
            // a single-stream file, opened first
            Write(Path.Combine(root, "one.txt.spe"), Bytes(40, 4));

            using (EncryptionForm form = new EncryptionForm(language, queue))
            {
                form.Show();
                // Switches the form to the Decryption tab before browsing.
                typeof(EncryptionForm).GetMethod("decryption_Click", Private).Invoke(form, new object[] { form, EventArgs.Empty });
                ListView list = (ListView)form.Controls.Find("listViewFile", true)[0];
                // Selects an item by its text, activates it as a double click would, and returns
                // the list's texts afterwards.
                Func<string, List<string>> open = name =>
                {
                    list.Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
                    typeof(EncryptionForm).GetMethod("listViewFile_ItemActivate", Private).Invoke(form, new object[] { list, EventArgs.Empty });
                    return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
                };
                Answer(Path.Combine(root, "one.txt.spe"), null, () => typeof(EncryptionForm).GetMethod("buttonBrowse_Click", Private).Invoke(form, new object[] { form, EventArgs.Empty }));
                // The single-stream container lists one entry: its own name without ".spe".
                Assert.Equal(new[] { "one.txt" }, open("one.txt"));
                Answer(spe, null, () => typeof(EncryptionForm).GetMethod("buttonBrowse_Click", Private).Invoke(form, new object[] { form, EventArgs.Empty }));
                open("data");
                // Inside docs are the parent entry, both files and deep, whose only content is a
                // folder; the names are sorted ordinally for the comparison.
                Assert.Equal(new[] { "..", "a.txt", "deep", "\u4e2a.txt" }, open("docs").OrderBy(n => n, StringComparer.Ordinal));
                open("..");
                // Only docs and note.txt are ticked, so docs2 and note.txt.bak must stay out, the
                // latter even though its name begins with note.txt.
                foreach (ListViewItem item in list.Items)
                    item.Checked = item.Text == "docs" || item.Text == "note.txt";
                // Starting the job needs no path, only the password.
                Answer(null, "secret", () => typeof(EncryptionForm).GetMethod("pictureBox_action_Click", Private).Invoke(form, new object[] { form, EventArgs.Empty }));
            }

            Assert.Equal("a", File.ReadAllText(Path.Combine(data, "docs", "a.txt")));
            Assert.Equal("ge", File.ReadAllText(Path.Combine(data, "docs", "\u4e2a.txt")));
            Assert.Equal("x", File.ReadAllText(Path.Combine(data, "docs", "deep", "inner", "x.txt")));
            Assert.Equal("note", File.ReadAllText(Path.Combine(data, "note.txt")));
            // The unticked entries are absent, because the originals were deleted before
            // decryption.
            Assert.False(File.Exists(Path.Combine(data, "docs2", "b.txt")));
            Assert.False(File.Exists(Path.Combine(data, "note.txt.bak")));
        }
    }
}
