/*
 * Shows a borderless restore screen that lists the backup points recorded for one task, and
 * restores or deletes the selected one. On Shown it decrypts the task's .bin file under Task Info
 * and takes its ninth comma-separated field as the task ID. It then lists every .ini in Backup
 * Info whose ID matches, and the restore and delete handlers later reopen that row's .ini by its
 * displayed name. Restores and queued backups both run through a modal ProcessForm, using the
 * shared TaskQueue's status flag and its first entry. WM_COPYDATA messages add tasks to that
 * queue, and the handler for queued backups is registered only after the list is filled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using AppLimit.CloudComputing.SharpBox;
using SevenZip;

namespace PrilaNor._0
{
    /// <summary>
    /// Built with the shared Language and TaskQueue and the name of the task whose backups are
    /// listed; the caller should set startPos before showing, because Load moves the form there.
    /// </summary>
    public class RestoreTask : Form
    {
        // user32.dll import
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        // shell32.dll import
        [DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }
        /// <summary>
        /// Layout of the WM_COPYDATA payload read in WndProc; lpData is marshalled as a pointer to
        /// an ANSI string, so a sender must pass ANSI text for the task name to arrive intact.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        #region Define Const
        // Windows Style
        const int GWL_STYLE = -16;
        const uint WS_CAPTION = 0xc00000;
        const uint WS_THICKFRAME = 0x40000;
        //--- end of Windows Style

        // ShellObject
        const int TVIF_STATE = 0x8;
        const int TVIS_STATEIMAGEMASK = 0xF000;
        const int TV_FIRST = 0x1100;
        const int TVM_SETITEM = TV_FIRST + 63;

        //icon
        const uint SHGFI_ICON = 0x000000100;     // get icon
        const uint SHGFI_LARGEICON = 0x000000000;    // get large icon
        const uint SHGFI_SMALLICON = 0x000000001;    // get small icon
        const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        const uint SHGFI_TYPENAME = 0x000000400;

        // File Accribute
        const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;

        /// <summary>
        /// ORed into the window class style in CreateParams so the form still casts a shadow after
        /// its caption and border are removed.
        /// </summary>
        const int CS_DROPSHADOW = 0x00020000;
        #endregion

        #region Instance Veriables
        //  window position
        public Point startPos;
        /// <summary>
        /// Task file name without extension; Shown opens "Task Info\&lt;taskName&gt;.bin" with it.
        /// </summary>
        private string taskName;
        /// <summary>
        /// Moves a queued backup onto the form's message loop; the constructor sets its Interval to
        /// 100 ms, and the Tick handler stops it so that each start gives exactly one run.
        /// </summary>
        Timer backupTimer = new Timer();

        //Library
        Language languageBase;
        TaskQueue taskQueue;
        /// <summary>
        /// Name passed to backupEvent; backupTimer_Tick reads it to build the task file path.
        /// </summary>
        string backupTaskName;

        //sharp button
        PictureBoxClass pictureBox_action = new PictureBoxClass();
        PictureBoxClass pictureBox_delete = new PictureBoxClass();
        PictureBoxClass pictureBox_back = new PictureBoxClass();
        #endregion

        public RestoreTask(Language languageLibrary, TaskQueue taskLibrary, string name)
        {
            InitializeComponent();

            // set properties
            this.languageBase = languageLibrary;
            this.taskQueue = taskLibrary;

            // un-resizable
            uint dwStyle = (uint)GetWindowLong(Handle, GWL_STYLE);
            dwStyle &= ~(WS_CAPTION | WS_THICKFRAME);
            SetWindowLong(Handle, GWL_STYLE, dwStyle);

            this.Size = new Size(800, 600);

            //pictureBox
            pictureBox_info.BackColor = Color.Transparent;
            // pictureBox_info is the framed panel, and the controls below are reparented into it,
            // so their locations are relative to its top-left corner and replace the designer's
            // form coordinates.
            pictureBox_info.Location = new Point(53, 135);
            pictureBox_info.Size = new Size(693, 359);

            taskName = name;

            this.label1.Location = new Point(9, 10);
            this.label1.Size = new Size(106, 16);
            pictureBox_info.Controls.Add(this.label1);

            this.listView1.Location = new Point(9, 35);
            this.listView1.Size = new Size(675, 143);
            pictureBox_info.Controls.Add(this.listView1);

            this.label2.Location = new Point(9, 185);
            this.label2.Size = new Size(66, 16);
            pictureBox_info.Controls.Add(this.label2);

            this.FLP_selectTarget.Location = new Point(9, 205);
            this.FLP_selectTarget.Size = new Size(511, 65);
            pictureBox_info.Controls.Add(this.FLP_selectTarget);

            this.label3.Location = new Point(9, 270);
            this.label3.Size = new Size(96, 16);
            pictureBox_info.Controls.Add(this.label3);

            this.flowLayoutPanel1.Location = new Point(9, 290);
            this.flowLayoutPanel1.Size = new Size(730, 39);
            pictureBox_info.Controls.Add(this.flowLayoutPanel1);

            //language
            listView1.Columns[0].Text = languageBase.ReadString("Time", true);
            listView1.Columns[1].Text = languageBase.ReadString("File size", true);
            listView1.Columns[2].Text = languageBase.ReadString("Encryption", true);
            listView1.Columns[3].Text = languageBase.ReadString("Compress", true);
            listView1.Columns[4].Text = languageBase.ReadString("Destination", true);

            label1.Text = "1. " + languageBase.ReadString("Select backup file for restore", true);
            label2.Text = "2. " + languageBase.ReadString("Select for restore", true);
            radioButton_Original.Text = languageBase.ReadString("Restore to original path", true);
            radioButton_Other.Text = languageBase.ReadString("Restore to other path", true);
            label3.Text = "3. " + languageBase.ReadString("Process same file name", true);
            radioButton_Same2New.Text = languageBase.ReadString("Latest file", true);
            radioButton_Same2Override.Text = languageBase.ReadString("Override", true);
            radioButton_Same2Skip.Text = languageBase.ReadString("Skip", true);


            //backup timer
            backupTimer.Interval = 100;
            backupTimer.Tick += new EventHandler(backupTimer_Tick);

            //sharp button
            pictureBox_back.Click += new EventHandler(pictureBox_back_Click);
            pictureBox_back.Location = new Point(630, 505);
            pictureBox_back.text = languageBase.ReadString("Back", true);
            pictureBox_back.fontName = "Verdana";
            pictureBox_back.fontSize = 9;
            pictureBox_back.InitialImage = Properties.Resources.button2_1;
            pictureBox_back.Image = Properties.Resources.button2;
            pictureBox_back.type = 7;
            pictureBox_back.Visible = false;
            this.Controls.Add(pictureBox_back);

            pictureBox_delete.Click += new EventHandler(pictureBox_delete_Click);
            pictureBox_delete.Location = new Point(470, 505);
            pictureBox_delete.text = languageBase.ReadString("Delete", true);
            pictureBox_delete.fontName = "Verdana";
            pictureBox_delete.fontSize = 9;
            pictureBox_delete.InitialImage = Properties.Resources.button2_1;
            pictureBox_delete.Image = Properties.Resources.button2;
            pictureBox_delete.type = 7;
            pictureBox_delete.Visible = false;
            this.Controls.Add(pictureBox_delete);

            pictureBox_action.Click += new EventHandler(pictureBox_action_Click);
            pictureBox_action.Location = new Point(310, 505);
            pictureBox_action.text = languageBase.ReadString("Restore", true);
            pictureBox_action.fontName = "Verdana";
            pictureBox_action.fontSize = 9;
            pictureBox_action.InitialImage = Properties.Resources.button2_1;
            pictureBox_action.Image = Properties.Resources.button2;
            pictureBox_action.type = 7;
            pictureBox_action.Visible = false;
            this.Controls.Add(pictureBox_action);
        }

        private void RestoreTask_Load(object sender, EventArgs e)
        {
            // timer1 keeps the default 100 ms interval, so its first Tick reveals the hidden
            // controls shortly after the form has loaded.
            timer1.Start();
            this.Location = startPos;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopped first so that the reveal runs only once.
            timer1.Stop();

            label1.Visible = true;
            label2.Visible = true;
            label3.Visible = true;
            FLP_selectTarget.Visible = true;
            flowLayoutPanel1.Visible = true;
            pictureBox_action.Visible = true;
            pictureBox_back.Visible = true;
            pictureBox_delete.Visible = true;
        }

        private void RestoreTask_Shown(object sender, EventArgs e)
        {
        	try{
        		// If the task file is missing, the read fails or any exception is thrown while
        		// listing, the list stays empty or partly filled; the catch discards the error.
        		using (FileStream fs = new FileStream( Path.Combine(Application.StartupPath, "Task Info\\"+ taskName +".bin"), FileMode.Open, FileAccess.Read)){
        			byte[] plainText = null;
        			// The plain text is decoded as UTF-16 and split on commas only when decryption
        			// reports success; if field index 8 is absent, the resulting exception goes to
        			// the catch.
        			if(PublicLibrary.decryptionTaskInfo(fs, ref plainText)){
        				string data = System.Text.Encoding.Unicode.GetString(plainText);
        				string[] taskInfo = data.Split(',');

        				//讀backup info資料
        				string backupInfoPath = Path.Combine(Application.StartupPath, "Backup Info");
        				string[] backupInfo = Directory.GetFiles(backupInfoPath);
        				for(int i=0; i<backupInfo.Length; i++){
        					// Only files whose extension is exactly ".ini" are read (the
        					// comparison is case-sensitive), and a file is listed only if its ID
        					// equals the task's ID.
        					if(Path.GetExtension(backupInfo[i]) == ".ini"){
        						IniFileReader iniFile = new IniFileReader(backupInfo[i]);
        						string section = "SP Widget backup info";
        						string value = iniFile.GetString(section, "ID");
        						if(value == taskInfo[8]){
        							ListViewItem item = new ListViewItem();
        							string fileName=Path.GetFileName(backupInfo[i]);
        							// The row text is the file name minus its four-character
        							// ".ini" extension; the restore and delete handlers rebuild
        							// the path from this text, so it must not be changed.
        							item.Text = fileName.Substring(0, fileName.Length-4);
        							value = iniFile.GetString(section, "Size");
        							// Size is parsed as a 64-bit byte count; a non-numeric value
        							// throws, which ends the listing through the catch and leaves
        							// the rows already added in place.
        							if(value.Length != 0) item.SubItems.Add(PublicLibrary.FormatFileSize(Convert.ToInt64(value)));
        							value = iniFile.GetString(section, "Encrypt");
        							// Only the exact value "YES" shows Yes; any other non-empty
        							// value shows No.
        							if(value.Length != 0) item.SubItems.Add(languageBase.ReadString( (value=="YES")?"Yes":"No", true));
        							value = iniFile.GetString(section, "Compress");
        							if(value.Length != 0) item.SubItems.Add(languageBase.ReadString( (value=="YES")?"Yes":"No", true));
        							value = iniFile.GetString(section, "Target");
        							if(value.Length != 0){
        								// The Destination column shows the Target path with its
        								// last two segments removed. For example, "D:\a\b\c\d"
        								// splits into five segments, the loop appends segments 1
        								// and 2, and the result is "D:\a\b". With three or fewer
        								// segments only the first is kept, so "D:\a\b" shows "D:".
        								string[] segments = value.Split(System.IO.Path.DirectorySeparatorChar);
        								string folder = segments[0];
        								if(segments.Length>3){
        									for (int j=1; j < segments.Length-2; j++) {
        										folder += System.IO.Path.DirectorySeparatorChar + segments[j] ;
        									}
        								}
        								item.SubItems.Add(folder);
        							}
        							listView1.Items.Add(item);
        						}
        					}
        				}
        			}
        		}
        	}
        	catch(Exception ex){ ex.ToString(); }
        	
            // Registered after the listing, even if the listing failed; from this point the queue
            // calls backupEvent on this form.
            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
        }

        public void backupEvent(string taskName){
            // Only stores the name and starts the timer; backupTimer_Tick opens the backup dialog.
            backupTaskName = taskName;
            backupTimer.Start();
        }

        private void backupTimer_Tick(object sender, EventArgs e){
            backupTimer.Stop();

            // The task file path comes from the name given to backupEvent, but taskName is read
            // from the queue's first entry, which removeFirstTask drops afterwards.
            ProcessForm progForm = new ProcessForm(languageBase, taskQueue, null, ProcessMode.BACKUP);
            progForm.taskFile = Path.Combine(Application.StartupPath, "Task Info\\"+ backupTaskName +".bin");
            progForm.startPos = this.Location;
            progForm.taskName = taskQueue.taskPool[0];
            progForm.autoClose = true;
            // The form hides while the modal ProcessForm runs and then takes over the dialog's
            // final position, so the two windows appear as one screen.
            this.Visible = false;
            progForm.ShowDialog();
            this.Visible = true;
            this.Location = progForm.Location;

            // Runs after the dialog closes, whatever the backup's outcome, and then clears the
            // queue's status flag.
            taskQueue.removeFirstTask();
            taskQueue.clearTaskStatus();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams CP = base.CreateParams;
                CP.ClassStyle |= CS_DROPSHADOW;
                return CP;
            }
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_COPYDATA = 0x4A;
            const int WM_NCHITTEST = 0x0084;

            switch (m.Msg)
            {
                case WM_COPYDATA:
                    // Each WM_COPYDATA message carries one task name from another window; the name
                    // is added to the queue, and the message gets no further handling.
                    COPYDATASTRUCT cds = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                    this.taskQueue.addTask(cds.lpData);
                    break;
                case WM_NCHITTEST:
                    this.DefWndProc(ref m);
                    // With the caption removed, a hit-test result of 1 (client area) is changed to
                    // 2 (caption), so the window can be dragged from any part of the background;
                    // any other result goes through the base handler.
                    if ((int)m.Result == 1)
                        m.Result = (IntPtr)2;
                    else
                        base.WndProc(ref m);
                    break;			//------toolbar dragable
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        //sharp button event
        private void pictureBox_back_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void pictureBox_action_Click(object sender, EventArgs e)
        {
            if (this.listView1.SelectedItems.Count != 0)
            {
                //檢查指定路徑
                if (this.radioButton_Other.Checked && this.textBox_selectFolder.Text == "")
                {
                    FolderBrowserDialog fbd = new FolderBrowserDialog();
                    fbd.Description = this.languageBase.ReadString("Select folder", true);
                    if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        this.textBox_selectFolder.Text = fbd.SelectedPath;
                }
                else
                {

                    //查看是否有正在做的事情
                    if (taskQueue.setTaskStatus() == false)
                    {
                        return;
                    }
                    //檢查有無此備份點記錄, 有則開啟ProcessForm
                    string destFilePath = Path.Combine(Application.StartupPath, "Backup Info");
                    // The .ini path is rebuilt from the selected row's text, which Shown derived
                    // from the file name.
                    destFilePath = Path.Combine(destFilePath, this.listView1.SelectedItems[0].Text + ".ini");
                    if (File.Exists(destFilePath))
                    {
                        IniFileReader iniFile = new IniFileReader(destFilePath);
                        string section = "SP Widget backup info";

                        ProcessForm progForm = new ProcessForm(this.languageBase, taskQueue, null, ProcessMode.RESTORE);
                        progForm.startPos = this.Location;
                        // An empty destFolder is how the original-path choice is passed to
                        // ProcessForm.
                        if (this.radioButton_Other.Checked)
                            progForm.destFolder = this.textBox_selectFolder.Text;
                        else
                            progForm.destFolder = "";
                        string value = iniFile.GetString(section, "Encrypt");
                        // The flags are true only for the exact value "YES", matching how the list
                        // displays them.
                        progForm.Encrypt = (value == "YES") ? true : false;
                        value = iniFile.GetString(section, "Compress");
                        progForm.Compress = (value == "YES") ? true : false;

                        if (this.radioButton_Same2New.Checked)
                            progForm.sameFileMode = ProcessForm.SAMEFILEMODE.NEW;
                        else if (this.radioButton_Same2Override.Checked)
                            progForm.sameFileMode = ProcessForm.SAMEFILEMODE.OVERRIDE;
                        else
                            progForm.sameFileMode = ProcessForm.SAMEFILEMODE.SKIP;
                        // taskFile receives the full Target path from the .ini, not the shortened
                        // folder shown in the Destination column.
                        progForm.taskFile = iniFile.GetString(section, "Target");

                        this.Visible = false;
                        progForm.ShowDialog();
                        this.Visible = true;
                        this.Location = progForm.Location;
                    }
                    else
                    {
                        // Reached when the .ini no longer exists; the row stays in the list.
                        MessageBox.Show(this.languageBase.ReadString("Failed", true), this.languageBase.ReadString("Notice", true),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    taskQueue.clearTaskStatus();
                }
            }
            else
            {
                MessageBox.Show(this.languageBase.ReadString("Select backup file for restore", true), this.languageBase.ReadString("Notice", true),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void pictureBox_delete_Click(object sender, EventArgs e)
        {
            if (this.listView1.SelectedItems.Count != 0)
            {
                //確認是否要刪除	
                DialogResult result = MessageBox.Show(this, this.languageBase.ReadString("Confirm Delete", true) + " ? (Y/N)", this.languageBase.ReadString("Notice", true),
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // The index is taken before the dialogs open, and RemoveAt uses it after the
                    // file is deleted.
                    int dItemIndex = this.listView1.Items.IndexOf(this.listView1.SelectedItems[0]);

                    List<string> folders = new List<string>();
                    string destFilePath = Path.Combine(Application.StartupPath, "Backup Info");
                    destFilePath = Path.Combine(destFilePath, this.listView1.SelectedItems[0].Text + ".ini");
                    IniFileReader iniFile = new IniFileReader(destFilePath);
                    string section = "SP Widget backup info";
                    string target = iniFile.GetString(section, "Target");
                    // An empty Target skips the DialogDelete step, but the .ini and its row are
                    // still removed.
                    if (target != "")
                        folders.Add(target);

                    if (folders.Count != 0)
                    {
                        DialogDelete dialog = new DialogDelete(this.languageBase, null, "", 1, folders);
                        // Centers the dialog over this form: with a form width of 800 and a dialog
                        // 400 wide, X becomes Location.X + 200.
                        dialog.startPos = new System.Drawing.Point(this.Location.X + (this.Size.Width - dialog.Size.Width) / 2, this.Location.Y + (this.Size.Height - dialog.Height) / 2);
                        dialog.ShowDialog();
                        dialog.Dispose(); dialog = null;
                    }

                    // File.Delete does not throw when the file is already gone, so the row is
                    // removed in either case.
                    File.Delete(destFilePath);
                    this.listView1.Items.RemoveAt(dItemIndex);
                }
            }
        }

        /// <summary>
        /// Handles the "..." button next to the folder box; because the box is read-only, this
        /// dialog is the only way to fill it.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = this.languageBase.ReadString("Select folder", true);
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                this.textBox_selectFolder.Text = fbd.SelectedPath;
        }

        private void radioButton_Other_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both check and uncheck; leaving "other path" clears the
            // chosen folder, so switching back makes Restore prompt for a folder again.
            if ((sender as RadioButton).Checked == true)
            {
                this.textBox_selectFolder.Enabled = true;
                this.button1.Enabled = true;
            }
            else
            {
                this.textBox_selectFolder.Enabled = false;
                this.button1.Enabled = false;
                this.textBox_selectFolder.Text = null;
            }
        }

        /// <summary>
        /// Index of the row last painted LightBlue, or -1 before any selection; the bounds check
        /// stops a stale index left by a deleted row from going out of range.
        /// </summary>
        int selectdIndex=-1;
        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (selectdIndex != -1 && selectdIndex < this.listView1.Items.Count)
                this.listView1.Items[selectdIndex].BackColor = Color.White;
            selectdIndex = e.ItemIndex;
            this.listView1.Items[selectdIndex].BackColor = Color.LightBlue;
        }

        #region Form Layout
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.FlowLayoutPanel FLP_selectTarget;
        private System.Windows.Forms.RadioButton radioButton_Original;
        private System.Windows.Forms.RadioButton radioButton_Other;
        private System.Windows.Forms.TextBox textBox_selectFolder;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.RadioButton radioButton_Same2New;
        private System.Windows.Forms.RadioButton radioButton_Same2Override;
        private System.Windows.Forms.RadioButton radioButton_Same2Skip;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.PictureBox pictureBox_info;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// components holds timer1, which was created with it; base.Dispose disposes the child
        /// controls through the form's Controls collection.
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
        /// Designer layout: the constructor overwrites the placeholder texts and positions set
        /// here, localizing the texts and moving the step controls into pictureBox_info; label1 and
        /// the two panels start hidden until timer1_Tick.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreTask));
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.FLP_selectTarget = new System.Windows.Forms.FlowLayoutPanel();
            this.radioButton_Original = new System.Windows.Forms.RadioButton();
            this.radioButton_Other = new System.Windows.Forms.RadioButton();
            this.textBox_selectFolder = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.radioButton_Same2New = new System.Windows.Forms.RadioButton();
            this.radioButton_Same2Override = new System.Windows.Forms.RadioButton();
            this.radioButton_Same2Skip = new System.Windows.Forms.RadioButton();
            this.pictureBox_info = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.FLP_selectTarget.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).BeginInit();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.listView1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(62, 58);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.listView1.Size = new System.Drawing.Size(675, 143);
            this.listView1.TabIndex = 3;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView1_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Time";
            this.columnHeader1.Width = 160;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "File size";
            this.columnHeader2.Width = 120;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Encryption";
            this.columnHeader3.Width = 100;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Compress";
            this.columnHeader4.Width = 100;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Destination";
            this.columnHeader5.Width = 160;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label1.Location = new System.Drawing.Point(24, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(106, 16);
            this.label1.TabIndex = 8;
            this.label1.Text = "1. 選取備份點";
            this.label1.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            this.label2.Location = new System.Drawing.Point(24, 214);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 16);
            this.label2.TabIndex = 9;
            this.label2.Text = "2. 還原至";
            // 
            // FLP_selectTarget
            // 
            this.FLP_selectTarget.Controls.Add(this.radioButton_Original);
            this.FLP_selectTarget.Controls.Add(this.radioButton_Other);
            this.FLP_selectTarget.Controls.Add(this.textBox_selectFolder);
            this.FLP_selectTarget.Controls.Add(this.button1);
            this.FLP_selectTarget.Location = new System.Drawing.Point(27, 233);
            this.FLP_selectTarget.Name = "FLP_selectTarget";
            this.FLP_selectTarget.Size = new System.Drawing.Size(511, 65);
            this.FLP_selectTarget.TabIndex = 13;
            this.FLP_selectTarget.Visible = false;
            // 
            // radioButton_Original
            // 
            this.radioButton_Original.AutoSize = true;
            this.radioButton_Original.Checked = true;
            this.radioButton_Original.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.radioButton_Original.Location = new System.Drawing.Point(3, 3);
            this.radioButton_Original.Margin = new System.Windows.Forms.Padding(3, 3, 400, 3);
            this.radioButton_Original.Name = "radioButton_Original";
            this.radioButton_Original.Size = new System.Drawing.Size(61, 18);
            this.radioButton_Original.TabIndex = 0;
            this.radioButton_Original.TabStop = true;
            this.radioButton_Original.Text = "原路徑";
            this.radioButton_Original.UseVisualStyleBackColor = true;
            // 
            // radioButton_Other
            // 
            this.radioButton_Other.AutoSize = true;
            this.radioButton_Other.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.radioButton_Other.Location = new System.Drawing.Point(3, 30);
            this.radioButton_Other.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.radioButton_Other.Name = "radioButton_Other";
            this.radioButton_Other.Size = new System.Drawing.Size(58, 18);
            this.radioButton_Other.TabIndex = 1;
            this.radioButton_Other.Text = "其他 :";
            this.radioButton_Other.UseVisualStyleBackColor = true;
            this.radioButton_Other.CheckedChanged += new System.EventHandler(this.radioButton_Other_CheckedChanged);
            // 
            // textBox_selectFolder
            // 
            this.textBox_selectFolder.BackColor = System.Drawing.Color.White;
            this.textBox_selectFolder.Enabled = false;
            this.textBox_selectFolder.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.textBox_selectFolder.Location = new System.Drawing.Point(67, 27);
            this.textBox_selectFolder.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.textBox_selectFolder.Name = "textBox_selectFolder";
            this.textBox_selectFolder.ReadOnly = true;
            this.textBox_selectFolder.Size = new System.Drawing.Size(236, 22);
            this.textBox_selectFolder.TabIndex = 2;
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(303, 27);
            this.button1.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(28, 22);
            this.button1.TabIndex = 3;
            this.button1.Text = "...";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            this.label3.Location = new System.Drawing.Point(24, 311);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(96, 16);
            this.label3.TabIndex = 14;
            this.label3.Text = "3. 同檔案動作";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.radioButton_Same2New);
            this.flowLayoutPanel1.Controls.Add(this.radioButton_Same2Override);
            this.flowLayoutPanel1.Controls.Add(this.radioButton_Same2Skip);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(30, 340);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(730, 39);
            this.flowLayoutPanel1.TabIndex = 15;
            this.flowLayoutPanel1.Visible = false;
            // 
            // radioButton_Same2New
            // 
            this.radioButton_Same2New.AutoSize = true;
            this.radioButton_Same2New.Checked = true;
            this.radioButton_Same2New.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.radioButton_Same2New.Location = new System.Drawing.Point(3, 3);
            this.radioButton_Same2New.Name = "radioButton_Same2New";
            this.radioButton_Same2New.Size = new System.Drawing.Size(109, 18);
            this.radioButton_Same2New.TabIndex = 0;
            this.radioButton_Same2New.TabStop = true;
            this.radioButton_Same2New.Tag = "0";
            this.radioButton_Same2New.Text = "時間較新的檔案";
            this.radioButton_Same2New.UseVisualStyleBackColor = true;
            // 
            // radioButton_Same2Override
            // 
            this.radioButton_Same2Override.AutoSize = true;
            this.radioButton_Same2Override.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.radioButton_Same2Override.Location = new System.Drawing.Point(118, 3);
            this.radioButton_Same2Override.Name = "radioButton_Same2Override";
            this.radioButton_Same2Override.Size = new System.Drawing.Size(49, 18);
            this.radioButton_Same2Override.TabIndex = 1;
            this.radioButton_Same2Override.Tag = "1";
            this.radioButton_Same2Override.Text = "覆寫";
            this.radioButton_Same2Override.UseVisualStyleBackColor = true;
            // 
            // radioButton_Same2Skip
            // 
            this.radioButton_Same2Skip.AutoSize = true;
            this.radioButton_Same2Skip.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.radioButton_Same2Skip.Location = new System.Drawing.Point(173, 3);
            this.radioButton_Same2Skip.Name = "radioButton_Same2Skip";
            this.radioButton_Same2Skip.Size = new System.Drawing.Size(49, 18);
            this.radioButton_Same2Skip.TabIndex = 2;
            this.radioButton_Same2Skip.Tag = "2";
            this.radioButton_Same2Skip.Text = "略過";
            this.radioButton_Same2Skip.UseVisualStyleBackColor = true;
            // 
            // pictureBox_info
            // 
            this.pictureBox_info.Image = Properties.Resources.frame_c4;
            this.pictureBox_info.Location = new System.Drawing.Point(53, 135);
            this.pictureBox_info.Name = "pictureBox_info";
            this.pictureBox_info.Size = new System.Drawing.Size(693, 359);
            this.pictureBox_info.TabIndex = 18;
            this.pictureBox_info.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // RestoreTask
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Properties.Resources.main_screen;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.pictureBox_info);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.FLP_selectTarget);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listView1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RestoreTask";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RestoreTask";
            this.Load += new System.EventHandler(this.RestoreTask_Load);
            this.Shown += new System.EventHandler(this.RestoreTask_Shown);
            this.FLP_selectTarget.ResumeLayout(false);
            this.FLP_selectTarget.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
