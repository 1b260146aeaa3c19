/*
 * Lists the scheduled tasks whose creator matches in a borderless, draggable window, and pairs
 * each one with an encrypted, comma-separated info file in the Task Info folder and with result
 * INI files in the Backup Info folder. A one-shot timer started on Load shows the controls and
 * fills the grid. The Backup and Restore buttons rebuild the grid columns and rescan. Selecting a
 * row decrypts that task's file to fill the info panel and two read-only boxes. taskPool, taskID
 * and the grid rows are appended together in scanTaskPool and removed together on delete, so one
 * selected row index picks all three. Backups start from the action button or from the task queue
 * through backupEvent, and every child dialog hides this form until it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using TaskScheduler;

namespace PrilaNor._0
{
    /// <summary>
    /// Window for backing up and restoring scheduled tasks, driven by the Windows Task Scheduler
    /// wrapper in sched and the shared TaskQueue passed in.
    /// </summary>
    public class TaskBackupForm : Form
    {
        /// <summary>
        /// Panel of type 3 that draws task details from its infoValues list and reports where the
        /// schedule and target text boxes should sit.
        /// </summary>
        PictureBoxClass info = new PictureBoxClass();
        PictureBoxClass backup = new PictureBoxClass();
        PictureBoxClass restore = new PictureBoxClass();
        PictureBoxClass deleteTask = new PictureBoxClass();
        PictureBoxClass modifyTask = new PictureBoxClass();
        PictureBoxClass newTask = new PictureBoxClass();
        /// <summary>
        /// Back button, which closes the form.
        /// </summary>
        PictureBoxClass pictureBox_back = new PictureBoxClass();
        /// <summary>
        /// Action button labelled Start. It runs a backup in backup mode or opens the restore
        /// dialog in restore mode.
        /// </summary>
        PictureBoxClass pictureBox_action = new PictureBoxClass();
        DataGridView taskList = new DataGridView();
        /// <summary>
        /// Selects the mode. In backup mode, column 0 of the grid is the OTB image column, and that
        /// column can only be toggled while this is true.
        /// </summary>
        private bool isBackup = true;
        /// <summary>
        /// Task Scheduler connection used to enumerate tasks in scanTaskPool and to delete them in
        /// deleteTask_Click.
        /// </summary>
        Scheduler sched = new Scheduler();
        /// <summary>
        /// Scheduler tasks shown in the grid, in row order, so taskPool[i] belongs to taskList row
        /// i.
        /// </summary>
        List<Task> taskPool = new List<Task>();
        /// <summary>
        /// Task IDs read from field 8 of each info file, in the same order as taskPool.
        /// </summary>
        List<string> taskID = new List<string>();
        /// <summary>
        /// Result INI paths for one task ID, refilled by scanTaskResult and read by its callers
        /// right after each call.
        /// </summary>
        List<string> taskFiles = new List<string>();
        /// <summary>
        /// 100 ms one-shot timer that moves the backup started by backupEvent out of the caller and
        /// onto a later tick.
        /// </summary>
        Timer backupTimer = new Timer();
        #region Form Initialize...
        /// <summary>
        /// GetWindowLong index for the window style, plus the caption and sizing-frame style bits
        /// that the constructor removes.
        /// </summary>
        private const int GWL_STYLE = (-16);
        private const uint WS_CAPTION = 0xc00000;
        private const uint WS_THICKFRAME = 0x00040000;

        /// <summary>
        /// Win32 style getter and setter, used once in the constructor on this form's handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        /// <summary>
        /// Disposes the designer components container, which owns timer1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The info picture box and both text boxes start hidden, and timer1_Tick
        /// later reveals pictureBox_info.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskBackupForm));
            this.pictureBox_info = new System.Windows.Forms.PictureBox();
            this.textBox_schedule = new System.Windows.Forms.TextBox();
            this.textBox_target = new System.Windows.Forms.TextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox_info
            // 
            this.pictureBox_info.Image = global::PrilaNor._0.Properties.Resources.frame_c3;
            this.pictureBox_info.Location = new System.Drawing.Point(53, 135);
            this.pictureBox_info.Name = "pictureBox_info";
            this.pictureBox_info.Size = new System.Drawing.Size(694, 359);
            this.pictureBox_info.TabIndex = 7;
            this.pictureBox_info.TabStop = false;
            this.pictureBox_info.Visible = false;
            // 
            // textBox_schedule
            // 
            this.textBox_schedule.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_schedule.Location = new System.Drawing.Point(69, 510);
            this.textBox_schedule.Name = "textBox_schedule";
            this.textBox_schedule.ReadOnly = true;
            this.textBox_schedule.Size = new System.Drawing.Size(100, 22);
            this.textBox_schedule.TabIndex = 8;
            this.textBox_schedule.Visible = false;
            // 
            // textBox_target
            // 
            this.textBox_target.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_target.Location = new System.Drawing.Point(188, 510);
            this.textBox_target.Name = "textBox_target";
            this.textBox_target.ReadOnly = true;
            this.textBox_target.Size = new System.Drawing.Size(100, 22);
            this.textBox_target.TabIndex = 9;
            this.textBox_target.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // TaskBackupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::PrilaNor._0.Properties.Resources.main_screen;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.textBox_target);
            this.Controls.Add(this.textBox_schedule);
            this.Controls.Add(this.pictureBox_info);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaskBackupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TaskBackupForm";
            this.Load += new System.EventHandler(this.TaskBackupForm_Load);
            this.Shown += new System.EventHandler(this.TaskBackupForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Builds every custom control in code. The language object sets label text and some
        /// offsets, and the task queue is kept for the backup and refresh calls.
        /// </summary>
        public TaskBackupForm(Language languageLibrary, TaskQueue taskLibrary)
        {
            InitializeComponent();
            languageBase = languageLibrary;
            taskQueue = taskLibrary;
            // Reading Handle creates the window handle here, so the style change applies at once.
            uint style = (uint)GetWindowLong(Handle, GWL_STYLE);
            // Clears the caption and thick-frame bits. 0xFFFFFFFF minus 0x00C40000 gives the mask
            // 0xFF3BFFFF, which leaves every other style bit as it was.
            style = style & (0xFFFFFFFF - (WS_CAPTION | WS_THICKFRAME));
            SetWindowLong(Handle, GWL_STYLE, style);
            Size = new Size(800, 600);
            pictureBox_info.Location = new Point(53, 135);
            pictureBox_info.Size = new Size(694, 359);
            pictureBox_info.BackColor = Color.Transparent;
            //---------------------------- left ----------------------
            backup.Click += new EventHandler(backup_Click);
            // With language code 4, the Backup and Restore buttons sit 8 pixels higher (y 37
            // instead of 45).
            if (languageBase.language == 4)
                backup.Location = new Point(500, 37);
            else
                backup.Location = new Point(500, 45);
            backup.Size = new Size(120, 90);
            backup.Image = Properties.Resources.icon_backup;
            backup.text = languageBase.ReadString("Backup", true);
            backup.fontName = "Verdana";
            backup.fontSize = 10;
            backup.type = 0;
            // Black brushes mark the selected mode button. Backup starts selected, matching the
            // look that backup_Click sets.
            backup.bMoveIn = new SolidBrush(Color.Black);
            backup.bMoveOut = new SolidBrush(Color.Black);
            backup.Visible = false;
            Controls.Add(backup);

            restore.Click += new EventHandler(restore_Click);
            if (languageLibrary.language == 4)
                restore.Location = new Point(650, 37);
            else
                restore.Location = new Point(650, 45);
            restore.Size = new Size(120, 90);
            restore.Image = Properties.Resources.icon_restore;
            restore.text = languageBase.ReadString("Restore", true);
            restore.fontName = "Verdana";
            restore.fontSize = 10;
            restore.type = 0;
            restore.Visible = false;
            Controls.Add(restore);

            // The modify, delete and new buttons live inside pictureBox_info along its bottom
            // edge, 40 pixels apart. Restore mode hides them.
            modifyTask.Click += new EventHandler(modifyTask_Click);
            modifyTask.Location = new Point(240, 315);
            modifyTask.InitialImage = Properties.Resources.icon_modify;
            modifyTask.Image = Properties.Resources.icon_modify1;
            modifyTask.type = 1;
            pictureBox_info.Controls.Add(modifyTask);

            deleteTask.Click += new EventHandler(deleteTask_Click);
            deleteTask.Location = new Point(280, 315);
            deleteTask.InitialImage = Properties.Resources.icon_delete;
            deleteTask.Image = Properties.Resources.icon_delete1;
            deleteTask.type = 1;
            pictureBox_info.Controls.Add(deleteTask);

            newTask.Click += new EventHandler(newTask_Click);
            newTask.Location = new Point(320, 315);
            newTask.InitialImage = Properties.Resources.icon_new;
            newTask.Image = Properties.Resources.icon_new1;
            newTask.type = 1;
            pictureBox_info.Controls.Add(newTask);

            // info
            info.Location = new Point(3, 10);
            // The info panel takes the left part of pictureBox_info, and the grid starts to its
            // right at x 236.
            info.Size = new Size(205, 340);
            info.type = 3;
            info.fontName = "Verdana";
            if (languageBase.language == 4)
                info.fontSize = 8;
            else
                info.fontSize = 9;
            pictureBox_info.Controls.Add(info);
            // The panel is given the language object to localize its own labels.
            info.languageBase = languageBase;
            // The two text boxes are children of info, so the rectangles that info returns in
            // setupTaskInfo position them inside the panel.
            info.Controls.Add(textBox_schedule);
            info.Controls.Add(textBox_target);
            // right
            taskList.Location = new Point(236, 6);
            taskList.Size = new Size(452, 300);
            // Columns are built by hand in setupBackupForm and setupRestoreForm each time the mode
            // changes.
            taskList.AutoGenerateColumns = false;
            taskList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            taskList.AllowUserToAddRows = false;
            taskList.AllowUserToResizeRows = false;
            // Single row selection, because every handler reads only SelectedRows[0].
            taskList.MultiSelect = false;
            taskList.BorderStyle = BorderStyle.FixedSingle;
            // Wrapping lets the multi-line Information cell, made of name, last backup date and
            // comment joined by '\n', show all its lines within the 100-pixel minimum row height.
            taskList.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            taskList.DefaultCellStyle.Font = new Font("Verdana", 9);
            taskList.RowHeadersVisible = false;
            taskList.BackgroundColor = Color.White;
            taskList.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            taskList.ColumnHeadersDefaultCellStyle.Font = new Font("Verdana", 9);
            taskList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            taskList.CellBorderStyle = DataGridViewCellBorderStyle.None;
            taskList.SelectionChanged +=new EventHandler(taskList_SelectionChanged);
            taskList.CellContentClick +=new DataGridViewCellEventHandler(taskList_CellContentClick);
            pictureBox_info.Controls.Add(taskList);

            // A short delay, so that backupEvent returns before ShowDialog blocks in
            // backupTimer_Tick.
            backupTimer.Interval = 100;
            backupTimer.Tick += new EventHandler(backupTimer_Tick);

            pictureBox_back.Click += new EventHandler(pictureBox_back_Click);
            pictureBox_back.Location = new Point(630,505);
            pictureBox_back.text = languageBase.ReadString("Back", true);
            pictureBox_back.fontName = "Verdana";
            pictureBox_back.fontSize = 9;
            pictureBox_back.InitialImage = Properties.Resources.button2_1;
            pictureBox_back.Image = Properties.Resources.button2;
            pictureBox_back.type = 7;
            pictureBox_back.Visible = false;
            Controls.Add(pictureBox_back);

            pictureBox_action.Click += new EventHandler(pictureBox_action_Click);
            pictureBox_action.Location = new Point(470, 505);
            pictureBox_action.text = languageBase.ReadString("Start", true);
            pictureBox_action.fontName = "Verdana";
            pictureBox_action.fontSize = 9;
            pictureBox_action.InitialImage = Properties.Resources.button2_1;
            pictureBox_action.Image = Properties.Resources.button2;
            pictureBox_action.type = 7;
            pictureBox_action.Visible = false;
            Controls.Add(pictureBox_action);
        }

        /// <summary>
        /// Toggles the OTB flag of the selected task when its image cell is clicked in backup mode.
        /// The handler decrypts the task's info file, flips field 3, re-encrypts the whole record,
        /// swaps the cell image and notifies the task queue.
        /// </summary>
        void taskList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (isBackup && e.ColumnIndex == 0)
            {
                // The selected row index picks the task, using the row-to-taskPool alignment.
                int index = taskList.SelectedRows[0].Index;
                Task currentTask = taskPool[index];

                try
                {
                    string fileName = Path.Combine(Application.StartupPath, "Task Info\\" + currentTask.Name + ".bin");
                    if (File.Exists(fileName))
                    {
                        bool change = false;
                        string content = "";
                        using (FileStream fileReader = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                        {
                            byte[] outputContent = null;
                            if (PublicLibrary.decryptionTaskInfo(fileReader, ref outputContent))
                            {
                                string strContent = Encoding.Unicode.GetString(outputContent);
                                string[] fields = strContent.Split(',');
                                // The value "NO" becomes "YES", and any other value, including
                                // "YES", becomes "NO".
                                fields[3] = fields[3] == "NO" ? "YES" : "NO";  // only for change OTB buttone
                                // change records the new state and picks the OTB_Yes or OTB_No
                                // image at the end.
                                change = fields[3] == "YES";
                                content = fields[0];
                                // Rejoins the fields with commas. For example, a,b,c,NO,e becomes
                                // a,b,c,YES,e, and every other field is left unchanged.
                                for (int i = 1; i < fields.Length; i++)
                                {
                                    content = content + "," + fields[i];
                                }
                            }
                        }
                        // Encodes as UTF-16 (Encoding.Unicode), the same encoding used to decode
                        // the file.
                        byte[] data = Encoding.Unicode.GetBytes(content);
                        // File.Create truncates the existing file before the encrypted data is
                        // written.
                        using (FileStream toStream = File.Create(fileName))
                        {
                            SharpAESCrypt crypt = new SharpAESCrypt("TASK_INFO_PASSWORD_PLACEHOLDER",
                                toStream, OperationMode.Encrypt, false);
                            crypt.Write(data, 0, data.Length);
                            // FlushFinalBlock writes the last encrypted block before the using
                            // block closes the stream.
                            crypt.FlushFinalBlock();
                        }
                        taskList.Rows[index].Cells[0].Value = change ? Properties.Resources.OTB_Yes : Properties.Resources.OTB_No;
                        // The other handlers also call checkTaskContent after changing a task or
                        // its file.
                        taskQueue.checkTaskContent();
                    }
                }
                catch
                {
                }
            }
        }

        void taskList_SelectionChanged(object sender, EventArgs e)
        {
            // Selection can change while rows are added, removed or cleared. Nothing is shown until
            // a row is selected and the pool holds its task.
            if (taskList.SelectedRows.Count == 0 || taskList.SelectedRows[0].Index >= taskPool.Count)
                return;
            // Redraws the info panel and text boxes for the new row.
            setupTaskInfo();
        }

        // info panel
        private void setupTaskInfo()
        {
            // Both boxes are hidden first, so they stay hidden when the info file is missing or
            // can't be decoded.
            textBox_schedule.Visible = false;
            textBox_target.Visible = false;
            // No rows means no selection, so SelectedRows[0] would not exist.
            if (taskList.RowCount == 0)
                return;
            int index = taskList.SelectedRows[0].Index;
            Task currentTask = taskPool[index];

            try
            {
                string fileName = Path.Combine(Application.StartupPath, "Task Info\\" + currentTask.Name + ".bin");
                if (File.Exists(fileName))
                {
                    using (FileStream fileReader = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        List<string> information = new List<string>();
                        try
                        {
                            byte[] outputContent = null;
                            if (PublicLibrary.decryptionTaskInfo(fileReader, ref outputContent))
                            {
                                string schedule = "";
                                string contentString = Encoding.Unicode.GetString(outputContent);
                                // Field use here: 2 (tested for non-empty), 4, 5 (the target), 6
                                // and 7.
                                string[] fields = contentString.Split(',');

                                // info reads this list through infoValues in this order: fields 6 and
                                // 7, whether field 2 is non-empty, field 4, then the trigger type
                                // name.
                                information.Add(fields[6]);
                                information.Add(fields[7]);
                                // An empty field 2 is shown as NO, and any other text as YES.
                                if (fields[2].Length != 0)
                                    information.Add("YES");
                                else
                                    information.Add("NO");
                                information.Add(fields[4]);
                                // trigger type
                                if (currentTask.Triggers.Count < 1)
                                    information.Add(languageBase.ReadString("NoneTrigger",true));
                                else
                                {
                                    // The type of the first trigger sets the label and schedule
                                    // text.
                                    Trigger trigger = currentTask.Triggers[0];
                                    if (trigger is DailyTrigger)
                                    {
                                        information.Add(languageBase.ReadString("DailyTrigger",true));
                                        // A fixed calendar date only carries the hour and minute.
                                        // The en-US "hh:mm tt" format gives, for example, hour 14
                                        // and minute 5 as "(02:05 PM)".
                                        DateTime startTime = new DateTime(2013, 11, 15, (trigger as DailyTrigger).StartHour, (trigger as DailyTrigger).StartMinute, 0);
                                        schedule = string.Format("({0})", startTime.ToString("hh:mm tt", new System.Globalization.CultureInfo("en-US")));
                                    }
                                    else if (trigger is WeeklyTrigger)
                                    {
                                        information.Add(languageBase.ReadString("WeeklyTrigger",true));
                                        DateTime startTime = new DateTime(2013, 11, 15, (trigger as WeeklyTrigger).StartHour, (trigger as WeeklyTrigger).StartMinute, 0);
                                        schedule = string.Format("({0})", startTime.ToString("hh:mm tt", new System.Globalization.CultureInfo("en-US")));
                                        int dayCount = 0;
                                        // Walks every trigger as a WeeklyTrigger and appends the
                                        // localized name of each one's WeekDays. The first is
                                        // added after a space and the rest after commas, giving
                                        // for example "(08:00 AM) Monday,Friday".
                                        foreach (WeeklyTrigger week in currentTask.Triggers)
                                        {
                                            schedule += dayCount++ == 0 ? " " : ",";
                                            schedule += languageBase.ReadString(week.WeekDays.ToString(),true);
                                        }
                                    }
                                    else if (trigger is MonthlyTrigger)
                                    {
                                        information.Add(languageBase.ReadString("MonthlyTrigger",true));
                                        DateTime startTime = new DateTime(2013, 11, 15, (trigger as MonthlyTrigger).StartHour, (trigger as MonthlyTrigger).StartMinute, 0);
                                        schedule = string.Format("({0})", startTime.ToString("hh:mm tt", new System.Globalization.CultureInfo("en-US")));
                                        // Only non-zero entries of Days are listed. For example,
                                        // {1, 15, 0} adds " 1,15" after the time.
                                        int[] days = (trigger as MonthlyTrigger).Days;
                                        int dayCount = 0;
                                        for (int i = 0; i < days.Length; i++)
                                        {
                                            if (days[i] != 0)
                                            {
                                                schedule += dayCount++ == 0 ? " " : ",";
                                                schedule += days[i];
                                            }
                                        }
                                    }
                                    else
                                        information.Add("");
                                }
                                // The panel gets its own copy of the list, and Refresh redraws it
                                // right away.
                                info.infoValues = new List<string>(information);
                                info.Refresh();
                                // setup schedule and target textbox
                                Rectangle rect = new Rectangle();
                                // info fills rect with the spot for the schedule box, and the box
                                // keeps its own height.
                                info.getScheduleBoxInfo(ref rect);
                                textBox_schedule.Location = new Point(rect.Left, rect.Top);
                                textBox_schedule.Size = new Size(rect.Width, textBox_schedule.Size.Height);
                                textBox_schedule.Visible = true;
                                textBox_schedule.Text = schedule;

                                info.getTargetBoxInfo(ref rect);
                                textBox_target.Location = new Point(rect.Left, rect.Top);
                                // Both boxes use the schedule box's height.
                                textBox_target.Size = new Size(rect.Width, textBox_schedule.Size.Height);
                                textBox_target.Visible = true;
                                textBox_target.Text = fields[5];
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors while parsing or formatting are shown as the full exception
                            // text, while errors from opening the file are caught by the outer
                            // catch and dropped.
                            MessageBox.Show(ex.ToString());
                            information.Add(" ");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        #region Windows API....
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);
        private const int TVIF_STATE = 0x8;
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TV_FIRST = 0x1100;
        private const int TVM_SETITEM = TV_FIRST + 63;
        private const int CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// Sequential layout with fixed 260- and 80-character inline strings, matching the native
        /// SHFILEINFO structure used by SHGetFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;  //Use FileAttributes class
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }
        // SHGetFileInfo Constants
        private const uint SHGFI_ICON = 0x000000100; // get icon
        private const uint SHGFI_LARGEICON = 0x000000000; // get large icon
        private const uint SHGFI_SMALLICON = 0x000000001; // get small icon
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;// use passed dwFileAttribute
        private const uint SHGFI_TYPENAME = 0x000000400;// get type name
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        #endregion
        /// <summary>
        /// Adds the drop-shadow class style each time the window handle is created, giving the
        /// borderless window a shadow.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        /// <summary>
        /// Layout of a WM_COPYDATA payload. lpData is marshalled as an ANSI string pointer, and
        /// WndProc reads it as the task to add.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox_info;
        private TextBox textBox_schedule;
        private TextBox textBox_target;
        private Timer timer1;
        /// <summary>
        /// Screen position set by the caller before showing, and applied in TaskBackupForm_Load.
        /// </summary>
        public Point startPos;
        private Language languageBase;
        private TaskQueue taskQueue;
        /// <summary>
        /// Name handed over by backupEvent and read in backupTimer_Tick to find the task's info
        /// file.
        /// </summary>
        private string backupTaskName;

        /// <summary>
        /// Handles two messages itself. WM_COPYDATA passes another process's string to
        /// taskQueue.addTask. WM_NCHITTEST reports client-area hits as caption hits, so dragging
        /// anywhere on the client moves the captionless window.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case (int)PublicLibrary.Wm.WM_COPYDATA:
                    COPYDATASTRUCT copyData = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                    taskQueue.addTask(copyData.lpData);
                    break;
                case (int)PublicLibrary.Wm.WM_NCHITTEST:
                    // The default hit test runs first, so only hits it classifies as client area
                    // are converted.
                    this.DefWndProc(ref m);
                    if (m.Result.ToInt32() == (int)PublicLibrary.HitTest.HTCLIENT)
                        m.Result = new IntPtr((int)PublicLibrary.HitTest.HTCAPTION);
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Backup mode uses three columns: the OTB image (50), Information (300) and Status (100).
        /// That is 450 pixels in the 452-wide grid.
        /// </summary>
        private void setupBackupForm()
        {
            isBackup = true;
            taskList.Columns.Clear();

            taskList.Columns.Add(new DataGridViewImageColumn { HeaderText = "OTB", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.None, Resizable = DataGridViewTriState.False, Width = 50});
            taskList.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = languageBase.ReadString("Information",true), AutoSizeMode = DataGridViewAutoSizeColumnMode.None, Resizable = DataGridViewTriState.False, SortMode = DataGridViewColumnSortMode.NotSortable, ReadOnly = true, Width = 300 });
            taskList.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = languageBase.ReadString("Status",true), AutoSizeMode = DataGridViewAutoSizeColumnMode.None, Resizable = DataGridViewTriState.False, SortMode = DataGridViewColumnSortMode.NotSortable, ReadOnly = true, Width = 100 });
            // DoEvents processes pending messages, such as repaints for the new columns, before
            // the scan fills the rows.
            Application.DoEvents();
            scanTaskPool();
        }
        /// <summary>
        /// Restore mode drops the OTB column, so Information is column 0 (350 wide) and Status is
        /// column 1 (100 wide).
        /// </summary>
        private void setupRestoreForm()
        {
            isBackup = false;
            taskList.Columns.Clear();
            taskList.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = languageBase.ReadString("Information",true), AutoSizeMode = DataGridViewAutoSizeColumnMode.None, Resizable = DataGridViewTriState.False, SortMode = DataGridViewColumnSortMode.NotSortable, ReadOnly = true, Width = 350 });
            taskList.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = languageBase.ReadString("Status",true), AutoSizeMode = DataGridViewAutoSizeColumnMode.None, Resizable = DataGridViewTriState.False, SortMode = DataGridViewColumnSortMode.NotSortable, ReadOnly = true, Width = 100 });
            Application.DoEvents();
            scanTaskPool();
        }
        /// <summary>
        /// Adds one grid row per matching scheduler task that has a readable info file, and deletes
        /// every file in Task Info that no such task claims. It clears taskID only, so callers
        /// clear taskList rows and taskPool first to avoid duplicate entries.
        /// </summary>
        private void scanTaskPool()
        {
            taskID.Clear();
            // get current  unknow file
            string[] filePool = Directory.GetFiles(Path.Combine(Application.StartupPath, "Task Info"));
            List<string> files = new List<string>(filePool);
            // Each claimed file is removed from files, so what remains after the loop is
            // unclaimed. For example, with A.bin, B.bin and old.bin present and tasks A and B
            // matching, old.bin is deleted.
            foreach (Task task in sched.Tasks)
            {
                // Only scheduler tasks whose Creator is exactly "VelleNor" belong to this window.
                if (task.Creator.Equals("VelleNor"))
                {
                    // Built from the same combined folder path as the Directory.GetFiles results,
                    // so the exact string comparison below can match.
                    string fileName = Path.Combine(Application.StartupPath, "Task Info", task.Name + ".bin");
                    // check information
                    bool hasRecord = false;
                    for (int i = 0; i < files.Count; i++)
                    {
                        if (files[i] == fileName)
                        {
                            files.RemoveAt(i);
                            hasRecord = true;
                            break;
                        }
                    }
                    if (hasRecord)
                    {
                        try
                        {
                            using (FileStream fileReader = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                            {
                                byte[] outputContent = null;
                                if (PublicLibrary.decryptionTaskInfo(fileReader, ref outputContent))
                                {
                                    string contentString = Encoding.Unicode.GetString(outputContent);
                                    string[] fields = contentString.Split(',');
                                    // Field 3 is the OTB flag, and field 8 is the ID that links
                                    // the task to its result INI files.
                                    bool otb = fields[3] == "YES";
                                    taskID.Add(fields[8]);
                                    scanTaskResult(fields[8]);
                                    string result = "";
                                    string resultDate = "";
                                    // After sorting, the last result file is treated as the newest
                                    // and gives the Status text and the last backup date.
                                    if (taskFiles.Count != 0)
                                    {
                                        result = getResult(taskFiles[taskFiles.Count - 1]);
                                        resultDate = languageBase.ReadString("Last backup date", true) + " : ";
                                        resultDate += getDateTime(taskFiles[taskFiles.Count - 1]);
                                    }
                                    string Information = task.Name;
                                    if (resultDate.Length != 0)
                                        Information += '\n' + resultDate;
                                    Information += '\n' + task.Comment;
                                    // The row's shape follows the current mode: image, text and
                                    // status in backup mode, and text and status in restore mode.
                                    if (isBackup)
                                        taskList.Rows.Add(otb ? Properties.Resources.OTB_Yes : Properties.Resources.OTB_No, Information, result);
                                    else
                                        taskList.Rows.Add(Information, result);
                                    // The 100-pixel minimum height leaves room for the wrapped
                                    // name, date and comment lines.
                                    taskList.Rows[taskList.Rows.Count - 1].MinimumHeight = 100;
                                    // The task is added right after its row, which keeps taskPool
                                    // index-aligned with the grid.
                                    taskPool.Add(task);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A task whose info file can't be opened or parsed gets no row and no
                            // taskPool entry.
                            e.ToString();
                        }
                    }
                }
            }
            // delete unknow file
            if (files.Count != 0)
            {
                // Deletes any leftover file with no matching task, whatever its extension.
                for (int i = 0; i < files.Count; i++)
                {
                    File.Delete(files[i]);
                }
            }
        }

        /// <summary>
        /// Makes Backup the selected mode button (black) and gives Restore the light-blue and blue
        /// hover and normal colours. It then rebuilds the grid for backup mode and shows the task
        /// editing buttons.
        /// </summary>
        private void backup_Click(object sender, EventArgs e)
        {
            backup.bMoveIn = new SolidBrush(Color.Black);
            backup.bMoveOut = new SolidBrush(Color.Black);
            backup.Refresh();
            restore.bMoveIn = new SolidBrush(Color.FromArgb(173, 228, 251));
            restore.bMoveOut = new SolidBrush(Color.FromArgb(39, 170, 225));
            restore.Refresh();
            setupBackupForm();
            modifyTask.Visible = true;
            deleteTask.Visible = true;
            newTask.Visible = true;
        }

        /// <summary>
        /// The reverse of backup_Click. Restore mode also hides the new, modify and delete buttons,
        /// so tasks can't be edited there.
        /// </summary>
        private void restore_Click(object sender, EventArgs e)
        {
            backup.bMoveIn = new SolidBrush(Color.FromArgb(173, 228, 251));
            backup.bMoveOut = new SolidBrush(Color.FromArgb(39, 170, 225));
            backup.Refresh();
            restore.bMoveIn = new SolidBrush(Color.Black);
            restore.bMoveOut = new SolidBrush(Color.Black);
            restore.Refresh();
            setupRestoreForm();
            modifyTask.Visible = false;
            deleteTask.Visible = false;
            newTask.Visible = false;
        }
        /// <summary>
        /// Moves to the position set by the caller, then starts the one-shot timer1 that fills the
        /// window after loading.
        /// </summary>
        private void TaskBackupForm_Load(object sender, EventArgs e)
        {
            Location = startPos;
            timer1.Start();
        }

        /// <summary>
        /// Runs once: it stops itself, reveals the custom controls, loads the task list, selects
        /// row 0 if there is one and fills the info panel.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            backup.Visible = true;
            restore.Visible = true;
            pictureBox_info.Visible = true;
            pictureBox_back.Visible = true;
            pictureBox_action.Visible = true;
            scanTaskPool();
            setupBackupForm();
            if (taskList.RowCount != 0)
                taskList.Rows[0].Selected = true;
            setupTaskInfo();
        }

        /// <summary>
        /// Registers backupEvent with the task queue. The handlers that open child dialogs assign
        /// it again after each dialog closes.
        /// </summary>
        private void TaskBackupForm_Shown(object sender, EventArgs e)
        {
            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
        }

        /// <summary>
        /// Only stores the name and starts backupTimer, so the caller returns before the modal
        /// progress form opens on the timer tick.
        /// </summary>
        public void backupEvent(string taskName)
        {
            backupTaskName = taskName;
            backupTimer.Start();
        }
        private void backupTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first, so the form opens only once per backupEvent.
            backupTimer.Stop();
            ProcessForm backupProcess = new ProcessForm(languageBase, taskQueue, null, 3);
            backupProcess.taskFile = Path.Combine(Application.StartupPath, "Task Info\\" + backupTaskName + ".bin");
            backupProcess.startPos = Location;
            // The task file comes from backupTaskName, while the displayed name comes from the
            // first entry of the queue. removeFirstTask below drops that entry after the dialog
            // closes.
            backupProcess.taskName = taskQueue.taskPool[0];
            backupProcess.autoClose = true;
            // This form stays hidden while the modal progress form runs. It then takes over that
            // form's final position, so the window appears where the user left the dialog.
            this.Visible = false;
            backupProcess.ShowDialog();
            this.Visible = true;
            Location = backupProcess.Location;
            taskQueue.removeFirstTask();
            taskQueue.clearTaskStatus();
        }

        /// <summary>
        /// Reads the Fail key from a result INI. The exact string "0" means Finished, and any other
        /// value means Failed.
        /// </summary>
        private string getResult(string fileName)
        {
            string result = "";
            IniFileReader readTarget = new IniFileReader(fileName);
            string sectionName = "SP Widget backup info";
            string fail = readTarget.GetString(sectionName, "Fail");
            if (fail == "0")
                result = languageBase.ReadString("Finished", true);
            else
                result = languageBase.ReadString("Failed", true);
            return result;
        }
        /// <summary>
        /// Turns a result file name like D_HH-MM-SS.ext into readable text. For example,
        /// D_14-05-09.ini gives "D 02-05-09 PM" and D_09-30-00.ini gives "D 09-30-00 AM". A name
        /// that doesn't fit the pattern is returned without its last four characters.
        /// </summary>
        private string getDateTime(string fileName)
        {
            string result = "";
            string name = Path.GetFileName(fileName);
            result = name.Substring(0, name.Length - 4);
            string[] date = result.Split('_');
            if (date.Length == 2)
            {
                string[] time = date[1].Split('-');
                if (time.Length == 3)
                {
                    int hour = Convert.ToInt16(time[0]);
                    if (hour >= 12)
                    {
                        // {1:00} pads the 12-hour value to two digits, so hour 12 shows as 00 PM
                        // and hour 13 as 01 PM.
                        result = string.Format("{0} {1:00}-{2}-{3} PM", date[0], hour-12, time[1], time[2]);
                    }
                    else
                    {
                        result = string.Format("{0} {1}-{2}-{3} AM", date[0], time[0], time[1], time[2]);
                    }
                }
            }
            return result;
        }

        private void newTask_Click(object sender, EventArgs e)
        {
            // Passing null as the task makes BackupTask create a new task. This form hides until
            // that dialog closes.
            BackupTask saveTask = new BackupTask(languageBase, taskQueue, sched, null);
            saveTask.startPos = Location;
            this.Visible = false;
            saveTask.ShowDialog();
            this.Visible = true; 
            Location = saveTask.Location;
            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
            // scanTaskPool appends, so rows and taskPool are cleared first to rebuild the list
            // from scratch.
            taskList.Rows.Clear();
            taskPool.Clear();
            scanTaskPool();
            taskQueue.checkTaskContent();
            setupTaskInfo();
            ActiveControl = null; // clear the focus in order to solve EnabledChange problem
        }

        /// <summary>
        /// After a Yes confirmation, removes the selected task everywhere: the top info file if it
        /// names this task, every result INI for its ID (after collecting their Target values for
        /// DialogDelete), its info file, its scheduler entry, and its entries in all three parallel
        /// lists.
        /// </summary>
        private void deleteTask_Click(object sender, EventArgs e)
        {
            if (taskList.SelectedRows.Count == 0)
                return;
            DialogResult confirm = MessageBox.Show(this, languageBase.ReadString("Confirm Delete",true) + " ? (Y/N)", languageBase.ReadString("Notice",true),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (confirm == DialogResult.Yes)
            {
                int index = taskList.SelectedRows[0].Index;
                string taskName = taskPool[index].Name;
                string fileName = Path.Combine(Application.StartupPath, "Task Info\\" + taskName + ".bin");
                try
                {
                    // delete top file if it is current task
                    string path = Path.Combine(Application.StartupPath, "Backup Info\\topInfo.txt");
                    if (File.Exists(path))
                    {
                        IniFileReader settingReader = new IniFileReader(path);
                        string settingName = settingReader.GetString("SP Widget backup info", "Name");
                        if (settingName == taskName)
                            File.Delete(path);
                    }
                    // delete backup files & storage files
                    scanTaskResult(taskID[index]);
                    if (taskFiles.Count != 0)
                    {
                        List<string> storageTargets= new List<string>() ;
                        for (int i = 0; i < taskFiles.Count; i++)
                        {
                            IniFileReader readTarget = new IniFileReader(taskFiles[i]);
                            string sectionName = "SP Widget backup info";
                            string target = readTarget.GetString(sectionName, "Target");
                            if (target != "")
                                storageTargets.Add(target);
                            // Each result INI is deleted after its Target is read. An empty Target
                            // adds nothing to the list.
                            File.Delete(taskFiles[i]);
                        }
                        // delete storage file
                        DialogDelete deleteDialog = new DialogDelete(languageBase, null, "",1, storageTargets);
                        // Centers the delete dialog over this form.
                        deleteDialog.startPos = new Point(Location.X + (Size.Width - deleteDialog.Size.Width) / 2,
                            Location.Y + (Size.Height - deleteDialog.Height) / 2);
                        deleteDialog.ShowDialog();
                        deleteDialog.Dispose();
                        deleteDialog = null;
                    }
                    // delete task 
                    File.Delete(fileName);
                    // Deletes the scheduler task by name, then removes the same index from
                    // taskPool, taskID and the grid, in that order, to keep them aligned.
                    sched.Tasks.Delete(taskPool[index].Name);
                    taskPool.RemoveAt(index);
                    taskID.RemoveAt(index);
                    taskList.Rows.RemoveAt(index);

                    // refresh triggers
                    taskQueue.checkTaskContent();
                    if (taskList.RowCount != 0)
                        taskList.Rows[index > 0 ? index - 1 : 0].Selected = true;
                    else {
                        textBox_schedule.Text = "";
                        textBox_target.Text = "";
                        // With no rows left, clearing infoValues empties the info panel.
                        info.infoValues = null;
                        info.Refresh();
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
                ActiveControl = null; // clear the focus in order to solve EnabledChange problem
            }
        }

        /// <summary>
        /// Opens BackupTask on the selected task and takes its edited task back when isChange is
        /// set. It updates the row from the info file, then clears and rescans the whole list.
        /// </summary>
        private void modifyTask_Click(object sender, EventArgs e)
        {
            if (taskList.SelectedRows.Count == 0)
                return;
            int index = taskList.SelectedRows[0].Index;
            // A non-null task makes BackupTask edit that task instead of creating one.
            BackupTask saveTask = new BackupTask(languageBase, taskQueue, sched, taskPool[index]);
            saveTask.startPos = Location;
            this.Visible = false;
            saveTask.ShowDialog();
            this.Visible = true;
            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
            Location = saveTask.Location;
            if (saveTask.isChange)
                taskPool[index] = saveTask.task;
            Task task = taskPool[index];
            string fileName = Path.Combine(Application.StartupPath, "Task Info\\" + task.Name + ".bin");
            if (File.Exists(fileName))
            {
                try
                {
                    using (FileStream fileReader = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        byte[] outputContent = null;
                        if (PublicLibrary.decryptionTaskInfo(fileReader, ref outputContent))
                        {
                            string contentString = Encoding.Unicode.GetString(outputContent);
                            string[] fields = contentString.Split(',');
                            bool otb = fields[3] == "YES";
                            scanTaskResult(fields[8]);
                            string resultDate = "";
                            if (taskFiles.Count != 0)
                            {
                                getResult(taskFiles[taskFiles.Count - 1]);
                                resultDate = languageBase.ReadString("Last backup date", true) + " : ";
                                resultDate += getDateTime(taskFiles[taskFiles.Count - 1]);
                            }
                            string Information = task.Name;
                            if (resultDate.Length != 0)
                                Information += '\n' + resultDate;
                            taskList.Rows[index].Cells[0].Value = otb ? Properties.Resources.OTB_Yes : Properties.Resources.OTB_No;
                            taskList.Rows[index].Cells[1].Value = Information;
                        }
                    }
                    // refresh triggers
                    taskQueue.checkTaskContent();
                    // The rows updated above are replaced by a full rescan that rebuilds taskPool
                    // and the grid from the scheduler.
                    taskList.Rows.Clear();
                    taskPool.Clear();
                    scanTaskPool();
                    
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
                ActiveControl = null; // clear the focus in order to solve EnabledChange problem
            }
            // Runs even when the info file is missing, so the panel follows the current selection.
            setupTaskInfo();
        }

        private void pictureBox_back_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Collects the .ini files in Backup Info whose ID key equals ID, sorted by path. The
        /// extension test is case-sensitive, and taskFiles is cleared first, so an ID with no
        /// matches leaves it empty.
        /// </summary>
        private void scanTaskResult(string ID)
        {       
            string path = Path.Combine(Application.StartupPath, "Backup Info");
            string[] files = Directory.GetFiles(path);
            taskFiles.Clear();
            for (int i = 0; i < files.Length; i++)
            {
                if (Path.GetExtension(files[i]) == ".ini")
                {
                    IniFileReader readTarget = new IniFileReader(files[i]);
                    string sectionName = "SP Widget backup info";
                    string targetID = readTarget.GetString(sectionName, "ID");
                    if (targetID == ID)
                    {
                        taskFiles.Add(files[i]);
                    }
                }
            }
            // Default string sort. Callers treat the last entry as the most recent result.
            taskFiles.Sort();
        }

        /// <summary>
        /// In backup mode, asks taskQueue.setTaskStatus first and stops without clearing status if
        /// it returns false. After a Yes, it runs the progress form and refreshes the row from the
        /// info file and the newest result. In restore mode, it opens RestoreTask for the selected
        /// task. Both modes reach clearTaskStatus at the end, including when the user answers No.
        /// </summary>
        private void pictureBox_action_Click(object sender, EventArgs e)
        {
            if (taskList.SelectedRows.Count == 0)
                return;
            if (isBackup)
            {
                if(!taskQueue.setTaskStatus())
                    return;
                if (DialogResult.Yes == MessageBox.Show(languageBase.ReadString("Start to backup?",true) + " (Y/N)", languageBase.ReadString("Notice",true), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    int index = taskList.SelectedRows[0].Index;
                    ProcessForm backupProcess = new ProcessForm(languageBase, taskQueue, null, 3);
                    // Here the task file and the displayed name both come from the selected row,
                    // unlike backupTimer_Tick, which takes the name from the queue.
                    backupProcess.taskFile = Path.Combine(Application.StartupPath, "Task Info\\" + taskPool[index].Name + ".bin");
                    backupProcess.taskName = taskPool[index].Name;
                    backupProcess.startPos = Location;
                    this.Visible = false;
                    backupProcess.ShowDialog();
                    this.Visible = true;
                    Location = backupProcess.Location;
                    // Re-reads the info file after the backup, so the OTB image, status and last
                    // backup date include the new result INI.
                    using (FileStream fileReader = new FileStream(Path.Combine(Application.StartupPath, "Task Info\\" + taskPool[index].Name + ".bin"), FileMode.Open, FileAccess.Read))
                    {
                        byte[] outputContent = null;
                        if (PublicLibrary.decryptionTaskInfo(fileReader, ref outputContent))
                        {
                            string contentString = Encoding.Unicode.GetString(outputContent);
                            string[] fields = contentString.Split(',');
                            bool otb = fields[3] == "YES";
                            scanTaskResult(fields[8]);
                            string resultDate = "";
                            if (taskFiles.Count != 0)
                            {
                                // Column 2 is Status in backup mode, where this branch runs.
                                taskList.Rows[index].Cells[2].Value = getResult(taskFiles[taskFiles.Count - 1]);
                                resultDate = languageBase.ReadString("Last backup date", true) + " : ";
                                resultDate += getDateTime(taskFiles[taskFiles.Count - 1]);
                            }
                            string Information = taskPool[index].Name;
                            if (resultDate.Length != 0)
                                Information += '\n' + resultDate;
                            taskList.Rows[index].Cells[0].Value = otb ? Properties.Resources.OTB_Yes : Properties.Resources.OTB_No;
                            taskList.Rows[index].Cells[1].Value = Information;
                        }
                    }
                }
            }
            else
            {
                int index = taskList.SelectedRows[0].Index;
                RestoreTask selectTask = new RestoreTask(languageBase, taskQueue, taskPool[index].Name);
                selectTask.startPos = Location;
                this.Visible = false;
                selectTask.ShowDialog();
                this.Visible = true;
                Location = selectTask.Location;
                // Registers backupEvent with the queue again after the restore dialog closes, as
                // the other dialog handlers do.
                taskQueue.backupEvent = new backupProcessFunction(backupEvent);
            }
            ActiveControl = null; // clear the focus in order to solve EnabledChange problem
            // Releases the status taken by setTaskStatus, or clears it after a restore.
            taskQueue.clearTaskStatus();
        }
    }
}
