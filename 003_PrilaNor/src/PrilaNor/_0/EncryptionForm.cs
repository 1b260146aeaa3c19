/*
 * Runs a borderless window with two modes: encryption and decryption. In encryption mode an
 * embedded ExplorerFileBox collects the selection, DialogScan expands it, and ProcessForm
 * processes it. In decryption mode a .spe file is opened and its header is parsed into the files,
 * folders and filesInfo lists. Those lists are mirrored into a hidden tree and browsed one folder
 * at a time in listViewFile, and the checked rows are handed to ProcessForm. Paths received
 * through WM_COPYDATA are queued in TaskQueue, and backup tasks it reports are run later from a
 * timer tick. Each child dialog is shown modally while this form is hidden, and the child's final
 * position is copied back so the window appears to stay in place.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PrilaNor._0
{
    /// <summary>
    /// Encryption form.
    /// </summary>
    public partial class EncryptionForm : Form
    {
        #region Private variables

        /// <summary>
        /// Form position while swith between EncryptionForm & ProcessForm. When the task ends, EncryptionForm will use this for it's position.
        /// </summary>
        public Point startPos;

        /// <summary>
        /// Shared with every child form created here; ReadString supplies every user-visible
        /// caption.
        /// </summary>
        Language languageBase;
        /// <summary>
        /// Receives tasks from WM_COPYDATA, signals backups through backupEvent, and is locked and
        /// released around each start action by setTaskStatus and clearTaskStatus.
        /// </summary>
        TaskQueue taskQueue;

        /// <summary>
        /// Root of the folder tree built from a decryption file's name list; its Text is the file
        /// name, and FullPath of any child minus this prefix gives the relative path stored in
        /// files and folders.
        /// </summary>
        TreeNode rootNode = new TreeNode();
        /// <summary>
        /// Tree node whose contents listViewFile currently shows; updateListView sets it, and the
        /// list handlers use its Level to tell the root listing (no ".." row) from a subfolder
        /// listing.
        /// </summary>
        TreeNode selectedNode = null;

        /// <summary>
        /// Small icons for listViewFile: index 0 is the folder image and index 1 onward follow
        /// defaultType, so the file rows, which use ImageIndex 1, get the icon of the first
        /// extension.
        /// </summary>
        ImageList listImage = new ImageList();
        /// <summary>
        /// Extensions whose shell icons and type names are loaded by buildFileImageList, in this
        /// order.
        /// </summary>
        string[] defaultType = new string[] { ".txt", ".xls", ".ppt", ".pdf", ".zip", ".rar", ".ini", ".doc", ".jpg", ".bmp", ".rtf" };
        /// <summary>
        /// Shell type names, one more than defaultType: slot 0 holds the folder type name, slot i+1
        /// the name for defaultType[i].
        /// </summary>
        string[] defaultIconType;

        /// <summary>
        /// Relative paths of the entries in the opened decryption file, in the order they appear in
        /// its header; for a file with no list it holds only the file's own name.
        /// </summary>
        List<string> files = new List<string>();
        /// <summary>
        /// Every folder that contains an entry, including ancestors of those folders, each listed
        /// once.
        /// </summary>
        List<string> folders = new List<string>();
        /// <summary>
        /// Six values per header entry: the entry's start offset followed by the five 64-bit values
        /// stored after its name.
        /// </summary>
        List<long> filesInfo = new List<long>();
        /// <summary>
        /// Relative paths sent to ProcessForm when decryption starts; rebuilt on every start.
        /// </summary>
        List<string> selectedList = new List<string>();
        /// <summary>
        /// Number of folder rows in the current listing, not counting the ".." row; rows after
        /// these are files.
        /// </summary>
        int folderCount = 0;

        /// <summary>
        /// Chooses which branch pictureBox_action_Click takes; set by the two mode buttons.
        /// </summary>
        bool isEncryption = true;

        /// <summary>
        /// True when the opened file lacks the list header, so it is handled as a single entry
        /// without browsing.
        /// </summary>
        bool ver2_0 = false;

        /// <summary>
        /// Hosted as a non-top-level child inside pictureBox_info; its selectedList drives the
        /// encryption mode.
        /// </summary>
        ExplorerFileBox explorerForm = null;

        PictureBoxClass encryption = new PictureBoxClass();
        PictureBoxClass decryption = new PictureBoxClass();
        PictureBoxClass detail = new PictureBoxClass();
        PictureBoxClass pictureBox_back = new PictureBoxClass();
        PictureBoxClass pictureBox_action = new PictureBoxClass();

        /// <summary>
        /// Set by backupEvent and read on the next backupTimer tick.
        /// </summary>
        string backupTaskName;
        Timer backupTimer = new Timer();

        /// <summary>
        /// Progress dialog kept between explorerFormScan or EncryptionForm_Shown and
        /// explorerFormReady, which disposes it.
        /// </summary>
        DialogForm scanForm;
        #endregion

        #region Interface declaration
        /// <summary>
        /// Window style flags cleared in the constructor to remove the title bar and the resizable
        /// frame.
        /// </summary>
        const int GWL_STYLE = -16;
        const uint WS_CAPTION = 0x00C00000;     //標題列 
        const uint WS_THICKFRAME = 0x00040000;  //可更改大小的視窗
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        #region Node check
        const int TVIF_STATE = 0x8;
        const int TVIS_STATEIMAGEMASK = 0xF000;
        const int TV_FIRST = 0x1100;
        const int TVM_SETITEM = (TV_FIRST + 63);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region File information
        /// <summary>
        /// Flags for SHGetFileInfo in buildFileImageList; with SHGFI_USEFILEATTRIBUTES the shell
        /// answers from the extension and attributes, so the named path need not exist.
        /// </summary>
        const uint SHGFI_ICON = 0x100;
        const uint SHGFI_LARGEICON = 0x0;
        const uint SHGFI_SMALLICON = 0x1;
        const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        const uint SHGFI_TYPENAME = 0x400;
        /// <summary>
        /// Layout of the Win32 SHFILEINFO record; the fixed 260 and 80 character buffers must match
        /// the native structure so Marshal.SizeOf passes the right size.
        /// </summary>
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
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(
         string pszPath,
         uint dwFileAttributes,
         ref SHFILEINFO psfi,
         uint cbSizeFileInfo,
         uint uFlags
        );
        #endregion

        #region Didn't move the window
        /// <summary>
        /// CS_DROPSHADOW is added in CreateParams; the hit-test values let WndProc turn clicks on
        /// the client area into caption drags.
        /// </summary>
        const int CS_DROPSHADOW = 0x00020000;
        const Int32 WM_COPYDATA = 0x4A;
        const Int32 WM_NCHITTEST = 0x84;
        const Int32 HT_CAPTION = 0x2;
        const Int32 HTCLIENT = 0x1;
        /// <summary>
        /// Receives the WM_COPYDATA payload; lpData is marshalled as an ANSI string pointer, so the
        /// sender must pass a null-terminated single-byte string.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// 暫存資料，用於返回訊息處理情況
            /// </summary>
            public IntPtr dwData;
            /// <summary>
            /// 資料大小
            /// </summary>
            public int cbData;
            /// <summary>
            /// 要傳送資料的物件
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PrilaNor._0.EncryptionForm"/> class.
        /// </summary>
        /// <param name="languageLibrary">Language library.</param>
        /// <param name="taskLibrary">Task library.</param>
        public EncryptionForm(Language languageLibrary, TaskQueue taskLibrary)
        {
            // Controls must exist before the handle is read and the designer-placed controls are
            // moved below.
            InitializeComponent();

            languageBase = languageLibrary;
            taskQueue = taskLibrary;

            //取消此類視窗的標題列和可更改視窗大小的設定
            uint windowSettings = (uint)EncryptionForm.GetWindowLong(this.Handle, GWL_STYLE);
            // Clearing WS_CAPTION and WS_THICKFRAME leaves a borderless, fixed-size window; moving
            // it is restored by the WM_NCHITTEST handling in WndProc.
            windowSettings &= ~WS_CAPTION;
            windowSettings &= ~WS_THICKFRAME;
            EncryptionForm.SetWindowLong(this.Handle, GWL_STYLE, windowSettings);

            // Set after the style change so the final size is not altered by removing the frame.
            Size = new Size(800, 600);

            #region Setup
            // The designer values are restated here, and most controls are then reparented into
            // pictureBox_info, so their locations below are relative to that picture box, not the
            // form.
            pictureBox_info.Location = new Point(10, 135);
            pictureBox_info.Size = new Size(780, 359);
            pictureBox_info.BackColor = Color.Transparent;

            Crypt_checkBox.Text = languageBase.ReadString("Delete original files", true);
            Crypt_checkBox.Location = new Point(15, 280);
            pictureBox_info.Controls.Add(Crypt_checkBox);

            // The two mode buttons start hidden; timer1_Tick shows them once the form is on
            // screen.
            encryption.Click += new EventHandler(encryption_Click);
            encryption.Location = new Point(500, 45);
            encryption.Size = new Size(120, 90);
            encryption.Image = global::PrilaNor._0.Properties.Resources.icon_encryption;
            encryption.text = languageBase.ReadString("Encryption", true);
            encryption.fontName = "Verdana";
            encryption.fontSize = 10;
            encryption.type = 0;
            encryption.bMoveIn = new SolidBrush(Color.Black);
            encryption.bMoveOut = new SolidBrush(Color.Black);
            encryption.Visible = false;
            Controls.Add(encryption);

            decryption.Click += new EventHandler(decryption_Click);
            decryption.Location = new Point(650, 45);
            decryption.Size = new Size(120, 90);
            decryption.Image = global::PrilaNor._0.Properties.Resources.icon_decryption;
            decryption.text = languageBase.ReadString("Decryption", true);
            decryption.fontName = "Verdana";
            decryption.fontSize = 10;
            decryption.type = 0;
            decryption.Visible = false;
            Controls.Add(decryption);

            detail.Click += new EventHandler(detail_Click);
            detail.Location = new Point(625, 275);
            detail.text = languageBase.ReadString("View list", true);
            detail.fontName = "Verdana";
            detail.fontSize = 8;
            detail.InitialImage = global::PrilaNor._0.Properties.Resources.button2_1;
            detail.Image = global::PrilaNor._0.Properties.Resources.button2;
            detail.type = 7;
            detail.Visible = false;
            pictureBox_info.Controls.Add(detail);

            label1.Text = languageBase.ReadString("Select an encryption File", true);
            label1.Location = new Point(10, 15);
            pictureBox_info.Controls.Add(label1);

            textBoxFile.Location = new Point(10, 40);
            textBoxFile.Size = new Size(707, 22);
            pictureBox_info.Controls.Add(textBoxFile);

            buttonBrowse.Location = new Point(720, 40);
            buttonBrowse.Size = new Size(31, 23);
            pictureBox_info.Controls.Add(buttonBrowse);

            textBoxPath.Location = new Point(10, 70);
            textBoxPath.Size = new Size(744, 15);
            pictureBox_info.Controls.Add(textBoxPath);

            listViewFile.Columns[0].Text = languageBase.ReadString("File", true);
            listViewFile.Location = new Point(10, 100);
            listViewFile.Size = new Size(760, 250);
            pictureBox_info.Controls.Add(listViewFile);

            // Starts in encryption mode; the matching isEncryption value is set right after.
            setupEncryptionForm();
            
            isEncryption = true;

            // Backup timer tick
            backupTimer.Interval = 100;
            // The tick handler stops the timer first, so each backupEvent call runs one backup
            // about 100 ms later on the UI thread.
            backupTimer.Tick += new EventHandler(backupTimer_Tick);

            pictureBox_back.Click += new EventHandler(pictureBox_back_Click);
            pictureBox_back.Location = new Point(630, 505);
            pictureBox_back.text = languageBase.ReadString("Back", true);
            pictureBox_back.fontName = "Verdana";
            pictureBox_back.fontSize = 9;
            pictureBox_back.InitialImage = global::PrilaNor._0.Properties.Resources.button2_1;
            pictureBox_back.Image = global::PrilaNor._0.Properties.Resources.button2;
            pictureBox_back.type = 7;
            pictureBox_back.Visible = false;
            Controls.Add(pictureBox_back);

            pictureBox_action.Click += new EventHandler(pictureBox_action_Click);
            pictureBox_action.Location = new Point(470, 505);
            pictureBox_action.text = languageBase.ReadString("Start", true);
            pictureBox_action.fontName = "Verdana";
            pictureBox_action.fontSize = 9;
            pictureBox_action.InitialImage = global::PrilaNor._0.Properties.Resources.button2_1;
            pictureBox_action.Image = global::PrilaNor._0.Properties.Resources.button2;
            pictureBox_action.type = 7;
            pictureBox_action.Visible = false;
            Controls.Add(pictureBox_action);

            // TopLevel must be false before a Form can be added to another control's Controls
            // collection.
            explorerForm = new ExplorerFileBox(Define.Enum_PopupForm_Lock, languageBase);
            explorerForm.TopLevel = false;
            pictureBox_info.Controls.Add(explorerForm);
            #endregion

        }

        /// <summary>
        /// Opens SelectedListForm over the explorer's current selection and does nothing when
        /// nothing is selected. The list object itself is handed over, not a copy.
        /// </summary>
        void detail_Click(object sender, EventArgs e)
        {
            if (explorerForm.selectedList.Count != 0)
            {
                SelectedListForm selectedForm = new SelectedListForm(languageBase);
                selectedForm.startPos = this.Location;
                selectedForm.selectedList = explorerForm.selectedList;

                // Hides this form while the modal dialog runs and then takes over the dialog's
                // final position, so the user sees one window that keeps its place.
                this.Visible = false;
                selectedForm.ShowDialog();
                this.Visible = true;
                this.Location = selectedForm.Location;
            }
        }


        /// <summary>
        /// Switches to decryption mode. The brushes mark the active button by drawing it in black
        /// and the other in the two blue shades.
        /// </summary>
        void decryption_Click(object sender, EventArgs e)
        {
            encryption.bMoveIn = new SolidBrush(Color.FromArgb(173, 228, 251));
			encryption.bMoveOut = new SolidBrush(Color.FromArgb(39, 170, 225));
			encryption.Refresh();
			
			decryption.bMoveIn = new SolidBrush(Color.Black);
			decryption.bMoveOut = new SolidBrush(Color.Black);
			decryption.Refresh();

            // Rebuilt on every switch to decryption mode; buildFileImageList disposes the previous
            // list before creating the new one.
            buildFileImageList();
            listViewFile.SmallImageList = listImage;

            setupDecryptionForm();
            isEncryption = false;
        }
        /// <summary>
        /// Switches back to encryption mode and shows the embedded explorer again, which
        /// setupDecryptionForm had hidden.
        /// </summary>
        void encryption_Click(object sender, EventArgs e)
        {
            encryption.bMoveIn = new SolidBrush(Color.Black);
			encryption.bMoveOut = new SolidBrush(Color.Black);
			encryption.Refresh();
			
			decryption.bMoveIn = new SolidBrush(Color.FromArgb(173, 228, 251));
			decryption.bMoveOut = new SolidBrush(Color.FromArgb(39, 170, 225));
			decryption.Refresh();

            setupEncryptionForm();
            isEncryption = true;

            explorerForm.Visible = true;
        }
        /// <summary>
        /// Shows the encryption-mode controls and hides the decryption ones; setupDecryptionForm is
        /// its exact mirror, and the explorer's visibility is handled by the click handlers.
        /// </summary>
        private void setupEncryptionForm()
        {
            Crypt_checkBox.Visible = true;
            detail.Visible = true;

            listViewFile.Visible = false;
            label1.Visible = false;
            textBoxFile.Visible = false;
            textBoxPath.Visible = false;
            buttonBrowse.Visible = false;
        }
        private void setupDecryptionForm()
        {
            label1.Visible = true;
            listViewFile.Visible = true;
            textBoxFile.Visible = true;
            textBoxPath.Visible = true;
            buttonBrowse.Visible = true;

            explorerForm.Visible = false;
            detail.Visible = false;
            Crypt_checkBox.Visible = false;
        }
        /// <summary>
        /// Adds a drop shadow to the window class, since the borderless window has no frame of its
        /// own.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams param = base.CreateParams;
                param.ClassStyle |= CS_DROPSHADOW;
                return param;
            }
        }
        /// <summary>
        /// Fills listImage with the folder image followed by one shell icon per defaultType
        /// extension, and fills defaultIconType with the matching shell type names.
        /// </summary>
        private void buildFileImageList()
        {
            this.listImage.Dispose();

            this.listImage = new ImageList();
            this.defaultIconType = new string[this.defaultType.Length + 1];

            // Index 0 must be the folder image, because updateListView and the owner-draw code use
            // ImageIndex 0 for folder rows and "..".
            this.listImage.Images.Add(global::PrilaNor._0.Properties.Resources.directory);

            string currentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            EncryptionForm.SHFILEINFO shinfo = new EncryptionForm.SHFILEINFO();
            // Asks only for the directory type name; the icon returned in this call is not added
            // to the list.
            SHGetFileInfo(currentDirectory, FILE_ATTRIBUTE_DIRECTORY, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_LARGEICON | SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME);
            this.defaultIconType[0] = shinfo.szTypeName;
            // Each pass reuses shinfo and adds the icon at index i + 1, keeping the image index
            // aligned with defaultIconType[i + 1].
            for (int i = 0; i < this.defaultType.Length; ++i)
            {
                EncryptionForm.SHGetFileInfo(this.defaultType[i], 128, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_LARGEICON | SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME);
                listImage.Images.Add(Icon.FromHandle(shinfo.hIcon));
                this.defaultIconType[i + 1] = shinfo.szTypeName;
            }
        }
        /// <summary>
        /// Places the form at the position handed over by the caller and starts the one-shot timer
        /// that reveals the controls.
        /// </summary>
        private void EncryptionForm_Load(object sender, EventArgs e)
        {
            timer1.Start();
            this.Location = startPos;
        }

        /// <summary>
        /// Stops itself on the first tick, so the reveal runs once after the form has appeared.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            Crypt_checkBox.Visible = true;
            pictureBox_action.Visible = true;
            pictureBox_back.Visible = true;
            encryption.Visible = true;
            decryption.Visible = true;
            detail.Visible = true;
            pictureBox_info.Visible = true;
            // Lets the newly shown controls paint before explorerForm.Show starts its own work.
            System.Windows.Forms.Application.DoEvents();

            // Both callbacks are attached before Show so they are in place when the explorer
            // starts reporting scan progress.
            explorerForm.formReady = new ExplorerFileBoxReady(explorerFormReady);
            explorerForm.formScan = new ExplorerFileBoxReady(explorerFormScan);
            explorerForm.Show();
        }

        /// <summary>
        /// Called by the explorer when its scan finishes; disposes any progress dialog and clears
        /// the field so it is not disposed twice.
        /// </summary>
        public void explorerFormReady()
        {
            if (scanForm != null)
            {
                scanForm.Dispose();
                scanForm = null;
            }
        }
        /// <summary>
        /// Called by the explorer when a scan starts. Centres a progress dialog over this form: an
        /// 800 x 600 form at (100, 50) with a 300 x 150 dialog gives (350, 275).
        /// </summary>
        public void explorerFormScan()
        {
            scanForm = new DialogForm();
            scanForm.startPos = new Point(Location.X + (Size.Width - scanForm.Size.Width) / 2,
                                          Location.Y + (Size.Height - scanForm.Height) / 2);
            scanForm.displayStr = languageBase.ReadString("Scaning", true);
            scanForm.Show();
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Shows the initial progress dialog, which explorerFormReady closes, and only from now on
        /// lets the task queue hand backup tasks to this form.
        /// </summary>
        private void EncryptionForm_Shown(object sender, EventArgs e)
        {
            scanForm = new DialogForm();
            scanForm.startPos = new Point(Location.X + (Size.Width - scanForm.Size.Width) / 2,
                                          Location.Y + (Size.Height - scanForm.Height) / 2);
            scanForm.displayStr = languageBase.ReadString("Scan storage device", true);
            scanForm.Show();

            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
        }
        /// <summary>
        /// Only records the task name and starts backupTimer, so the backup runs later from the
        /// form's own timer tick rather than inside the caller.
        /// </summary>
        public void backupEvent(string taskName)
        {
            this.backupTaskName = taskName;
            backupTimer.Start();
        }
        /// <summary>
        /// Runs one queued backup task. The task file is "&lt;startup folder&gt;\Task
        /// Info\&lt;name&gt;.bin"; if the resolved path falls outside that folder, for a name such
        /// as "..\x", the task is dropped from the queue without running.
        /// </summary>
        private void backupTimer_Tick(object sender, EventArgs e)
        {
            backupTimer.Stop();

            string taskFolder = Path.GetFullPath(Path.Combine(System.Windows.Forms.Application.StartupPath, "Task Info"));
            string taskFile = Path.GetFullPath(Path.Combine(taskFolder, backupTaskName + ".bin"));
            // The trailing separator stops a sibling folder such as "Task Info2" from passing the
            // prefix test.
            string folderPrefix = taskFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? taskFolder : taskFolder + Path.DirectorySeparatorChar;
            if (!taskFile.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase))
            {
                taskQueue.removeFirstTask();
                taskQueue.clearTaskStatus();
                return;
            }

            // A null entry list with ProcessMode.BACKUP makes ProcessForm work from taskFile; the
            // name shown is the head of the queue, the task that removeFirstTask then removes.
            ProcessForm processForm = new ProcessForm(languageBase, taskQueue, null, ProcessMode.BACKUP);
            processForm.taskFile = taskFile;
            processForm.startPos = this.Location;
            processForm.taskName = taskQueue.taskPool[0];
            processForm.autoClose = true;

            // Same hide, show-modally, take-position pattern as the other child dialogs.
            this.Visible = false;
            processForm.ShowDialog();
            this.Visible = true;
            this.Location = processForm.Location;

            // Both calls run after every backup attempt, freeing the queue for the next task and
            // for the start button.
            taskQueue.removeFirstTask();
            taskQueue.clearTaskStatus();
        }
        /// <summary>
        /// Handles two messages itself and passes every other one to the base window procedure.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case WM_COPYDATA: //處理WM_COPYDATA訊息
                    // Each WM_COPYDATA message carries one task string, which is appended to the
                    // task queue.
                    COPYDATASTRUCT cds = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                    taskQueue.addTask(cds.lpData);
                    break;
                case WM_NCHITTEST:
                    // DefWndProc computes the real hit-test result first; a hit on the client area
                    // is then reported as a caption hit, so dragging anywhere on the borderless
                    // form moves it.
                    base.DefWndProc(ref m);
                    if ((Int32)m.Result == HTCLIENT)
                        m.Result = (IntPtr)HT_CAPTION;
                    else
                        base.WndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Closing is the only exit from this window; the back button has no other effect.
        /// </summary>
        private void pictureBox_back_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Starts the action for the current mode. setTaskStatus acts as a lock, and if it fails
        /// the method returns without touching the queue status. Every other path releases the lock
        /// through clearTaskStatus at the end.
        /// </summary>
        private void pictureBox_action_Click(object sender, EventArgs e)
        {
            if (taskQueue.setTaskStatus() == false)
            {
                return;
            }

            if (isEncryption)
            {
                if (explorerForm.selectedList.Count != 0)
                {
                    // DialogScan expands the explorer's selection into file lists; a copy of its
                    // result is kept before the dialog is disposed.
                    DialogScan scanFileForm = new DialogScan(languageBase, explorerForm.selectedList);
                    scanFileForm.startPos = new Point(Location.X + (Size.Width - scanFileForm.Size.Width) / 2,
                                                      Location.Y + (Size.Height - scanFileForm.Height) / 2);
                    scanFileForm.ShowDialog();
                    List<List<string>> expandList = new List<List<string>>(scanFileForm.expandList);
                    scanFileForm.Dispose();
                    scanFileForm = null;

                    if (expandList.Count == 0)
                    {
                        MessageBox.Show(languageBase.ReadString("file not found", true));
                    }
                    else
                    {
                        // Mode 1 is the encryption process; the checkbox decides whether source
                        // files are deleted afterwards.
                        ProcessForm processForm = new ProcessForm(languageBase, taskQueue, expandList, 1);
                        processForm.startPos = this.Location;
                        processForm.IsDelSourceFiles = Crypt_checkBox.Checked;

                        this.Visible = false;
                        processForm.ShowDialog();
                        this.Visible = true;
                        this.Location = processForm.Location;

                        // Clears the explorer's selection and refreshes its view so the next run
                        // starts empty.
                        explorerForm.cleanSelectedContent();
                        explorerForm.scanListView();
                    }
                }
                else
                {
                    MessageBox.Show(languageBase.ReadString("No files selected", true));
                }
            }
            else
            {
                // Decryption runs only when at least one row is checked.
                int checkCounter = 0;
                foreach (ListViewItem item in listViewFile.Items)
                {
                    checkCounter += item.Checked ? 1 : 0;
                }
                if (checkCounter != 0)
                {
                    selectedList.Clear();
                    // destFolder is the directory part of the chosen file, trailing separator
                    // included: "C:\d\x.spe" gives "C:\d\".
                    string fileName = Delimon.Win32.IO.Path.GetFileName(textBoxFile.Text);
                    string destFolder = textBoxFile.Text.Substring(0, textBoxFile.Text.Length - fileName.Length);
                    if (ver2_0)
                    {
                        // For a single-entry file the entry is the file name without its last four
                        // characters, ".spe" for names the browse dialog allows.
                        selectedList.Add(files[0].Substring(0, files[0].Length - 4));
                    }
                    else
                    {
                        // At the root listing every entry of the file is selected, whichever rows
                        // are checked.
                        if (selectedNode.Parent == null)
                        {
                            selectedList = new List<string>(files);
                        }
                        else
                        {
                            // Relative path of the shown folder: for FullPath "x.spe\A\B" with
                            // root "x.spe" this gives "A\B".
                            string path = selectedNode.FullPath.Substring(rootNode.FullPath.Length + 1);

                            // 若非根目錄，且root folder沒選取
                            if (selectedNode.Parent != null && listViewFile.Items[0].Checked)
                            {
                                // A checked ".." row, always row 0 in a subfolder, selects
                                // everything under the shown folder.
                                scanFile(path);
                            }
                            else
                            {
                                // 加入選取的檔案列表
                                for (int i = selectedNode.Parent.Level == 0 ? 0 : 1; i < listViewFile.Items.Count; ++i)
                                {
                                    // Rows 1 to folderCount are folders and are expanded through
                                    // scanFile; later rows are files. With folderCount 2 and rows
                                    // [.., F1, F2, a.txt], checked rows 1 and 2 add all files
                                    // under F1 and F2, and row 3 adds "path\a.txt". Row 0 is
                                    // unchecked here, so starting at 0 or 1 reaches the same rows.
                                    ListViewItem item = listViewFile.Items[i];
                                    if (item.Checked)
                                    {
                                        if (i - 1 < folderCount)
                                        {
                                            scanFile(path + '\\' + item.Text);
                                        }
                                        else
                                        {
                                            selectedList.Add(path + '\\' + item.Text);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // ProcessForm takes a list of lists; decryption always sends one inner list.
                    List<List<string>> entryList = new List<List<string>>();
                    entryList.Add(selectedList);

                    // Mode 2 is decryption; filesInfo and files are passed by reference so
                    // ProcessForm can find each selected entry's offsets by its position in files.
                    ProcessForm processForm = new ProcessForm(languageBase, taskQueue, entryList, 2);
                    processForm.startPos = this.Location;
                    processForm.ver2_0 = ver2_0;
                    processForm.encryptionFile = textBoxFile.Text;
                    processForm.destFolder = destFolder;
                    processForm.filesInfo = filesInfo;
                    processForm.fileIndex = files;
                    this.Visible = false;
                    processForm.ShowDialog();
                    this.Visible = true;
                    this.Location = processForm.Location;

                    // Unchecks every row so a finished run does not carry its selection into the
                    // next one.
                    for (int i = 0; i < listViewFile.Items.Count; ++i)
                    {
                        listViewFile.Items[i].Checked = false;
                    }
                }
            }

            taskQueue.clearTaskStatus();
        }
        

        /// <summary>
        /// Loads a .spe file and fills the decryption view. All state from a previously opened file
        /// is reset first, so a failed read leaves an empty view rather than stale entries.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.RestoreDirectory = true;
            dlg.Filter = "JALVAVEL Files (*.spe)|*.spe";
            dlg.Title = languageBase.ReadString("Select an encryption File", true);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                folders.Clear();
                files.Clear();
                filesInfo.Clear();
                ver2_0 = false;
                folderCount = 0;

                rootNode.Nodes.Clear();
                // Renaming the root changes FullPath of every node, which is why relative paths
                // are always cut using rootNode.FullPath.Length.
                rootNode.Text = Delimon.Win32.IO.Path.GetFileName(dlg.FileName);
                textBoxFile.Text = dlg.FileName;
                // The root must belong to a TreeView for FullPath to be available; the hidden
                // treeViewPath exists to hold it, and it is added only once.
                if (treeViewPath.Nodes.Count == 0)
                {
                    treeViewPath.Nodes.Add(rootNode);
                }

                FileStream fs = null;
                if (openFile(ref fs, dlg.FileName))
                {
                    int type = 0;

                    if (checkHead(fs, ref type))
                    {
                        // Files without the list header are handled as one entry named after the
                        // file, with the ".spe" removed for display.
                        if (type == 0) // new ver.
                        {
                            ver2_0 = true;
                            selectedNode = rootNode;

                            files.Add(Delimon.Win32.IO.Path.GetFileName(dlg.FileName));
                            
                            listViewFile.Items.Clear();
                            ListViewItem item = new ListViewItem();
                            string fileName = Delimon.Win32.IO.Path.GetFileName(dlg.FileName);
                            item.Text = fileName.Substring(0, fileName.Length - 4);
                            item.ImageIndex = 0;                            
                            listViewFile.Items.Add(item);
                        }
                        else // old ver.
                        {
                            // The header records its own total length; 0 means the read failed.
                            int headLength = readHeadLength(fs);

                            if (headLength != 0)
                            {
                                if (readFileList(fs, headLength))
                                {
                                    if (folders.Count != 0)
                                    {
                                        // Sorting puts sibling nodes in the same order that
                                        // updateListView lists folders, which
                                        // listViewFile_ItemActivate relies on when it maps a row
                                        // index to a child node.
                                        folders.Sort();
                                        for (int i = 0; i < folders.Count; ++i)
                                        {
                                            buildNode(folders[i]);
                                        }
                                    }

                                    // Starts browsing at the root.
                                    updateListView(rootNode);
                                }
                                else
                                {
                                    MessageBox.Show(languageBase.ReadString("A read error occurred", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            else
                            {
                                MessageBox.Show(languageBase.ReadString("A read error occurred", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(languageBase.ReadString("A read error occurred", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(languageBase.ReadString("Failed", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Closes the stream on every path, including after read errors.
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// Handles row activation (a two-click activation). In a subfolder, row 0 ("..") moves to
        /// the parent; folder rows open the matching child node. File rows do nothing.
        /// </summary>
        private void listViewFile_ItemActivate(object sender, EventArgs e)
        {
            if (listViewFile.SelectedItems.Count == 1)
            {
                ListViewItem item = listViewFile.SelectedItems[0];
                int startIndex = selectedNode.Level == 0 ? 0 : 1;

                // 若非根目錄，且選到第一個項目
                if (startIndex > 0 && item.Index == 0)
                {
                    updateListView(selectedNode.Parent);
                }
                else
                {
                    // Row index minus the ".." offset gives the child node index: in a subfolder
                    // row 2 opens Nodes[1], at the root row 2 opens Nodes[2].
                    if (item.Index - startIndex < folderCount)
                    {
                        int nodeIndex = item.Index - startIndex;
                        updateListView(selectedNode.Nodes[nodeIndex]);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false when the file cannot be opened, leaving fs null, and any exception is
        /// swallowed.
        /// </summary>
        private bool openFile(ref FileStream fs, string fileName)
        {
            bool ret = false;
            try
            {
                fs = Delimon.Win32.IO.File.OpenRead(fileName);
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }
        /// <summary>
        /// Reads the first 16 bytes as ASCII. An exact match with the list header gives type 1, and
        /// anything else, including a short file, gives type 0. The result is false only if reading
        /// throws.
        /// </summary>
        private bool checkHead(FileStream fs, ref int type)
        {
            bool ret = false;
            try
            {
                byte[] headBytes = new byte[16];
                fs.Read(headBytes, 0, headBytes.Length);
                string fileHead = System.Text.Encoding.ASCII.GetString(headBytes);
                if (fileHead == "<SP Widget 1.00>")
                {
                    type = 1;
                }
                else
                {
                    type = 0;
                }
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }
        /// <summary>
        /// Reads the next 4 bytes as an Int32 in BitConverter's native byte order; returns 0 on
        /// failure, which the caller reports as a read error.
        /// </summary>
        private int readHeadLength(FileStream fs)
        {
            int length = 0;

            try
            {
                byte[] lengthBytes = new byte[4];
                fs.Read(lengthBytes, 0, lengthBytes.Length);

                length = BitConverter.ToInt32(lengthBytes, 0);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return length;
        }
        /// <summary>
        /// Parses the name list that follows the 16-byte header and 4-byte length, so length - 20
        /// bytes remain: a header length of 120 leaves 100 bytes. Each entry is a UTF-16 name, a
        /// "*" terminator, then five Int64 values; a length under 20 throws and makes the method
        /// return false.
        /// </summary>
        private bool readFileList(FileStream fs, int length)
        {
            bool ret = false;
            try
            {
                byte[] listBytes = new byte[length - 20];
                fs.Read(listBytes, 0, listBytes.Length);
                int offset = 0;
                int nameStart = 0;
                // The first entry's data starts right after the header, so its offset equals the
                // header length.
                long filePos = length;
                while (offset != listBytes.Length)
                {
                    // The names are UTF-16, so the '*' that ends one is the two bytes 2A 00 at an
                    // even offset.
                    if (listBytes[offset] == 0x2a && listBytes[offset + 1] == 0)
                    {
                        // The name spans from nameStart to the terminator, with the terminator
                        // excluded.
                        byte[] nameBytes = new byte[offset - nameStart];
                        Array.Copy(listBytes, nameStart, nameBytes, 0, nameBytes.Length);
                        files.Add(Encoding.Unicode.GetString(nameBytes));
                        checkFolderList(files[files.Count - 1]);
                        // Six values are stored per entry: its start offset, then the five stored
                        // values. With a header length of 120 and a first value of 500, the entry
                        // records 120 and the next entry starts at 620.
                        filesInfo.Add(filePos);
                        offset += 2;
                        // The five values are read only when 40 bytes remain; otherwise nameStart
                        // is left where it was.
                        if (listBytes.Length - offset >= 40)
                        {
                            byte[] valueBytes = new byte[8];
                            for (int i = 0; i < 5; ++i)
                            {
                                Array.Copy(listBytes, offset, valueBytes, 0, 8);
                                long value = BitConverter.ToInt64(valueBytes, 0);
                                if (i == 0)
                                {
                                    filePos += value;
                                }
                                filesInfo.Add(value);
                                offset += 8;
                            }
                            nameStart = offset;
                        }
                    }
                    else
                    {
                        // Steps two bytes at a time so that only even offsets, the start of each
                        // UTF-16 character, are tested for the terminator.
                        offset += 2;
                    }
                }
                
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }
        /// <summary>
        /// Adds the parent folder of a path and, recursively, each ancestor, skipping those already
        /// listed. "A\B\c.txt" adds "A\B" and then "A"; a name without a separator adds nothing.
        /// </summary>
        private void checkFolderList(string name)
        {
            string[] parts = name.Split('\\');
            if (parts.Length == 1)
            {
                return;
            }

            string parentFolder = name.Substring(0, name.Length - parts[parts.Length - 1].Length - 1);
            bool isListed = false;
            for (int i = 0; i < folders.Count; ++i)
            {
                if (folders[i] == parentFolder)
                {
                    isListed = true;
                    break;
                }
            }
            if (!isListed)
            {
                folders.Add(parentFolder);
                // Its parents are listed too, also one that holds only folders.
                checkFolderList(parentFolder);
            }
        }
        /// <summary>
        /// Walks down from the root, following existing children whose text matches each path
        /// segment, then creates the remaining segments. For "A\B" with only "A" present, it finds
        /// A and adds B beneath it.
        /// </summary>
        private void buildNode(string path)
        {
            string[] folderTree = path.Split('\\');
            TreeNode currentNode = rootNode;
            int j = 0;
            bool find = false;

            for (; j < folderTree.Length; ++j)
            {
                find = false;
                for (int i = 0; i < currentNode.Nodes.Count; ++i)
                {
                    if (currentNode.Nodes[i].Text == folderTree[j])
                    {
                        currentNode = currentNode.Nodes[i];
                        find = true;
                        break;
                    }
                }

                if (!find)
                {
                    break;
                }
            }
            for (; j < folderTree.Length; ++j)
            {
                currentNode = addNode(currentNode, folderTree[j]);
            }
        }
        /// <summary>
        /// Creates a child node with the given text and returns it so buildNode can keep
        /// descending.
        /// </summary>
        private TreeNode addNode(TreeNode parent, string text)
        {
            TreeNode node = new TreeNode();
            node.Text = text;
            parent.Nodes.Add(node);
            return node;
        }
        /// <summary>
        /// Fills listViewFile with the contents of one tree node and makes it the current node. In
        /// a subfolder the rows are "..", then the direct subfolders, then the direct files. At the
        /// root they are the distinct top-level folders, or, when the file has no folders, only its
        /// first entry.
        /// </summary>
        private void updateListView(TreeNode node)
        {
            selectedNode = node;
            listViewFile.Items.Clear();

            string relativePath = "";
            string[] pathParts = null;

            if (node.Parent != null)
            {
                // Strips the root name and its separator from FullPath to get the same relative
                // form that files and folders use.
                relativePath = node.FullPath.Substring(rootNode.FullPath.Length + 1);
                pathParts = relativePath.Split('\\');
                textBoxPath.Text = "";
                for (int i = 0; i < pathParts.Length; ++i)
                {
                    // Builds the display path with leading and trailing separators: "A\B" is shown
                    // as "\A\B\".
                    textBoxPath.Text += '\\' + pathParts[i];
                }
                textBoxPath.Text += '\\';

                ListViewItem folder = new ListViewItem();
                folder.Text = "..";
                folder.ImageIndex = 0;
                listViewFile.Items.Add(folder);

                for (int i = 0; i < folders.Count; ++i)
                {
                    // Appending a separator to both sides makes "A\B" match "A\B\C" but not
                    // "A\BC". The segment count then keeps only direct children.
                    if ((folders[i] + '\\').IndexOf(relativePath + '\\') == 0)
                    {
                        string[] parts = folders[i].Split('\\');
                        if (parts.Length == pathParts.Length + 1)
                        {
                            folder = new ListViewItem();
                            folder.Text = parts[parts.Length - 1];
                            folder.ImageIndex = 0;
                            listViewFile.Items.Add(folder);
                        }
                    }
                }
                // The ".." row is not counted as a folder.
                folderCount = listViewFile.Items.Count - 1;

                for (int i = 0; i < files.Count; ++i)
                {
                    if ((files[i] + '\\').IndexOf(relativePath + '\\') == 0)
                    {
                        string[] parts = files[i].Split('\\');
                        if (parts.Length == pathParts.Length + 1)
                        {
                            ListViewItem file = new ListViewItem();
                            file.Text = parts[parts.Length - 1];
                            // Every file row uses image 1, the icon of the first defaultType
                            // extension.
                            file.ImageIndex = 1;
                            listViewFile.Items.Add(file);
                        }
                    }
                }
            }
            else
            {
                textBoxPath.Text = "\\";
                if (folders.Count != 0)
                {
                    // Each top-level name is added once, however many subfolders share it.
                    List<string> topFolders = new List<string>();
                    for (int i = 0; i < folders.Count; ++i)
                    {
                        string[] parts = folders[i].Split('\\');

                        bool add = true;
                        for (int j = 0; j < topFolders.Count; ++j)
                        {
                            if (topFolders[j] == parts[0])
                            {
                                add = false;
                                break;
                            }
                        }

                        if (add)
                        {
                            ListViewItem folder = new ListViewItem();
                            folder.Text = parts[0];
                            folder.ImageIndex = 0;
                            listViewFile.Items.Add(folder);
                            topFolders.Add(parts[0]);
                        }
                    }
                    // At the root there is no ".." row, so every row so far is a folder.
                    folderCount = listViewFile.Items.Count;
                }
                else
                {
                    ListViewItem file = new ListViewItem();
                    file.Text = files[0];
                    file.ImageIndex = 1;
                    listViewFile.Items.Add(file);
                }
            }
        }
        /// <summary>
        /// Adds every entry under the given relative folder, at any depth, to selectedList. The
        /// trailing separator keeps "A\B" from matching "A\BC\d".
        /// </summary>
        private void scanFile(string path)
        {
            for (int i = 0; i < files.Count; ++i)
            {
                if ((files[i] + '\\').IndexOf(path + '\\') == 0)
                {
                    selectedList.Add(files[i]);
                }
            }
        }

        /// <summary>
        /// Column headers keep the standard look even though the list is owner-drawn.
        /// </summary>
        private void listViewFile_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Rows from startIndex onward use default drawing. Only the ".." row of a subfolder
        /// listing is painted here: its background, then its icon 20 pixels and its text 37 pixels
        /// from the cell's left edge.
        /// </summary>
        private void listViewFile_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            int startIndex = selectedNode.Level == 0 ? 0 : 1;
            if (e.ItemIndex >= startIndex)
            {
                e.DrawDefault = true;
            }
            else
            {
                e.DrawBackground();
                e.Graphics.DrawImage(e.Item.ImageList.Images[e.Item.ImageIndex], e.SubItem.Bounds.Location.X + 20, e.SubItem.Bounds.Location.Y);
                e.Graphics.DrawString(e.SubItem.Text, e.SubItem.Font, new SolidBrush(e.SubItem.ForeColor), e.SubItem.Bounds.Location.X + 37, e.SubItem.Bounds.Location.Y);
            }
        }
    }
}
