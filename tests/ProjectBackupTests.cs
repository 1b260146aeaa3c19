/*
 * Drives the backup program's forms through reflection and a message pump to check a backup task
 * end to end, from the editor to the tasks list, back up now and a queued run. Each test instance
 * gets its own task name, ID, source files and destination under a temporary root. It also points
 * the scheduler at a private folder through an environment variable, which Dispose puts back.
 * MakeTask writes the scheduler task and encrypted record a saved task has, while Answerer's timer
 * answers the dialogs the forms raise so that blocking calls return. Dispose removes only the
 * shared records that carry this instance's name or root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using PrilaNor._0;
using SevenZip;
using TaskScheduler;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Project backup: the task editor, the tasks list, back up now and the queued run. The tasks
    /// are kept in a scheduler folder of the test's own (TASKSCHEDULER_DIR), sources and
    /// destination in a temporary folder; records and results go where the program keeps them,
    /// beside the runner.
    /// </summary>
    public class ProjectBackupTests : IDisposable
    {
        /// <summary>
        /// Binding for the private fields and handlers of the forms that the tests reach through
        /// reflection.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        readonly string root = Path.Combine(Path.GetTempPath(), "ProjectBackupTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The "pbt " prefix lets Dispose narrow its search of the shared Task Info folder, and the
        /// eight hex digits keep one instance's task apart from another's.
        /// </summary>
        readonly string name = "pbt " + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// The task's ID, field 8 of its record: a 17-digit timestamp to the millisecond. Run
        /// records carry it as ID=, and a password backup names its archive after it.
        /// </summary>
        readonly string id = DateTime.Now.ToString("yyyyMMddHHmmssfff");
        /// <summary>
        /// Task Info and Backup Info sit beside the runner and are shared with the program, so
        /// cleanup must pick out this test's files and leave the folders in place.
        /// </summary>
        readonly string taskInfo = Path.Combine(Application.StartupPath, "Task Info");
        readonly string backupInfo = Path.Combine(Application.StartupPath, "Backup Info");
        readonly string src, dest, oldScheduler;
        /// <summary>
        /// Language 0 supplies the captions and status words the assertions compare against.
        /// </summary>
        readonly Language language = new Language(0);
        /// <summary>Captions of the message boxes that were answered.</summary>
        readonly List<string> boxes = new List<string>();

        public ProjectBackupTests()
        {
            src = Path.Combine(root, "src");
            dest = Path.Combine(root, "dest");
            // Two source files, one in a subfolder, so a backup must walk into folders; run
            // records are later checked for Files=2.
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            Directory.CreateDirectory(dest);
            File.WriteAllText(Path.Combine(src, "a.txt"), "a");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "b");
            // MainForm makes these folders at start.
            foreach (string folder in new[] { "Task Info", "Backup Info", "Logo Info" })
                Directory.CreateDirectory(Path.Combine(Application.StartupPath, folder));
            // The previous value is kept for Dispose, and the new one sends the tasks these tests
            // save under root, which the final delete removes.
            oldScheduler = Environment.GetEnvironmentVariable("TASKSCHEDULER_DIR");
            Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", Path.Combine(root, "scheduler"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", oldScheduler);
            // The pattern alone would also match other instances' tasks, so only file names
            // holding this instance's name are deleted.
            foreach (string file in Directory.GetFiles(taskInfo, "pbt *.bin"))
            {
                if (file.Contains(name))
                    File.Delete(file);
            }
            // Run records and topInfo.txt carry no task name in their file name, so each file's
            // text is searched for this root's paths or this task's Name= line.
            foreach (string file in Directory.GetFiles(backupInfo))
            {
                string text = File.ReadAllText(file);
                if (text.Contains(root) || text.Contains("Name=" + name))
                    File.Delete(file);
            }
            // Sources, destination, backups and the private scheduler folder all go with the root.
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Reads a private instance field of a form by name and casts it to T.
        /// </summary>
        static T Field<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, Private).GetValue(owner);
        }

        /// <summary>
        /// Invokes a private handler as its control's event would; reflection wraps anything the
        /// handler throws in a TargetInvocationException.
        /// </summary>
        static void Call(object owner, string method, params object[] args)
        {
            owner.GetType().GetMethod(method, Private).Invoke(owner, args);
        }

        /// <summary>
        /// Depth first, each control before its children, in Controls order, so First finds the
        /// first match in that order.
        /// </summary>
        static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in Descendants(child))
                    yield return grandchild;
            }
        }

        /// <summary>
        /// While it runs, message boxes are answered Yes (their captions kept) and, when
        /// closeFinished, a ProcessForm that has finished is closed, as its user would. After 30 s
        /// every modal form is cancelled, so that a fault ends the test instead of hanging it.
        /// </summary>
        Timer Answerer(bool closeFinished)
        {
            // isFinished is private to ProcessForm; it tells a finished run from one still
            // working.
            FieldInfo finished = typeof(ProcessForm).GetField("isFinished", Private);
            DateTime end = DateTime.Now.AddSeconds(30);
            // A WinForms timer ticks on the UI thread inside whatever message loop is running, a
            // modal ShowDialog's or Pump's, so it can close forms that are blocking the test.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Copied to an array because answering a form closes it, which can change
                // OpenForms during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // Hidden forms and forms already given a result are skipped, so each box is
                    // answered, and its caption kept, once.
                    if (!open.Visible || open.DialogResult != DialogResult.None)
                        continue;
                    // Past the deadline a visible modal form, message box or not, is cancelled
                    // instead of answered, and its caption is not recorded.
                    if (DateTime.Now > end && open.Modal)
                        open.DialogResult = DialogResult.Cancel;
                    else if (open.GetType().FullName.StartsWith("System.Windows.Forms.MessageBox"))
                    {
                        // Message boxes are matched by the namespace prefix of their type's full
                        // name; Text is the caption, compared later with Language strings.
                        boxes.Add(open.Text);
                        open.DialogResult = DialogResult.Yes;
                    }
                    else if (closeFinished && open is ProcessForm && (bool)finished.GetValue(open))
                        open.DialogResult = DialogResult.OK;
                }
            };
            // Callers dispose the returned timer with using, which stops the answering when their
            // block ends.
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Runs the message loop until done holds or 30 s pass; it returns either way, so the
        /// callers' assertions catch a timeout.
        /// </summary>
        static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                // The short sleep keeps the wait from spinning between batches of messages.
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>A task as the editor saves it: its scheduler task and its record.</summary>
        void MakeTask(string taskName, string password, bool compress)
        {
            Task task = new Scheduler().Tasks.NewTask(taskName);
            // Set as a task the editor saves has it; the new-task test asserts the same creator on
            // a task the editor made.
            task.Creator = "VelleNor";
            task.Save();
            // Example: MakeTask(name, "pw7", false) writes name,NO,pw7,NO,NO,dest,2,2,id,Source
            // Start,d+src,Source End, so the password is [2], the one-touch flag [3], the compress
            // flag [4], the destination [5] and the ID [8].
            string record = string.Join(",", taskName, "NO", password, "NO", compress ? "YES" : "NO", dest, "2", "2", id,
                "Source Start", "d+" + src, "Source End");
            using (FileStream file = File.Create(Path.Combine(taskInfo, taskName + ".bin")))
            {
                // Encrypted with the program's record key, in the SharpAESCrypt format the program
                // reads; the damaged-record test relies on its trailing HMAC.
                SharpAESCrypt crypt = new SharpAESCrypt("TASK_INFO_PASSWORD_PLACEHOLDER", file, OperationMode.Encrypt, false);
                // Encoding.Unicode is UTF-16LE, two bytes a character, and ReadRecord decodes it
                // the same way.
                byte[] data = Encoding.Unicode.GetBytes(record);
                crypt.Write(data, 0, data.Length);
                // FlushFinalBlock writes the last block and the HMAC that closes the file; it must
                // come before the stream is disposed.
                crypt.FlushFinalBlock();
            }
        }

        /// <summary>
        /// Decrypts this test's record with the same key and splits it on commas, giving the
        /// indexes MakeTask lays out.
        /// </summary>
        string[] ReadRecord()
        {
            using (FileStream file = File.OpenRead(Path.Combine(taskInfo, name + ".bin")))
            using (MemoryStream plain = new MemoryStream())
            {
                new SharpAESCrypt("TASK_INFO_PASSWORD_PLACEHOLDER", file, OperationMode.Decrypt, false).CopyTo(plain);
                return Encoding.Unicode.GetString(plain.ToArray()).Split(',');
            }
        }

        /// <summary>Opens the tasks list as MainForm does and waits for its rows.</summary>
        TaskBackupForm OpenList(TaskQueue queue, int rows, out DataGridView grid)
        {
            // The queue is passed in so one TaskQueue can serve both the queue checks and the
            // list.
            TaskBackupForm list = new TaskBackupForm(language, queue);
            list.Show();
            DataGridView found = Descendants(list).OfType<DataGridView>().First();
            // The grid fills after Show, so the wait is for its three columns and the expected row
            // count; on a timeout the row reads below fail.
            Pump(() => found.Columns.Count == 3 && found.RowCount == rows);
            grid = found;
            return list;
        }

        /// <summary>
        /// Back up now from the list: Start, answered Yes; the result is read from the task's row.
        /// Returns the folder of the run.
        /// </summary>
        string BackUpNow()
        {
            // Answerer(true) answers the Start confirmation Yes and closes the ProcessForm once it
            // reports finished, which lets the click handler return.
            using (Answerer(true))
            {
                DataGridView grid;
                // One row, the task MakeTask saved, is awaited before Start is pressed.
                TaskBackupForm list = OpenList(new TaskQueue(), 1, out grid);
                Call(list, "pictureBox_action_Click", null, EventArgs.Empty);
                // Column 2 holds the status and column 1 the task's text with its last backup
                // date, both in the language's words.
                Assert.Equal(language.ReadString("Finished", true), grid.Rows[0].Cells[2].Value);
                Assert.Contains(language.ReadString("Last backup date", true), (string)grid.Rows[0].Cells[1].Value);
                list.Close();
                list.Dispose();
            }
            // Each run makes one folder under dest\name; Single fails if there is none or more
            // than one.
            string run = Directory.GetDirectories(Path.Combine(dest, name)).Single();
            // The run's record in Backup Info is named after the run folder with .ini added.
            string ini = File.ReadAllText(Path.Combine(backupInfo, Path.GetFileName(run) + ".ini"));
            Assert.Contains("ID=" + id, ini);
            // Files=2 counts a.txt and sub\b.txt, and Fail=0 requires that neither failed.
            Assert.Contains("Files=2", ini);
            Assert.Contains("Fail=0", ini);
            // topInfo.txt must hold this task's Name= line after the run.
            Assert.Contains("Name=" + name, File.ReadAllText(Path.Combine(backupInfo, "topInfo.txt")));
            return run;
        }

        /// <summary>Where a copy backup keeps a source file: under its path less colon and root.</summary>
        string CopyOf(string run, string file)
        {
            // Example: with src C:\Temp\x\src, a.txt is kept at run\C\Temp\x\src\a.txt. The colon
            // is dropped, and TrimStart removes a leading '/' where paths start with one.
            return Path.Combine(run, Path.Combine(src, file).Replace(":", "").TrimStart('/'));
        }

        /// <summary>The editor's Next, once what the step changed has settled.</summary>
        static void Next(BackupTask editor)
        {
            // Pumping for 300 ms lets what the step changed, such as tree expansion and selection,
            // settle before Next reads the page.
            DateTime end = DateTime.Now.AddMilliseconds(300);
            Pump(() => DateTime.Now > end);
            // Next is the editor's action button handler, invoked with no sender.
            Call(editor, "pictureBox_action_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void NewTaskWritesItsRecordAndSchedulerTaskAndTheListsFindIt()
        {
            // The same queue goes to the editor and, after it closes, to checkTaskContent and the
            // list.
            TaskQueue queue = new TaskQueue();
            // A null task makes a new one; the edit test passes a task opened from the scheduler
            // instead.
            BackupTask editor = new BackupTask(language, queue, new Scheduler(), null);
            using (Answerer(false))
            {
                editor.Show();
                // Typing waits until the first page is visible.
                Pump(() => Field<Panel[]>(editor, "pages")[0].Visible);
                Field<TextBox>(editor, "textBox_name").Text = name;
                Next(editor);
                // The source is added as d+ and the folder, the form it takes in the record.
                Field<ExplorerFileBox>(editor, "explorerSource").selectedList.Add("d+" + src);
                Next(editor);
                // The destination is picked in the explorer's tree, opened down to it.
                TreeView tree = Field<ExplorerFileBox>(editor, "explorerTarget").Controls.OfType<TreeView>().First();
                TreeNode node = null;
                List<string> chain = new List<string>();
                // Builds the folders from the root down to dest, e.g. C:\, C:\Temp, on to dest;
                // each parent is expanded before its child is looked up.
                for (string path = dest; path != null; path = Path.GetDirectoryName(path))
                    chain.Insert(0, path);
                foreach (string path in chain)
                {
                    if (node != null)
                        node.Expand();
                    // Nodes are keyed by full path, so Find with searchAllChildren locates each
                    // level, and First throws if a level has not been loaded.
                    node = tree.Nodes.Find(path, true).First();
                }
                tree.SelectedNode = node;
                Next(editor);
                // Trigger index 2 with the first weekday box checked gives the weekly Monday
                // trigger asserted below.
                Field<ComboBox>(editor, "comboBox_trigger").SelectedIndex = 2;
                Field<CheckBox[]>(editor, "checkBox_week")[0].Checked = true;
                Next(editor);
                // Checking one-touch here is why record[3] is YES below.
                Field<CheckBox>(editor, "checkBox_otb").Checked = true;
                Next(editor);
            }
            editor.Dispose();
            // Answerer would have recorded any message box; a valid task raises none.
            Assert.Empty(boxes);
            Assert.True(editor.isChange);

            Task task = new Scheduler().Tasks.OpenTask(name);
            Assert.Equal("VelleNor", task.Creator);
            // The scheduler task passes its own name, quoted, as the argument, the way the queued
            // run test starts MainForm.
            Assert.Equal("\"" + name + "\"", task.Parameters);
            Assert.Equal(DaysOfTheWeek.Monday, ((WeeklyTrigger)task.Triggers[0]).WeekDays);
            string[] record = ReadRecord();
            // Fields 0 to 7 are checked; the ID at 8 is skipped since its value is not known in
            // advance.
            Assert.Equal(new[] { name, "NO", "", "YES", "NO", dest, "2", "2" }, record.Take(8));
            Assert.Equal(new[] { "Source Start", "d+" + src, "Source End" }, record.Skip(9));

            // The queue and the list find the record beside its scheduler task, and keep it.
            Assert.True(queue.checkTaskContent());
            Assert.Contains(name, queue.taskOTB);
            DataGridView grid;
            TaskBackupForm list = OpenList(queue, 1, out grid);
            Assert.StartsWith(name, (string)grid.Rows[0].Cells[1].Value);
            list.Close();
            list.Dispose();
            // Opening and closing the list must leave the record in place.
            Assert.True(File.Exists(Path.Combine(taskInfo, name + ".bin")));
        }

        [Fact]
        public void EditingATaskKeepsItsIdAndDestinationAndTakesTheNewSchedule()
        {
            MakeTask(name, "", false);
            Scheduler scheduler = new Scheduler();
            // Passing the opened task makes the editor edit it, loading the saved name and
            // sources.
            BackupTask editor = new BackupTask(language, new TaskQueue(), scheduler, scheduler.Tasks.OpenTask(name));
            using (Answerer(false))
            {
                editor.Show();
                Pump(() => Field<Panel[]>(editor, "pages")[0].Visible);
                // Name and sources as saved; the destination's tree reopens at the saved folder.
                Next(editor);
                Next(editor);
                TreeView tree = Field<ExplorerFileBox>(editor, "explorerTarget").Controls.OfType<TreeView>().First();
                // The tree's selection at the saved folder is awaited before it is asserted.
                Pump(() => tree.SelectedNode != null && tree.SelectedNode.Name == dest);
                Assert.Equal(dest, tree.SelectedNode.Name);
                Next(editor);
                // Index 1 is asserted below to give a DailyTrigger.
                Field<ComboBox>(editor, "comboBox_trigger").SelectedIndex = 1;
                Next(editor);
                Next(editor);
            }
            editor.Dispose();
            Assert.Empty(boxes);
            Assert.True(editor.isChange);
            string[] record = ReadRecord();
            // Destination and ID must survive the edit unchanged.
            Assert.Equal(dest, record[5]);
            Assert.Equal(id, record[8]);
            Assert.IsType<DailyTrigger>(new Scheduler().Tasks.OpenTask(name).Triggers[0]);
        }

        [Fact]
        public void TheListTogglesOneTouchAndDeletesTheTaskWithItsBackups()
        {
            // A second task lists below it: a row removed with one below it moves the selection
            // while it goes.
            MakeTask(name, "", false);
            // The second name starts with the first, which is why the row match below adds a
            // newline.
            MakeTask(name + "2", "", false);
            // A former run of the task, as ProcessForm records it.
            string run = Path.Combine(dest, name, "2000-01-01_0-00-00");
            Directory.CreateDirectory(run);
            Random random = new Random();
            // Random minutes and seconds make the record name unlikely to clash with another left
            // in the shared folder; Dispose finds it by its Target under root.
            string ini = Path.Combine(backupInfo, "2000-01-01_0-" + random.Next(60) + "-" + random.Next(60) + ".ini");
            // The record ties the run to the task through ID and to its folder through Target;
            // both are expected gone after the delete.
            File.WriteAllText(ini, "[SP Widget backup info]\r\nID=" + id + "\r\nFail=0\r\nTarget=" + run + "\r\n");

            using (Answerer(false))
            {
                DataGridView grid;
                TaskBackupForm list = OpenList(new TaskQueue(), 2, out grid);
                // Matching name plus newline keeps this from also finding the row of name2.
                int row = grid.Rows.Cast<DataGridViewRow>().First(r => ((string)r.Cells[1].Value).StartsWith(name + "\n")).Index;
                grid.Rows[row].Selected = true;
                // A click in column 0 of the row toggles one-touch, which is written to record[3]
                // at once.
                Call(list, "taskList_CellContentClick", grid, new DataGridViewCellEventArgs(0, row));
                Assert.Equal("YES", ReadRecord()[3]);

                // Delete works on the selected row, and Answerer confirms it Yes.
                Call(list, "deleteTask_Click", null, EventArgs.Empty);
                Assert.Equal(1, grid.RowCount);
                // The row left is the second task.
                Assert.StartsWith(name + "2", (string)grid.Rows[0].Cells[1].Value);
                list.Close();
                list.Dispose();
            }
            Assert.False(File.Exists(Path.Combine(taskInfo, name + ".bin")));
            Assert.Null(new Scheduler().Tasks.OpenTask(name));
            Assert.False(File.Exists(ini));
            Assert.False(Directory.Exists(run));
        }

        [Fact]
        public void BackUpNowCopiesTheSourcesIntoTheDestination()
        {
            MakeTask(name, "", false);
            string run = BackUpNow();
            // Both files keep their text, one of them from the subfolder.
            Assert.Equal("a", File.ReadAllText(CopyOf(run, "a.txt")));
            Assert.Equal("b", File.ReadAllText(CopyOf(run, Path.Combine("sub", "b.txt"))));
        }

        [Fact]
        public void BackUpNowWithAPasswordMakesAnArchiveThatOpensOnlyWithIt()
        {
            // With a password the run writes one archive named after the ID.
            MakeTask(name, "pw7", false);
            string archive = Path.Combine(BackUpNow(), id + ".7z");
            // A wrong password is expected to fail as soon as the extractor is built.
            Assert.Throws<IOException>(() => new SevenZipExtractor(archive, "wrong"));
            // Two entries: a.txt and sub\b.txt.
            using (SevenZipExtractor extractor = new SevenZipExtractor(archive, "pw7"))
                Assert.Equal(2, extractor.ArchiveFileData.Count);
        }

        [Fact]
        public void ADamagedTaskRecordIsReportedAndNothingIsBackedUp()
        {
            MakeTask(name, "", false);
            string record = Path.Combine(taskInfo, name + ".bin");
            byte[] bytes = File.ReadAllBytes(record);
            bytes[bytes.Length - 1] ^= 0xff;   // its HMAC no longer matches
            File.WriteAllBytes(record, bytes);
            // MainForm given the task name runs it as a queued run does.
            MainForm main = new MainForm(new[] { name });
            using (Answerer(false))
            {
                main.Show();
                // Waits for the notice and for no ProcessForm to remain, so a run that had started
                // would have finished.
                Pump(() => boxes.Count != 0 && !Application.OpenForms.OfType<ProcessForm>().Any());
            }
            main.Close();
            main.Dispose();
            // Exactly one box, captioned Notice, and no run folder.
            Assert.Equal(new[] { language.ReadString("Notice", true) }, boxes);
            Assert.False(Directory.Exists(Path.Combine(dest, name)));
        }

        [Fact]
        public void QueuedRunBacksUpTheNamedTaskAndTheMainWindowShowsIt()
        {
            MakeTask(name, "", false);
            // Program.Main hands its arguments to MainForm.
            MainForm main = new MainForm(new[] { name });
            using (Answerer(false))
            {
                main.Show();
                // Waits until the main window shows the task name and the run's ProcessForm has
                // gone.
                Pump(() => Descendants(main).OfType<TextBox>().Any(box => box.Text == name)
                    && !Application.OpenForms.OfType<ProcessForm>().Any());
            }
            // Read before Close, while the controls still hold their text.
            TextBox[] shown = Descendants(main).OfType<TextBox>().ToArray();
            main.Close();
            main.Dispose();
            Assert.Empty(boxes);
            Assert.Contains(shown, box => box.Text == name);
            // The window shows the task's destination as well as its name.
            Assert.Contains(shown, box => box.Text == dest);
            string run = Directory.GetDirectories(Path.Combine(dest, name)).Single();
            Assert.Equal("a", File.ReadAllText(CopyOf(run, "a.txt")));
            Assert.Contains("ID=" + id, File.ReadAllText(Path.Combine(backupInfo, Path.GetFileName(run) + ".ini")));
        }
    }
}
