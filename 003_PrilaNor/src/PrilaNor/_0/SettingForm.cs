/*
 * Runs a borderless settings window. The constructor strips the caption and frame, builds three
 * image buttons and moves the language label and combo box onto the info panel, and a one-shot
 * timer reveals all of them after loading. Choosing a language switches the shared Language object
 * and redraws every caption and the version image. The manual button opens a local PDF or
 * downloads a per-language copy with WebClient, and the completion handler then opens it. Task
 * names that arrive by WM_COPYDATA go into the shared TaskQueue, and the queue's backupEvent,
 * hooked when the form is shown, opens a modal progress window on the next backup timer tick.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrilaNor._0
{
    public partial class SettingForm : Form
    {
        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read or write the window style bits.
        /// </summary>
        private const int GWL_STYLE = (-16);//WndProc常數 
        private const uint WS_CAPTION = 0x00C00000;//不要標題列
        private const uint WS_THICKFRAME = 0x00040000;//框線

        /// <summary>
        /// The constructor clears WS_CAPTION and WS_THICKFRAME with these calls, which leaves a
        /// window with no title bar and no resizable border; WndProc restores dragging.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern Int32 SetWindowLong(IntPtr hWnd, Int32 nIndex, uint dwNewLong);

        private const Int32 TVIF_STATE = 0x8;
        private const Int32 TVIS_STATEIMAGEMASK = 0xF000;
        private const Int32 TV_FIRST = 0x1100;
        private const Int32 TVM_SETITEM = TV_FIRST + 63;

        private const int CS_DROPSHADOW = 0x00020000;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Field order and ANSI string marshalling mirror the Win32 COPYDATASTRUCT, so m.GetLParam
        /// in WndProc can copy the sender's block into it; lpData becomes the task name given to
        /// addTask.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public Int32 cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        private const UInt32 SHGFI_ICON = 0x000000100;     // get icon
        private const UInt32 SHGFI_USEFILEATTRIBUTES = 0x000000010;     // use passed dwFileAttribute
        private const UInt32 SHGFI_TYPENAME = 0x000000400;     // get type name

        [StructLayout(LayoutKind.Sequential)]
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

        [DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        /// <summary>
        /// list and folder are parallel arrays. The combo box index taken from list picks the
        /// same-index folder for the manual download address, so both must keep the same order and
        /// length, and PublicLibrary.GetLanguageID must return an index inside them.
        /// </summary>
        private string[] list = { "ENGLISH", "繁體中文", "简体中文", "日本語", "PYCCKИй" };

        string[] folder = { "utf8", "big5", "gb2312", "sjis", "koi8r" };
        string http = "http://www.vendor.example/support/file/lang/";

        /// <summary>
        /// Image buttons built in code rather than in the designer; each starts hidden and becomes
        /// visible in timer1_Tick.
        /// </summary>
        PictureBoxClass pictureBox_back = new PictureBoxClass();
        PictureBoxClass pictureBox_record = new PictureBoxClass();
        PictureBoxClass pictureBox_manual = new PictureBoxClass();
        /// <summary>
        /// Shows the bitmap drawn by drawCopyright; it is a child of pictureBox_info, so its
        /// location is relative to that panel.
        /// </summary>
        PictureBox logo = new PictureBox();

        /// <summary>
        /// Defers a backup request from backupEvent to a later tick of the form's message loop,
        /// where the modal progress window is opened.
        /// </summary>
        System.Windows.Forms.Timer backupTimer = new System.Windows.Forms.Timer();
        
        /// <summary>
        /// Set by the caller before the form is shown; SettingForm_Load moves the form to this
        /// point.
        /// </summary>
        public Point startPos;
        Language languageBase;

        TaskQueue taskQueue;

        /// <summary>
        /// Stays false until SettingForm_Load, so setting SelectedIndex in the constructor does not
        /// call changeLanguage.
        /// </summary>
        bool change;
        /// <summary>
        /// Written by backupEvent and read by backupTimer_Tick to build the task file path.
        /// </summary>
        string backupTaskName;

        /// <summary>
        /// Exists only from the start of a download until wc_DownloadFileCompleted runs or the
        /// download fails to start.
        /// </summary>
        DialogDownload dg_progress;

        public SettingForm(Language languageLibrary, TaskQueue taskLibrary)
        {
            InitializeComponent();

            // Reading this.Handle forces the window handle to be created, so the style change
            // applies before the form is first shown.
            UInt32 windowLong = (UInt32)GetWindowLong(this.Handle, GWL_STYLE);//取得視窗目前的WindowLong;
            windowLong &= ~(WS_CAPTION | WS_THICKFRAME);//never use caption  不要標題列
            SetWindowLong(this.Handle, GWL_STYLE, windowLong);//再設定回去

            languageBase = languageLibrary;
            taskQueue = taskLibrary;

            this.Size = new Size(800, 600);
            this.pictureBox_info.Location = new Point(53, 135);
            this.pictureBox_info.Size = new Size(694, 359);

            int languageId = PublicLibrary.GetLanguageID();
            this.pictureBox_info.BackColor = Color.Transparent;
            
            for (int i = 0; i < list.Length; i++)
            {
                this.comboBoxLanguage.Items.Add(this.list[i]);
            }
            // This raises SelectedIndexChanged now, but change is still false, so the handler does
            // nothing; an index outside 0 to 4 throws.
            this.comboBoxLanguage.SelectedIndex = languageId;

            this.labelLanguage.Text = this.languageBase.ReadString("Language", true) + " :";
            this.labelLanguage.Location = new Point(260, 30);
            this.labelLanguage.Size = new Size(58, 18);
            // After re-parenting, locations are relative to pictureBox_info: the label at 260,30
            // sits at 313,165 on the form (53+260, 135+30).
            this.pictureBox_info.Controls.Add(this.labelLanguage);

            this.comboBoxLanguage.Location = new Point(360, 27);
            this.comboBoxLanguage.Size = new Size(121, 26);
            this.pictureBox_info.Controls.Add(this.comboBoxLanguage);

            this.pictureBox_info.Controls.Add(this.logo);

            this.pictureBox_back.Click += new System.EventHandler(pictureBox_back_Click);
            this.pictureBox_back.Location = new Point(630, 505);
            this.pictureBox_back.text = this.languageBase.ReadString("Back", true);
            this.pictureBox_back.fontName = "Verdana";
            this.pictureBox_back.fontSize = 9;
            this.pictureBox_back.InitialImage = global::PrilaNor._0.Properties.Resources.button2;
            this.pictureBox_back.Image = global::PrilaNor._0.Properties.Resources.button2_1;
            this.pictureBox_back.type = 7;
            this.pictureBox_back.Visible = false;
            this.Controls.Add(this.pictureBox_back);

            this.pictureBox_record.Click += new System.EventHandler(pictureBox_record_Click);
            this.pictureBox_record.Location = new Point(470, 505);
            this.pictureBox_record.text = this.languageBase.ReadString("View log file", true);
            this.pictureBox_record.fontName = "Verdana";
            this.pictureBox_record.fontSize = 9;
            this.pictureBox_record.InitialImage = global::PrilaNor._0.Properties.Resources.button2;
            this.pictureBox_record.Image = global::PrilaNor._0.Properties.Resources.button2_1;
            this.pictureBox_record.type = 7;
            this.pictureBox_record.Visible = false;
            this.Controls.Add(this.pictureBox_record);

            this.pictureBox_manual.Click += new System.EventHandler(pictureBox_manual_Click);
            this.pictureBox_manual.Location = new Point(310, 505);
            this.pictureBox_manual.text = this.languageBase.ReadString("User's manual", true);
            this.pictureBox_manual.fontName = "Verdana";
            this.pictureBox_manual.fontSize = 9;
            this.pictureBox_manual.InitialImage = global::PrilaNor._0.Properties.Resources.button2;
            this.pictureBox_manual.Image = global::PrilaNor._0.Properties.Resources.button2_1;
            this.pictureBox_manual.type = 7;
            this.pictureBox_manual.Visible = false;
            this.Controls.Add(this.pictureBox_manual);

            // Delay of 100 ms between a backupEvent call and the opening of the progress window.
            this.backupTimer.Interval = 100;
            this.backupTimer.Tick += new System.EventHandler(backupTimer_Tick);
        }

        private void SettingForm_Load(object sender, EventArgs e)
        {
            // timer1 keeps the designer's default interval, so the hidden controls appear on its
            // first tick after loading, not during Load.
            this.timer1.Start();
            change = true;
            this.Location = startPos;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopped first so this body runs only once.
            timer1.Stop();

            drawCopyright();
            pictureBox_back.Visible = true;
            pictureBox_record.Visible = true;
            pictureBox_manual.Visible = true;
            labelLanguage.Visible = true;
            comboBoxLanguage.Visible = true;
            pictureBox_info.Visible = true;
        }

        private void SettingForm_Shown(object sender, EventArgs e)
        {
            // Registers this form as the TaskQueue's backup handler and replaces any delegate
            // stored there before.
            taskQueue.backupEvent = new backupProcessFunction(this.backupEvent);
        }

        public void backupEvent(string taskName)
        {
            // Only the latest name is kept; a second call before the tick overwrites it.
            this.backupTaskName = taskName;
            this.backupTimer.Start();
        }

        private void backupTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first because ShowDialog below keeps pumping messages, and a running timer
            // would tick again and open a second window.
            this.backupTimer.Stop();
            ProcessForm popupProcessForm = new ProcessForm(this.languageBase, this.taskQueue, null, 3);
            // For example, a task named Daily gives <startup folder>\Task Info\Daily.bin. The file
            // name comes from backupEvent, while taskName below is the head of taskPool.
            popupProcessForm.taskFile = Path.Combine(Application.StartupPath, @"Task Info\" + this.backupTaskName + ".bin");
            popupProcessForm.startPos = this.Location;
            popupProcessForm.taskName = this.taskQueue.taskPool[0];
            popupProcessForm.autoClose = true;

            // Hidden while the modal window runs; afterwards this form takes that window's
            // position, so a drag in the progress window carries over.
            this.Visible = false;
            popupProcessForm.ShowDialog();
            this.Visible = true;
            //update form position
            this.Location = popupProcessForm.Location;

            //remove task
            this.taskQueue.removeFirstTask();
            // removeFirstTask runs only after the modal window closes, so taskPool[0] stays the
            // running task the whole time; the task status is cleared after that.
            this.taskQueue.clearTaskStatus();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parms = base.CreateParams;
                // CS_DROPSHADOW is a class style, so it has to be added here, when the window is
                // created, rather than later through SetWindowLong.
                parms.ClassStyle |= CS_DROPSHADOW; // 啟用陰影效果
                return parms;
            }
        }

        protected override void WndProc(ref Message m)
        {

            switch (m.Msg)
            {
                case 0x4A://WM_COPYDATA
                    // GetLParam copies the sender's COPYDATASTRUCT out of LParam, and lpData is
                    // read back as an ANSI string.
                    COPYDATASTRUCT cds = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                    this.taskQueue.addTask(cds.lpData);
                    break;
                // WM_NCHITTEST: after default processing, a hit in the client area (HTCLIENT, 1)
                // is reported as the caption (HTCAPTION, 2), so dragging anywhere on the
                // borderless form moves it.
                case 0x84://move windwos
                    this.DefWndProc(ref m);
                    if (m.Result.ToInt32() == 1/*HTCLIENT*/)
                        m.Result = (System.IntPtr)2/*HTCAPTION*/;
                    else
                        base.WndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        private void pictureBox_back_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void pictureBox_record_Click(object sender, EventArgs e)
        {
            // Opens the log with the program the shell associates with its file type.
            PublicLibrary.openFile(PublicLibrary.getLogFileName());
        }

        /// <summary>
        /// Manual path shared with wc_DownloadFileCompleted, which runs after
        /// pictureBox_manual_Click has already returned.
        /// </summary>
        string to;
        private void pictureBox_manual_Click(object sender, EventArgs e)
        {
            string to_folder = Path.Combine(Application.StartupPath, "Manual");
            to = Path.Combine(to_folder, "JALVAVEL Widget V3.0 Manual.pdf");
            DialogResult re = DialogResult.OK;
            // hasManual ends up true only if the manual exists and is not empty, so a zero-byte file
            // counts as missing.
            bool hasManual = File.Exists(to);
            bool checkRadio = true;

            if (hasManual)
            {
                FileInfo f = new FileInfo(to);
                hasManual = f.Length != 0;
            }

            // With a usable local copy the user chooses between downloading again and opening it.
            // With no usable copy no dialog appears, re stays OK and checkRadio stays true, so the
            // code goes to the download branch.
            if (hasManual)
            {
                string[] para = new string[4];
                para[0] = this.languageBase.ReadString("Cancel", true);
                para[1] = this.languageBase.ReadString("Confirm", true);
                para[2] = this.languageBase.ReadString("Download user's manual", true);
                para[3] = this.languageBase.ReadString("Open user's manual", true);
                DialogConfirm dg_confirm = new DialogConfirm(para);
                // Centres the dialog on this form: an 800-wide form at X 100 with a 300-wide
                // dialog gives X = 100 + (800 - 300) / 2 = 350.
                dg_confirm.startPos = new Point(this.Location.X + (this.Size.Width - dg_confirm.Size.Width) / 2, this.Location.Y + (this.Size.Height - dg_confirm.Height) / 2);
                re = dg_confirm.ShowDialog();
                if (re == System.Windows.Forms.DialogResult.OK)
                {
                    // A checked radioButton1 keeps checkRadio true and leads to the download;
                    // otherwise the existing file is opened.
                    checkRadio = dg_confirm.radioButton1.Checked;
                }
                dg_confirm.Dispose();
                dg_confirm = null;
            }

            // Every result other than Cancel goes on, and checkRadio changes only when the dialog
            // returned OK.
            if (re == DialogResult.Cancel)
            {
                return;
            }
            else if (checkRadio || (!hasManual))
            {
                if (SystemInformation.Network)
                {
                    //show progress window
                    dg_progress = new DialogDownload();
                    dg_progress.startPos = new Point(this.Location.X + (this.Size.Width - dg_progress.Size.Width) / 2, this.Location.Y + (this.Size.Height - dg_progress.Height) / 2);
                    dg_progress.message.Text = this.languageBase.ReadString("Downloading", true);

                    // The buttons stay disabled until the download completes or fails to start, so
                    // another click cannot start a second download into the same file.
                    changeButtonState(false);
                    dg_progress.Show();
                    // Lets the progress dialog paint before the download starts.
                    Application.DoEvents();

                    try
                    {
                        WebClient wc = new WebClient();
                        wc.DownloadProgressChanged += this.wc_DownloadProgressChanged;
                        wc.DownloadFileCompleted += this.wc_DownloadFileCompleted;
                        Directory.CreateDirectory(to_folder);
                        // For example, index 1 picks the big5 folder, so the address is the base
                        // in http, then big5/, then the PDF name.
                        string from = http + folder[comboBoxLanguage.SelectedIndex] + "/JALVAVEL Widget V3.0 Manual.pdf";
                        // Returns at once, and the file is written to to in the background; the
                        // catch below covers only errors thrown while starting.
                        wc.DownloadFileAsync(new Uri(from), to);
                    }
                    catch (Exception)
                    {
                        dg_progress.Dispose();
                        dg_progress = null;
                        changeButtonState(true);
                        MessageBox.Show(this.languageBase.ReadString("Failed", true), this.languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                else
                {
                    MessageBox.Show(this.languageBase.ReadString("Please check the network connection", true), this.languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            else if (hasManual)
            {
                PublicLibrary.openFile(to);
            }
        }

        private void wc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Runs after every download, failed or not; success is judged only by whether the file
            // exists and is not empty.
            ((WebClient)sender).Dispose();
            dg_progress.Dispose();
            dg_progress = null;
            changeButtonState(true);
            //check file
            bool hasManual = File.Exists(to);
            if (hasManual)
            {
                FileInfo f = new FileInfo(to);
                hasManual = f.Length != 0;
            }
            if (hasManual)
            {
                PublicLibrary.openFile(to);
            }
            else
            {
                MessageBox.Show(this.languageBase.ReadString("Failed", true), this.languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
        }

        private void changeButtonState(bool state)
        {
            pictureBox_back.Enabled = state;
            pictureBox_record.Enabled = state;
            pictureBox_manual.Enabled = state;
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // WebClient raises progress events through the synchronization context captured when
            // the download started, here the UI thread, so the dialog can be updated directly.
            dg_progress.progress.Value = e.ProgressPercentage;
        }

        private void comboBoxLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.change)
            {
                // The shared Language object is switched first, so each ReadString after it
                // returns text in the new language; Refresh repaints each button whose caption
                // changed.
                int languageId = this.comboBoxLanguage.SelectedIndex;
                this.languageBase.changeLanguage(languageId);
                this.labelLanguage.Text = this.languageBase.ReadString("Language", true) + " :";
                this.pictureBox_back.text = this.languageBase.ReadString("Back", true);
                this.pictureBox_back.Refresh();
                this.pictureBox_record.text = this.languageBase.ReadString("View log file", true);
                this.pictureBox_record.Refresh();
                this.pictureBox_manual.text = this.languageBase.ReadString("User's manual", true);
                this.pictureBox_manual.Refresh();
                //change texts
                drawCopyright();
            }
        }

        private void drawCopyright()
        {
            // Each call draws a new white 430 by 200 bitmap, with the icon at the top-left, the
            // translated version line at 80,20 and two small lines below it, and then puts it into
            // logo.
            this.logo.Location = new Point(250, 80);
            this.logo.Size = new Size(430, 200);
            Bitmap bmp = new Bitmap(430, 200);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                Font font1 = new Font("Verdana", 14f);
                g.DrawString("JALVAVEL Widget 3 , " + this.languageBase.ReadString("Version", true) + " 1.00.6", font1, Brushes.Black, new Point(80, 20));
                g.DrawIcon(global::PrilaNor._0.Properties.Resources.VelleNor_64, 0, 0);
                Font font2 = new Font("Verdana", 9f);
                g.DrawString("CopyRight@ 2015 Example Storage Co.", font2, Brushes.Black, new Point(0, 80));
                g.DrawString("Allrights reserved.", font2, Brushes.Black, new Point(80, 100));
                font1.Dispose();
                font2.Dispose();
            }
            Image old = this.logo.Image;
            this.logo.Image = bmp;
            if (old != null) old.Dispose();
        }
    }
}
