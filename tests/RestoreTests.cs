/*
 * Checks restoring and deleting one backup by laying the backup out on disk as a run does, then
 * driving ProcessForm in restore mode or RestoreTask directly. The constructor writes three dated
 * source files and an empty run folder under a temporary root. ChangeSources alters the files in
 * three distinct ways, so each same-file mode leaves its own result, which Read collects in a
 * fixed order. Restore sets ProcessForm's public fields and shows it modally while a timer answers
 * the password dialog and closes the form once isFinished is set. The RestoreTask test writes its
 * own records into the program's shared folders and removes them in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using PrilaNor._0;
using SevenZip;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Restore and delete of one backup, as RestoreTask starts them. The backups are laid out as
    /// ProcessForm type 3 writes them: a copy backup keeps each file under the backup folder by its
    /// path less its root ("C:\a\b.txt" under "C\a\b.txt"), a 7z backup holds one archive whose
    /// entries are named the same way.
    /// </summary>
    public class RestoreTests : IDisposable
    {
        /// <summary>
        /// Sources and backup copies are dated at this time, so the same-file rule compares the
        /// changed sources against it.
        /// </summary>
        static readonly DateTime backupTime = new DateTime(2024, 5, 1, 12, 0, 0);
        readonly string root = Path.Combine(Path.GetTempPath(), "RestoreTests-" + Guid.NewGuid().ToString("N"));
        readonly string src, target;

        public RestoreTests()
        {
            // ProcessForm logs into the program's Logo Info folder, which MainForm makes at start.
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Logo Info"));
            src = Path.Combine(root, "src");
            // The run folder under dest\task, named after backupTime; each restore reads from it,
            // and it is the first backup of the RestoreTask test.
            target = Path.Combine(root, "dest", "task", "2024-05-01_12-00-00");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            Directory.CreateDirectory(target);
            Write("a.txt", "a backup", backupTime);
            Write("b.txt", "b backup", backupTime);
            Write(Path.Combine("sub", "c.txt"), "c backup", backupTime);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        void Write(string name, string text, DateTime time)
        {
            string file = Path.Combine(src, name);
            File.WriteAllText(file, text);
            // The time is set after writing, since writing stamps the current time.
            File.SetLastWriteTime(file, time);
        }

        static string LessRoot(string path)
        {
            // Example: C:\x\a.txt gives x\a.txt, because GetPathRoot returns C:\ of length 3.
            return path.Substring(Path.GetPathRoot(path).Length);
        }

        /// <summary>a changed after the backup, b removed, c changed but dated before it.</summary>
        void ChangeSources()
        {
            // A day either side of backupTime, so a compares newer and c older than its backup
            // copy.
            Write("a.txt", "a changed", backupTime.AddDays(1));
            File.Delete(Path.Combine(src, "b.txt"));
            Write(Path.Combine("sub", "c.txt"), "c changed", backupTime.AddDays(-1));
        }

        string[] Read(string folder)
        {
            // A missing file reads as null, so a deleted b shows in the result instead of
            // throwing.
            Func<string, string> read = f => File.Exists(Path.Combine(folder, f)) ? File.ReadAllText(Path.Combine(folder, f)) : null;
            return new[] { read("a.txt"), read("b.txt"), read(Path.Combine("sub", "c.txt")) };
        }

        /// <summary>
        /// Runs ProcessForm type 4 with the fields RestoreTask sets from the backup's record and its
        /// choices; the password dialog, when there is one, is answered with password.
        /// </summary>
        void Restore(bool compressed, string destFolder, int sameFileMode, string password)
        {
            // Built without a task; the fields below give the restore its backup and choices.
            ProcessForm form = new ProcessForm(new Language(0), new TaskQueue(), null, ProcessMode.RESTORE);
            // An empty destFolder restores each file to its own place, and a folder restores under
            // it, as the encrypted test shows.
            form.destFolder = destFolder;
            // A null password means no password dialog is expected.
            form.Encrypt = password != null;
            form.Compress = compressed;
            form.sameFileMode = sameFileMode;
            // taskFile names the run folder to restore from.
            form.taskFile = target;
            FieldInfo finished = typeof(ProcessForm).GetField("isFinished", BindingFlags.NonPublic | BindingFlags.Instance);
            DateTime end = DateTime.Now.AddSeconds(30);
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // A dialog seen on a tick is answered and that tick returns, so the form is closed
                // on a later tick.
                foreach (Form open in Application.OpenForms)
                {
                    DialogDecryption dialog = open as DialogDecryption;
                    if (dialog != null && dialog.Visible && dialog.DialogResult == DialogResult.None)
                    {
                        // The password is set before the result, so it is in place when the dialog
                        // closes.
                        dialog.password = password;
                        dialog.DialogResult = DialogResult.OK;
                        return;
                    }
                }
                // Closes the form when the run reports finished or after 30 s, and stops the timer
                // so that it closes only once.
                if ((bool)finished.GetValue(form) || DateTime.Now > end)
                {
                    timer.Stop();
                    form.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            // ShowDialog blocks, and its own message loop runs the timer's ticks.
            form.ShowDialog();
            timer.Dispose();
            form.Dispose();
        }

        [Fact]
        public void CopyBackupRestoresToItsPlaceByTheSameFileRule()
        {
            // Each source is copied under target by its path less root and dated backupTime, as a
            // copy backup leaves it.
            foreach (string name in new[] { "a.txt", "b.txt", Path.Combine("sub", "c.txt") })
            {
                string file = Path.Combine(src, name);
                string copy = Path.Combine(target, LessRoot(file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
                File.SetLastWriteTime(copy, backupTime);
            }

            ChangeSources();
            // NEW: a is newer than its copy and stays, b is missing and comes back, and c is older
            // and is replaced.
            Restore(false, "", ProcessForm.SAMEFILEMODE.NEW, null);
            Assert.Equal(new[] { "a changed", "b backup", "c backup" }, Read(src));

            ChangeSources();
            // SKIP: the existing a and c are kept; only the missing b comes back.
            Restore(false, "", ProcessForm.SAMEFILEMODE.SKIP, null);
            Assert.Equal(new[] { "a changed", "b backup", "c changed" }, Read(src));

            ChangeSources();
            // OVERRIDE: all three are replaced by their backups.
            Restore(false, "", ProcessForm.SAMEFILEMODE.OVERRIDE, null);
            Assert.Equal(new[] { "a backup", "b backup", "c backup" }, Read(src));
        }

        [Fact]
        public void EncryptedArchiveRestoresOnlyWithItsPasswordToAnotherFolderOrItsPlace()
        {
            SevenZipCompressor compressor = new SevenZipCompressor();
            // Named after an ID, as a run names its archive.
            string archive = Path.Combine(target, "20240501120000000.7z");
            string[] files = Directory.GetFiles(src, "*", SearchOption.AllDirectories);
            // The first file creates the archive and each later one is appended, all with the same
            // password.
            for (int i = 0; i < files.Length; i++)
            {
                compressor.CompressionMode = i == 0 ? CompressionMode.Create : CompressionMode.Append;
                compressor.CompressFilesEncrypted(archive, 0, "pass8", files[i]);
            }
            string other = Path.Combine(root, "other");
            Directory.CreateDirectory(other);

            // A wrong password must leave the other folder empty.
            Restore(true, other, ProcessForm.SAMEFILEMODE.NEW, "wrong");
            Assert.Empty(Directory.GetFileSystemEntries(other));

            Restore(true, other, ProcessForm.SAMEFILEMODE.NEW, "pass8");
            // Under another folder the files land at their path less root inside it.
            Assert.Equal(new[] { "a backup", "b backup", "c backup" }, Read(Path.Combine(other, LessRoot(src))));

            ChangeSources();
            // Restored in place with OVERRIDE, the changed a and c and the missing b all return to
            // their backups.
            Restore(true, "", ProcessForm.SAMEFILEMODE.OVERRIDE, "pass8");
            Assert.Equal(new[] { "a backup", "b backup", "c backup" }, Read(src));
        }

        /// <summary>
        /// RestoreTask as the tasks list opens it, on a task with two backups recorded as type 3
        /// records them: it lists both, and its Delete, confirmed, removes one backup's folder,
        /// record and row.
        /// </summary>
        [Fact]
        public void RestoreTaskListsTheTasksBackupsAndDeletesOne()
        {
            // A unique task name, so its record does not clash in the shared Task Info folder.
            string name = "rt " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string id = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string taskFile = Path.Combine(Application.StartupPath, "Task Info", name + ".bin");
            string backupInfo = Path.Combine(Application.StartupPath, "Backup Info");
            Directory.CreateDirectory(Path.GetDirectoryName(taskFile));
            Directory.CreateDirectory(backupInfo);
            // The task's record, as the task editor saves it; RestoreTask reads its ID, [8].
            string dest = Path.Combine(root, "dest");
            using (FileStream file = File.Create(taskFile))
            {
                SharpAESCrypt crypt = new SharpAESCrypt("TASK_INFO_PASSWORD_PLACEHOLDER", file, OperationMode.Encrypt, false);
                // The ID sits at index 8, which RestoreTask reads to find the task's run records.
                byte[] data = Encoding.Unicode.GetBytes(string.Join(",", name, "NO", "", "NO", "NO", dest, "1", "1", id, "Source Start", "d+" + src, "Source End"));
                crypt.Write(data, 0, data.Length);
                crypt.FlushFinalBlock();
            }
            string[] times = { "2024-05-01_12-00-00", "2024-05-02_12-00-00" };
            // The first run is the constructor's target; both lie under dest\task.
            string[] folders = { target, Path.Combine(dest, "task", times[1]) };
            string[] inis = { Path.Combine(backupInfo, times[0] + ".ini"), Path.Combine(backupInfo, times[1] + ".ini") };
            // The runs differ so the rows can be told apart: 2048 bytes shows as 2 KB and 3 as 3
            // bytes, and NO and YES as No and Yes.
            string[] sizes = { "2048", "3" }, flags = { "NO", "YES" };
            for (int i = 0; i < 2; i++)
            {
                Directory.CreateDirectory(folders[i]);
                // Only the archive's presence is checked afterwards, so its content is plain text.
                File.WriteAllText(Path.Combine(folders[i], id + ".7z"), "archive");
                File.WriteAllText(inis[i], "[SP Widget backup info]\r\nID=" + id + "\r\nFiles=1\r\nSize=" + sizes[i] + "\r\nFail=0\r\nEncrypt="
                    + flags[i] + "\r\nCompress=" + flags[i] + "\r\nTarget=" + folders[i] + "\r\n");
            }

            RestoreTask restore = new RestoreTask(new Language(0), new TaskQueue(), name);
            Timer yes = new Timer { Interval = 100 };
            yes.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (open.Visible && open.DialogResult == DialogResult.None && open.GetType().FullName.StartsWith("System.Windows.Forms.MessageBox"))
                    {
                        open.DialogResult = DialogResult.Yes;
                        return;
                    }
                }
            };
            try
            {
                restore.Show();
                ListView list = (ListView)typeof(RestoreTask).GetField("listView1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(restore);
                DateTime end = DateTime.Now.AddSeconds(10);
                // Waits up to 10 s for both backups to be listed.
                while (list.Items.Count < 2 && DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Func<ListViewItem, string[]> row = item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray();
                // Ordered by the time text, since the list's own order is not asserted.
                ListViewItem[] rows = list.Items.Cast<ListViewItem>().OrderBy(item => item.Text).ToArray();
                Assert.Equal(2, rows.Length);
                Assert.Equal(new[] { times[0], "2 KB", "No", "No" }, row(rows[0]).Take(4));
                Assert.Equal(new[] { times[1], "3 bytes", "Yes", "Yes" }, row(rows[1]).Take(4));
                // The destination column shows the Target less its task and time folders.
                Assert.Equal(dest, rows[0].SubItems[4].Text);

                rows[0].Selected = true;
                // The answering timer starts only now, so the delete confirmation is the box it
                // answers.
                yes.Start();
                // The handler returns after the confirmation is answered in its modal loop, so the
                // checks below see the result.
                typeof(RestoreTask).GetMethod("pictureBox_delete_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(restore, new object[] { null, EventArgs.Empty });
                Assert.Equal(new[] { times[1] }, list.Items.Cast<ListViewItem>().Select(item => item.Text));
                Assert.False(Directory.Exists(folders[0]));
                Assert.False(File.Exists(inis[0]));
                // The other backup's archive and record are untouched.
                Assert.True(File.Exists(Path.Combine(folders[1], id + ".7z")));
                Assert.True(File.Exists(inis[1]));
            }
            finally
            {
                // The shared records are removed even when an assertion fails; the run folders go
                // with root in Dispose.
                yes.Dispose();
                restore.Close();
                restore.Dispose();
                File.Delete(taskFile);
                File.Delete(inis[0]);
                File.Delete(inis[1]);
            }
        }
    }
}
