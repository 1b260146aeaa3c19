/*
 * Round-trips Folder1 through encryption and decryption. WriteSpe runs PrilaNor._0's DialogScan
 * and ProcessForm type 1 to write a .spe, then moves it into an out folder. Decrypt opens it in
 * LanleVel's AesForm, steps into Folder1 and sub1 and back, ticks sub1 and top.txt and starts the
 * decryption. WithTimer answers the modal dialogs both steps open. The tests check listings,
 * contents and times of the extracted entries, that unticked neighbours with similar names stay
 * out, and that a wrong password gives one notice and writes nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LanleVel;
using Xunit;
using Language = PrilaNor._0.Language;

namespace Tests
{
    public class DecryptorTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each test; Dispose deletes it with everything in it.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "decryptor-test-" + Guid.NewGuid().ToString("N"));
        readonly string folder;
        readonly string output;

        public DecryptorTests()
        {
            folder = Path.Combine(root, "Folder1");
            output = Path.Combine(root, "out");
            Directory.CreateDirectory(Path.Combine(folder, "sub1"));
            Directory.CreateDirectory(Path.Combine(folder, "sub2"));
            Directory.CreateDirectory(output);
            byte[] data = new byte[10000];
            new Random(5).NextBytes(data);
            File.WriteAllText(Path.Combine(folder, "top.txt"), "top file");
            File.WriteAllBytes(Path.Combine(folder, "sub1", "data.bin"), data);
            // 0 to 2999 joined by commas gives 13889 characters of text.
            File.WriteAllText(Path.Combine(folder, "sub1", "numbers.txt"), string.Join(",", Enumerable.Range(0, 3000)));
            File.WriteAllText(Path.Combine(folder, "sub2", "hello.txt"), "hello");
            // names that start with a ticked entry's name, beside it
            Directory.CreateDirectory(Path.Combine(folder, "sub10"));
            File.WriteAllText(Path.Combine(folder, "sub10", "other.txt"), "other");
            File.WriteAllText(Path.Combine(folder, "top.txt.bak"), "backup");
            // a name whose UTF-16 holds the byte 2A of '*', and a folder that holds only a folder
            File.WriteAllText(Path.Combine(folder, "sub1", "\u4e2a.txt"), "ge");
            Directory.CreateDirectory(Path.Combine(folder, "sub1", "deep", "inner"));
            File.WriteAllText(Path.Combine(folder, "sub1", "deep", "inner", "x.txt"), "x");
            // Fixed times that the decryption test later reads back from the copies.
            File.SetLastWriteTime(Path.Combine(folder, "sub1", "numbers.txt"), new DateTime(2020, 3, 4, 5, 6, 7));
            File.SetLastAccessTime(Path.Combine(folder, "top.txt"), new DateTime(2021, 1, 2, 3, 4, 5));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// With no arguments the name is read as a field; with any arguments it is invoked as a
        /// method, so parameterless methods cannot be called through this helper.
        /// </summary>
        static object Private(object obj, string name, params object[] args)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            if (args.Length == 0)
                return obj.GetType().GetField(name, flags).GetValue(obj);
            return obj.GetType().GetMethod(name, flags).Invoke(obj, args);
        }

        // Runs a modal step while a timer answers the forms it opens; gives up after 30 seconds.
        internal static void WithTimer(Action<Form> answer, Action modal)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            DateTime end = DateTime.Now.AddSeconds(30);
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    answer(f);
                    // Once 30 seconds have passed, any modal form still open gets Abort, which
                    // closes it so the step returns and the test fails instead of hanging.
                    if (DateTime.Now > end && f.Modal)
                        f.DialogResult = DialogResult.Abort;
                }
            };
            timer.Start();
            try
            {
                modal();
            }
            finally
            {
                // Disposed even when the step throws, so a later test is not answered by this
                // handler.
                timer.Dispose();
            }
        }

        // The .spe as SP Widget's Data encryption writes it (DialogScan, then ProcessForm type 1),
        // moved into the output folder.
        string WriteSpe(string password)
        {
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Logo Info"));   // the log writer needs it, as at start
            Language language = new Language(0);
            // The scan is given the folder path with a "d+" prefix; its expandList then feeds the
            // writer.
            PrilaNor._0.DialogScan scan = new PrilaNor._0.DialogScan(language, new List<string> { "d+" + folder });
            scan.ShowDialog();
            // Type 1 with a fresh copy of the scan's list.
            PrilaNor._0.ProcessForm writer = new PrilaNor._0.ProcessForm(language, null, new List<List<string>>(scan.expandList), 1);
            WithTimer(f =>
            {
                if (f is PrilaNor._0.DialogEncryption d)
                {
                    // Answers the password dialog by setting its field and closing it with OK.
                    d.password = password;
                    d.DialogResult = DialogResult.OK;
                }
                else if (f == writer && (bool)Private(writer, "isFinished"))
                    writer.DialogResult = DialogResult.OK;
            }, () => writer.ShowDialog());
            writer.Dispose();
            // Single throws unless exactly one Folder1_*.spe was written in root; moving it to out
            // means the decryption writes beside it there.
            string spe = Directory.GetFiles(root, "Folder1_*.spe").Single();
            File.Move(spe, Path.Combine(output, "Folder1.spe"));
            return Path.Combine(output, "Folder1.spe");
        }

        /// <summary>
        /// Filled by Decrypt with the listing inside sub1.
        /// </summary>
        List<string> shownInSub1;

        static List<string> Open(AesForm form, ListView list, string name)
        {
            // First throws when the name is not listed; the activation then replaces the listing,
            // which is returned.
            list.Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
            Private(form, "listViewFile_ItemActivate", list, EventArgs.Empty);
            return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
        }

        // Opens the .spe in the decryptor's window, goes into Folder1 (and into sub1 and back),
        // checks sub1 and top.txt and decrypts them with the password; returns the list shown in
        // Folder1. Other forms that open meanwhile (a notice) go to other.
        List<string> Decrypt(string spe, string password, Action<AesForm, Form> other)
        {
            AesForm form = new AesForm(new[] { spe });
            try
            {
                form.Show();
                ListView list = (ListView)form.Controls.Find("listViewFile", true)[0];
                // Pumps messages for up to 10 seconds until the archive's listing appears.
                for (DateTime end = DateTime.Now.AddSeconds(10); list.Items.Count == 0 && DateTime.Now < end; Thread.Sleep(20))
                    Application.DoEvents();
                Assert.Equal(new[] { "Folder1" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                List<string> shown = Open(form, list, "Folder1");
                shownInSub1 = Open(form, list, "sub1");
                // Back in Folder1, whose listing Decrypt returns.
                Open(form, list, "..");
                foreach (ListViewItem item in list.Items)
                    item.Checked = item.Text == "sub1" || item.Text == "top.txt";
                WithTimer(f =>
                {
                    if (f is LanleVel.DialogDecryption d)
                    {
                        d.password = password;
                        d.DialogResult = DialogResult.OK;
                    }
                    else if (f is LanleVel.ProcessForm p)
                    {
                        if ((bool)Private(p, "isFinished"))
                            p.DialogResult = DialogResult.OK;
                    }
                    else if (f != form)
                        other(form, f);
                }, () => Private(form, "pictureBox_action_Click", form, EventArgs.Empty));
                // The decryption is expected to dispose the window itself.
                Assert.True(form.IsDisposed, "the window closes after the decryption");
                return shown;
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void DecryptsTheCheckedEntriesOfASpeBesideItWithTheirTimes()
        {
            string spe = WriteSpe("secret1");
            List<string> shown = Decrypt(spe, "secret1", (form, f) => { });

            // ".." and the three folders come first, in this order; the two files follow in any
            // order.
            Assert.Equal(new[] { "..", "sub1", "sub10", "sub2" }, shown.Take(4));
            Assert.Equal(new[] { "top.txt", "top.txt.bak" }, shown.Skip(4).OrderBy(n => n));
            Assert.Equal(new[] { "..", "data.bin", "deep", "numbers.txt", "\u4e2a.txt" }, shownInSub1.OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new DateTime(2021, 1, 2, 3, 4, 5), File.GetLastAccessTime(Path.Combine(output, "Folder1", "top.txt")));
            foreach (string name in new[] { "top.txt", Path.Combine("sub1", "data.bin"), Path.Combine("sub1", "numbers.txt"), Path.Combine("sub1", "\u4e2a.txt"), Path.Combine("sub1", "deep", "inner", "x.txt") })
            {
                string source = Path.Combine(folder, name);
                string copy = Path.Combine(output, "Folder1", name);
                // Mono sets file times to the microsecond
                Assert.Equal(File.GetLastWriteTime(source).Ticks / 10, File.GetLastWriteTime(copy).Ticks / 10);
                Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(copy));
            }
            // The unticked sub2 and the prefix-sharing sub10 and top.txt.bak must not be written.
            Assert.False(Directory.Exists(Path.Combine(output, "Folder1", "sub2")));
            Assert.False(Directory.Exists(Path.Combine(output, "Folder1", "sub10")));
            Assert.False(File.Exists(Path.Combine(output, "Folder1", "top.txt.bak")));
        }

        [Fact]
        public void AWrongPasswordShowsItsNoticeAndLeavesNoFile()
        {
            string spe = WriteSpe("secret1");
            List<string> notices = new List<string>();
            string expected = null;
            Decrypt(spe, "wrong", (form, notice) =>
            {
                // The expected text comes from the form's own language, so the check holds in any
                // language.
                expected = ((Language)Private(form, "languageBase")).ReadString("Not a valid password", true);
                notices.Add((string)Private(notice, "msgbox_text"));   // Mono's MessageBox form
                notice.DialogResult = DialogResult.OK;
            });
            // Exactly one notice, and it carries the wrong-password text.
            Assert.Equal(new[] { expected }, notices);
            // Only the .spe remains under out: nothing was extracted.
            Assert.Equal(new[] { spe }, Directory.GetFiles(output, "*", SearchOption.AllDirectories));
        }
    }
}
