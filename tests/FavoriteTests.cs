/*
 * Runs the favorites backup and restore jobs of ProcessForm, type 5 and type 6. Each test sets
 * public fields on the form just as the favorites window would, using temp folders in place of the
 * browser folder and the device. Run shows the form and pumps messages until the private
 * isFinished flag turns true or twenty seconds pass. The assertions then compare the destination
 * files with what was written.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PrilaNor._0;
using Xunit;

namespace Tests
{
    /// <summary>
    /// My Favorite backup: ProcessForm types 5 and 6 set up as FavorityForm sets them, with a
    /// folder standing in for the device.
    /// </summary>
    public class FavoriteTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test has its own root, holding a
        /// Favorites folder for the browser's favorites and a usb folder for the device.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "FavoriteTests_" + Guid.NewGuid().ToString("N"));
        readonly string favorites, device;
        readonly string logFolder = Path.Combine(Application.StartupPath, "Logo Info");
        /// <summary>
        /// True only when this instance made the log folder, so Dispose leaves a folder that
        /// already existed.
        /// </summary>
        readonly bool madeLogFolder;

        public FavoriteTests()
        {
            favorites = Path.Combine(root, "Favorites");
            device = Path.Combine(root, "usb");
            Directory.CreateDirectory(favorites);
            Directory.CreateDirectory(device);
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
        /// The parent folders are made first because File.WriteAllText does not create them.
        /// </summary>
        static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Shows the form (its scan and delete dialogs close by themselves) until the worker has
        /// finished.
        /// </summary>
        static void Run(ProcessForm form)
        {
            // isFinished is private, so it is read by reflection on each pass of the loop.
            FieldInfo finished = typeof(ProcessForm).GetField("isFinished", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                form.Show();
                // A twenty-second limit turns a hung worker into a failed assertion.
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!(bool)finished.GetValue(form) && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True((bool)finished.GetValue(form));
            }
            finally
            {
                // Closed and disposed even after a failed assertion, so no window stays open.
                form.Close();
                form.Dispose();
            }
        }

        [Fact]
        public void BackupCopiesTheFavoritesFolderToTheDeviceAfterDeletingTheOldCopy()
        {
            Write(Path.Combine(favorites, "Debian.url"), "URL=https://www.debian.org/");
            Write(Path.Combine(favorites, "Links", "Mono.url"), "URL=https://www.mono-project.com/");
            string copy = Path.Combine(device, "JALVAVEL Data", "IE");
            // A folder in the old copy that the backup must remove.
            Write(Path.Combine(copy, "Old", "old.url"), "old");

            // As pcToStorage_Click starts it for Internet Explorer with "Delete" ticked.
            ProcessForm form = new ProcessForm(new Language(0), new TaskQueue(), null, 5);
            // With delete ticked, the old copy is removed before copying, which the missing Old
            // folder shows below.
            form.IsDelSourceFiles = true;
            form.explorerType = 0;
            form.isBackup = true;
            form.isDirectory = true;
            form.taskName = "Internet Explorer";
            form.sourceFolder = favorites;
            form.destFolder = Path.Combine(device, "JALVAVEL Data\\IE");
            Run(form);

            Assert.Equal("URL=https://www.debian.org/", File.ReadAllText(Path.Combine(copy, "Debian.url")));
            Assert.Equal("URL=https://www.mono-project.com/", File.ReadAllText(Path.Combine(copy, "Links", "Mono.url")));
            // The old folder is gone while the new files are present, so the delete happened
            // before the copy rather than after it.
            Assert.False(Directory.Exists(Path.Combine(copy, "Old")));
        }

        [Fact]
        public void RestoreCopiesTheDeviceCopyBackIntoTheFavoritesFolder()
        {
            string copy = Path.Combine(device, "JALVAVEL Data", "IE");
            Write(Path.Combine(copy, "Debian.url"), "URL=https://www.debian.org/");
            Write(Path.Combine(copy, "Links", "Mono.url"), "URL=https://www.mono-project.com/");
            // A changed file in the favorites folder, which the device copy must overwrite.
            Write(Path.Combine(favorites, "Debian.url"), "changed");

            // As storageToPc_Click starts it for Internet Explorer.
            ProcessForm form = new ProcessForm(new Language(0), new TaskQueue(), null, 6);
            form.explorerType = 0;
            form.isBackup = false;
            form.sourceFolder = Path.Combine(device, "JALVAVEL Data\\IE");
            form.isDirectory = true;
            form.taskName = "Internet Explorer";
            form.destFolder = favorites;
            Run(form);

            Assert.Equal("URL=https://www.debian.org/", File.ReadAllText(Path.Combine(favorites, "Debian.url")));
            Assert.Equal("URL=https://www.mono-project.com/", File.ReadAllText(Path.Combine(favorites, "Links", "Mono.url")));
        }

        [Fact]
        public void ChromeRestorePutsTheBookmarksFileBackInItsProfileFolder()
        {
            string profile = Path.Combine(root, "Google", "Chrome", "User Data", "Default");
            Write(Path.Combine(profile, "Bookmarks"), "{}");
            Write(Path.Combine(device, "JALVAVEL Data", "Chrome", "Bookmarks"), "{\"roots\":1}");

            // As storageToPc_Click starts it for Chrome: the backed-up file into the folder that
            // holds Bookmarks.
            ProcessForm form = new ProcessForm(new Language(0), new TaskQueue(), null, 6);
            form.explorerType = 1;
            form.isBackup = false;
            // Here sourceFolder names the backed-up file itself rather than a folder, and
            // isDirectory keeps its default.
            form.sourceFolder = Path.Combine(Path.Combine(device, "JALVAVEL Data\\Chrome"), "Bookmarks");
            form.taskName = "Google Chrome";
            form.destFolder = profile;
            Run(form);

            Assert.Equal("{\"roots\":1}", File.ReadAllText(Path.Combine(profile, "Bookmarks")));
            // Afterwards the profile holds only Bookmarks: the file was replaced in place, with no
            // other file left beside it.
            Assert.Equal(new[] { "Bookmarks" }, Array.ConvertAll(Directory.GetFiles(profile), Path.GetFileName));
        }
    }
}
