using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
        static readonly DateTime backupTime = new DateTime(2024, 5, 1, 12, 0, 0);
        readonly string root = Path.Combine(Path.GetTempPath(), "RestoreTests-" + Guid.NewGuid().ToString("N"));
        readonly string src, target;

        public RestoreTests()
        {
            // ProcessForm logs into the program's Logo Info folder, which MainForm makes at start.
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Logo Info"));
            src = Path.Combine(root, "src");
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
            File.SetLastWriteTime(file, time);
        }

        static string LessRoot(string path)
        {
            return path.Substring(Path.GetPathRoot(path).Length);
        }

        /// <summary>a changed after the backup, b removed, c changed but dated before it.</summary>
        void ChangeSources()
        {
            Write("a.txt", "a changed", backupTime.AddDays(1));
            File.Delete(Path.Combine(src, "b.txt"));
            Write(Path.Combine("sub", "c.txt"), "c changed", backupTime.AddDays(-1));
        }

        string[] Read(string folder)
        {
            Func<string, string> read = f => File.Exists(Path.Combine(folder, f)) ? File.ReadAllText(Path.Combine(folder, f)) : null;
            return new[] { read("a.txt"), read("b.txt"), read(Path.Combine("sub", "c.txt")) };
        }

        /// <summary>
        /// Runs ProcessForm type 4 with the fields RestoreTask sets from the backup's record and its
        /// choices; the password dialog, when there is one, is answered with password.
        /// </summary>
        void Restore(bool compressed, string destFolder, int sameFileMode, string password)
        {
            ProcessForm form = new ProcessForm(new Language(0), new TaskQueue(), null, ProcessMode.RESTORE);
            form.destFolder = destFolder;
            form.Encrypt = password != null;
            form.Compress = compressed;
            form.sameFileMode = sameFileMode;
            form.taskFile = target;
            FieldInfo finished = typeof(ProcessForm).GetField("isFinished", BindingFlags.NonPublic | BindingFlags.Instance);
            DateTime end = DateTime.Now.AddSeconds(30);
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    DialogDecryption dialog = open as DialogDecryption;
                    if (dialog != null && dialog.Visible && dialog.DialogResult == DialogResult.None)
                    {
                        dialog.transport = password;
                        dialog.DialogResult = DialogResult.OK;
                        return;
                    }
                }
                if ((bool)finished.GetValue(form) || DateTime.Now > end)
                {
                    timer.Stop();
                    form.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            form.ShowDialog();
            timer.Dispose();
            form.Dispose();
        }

        [Fact]
        public void CopyBackupRestoresToItsPlaceByTheSameFileRule()
        {
            foreach (string name in new[] { "a.txt", "b.txt", Path.Combine("sub", "c.txt") })
            {
                string file = Path.Combine(src, name);
                string copy = Path.Combine(target, LessRoot(file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
                File.SetLastWriteTime(copy, backupTime);
            }

            ChangeSources();
            Restore(false, "", ProcessForm.SAMEFILEMODE.NEW, null);
            Assert.Equal(new[] { "a changed", "b backup", "c backup" }, Read(src));

            ChangeSources();
            Restore(false, "", ProcessForm.SAMEFILEMODE.SKIP, null);
            Assert.Equal(new[] { "a changed", "b backup", "c changed" }, Read(src));

            ChangeSources();
            Restore(false, "", ProcessForm.SAMEFILEMODE.OVERRIDE, null);
            Assert.Equal(new[] { "a backup", "b backup", "c backup" }, Read(src));
        }

        [Fact]
        public void EncryptedArchiveRestoresOnlyWithItsPasswordToAnotherFolderOrItsPlace()
        {
            SevenZipCompressor compressor = new SevenZipCompressor();
            string archive = Path.Combine(target, "20240501120000000.7z");
            string[] files = Directory.GetFiles(src, "*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                compressor.CompressionMode = i == 0 ? CompressionMode.Create : CompressionMode.Append;
                compressor.CompressFilesEncrypted(archive, 0, "pass8", files[i]);
            }
            string other = Path.Combine(root, "other");
            Directory.CreateDirectory(other);

            Restore(true, other, ProcessForm.SAMEFILEMODE.NEW, "wrong");
            Assert.Empty(Directory.GetFileSystemEntries(other));

            Restore(true, other, ProcessForm.SAMEFILEMODE.NEW, "pass8");
            Assert.Equal(new[] { "a backup", "b backup", "c backup" }, Read(Path.Combine(other, LessRoot(src))));

            ChangeSources();
            Restore(true, "", ProcessForm.SAMEFILEMODE.OVERRIDE, "pass8");
            Assert.Equal(new[] { "a backup", "b backup", "c backup" }, Read(src));
        }

        [Fact]
        public void DeleteRemovesTheBackupFolderThatRestoreTaskNames()
        {
            File.WriteAllText(Path.Combine(target, "20240501120000000.7z"), "archive");
            DialogDelete dialog = new DialogDelete(new Language(0), null, "", 1, new List<string> { target });
            dialog.ShowDialog();
            dialog.Dispose();
            Assert.False(Directory.Exists(target));
            Assert.True(File.Exists(Path.Combine(src, "a.txt")));
        }
    }
}
