/*
 * Runs one long file job in a borderless progress window. The job is one of: AES encryption of
 * files into a single archive, decryption of such an archive, task backup (7-Zip or plain copy),
 * restore, a single-folder copy, or Dropbox upload or download. The constructor stores the mode
 * number. The Shown handler gathers input through dialogs and starts the matching
 * BackgroundWorker, which writes progress straight into progressBar1, textBoxFile and the error
 * list. Each worker's RunWorkerCompleted handler then relabels the button or sets DialogResult to
 * close the form. Callers must fill the public fields (taskFile, sourceFolder, destFolder,
 * fileIndex, dropBoxStorage and so on) before showing the form, and fileIndex also carries a
 * backup's result to the delete button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Management;
using System.Windows.Forms;
using Delimon.Win32.IO;
using System.Runtime.InteropServices;
using SevenZip;
using TaskScheduler;
using AppLimit.CloudComputing.SharpBox;
using File = Delimon.Win32.IO.File;
using Path = Delimon.Win32.IO.Path;
using Directory = Delimon.Win32.IO.Directory;
using FileInfo = Delimon.Win32.IO.FileInfo;
using FileAttributes = Delimon.Win32.IO.FileAttributes;
using FileStream = System.IO.FileStream;
using FileMode = System.IO.FileMode;
using SeekOrigin = System.IO.SeekOrigin;
using StreamWriter = System.IO.StreamWriter;

namespace PrilaNor._0
{
    public class ProcessForm : Form
    {
        /// <summary>
        /// Style index and bits passed to GetWindowLong/SetWindowLong in the constructor to strip
        /// the caption and the sizing border; CS_DROPSHADOW is OR-ed into the window class style in
        /// CreateParams so the frameless window still casts a shadow.
        /// </summary>
        const int GWL_STYLE = -16;
        const uint WS_CAPTION = 0x00C00000;
        const uint WS_THICKFRAME = 0x00040000;
        const int CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// user32 imports used only by the constructor; the style word is read, masked and written
        /// back as a whole, so any other style bits survive unchanged.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        /// <summary>
        /// components owns timer1, so disposing it here also stops and releases the timer; the
        /// other controls are released by the base Form through its Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessForm));
            this.listViewErrorList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.textBoxFile = new System.Windows.Forms.TextBox();
            this.backgroundWorkerEncrypt = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerDecrypt = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerBackup = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerRestore = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerFavority = new System.ComponentModel.BackgroundWorker();
            this.pictureBox_info = new System.Windows.Forms.PictureBox();
            this.label_hit = new System.Windows.Forms.Label();
            this.pictureBox_disk = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorkerDropboxUpload = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerDropboxDownload = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_disk)).BeginInit();
            this.SuspendLayout();
            // 
            // listViewErrorList
            // 
            this.listViewErrorList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listViewErrorList.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewErrorList.GridLines = true;
            this.listViewErrorList.Location = new System.Drawing.Point(21, 10);
            this.listViewErrorList.Name = "listViewErrorList";
            this.listViewErrorList.Size = new System.Drawing.Size(758, 69);
            this.listViewErrorList.TabIndex = 0;
            this.listViewErrorList.UseCompatibleStateImageBehavior = false;
            this.listViewErrorList.View = System.Windows.Forms.View.Details;
            this.listViewErrorList.Visible = false;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Item";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "File";
            this.columnHeader2.Width = 504;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Error";
            this.columnHeader3.Width = 174;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(21, 516);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(758, 23);
            this.progressBar1.TabIndex = 2;
            this.progressBar1.Visible = false;
            // 
            // textBoxFile
            // 
            this.textBoxFile.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxFile.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxFile.Location = new System.Drawing.Point(21, 475);
            this.textBoxFile.Multiline = true;
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.ReadOnly = true;
            this.textBoxFile.Size = new System.Drawing.Size(758, 35);
            this.textBoxFile.TabIndex = 4;
            this.textBoxFile.Visible = false;
            // 
            // backgroundWorkerEncrypt
            // 
            this.backgroundWorkerEncrypt.WorkerSupportsCancellation = true;
            this.backgroundWorkerEncrypt.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerEncrypt_DoWork);
            this.backgroundWorkerEncrypt.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerEncrypt_RunWorkerCompleted);
            // 
            // backgroundWorkerDecrypt
            // 
            this.backgroundWorkerDecrypt.WorkerSupportsCancellation = true;
            this.backgroundWorkerDecrypt.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDecrypt_DoWork);
            this.backgroundWorkerDecrypt.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDecrypt_RunWorkerCompleted);
            // 
            // backgroundWorkerBackup
            // 
            this.backgroundWorkerBackup.WorkerSupportsCancellation = true;
            this.backgroundWorkerBackup.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerBackup_DoWork);
            this.backgroundWorkerBackup.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerBackup_RunWorkerCompleted);
            // 
            // backgroundWorkerRestore
            // 
            this.backgroundWorkerRestore.WorkerSupportsCancellation = true;
            this.backgroundWorkerRestore.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerRestore_DoWork);
            this.backgroundWorkerRestore.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerRestore_RunWorkerCompleted);
            // 
            // backgroundWorkerFavority
            // 
            this.backgroundWorkerFavority.WorkerSupportsCancellation = true;
            this.backgroundWorkerFavority.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerFavority_DoWork);
            this.backgroundWorkerFavority.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerFavority_RunWorkerCompleted);
            // 
            // pictureBox_info
            // 
            this.pictureBox_info.Image = global::PrilaNor._0.Properties.Resources.frame_c5;
            this.pictureBox_info.Location = new System.Drawing.Point(10, 135);
            this.pictureBox_info.Name = "pictureBox_info";
            this.pictureBox_info.Size = new System.Drawing.Size(780, 359);
            this.pictureBox_info.TabIndex = 6;
            this.pictureBox_info.TabStop = false;
            this.pictureBox_info.Visible = false;
            // 
            // label_hit
            // 
            this.label_hit.AutoSize = true;
            this.label_hit.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_hit.Location = new System.Drawing.Point(247, 58);
            this.label_hit.Name = "label_hit";
            this.label_hit.Size = new System.Drawing.Size(76, 25);
            this.label_hit.TabIndex = 19;
            this.label_hit.Text = "label1";
            this.label_hit.Visible = false;
            // 
            // pictureBox_disk
            // 
            this.pictureBox_disk.Image = global::PrilaNor._0.Properties.Resources.diskbar;
            this.pictureBox_disk.Location = new System.Drawing.Point(21, 570);
            this.pictureBox_disk.Name = "pictureBox_disk";
            this.pictureBox_disk.Size = new System.Drawing.Size(693, 18);
            this.pictureBox_disk.TabIndex = 20;
            this.pictureBox_disk.TabStop = false;
            this.pictureBox_disk.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // backgroundWorkerDropboxUpload
            // 
            this.backgroundWorkerDropboxUpload.WorkerReportsProgress = true;
            this.backgroundWorkerDropboxUpload.WorkerSupportsCancellation = true;
            this.backgroundWorkerDropboxUpload.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDropboxUpload_DoWork);
            this.backgroundWorkerDropboxUpload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerDropboxUpload_ProgressChanged);
            this.backgroundWorkerDropboxUpload.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDropboxUpload_RunWorkerCompleted);
            // 
            // backgroundWorkerDropboxDownload
            // 
            this.backgroundWorkerDropboxDownload.WorkerReportsProgress = true;
            this.backgroundWorkerDropboxDownload.WorkerSupportsCancellation = true;
            this.backgroundWorkerDropboxDownload.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDropboxDownload_DoWork);
            this.backgroundWorkerDropboxDownload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerDropboxDownload_ProgressChanged);
            this.backgroundWorkerDropboxDownload.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDropboxDownload_RunWorkerCompleted);
            // 
            // ProcessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::PrilaNor._0.Properties.Resources.main_screen;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.pictureBox_disk);
            this.Controls.Add(this.label_hit);
            this.Controls.Add(this.pictureBox_info);
            this.Controls.Add(this.textBoxFile);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.listViewErrorList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProcessForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "processForm";
            this.Load += new System.EventHandler(this.processForm_Load);
            this.Shown += new System.EventHandler(this.ProcessForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_disk)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView listViewErrorList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.TextBox textBoxFile;
        private System.ComponentModel.BackgroundWorker backgroundWorkerEncrypt;
        private System.ComponentModel.BackgroundWorker backgroundWorkerDecrypt;
        private System.ComponentModel.BackgroundWorker backgroundWorkerBackup;
        private System.ComponentModel.BackgroundWorker backgroundWorkerRestore;
        private System.ComponentModel.BackgroundWorker backgroundWorkerFavority;
        private System.Windows.Forms.PictureBox pictureBox_info;
        private System.Windows.Forms.Label label_hit;
        private System.Windows.Forms.PictureBox pictureBox_disk;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.BackgroundWorker backgroundWorkerDropboxUpload;
        private System.ComponentModel.BackgroundWorker backgroundWorkerDropboxDownload;

        /// <summary>
        /// Its ASCII bytes are copied to the start of every encryption header; the header length
        /// field is then written at offset 16 and file entries begin at offset 20, so these three
        /// areas share the first bytes of the header buffer.
        /// </summary>
        private string headStr = "<JALVAVEL Widget 1.00>";
        /// <summary>
        /// Localisation source: every caption, status and log text passes through ReadString, so
        /// the keys used here must exist there.
        /// </summary>
        private Language languageBase;
        private TaskQueue taskQueue;
        private DeviceInfo devices = new DeviceInfo();
        /// <summary>
        /// Work list. Each inner list is either a single file path or a root folder followed by the
        /// files found under it. Workers remove that leading root in place, so the same list cannot
        /// be processed twice without rebuilding it.
        /// </summary>
        private List<List<String>> expandList;
        private bool isFinished;
        /// <summary>
        /// Mode chosen by the caller: 1 encrypt, 2 decrypt, 3 task backup, 4 restore, 5 and 6
        /// single-source backup and restore, 7 Dropbox upload, 8 Dropbox download; any other value
        /// starts no worker.
        /// </summary>
        private int processType;
        /// <summary>
        /// Full path of the 7-Zip native library matching the process bitness;
        /// SevenZipCompressor.SetLibraryPath must receive it before any compressor or extractor is
        /// created.
        /// </summary>
        private string Path7zip;
        /// <summary>
        /// Filled from a password dialog or from the task file; for backups an empty string means
        /// the info file records Encrypt=NO.
        /// </summary>
        private string password;
        /// <summary>
        /// Reused per mode: the .spe archive when encrypting, the .7z archive or copy destination
        /// when backing up, the destination path in single-source copies, and the local file when
        /// downloading.
        /// </summary>
        private string archFile;
        /// <summary>
        /// Path of the file being processed, read by the 7-Zip callback and by the status rows
        /// written after a failure.
        /// </summary>
        private string nowRunningFile;
        private bool isOverride = false;
        private bool isCompress = false;
        private string taskID;
        /// <summary>
        /// Starts as the destination root from the task file, then becomes root\taskName\timestamp
        /// for a backup; restores reuse it for the parent folder of each output file.
        /// </summary>
        private string targetFolder;
        /// <summary>
        /// Keeps the destination root before taskName and the timestamp are appended, so
        /// topInfo.txt can record where backups for this task live.
        /// </summary>
        private string taskFolder;
        /// <summary>
        /// Per-run .ini under the application's "Backup Info" folder, named by the same timestamp
        /// as the backup folder; the delete button removes it.
        /// </summary>
        private string infoFile;
        /// <summary>
        /// Chooses the decryption layout: true treats the whole archive as one encrypted stream,
        /// false looks each file up in fileIndex and filesInfo.
        /// </summary>
        public bool ver2_0 = false;
        /// <summary>
        /// The worker started by Shown; the Cancel button and the copy, 7-Zip and Dropbox callbacks
        /// all read its CancellationPending, so it must be set before RunWorkerAsync.
        /// </summary>
        private BackgroundWorker currentworker;
        private PictureBoxClass pictureBox_cancel = new PictureBoxClass();
        private PictureBoxClass pictureBox_delete = new PictureBoxClass();

        /// <summary>
        /// Managed layout for the data carried by the copy-data message handled in WndProc; lpData
        /// is marshalled as an ANSI string and queued as a task.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        #region Public Var
        public bool IsDelSourceFiles;
        public bool isDirectory;
        public bool Compress;
        public bool Encrypt;
        /// <summary>
        /// How restores treat an existing target: 0 overwrites only when the source is newer, 1
        /// always skips, any other value always overwrites.
        /// </summary>
        public int sameFileMode;
        /// <summary>
        /// For single-source copies, 1 puts every file directly in destFolder; any other value
        /// keeps each file's folder path relative to sourceFolder.
        /// </summary>
        public int explorerType;
        public bool isBackup;
        public string encryptionFile;
        public string sourceFolder;
        public string destFolder;
        public string taskFile;
        public string taskName;
        public bool autoClose;
        /// <summary>
        /// Flat index for the non-ver2_0 decryption layout, six longs per file in fileIndex order:
        /// data offset, encrypted length, original length, then creation, last-access and
        /// last-write ticks.
        /// </summary>
        public List<long> filesInfo;
        /// <summary>
        /// Relative names matching filesInfo when decrypting, source paths for Dropbox transfers,
        /// and during a backup first the task's sources and afterwards either empty or the failed
        /// backup folder.
        /// </summary>
        public List<string> fileIndex;
        /// <summary>
        /// Screen position applied in Load, so the caller decides where the borderless window
        /// appears.
        /// </summary>
        public Point startPos;
        public CloudStorage dropBoxStorage;
        #endregion

        /// <summary>
        /// Handle is read here to restyle the window, which creates the native window inside the
        /// constructor before the form is shown.
        /// </summary>
        public ProcessForm(Language languageLibrary, TaskQueue taskLibrary, List<List<String>> entryList, int type)
        {
            InitializeComponent();
            expandList = entryList;
            processType = type;
            languageBase = languageLibrary;
            taskQueue = taskLibrary;
            // Lets the DoWork handlers, which run on pool threads, set control properties such as
            // progressBar1.Value and textBoxFile.Text directly without the cross-thread exception.
            CheckForIllegalCrossThreadCalls = false;

            // Clearing WS_CAPTION and WS_THICKFRAME removes the title bar and resize border; the
            // 800x600 size set next is then the whole visible window.
            uint dwNewLong = (uint)GetWindowLong(this.Handle, GWL_STYLE);
            dwNewLong &= ~(WS_THICKFRAME | WS_CAPTION);
            SetWindowLong(this.Handle, GWL_STYLE, dwNewLong);

            this.Size = new Size(800, 600);
            pictureBox_info.Location = new Point(10, 135);
            pictureBox_info.Size = new Size(780, 359);
            label_hit.BackColor = Color.Transparent;
            label_hit.ForeColor = Color.FromArgb(39, 170, 225);
            label_hit.Text = "";
            pictureBox_info.BackColor = Color.Transparent;

            // The list, text box and progress bar are moved into pictureBox_info, so their
            // locations from here on are relative to that picture box, not to the form.
            listViewErrorList.Location = new Point(10, 10);
            listViewErrorList.Size = new Size(758, 250);
            pictureBox_info.Controls.Add(listViewErrorList);
            listViewErrorList.Columns[0].Text = languageBase.ReadString("Item", true);
            listViewErrorList.Columns[1].Text = languageBase.ReadString("File", true);
            listViewErrorList.Columns[2].Text = languageBase.ReadString("Error", true);

            textBoxFile.Location = new Point(10, 270);
            textBoxFile.Size = new Size(758, 35);
            textBoxFile.BackColor = Color.White;
            pictureBox_info.Controls.Add(textBoxFile);

            progressBar1.Location = new Point(10, 310);
            progressBar1.Size = new Size(758, 23);
            pictureBox_info.Controls.Add(progressBar1);

            // The 64-bit check picks the native 7-Zip DLL whose bitness matches the process, since
            // a DLL of the other bitness cannot be loaded.
            if (PublicLibrary.Is64bit())
            {
                Path7zip = Path.Combine(Application.StartupPath,"7z_x64.dll");
            }
            else
            {
                Path7zip = Path.Combine(Application.StartupPath, "7z_x86.dll");
            }

            isFinished = false;
            autoClose = false;

            // Both buttons share the same images and type 7 and stay hidden at first; the timer
            // shows Cancel, while Delete appears only after a backup that left failures.
            pictureBox_cancel.Click += new EventHandler(pictureBox_cancel_Click);
            pictureBox_cancel.Location = new Point(630, 505);
            pictureBox_cancel.text = languageBase.ReadString("Cancel", true);
            pictureBox_cancel.fontName = "Verdana";
            pictureBox_cancel.fontSize = 9;
            pictureBox_cancel.InitialImage = Properties.Resources.button2_1;
            pictureBox_cancel.Image = Properties.Resources.button2;
            pictureBox_cancel.type = 7;
            pictureBox_cancel.Visible = false;
            this.Controls.Add(pictureBox_cancel);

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
        }

        /// <summary>
        /// Only the timer is started here; the controls stay hidden until its first tick, so the
        /// background image is shown on its own first.
        /// </summary>
        private void processForm_Load(object sender, EventArgs e)
        {
            timer1.Start();
            this.Location = startPos;
        }

        /// <summary>
        /// One-shot: stopping the timer on the first tick means the controls are revealed once,
        /// after the default 100 ms interval, since the designer sets no Interval.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            listViewErrorList.Visible = true;
            pictureBox_info.Visible = true;
            pictureBox_cancel.Visible = true;
            label_hit.Visible = true;
            textBoxFile.Visible = true;
            progressBar1.Visible = true;
        }

        /// <summary>
        /// Runs once when the form first appears; each case gathers its input, sets currentworker
        /// and starts the worker, or closes the form when input is refused or missing.
        /// </summary>
        private void ProcessForm_Shown(object sender, System.EventArgs e)
        {
            DialogResult result;
            switch (processType)
            {
                case 1: //encryption
                    label_hit.Text = languageBase.ReadString("File encryption", true);
                    DialogEncryption encryptionForm = new DialogEncryption(languageBase);
                    // Centres the dialog on this form: with the form at (100,50) sized 800x600 and
                    // a 400x200 dialog, startPos is (100+200, 50+200) = (300,250).
                    encryptionForm.startPos = new Point(Location.X + (Size.Width - encryptionForm.Size.Width) / 2, Location.Y + (Size.Height - encryptionForm.Height) / 2);
                    result = encryptionForm.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        // The password is copied out before the dialog is disposed; the worker
                        // reads only this field.
                        password = encryptionForm.password;
                        encryptionForm.Dispose();
                        encryptionForm = null;

                        currentworker = backgroundWorkerEncrypt;
                        backgroundWorkerEncrypt.RunWorkerAsync();
                    }
                    else
                    {
                        Close();
                    }
                    return;
                case 2: //decryption
                    label_hit.Text = languageBase.ReadString("File decryption", true);
                    DialogDecryption decryptionForm = new DialogDecryption(languageBase);
                    decryptionForm.startPos = new Point(Location.X + (Size.Width - decryptionForm.Size.Width) / 2, Location.Y + (Size.Height - decryptionForm.Height) / 2);
                    result = decryptionForm.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        password = decryptionForm.password;
                        decryptionForm.Dispose();
                        decryptionForm = null;

                        currentworker = backgroundWorkerDecrypt;
                        backgroundWorkerDecrypt.RunWorkerAsync();
                    }
                    else
                    {
                        Close();
                    }
                    return;
                // Task backup: the checks below set checkResult from 1 to 5 on the first failure,
                // and only 0 starts the worker.
                case 3: //backup
                    label_hit.Text = languageBase.ReadString("Backup project", true);
                    int checkResult = 0;
                    if (File.Exists(taskFile))
                    {
                        try
                        {
                            using (FileStream fsIn = new FileStream(taskFile, FileMode.Open, FileAccess.Read))
                            {
                                byte[] info = null;
                                // decryptionTaskInfo fills info from the opened task file; a false
                                // result or any exception becomes checkResult 2.
                                if (PublicLibrary.decryptionTaskInfo(fsIn, ref info))
                                {
                                    string taskInfo = Encoding.Unicode.GetString(info);
                                    // Comma-separated fields as read here: [1] override flag, [2]
                                    // password, [4] compress flag, [5] destination root, [8] task
                                    // ID, and from [9] an optional "Source Start" marker followed
                                    // by the sources.
                                    string[] taskFields = taskInfo.Split(',');
                                    isOverride = (taskFields[1] == "YES");
                                    taskID = taskFields[8];
                                    isCompress = (taskFields[4] == "YES");
                                    // A non-empty password forces compression on, because only the
                                    // 7-Zip path below applies a password.
                                    if (taskFields[2].Length != 0)
                                    {
                                        password = taskFields[2];
                                        isCompress = true;
                                    }
                                    else
                                    {
                                        password = "";
                                    }
                                    fileIndex = new List<string>();
                                    // Sources are taken from index 10 up to a "Source End" marker
                                    // or the end of the fields; for example "…,Source
                                    // Start,C:\a,C:\b,Source End" gives two entries, and no marker
                                    // gives none, which becomes checkResult 3.
                                    if ((taskFields.Length > 9) && (taskFields[9] == "Source Start"))
                                    {
                                        for (int i = 10; i < taskFields.Length; i++)
                                        {
                                            if (taskFields[i] == "Source End")
                                            {
                                                break;
                                            }
                                            fileIndex.Add(taskFields[i]);
                                        }
                                    }
                                    if (fileIndex.Count != 0)
                                    {
                                        targetFolder = taskFields[5];
                                        taskFolder = targetFolder;

                                        #region Device check
                                        // The destination must begin with one of the volume names
                                        // from scanDevice; a plain prefix test such as "E:\"
                                        // against "E:\Backups" decides it, and no match gives
                                        // checkResult 4.
                                        List<string> devicesVolumesNow = new List<string>();
                                        devices.scanDevice(ref devicesVolumesNow);
                                        int j;
                                        for (j = 0; j < devicesVolumesNow.Count; j++)
                                        {
                                            if (targetFolder.IndexOf(devicesVolumesNow[j]) == 0)
                                            {
                                                break;
                                            }
                                        }
                                        if (j == devicesVolumesNow.Count)
                                        {
                                            checkResult = 4;
                                        }
                                        #endregion
                                        else
                                        {
                                            targetFolder = Path.Combine(targetFolder, taskName);
                                            DateTime nowTime = DateTime.Now;
                                            // The en-US culture keeps the stamp's digits and
                                            // separators fixed; the same stamp names the backup
                                            // subfolder and the .ini file, which ties the two
                                            // together.
                                            string dateNow = nowTime.ToString("yyyy-MM-dd_H-mm-ss", new System.Globalization.CultureInfo("en-US"));
                                            infoFile = Path.Combine(Application.StartupPath, "Backup Info") + "\\" + dateNow + ".ini";
                                            targetFolder = Path.Combine(targetFolder, dateNow);
                                            // The timestamped folder is created before scanning,
                                            // so a destination that cannot be written is reported
                                            // as checkResult 5 before any files are touched.
                                            if (createTaskFolder(targetFolder))
                                            {
                                                DialogScan scanForm = new DialogScan(languageBase, fileIndex);
                                                scanForm.startPos = new Point(Location.X + (Size.Width - scanForm.Size.Width) / 2, Location.Y + (Size.Height - scanForm.Height) / 2);
                                                scanForm.ShowDialog();
                                                expandList = new List<List<string>>(scanForm.expandList);
                                                scanForm.Dispose();
                                                scanForm = null;
                                                // An empty scan sets checkResult 3, but the override
                                                // dialog below is still shown before the form closes
                                                // with the error.
                                                if (expandList.Count == 0)
                                                {
                                                    checkResult = 3;
                                                }
                                                // When the task is set to override, DialogDelete is
                                                // shown with the new folder and the task ID before
                                                // the worker starts; this blocks until that dialog
                                                // closes.
                                                if (isOverride)
                                                {
                                                    DialogDelete deleteForm = new DialogDelete(this.languageBase, targetFolder, taskID, 0);
                                                    deleteForm.startPos = new Point(Location.X + (Size.Width - deleteForm.Size.Width) / 2, Location.Y + (Size.Height - deleteForm.Height) / 2);
                                                    deleteForm.ShowDialog();
                                                    deleteForm.Dispose();
                                                    deleteForm = null;
                                                }
                                            }
                                            else
                                            {
                                                checkResult = 5;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        checkResult = 3;
                                    }
                                }
                                else
                                {
                                    checkResult = 2;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                            checkResult = 2;
                        }
                    }
                    else
                    {
                        checkResult = 1;
                    }
                    if (checkResult == 0)
                    {
                        currentworker = backgroundWorkerBackup;
                        backgroundWorkerBackup.RunWorkerAsync();
                    }
                    else
                    {
                        // checkResult indexes this array from 1: for example 4 selects element 3,
                        // "Backup destination not found", which is translated and shown before
                        // closing.
                        string[] resultStr = {"No data", "Data error", "No backup data", "Backup destination not found", "Create Folder fail"};
                        MessageBox.Show(languageBase.ReadString(resultStr[checkResult-1], true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Close();
                    }
                    return;
                case 4: //restore
                    label_hit.Text = languageBase.ReadString("Restore project", true);
                    // Restore asks for a password only when Encrypt is set; otherwise the worker
                    // starts at once with whatever password field holds.
                    if (Encrypt)
                    {
                        DialogDecryption decryptionForm2 = new DialogDecryption(languageBase);
                        decryptionForm2.startPos = new Point(Location.X + (Size.Width - decryptionForm2.Size.Width) / 2, Location.Y + (Size.Height - decryptionForm2.Height) / 2);
                        result = decryptionForm2.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            password = decryptionForm2.password;
                            decryptionForm2.Dispose();
                            decryptionForm2 = null;
                            currentworker = backgroundWorkerRestore;
                            backgroundWorkerRestore.RunWorkerAsync();
                        }
                        else
                        {
                            Close();
                        }
                    }
                    else
                    {
                        currentworker = backgroundWorkerRestore;
                        backgroundWorkerRestore.RunWorkerAsync();
                    }
                    return;
                // Modes 5 and 6 share one path and differ only in the caption and the optional
                // delete of the destination; the worker itself reads isBackup, not processType.
                case 5: //favority backup
                case 6: //favority restore
                    if (processType==5)
                    {
                        label_hit.Text = languageBase.ReadString("Backup", true) + "(" + taskName + ")";
                    }
                    else
                    {
                        label_hit.Text = languageBase.ReadString("Restore", true) + "(" + taskName + ")";
                    }
                    List<string> oneTarget = new List<string>();
                    oneTarget.Add(sourceFolder);

                    // A folder is scanned into a work list, while a single file becomes a
                    // one-element list that the worker treats as a plain file; a scan exception
                    // leaves expandList as it was before.
                    if (isDirectory)
                    {
                        try
                        {
                            DialogScan scanForm = new DialogScan(languageBase, oneTarget);
                            scanForm.startPos = new Point(Location.X + (Size.Width - scanForm.Size.Width) / 2, Location.Y + (Size.Height - scanForm.Height) / 2);
                            scanForm.ShowDialog();
                            expandList = new List<List<string>>(scanForm.expandList);
                            scanForm.Dispose();
                            scanForm = null;
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                    }
                    else
                    {
                        expandList = new List<List<string>>();
                        expandList.Add(oneTarget);
                    }
                    if (expandList.Count != 0)
                    {
                        // Only a backup with IsDelSourceFiles hands destFolder to DialogDelete,
                        // and it does so before copying starts.
                        if ((processType==5)&&(IsDelSourceFiles))
                        {
                            List<string> destList = new List<string>();
                            destList.Add(destFolder);
                            DialogDelete deleteForm = new DialogDelete(this.languageBase, null, "", 1, destList);
                            deleteForm.startPos = new Point(Location.X + (Size.Width - deleteForm.Size.Width) / 2, Location.Y + (Size.Height - deleteForm.Height) / 2);
                            deleteForm.ShowDialog();
                            deleteForm.Dispose();
                            deleteForm = null;
                        }
                        currentworker = backgroundWorkerFavority;
                        backgroundWorkerFavority.RunWorkerAsync();
                    }
                    else
                    {
                        MessageBox.Show(languageBase.ReadString("No data", true));
                        Close();
                    }
                    return;
                // The Dropbox modes show no dialog; they rely on dropBoxStorage, fileIndex,
                // sourceFolder and destFolder being set by the caller.
                case 7: //Dropbox Upload
                    currentworker = backgroundWorkerDropboxUpload;
                    backgroundWorkerDropboxUpload.RunWorkerAsync();
                    return;
                case 8: //Dropbox Download
                    currentworker = backgroundWorkerDropboxDownload;
                    backgroundWorkerDropboxDownload.RunWorkerAsync();
                    return;

            }
        }

        /// <summary>
        /// Adds the drop-shadow class style each time the native window is created, so the shadow
        /// persists even though the caption was removed.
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
        /// Handles two messages itself and passes all others to the base form.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                // The default procedure runs first; a hit-test result of 1 is replaced with 2 and
                // returned without calling the base handler, while any other result is passed on
                // to base.WndProc.
                case 0x84:
                    DefWndProc(ref m);
                    if (m.Result.ToInt32() == 1)
                    {
                        m.Result = new IntPtr(2);
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                // The sender's data block is read as COPYDATASTRUCT and its string is queued
                // through taskQueue.addTask; the message is not passed on to the base.
                case 0x4A:
                    COPYDATASTRUCT cds = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                    taskQueue.addTask(cds.lpData);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// After a job has finished, a click sets DialogResult to OK, which closes the modal form.
        /// While a worker runs, it requests cancellation and relabels the button "Wait"; the
        /// worker's completion handler then closes the form with Cancel.
        /// </summary>
        private void pictureBox_cancel_Click(object sender, EventArgs e)
        {
            if (isFinished)
            {
                DialogResult = DialogResult.OK;
            }
            if ((currentworker != null) && (currentworker.IsBusy))
            {
                currentworker.CancelAsync();
                currentworker.Dispose();
                pictureBox_cancel.text = languageBase.ReadString("Wait", true);
                pictureBox_cancel.Refresh();
            }
        }

        /// <summary>
        /// Encrypts each work-list group into one .spe file: it writes a zero-filled header as a
        /// placeholder, then each file's encrypted data one after another, and finally rewrites the
        /// header at offset 0 with one entry per stored file.
        /// </summary>
        private void backgroundWorkerEncrypt_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Encryption Start");
            DateTime dateNow = DateTime.Now;
            string nowString = dateNow.ToString("yyyy-MM-dd_H-mm-ss", new System.Globalization.CultureInfo("en-US"));
            for (int i = 0; i < expandList.Count; i++)
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }
                List<string> filesNow = expandList[i];
                // preFolder is the parent of the group's first path, with a trailing backslash;
                // for "C:\data\docs" it is "C:\data\", and stored names are made relative to it.
                string[] fileNameParts = filesNow[0].Split('\\');
                string nowFileName = fileNameParts[fileNameParts.Length - 1];
                string preFolder = filesNow[0].Substring(0, filesNow[0].Length - nowFileName.Length);
                // A single file becomes "C:\data\a.txt_<stamp>.spe". A folder group "C:\data\docs"
                // becomes "C:\data\docs_<stamp>.spe", and the folder entry is removed so only its
                // files remain.
                if (filesNow.Count == 1)
                {
                    archFile = string.Format(@"{0}_{1}.spe", filesNow[0], nowString);
                }
                else
                {
                    archFile = string.Format(@"{0}\{1}_{2}.spe", filesNow[0].Substring(0, filesNow[0].Length - nowFileName.Length - 1), nowFileName, nowString);
                    filesNow.RemoveAt(0);
                }
                FileStream fsOut = null;
                if (createOutputFile(ref fsOut, archFile))
                {
                    // Header size is 20 plus, for each file, the UTF-16 bytes of its relative name
                    // ending in "*" plus 40 bytes of numbers; "docs\a.txt*" is 11 chars = 22
                    // bytes, so one file gives 20 + 62 = 82.
                    long headLength = 20;
                    for (int j = 0; j < filesNow.Count; j++)
                    {
                        string fileNow = filesNow[j].Substring(preFolder.Length) + "*";
                        byte[] parseToByte = Encoding.Unicode.GetBytes(fileNow);
                        headLength += parseToByte.Length+40;
                    }
                    byte[] headBuffer = new byte[headLength];
                    Array.Clear(headBuffer, 0, headBuffer.Length);
                    // Bytes 16 to 19 receive the total header length as an int32, which a reader
                    // needs to find where the data starts.
                    byte[] tempByte = Encoding.ASCII.GetBytes(this.headStr);
                    Array.Copy(tempByte, headBuffer, tempByte.Length);
                    tempByte = BitConverter.GetBytes(headBuffer.Length);
                    Array.Copy(tempByte, 0, headBuffer, 16, tempByte.Length);
                    if (writeToOutputFile(fsOut, headBuffer))
                    {
                        // dataPosition tracks where the next file's ciphertext starts; it begins
                        // right after the header and moves to the end of the output after each
                        // stored file.
                        long dataPosition = headBuffer.Length;
                        int headPointer = 20;
                        // Sources that were not stored are kept by "Delete original files".
                        List<string> failed = new List<string>();
                        for (int j = 0; j < filesNow.Count; j++)
                        {
                            #region Check cancel
                            if (worker.CancellationPending == true)
                            {
                                e.Cancel = true;
                                break;
                            }
                            #endregion
                            try
                            {
                                textBoxFile.Text = filesNow[j];
                                // The seek puts each encryption right after the previous file's
                                // data, independent of where the last write left the stream.
                                fsOut.Seek(dataPosition, SeekOrigin.Begin);
                                DateTime timeNow = File.GetCreationTime(filesNow[j]);
                                long creationTime = timeNow.Ticks;
                                timeNow = File.GetLastAccessTime(filesNow[j]);
                                long lastAccessTime = timeNow.Ticks;
                                timeNow = File.GetLastWriteTime(filesNow[j]);
                                long lastWriteTime = timeNow.Ticks;
                                FileStream fsIn = File.OpenRead(filesNow[j]); // Open the stream for the resource we want
                                try
                                {
                                    // Empty files are skipped before encryption, so they get no
                                    // header entry; their entry space stays zero because the
                                    // buffer was cleared.
                                    if (fsIn.Length <= 0)
                                    {
                                        fsIn.Close();
                                        continue;
                                    }
                                    bool isEncrypted = true;
                                    try
                                    {
                                         // Progress rises by the share of one 4096-byte block; a
                                         // 40960-byte file adds 10 per block, and the bar changes
                                         // only when the gain since the last update exceeds 10,
                                         // here at 20, 40 and so on.
                                         double eachTimes = (double)4096 / fsIn.Length * 100;
                                         double timesNow = 0;
                                         double timeOld = 0;

                                         #region encRead2
                                         byte[] inBuffer = new byte[4096];
                                         // A new AES stream wraps fsOut for each file, so each
                                         // entry is a separate encrypted block that
                                         // FlushFinalBlock completes before the next file begins.
                                         SharpAESCrypt encSteam = new SharpAESCrypt(this.password, fsOut, OperationMode.Encrypt, true);
                                         int backVal;
                                         while ((backVal = fsIn.Read(inBuffer, 0, inBuffer.Length)) != 0)
                                         {
                                             encSteam.Write(inBuffer, 0, backVal);
                                             timesNow += eachTimes;
                                             if (timesNow - timeOld > 10)
                                             {
                                                 progressBar1.Value = (int)timesNow>100 ? 100 : (int)timesNow;
                                                 timeOld = timesNow;
                                             }
                                             if (worker.CancellationPending == true)
                                             {
                                                 e.Cancel = true;
                                                 break;
                                             }
                                         }
                                         encSteam.FlushFinalBlock();
                                         #endregion
                                    }
                                    catch (System.Security.Cryptography.CryptographicException)
                                    {
                                         isEncrypted = false;
                                         failed.Add(filesNow[j]);
                                    }

                                    #region isEncrypted
                                    // Entries are written only for files that finished without
                                    // cancellation, in processing order, starting at offset 20 and
                                    // moving headPointer past each one.
                                    if (isEncrypted && !(worker.CancellationPending == true))
                                    {
                                         progressBar1.Value = 100;
                                         string thisFile = filesNow[j].Substring(preFolder.Length) + "*";
                                         byte[] tempBytes = Encoding.Unicode.GetBytes(thisFile);
                                         Array.Copy(tempBytes, 0, headBuffer, headPointer, tempBytes.Length);
                                         headPointer += tempBytes.Length;

                                         // The first number is the ciphertext length (output
                                         // growth since dataPosition), the second the original
                                         // length; decryption reads them in this order as
                                         // filesInfo slots 1 and 2.
                                         tempBytes = BitConverter.GetBytes(fsOut.Length - dataPosition);
                                         Array.Copy(tempBytes, 0, headBuffer, headPointer, tempBytes.Length);
                                         headPointer += 8;

                                         tempBytes = BitConverter.GetBytes(fsIn.Length);
                                         Array.Copy(tempBytes, 0, headBuffer, headPointer, tempBytes.Length);
                                         headPointer += 8;

                                         // Timestamps are stored as DateTime ticks so decryption
                                         // can rebuild them with new DateTime(ticks).
                                         tempBytes = BitConverter.GetBytes(creationTime);
                                         Array.Copy(tempBytes, 0, headBuffer, headPointer, tempBytes.Length);
                                         headPointer += 8;

                                         tempBytes = BitConverter.GetBytes(lastAccessTime);
                                         Array.Copy(tempBytes, 0, headBuffer, headPointer, tempBytes.Length);
                                         headPointer += 8;

                                         tempBytes = BitConverter.GetBytes(lastWriteTime);
                                         Array.Copy(tempBytes, 0, headBuffer, headPointer, tempBytes.Length);
                                         headPointer += 8;

                                         dataPosition = fsOut.Length;
                                    }
                                    fsIn.Close();
                                    #endregion
                                }
                                catch (Exception ex2)
                                {
                                    ex2.ToString();
                                    updateStatusView(filesNow[j], languageBase.ReadString("Failed", true));
                                    failed.Add(filesNow[j]);
                                    fsIn.Dispose();
                                }
                            }
                            catch (Exception ex1)
                            {
                                ex1.ToString();
                                updateStatusView(filesNow[j], languageBase.ReadString("Failed", true));
                                failed.Add(filesNow[j]);
                            }
                        }
                        // Only an uncancelled run gets its final header written over the
                        // placeholder; a cancelled archive is closed and deleted instead.
                        if ((worker.CancellationPending == false))
                        {
                            fsOut.Seek(0, SeekOrigin.Begin);
                            fsOut.Write(headBuffer, 0, headBuffer.Length);
                            fsOut.Close();
                            // With IsDelSourceFiles, each source not in failed is made writable,
                            // overwritten with zeros to its original length, and then deleted.
                            if (IsDelSourceFiles)
                            {
                                for (int j = 0; j < filesNow.Count; j++)
                                {
                                    if (failed.Contains(filesNow[j]))
                                    {
                                        continue;
                                    }
                                    textBoxFile.Text = languageBase.ReadString("Delete", true) + " : " + filesNow[j];
                                    textBoxFile.Refresh();
                                    Delimon.Win32.IO.FileInfo fi = new Delimon.Win32.IO.FileInfo(filesNow[j]);
                                    fi.IsReadOnly = false;
                                    long fileLength = fi.Length;

                                    // File.Create truncates the file, and the do-while then writes
                                    // zeros in 4096-byte blocks; a 10000-byte file gets 4096, 4096
                                    // and 1808 bytes before leng reaches 0.
                                    if (createOutputFile(ref fsOut, filesNow[j]))
                                    {
                                        long leng = fileLength;
                                        byte[] delByte = new byte[4096];
                                        Array.Clear(delByte, 0, delByte.Length);
                                        double eachTimes = (double)4096 / fileLength * 100;
                                        double timesNow = 0;
                                        double timeOld = 0;
                                        do
                                        {
                                            if (leng >= delByte.Length)
                                            {
                                                fsOut.Write(delByte, 0, delByte.Length);
                                                leng -= 4096;
                                            }
                                            else
                                            {
                                                fsOut.Write(delByte, 0, (int)leng);
                                                leng = 0;
                                            }
                                            timesNow += eachTimes;
                                            if (timesNow - timeOld > 10)
                                            {
                                                progressBar1.Value = (int)timesNow > 100 ? 100 : (int)timesNow;
                                                timeOld = timesNow;
                                            }
                                        } while (leng != 0);
                                        fsOut.Close();
                                        progressBar1.Value = 100;
                                    }
                                    deleteFile(filesNow[j]);
                                }
                            }
                        }
                        else
                        {
                            fsOut.Close();
                            deleteFile(archFile);
                        }
                    }
                    else
                    {
                        // If the header placeholder cannot be written, the half-created archive is
                        // reported and deleted, and the loop goes on with the next group.
                        updateStatusView(archFile, languageBase.ReadString("Failed", true));
                        deleteFile(archFile);
                    }
                }
                else
                {
                    updateStatusView(archFile, languageBase.ReadString("Failed", true));
                }
            }
        }

        /// <summary>
        /// Cancellation closes the form with Cancel; otherwise the button turns into "Finished",
        /// and isFinished makes the next click close with OK.
        /// </summary>
        private void backgroundWorkerEncrypt_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //底下的程式碼會在背景進行操作完成後被執行
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Encryption Cancel", true));
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                pictureBox_cancel.Refresh();
                PublicLibrary.writeLog(languageBase.ReadString("Encryption Finished", true));
                isFinished = true;
            }
        }

        /// <summary>
        /// Writes each name in expandList[0] under destFolder from the archive at encryptionFile,
        /// using fileIndex and filesInfo unless ver2_0 is set.
        /// </summary>
        private void backgroundWorkerDecrypt_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Decryption Start");
            FileStream fsIn = null;
            if (openFile(ref fsIn, encryptionFile))
            {
                List<string> files = expandList[0];
                for (int i = 0; i < files.Count; i++)
                {
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                    string outFile = Path.Combine(destFolder, files[i]);
                    // Names with a dot-only segment or a rooted path would land outside
                    // destFolder, so they are reported as failed and skipped before any folder or
                    // file is created.
                    if (hasParentSegment(files[i]) || Path.IsPathRooted(files[i]))
                    {
                        updateStatusView(outFile, languageBase.ReadString("Failed", true));
                        continue;
                    }
                    textBoxFile.Text = outFile;
                    // Missing subfolders between destFolder and the output file are created first;
                    // a failure is reported as "Create Folder fail".
                    if (createDirectory(outFile))
                    {
                        FileStream fsOut = null;
                        if (createOutputFile(ref fsOut, outFile))
                        {
                            double eachTimes;
                            long pointer = 0;
                            long totalLength = 0;
                            long length = 0;
                            long creationTime = 0;
                            long lastAccessTime = 0;
                            long lastWriteTime = 0;
                            // The index of the name in fileIndex selects its six filesInfo values;
                            // for example, index 2 reads filesInfo[12] to [17]. The name must be
                            // present, because the loop index is used even when nothing matches.
                            if (!ver2_0)
                            {
                                int p;
                                for (p = 0; p < fileIndex.Count; p++)
                                {
                                    if (files[i] == fileIndex[p])
                                    {
                                        break;
                                    }
                                }
                                pointer = filesInfo[p * 6];
                                totalLength = filesInfo[(p * 6) + 1];
                                length = filesInfo[(p * 6) + 2];
                                creationTime = filesInfo[(p * 6) + 3];
                                lastAccessTime = filesInfo[(p * 6) + 4];
                                lastWriteTime = filesInfo[(p * 6) + 5];
                                eachTimes = (double)4096 / totalLength * 100;
                            }
                            else
                            {
                                eachTimes = (double)4096 / fsIn.Length * 100;
                            }
                            double timesNow = 0;
                            double timeOld = 0;
                            byte[] inBuffer = new byte[4096];
                            try
                            {
                                // In the ver2_0 layout the archive stream is decrypted from its
                                // current position until it returns no bytes; no timestamps are
                                // restored, and the progress step uses the whole archive length.
                                if (ver2_0)
                                {
                                    #region OpenSSL
                                    SharpAESCrypt encSteam = new SharpAESCrypt(this.password, fsIn, OperationMode.Decrypt, false);
                                    int backVal;
                                    while((backVal = encSteam.Read(inBuffer, 0, inBuffer.Length))!=0)
                                    {
                                        fsOut.Write(inBuffer, 0, backVal);
                                        timesNow += eachTimes;
                                        if (timesNow - timeOld > 10)
                                        {
                                            progressBar1.Value = (int)timesNow > 100 ? 100 : (int)timesNow;
                                            timeOld = timesNow;
                                        }
                                        if (worker.CancellationPending == true)
                                        {
                                            e.Cancel = true;
                                            break;
                                        }
                                    }
                                    fsOut.Close();
                                    if (worker.CancellationPending == true)
                                    {
                                        deleteFile(outFile);
                                    }
                                    #endregion
                                }
                                else if (seekSource(fsIn, pointer))
                                {
                                    // Indexed layout: after seeking to the stored offset,
                                    // totalLength counts down by the bytes each read returns, and
                                    // each read asks for no more than what remains.
                                    SharpAESCrypt encSteam = new SharpAESCrypt(this.password, fsIn, OperationMode.Decrypt, true);
                                    while (totalLength != 0)
                                    {
                                        int backVal;
                                        if (totalLength < inBuffer.Length)
                                        {
                                            backVal = encSteam.Read(inBuffer, 0, (int)totalLength);
                                        }
                                        else
                                        {
                                            backVal = encSteam.Read(inBuffer, 0, inBuffer.Length);
                                        }
                                        // A read that returns nothing before the expected length
                                        // is reached throws, so the general catch deletes the
                                        // partial output and reports the file.
                                        if (backVal == 0)
                                        {
                                            throw new EndOfStreamException();
                                        }
                                        totalLength -= backVal;
                                        fsOut.Write(inBuffer, 0, backVal);     // Write the data to the stream.
                                        timesNow += eachTimes;
                                        if (timesNow - timeOld > 10)
                                        {
                                            progressBar1.Value = (int)timesNow > 100 ? 100 : (int)timesNow;
                                            timeOld = timesNow;
                                        }
                                        if (worker.CancellationPending == true)
                                        {
                                            e.Cancel = true;
                                            break;
                                        }
                                    }
                                    fsOut.Close();
                                    // A cancelled file is deleted; a completed one gets its
                                    // creation, access and write times back from the stored ticks.
                                    if (worker.CancellationPending == true)
                                    {
                                        deleteFile(outFile);
                                    }
                                    else
                                    {
                                        File.SetCreationTime(outFile, new DateTime(creationTime));
                                        File.SetLastAccessTime(outFile, new DateTime(lastAccessTime));
                                        File.SetLastWriteTime(outFile, new DateTime(lastWriteTime));
                                        progressBar1.Value = 100;
                                    }
                                }
                                else
                                {
                                    updateStatusView(outFile, languageBase.ReadString("Failed", true));
                                }
                            }
                            catch (System.Security.Cryptography.CryptographicException)
                            {
                                // A wrong password closes both streams, removes the partial file,
                                // shows a message and leaves the loop; the remaining files are not
                                // tried, and the worker still ends as not cancelled.
                                fsIn.Close();
                                fsOut.Close();
                                deleteFile(outFile);
                                MessageBox.Show(languageBase.ReadString("Not a valid password", true));
                                break;
                            }
                            catch (Exception ex2)
                            {
                                fsOut.Close();
                                deleteFile(outFile);
                                ex2.ToString();
                                updateStatusView(outFile, languageBase.ReadString("Failed", true));
                            }
                        }
                        else
                        {
                           updateStatusView(outFile, languageBase.ReadString("Failed", true));
                        }
                    }
                    else
                    {
                        updateStatusView(outFile, languageBase.ReadString("Create Folder fail", true));
                    }
                }
                fsIn.Close();
            }
            else
            {
                 updateStatusView(encryptionFile, languageBase.ReadString("Failed", true));
            }
        }

        private void backgroundWorkerDecrypt_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //底下的程式碼會在背景進行操作完成後被執行
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Cancel", true));
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                pictureBox_cancel.Refresh();
                PublicLibrary.writeLog(languageBase.ReadString("Decryption Finished", true));
                isFinished = true;
            }
        }

        /// <summary>
        /// Copies the scanned sources into targetFolder, either as one encrypted 7z archive or as a
        /// folder tree mirroring the source drives. It counts stored files, failures and original
        /// bytes, then writes topInfo.txt and the per-run .ini.
        /// </summary>
        private void backgroundWorkerBackup_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Backup Task : " + taskName);
            long cmpCounts = 0;
            long unCmpCounts = 0;
            long allLength = 0;
            if (isCompress)
            {
                // LZMA into 7z format with normal level; the archive name is the task ID, for
                // example "<targetFolder>\<taskID>.7z".
                SevenZipCompressor.SetLibraryPath(Path7zip);
                SevenZipCompressor cmp = new SevenZipCompressor();
                cmp.ArchiveFormat = OutArchiveFormat.SevenZip;
                cmp.CompressionMethod = CompressionMethod.Lzma;
                cmp.ZipEncryptionMethod = ZipEncryptionMethod.Aes256;
                cmp.CompressionLevel = CompressionLevel.Normal;
                archFile = Path.Combine(targetFolder, taskID + ".7z");
                string[] compressFiles = new string[1];
                for (int i = 0; i < expandList.Count; i++)
                {
                    List<string> files = expandList[i];
                    // A group of more than one entry starts with its scanned root, which is
                    // dropped so only files are compressed.
                    if (files.Count > 1)
                    {
                        files.RemoveAt(0);
                    }
                    for (int j = 0; j < files.Count; j++)
                    {
                        if (File.Exists(files[j]))
                        {
                            nowRunningFile = files[j];
                            compressFiles[0] = files[j];
                            // The first stored file creates the archive and every later one
                            // appends to it, so a failure on the first file leaves the next
                            // success in Create mode.
                            if (cmpCounts == 0)
                            {
                                cmp.CompressionMode = CompressionMode.Create;
                            }
                            else
                            {
                                cmp.CompressionMode = CompressionMode.Append;
                            }
                            try
                            {
                                cmp.Compressing += new EventHandler<ProgressEventArgs>(cmp_Compressing);
                                cmp.FileCompressionStarted += new EventHandler<FileNameEventArgs>(cmp_FileCompressionStarted);

                                // Each call adds one file to the archive using the password, and
                                // the byte count is added only after the call succeeds.
                                cmp.CompressFilesEncrypted(archFile, 0, this.password, compressFiles);
                                cmpCounts++;
                                //save origin file size
                                Delimon.Win32.IO.FileInfo fi = new FileInfo(nowRunningFile);
                                allLength += fi.Length;
                                progressBar1.Value = 100;
                            }
                            catch (Exception ex)
                            {
                                ex.ToString();
                                updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                                unCmpCounts++;
                            }
                        }
                        else
                        {
                            updateStatusView(nowRunningFile, languageBase.ReadString("File not found", true));
                            unCmpCounts++;
                        }
                        #region Cancellation
                        if (worker.CancellationPending == true)
                        {
                            e.Cancel = true;
                            break;
                        }
                        #endregion
                    }
                    #region Cancellation
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                    #endregion
                }
            }
            else
            {
                // Plain copy: each file goes to targetFolder plus its drive letter and folder, so
                // the tree can be mapped back to the original drive when restoring.
                for (int i = 0; i < expandList.Count; i++)
                {
                    List<string> files = expandList[i];
                    if (files.Count > 1)
                    {
                        files.RemoveAt(0);
                    }
                    for (int j = 0; j < files.Count; j++)
                    {
                        if (File.Exists(files[j]))
                        {
                            nowRunningFile = files[j];
                            try
                            {
                                Delimon.Win32.IO.FileInfo fileOri = new FileInfo(nowRunningFile);
                                string targetName = Path.GetFileName(nowRunningFile);
                                string rootPath = Path.GetDirectoryName(nowRunningFile);
                                // Splitting the folder at ':' removes the colon: "C:\Users\a"
                                // gives "C" and "\Users\a", so the file lands in
                                // "<targetFolder>\C\Users\a".
                                string[] rootParts = rootPath.Split(':');
                                archFile = targetFolder + "\\" + rootParts[0] + rootParts[1];
                                if (createTaskFolder(archFile))
                                {
                                    archFile = archFile + "\\" + targetName;
                                    textBoxFile.Text = nowRunningFile;
                                    // Non-empty files go through FileLibrary.CopyFile with the
                                    // progress callback, while empty files use CopyTo, as the
                                    // inline note says.
                                    if (fileOri.Length != 0)
                                    {
                                        Delimon.Win32.IO.FileInfo fileNow = new FileInfo(archFile);
                                        FileLibrary.CopyFile(fileOri, fileNow, copyProgressCallback);
                                        cmpCounts++;
                                        allLength += fileOri.Length;
                                        progressBar1.Value = 100;
                                    }
                                    else
                                    {
                                        Delimon.Win32.IO.FileInfo fileNow = new FileInfo(nowRunningFile);
                                        fileNow.CopyTo(archFile);//create fileSize = 0, can't use FileCopy()
                                        cmpCounts++;
                                    }
                                }
                                else
                                {
                                    updateStatusView(nowRunningFile, languageBase.ReadString("Create Folder fail", true));
                                    unCmpCounts++;
                                }
                            }
                            catch (Exception ex)
                            {
                                ex.ToString();
                                // Cancelling from copyProgressCallback can surface here as an
                                // exception, so failures are counted only when no cancellation is
                                // pending.
                                if (worker.CancellationPending != true)
                                {
                                    updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                                    unCmpCounts++;
                                }
                            }
                        }
                        else
                        {
                            updateStatusView(nowRunningFile, languageBase.ReadString("File not found", true));
                            unCmpCounts++;
                        }
                        #region Cancellation
                        if (worker.CancellationPending == true)
                        {
                            e.Cancel = true;
                            break;
                        }
                        #endregion
                    }
                    #region Cancellation
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                    #endregion
                }
            }

            #region createtopInfoFile
            try
            {
                // topInfo.txt sits beside the .ini in "Backup Info" and is rewritten by every run;
                // Time is the .ini name without its 4-character ".ini" extension.
                string fileName = System.IO.Path.GetFileName(infoFile);
                string dirPath = infoFile.Substring(0, infoFile.Length - fileName.Length);
                string topFile = dirPath + "topInfo.txt";
                using (StreamWriter sw = new StreamWriter(topFile, false, System.Text.Encoding.GetEncoding(950)))
                {
                    sw.WriteLine("[JALVAVEL Widget backup info]");
                    sw.WriteLine("Name={0}", taskName);
                    sw.WriteLine("Time={0}", fileName.Substring(0, fileName.Length - 4));
                    sw.WriteLine("Target={0}", taskFolder);
                    // Status 1 means cancelled, 2 means at least one file failed, and 0 means
                    // every file was stored.
                    if (worker.CancellationPending == true)
                    {
                        sw.WriteLine("Status=1");
                    }
                    else
                    {
                        if (unCmpCounts != 0)
                        {
                            sw.WriteLine("Status=2");
                        }
                        else
                        {
                            sw.WriteLine("Status=0");
                        }
                    }
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            #endregion

            // A cancelled backup removes its whole timestamped folder; topInfo.txt survives
            // because it lies outside that folder.
            if (worker.CancellationPending == true)
            {
                try
                {
                    Delimon.Win32.IO.Directory.Delete(targetFolder, true);
                }
                catch (Exception ex2)
                {
                    ex2.ToString();
                }
            }
            else
            {
                try
                {
                    // Written with code page 950, as topInfo.txt is; Encrypt follows whether the
                    // password is empty, and Target is the full timestamped folder.
                    using (StreamWriter sw = new StreamWriter(infoFile, false, System.Text.Encoding.GetEncoding(950)))
                    {
                        sw.WriteLine("[JALVAVEL Widget backup info]");
                        sw.WriteLine("ID={0}", taskID);
                        sw.WriteLine("Files={0}", cmpCounts);
                        sw.WriteLine("Size={0}", allLength);
                        sw.WriteLine("Fail={0}", unCmpCounts);
                        sw.WriteLine("Encrypt={0}", (this.password == "")? "NO" : "YES");
                        sw.WriteLine("Compress={0}", isCompress ? "YES" : "NO");
                        sw.WriteLine("Target={0}", targetFolder);
                        sw.Close();
                        // fileIndex is reused as the result: it becomes empty on full success, or
                        // holds the backup folder when some files failed, which RunWorkerCompleted
                        // and the delete button read.
                        fileIndex.Clear();
                        if (unCmpCounts != 0)
                        {
                            fileIndex.Add(targetFolder);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
        }

        /// <summary>
        /// Called by 7-Zip as each file starts; it resets the bar and passes a pending cancellation
        /// on to the compressor.
        /// </summary>
        private void cmp_FileCompressionStarted(object sender, FileNameEventArgs e)
        {
            textBoxFile.Text = nowRunningFile;
            progressBar1.Value = 0;
            e.Cancel = currentworker.CancellationPending;
        }

        /// <summary>
        /// PercentDone from the compressor goes straight into the bar, which works because it is
        /// already a 0–100 value.
        /// </summary>
        private void cmp_Compressing(object sender, ProgressEventArgs e)
        {
            progressBar1.Value = e.PercentDone;
        }

        /// <summary>
        /// Shared by backup, restore and single-source copies: 5000 of 20000 bytes gives 25;
        /// returning Cancel stops the copy once the Cancel button has been pressed.
        /// </summary>
        private CopyFileCallbackAction copyProgressCallback(Delimon.Win32.IO.FileInfo source, Delimon.Win32.IO.FileInfo destination, object state, long totalFileSize, long totalBytesTransferred)
        {
            double times = (double)totalBytesTransferred / totalFileSize * 100;
            progressBar1.Value = (int)times;
            if (currentworker.CancellationPending == true)
            {
                return CopyFileCallbackAction.Cancel;
            }
            return CopyFileCallbackAction.Continue;
        }

        /// <summary>
        /// After a backup with failures, Delete is offered instead of closing; with none, autoClose
        /// closes the form with OK as soon as it finishes.
        /// </summary>
        private void backgroundWorkerBackup_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //底下的程式碼會在背景進行操作完成後被執行
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Cancel", true));
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                pictureBox_cancel.Refresh();
                PublicLibrary.writeLog(languageBase.ReadString("Backup Finished", true));
                if (fileIndex.Count != 0)
                {
                    pictureBox_delete.Visible = true;
                }
                else
                {
                    if (autoClose)
                    {
                        DialogResult = DialogResult.OK;
                    }
                }
                isFinished = true;
            }
        }

        /// <summary>
        /// Restores from taskFile, which is a backup folder here: from the first .7z inside it when
        /// Compress is set, or otherwise by copying its mirrored drive tree back.
        /// </summary>
        private void backgroundWorkerRestore_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Restore data : " + Path.GetDirectoryName(taskFile));
            if (Compress)
            {
                // Only the folder's top level is searched, and the first file with extension ".7z"
                // is used; with no files or no archive, "File not found" is reported.
                string[] files = Delimon.Win32.IO.Directory.GetFiles(taskFile);
                string archiveFile = "";
                if (files.Length != 0)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        if (Path.GetExtension(files[i]) == ".7z")
                        {
                            archiveFile = files[i];
                            break;
                        }
                    }
                    if (archiveFile != "")
                    {
                        SevenZipCompressor.SetLibraryPath(Path7zip);
                        try
                        {
                            SevenZipExtractor ext;
                            if (Encrypt)
                            {
                                ext = new SevenZipExtractor(archiveFile, this.password);
                            }
                            else
                            {
                                ext = new SevenZipExtractor(archiveFile);
                            }
                            int fileCount = ext.ArchiveFileData.Count;
                            int count = 1;
                            ext.Extracting += new EventHandler<ProgressEventArgs>(extr_Extracting);
                            for (int i = 0; i < fileCount; i++)
                            {
                                string fileName = ext.ArchiveFileData[i].FileName;
                                // Only entries whose second character is a backslash are restored;
                                // the first character is treated as a drive letter, for example
                                // "C\Users\a\f.txt".
                                if (fileName[1].Equals('\\'))
                                {
                                    if (!ext.ArchiveFileData[i].IsDirectory)
                                    {
                                        string nowFile;
                                        // An empty destFolder puts the colon back, giving
                                        // "C:\Users\a\f.txt"; otherwise the entry is placed under
                                        // destFolder, for example "D:\R\C\Users\a\f.txt".
                                        if (destFolder=="")
                                        {//還原到原始位置
                                            nowFile = fileName[0] + @":" + fileName.Substring(1);
                                        }
                                        else
                                        {//還原到指定位置
                                            nowFile = destFolder + @"\" + fileName;
                                        }
                                        // Entry names with a dot-only segment are reported and
                                        // skipped, so nothing is written outside the chosen
                                        // location.
                                        if (hasParentSegment(fileName))
                                        {
                                            updateStatusView(nowFile, languageBase.ReadString("Failed", true));
                                            continue;
                                        }
                                        targetFolder = nowFile.Remove(nowFile.LastIndexOf("\\"));
                                        if (!Delimon.Win32.IO.Directory.Exists(targetFolder))
                                        {
                                            if (!createTaskFolder(targetFolder))
                                            {
                                                updateStatusView(nowFile, languageBase.ReadString("Create Folder fail", true));
                                                continue;
                                            }
                                        }

                                        textBoxFile.Text = string.Format("({0}) {1}", count++, nowFile);
                                        if (Delimon.Win32.IO.File.Exists(nowFile))
                                        {
                                            // Mode 0 skips the entry unless its stored write time
                                            // is later than the existing file's; mode 1 always
                                            // skips; other modes overwrite.
                                            if (sameFileMode == 0)
                                            {
                                                Delimon.Win32.IO.FileInfo targetFile = new Delimon.Win32.IO.FileInfo(nowFile);
                                                if (ext.ArchiveFileData[i].LastWriteTime.CompareTo(targetFile.LastWriteTime) <= 0)
                                                {
                                                    continue;
                                                }
                                            }
                                            else if (sameFileMode == 1)
                                            {
                                                continue;
                                            }
                                        }
                                        nowRunningFile = nowFile;
                                        try
                                        {
                                            // The file is extracted into a fresh stream, then the
                                            // stored times and attributes are applied; attributes
                                            // come last, since a read-only flag set earlier would
                                            // block changing the times.
                                            FileStream fsOut = File.Create(nowFile);
                                            ext.ExtractFile(i, fsOut);
                                            fsOut.Close();
                                            File.SetCreationTime(nowFile, ext.ArchiveFileData[i].CreationTime);
                                            File.SetLastAccessTime(nowFile, ext.ArchiveFileData[i].LastAccessTime);
                                            File.SetLastWriteTime(nowFile, ext.ArchiveFileData[i].LastWriteTime);
                                            File.SetAttributes(nowFile, (FileAttributes)ext.ArchiveFileData[i].Attributes);
                                        }
                                        catch (Exception ex)
                                        {
                                            ex.ToString();
                                            updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                                        }
                                    }
                                }
                                if (worker.CancellationPending == true)
                                {
                                    e.Cancel = true;
                                    break;
                                }
                            }
                            ext.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                            updateStatusView(taskFile, languageBase.ReadString("Failed", true));
                        }
                    }
                    else
                    {
                        updateStatusView(taskFile, languageBase.ReadString("File not found", true));
                    }
                }
                else
                {
                    updateStatusView(taskFile, languageBase.ReadString("File not found", true));
                }
            }
            else
            {
                // Plain restore: each file under the backup folder loses the taskFile prefix, so
                // "<taskFile>\C\Users\a\f.txt" becomes "C\Users\a\f.txt" before the drive letter
                // is rebuilt.
                List<string> files = new List<string>();
                PublicLibrary.getFiles(taskFile, ref files);
                foreach (string file in files)
                {
                    string outFile = file.Replace(taskFile + "\\", "");
                    if (destFolder == "")
                    {//還原到原始位置
                        outFile = outFile[0] + @":" + outFile.Substring(1);
                    }
                    else
                    {//還原到指定位置
                        outFile = destFolder + @"\" + outFile;
                    }
                    // The parent folder is everything before the last backslash of the output
                    // path, and it is created only when missing.
                    targetFolder = outFile.Remove(outFile.LastIndexOf("\\"));
                    if (!Delimon.Win32.IO.Directory.Exists(targetFolder))
                    {
                        if (!createTaskFolder(targetFolder))
                        {
                            updateStatusView(outFile, languageBase.ReadString("Create Folder fail", true));
                            continue;
                        }
                    }
                    textBoxFile.Text = outFile;
                    if (Delimon.Win32.IO.File.Exists(outFile))
                    {
                        // Same-file rules as in the archive branch, but here the write time of the
                        // backed-up file is compared with the existing target's.
                        if (sameFileMode==0)
                        {//比較較新的檔案
                            Delimon.Win32.IO.FileInfo oriFile = new FileInfo(file);
                            Delimon.Win32.IO.FileInfo targetFile = new FileInfo(outFile);
                            if (oriFile.LastWriteTime.CompareTo(targetFile.LastWriteTime) <= 0)
                            {
                                continue;
                            }
                        }
                        else if (sameFileMode==1)
                        {
                            continue;
                        }
                    }
                    try
                    {
                        Delimon.Win32.IO.FileInfo oriFile = new FileInfo(file);
                        Delimon.Win32.IO.FileInfo targetFile = new FileInfo(outFile);
                        FileLibrary.CopyFile(oriFile, targetFile, copyProgressCallback);
                        progressBar1.Value = 100;
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                        updateStatusView(outFile, languageBase.ReadString("Failed", true));
                    }
                    #region Cancellation
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// True when any segment between '\' or '/' contains ".." and is only dots and spaces:
        /// "a\..\b" and " ... " match, while "a..b" and "." do not.
        /// </summary>
        private static bool hasParentSegment(string name)
        {
            foreach (string part in name.Split('\\', '/'))
            {
                if (part.IndexOf("..") >= 0 && part.Trim().Trim('.').Trim().Length == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Extraction progress from 7-Zip, already 0–100, goes straight into the bar.
        /// </summary>
        private void extr_Extracting(object sender, ProgressEventArgs e)
        {
            progressBar1.Value = e.PercentDone;
        }

        /// <summary>
        /// Same completion rules as the other workers: Cancel closes the form, otherwise the button
        /// changes to "Finished".
        /// </summary>
        private void backgroundWorkerRestore_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //底下的程式碼會在背景進行操作完成後被執行
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Cancel", true));
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                pictureBox_cancel.Refresh();
                PublicLibrary.writeLog(languageBase.ReadString("Finished", true));
                isFinished = true;
            }
        }

        /// <summary>
        /// Copies each scanned file from sourceFolder into destFolder for both the backup and
        /// restore directions; the direction changes only the log text.
        /// </summary>
        private void backgroundWorkerFavority_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            targetFolder = destFolder;
            if (isBackup)
            {
                PublicLibrary.writeLog("backup favority data : " + sourceFolder);
            }
            else
            {
                PublicLibrary.writeLog("restore favority data : " + sourceFolder);
            }
            for (int i = 0; i < expandList.Count; i++)
            {
                List<string> files = expandList[i];
                if (files.Count > 1)
                {
                    files.RemoveAt(0);
                }
                for (int j = 0; j < files.Count; j++)
                {
                    if (Delimon.Win32.IO.File.Exists(files[j]))
                    {
                        nowRunningFile = files[j];
                        try
                        {
                            Delimon.Win32.IO.FileInfo fileOri = new FileInfo(nowRunningFile);
                            string targetName = Path.GetFileName(nowRunningFile);
                            string oriPath = Path.GetDirectoryName(nowRunningFile);
                            // With explorerType 1 every file goes straight into the target folder;
                            // otherwise the relative folder is kept, so "C:\Fav\Work\x.url" from
                            // "C:\Fav" goes to "<target>\Work".
                            if (explorerType == 1)
                            {
                                archFile = targetFolder;
                            }
                            else
                            {
                                if (oriPath.Length == sourceFolder.Length)
                                {
                                    archFile = targetFolder;
                                }
                                else
                                {
                                    oriPath = oriPath.Substring(sourceFolder.Length + 1);
                                    archFile = targetFolder + @"\" + oriPath;
                                }
                            }
                            if (createTaskFolder(archFile))
                            {
                                archFile = archFile + @"\" + targetName;
                                // Only non-empty files are copied; empty ones get their folder
                                // created but no file.
                                if (fileOri.Length != 0)
                                {
                                    Delimon.Win32.IO.FileInfo fileNow = new FileInfo(archFile);
                                    textBoxFile.Text = nowRunningFile;
                                    FileLibrary.CopyFile(fileOri, fileNow, copyProgressCallback);
                                    progressBar1.Value = 100;
                                }
                            }
                            else
                            {
                                updateStatusView(nowRunningFile, languageBase.ReadString("Create Folder fail", true));
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                            if (worker.CancellationPending != true)
                            {
                                updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                            }
                        }
                    }
                    else
                    {
                        updateStatusView(nowRunningFile, languageBase.ReadString("File not found", true));
                    }
                    #region Cancellation
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                    #endregion
                }
                #region Cancellation
                // The inner break only leaves the current group; this check returns from the whole
                // job with e.Cancel set.
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }
                #endregion
            }
        }

        private void backgroundWorkerFavority_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //底下的程式碼會在背景進行操作完成後被執行
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Cancel", true));
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                // For the one task name checked here, a finished restore also calls
                // PublicLibrary.deleteEdgeRegistry, and its result decides whether the button says
                // "Finished" or "Failed".
                if ((taskName == "Microsoft Edge")&&(!isBackup))
                {
                    if (PublicLibrary.deleteEdgeRegistry())
                    {
                        pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                        PublicLibrary.writeLog(languageBase.ReadString("Restore Favority Data Finished", true));
                    }
                    else
                    {
                        pictureBox_cancel.text = languageBase.ReadString("Failed", true);
                        PublicLibrary.writeLog(languageBase.ReadString("Restore Favority Data Failed", true));
                    }
                    pictureBox_cancel.Refresh();
                }
                else
                {
                    pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                    pictureBox_cancel.Refresh();

                    if (isBackup)
                    {
                        PublicLibrary.writeLog(languageBase.ReadString("Backup Favority Data Finished", true));
                    }
                    else
                    {
                        PublicLibrary.writeLog(languageBase.ReadString("Restore Favority Data Finished", true));
                    }
                }
                isFinished = true;
            }
        }

        /// <summary>
        /// Returns false and leaves fs unchanged if the file cannot be created; File.Create
        /// truncates any existing file of that name.
        /// </summary>
        private bool createOutputFile(ref FileStream fs, string fileName)
        {
            bool ret = false;
            try
            {
                fs = File.Create(fileName);
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Opens for reading and reports success as a bool, leaving fs unchanged on failure.
        /// </summary>
        private bool openFile(ref FileStream fs, string fileName)
        {
            bool ret = false;
            try
            {
                fs = File.OpenRead(fileName);
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Writes the whole buffer at the current position and returns false on any exception
        /// instead of throwing.
        /// </summary>
        private bool writeToOutputFile(FileStream fs, byte[] buf)
        {
            bool ret = false;
            try
            {
                fs.Write(buf, 0, buf.Length);
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Moves to an absolute offset; a failure returns false, which the decryption loop reports
        /// as a failed file.
        /// </summary>
        private bool seekSource(FileStream fs, long position)
        {
            bool ret = false;
            try
            {
                fs.Seek(position, SeekOrigin.Begin);
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Deletion errors are caught and dropped, so callers continue even when the file stays.
        /// </summary>
        private void deleteFile(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Creates each folder between destFolder and the file's parent. With destFolder "D:\out\"
        /// (three parts, the last empty) and file "D:\out\x\y\f.txt", it creates "D:\out\x" and
        /// then "D:\out\x\y". A file no deeper than destFolder returns true at once.
        /// </summary>
        private bool createDirectory(string file)
        {
            bool ret = true;
            string[] destParts = destFolder.Split('\\');
            string[] fileParts = file.Split('\\');
            if (fileParts.Length > destParts.Length)
            {
                string folderTarget = destFolder;
                for (int j = destParts.Length - 1; j < fileParts.Length - 1; j++)
                {
                    folderTarget = Path.Combine(folderTarget, fileParts[j]);
                    if (!Directory.Exists(folderTarget))
                    {
                        try
                        {
                            Directory.CreateDirectory(folderTarget);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                            ret = false;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the path one level at a time from its first part: "E:\B\T\S" creates "E:\B",
        /// "E:\B\T" and "E:\B\T\S" as needed, and returns false on the first failure.
        /// </summary>
        private bool createTaskFolder(string path)
        {
            string[] folders = path.Split('\\');
            string folderTarget = folders[0] + "\\";
            for (int j = 1; j < folders.Length; j++)
            {
                folderTarget = Path.Combine(folderTarget, folders[j]);
                try
                {
                    if (!Directory.Exists(folderTarget))
                    {
                        Directory.CreateDirectory(folderTarget);
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a row numbered from 1 with the path and a translated status; DoEvents lets the list
        /// repaint while the job continues.
        /// </summary>
        private void updateStatusView(string file, string status)
        {
            ListViewItem item = new ListViewItem();
            item.Text = (listViewErrorList.Items.Count + 1).ToString();
            item.SubItems.Add(file);
            item.SubItems.Add(status);
            listViewErrorList.Items.Add(item);
            Application.DoEvents();
        }

        /// <summary>
        /// After confirmation, removes this run's .ini and hands the failed backup folder in
        /// fileIndex to DialogDelete.
        /// </summary>
        private void pictureBox_delete_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(languageBase.ReadString("Deltet backup data", true) + " ? (Y/N)", languageBase.ReadString("Notice", true), MessageBoxButtons.YesNo, MessageBoxIcon.Error);
            if (result == DialogResult.Yes)
            {
                Delimon.Win32.IO.File.Delete(infoFile);
                DialogDelete deleteForm = new DialogDelete(languageBase, null, "", 1, fileIndex);
                deleteForm.startPos = new Point(Location.X + (Size.Width - deleteForm.Size.Width) / 2, Location.Y + (Size.Height - deleteForm.Height) / 2);
                deleteForm.ShowDialog();
                deleteForm.Dispose();
                deleteForm = null;
            }
        }

        /// <summary>
        /// A drive counts only if scanDevice lists it at the same index as a removable entry;
        /// disks, info and removable are walked in parallel by index.
        /// </summary>
        private bool checkDiskExist(string diskNow)
        {
            List<string> disks = new List<string>();
            DeviceInfo device = new DeviceInfo();
            device.scanDevice(ref disks);
            for (int i = 0; i < device.info.Count; i++)
            {
                if (device.removable[i] && diskNow == disks[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uploads each path in fileIndex; with a sourceFolder set, the file's subfolder below it
        /// is recreated under destFolder first.
        /// </summary>
        private void backgroundWorkerDropboxUpload_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Dropbox Upload Start");
            for (int i = 0; i < fileIndex.Count; i++)
            {
                try
                {
                    #region Cancellation
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                    #endregion
                    nowRunningFile = fileIndex[i];
                    textBoxFile.Text = nowRunningFile;
                    string filePath = Path.GetDirectoryName(nowRunningFile);
                    // "C:\src\a\b\f.txt" with sourceFolder "C:\src" gives "a\b", turned into
                    // "/a/b"; a destFolder of "/Backup" makes it "/Backup/a/b", while "/" leaves
                    // "/a/b".
                    if (sourceFolder != "")
                    {
                        filePath = filePath.Substring(sourceFolder.Length + 1);
                        string[] pathParts = filePath.Split('\\');
                        filePath = "";
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            filePath = filePath + "/" + pathParts[j];
                        }
                        if (destFolder != "/")
                        {
                            filePath = destFolder + filePath;
                        }
                        dropBoxStorage.CreateFolder(filePath);
                        dropBoxStorage.UploadFile(nowRunningFile, filePath, DropboxProgress);
                    }
                    else
                    {
                        dropBoxStorage.UploadFile(nowRunningFile, destFolder, DropboxProgress);
                    }
                }
                catch (Exception)
                {
                    // A pending cancellation stops the transfer with an exception, so the catch
                    // closes the form with Cancel instead of listing the file as failed.
                    if (worker.CancellationPending)
                    {
                        PublicLibrary.writeLog(languageBase.ReadString("Upload Cancel", true));
                        DialogResult = DialogResult.Cancel;
                    }
                    else
                    {
                        updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                    }
                }
            }
        }

        /// <summary>
        /// Cancel closes the form; otherwise the button turns into "Finished" and the next click
        /// closes with OK.
        /// </summary>
        private void backgroundWorkerDropboxUpload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //底下的程式碼會在背景進行操作完成後被執行
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Upload Cancel", true));
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                pictureBox_cancel.Refresh();
                PublicLibrary.writeLog(languageBase.ReadString("Upload Finished", true));
                isFinished = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread through ReportProgress, so the bar takes the percentage passed on
        /// by DropboxProgress.
        /// </summary>
        private void backgroundWorkerDropboxUpload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Passed to the Dropbox upload and download calls; ReportProgress needs
        /// WorkerReportsProgress, which only the two Dropbox workers have set, and e.Cancel stops
        /// the transfer.
        /// </summary>
        private void DropboxProgress(object sender, FileDataTransferEventArgs e)
        {
            currentworker.ReportProgress(e.PercentageProgress);
            e.Cancel = currentworker.CancellationPending;
        }

        /// <summary>
        /// Downloads each remote path in fileIndex into destFolder under its file name.
        /// </summary>
        private void backgroundWorkerDropboxDownload_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Dropbox Download Start");
            for (int i = 0; i < fileIndex.Count; i++)
            {
                try
                {
                    #region Cancellation
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                    #endregion
                    nowRunningFile = fileIndex[i];
                    textBoxFile.Text = nowRunningFile;
                    // The local path is worked out before the download so the catch can delete a
                    // partial file after a failure or cancellation.
                    archFile = Path.Combine(destFolder, Path.GetFileName(nowRunningFile));
                    dropBoxStorage.DownloadFile(nowRunningFile, destFolder, DropboxProgress);
                }
                catch
                {
                    if (File.Exists(archFile))
                    {
                        File.Delete(archFile);
                    }
                    if (worker.CancellationPending)
                    {
                        PublicLibrary.writeLog(languageBase.ReadString("Download Cancel", true));
                        DialogResult = DialogResult.Cancel;
                    }
                    else
                    {
                        updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                    }
                }
            }
        }

        /// <summary>
        /// Same completion rules as the upload: Cancel closes the form, otherwise the job is marked
        /// finished.
        /// </summary>
        private void backgroundWorkerDropboxDownload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //底下的程式碼會在背景進行操作完成後被執行
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Download Cancel", true));
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                pictureBox_cancel.Refresh();
                PublicLibrary.writeLog(languageBase.ReadString("Download Finished", true));
                isFinished = true;
            }
        }

        /// <summary>
        /// Reflects DropboxProgress percentages reported by the download worker.
        /// </summary>
        private void backgroundWorkerDropboxDownload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
        }


    }
}
