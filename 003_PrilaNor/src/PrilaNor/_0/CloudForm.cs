/*
 * Lets the user sign in to Dropbox through the SharpBox library, browse the account's folders in a
 * list view, upload files that were picked or dropped, download checked files, and run backup
 * tasks sent by other windows. The constructor strips the window frame and moves the designer
 * controls into pictureBox_cloud; Load starts timer1, which shows the Dropbox button, and
 * dropbox_Click either reopens a saved token file or starts a browser login, both ending in
 * loginAlreadyDropBox, which lists the root folder. textBoxPath holds "Home" plus the current
 * remote path, and every method reads the current folder back from it with Substring(4).
 * nowDirectoryCount marks where folder rows end and file rows begin. fileList is shared by upload,
 * download, drop and folder scan, and each transfer hands it with dropBoxStorage to a modal
 * ProcessForm while this window is hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using System.Drawing;
using AppLimit.CloudComputing.SharpBox;
using AppLimit.CloudComputing.SharpBox.StorageProvider.DropBox;

namespace PrilaNor._0
{
    /// <summary>網路磁碟機</summary>
    public partial class CloudForm : Form
    {
        #region 常數宣告
        /// <summary>
        /// The constructor passes GWL_STYLE, WS_CAPTION and WS_THICKFRAME to
        /// GetWindowLong/SetWindowLong to clear the title bar and the sizing border from this
        /// window's style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const uint WS_CAPTION = 0xC00000;
        private const uint WS_THICKFRAME = 0x00040000;
        private const int TVIF_STATE = 8;
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TV_FIRST = 0x1100;
        private const int TVM_SETITEM = TV_FIRST + 63;
        /// <summary>
        /// The constructor combines these shell flags in its SHGetFileInfo calls; with
        /// SHGFI_USEFILEATTRIBUTES the shell works from the attribute value passed in, so the
        /// ".txt" path used there does not have to exist on disk.
        /// </summary>
        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_LARGEICON = 0x000000000;
        private const uint SHGFI_SMALLICON = 0x000000001;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint SHGFI_TYPENAME = 0x000000400;
        /// <summary>
        /// Passed as the attribute in the second SHGetFileInfo call so that the shell returns the
        /// type name it uses for folders.
        /// </summary>
        private const uint FILE_ATTRIBUTE_DIRECTORY = 16;
        private const int CS_DROPSHADOW = 0x20000;

        /// <summary>
        /// The same key and secret are passed to GetDropBoxRequestToken in loginFunction and to
        /// ExchangeDropBoxRequestTokenIntoAccessToken in BuildUserToken, so both calls must see
        /// identical values.
        /// </summary>
        private const string appKey = "YOUR_DROPBOX_APP_KEY";
        private const string appSecret = "YOUR_DROPBOX_APP_SECRET";
        /// <summary>
        /// loginweb_Navigated tests each visited URL for these two strings by substring search,
        /// checking the accept URL first.
        /// </summary>
        private const string accept_CallbackUrl = "https://www.dropbox.com/home";
        private const string cancel_CallbackUrl = "https://www.dropbox.com/home#!/home";
        #endregion



        #region 函式區域宣告
        /// <summary>
        /// The constructor uses these user32 imports to rewrite the window style; SendMessage is
        /// declared alongside them.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 獲取檔或資料夾訊息
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);
        #endregion

        #region 變數宣告
        /// <summary>
        /// The caller sets this before showing the form, and CloudForm_Load moves the window to it.
        /// </summary>
        public Point startPos;                                      // 程式啟動座標位置
        private string backupTaskName;                              // 備份工作名稱
        private Language languageBase;                              // 語系物件
        private TaskQueue taskQueue;                                // 工作佇列
        private WebBrowser loginweb;
        private string user_name;
        private string user_id;
        private string folderTypeName;                              // 資料夾字串
        private string fileTypeName;                                // 檔案字串
        private DropBoxConfiguration config;
        private DropBoxRequestToken requestToken;
        /// <summary>
        /// Holds the count of leading list rows that are folders, including the ".." row. Rows at
        /// this index and after are files. updateListViewDropBox sets it, and the upload duplicate
        /// check, ItemActivate and DrawSubItem all rely on it.
        /// </summary>
        private int nowDirectoryCount;                              // 現行資料夾數量
        /// <summary>
        /// dropbox_Click sets this to 0; ItemActivate and dropCopyFile act only while it is 0.
        /// </summary>
        private int type;                                           // 左鍵按下是dropbox還是google
        /// <summary>
        /// Opened in dropbox_Click from a saved token or in BuildUserToken after a browser login.
        /// The back and logout buttons close it, and each ProcessForm receives it for the transfer.
        /// </summary>
        private CloudStorage dropBoxStorage;                        // DropBox雲端空間
        /// <summary>
        /// Progress dialog shown during saved-token login and during a folder scan; each user
        /// disposes it and sets this back to null.
        /// </summary>
        private DialogForm scanForm = null;
        #endregion

        #region 常用功能
        /// <summary>資料傳遞</summary>
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// Field order must match the structure that WM_COPYDATA's lParam points to; lpData is
            /// marshalled as an ANSI string and becomes the task name passed to taskQueue.addTask.
            /// </summary>
            public IntPtr dwData;	            // 參數
            public int cbData;	                // 長度
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;	            // 資料
        }

        /// <summary>檔案資訊</summary>
        public struct SHFILEINFO
        {
            /// <summary>
            /// Field order and the fixed string sizes 260 and 80 must match the native structure,
            /// because Marshal.SizeOf(info) is passed to SHGetFileInfo as the buffer size.
            /// </summary>
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }
        #endregion

        #region 建構與解構函式
        /// <summary>
        /// languageLibrary is used right away for labels, so it must not be null.
        /// InitializeComponent has to run first because every later step repositions or re-parents
        /// controls that it creates.
        /// </summary>
        public CloudForm(Language languageLibrary, TaskQueue taskLibrary)
        {
            InitializeComponent();

            // 初始化變數
            languageBase = languageLibrary;
            taskQueue = taskLibrary;

            // 把這子視窗改變無邊框效果
            uint style = (uint)GetWindowLong(this.Handle, GWL_STYLE);
            // Reading this.Handle creates the native window here. Both bits are cleared before the
            // style is written back, leaving a borderless window; WndProc's hit-test handling
            // makes it draggable again.
            style &= ~WS_CAPTION;
            style &= ~WS_THICKFRAME;
            SetWindowLong(this.Handle, GWL_STYLE, style);

            // 初始化物件大小位置
            this.Size = new System.Drawing.Size(800, 600);

            // 更新文字
            pictureBox_info.Location = new System.Drawing.Point(165, 135);
            // Replaces the designer sizes. pictureBox_cloud grows to 780x390 because it becomes
            // the container for the path box, account name, list and same-name options below.
            pictureBox_info.Size = new System.Drawing.Size(465, 359);
            pictureBox_info.BackColor = System.Drawing.Color.Transparent;
            pictureBox_cloud.BackColor = System.Drawing.Color.Transparent;
            pictureBox_cloud.Location = new System.Drawing.Point(10, 135);
            pictureBox_cloud.Size = new System.Drawing.Size(780, 390);

            // From here on each control is added to pictureBox_cloud, so its Location is relative
            // to that box, and the control is only seen while pictureBox_cloud is visible too.
            textBoxPath.Location = new System.Drawing.Point(10, 40);
            textBoxPath.Size = new System.Drawing.Size(744, 15);
            pictureBox_cloud.Controls.Add(textBoxPath);

            // drawAccountName fills this box with a bitmap of the account label after login.
            boxName.Visible = false;
            boxName.Location = new System.Drawing.Point(10, 10);
            boxName.Size = new System.Drawing.Size(750, 20);
            pictureBox_cloud.Controls.Add(boxName);

            listViewContent.Location = new System.Drawing.Point(10, 70);
            listViewContent.Size = new System.Drawing.Size(755, 250);
            pictureBox_cloud.Controls.Add(listViewContent);

            label_same.Location = new System.Drawing.Point(10, 330);
            label_same.Text = languageBase.ReadString("Process same file name", true);
            pictureBox_cloud.Controls.Add(label_same);

            flowLayoutPanel1.Location = new System.Drawing.Point(10, 350);
            flowLayoutPanel1.Size = new System.Drawing.Size(730, 39);
            pictureBox_cloud.Controls.Add(flowLayoutPanel1);

            // Override is the default, so same-name files are overwritten on upload and download
            // unless Skip is chosen; both radios share flowLayoutPanel1, so only one can be
            // checked.
            radioButton_Same2Override.Checked = true;
            radioButton_Same2Override.Text = languageBase.ReadString("Override", true);
            radioButton_Same2Skip.Text = languageBase.ReadString("Skip", true);

            // backupEvent only records the task name and starts this 100 ms timer; the tick does
            // the work later on the UI thread, after the caller that raised the event has
            // returned.
            backupTimer.Interval = 100;
            this.backupTimer.Tick += new System.EventHandler(this.backupTimer_Tick);

            #region 下載按鈕
            // The download and upload buttons stay hidden until changeItemState(true) runs after a
            // successful login.
            download.Click += new System.EventHandler(this.download_Click);
            download.Location = new System.Drawing.Point(500, 45);
            download.Size = new System.Drawing.Size(120, 90);
            download.Image = global::PrilaNor._0.Properties.Resources.icon_download;
            download.text = languageBase.ReadString("Download", true);
            download.fontName = "Verdana";
            download.fontSize = 10;
            download.type = 0;
            download.Visible = false;
            this.Controls.Add(download);
            #endregion

            #region 上傳按鈕
            upload.Click += new System.EventHandler(this.upload_Click);
            upload.Location = new System.Drawing.Point(650, 45);
            upload.Size = new System.Drawing.Size(120, 90);
            upload.Image = global::PrilaNor._0.Properties.Resources.icon_upload;
            upload.text = languageBase.ReadString("Upload", true);
            upload.fontName = "Verdana";
            upload.fontSize = 10;
            upload.type = 0;
            upload.Visible = false;
            this.Controls.Add(upload);
            #endregion

            #region dropbox登入
            // The Dropbox button sits inside pictureBox_info and becomes visible on timer1's first
            // tick.
            dropbox.Click += new System.EventHandler(this.dropbox_Click);
            dropbox.Location = new System.Drawing.Point(170, 70);
            dropbox.Size = new System.Drawing.Size(120, 160);
            dropbox.Image = global::PrilaNor._0.Properties.Resources.icon_dropbox;
            dropbox.text = "Dropbox";
            dropbox.fontName = "Verdana";
            dropbox.fontSize = 12;
            dropbox.type = 0;
            dropbox.Visible = false;
            pictureBox_info.Controls.Add(dropbox);
            #endregion

            #region 工作決定按鈕
            // Back and logout sit at the bottom of the form; back is revealed by timer1, logout
            // only by changeItemState(true).
            pictureBox_back.Click += new System.EventHandler(this.pictureBox_back_Click);
            pictureBox_back.Location = new System.Drawing.Point(640, 540);
            pictureBox_back.text = languageBase.ReadString("Back", true);
            pictureBox_back.fontName = "Verdana";
            pictureBox_back.fontSize = 9;
            pictureBox_back.InitialImage = global::PrilaNor._0.Properties.Resources.button2_1;
            pictureBox_back.Image = global::PrilaNor._0.Properties.Resources.button2;
            pictureBox_back.type = 7;
            pictureBox_back.Visible = false;
            this.Controls.Add(pictureBox_back);
            #endregion

            #region 登出
            pictureBox_logout.Click += new System.EventHandler(this.pictureBox_logout_Click);
            pictureBox_logout.Location = new System.Drawing.Point(470, 540);
            pictureBox_logout.text = languageBase.ReadString("Logout", true);
            pictureBox_logout.fontName = "Verdana";
            pictureBox_logout.fontSize = 9;
            pictureBox_logout.InitialImage = global::PrilaNor._0.Properties.Resources.button2_1;
            pictureBox_logout.Image = global::PrilaNor._0.Properties.Resources.button2;
            pictureBox_logout.type = 7;
            pictureBox_logout.Visible = false;
            this.Controls.Add(pictureBox_logout);
            #endregion

            #region ListView設定內容
            // Image index 0 is the directory icon and index 1 is the shell's ".txt" icon added
            // next. updateListViewDropBox assigns 0 to folders and "..", and 1 to files, so this
            // order must be kept.
            listImage.Images.Add(global::PrilaNor._0.Properties.Resources.directory);
            listViewContent.SmallImageList = listImage;

            // 獲取檔案種類的類型
            SHFILEINFO info = new SHFILEINFO();
            SHGetFileInfo(".txt", 128, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME);
            listImage.Images.Add(Icon.FromHandle(info.hIcon));

            // 獲取資料夾種類的類型
            string demoPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The same info struct is reused. Only the shell's folder type name is kept and shown
            // in the Type column for folders; files get the localized "File" string.
            SHGetFileInfo(demoPath, FILE_ATTRIBUTE_DIRECTORY, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME);
            folderTypeName = info.szTypeName;
            fileTypeName = languageBase.ReadString("File", true);

            // Replaces the designer's English column headers with localized text; columns are
            // indexed 0 to 3 in the order they were added.
            listViewContent.Columns[0].Text = languageBase.ReadString("File", true);
            listViewContent.Columns[1].Text = languageBase.ReadString("Size", true);
            listViewContent.Columns[2].Text = languageBase.ReadString("Type", true);
            listViewContent.Columns[3].Text = languageBase.ReadString("Revise time", true);
            #endregion
        }

        /// <summary>
        /// timer1 has no interval set, so it fires after the Timer default. That delays showing the
        /// Dropbox panel until after the form has loaded at startPos.
        /// </summary>
        private void CloudForm_Load(object sender, EventArgs e)
        {
            timer1.Start();
            this.Location = startPos;
        }

        /// <summary>
        /// One-shot: the timer stops itself on its first tick, then reveals the back button, the
        /// Dropbox icon and the info panel that contains it.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            pictureBox_back.Visible = true;
            dropbox.Visible = true;
            pictureBox_info.Visible = true;
        }

        /// <summary>
        /// Registers this form's backupEvent as taskQueue's callback once the window has been
        /// shown.
        /// </summary>
        private void CloudForm_Shown(object sender, EventArgs e)
        {
            // 設定工作事件
            taskQueue.backupEvent = this.backupEvent;
        }
        #endregion

        #region 視窗監聽事件
        /// <summary>
        /// Two messages are handled here: WM_COPYDATA queues a backup task, and WM_NCHITTEST lets
        /// the borderless window be dragged. All other messages go to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // 自動備份功能
                case WindowHelper.WM_COPYDATA:
                    // lParam points to a COPYDATASTRUCT; its lpData string is the task name that
                    // is added to the queue.
                    COPYDATASTRUCT st = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                    taskQueue.addTask(st.lpData);
                    break;

                // 拖曳視窗
                case WindowHelper.WM_NCHITTEST:
                    // DefWndProc computes the default hit-test result. A result of 1 (client area)
                    // is replaced by 2 (caption), so pressing anywhere on the client area drags
                    // the window. Any other result is passed on to base.WndProc.
                    this.DefWndProc(ref m);
                    if (m.Result.ToInt32() == 1)
                    {
                        m.Result = new System.IntPtr(2);
                    }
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

        #region 工作處理
        /// <summary>工作處理</summary>
        public void backupEvent(string taskName)
        {
            // Stores the name for backupTimer_Tick, which builds the task file path from it.
            backupTaskName = taskName;
            backupTimer.Start();
        }

        /// <summary>啟動檔案處理程序</summary>
        private void backupTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first limits each backupEvent to one tick. ProcessForm runs in mode 3 on
            // "<startup>\Task Info\<name>.bin" (for example "daily" gives ...\Task Info\daily.bin)
            // and takes its task name from taskPool[0]. After the modal run, this form reappears
            // where ProcessForm ended, and the head task is removed and the task status cleared.
            backupTimer.Stop();
            ProcessForm processForm = new ProcessForm(languageBase, taskQueue, null, 3);
            processForm.taskFile = Path.Combine(Application.StartupPath, "Task Info\\" + backupTaskName + ".bin");
            processForm.startPos = this.Location;
            processForm.taskName = taskQueue.taskPool[0];
            processForm.autoClose = true;
            this.Visible = false;
            processForm.ShowDialog();
            this.Visible = true;
            this.Location = processForm.Location;
            // 移除工作
            taskQueue.removeFirstTask();
            taskQueue.clearTaskStatus();
        }
        #endregion

        #region 按鈕與檔案傳送
        /// <summary>網路硬碟上傳檔案</summary>
        private void upload_Click(object sender, EventArgs e)
        {
            // Opens a multi-select file picker; chosen files are filtered against the current
            // remote folder by name and uploaded there.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.RestoreDirectory = true;
            fileDialog.Filter = "(*.*)|*.*";
            fileDialog.Multiselect = true;                            // 可多選
            fileDialog.Title = languageBase.ReadString("File select", true);

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // If setTaskStatus refuses, the method returns before touching fileList; the
                // clearTaskStatus at the end pairs with a successful call here.
                if (!taskQueue.setTaskStatus())
                {
                    return;
                }
                // 依同檔名設定決定要上傳的檔案
                fileList.Clear();
                // Each chosen name is compared only with file rows, starting at nowDirectoryCount.
                // With no match, j reaches Items.Count and the file is added after the loop. On a
                // match, Skip breaks with j below Count, so the file is left out. Override adds it
                // and breaks, so the check after the loop does not add it a second time. Example:
                // Count 3 with "a.txt" at index 2; Skip stops at j=2 and drops a.txt, while
                // "b.txt" runs j to 3 and is kept.
                for (int i = 0; i < fileDialog.FileNames.Length; i++)
                {
                    string name = Delimon.Win32.IO.Path.GetFileName(fileDialog.FileNames[i]);
                    int j = nowDirectoryCount;
                    for (; j < listViewContent.Items.Count; j++)
                    {
                        if (name == listViewContent.Items[j].Text)
                        {
                            if (radioButton_Same2Skip.Checked)
                            {
                                break;
                            }
                            // 覆寫
                            else if (radioButton_Same2Override.Checked)
                            {
                                fileList.Add(fileDialog.FileNames[i]);
                                break;
                            }
                        }
                    }
                    if (j == listViewContent.Items.Count)
                    {
                        fileList.Add(fileDialog.FileNames[i]);
                    }
                }
                if (fileList.Count != 0)
                {
                    // Mode 7 uploads with an empty source folder. The destination is the current
                    // remote path with the "Home" prefix removed, for example "Home/docs" gives
                    // "/docs".
                    ProcessForm processForm = new ProcessForm(languageBase, taskQueue, null, 7);
                    processForm.sourceFolder = "";
                    processForm.destFolder = textBoxPath.Text.Substring(4);
                    processForm.fileIndex = fileList;
                    processForm.startPos = this.Location;
                    processForm.dropBoxStorage = dropBoxStorage;
                    // 視窗關閉
                    this.Visible = false;
                    processForm.ShowDialog();
                    this.Visible = true;
                    this.Location = processForm.Location;

                    // Lets the form repaint after it reappears, before the remote folder is listed
                    // again to show the uploaded files.
                    Application.DoEvents();

                    updateListViewDropBox(textBoxPath.Text.Substring(4));
                }
                taskQueue.clearTaskStatus();
            }
        }

        /// <summary>網路硬碟下載檔案</summary>
        private void download_Click(object sender, EventArgs e)
        {
            // Builds a remote path for every checked row in the current folder. Checked folder
            // rows and the ".." row are included by name as well.
            fileList.Clear();
            string nowFolder = textBoxPath.Text.Substring(4);
            // Avoids a doubled slash at the root: "/" plus "a.txt" gives "/a.txt", while "/docs"
            // gives "/docs/a.txt".
            string separator = nowFolder == "/" ? "" : "/";
            for (int i = 0; i < listViewContent.Items.Count; i++)
            {
                if (listViewContent.Items[i].Checked)
                {
                    fileList.Add(nowFolder + separator + listViewContent.Items[i].Text);
                }
            }
            if (fileList.Count != 0)
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.Description = languageBase.ReadString("Destination folder for download", true);
                folderBrowserDialog.ShowNewFolderButton = true;
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    if (!taskQueue.setTaskStatus())
                    {
                        return;
                    }
                    // 移除重複的輸出檔名
                    if (radioButton_Same2Skip.Checked)
                    {
                        // With Skip chosen, remote paths whose file name already exists in the
                        // chosen local folder are dropped. The loop walks backwards so RemoveAt
                        // does not shift entries that have not been checked yet.
                        for (int i = fileList.Count - 1; i >= 0; i--)
                        {
                            if (Delimon.Win32.IO.File.Exists(Delimon.Win32.IO.Path.Combine(folderBrowserDialog.SelectedPath, Delimon.Win32.IO.Path.GetFileName(fileList[i]))))
                            {
                                fileList.RemoveAt(i);
                            }
                        }
                    }
                    if (fileList.Count != 0)
                    {
                        // Mode 8 downloads the remote paths in fileList into the chosen local
                        // folder.
                        ProcessForm processForm = new ProcessForm(languageBase, taskQueue, null, 8);
                        processForm.destFolder = folderBrowserDialog.SelectedPath;
                        processForm.startPos = this.Location;
                        processForm.fileIndex = fileList;
                        processForm.dropBoxStorage = dropBoxStorage;
                        // 視窗關閉
                        this.Visible = false;
                        processForm.ShowDialog();
                        this.Visible = true;
                        this.Location = processForm.Location;
                    }
                    // All check marks are cleared once the user confirms a folder, even when Skip
                    // removed every file and no transfer ran.
                    for (int i = 0; i < listViewContent.Items.Count; i++)
                    {
                        listViewContent.Items[i].Checked = false;
                    }
                    taskQueue.clearTaskStatus();
                }
            }
            else
            {
                // Reached only when no row is checked; the folder dialog is not shown.
                MessageBox.Show(languageBase.ReadString("No files selected", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion

        #region 登出dropbox
        /// <summary>離開視窗</summary>
        private void pictureBox_back_Click(object sender, EventArgs e)
        {
            // Closes the Dropbox session if one was opened, then closes the window; the saved
            // token file is kept for the next login.
            if (dropBoxStorage != null)
            {
                dropBoxStorage.Close();
            }
            this.Close();
        }

        /// <summary>登出</summary>
        private void pictureBox_logout_Click(object sender, EventArgs e)
        {
            // Besides closing the session, removes the saved token file "<account name>.txt" in
            // tokenPath and clears the setting, so the next dropbox_Click goes to browser login.
            // It then hides the account panel and its controls.
            if (dropBoxStorage != null)
            {
                dropBoxStorage.Close();
            }
            if (global::PrilaNor._0.Properties.Settings.Default.Dropbox.Length != 0)
            {
                string filePath= (Path.Combine(tokenPath, PrilaNor._0.Properties.Settings.Default.Dropbox) + ".txt");
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                global::PrilaNor._0.Properties.Settings.Default.Dropbox = "";
                global::PrilaNor._0.Properties.Settings.Default.Save();
            }
            pictureBox_logout.Visible = false;
            pictureBox_cloud.Visible = false;
            pictureBox_info.Visible = true;
            changeItemState(false);
            System.Windows.Forms.Application.DoEvents();
        }
        #endregion

        #region 登入dropbox
        /// <summary>
        /// Needs a working network. If the setting names an account whose token file exists, the
        /// session is reopened from that file. If the file is missing, the setting is cleared and
        /// browser login starts. Any exception outside the inner block shows the info panel again
        /// with a network warning.
        /// </summary>
        private void dropbox_Click(object sender, EventArgs e)
        {
            try
            {
                if (SystemInformation.Network)//true表示網路可用
                {
                    type = 0;

                    // 讀取token.txt存放資訊
                    if (global::PrilaNor._0.Properties.Settings.Default.Dropbox.Length != 0)
                    {
                        string path = Path.Combine(tokenPath, global::PrilaNor._0.Properties.Settings.Default.Dropbox) + ".txt";
                        // 登入過了
                        if (File.Exists(path))
                        {
                            scanForm = new DialogForm();
                            // Centers the dialog over this form: X = form X + (form width − dialog
                            // width) / 2. For example, a form at X=100 that is 800 wide with a
                            // 300-wide dialog gives 350.
                            scanForm.startPos = new System.Drawing.Point(this.Location.X + (this.Size.Width - scanForm.Size.Width) / 2, this.Location.Y + (this.Size.Height - scanForm.Height) / 2);
                            scanForm.displayStr = languageBase.ReadString("Login", true) + "(" + global::PrilaNor._0.Properties.Settings.Default.Dropbox + ")";
                            scanForm.Show();
                            Application.DoEvents();
                            try
                            {
                                // 讀取已登入的Account
                                dropBoxStorage = new CloudStorage();
                                ICloudStorageConfiguration configuration = CloudStorage.GetCloudConfigurationEasy(nSupportedCloudConfigurations.DropBox);
                                ICloudStorageAccessToken securityToken;
                                // The token file is opened read-only with no sharing. The token is
                                // deserialized, the storage opened and user_name/user_id
                                // refreshed, all while the file is held.
                                using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                                {
                                    securityToken = dropBoxStorage.DeserializeSecurityToken(fs);
                                    dropBoxStorage.Open(configuration, securityToken);
                                    DropBoxAccountInfo accountInfo = DropBoxStorageProviderTools.GetAccountInformation(securityToken);
                                    user_name = accountInfo.DisplayName;
                                    this.user_id = accountInfo.UserId.ToString();
                                }
                                scanForm.Dispose();
                                scanForm = null;
                                Application.DoEvents();
                                pictureBox_info.Visible = false;
                                pictureBox_cloud.Visible = true;
                                Application.DoEvents();
                                loginAlreadyDropBox();
                            }
                            catch
                            {
                                scanForm.Dispose();
                                scanForm = null;
                                Application.DoEvents();
                                // When the saved token fails, Yes starts a new browser login in
                                // the account panel, and No closes the whole form.
                                DialogResult res = MessageBox.Show(languageBase.ReadString("New user account", true) + " ? (Y/N)", languageBase.ReadString("Login failed", true), MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                                if (res == DialogResult.Yes)
                                {
                                    pictureBox_info.Visible = false;
                                    pictureBox_cloud.Visible = true;
                                    Application.DoEvents();
                                    loginFunction();
                                }
                                else
                                {
                                    this.Close();
                                }
                            }
                            // Ends the saved-token path so it never falls through to the browser
                            // login below.
                            return;
                        }
                        // 檔案不在了，清除Token資料
                        else
                        {
                            global::PrilaNor._0.Properties.Settings.Default.Dropbox = "";
                            global::PrilaNor._0.Properties.Settings.Default.Save();
                        }
                    }

                    // 沒登入自動執行登入動作
                    pictureBox_info.Visible = false;
                    pictureBox_cloud.Visible = true;
                    Application.DoEvents();
                    loginFunction();
                }
                else
                {
                    MessageBox.Show(languageBase.ReadString("Please check the network connection", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                
            }
            catch
            {
                pictureBox_info.Visible = true;
                pictureBox_cloud.Visible = false;
                MessageBox.Show(languageBase.ReadString("Please check the network connection", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>登入操作</summary>
        private void loginFunction()
        {
            // config and requestToken are kept in fields because loginweb_Navigated passes them to
            // BuildUserToken later. The browser is placed inside pictureBox_cloud, and this method
            // returns as soon as navigation starts.
            config = DropBoxConfiguration.GetStandardConfiguration();
            config.AuthorizationCallBack = new Uri("https://www.dropbox.com/1/oauth/authorize");
            requestToken = DropBoxStorageProviderTools.GetDropBoxRequestToken(config, appKey, appSecret);

            string szLoginUrl = DropBoxStorageProviderTools.GetDropBoxAuthorizationUrl(config, requestToken);

            loginweb = new WebBrowser();
            loginweb.Dock = System.Windows.Forms.DockStyle.None;
            loginweb.Size = new Size(760, 340);
            loginweb.Location = new System.Drawing.Point(10, 10);
            loginweb.ScriptErrorsSuppressed = true;
            loginweb.Navigated += new WebBrowserNavigatedEventHandler(loginweb_Navigated);
            loginweb.Navigate(szLoginUrl);
            pictureBox_cloud.Controls.Add(loginweb);
        }

        /// <summary>登入動作完成後的事件</summary>
        private void loginweb_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Runs after every navigation in the login browser. URLs that contain neither callback
            // string are ignored, so the user can keep moving through the login pages.
            string url = e.Url.ToString();

            if (url.IndexOf(accept_CallbackUrl) >= 0)
            {
                pictureBox_cloud.Controls.Remove(loginweb);
                Application.DoEvents();
                DialogForm form = new DialogForm();
                form.startPos = new System.Drawing.Point(this.Location.X + (this.Size.Width - form.Size.Width) / 2, this.Location.Y + (this.Size.Height - form.Height) / 2);
                form.displayStr = languageBase.ReadString("Login", true);
                form.Show();
                Application.DoEvents();
                // The "Login" dialog is shown and pumped with DoEvents first, because
                // BuildUserToken blocks the UI thread while it exchanges the token.
                bool res = this.BuildUserToken(config, requestToken);
                form.Dispose();
                form = null;
                Application.DoEvents();

                if (res)
                {
                    loginAlreadyDropBox();
                }
                else
                {
                    MessageBox.Show(languageBase.ReadString("Login failed", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (url.IndexOf(cancel_CallbackUrl) >= 0)
            {
                pictureBox_cloud.Controls.Remove(loginweb);
                pictureBox_cloud.Visible = false;
                pictureBox_info.Visible = true;
                Application.DoEvents();
            }
        }

        /// <summary>取得帳號資料與取得token</summary>
        private bool BuildUserToken(DropBoxConfiguration config, DropBoxRequestToken requestToken)
        {
            // Exchanges the authorized request token for an access token, reads the account, opens
            // dropBoxStorage and writes the serialized token to tokenPath\<DisplayName>.txt. The
            // setting is set to user_name, the same DisplayName, so dropbox_Click can find that
            // file later. Any exception resets the panels and returns false.
            bool res;
            try
            {
                ICloudStorageAccessToken accessToken = DropBoxStorageProviderTools.ExchangeDropBoxRequestTokenIntoAccessToken(config, appKey, appSecret, requestToken);
                DropBoxAccountInfo accountInfo = DropBoxStorageProviderTools.GetAccountInformation(accessToken);
                user_name = accountInfo.DisplayName;
                this.user_id = accountInfo.UserId.ToString();
                // 轉換CloudStorage方便管理
                dropBoxStorage = new CloudStorage();
                ICloudStorageConfiguration configuration = CloudStorage.GetCloudConfigurationEasy(nSupportedCloudConfigurations.DropBox);
                dropBoxStorage.Open(configuration, accessToken);
                // 儲存Token
                Stream securityTokenStream = dropBoxStorage.SerializeSecurityToken(accessToken);
                if (!Directory.Exists(tokenPath))
                {
                    Directory.CreateDirectory(tokenPath);
                }
                using (FileStream fs = new FileStream(Path.Combine(tokenPath, accountInfo.DisplayName) + ".txt", FileMode.Create))
                {
                    // Copies the serialized token into the file through a 32768-byte buffer,
                    // writing the byte count returned by a single Read.
                    byte[] buffer = new byte[0x8000];
                    int read = securityTokenStream.Read(buffer, 0, buffer.Length);
                    fs.Write(buffer, 0, read);
                    fs.Close();
                }
                global::PrilaNor._0.Properties.Settings.Default.Dropbox = user_name;
                global::PrilaNor._0.Properties.Settings.Default.Save();
                res = true;
            }
            catch
            {
                pictureBox_cloud.Visible = false;
                pictureBox_info.Visible = true;
                res = false;
            }
            return res;
        }

        /// <summary>如果登入過就刷新資料夾</summary>
        private void loginAlreadyDropBox()
        {
            // Order matters: the account name is drawn and the controls shown before the root
            // folder "/" is listed.
            drawAccountName();
            changeItemState(true);
            Application.DoEvents();           
            updateListViewDropBox("/");			// 刷新資料夾
        }

        /// <summary>改變按鈕狀態</summary>
        private void changeItemState(bool state)
        {
            // Shows or hides together every control that only makes sense while logged in.
            textBoxPath.Visible = state;
            boxName.Visible = state;
            listViewContent.Visible = state;
            pictureBox_logout.Visible = state;
            download.Visible = state;
            upload.Visible = state;
            label_same.Visible = state;
            flowLayoutPanel1.Visible = state;
        }

        /// <summary>畫上帳號名稱</summary>
        private void drawAccountName()
        {
            // 畫上帳號名稱
            Bitmap boxNameBit = new Bitmap(boxName.Size.Width, boxName.Size.Height);
            // Draws onto a white bitmap the size of boxName: the localized "Account : " label in
            // blue (39,170,225), then the user name in black.
            using (Graphics graphics = Graphics.FromImage(boxNameBit))
            {
                graphics.Clear(System.Drawing.Color.White);
                Font font = new Font("Verdana", 9);
                string accountLabel = languageBase.ReadString("Account") + " : ";
                Point startPoint = new System.Drawing.Point(0, 0);
                graphics.DrawString(accountLabel, font, new SolidBrush(Color.FromArgb(39, 170, 225)), startPoint);
                SizeF drawSize = graphics.MeasureString(accountLabel, font);
                // Moves the start point right by the label's measured width so the name follows
                // straight after the label.
                startPoint.X += Convert.ToInt16(drawSize.Width);
                font = new Font("Verdana", 9);
                graphics.DrawString(user_name, font, Brushes.Black, startPoint);
            }
            boxName.Image = boxNameBit;
        }
        #endregion

        #region 更新顯示
        /// <summary>更新dropbox列表</summary>
        private void updateListViewDropBox(string path)
        {
            // If GetFolder returns null, the list and path stay as they were. Otherwise
            // textBoxPath becomes "Home" + path and the list is rebuilt. Any exception shows a
            // "Failed" message.
            try
            {
                ICloudDirectoryEntry directory = dropBoxStorage.GetFolder(path);
                if (directory != null)
                {
                    textBoxPath.Text = "Home" + path;
                    textBoxPath.Refresh();
                    listViewContent.Items.Clear();
                    listViewContent.Refresh();
                    nowDirectoryCount = 0;

                    // 加入..上一層的選項
                    if (path != "/")
                    {
                        ListViewItem parentItem = new ListViewItem();
                        parentItem.Text = "..";
                        parentItem.ImageIndex = 0;
                        // Each folder, including this ".." row at index 0, is inserted at
                        // nowDirectoryCount and the counter is incremented. Folders therefore stay
                        // ahead of files in their listing order, and the counter ends up equal to
                        // the number of folder rows.
                        listViewContent.Items.Insert(nowDirectoryCount++, parentItem);
                    }

                    foreach (ICloudFileSystemEntry entry in directory)
                    {
                        // Entries with a null Name are not listed.
                        if (entry.Name != null)
                        {
                            ListViewItem item = new ListViewItem();
                            item.Text = entry.Name;
                            if (entry is ICloudDirectoryEntry)
                            {
                                item.ImageIndex = 0;
                                item.SubItems.Add("");
                                item.SubItems.Add(folderTypeName);
                                item.SubItems.Add((entry.Modified).ToString());
                                listViewContent.Items.Insert(nowDirectoryCount++, item);
                            }
                            else
                            {
                                item.ImageIndex = 1;
                                item.SubItems.Add(PublicLibrary.FormatFileSize(entry.Length));
                                item.SubItems.Add(fileTypeName);
                                item.SubItems.Add((entry.Modified).ToString());
                                // Files are appended after all folder rows, so their indices start
                                // at nowDirectoryCount.
                                listViewContent.Items.Add(item);
                            }
                        }
                    }
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(languageBase.ReadString("Failed", true), languageBase.ReadString("Notice", true), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        #endregion

        #region ListView事件
        /// <summary>
        /// Acts only when exactly one row is activated and type is 0. The root is recognized by the
        /// path text being exactly "Home/", where no ".." row exists, so index 0 is only treated as
        /// ".." away from the root.
        /// </summary>
        private void listViewContent_ItemActivate(object sender, EventArgs e)
        {
            if (listViewContent.SelectedItems.Count == 1 && type == 0)
            {
                // 是否在跟目錄
                bool root = textBoxPath.Text != "Home/" ? false : true;
                ListViewItem item = listViewContent.SelectedItems[0];
                if (item.Index == 0 && !root)
                {
                    string[] segments = textBoxPath.Text.Split(new Char[] { '/' });
                    // Going up strips the last segment. "Home/a" splits into 2 parts, so the root
                    // is listed. "Home/a/b" splits into ["Home","a","b"], and Substring(4, 8 − 1 −
                    // 5) gives "/a".
                    if (segments.Length == 2)		// 根目錄
                    {
                        this.updateListViewDropBox("/");
                    }
                    else
                    {
                        // 算長度
                        string newPath = textBoxPath.Text.Substring(4, textBoxPath.Text.Length - segments[segments.Length - 1].Length - 5);
                        // 更新檔目錄
                        this.updateListViewDropBox(newPath);
                    }
                }
                else if (item.Index < this.nowDirectoryCount)
                {
                    // 刷新資料夾
                    string folderPath = textBoxPath.Text.Substring(4, textBoxPath.Text.Length - 4);
                    // Opening a folder appends its name. At the root "/" plus "docs" gives
                    // "/docs", and inside "/docs" it gives "/docs/sub". Rows at or after
                    // nowDirectoryCount are files, and nothing happens for them.
                    folderPath = folderPath + (root ? "" : "/") + item.Text;
                    this.updateListViewDropBox(folderPath);
                }
            }
        }

        /// <summary>
        /// The list is owner-drawn in Details view, and nothing is painted here; cells are painted
        /// in DrawSubItem.
        /// </summary>
        private void listViewContent_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
        }

        private void listViewContent_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Column headers use the standard drawing.
            e.DrawDefault = true;
        }

        /// <summary>
        /// For file rows, the first column is drawn by default, including check box and icon. For
        /// folder rows, the background, an icon shifted 20 pixels right and the name at 37 pixels
        /// are painted by hand. Other columns get the background and their text at the cell's
        /// top-left corner.
        /// </summary>
        private void listViewContent_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                if (e.ItemIndex >= this.nowDirectoryCount)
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
            else
            {
                e.DrawBackground();
                e.Graphics.DrawString(e.SubItem.Text, e.SubItem.Font, new SolidBrush(e.SubItem.ForeColor), e.SubItem.Bounds.Location);
            }
        }
        #endregion

        #region 拖曳事件
        private void listViewContent_DragEnter(object sender, DragEventArgs e)
        {
            // Accepts every drag as a copy, whatever data it carries; DragDrop reads it as a file
            // list.
            e.Effect = DragDropEffects.Copy;
        }

        private void listViewContent_DragDrop(object sender, DragEventArgs e)
        {
            // Splits the dropped paths into files and folders. Entries with bit 1024 set are
            // skipped, as are those with both bit 16 and bit 2048 set, and any named
            // "$recycle.bin" in any case. The rest are sorted by the directory bit 16. Mixing
            // files with folders, or dropping more than one folder, is refused.
            string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
            try
            {
                fileList.Clear();
                folderList.Clear();
                for (int i = 0; i < fileNames.Length; i++)
                {
                    Delimon.Win32.IO.FileAttributes att = Delimon.Win32.IO.File.GetAttributes(fileNames[i]);
                    // 檔案要有效
                    if (((int)att & 1024) != 1024)
                    {
                        if (((int)att & 16) != 16 || ((int)att & 2048) != 2048)
                        {
                            if (Delimon.Win32.IO.Path.GetFileName(fileNames[i]).ToLower() != "$recycle.bin")
                            {
                                if (((int)att & 16) == 16)
                                {
                                    folderList.Add(fileNames[i]);
                                }
                                else
                                {
                                    fileList.Add(fileNames[i]);
                                }
                            }
                        }
                    }
                }
                if (folderList.Count != 0 && fileList.Count != 0)
                {
                    MessageBox.Show(languageBase.ReadString("Only file(s) or a single directory can be uploaded", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (folderList.Count > 1)
                {
                    MessageBox.Show(languageBase.ReadString("Only file(s) or a single directory can be uploaded", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (folderList.Count != 0)
                {
                    scanForm = new DialogForm();
                    scanForm.startPos = new System.Drawing.Point(this.Location.X + (this.Size.Width - scanForm.Size.Width) / 2, this.Location.Y + (this.Size.Height - scanForm.Height) / 2);
                    scanForm.displayStr = languageBase.ReadString("Scanning", true);
                    scanForm.Show();
                    System.Windows.Forms.Application.DoEvents();
                    // The scan runs on the worker thread while scanForm stays open, and
                    // RunWorkerCompleted closes it. Starting again while a scan is running throws,
                    // which the catch below reports as "Failed".
                    backgroundWorkerScanDirectory.RunWorkerAsync();
                }
                else if (fileList.Count != 0)
                {
                    // Dropped files with no folder are uploaded straight away, with no source
                    // folder.
                    dropCopyFile("");
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(languageBase.ReadString("Failed", true), languageBase.ReadString("Notice", true), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        #endregion

        #region 掃描資料夾
        /// <summary>
        /// Fills fileList with every file found under the single dropped folder.
        /// </summary>
        private void backgroundWorkerScanDirectory_DoWork(object sender, DoWorkEventArgs e)
        {
            this.scanFolder(folderList[0]);
        }

        /// <summary>
        /// Runs after the scan. The dialog is closed, and the dropped folder's parent is passed as
        /// the source folder. For "C:\x\y", the last segment "y" and its separator are removed,
        /// giving "C:\x".
        /// </summary>
        private void backgroundWorkerScanDirectory_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            scanForm.Dispose();
            scanForm = null;
            if (fileList.Count != 0)
            {
                // 掃瞄用的檔名以\分割(Linux上為/)
                string[] segments = folderList[0].Split(new Char[] { '\\', '/' });
                dropCopyFile(folderList[0].Substring(0, folderList[0].Length - segments[segments.Length - 1].Length - 1));
            }
        }

        /// <summary>檢查資料夾下的所有檔案</summary>
        private void scanFolder(string path)
        {
            try
            {
                // 抓取檔案路徑
                string[] files = Delimon.Win32.IO.Directory.GetFiles(path);
                int i;

                for (i = 0; i < files.Length; i++)
                {
                    fileList.Add(files[i]);
                }
                // 抓取目錄路徑
                string[] directories = Delimon.Win32.IO.Directory.GetDirectories(path);
                for (i = 0; i < directories.Length; i++)
                {
                    Delimon.Win32.IO.FileAttributes att = Delimon.Win32.IO.File.GetAttributes(directories[i]);
                    // 檔案要有效
                    if (((int)att & 1024) != 1024)
                    {
                        if (((int)att & 16) != 16 || ((int)att & 2048) != 2048)
                        {
                            if (Delimon.Win32.IO.Path.GetFileName(directories[i]).ToLower() != "$recycle.bin")
                            {
                                scanFolder(directories[i]);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>傳送檔案到dropbox</summary>
        private void dropCopyFile(string folder)
        {
            // Only acts while type is 0. It uploads fileList in mode 7 into the current remote
            // folder with the given source folder, then lists that folder again.
            if (type == 0)
            {
                ProcessForm processForm = new ProcessForm(languageBase, taskQueue, null, 7);
                processForm.sourceFolder = folder;
                processForm.destFolder = textBoxPath.Text.Substring(4);
                processForm.fileIndex = fileList;
                processForm.startPos = this.Location;
                processForm.dropBoxStorage = dropBoxStorage;
                // 視窗關閉
                this.Visible = false;
                processForm.ShowDialog();
                this.Visible = true;
                this.Location = processForm.Location;

                Application.DoEvents();

                updateListViewDropBox(textBoxPath.Text.Substring(4));
            }
        }
        #endregion

    }
}
