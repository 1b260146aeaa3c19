/*
 * Lets the user back up a browser's favorites to a removable drive or restore them from it, for
 * Internet Explorer, Chrome and, when its Favorites folder exists, Edge. At level 0 the form shows
 * browser tiles. A click records the browser in type, scans for removable drives, then switches to
 * level 1, where a BackgroundWorker has the disk-usage bar redrawn on the UI thread every 2
 * seconds. The copy itself is handed to a modal ProcessForm, with paths taken from explorerList
 * and favorityFolder by the same type index. Separately, strings received through WM_COPYDATA are
 * queued in taskQueue, and the queue's backupEvent callback runs the head task through another
 * ProcessForm. The shared pause flag stops redraws while a dialog or message box is open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using System.IO;
using System.Runtime.InteropServices;
using System.Management;
using System.Threading;

namespace PrilaNor._0
{
    /// <summary>
    /// Borderless window: the constructor clears the caption and sizing frame styles, and WndProc
    /// lets the user drag it from the client area.
    /// </summary>
    public class FavorityForm : Form
    {
        /// <summary>
        /// Used only in the constructor, to read the window style and write it back with some bits
        /// cleared.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        /// <summary>
        /// Layout of the WM_COPYDATA payload that WndProc reads; lpData is marshalled as a
        /// null-terminated ANSI string, and cbData is not read here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential), Serializable]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        /// <summary>
        /// Style bits cleared in the constructor: WS_CAPTION removes the title bar, WS_THICKFRAME
        /// the resizable border.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const uint WS_CAPTION = 0xc00000;
        private const uint WS_THICKFRAME = 0x40000;

        /// <summary>
        /// Applied as the form's location in FavorityForm_Load, so a caller must set it before
        /// showing the form; it overrides the designer's CenterParent start position.
        /// </summary>
        public Point startPos;

        Language languageBase;
        TaskQueue taskQueue;

        /// <summary>
        /// 0 = choose browser
        /// 1 = back up / restore favority
        /// </summary>
        int level;
        
        /// <summary>
        /// 0 = IE	
        /// 1 = Chrome
        /// 2 = Edge
        /// </summary>
        int type;

        /// <summary>
        /// Written on the UI thread and read by the diskWorker loop; true means skip the periodic
        /// redraw.
        /// </summary>
        bool pause;

        /// <summary>
        /// Tiles and buttons created here and configured in the constructor; displayScreen shows
        /// the browser tiles at level 0 and the two copy tiles at level 1.
        /// </summary>
        PictureBoxClass
        explorer_ie = new PictureBoxClass(),
        explorer_edge = new PictureBoxClass(),
        explorer_google = new PictureBoxClass(),
        pcToStorage = new PictureBoxClass(),
        storageToPc = new PictureBoxClass(),
        pictureBox_back = new PictureBoxClass();

        /// <summary>
        /// The IE and Edge entries are folders, while the Chrome entry is the Bookmarks file
        /// itself, which is why the checks and the restore path treat Chrome differently.
        /// </summary>
        List<string> explorerList = new List<string>();

        /// <summary>
        /// Relative paths joined to the selected drive's root, indexed by type; backup writes there
        /// and restore reads from there.
        /// </summary>
        string[]
        favorityFolder = new string[]{
            "JALVAVEL Data\\IE",
            "JALVAVEL Data\\Chrome",
            "JALVAVEL Data\\Edge"};

        /// <summary>
        /// Set by backupEvent and read later by backupTimer_Tick to build the task file path.
        /// </summary>
        string backupTaskName;
        /// <summary>
        /// A copy of the designer's disk-bar image, taken in Shown before anything draws on it;
        /// each redraw starts from a new copy of it, so earlier bars never show through.
        /// </summary>
        Bitmap defaultImage;
        /// <summary>
        /// Non-null only from buildScanMessage until timer_message_Tick or scanDevice disposes it.
        /// </summary>
        DialogForm scanForm;
        /// <summary>
        /// One-shot timer: its tick stops it, so each backupEvent call runs exactly one queued task
        /// on the UI message loop.
        /// </summary>
        System.Windows.Forms.Timer backupTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Created anew each time level 1 is entered, and cancelled when leaving it.
        /// </summary>
        BackgroundWorker diskWorker;

        object thisLock = new object();

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        private const int TVIF_STATE = 0x8;
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TV_FIRST = 0x1100;
        private const int TVM_SETITEM = TV_FIRST + 63;
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0; // 'Large icon

        private const uint SHGFI_SMALLICON = 0x1; // 'Small icon

        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint SHGFI_TYPENAME = 0x400;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;

        /// <summary>
        /// Reading this.Handle creates the window handle, so the style change runs after
        /// InitializeComponent and before the form is shown.
        /// </summary>
        public FavorityForm(Language languageLibrary, TaskQueue taskLibrary)
        {
            InitializeComponent();
            languageBase = languageLibrary;
            taskQueue = taskLibrary;

            // Removing the caption and thick frame leaves no title bar or border to drag; the
            // WM_NCHITTEST handling in WndProc restores dragging.
            uint dwNewLong = (uint)GetWindowLong(this.Handle, GWL_STYLE);
            dwNewLong &= ~WS_CAPTION;
            dwNewLong &= ~WS_THICKFRAME;
            SetWindowLong(this.Handle, GWL_STYLE, dwNewLong);

            this.Size = new Size(800, 600);

            pictureBox_info.Location = new Point(165, 135);
            pictureBox_info.Size = new Size(465, 359);
            pictureBox_info.BackColor = System.Drawing.Color.Transparent;

            // hasEdge decides both the layout and the list length: with Edge, three tiles sit at x
            // 25, 170 and 320, otherwise two at x 80 and 240.
            bool hasEdge = System.IO.Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Packages\\Microsoft.MicrosoftEdge_8wekyb3d8bbwe\\AC\\MicrosoftEdge\\User\\Default\\Favorites");

            explorer_ie.Click += new System.EventHandler(explorer_ie_Click);
            if (hasEdge) explorer_ie.Location = new Point(25, 70);
            else explorer_ie.Location = new Point(80, 70);
            explorer_ie.Size = new Size(120, 180);
            explorer_ie.Image = global::PrilaNor._0.Properties.Resources.icon_ie;
            explorer_ie.text = "Internet Explorer";
            explorer_ie.fontName = "Verdana";
            explorer_ie.fontSize = 12;
            explorer_ie.type = 0;
            explorer_ie.Visible = false;
            pictureBox_info.Controls.Add(explorer_ie);
            // explorerList order must match the type codes 0 = IE, 1 = Chrome, 2 = Edge and the
            // favorityFolder entries. Code reads it by type.
            // Mono has no Favorites folder (""); there it is <home>/Favorites.
            string favorites = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites);
            explorerList.Add(favorites != "" ? favorites : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Favorites"));

            explorer_google.Click += new System.EventHandler(explorer_google_Click);
            if (hasEdge) explorer_google.Location = new Point(320, 70);
            else explorer_google.Location = new Point(240, 70);
            explorer_google.Size = new Size(120, 180);
            explorer_google.Image = global::PrilaNor._0.Properties.Resources.icon_chrome;
            explorer_google.text = "Google Chrome";
            explorer_google.fontName = "Verdana";
            explorer_google.fontSize = 12;
            explorer_google.type = 0;
            explorer_google.Visible = false;
            pictureBox_info.Controls.Add(explorer_google);
            // Chrome's entry is a file, so checkExplorerStatus tests it with File.Exists and
            // storageToPc splits it into file name and folder.
            explorerList.Add(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Google\\Chrome\\User Data\\Default\\Bookmarks");
            
            if (hasEdge)
            {
                explorer_edge.Click += new System.EventHandler(explorer_edge_Click);
                explorer_edge.Location = new Point(170, 70);
                explorer_edge.Size = new Size(120, 160);
                explorer_edge.Image = global::PrilaNor._0.Properties.Resources.icon_ie;
                explorer_edge.text = "Microsoft Edge";
                explorer_edge.fontName = "Verdana";
                explorer_edge.fontSize = 12;
                explorer_edge.type = 0;
                explorer_edge.Visible = false;
                pictureBox_info.Controls.Add(explorer_edge);
                // The Edge entry exists only when hasEdge is true, so explorerList has index 2 only
                // then.
                explorerList.Add(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Packages\\Microsoft.MicrosoftEdge_8wekyb3d8bbwe\\AC\\MicrosoftEdge\\User\\Default\\Favorites");
            }

            // label_hit, checkBox_delete, label_device and comboBoxDevice are moved from the form
            // into pictureBox_info, so these locations are relative to that box and override the
            // designer ones.
            label_hit.Text = languageBase.ReadString("Before you begin, please close the browser", true);
            label_hit.Location = new Point(20, 20);
            pictureBox_info.Controls.Add(label_hit);

            pcToStorage.Click += new System.EventHandler(pcToStorage_Click);
            pcToStorage.Location = new Point(30, 70);
            pcToStorage.Size = new Size(180, 120);
            pcToStorage.Image = global::PrilaNor._0.Properties.Resources.from_computer;
            pcToStorage.text = languageBase.ReadString("Renew „My favorite“ from computer", true);
            pcToStorage.fontName = "Verdana";
            pcToStorage.fontSize = 9;
            pcToStorage.type = 5;
            pcToStorage.Visible = false;
            pictureBox_info.Controls.Add(pcToStorage);

            storageToPc.Click += new System.EventHandler(storageToPc_Click);
            storageToPc.Location = new Point(240, 70);
            storageToPc.Size = new Size(180, 120);
            storageToPc.Image = global::PrilaNor._0.Properties.Resources.from_storage;
            storageToPc.text = languageBase.ReadString("Renew „My favorite“ from storage device", true);
            storageToPc.fontName = "Verdana";
            storageToPc.fontSize = 9;
            storageToPc.type = 5;
            storageToPc.Visible = false;
            pictureBox_info.Controls.Add(storageToPc);

            checkBox_delete.Text = languageBase.ReadString("Delete “My favorite” from storage device", true);
            checkBox_delete.Location = new Point(20, 210);
            pictureBox_info.Controls.Add(checkBox_delete);

            label_device.Text = languageBase.ReadString("Storage device", true);
            label_device.Location = new Point(20, 240);
            pictureBox_info.Controls.Add(label_device);

            // The combo box starts 20 px after the label's measured text end; the label sits at x
            // 20, so a text 110 px wide puts the combo at x 150.
            Font fontInfo = new Font("Verdana", 9);
            Graphics page = CreateGraphics();
            SizeF labelSize = page.MeasureString(label_device.Text, fontInfo);

            comboBoxDevice.Location = new Point(40 + (int)labelSize.Width, 240);
            pictureBox_info.Controls.Add(comboBoxDevice);

            // 100 ms after backupEvent, the task runs from the message loop, not inside the
            // queue's callback.
            backupTimer.Interval = 100;
            backupTimer.Tick += new System.EventHandler(backupTimer_Tick);
            
            // The back button is added to the form itself, not to pictureBox_info, so it is
            // positioned in form coordinates.
            pictureBox_back.Click += new System.EventHandler(pictureBox_back_Click);
            pictureBox_back.Location = new Point(640, 505);
            pictureBox_back.text = languageBase.ReadString("Back", true);
            pictureBox_back.fontName = "Verdana";
            pictureBox_back.fontSize = 9;
            pictureBox_back.InitialImage = global::PrilaNor._0.Properties.Resources.button2_1;
            pictureBox_back.Image = global::PrilaNor._0.Properties.Resources.button2;
            pictureBox_back.type = 7;
            pictureBox_back.Visible = false;
            this.Controls.Add(pictureBox_back);

            pictureBox_disk.Location = new Point(55, 572);
            pictureBox_disk.BackColor = System.Drawing.Color.Transparent;
        }

        private const int CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// Adds the drop-shadow class style to the window class before the handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cParams = base.CreateParams;
                cParams.ClassStyle |= CS_DROPSHADOW;
                return cParams;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // WM_COPYDATA: another process passes a task string, which is queued; returning early
            // skips default processing of the message.
            if (m.Msg == 0x004A)
            {
                COPYDATASTRUCT cds = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));

                taskQueue.addTask(cds.lpData);
                return;
            }
            else if (m.Msg == 0x84) //WM_NCHITTEST
            {
                // DefWndProc computes the normal hit-test result; a client-area result (HTCLIENT,
                // 1) is rewritten to caption (HTCAPTION, 2), so pressing anywhere in the client
                // area moves the borderless window.
                this.DefWndProc(ref m);
                if (m.Result.ToInt32() == 1)
                {
                    m.Result = (System.IntPtr)2;
                    return;
                }
                base.WndProc(ref m);
                return;
            }
            base.WndProc(ref m);
        }

        private void FavorityForm_Load(object sender, EventArgs e)
        {
            // The panels and back button appear on timer1's first tick, not during Load; the tick
            // stops the timer, so this happens once.
            timer1.Start();
            this.Location = this.startPos;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            pictureBox_back.Visible = true;
            pictureBox_info.Visible = true;
            displayScreen();
        }

        private void FavorityForm_Shown(object sender, EventArgs e)
        {
            // Copied here because drawDiskBar later replaces pictureBox_disk.Image with drawn
            // bitmaps and disposes the previous one.
            defaultImage = new Bitmap(pictureBox_disk.Image);

            checkExplorerStatus();

            // From now on, the queue reports a queued task through backupEvent on this form.
            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
        }

        bool checkDiskExist(string diskNow)
        {
            try
            {
                // DriveInfo throws for names it cannot parse, which the catch turns into false.
                DriveInfo di = new DriveInfo(diskNow);
                // Mono gives the drive that holds any path, so the name must be the drive's own.
                return di.IsReady && di.Name == diskNow;
            }
            catch
            {
                return false;
            }
        }

        //------------background---------------------     
        public void backupEvent(string taskName)
        {
            // Only records the name and starts backupTimer; the ProcessForm is created in the
            // timer tick.
            this.backupTaskName = taskName;
            this.backupTimer.Start();
        }

        private void backupTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the tick runs once per backupEvent call.
            this.backupTimer.Stop();

            ProcessForm processForm = new ProcessForm(languageBase, taskQueue, null, 3);
            // The task file is "<startup folder>\Task Info\<name>.bin"; for a task named "Daily"
            // that ends in "Task Info\Daily.bin".
            processForm.taskFile = Path.Combine(Application.StartupPath, "Task Info\\" + this.backupTaskName + ".bin");
            processForm.startPos = this.Location;
            // Reads the head of the queue, so the queue must be non-empty here; the head is
            // removed only after the dialog closes.
            processForm.taskName = taskQueue.taskPool[0];
            processForm.autoClose = true;
            // The form hides while the modal dialog runs and reappears where the dialog was left.
            this.Visible = false;
            processForm.ShowDialog();
            this.Visible = true;
            this.Location = processForm.Location;
            taskQueue.removeFirstTask();
            taskQueue.clearTaskStatus();
        }

        void checkExplorerStatus()
        {
            // Iterating to explorerList.Count means case 2 is reached only when the Edge entry was
            // added; any exception disables that tile.
            for (int i = 0; i < explorerList.Count; i++)
            {
                try
                {
                    switch (i)
                    {
                        case 0:
                            explorer_ie.Enabled = System.IO.Directory.Exists(explorerList[i]);
                            break;
                        case 1:
                            explorer_google.Enabled = System.IO.File.Exists(explorerList[i]);
                            break;
                        case 2:
                            explorer_edge.Enabled = System.IO.Directory.Exists(explorerList[i]);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    switch (i)
                    {
                        case 0:
                            explorer_ie.Enabled = false;
                            break;
                        case 1:
                            explorer_google.Enabled = false;
                            break;
                        case 2:
                            explorer_edge.Enabled = false;
                            break;
                    }
                }
            }
        }

        private void pictureBox_back_Click(object sender, EventArgs e)
        {
            // At level 0 Back closes the form; at level 1 it stops the disk worker and returns to
            // the browser choice.
            if (level==0) this.Close();
            else
            {
                level=0;
                // Set before CancelAsync because the worker loop can still run for up to 2 s.
                pause = true;

                diskWorker.CancelAsync();
                diskWorker.Dispose();

                displayScreen();
            }
        }


        /// <summary>
        /// type is the index into explorerList and favorityFolder used later by pcToStorage_Click
        /// and storageToPc_Click.
        /// </summary>
        private void explorer_ie_Click(object sender, EventArgs e)
        {
            type = 0;
            buildScanMessage();
        }

        private void explorer_google_Click(object sender, EventArgs e)
        {
            type = 1;
            buildScanMessage();
        }

        private void explorer_edge_Click(object sender, EventArgs e)
        {
            type = 2;
            buildScanMessage();
        }

        /// <summary>
        /// Centres the dialog over the form: an 800 px form and a 300 px dialog put it 250 px from
        /// the form's left edge.
        /// </summary>
        private void buildScanMessage()
        {
            this.scanForm = new DialogForm();
            this.scanForm.startPos = new Point(this.Location.X + (this.Size.Width - this.scanForm.Size.Width) / 2, this.Location.Y + (this.Size.Height - this.scanForm.Height) / 2);
            this.scanForm.displayStr = this.languageBase.ReadString("Scan storage device", true);
            this.scanForm.Show();
            // The scan runs on timer_message's tick (50 ms) so the non-modal dialog can paint
            // before the blocking scan starts.
            this.timer_message.Start();
        }

        private void timer_message_Tick(object sender, EventArgs e)
        {
            // Stopped first so each button click scans once.
            this.timer_message.Stop();
            try
            {
                // On false, scanDevice has already disposed scanForm and shown its own message, so
                // only the success and exception paths dispose it here.
                if (scanDevice())
                {
                    this.scanForm.Dispose();
                    this.scanForm = null;

                    level = 1;
                    pause = false;

                    // Controls are switched to level 1 before the worker starts its first redraw.
                    displayScreen();

                    diskWorker = new BackgroundWorker();
                    diskWorker.WorkerSupportsCancellation = true;
                    diskWorker.DoWork += new DoWorkEventHandler(diskWorker_DoWork);
                    diskWorker.RunWorkerAsync();
                }
            }
            catch
            {
                this.scanForm.Dispose();
                this.scanForm = null;
                MessageBox.Show(this.languageBase.ReadString("Failed", true), this.languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void diskWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Redraws at least once, then every 2 seconds until cancelled. Cancellation is checked
            // only after each sleep, so the loop can run up to 2 s after CancelAsync. pause
            // suppresses drawing in that window and while a progress dialog is open. The drawing
            // runs on the UI thread, which owns the controls it changes.
            do
            {
                // Invoke blocks until drawDiskBar returns, so a message box opened inside it also
                // holds this loop.
                if (!pause) this.Invoke(new MethodInvoker(this.drawDiskBar));
                Thread.Sleep(2000);
            } while (!worker.CancellationPending); // Check if the asynchronous operation has been canceled
        }

        bool scanDevice()
        {
            // The drive list is rebuilt from scratch on every scan.
            this.comboBoxDevice.Items.Clear();

            DeviceInfo deviceInfo = new DeviceInfo();
            List<string> disklist = new List<string>();
            deviceInfo.scanDevice(ref disklist);

            // disklist is indexed with the same i as deviceInfo.info and deviceInfo.removable, so
            // entries are kept only when the same position is flagged removable.
            for (int i = 0; i < deviceInfo.info.Count; i++)
                if (deviceInfo.removable[i])
                    this.comboBoxDevice.Items.Add(disklist[i]);

            if (this.comboBoxDevice.Items.Count == 0)
            {
                this.scanForm.Dispose();
                this.scanForm = null;
                MessageBox.Show(this.languageBase.ReadString("Device not found", true), this.languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            else
            {
                // Moving from no selection to index 0 raises SelectedIndexChanged, which draws the
                // bar as well.
                this.comboBoxDevice.SelectedIndex = 0;
                this.drawDiskBar();
                return true;
            }
        }

        private void pcToStorage_Click(object sender, EventArgs e)
        {
            // Backup: source is the browser's favorites path, destination is the drive's
            // favorityFolder entry.
            ProcessForm processForm = new ProcessForm(this.languageBase, this.taskQueue, null, 5);
            processForm.startPos = this.Location;
            processForm.IsDelSourceFiles = checkBox_delete.Checked;
            processForm.explorerType = type;
            processForm.isBackup = true;
            // isDirectory is set for IE and Edge only; Chrome's source is the single Bookmarks
            // file.
            switch (type)
            {
                case 0:
                    processForm.isDirectory = true;
                    processForm.taskName = "Internet Explorer";
                    break;
                case 1:
                    processForm.taskName = "Google Chrome";
                    break;
                case 2:
                    processForm.isDirectory = true;
                    processForm.taskName = "Microsoft Edge";
                    break;
            }
            processForm.sourceFolder = explorerList[type];
            // With drive "E:\" and type 1 this gives "E:\JALVAVEL Data\Chrome".
            processForm.destFolder = Path.Combine(comboBoxDevice.Text, favorityFolder[type]);
            this.Visible = false;
            // pause covers the whole modal dialog, so the worker does not redraw the hidden form.
            pause = true;
            processForm.ShowDialog();
            pause = false;
            this.Visible = true;
        }

        private void storageToPc_Click(object sender, EventArgs e)
        {
            ProcessForm processForm = new ProcessForm(this.languageBase, this.taskQueue, null, 6);
            processForm.startPos = this.Location;
            processForm.explorerType = type;
            processForm.isBackup = false;

            // Restore: source is the drive's favorityFolder entry and destination is the browser's
            // path.
            processForm.sourceFolder = Path.Combine(comboBoxDevice.Text, favorityFolder[type]);
            switch (type)
            {
                case 0:
                    processForm.isDirectory = true;
                    processForm.taskName = "Internet Explorer";
                    processForm.destFolder = explorerList[type];
                    break;
                case 1:
                    processForm.taskName = "Google Chrome";
                    // Chrome copies one file: the source becomes, for drive "E:\", "E:\JALVAVEL
                    // Data\Chrome\Bookmarks", and the destination is the folder that holds
                    // Chrome's Bookmarks file.
                    string favorityName = Path.GetFileName(explorerList[type]);
                    processForm.sourceFolder = Path.Combine(processForm.sourceFolder, favorityName);
                    processForm.destFolder = Path.GetDirectoryName(explorerList[type]);
                    break;
                case 2:
                    processForm.isDirectory = true;
                    processForm.taskName = "Microsoft Edge";
                    processForm.destFolder = explorerList[type];
                    break;
            }
            this.Visible = false;
            pause = true;
            processForm.ShowDialog();
            pause = false;
            this.Visible = true;
        }

        void displayScreen()
        {
            // Level 0 shows only the browser tiles and level 1 only the copy controls; when Edge
            // is absent, explorer_edge has no parent, so its Visible setting has no effect on
            // screen.
            this.explorer_ie.Visible = level == 0 ? true : false;
            this.explorer_google.Visible = level == 0 ? true : false;
            this.explorer_edge.Visible = level == 0 ? true : false;

            this.pcToStorage.Visible = level == 1 ? true : false;
            this.storageToPc.Visible = level == 1 ? true : false;

            this.label_hit.Visible = level == 1 ? true : false;
            this.checkBox_delete.Visible = level == 1 ? true : false;
            this.label_device.Visible = level == 1 ? true : false;
            this.comboBoxDevice.Visible = level == 1 ? true : false;
            this.pictureBox_disk.Visible = level == 1 ? true : false;
        }

        private void drawDiskBar()
        {
            // drawDiskBar runs on the UI thread, for the worker loop through Invoke as well as
            // from UI handlers, so the calls never overlap on the shared image and combo box.
            lock (thisLock)
            {
                // Nothing to draw before a scan has filled the list.
                if (comboBoxDevice.Items.Count == 0) return;
                try
                {
                    // A drive that is gone or not ready triggers a rescan, not a redraw.
                    if (!checkDiskExist(comboBoxDevice.Text))
                    {
                        // Keeps the worker from drawing while the message box is open.
                        pause = true;
                        // The drive text less its trailing backslash, such as "E:" (or a mount
                        // point), names the missing drive.
                        System.Windows.Forms.MessageBox.Show(languageBase.ReadString("Device not found", true) + " " + comboBoxDevice.Text.TrimEnd('\\'), languageBase.ReadString("Notice", true), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        comboBoxDevice.Items.Clear();
                        DeviceInfo deviceInfo = new DeviceInfo();
                        List<string> disklist = new List<string>();
                        deviceInfo.scanDevice(ref disklist);

                        for (int i = 0; i < deviceInfo.info.Count; i++)
                            if (deviceInfo.removable[i])
                                this.comboBoxDevice.Items.Add(disklist[i]);

                        if (comboBoxDevice.Items.Count != 0)
                        {
                            // Selecting the first drive raises SelectedIndexChanged, which calls
                            // drawDiskBar again on the same thread; the lock is reentrant, so this
                            // does not block.
                            comboBoxDevice.SelectedIndex = 0;
                            pause = false;
                        }
                        else
                        {
                            // With no drive left, the form returns to level 0 and the worker is
                            // cancelled; pause stays true until the next successful scan sets it
                            // false.
                            level = 0;
                            diskWorker.CancelAsync();
                            displayScreen();
                        }
                        return;
                    }

                    int length = 0, usedSpacePercentage = 0;
                    Bitmap b = new Bitmap(this.defaultImage);
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        DriveInfo di = new DriveInfo(comboBoxDevice.Text);
                        // Each resource read makes a new bitmap, so both are freed after drawing.
                        Bitmap diskbar = global::PrilaNor._0.Properties.Resources.diskbar1, screen = global::PrilaNor._0.Properties.Resources.main_screen;
                        Size imageSize = diskbar.Size;
                        // A full drive skips the division and shows a full bar at 100%.
                        if (di.TotalFreeSpace == 0)
                        {
                            length = imageSize.Width;
                            usedSpacePercentage = 100;
                        }
                        else
                        {
                            // This is the used share: 100 minus the free
                            // share, in whole percent with long division truncating. Example:
                            // TotalSize 16,000,000,000 and TotalFreeSpace 4,000,000,000 give
                            // 16,000,000,000 / 100 = 160,000,000, then 4,000,000,000 / 160,000,000
                            // = 25, so the value is 75.
                            usedSpacePercentage = (int)(100 - (di.TotalFreeSpace / (di.TotalSize / 100)));
                            // Bar length in pixels: with a 600 px bar image, 75% gives 75 * 600 /
                            // 100 = 450.
                            length = usedSpacePercentage * imageSize.Width / 100;
                        }
                        // A black strip is laid down, then covered with the part of main_screen
                        // under the disk box, so the strip matches the form background; the bar is
                        // then drawn at (5,5), cropped to length.
                        g.FillRectangle(System.Drawing.Brushes.Black, new Rectangle(new Point(3, 3), new Size(686, 12)));
                        g.DrawImage(screen, 3, 3, new Rectangle(new Point(this.pictureBox_disk.Location.X + 3, this.pictureBox_disk.Location.Y + 3), new System.Drawing.Size(686, 12)), GraphicsUnit.Pixel);
                        g.DrawImage(diskbar, 5, 5, new Rectangle(new Point(0, 0), new Size(length, imageSize.Height)), System.Drawing.GraphicsUnit.Pixel);
                        Font font = new Font("Verdana", 8, FontStyle.Bold);
                        String strShow = usedSpacePercentage.ToString() + "%";
                        int x = 640;
                        // The percentage is drawn one character at a time from x 640, 7 px apart;
                        // each character is white while the bar extends past its x, else black.
                        // For "75%" at x 640, 647 and 654 with length 650, "7" and "5" are white
                        // and "%" is black.
                        for (int w = 0; w < strShow.Length; w++)
                        {
                            if (length > x)
                                g.DrawString(strShow.Substring(w, 1), font, Brushes.White, new Point(x, 3));
                            else
                                g.DrawString(strShow.Substring(w, 1), font, Brushes.Black, new Point(x, 3));
                            x += 7;
                        }
                        font.Dispose();
                        diskbar.Dispose();
                        screen.Dispose();
                    }
                    // The old image is disposed only after the new one is assigned, so the box
                    // never holds a disposed image.
                    Image old = this.pictureBox_disk.Image;
                    this.pictureBox_disk.Image = b;
                    if (old != null) old.Dispose();
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
        }

        private void comboBoxDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Redraws for the newly chosen drive.
            drawDiskBar();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label_hit;
        private System.Windows.Forms.CheckBox checkBox_delete;
        private System.Windows.Forms.ComboBox comboBoxDevice;
        private System.Windows.Forms.Label label_device;
        /// <summary>
        /// Holds the browser tiles and the level-1 controls moved into it by the constructor.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox_info;
        private System.Windows.Forms.PictureBox pictureBox_disk;
        /// <summary>
        /// Its Interval keeps the Windows Forms default, so the panels appear one tick after Load.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Interval 50 ms, set in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Timer timer_message;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns timer1 and timer_message, which were created with it in
            // InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FavorityForm));
            this.label_hit = new System.Windows.Forms.Label();
            this.checkBox_delete = new System.Windows.Forms.CheckBox();
            this.comboBoxDevice = new System.Windows.Forms.ComboBox();
            this.label_device = new System.Windows.Forms.Label();
            this.pictureBox_info = new System.Windows.Forms.PictureBox();
            this.pictureBox_disk = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer_message = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_disk)).BeginInit();
            this.SuspendLayout();
            // 
            // label_hit
            // 
            this.label_hit.AutoSize = true;
            this.label_hit.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_hit.Location = new System.Drawing.Point(9, 453);
            this.label_hit.Name = "label_hit";
            this.label_hit.Size = new System.Drawing.Size(294, 16);
            this.label_hit.TabIndex = 2;
            this.label_hit.Text = "Before you begin, please close the browser";
            this.label_hit.Visible = false;
            // 
            // checkBox_delete
            // 
            this.checkBox_delete.AutoSize = true;
            this.checkBox_delete.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_delete.Location = new System.Drawing.Point(12, 472);
            this.checkBox_delete.Name = "checkBox_delete";
            this.checkBox_delete.Size = new System.Drawing.Size(307, 20);
            this.checkBox_delete.TabIndex = 3;
            this.checkBox_delete.Text = "Delete “My favorite” from Sstorage device";
            this.checkBox_delete.UseVisualStyleBackColor = true;
            this.checkBox_delete.Visible = false;
            // 
            // comboBoxDevice
            // 
            this.comboBoxDevice.FormattingEnabled = true;
            this.comboBoxDevice.Location = new System.Drawing.Point(12, 528);
            this.comboBoxDevice.Name = "comboBoxDevice";
            this.comboBoxDevice.Size = new System.Drawing.Size(50, 22);
            this.comboBoxDevice.TabIndex = 4;
            this.comboBoxDevice.Visible = false;
            this.comboBoxDevice.SelectedIndexChanged += new System.EventHandler(this.comboBoxDevice_SelectedIndexChanged);
            // 
            // label_device
            // 
            this.label_device.AutoSize = true;
            this.label_device.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_device.Location = new System.Drawing.Point(12, 495);
            this.label_device.Name = "label_device";
            this.label_device.Size = new System.Drawing.Size(294, 16);
            this.label_device.TabIndex = 5;
            this.label_device.Text = "Before you begin, please close the browser";
            this.label_device.Visible = false;
            // 
            // pictureBox_info
            // 
            this.pictureBox_info.Image = global::PrilaNor._0.Properties.Resources.frame_c2;
            this.pictureBox_info.Location = new System.Drawing.Point(165, 135);
            this.pictureBox_info.Name = "pictureBox_info";
            this.pictureBox_info.Size = new System.Drawing.Size(465, 359);
            this.pictureBox_info.TabIndex = 6;
            this.pictureBox_info.TabStop = false;
            this.pictureBox_info.Visible = false;
            // 
            // pictureBox_disk
            // 
            this.pictureBox_disk.Image = global::PrilaNor._0.Properties.Resources.diskbar;
            this.pictureBox_disk.Location = new System.Drawing.Point(108, 528);
            this.pictureBox_disk.Name = "pictureBox_disk";
            this.pictureBox_disk.Size = new System.Drawing.Size(693, 18);
            this.pictureBox_disk.TabIndex = 7;
            this.pictureBox_disk.TabStop = false;
            this.pictureBox_disk.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer_message
            // 
            this.timer_message.Interval = 50;
            this.timer_message.Tick += new System.EventHandler(this.timer_message_Tick);
            // 
            // FavorityForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::PrilaNor._0.Properties.Resources.main_screen;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.pictureBox_disk);
            this.Controls.Add(this.pictureBox_info);
            this.Controls.Add(this.label_device);
            this.Controls.Add(this.comboBoxDevice);
            this.Controls.Add(this.checkBox_delete);
            this.Controls.Add(this.label_hit);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FavorityForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FavorityForm";
            this.Load += new System.EventHandler(this.FavorityForm_Load);
            this.Shown += new System.EventHandler(this.FavorityForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_disk)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
