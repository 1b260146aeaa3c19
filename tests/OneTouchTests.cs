using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PrilaNor._0;
using TaskScheduler;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One-touch backup: the main window as the program starts it, the device stand-in set by a
    /// state file of the test's own (USB_BUTTON_STATE), the tasks in a scheduler folder of its own
    /// (TASKSCHEDULER_DIR); records and results go where the program keeps them, beside the runner.
    /// </summary>
    public class OneTouchTests : IDisposable
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        readonly string root = Path.Combine(Path.GetTempPath(), "OneTouchTests-" + Guid.NewGuid().ToString("N"));
        readonly string prefix = "ott " + Guid.NewGuid().ToString("N").Substring(0, 8) + " ";
        readonly string taskInfo = Path.Combine(Application.StartupPath, "Task Info");
        readonly string backupInfo = Path.Combine(Application.StartupPath, "Backup Info");
        readonly string state, dest, oldState, oldScheduler;
        /// <summary>
        /// A run that fails leaves a message box or its window open, which would block the test:
        /// closer closes them and keeps their titles.
        /// </summary>
        readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
        readonly List<string> left = new List<string>();

        public OneTouchTests()
        {
            state = Path.Combine(root, "usb-button-state");
            dest = Path.Combine(root, "dest");
            Directory.CreateDirectory(Path.Combine(root, "src"));
            Directory.CreateDirectory(dest);
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "a");
            // MainForm makes these folders at start; the records must be there before.
            foreach (string folder in new[] { "Task Info", "Backup Info", "Logo Info" })
                Directory.CreateDirectory(Path.Combine(Application.StartupPath, folder));
            oldState = Environment.GetEnvironmentVariable("USB_BUTTON_STATE");
            oldScheduler = Environment.GetEnvironmentVariable("TASKSCHEDULER_DIR");
            Environment.SetEnvironmentVariable("USB_BUTTON_STATE", state);
            Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", Path.Combine(root, "scheduler"));
            FieldInfo finished = typeof(ProcessForm).GetField("isFinished", Private);
            closer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (open.Visible && open.DialogResult == DialogResult.None && (open.GetType().FullName.StartsWith("System.Windows.Forms.MessageBox")
                        || open is ProcessForm && (bool)finished.GetValue(open)))
                    {
                        left.Add(open.Text + ": " + open.GetType().GetField("msgbox_text", Private)?.GetValue(open));
                        open.DialogResult = DialogResult.OK;
                    }
                }
            };
        }

        public void Dispose()
        {
            closer.Dispose();
            Environment.SetEnvironmentVariable("USB_BUTTON_STATE", oldState);
            Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", oldScheduler);
            foreach (string file in Directory.GetFiles(taskInfo, prefix + "*.bin"))
                File.Delete(file);
            foreach (string file in Directory.GetFiles(backupInfo))
            {
                if (Read(file).Contains(prefix))
                    File.Delete(file);
            }
            Directory.Delete(root, true);
        }

        /// <summary>A task as the editor saves it: its scheduler task and its record.</summary>
        void MakeTask(string name, bool otb)
        {
            Task task = new Scheduler().Tasks.NewTask(prefix + name);
            task.Creator = "VelleNor";
            task.Save();
            string record = string.Join(",", prefix + name, "NO", "", otb ? "YES" : "NO", "NO", dest, "1", "1", prefix + name,
                "Source Start", "d+" + Path.Combine(root, "src"), "Source End");
            using (FileStream file = File.Create(Path.Combine(taskInfo, prefix + name + ".bin")))
            {
                SharpAESCrypt crypt = new SharpAESCrypt("TASK_INFO_PASSWORD_PLACEHOLDER", file, OperationMode.Encrypt, false);
                byte[] data = Encoding.Unicode.GetBytes(record);
                crypt.Write(data, 0, data.Length);
                crypt.FlushFinalBlock();
            }
        }

        static void Pump(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>The folder is shared: another program may remove a file meanwhile.</summary>
        static string Read(string file)
        {
            try { return File.ReadAllText(file); } catch (IOException) { return ""; }
        }

        /// <summary>The task IDs of the results written so far (one info file per run).</summary>
        string[] Results()
        {
            return Directory.GetFiles(backupInfo, "*.ini").Select(Read).Where(t => t.Contains(prefix))
                .Select(t => t.Split('\n').First(l => l.StartsWith("ID=")).Substring(3).Trim()).OrderBy(s => s).ToArray();
        }

        /// <summary>
        /// Starts the main window as the program does, waits for its device check, runs the
        /// steps, then stops the queue's timers (they outlive the form) and closes it.
        /// </summary>
        static void WithMainForm(Action<MainForm, TaskQueue> steps)
        {
            MainForm form = new MainForm(new string[0]);
            TaskQueue queue = (TaskQueue)typeof(MainForm).GetField("taskQueue", Private).GetValue(form);
            try
            {
                form.Show();
                // The device check runs when the five functions show.
                Control setting = (Control)typeof(MainForm).GetField("setting", Private).GetValue(form);
                Pump(() => setting.Visible, 20);
                Pump(() => false, 1);
                steps(form, queue);
            }
            finally
            {
                foreach (FieldInfo timer in typeof(TaskQueue).GetFields(Private).Where(f => f.FieldType == typeof(System.Windows.Forms.Timer)))
                    ((System.Windows.Forms.Timer)timer.GetValue(queue)).Stop();
                form.Close();
                form.Dispose();
            }
        }

        [Fact]
        public void APressOfEitherDeviceRunsEveryOneTouchTaskInTurn()
        {
            MakeTask("A", true);
            MakeTask("B", true);
            MakeTask("plain", false);
            string[] expected = { prefix + "A", prefix + "B" };
            int runs = 0;
            closer.Start();
            foreach (string device in new[] { "asmedia", "jmicron" })
            {
                // The device is there when the program starts, its button up.
                File.WriteAllText(state, device + " up");
                WithMainForm((form, queue) =>
                {
                    Assert.Empty(Results().Skip(runs));

                    // Held: nothing yet; released: both one-touch tasks, each with its own result.
                    File.WriteAllText(state, device + " down");
                    Pump(() => false, 3);
                    Assert.Empty(queue.taskPool);
                    File.WriteAllText(state, device + " up");
                    runs += 2;
                    Pump(() => left.Count != 0 || Results().Length == runs && queue.taskPool.Count == 0, 30);
                    Assert.Empty(left);
                    Assert.Equal(expected, Results().Distinct().ToArray());
                    Assert.Equal(runs, Results().Length);
                    Assert.Equal(runs / 2, Directory.GetDirectories(Path.Combine(dest, prefix + "A")).Length);
                    Assert.Equal(runs / 2, Directory.GetDirectories(Path.Combine(dest, prefix + "B")).Length);
                    Assert.False(Directory.Exists(Path.Combine(dest, prefix + "plain")));
                    // The main window shows the last one's result.
                    string last = ((TextBox)typeof(MainForm).GetField("textBox_name", Private).GetValue(form)).Text;
                    Assert.Contains(last, expected);
                });
            }
        }

        /// <summary>
        /// Project backup as the main window opens it: the task's OTB image is clicked in the
        /// list, then Back.
        /// </summary>
        void ToggleInList(MainForm form, string name)
        {
            System.Windows.Forms.Timer click = new System.Windows.Forms.Timer { Interval = 200 };
            click.Tick += delegate
            {
                TaskBackupForm list = Application.OpenForms.OfType<TaskBackupForm>().FirstOrDefault();
                DataGridView grid = list == null ? null : (DataGridView)typeof(TaskBackupForm).GetField("taskList", Private).GetValue(list);
                if (grid == null || grid.RowCount != 2)
                    return;
                click.Stop();
                int row = grid.Rows.Cast<DataGridViewRow>().First(r => ((string)r.Cells[1].Value).StartsWith(prefix + name + "\n")).Index;
                grid.Rows[row].Selected = true;
                typeof(TaskBackupForm).GetMethod("taskList_CellContentClick", Private).Invoke(list, new object[] { grid, new DataGridViewCellEventArgs(0, row) });
                list.Close();
            };
            click.Start();
            typeof(MainForm).GetMethod("backup_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
            click.Dispose();
        }

        [Fact]
        public void TurningATasksOneTouchOffOrOnInTheListCountsFromTheNextPress()
        {
            MakeTask("A", true);
            MakeTask("B", true);
            closer.Start();
            File.WriteAllText(state, "asmedia up");
            WithMainForm((form, queue) =>
            {
                int runs = 0;
                foreach (string[] expected in new[] { new[] { prefix + "A" }, new[] { prefix + "A", prefix + "B" } })
                {
                    ToggleInList(form, "B");
                    File.WriteAllText(state, "asmedia down");
                    Pump(() => false, 2);
                    File.WriteAllText(state, "asmedia up");
                    runs += expected.Length;
                    Pump(() => left.Count != 0 || Results().Length == runs && queue.taskPool.Count == 0, 30);
                    Pump(() => false, 1);
                    Assert.Empty(left);
                    Assert.Equal(runs, Results().Length);
                    Assert.Equal(expected.Length, Results().Distinct().Count());
                }
            });
        }
    }
}
