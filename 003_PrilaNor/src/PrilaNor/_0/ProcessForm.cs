/*
 * Runs one long file job in a borderless progress window, chosen by the type number given to the
 * constructor: packing files into an AES-encrypted archive with its own header, unpacking such an
 * archive, backing up a task's sources as plain copies or as one 7z archive, restoring a backup,
 * copying a favorites folder, or moving files to and from cloud storage. Before showing the form,
 * the caller sets the public fields that the chosen job reads. The Shown handler gathers any
 * password or scan result through dialogs and starts the matching BackgroundWorker. It keeps that
 * worker in currentworker, so the cancel button and the progress callbacks reach the running job.
 * Each DoWork loop checks CancellationPending between files, lists per-file failures through
 * updateStatusView and passes UI updates to the UI thread with Invoke. The completion handlers
 * either close the form with Cancel, or relabel the cancel button and set isFinished so that the
 * next click closes it with OK.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;
using System.Globalization;

using SevenZip;

using AppLimit.CloudComputing.SharpBox;

namespace PrilaNor._0
{

    /// <summary>
    /// Each instance serves a single job: the constructor fixes the job type and entry lists, and
    /// the public fields below are the job's inputs. Fields such as archFile, nowRunningFile and
    /// targetFolder are overwritten file by file while a worker runs, so only one worker per form
    /// may be active at a time.
    /// </summary>
    public class ProcessForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Read together with SetWindowLong in the constructor, so the window style can be changed
        /// after the designer has created the handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        /// <summary>
        /// GWL_STYLE selects the window style word; the two bits below are cleared from it so that
        /// the window has no title bar and no sizing border.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const uint WS_CAPTION = 0xC00000;
        private const uint WS_THICKFRAME = 0x40000;

        /// <summary>
        /// OR-ed into the class style in the CreateParams override, so the borderless window still
        /// draws a shadow.
        /// </summary>
        private const int CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// Mirrors the Win32 COPYDATASTRUCT layout so that WndProc can unmarshal the lParam of a
        /// WM_COPYDATA message; lpData is marshalled as an ANSI string and passed on as a task to
        /// taskQueue.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;

            public int cbData;

            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        /// <summary>
        /// The 16 ASCII characters fill header bytes 0 to 15 of every archive written by the
        /// encrypt worker; the 4-byte header length follows at offset 16, so per-entry records
        /// begin at byte 20.
        /// </summary>
        private string headStr = "<SP Widget 1.00>";

        /// <summary>
        /// Chooses the decrypt path: true reads the whole encryptionFile as one AES stream, while
        /// false seeks to each entry's own offset and length taken from filesInfo, matched by name
        /// through fileIndex, and also restores the file times.
        /// </summary>
        public bool ver2_0;                                     // °O¿ý°h­±append®æ¦¡±q°ª¦æ¥»ÂàÀɥΪº°

        /// <summary>
        /// In the encrypt job, every source that was stored is overwritten with zeros and then
        /// deleted; in a favorites backup, the destination folder is first handed to DialogDelete.
        /// </summary>
        public bool IsDelSourceFiles;                           // ¬O§_§R°£¨Ó·½ÀÉ®× for backup
        /// <summary>
        /// For favorites jobs, true scans sourceFolder through DialogScan, while false treats
        /// sourceFolder as a single file.
        /// </summary>
        public bool isDirectory;                                // ¥Øªü¬O§_¬°¥Ø¿ý for backup-favority
        /// <summary>
        /// For restore, true extracts the first .7z found in the taskFile folder, while false
        /// copies the plain files found under taskFile.
        /// </summary>
        public bool Compress;                                   // ¬O§_Ĺ́ÀY¨Ó·½ÀÉ®× for restore
        /// <summary>
        /// For restore, true asks for a password and opens the 7z archive with it.
        /// </summary>
        public bool Encrypt;                                    // ¬O§_¥΄£ÂэU¦s¨Ó·½ÀÉ®× for restore
        /// <summary>
        /// Only changes the log text and the completion message of a favorites job, and excludes
        /// backups from the special registry step in its completion handler.
        /// </summary>
        public bool isBackup;                                   // ¬O§_¬°³Æ¥÷¥Øªü for favority
        /// <summary>
        /// Read by the backup completion handler: when no backup failures are recorded, true closes
        /// the form with OK at once.
        /// </summary>
        public bool autoClose;                                  // ¬O§_¦Û°ÊÃö³¬ for backup

        /// <summary>
        /// Tells restore what to do when the target file already exists; see SAMEFILEMODE.
        /// </summary>
        public int sameFileMode;                                // ¬Û¦P¥Ø¿ý¤U¬Û¦P¦WºÙªºÀɮװ_ order 
        /// <summary>
        /// Both restore branches switch on these values; any value other than NEW or SKIP falls to
        /// default, and the existing file is overwritten.
        /// </summary>
        public static class SAMEFILEMODE { public const int NEW = 0, SKIP = 1, OVERRIDE = 2; }   // sameFileMode values: copy when newer, skip, overwrite
        /// <summary>
        /// For favorites jobs, 1 puts every file directly in destFolder and drops subfolders; any
        /// other value keeps the path relative to sourceFolder.
        /// </summary>
        public int explorerType;                                // ¬°¦Ê³ø¸Ô²Ó¸ê®Æ«Ê¥]¤¤Åã¥Ü¼Ò¦¡      for favority

        /// <summary>
        /// Filled by scanDevice during backup setup, so that the backup destination can be checked
        /// against the roots of the removable disks.
        /// </summary>
        private DeviceInfo devices = new DeviceInfo();          // ¨t²Î²{¦³ÁÙºÐ¸Ë¸mªº¸ê°T

        /// <summary>
        /// The archive that the decrypt worker opens read-only.
        /// </summary>
        public string encryptionFile;                           // ¸ÑÁ|ªº·½ÀÉ¦WºÙ for decrypt
        /// <summary>
        /// Root for favorites and upload jobs: relative subfolders are cut from file paths by
        /// removing this prefix and one separator.
        /// </summary>
        public string sourceFolder;                             // ³Æ¥÷ªºµ² ́I¥Ø¿ý¦WºÙ
        /// <summary>
        /// Output root for decrypt, restore and favorites, the local folder for downloads, and the
        /// remote folder for uploads; an empty value makes restore rebuild the original drive
        /// paths.
        /// </summary>
        public string destFolder;                               // ¨t²Î¦³Åܰʥίdªº¥Ø¿ý¦WºÙ
        /// <summary>
        /// For backup, the task description file that is decrypted and parsed; for restore, the
        /// backup folder whose contents are read.
        /// </summary>
        public string taskFile;                                 // °õ¦æ¤}¥»«Ò²£ªº§ë°È¦WºÙ
        /// <summary>
        /// Names the backup subfolder under the destination, appears in the window title and logs,
        /// and is compared by name in the favorites completion handler.
        /// </summary>
        public string taskName;                                 // °õ¦æ¤}¥»«Ò²£ªº§ë°È¦WºÙ

        /// <summary>
        /// Six values per fileIndex entry, read by the decrypt worker at index*6: stream offset,
        /// source length, number of bytes to decrypt, then the creation, last-access and last-write
        /// times in ticks.
        /// </summary>
        public List<long> filesInfo;                            // ¿ï¾Ü¥Ø¿ý¤¤ªºÀɮתº¸ê°T
        /// <summary>
        /// Reused by several jobs: backup sources parsed from the task file, names for the decrypt
        /// lookup, and the file list for cloud transfers. After a backup with failures it holds
        /// only the backup folder, which the delete button passes on.
        /// </summary>
        public List<string> fileIndex;                          // ¥Ø¿ý¤¤¨Ò¦W¦WºÙ
        /// <summary>
        /// Each inner list starts with a root path; a one-element list means that the root is
        /// itself a file, while in longer lists the workers remove element 0 and process the rest
        /// as files.
        /// </summary>
        private List<List<string>> expandList;                  // §ë°È³W³ì§¹¦¨«áªº¦WºÙ¦Cªí.

        /// <summary>
        /// Applied in the Load handler, so the caller decides where the form appears.
        /// </summary>
        public Point startPos;                                  // ²{³¡®Øµ¡ªº¦ì¸m
        /// <summary>
        /// Cloud connection used by the upload and download workers; it must be opened by the
        /// caller before the job starts.
        /// </summary>
        public CloudStorage dropBoxStorage;                     // Dropbox ½u¤W±b¤á¨t²Î¸ê®Æ

        private Language languageBase;                          // ¨Ï¥ÎªÌ¤¶­±¤º®e.
        private TaskQueue taskQueue;                            // §ë°È¦W³ì¤¤¤¶
        private bool isFinished;
        /// <summary>
        /// Read once in the Shown handler to choose which dialog and worker run.
        /// </summary>
        private int processType;                                // 1:encryption 2:decryption 3:backup 4:restore
        /// <summary>
        /// Set by the constructor to the native 7z library that matches the process bitness; backup
        /// and restore register it with SevenZipBase before they touch an archive.
        /// </summary>
        private string Path7zip;                                // 7zÁ|ªº¥¿½T¸ô®|
        /// <summary>
        /// Comes from a password dialog or from the task file; in backup, an empty string means no
        /// encryption and writes Encrypt=NO to the info file.
        /// </summary>
        private string password;                                // ¥N°O­òÁ|±K½X, ¶i¨ÓÂà±K¨S¦³password¿é¤J¹ïÏ󬰤ӯË´y­z¶·¨D
        /// <summary>
        /// Path of the output currently being written; the download catch block deletes this path
        /// when a transfer fails.
        /// </summary>
        private string archFile;                                // ±NÀɮ׸ÑÁ|ªº¥Øªü´y­zÀɦW®ÉҸ̪ºÀÉ¦WºÙ
        /// <summary>
        /// Current source or target, used by the compression callback and in error rows; it keeps
        /// its last value when the next file is missing.
        /// </summary>
        private string nowRunningFile;                          // ²{¦b¥¿¦b³B²zªºÀɦW¦WºÙ
        /// <summary>
        /// From task field 1; when true, DialogDelete is shown for the new backup folder and taskID
        /// before any data is copied.
        /// </summary>
        private bool isOverride;                                // ¬O§_²M¨£¨t²Î¸ê®Æ«Ê
        /// <summary>
        /// From task field 4, and forced on by a non-empty password; it chooses between one 7z
        /// archive and plain copies in the backup worker.
        /// </summary>
        private bool isCompress;                                // ¬O§_§ ̧́Ó·½ÀÉ
        /// <summary>
        /// From task field 8; names the backup archive as taskID.7z and is written as ID in the
        /// info file.
        /// </summary>
        private string taskID;                                  // ²×¨Íݦۺ̀ͪº³Æ¥÷¸ê®Æ«Ê¦WºÙ
        /// <summary>
        /// For backup, destination\taskName\timestamp; restore reuses it as the parent folder of
        /// each target file.
        /// </summary>
        private string targetFolder;                            // ³Æ¥÷¸ê®Æ«Ê²£¥Í¦a
        /// <summary>
        /// The destination root as read from the task file, before taskName and the timestamp are
        /// added; written as Target in topInfo.txt.
        /// </summary>
        private string taskFolder;                              // ¥´¬Gªk,¬°¤ÏÂà¿ù»~°Ñ¼Æ
        /// <summary>
        /// Per-run info file in the Backup Info folder under the startup path, named by the same
        /// timestamp as the backup folder; the delete button removes it.
        /// </summary>
        private string infoFile;                                // °O¿ý¥Ø¿ý¸ê°Tªº¦WºÙ (start_time)
        /// <summary>
        /// Set right before each RunWorkerAsync, so the cancel button and all progress callbacks
        /// reach whichever worker runs.
        /// </summary>
        private BackgroundWorker currentworker;                 // «ü¥Ü²{¦b°õ¦æªºµÀ¨¥°È°Èbackground
        private IContainer components;
        private ListView listViewErrorList;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ProgressBar progressBar1;
        private TextBox textBoxFile;
        private BackgroundWorker backgroundWorkerEncrypt;
        private BackgroundWorker backgroundWorkerDecrypt;
        private BackgroundWorker backgroundWorkerBackup;
        private BackgroundWorker backgroundWorkerRestore;
        private BackgroundWorker backgroundWorkerFavority;
        /// <summary>
        /// Frame that hosts the error list, the file text box and the progress bar; the constructor
        /// reparents them into it, so their positions are relative to the frame.
        /// </summary>
        private PictureBox pictureBox_info;
        private Label label_hit;
        private PictureBox pictureBox_disk;
        /// <summary>
        /// Fires once after Load and reveals the hidden controls; the tick handler stops it right
        /// away.
        /// </summary>
        private Timer timer1;
        /// <summary>
        /// Custom image buttons built in the constructor: cancel doubles as the close button after
        /// completion, and delete appears only after a backup with failures.
        /// </summary>
        private PictureBoxClass pictureBox_cancel = new PictureBoxClass();
        private PictureBoxClass pictureBox_delete = new PictureBoxClass();
        private BackgroundWorker backgroundWorkerDropboxUpload;
        private BackgroundWorker backgroundWorkerDropboxDownload;

        // 1: °õ¦æ¥´¥«¹w³]­È,«Ê¥]¬°¯«¦sªº¬y°Ê.
        public ProcessForm(Language languageLibrary, TaskQueue taskLibrary, List<List<string>> entryList, int type)
        {
            // Must run first, because the lines below move and reparent controls that the designer
            // creates.
            InitializeComponent();

            // Backup and favorites jobs replace this list later with the result of DialogScan;
            // encrypt and decrypt use it as passed in.
            expandList = entryList;
            processType = type;
            languageBase = languageLibrary;
            taskQueue = taskLibrary;

            // ¸T°£°õ¦æ¸ü¤J½d¥»¼g¦¨°õ¦æ®É·|²£¥Íªºcross-thread¿ù»~°T®§
            Control.CheckForIllegalCrossThreadCalls = false;

            // §Æ¥Ò®Ø¿¤¶¥Æ¥ó
            uint tempStyle = (uint)GetWindowLong(Handle, GWL_STYLE);

            // Clearing the caption and thick-frame bits removes the title bar and the resize
            // border; WndProc then lets the user drag the window by its client area.
            tempStyle &= ~WS_CAPTION;
            tempStyle &= ~WS_THICKFRAME;

            // Writes the changed style back to the existing handle, which reading Handle above
            // forced into existence.
            SetWindowLong(Handle, GWL_STYLE, tempStyle);


            // These sizes and positions override the designer's values; the list view, text box
            // and progress bar get coordinates relative to pictureBox_info once they are added to
            // it.
            Size = new Size(800, 600);
            pictureBox_info.Location = new Point(10, 135);
            pictureBox_info.Size = new Size(780, 359);

            label_hit.BackColor = Color.Transparent;
            label_hit.ForeColor = Color.FromArgb(39, 170, 225);
            label_hit.Text = "";

            pictureBox_info.BackColor = Color.Transparent;

            listViewErrorList.Location = new Point(10, 10);
            listViewErrorList.Size = new Size(758, 250);
            pictureBox_info.Controls.Add(listViewErrorList);
            // The column titles are replaced with localized strings from the language table.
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

            // The 7z native library must match the process bitness, so the file name is chosen by
            // whether the process is 64-bit.
            if (PublicLibrary.Is64bit())
            {
                Path7zip = System.IO.Path.Combine(Application.StartupPath, "7z_x64.dll");
            }
            else
            {
                Path7zip = System.IO.Path.Combine(Application.StartupPath, "7z_x86.dll");
            }

            // A first click on cancel must not close the form; only the completion handlers set
            // this to true.
            isFinished = false;
            autoClose = false;

            // Both buttons start hidden: the timer shows cancel, and delete is shown only by the
            // backup completion handler.
            pictureBox_cancel.Click += new System.EventHandler(pictureBox_cancel_Click);
            pictureBox_cancel.Location = new Point(630, 505);
            pictureBox_cancel.text = languageBase.ReadString("Cancel", true);
            pictureBox_cancel.fontName = "Verdana";
            pictureBox_cancel.fontSize = 9;
            pictureBox_cancel.InitialImage = Properties.Resources.button2_1;
            pictureBox_cancel.Image = Properties.Resources.button2;
            pictureBox_cancel.type = 7;
            pictureBox_cancel.Visible = false;
            this.Controls.Add(pictureBox_cancel);

            pictureBox_delete.Click += new System.EventHandler(pictureBox_delete_Click);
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

        private void processForm_Load(object sender, EventArgs e)
        {
            // The controls stay hidden until the first timer tick, so the form paints its
            // background before its contents appear.
            timer1.Start();
            // Overrides the designer's CenterParent start position with the caller's startPos.
            Location = startPos;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopping at once makes the timer one-shot; the controls are revealed only once.
            timer1.Stop();
            listViewErrorList.Visible = true;
            pictureBox_info.Visible = true;
            pictureBox_cancel.Visible = true;
            label_hit.Visible = true;
            textBoxFile.Visible = true;
            progressBar1.Visible = true;
        }

        private void ProcessForm_Shown(object sender, EventArgs e)
        {
            // Chooses the job from the constructor's type; every branch either starts a worker or
            // closes the form, except jobs 7 and 8, which start a worker without any check.
            switch (processType)
            {
                case 1:                                 //  ¥´¥«

                    label_hit.Text = languageBase.ReadString("File encryption", true);

                    DialogEncryption dialogEncryption = new DialogEncryption(languageBase);
                    // Centers the dialog on this form; for a form of 800x600 at (100,50) and a
                    // dialog of 400x200, startPos is (100+200, 50+200) = (300,250).
                    dialogEncryption.startPos = new Point(Location.X + (Size.Width - dialogEncryption.Size.Width) / 2, Location.Y + (Size.Height - dialogEncryption.Height) / 2);
                    // On OK, the password is kept and the worker starts; any other result closes
                    // the form without doing any work.
                    DialogResult result = dialogEncryption.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        password = dialogEncryption.password;
                        dialogEncryption.Dispose();
                        dialogEncryption = null;

                        // currentworker must be set before RunWorkerAsync, so that a cancel click
                        // during the first file already reaches this worker.
                        currentworker = backgroundWorkerEncrypt;
                        backgroundWorkerEncrypt.RunWorkerAsync();
                    }
                    else
                    {
                        Close();
                    }

                    break;
                case 2:                                 //  Âà´¿

                    label_hit.Text = languageBase.ReadString("File decryption", true);

                    DialogDecryption dialogDecryption = new DialogDecryption(languageBase);
                    dialogDecryption.startPos = new Point(Location.X + (Size.Width - dialogDecryption.Size.Width) / 2, Location.Y + (Size.Height - dialogDecryption.Height) / 2);
                    result = dialogDecryption.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        password = dialogDecryption.password;
                        dialogDecryption.Dispose();
                        dialogDecryption = null;

                        currentworker = backgroundWorkerDecrypt;
                        backgroundWorkerDecrypt.RunWorkerAsync();
                    }
                    else
                    {
                        Close();
                    }
                    break;
                case ProcessMode.BACKUP:                //  ³Æ¥÷

                    label_hit.Text = languageBase.ReadString("Backup project", true);

                    // Setup result: 0 starts the backup; 1 to 5 choose an error_msg entry at index
                    // initial_ret-1 and close the form.
                    int initial_ret = 0;
                    // A missing task file yields code 1 ("No data").
                    if (File.Exists(taskFile))
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(taskFile, FileMode.Open, FileAccess.Read))
                            {
                                byte[] taskInfoBuf = null;

                                // °õ¦æ¸ÑÁ|¥\¯à
                                if (PublicLibrary.decryptionTaskInfo(fs, ref taskInfoBuf) == true)
                                {
                                    // The decrypted task text is UTF-16 and comma-separated;
                                    // fields used: [1] override YES, [2] password, [4] compress
                                    // YES, [5] destination, [8] task ID, [9] "Source Start"
                                    // followed by the sources up to "Source End".
                                    string taskInfo = Encoding.Unicode.GetString(taskInfoBuf);
                                    string[] taskFields = taskInfo.Split(',');
                                    if (taskFields[1] == "YES")
                                    {
                                        isOverride = true;
                                    }
                                    else
                                    {
                                        isOverride = false;
                                    }
                                    taskID = taskFields[8];
                                    if (taskFields[4] == "YES")
                                    {
                                        isCompress = true;
                                    }
                                    else
                                    {
                                        isCompress = false;
                                    }

                                    if (taskFields[2].Length == 0)
                                    {
                                        password = "";
                                    }
                                    else
                                    {
                                        // Only the 7z path applies a password, so a stored
                                        // password forces compression on even when field 4 says
                                        // otherwise.
                                        password = taskFields[2];
                                        isCompress = true;
                                    }

                                    fileIndex = new List<string>();
                                    // Sources are read only when there are more than 9 fields and
                                    // the start marker is at [9]; for example "...,Source
                                    // Start,C:\a,C:\b,Source End" yields fileIndex {C:\a, C:\b},
                                    // and an empty list leads to code 3.
                                    if (taskFields.Length > 9)
                                    {
                                        if (taskFields[9] == "Source Start")
                                        {
                                            for (int i = 10; i < taskFields.Length; i++)
                                            {
                                                if (taskFields[i] == "Source End") break;
                                                fileIndex.Add(taskFields[i]);
                                            }
                                        }
                                    }

                                    if (fileIndex.Count != 0)
                                    {
                                        targetFolder = taskFields[5];
                                        taskFolder = targetFolder;

                                        // ¿Ë¬d¥Ø¿ý¬O§_¨¬¤U.
                                        List<string> removableDisks = new List<string>();
                                        // The destination must lie on a removable disk: a match
                                        // means the destination path starts with one of the
                                        // scanned roots, since IndexOf returns 0.
                                        devices.scanDevice(ref removableDisks);
                                        int i;
                                        for (i = 0; i < removableDisks.Count; i++)
                                        {
                                            if (targetFolder.IndexOf(removableDisks[i]) == 0)
                                            {
                                                break;
                                            }
                                        }

                                        // If the loop ran through every disk without a break, no
                                        // root matched, which gives code 4.
                                        if (i == removableDisks.Count)
                                        {
                                            initial_ret = 4;
                                        }
                                        else
                                        {
                                            // The backup goes under
                                            // destination\taskName\timestamp, so several runs of
                                            // one task stay side by side.
                                            targetFolder = Path.Combine(targetFolder, taskName);
                                            DateTime nowTime = DateTime.Now;
                                            // Tasks queued together (one-touch backup) can start within one second: each takes a second whose info file is free.
                                            while (File.Exists(Path.Combine(Application.StartupPath, "Backup Info", nowTime.ToString("yyyy-MM-dd_H-mm-ss", new CultureInfo("en-US")) + ".ini"))) nowTime = nowTime.AddSeconds(1);
                                            // The en-US culture keeps digits and separators fixed;
                                            // the hour has no leading zero, so 9:05:07 gives the
                                            // time part 9-05-07.
                                            string timeStamp = nowTime.ToString("yyyy-MM-dd_H-mm-ss", new CultureInfo("en-US"));
                                            // The info file and the backup folder share the same
                                            // timestamp name; the collision loop above already
                                            // made this name unique.
                                            infoFile = Path.Combine(Application.StartupPath, "Backup Info") + "\\" + timeStamp + ".ini";
                                            targetFolder = Path.Combine(targetFolder, timeStamp);

                                            // Creates every missing folder down to the timestamp
                                            // folder; a failure gives code 5 before any file is
                                            // copied.
                                            if (createTaskFolder(targetFolder))
                                            {
                                                // ¨ú±o¥Ø¿ýªº¦ì¸m¬°¦Ê³øªº¸Ô²Ó¥Ø¿ý
                                                DialogScan dialogScan = new DialogScan(languageBase, fileIndex);
                                                // DialogScan expands each source into the
                                                // root-plus-files lists that the backup worker
                                                // consumes; a copy of its list is kept before the
                                                // dialog is disposed.
                                                dialogScan.startPos = new Point(Location.X + (Size.Width - dialogScan.Size.Width) / 2, Location.Y + (Size.Height - dialogScan.Height) / 2);
                                                dialogScan.ShowDialog();
                                                expandList = new List<List<string>>(dialogScan.expandList);
                                                dialogScan.Dispose();
                                                dialogScan = null;

                                                // Nothing to back up gives code 3.
                                                if (expandList.Count == 0)
                                                {
                                                    initial_ret = 3;
                                                }

                                                // ¥²¶·¦b¸Ô²Ó¥Ø¿ýÅã¥Ü¤§«á,¥~³¡¥i¥Hºâ¥X¦³¦h¤Ö¸ê®Æ­n³Æ¥÷.
                                                if (isOverride == true)
                                                {
                                                    DialogDelete dialogDelete = new DialogDelete(languageBase, targetFolder, taskID, 0, null);
                                                    dialogDelete.startPos = new Point(Location.X + (Size.Width - dialogDelete.Size.Width) / 2, Location.Y + (Size.Height - dialogDelete.Height) / 2);
                                                    dialogDelete.ShowDialog();
                                                    dialogDelete.Dispose();
                                                    dialogDelete = null;
                                                }
                                            }
                                            else
                                            {
                                                initial_ret = 5;
                                            }


                                        }

                                    }
                                    else
                                    {
                                        initial_ret = 3;
                                    }
                                }
                                else
                                {
                                    initial_ret = 2;
                                }
                            }
                        }
                        catch (Exception err)
                        {
                            // Any failure while reading or parsing the task file, including a file
                            // with too few fields, gives code 2.
                            err.ToString();
                            initial_ret = 2;
                        }
                    }
                    else
                    {
                        initial_ret = 1;
                    }

                    if (initial_ret == 0)
                    {
                        currentworker = backgroundWorkerBackup;
                        backgroundWorkerBackup.RunWorkerAsync();
                    }
                    else
                    {
                        // The message order matches the codes; code 4, for example, shows "Backup
                        // destination not found".
                        string[] error_msg = { "No data", "Data error", "No backup data", "Backup destination not found", "Create Folder fail" };
                        MessageBox.Show(languageBase.ReadString(error_msg[initial_ret - 1], true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Close();
                    }


                    break;
                case ProcessMode.RESTORE:               //  «ì´_

                    label_hit.Text = languageBase.ReadString("Restore project", true);

                    // Only encrypted backups need a password; otherwise the restore worker starts
                    // at once.
                    if (Encrypt == true)
                    {
                        DialogDecryption dialogDecryption1 = new DialogDecryption(languageBase);
                        dialogDecryption1.startPos = new Point(Location.X + (Size.Width - dialogDecryption1.Size.Width) / 2, Location.Y + (Size.Height - dialogDecryption1.Height) / 2);
                        result = dialogDecryption1.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            password = dialogDecryption1.password;
                            dialogDecryption1.Dispose();
                            dialogDecryption1 = null;

                            currentworker = backgroundWorkerRestore;
                            backgroundWorkerRestore.RunWorkerAsync();
                        }
                        else
                        {
                            // Cancelling the password dialog closes the form, and no restore runs.
                            Close();
                        }
                    }
                    else
                    {
                        currentworker = backgroundWorkerRestore;
                        backgroundWorkerRestore.RunWorkerAsync();
                    }

                    break;
                case 5:                                 //  µ¥¦õ³Æ¥÷
                case 6:                                 //  µ¥¦õ«ì´_

                    // Jobs 5 and 6 share one path; the type number only changes the title here.
                    if (processType == 5)
                    {
                        label_hit.Text = languageBase.ReadString("Backup", true) + "(" + taskName + ")";
                    }
                    else
                    {
                        label_hit.Text = languageBase.ReadString("Restore", true) + "(" + taskName + ")";
                    }

                    // The favorites source starts as a one-element list, which the worker treats
                    // as a single file.
                    List<string> entry = new List<string>();
                    entry.Add(sourceFolder);

                    // A folder is expanded through DialogScan; if the scan throws, the exception
                    // is swallowed and expandList keeps its earlier value.
                    if (isDirectory == true)
                    {
                        try
                        {
                            DialogScan dialogScan = new DialogScan(languageBase, entry);
                            dialogScan.startPos = new Point(Location.X + (Size.Width - dialogScan.Size.Width) / 2, Location.Y + (Size.Height - dialogScan.Height) / 2);
                            dialogScan.ShowDialog();
                            expandList = new List<List<string>>(dialogScan.expandList);
                            dialogScan.Dispose();
                            dialogScan = null;
                        }
                        catch (Exception err)
                        {
                            err.ToString();
                        }
                    }
                    else
                    {
                        // A single file becomes one one-element list, which the worker copies
                        // without removing a root.
                        expandList = new List<List<string>>();
                        expandList.Add(entry);
                    }

                    if (expandList.Count != 0)
                    {
                        // A favorites backup with IsDelSourceFiles first lets DialogDelete (mode
                        // 1) act on the destination folder, before any file is copied into it.
                        if (processType == 5 && IsDelSourceFiles == true)
                        {
                            List<string> delDestFolder = new List<string>();
                            delDestFolder.Add(destFolder);

                            DialogDelete dialogDelete = new DialogDelete(languageBase, null, "", 1, delDestFolder);
                            dialogDelete.startPos = new Point(Location.X + (Size.Width - dialogDelete.Size.Width) / 2, Location.Y + (Size.Height - dialogDelete.Height) / 2);
                            dialogDelete.ShowDialog();
                            dialogDelete.Dispose();
                            dialogDelete = null;
                        }

                        currentworker = backgroundWorkerFavority;
                        backgroundWorkerFavority.RunWorkerAsync();
                    }
                    else
                    {
                        // An empty scan shows "No data" and closes the form without starting a
                        // worker.
                        MessageBox.Show(languageBase.ReadString("No data", true));
                        Close();
                    }

                    break;

                case 7:         //  ¤W¶Çµ¥¦õ¸s²Õ¨ì©Ô¥Ø¿ý.
                    // Uploads start without any input check; fileIndex, sourceFolder, destFolder
                    // and dropBoxStorage must already be set by the caller.
                    currentworker = backgroundWorkerDropboxUpload;
                    backgroundWorkerDropboxUpload.RunWorkerAsync();
                    break;

                case 8:         //  ¤U¸ü¤W¶Çµ¥¦õ¸s²Õ¨ì©Ô¥Ø¿ý.
                    // Downloads read fileIndex as remote paths and save into destFolder.
                    currentworker = backgroundWorkerDropboxDownload;
                    backgroundWorkerDropboxDownload.RunWorkerAsync();
                    break;
            }
        }


        protected override CreateParams CreateParams
        {
            get
            {
                // The class style is read when the handle is created, so the drop shadow holds for
                // the whole life of the window.
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // WM_NCHITTEST: the default result is computed first, and a client-area hit (1) is
                // reported as a caption hit (2), so dragging anywhere on the body moves the
                // borderless window.
                case 0x84:
                    this.DefWndProc(ref m);
                    if (m.Result.ToInt32() == 1)
                    {
                        m.Result = (IntPtr)2;
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                // WM_COPYDATA: another process sends a task string, which is queued through
                // taskQueue while this form is open.
                case 0x4A:
                    {
                        // ¨ú±oÀɮת¦WºÙ®É
                        COPYDATASTRUCT cds = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));

                        taskQueue.addTask(cds.lpData);

                        break;
                    }
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        private void pictureBox_cancel_Click(object sender, EventArgs e)
        {
            // After completion, the same button closes the form with OK.
            if (isFinished == true)
            {
                this.DialogResult = DialogResult.OK;
            }

            // While a worker is busy, the click only requests cancellation and shows "Wait"; the
            // worker stops at its next CancellationPending check, and its completion handler
            // closes the form with Cancel.
            if (currentworker != null && currentworker.IsBusy == true)
            {
                currentworker.CancelAsync();
                currentworker.Dispose();
                pictureBox_cancel.text = languageBase.ReadString("Wait", true);
                pictureBox_cancel.Refresh();
            }
        }

        /// <summary>
        /// Archive layout: 16-byte tag, 4-byte header length, then per stored entry the UTF-16
        /// relative name ending in '*' followed by five 8-byte values (stream length, source
        /// length, creation, last access and last write ticks), then the AES streams in the same
        /// order. The header is written first as a zero-filled placeholder and rewritten once every
        /// field is known.
        /// </summary>
        private void backgroundWorkerEncrypt_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Encryption Start");

            // One timestamp for the whole run, so every archive made in this run gets the same
            // suffix.
            string timeStamp = DateTime.Now.ToString("yyyy-MM-dd_H-mm-ss", new CultureInfo("en-US"));

            for (int i = 0; i < expandList.Count; i++)
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                // entry[0] is the root: for "D:\docs\work", rootName is "work" and rootPath is
                // "D:\docs\", the prefix removed from every stored name.
                List<string> entry = expandList[i];
                string[] split = entry[0].Split('\\', '/');
                string rootName = split[split.Length - 1];      // ¨ú±oÂ²¶§¦WºÙ
                string rootPath = entry[0].Substring(0, entry[0].Length - rootName.Length);

                // A one-element entry is a file, and its archive sits beside it as
                // "a.txt_<stamp>.spe"; a folder gives "D:\docs\work_<stamp>.spe" next to the
                // folder, and its root is removed so that only files remain in the list.
                if (entry.Count == 1)
                {
                    archFile = String.Format("{0}_{1}.spe", entry[0], timeStamp);
                }
                else
                {
                    archFile = String.Format("{0}\\{1}_{2}.spe", entry[0].Substring(0, entry[0].Length - (rootName.Length + 1)), rootName, timeStamp);
                    entry.RemoveAt(0);
                }

                // Paths of 260 characters or more are reported and skipped before any file is
                // created.
                if (archFile.Length >= 260)
                {
                    updateStatusView(archFile, languageBase.ReadString("Path longer than 260 characters", true));
                    continue;
                }

                FileStream fsDest = null;
                if (createOutputFile(ref fsDest, archFile) == true)
                {
                    // Header size is 20 plus, for each entry, the UTF-16 size of its name and
                    // marker plus 40; one entry "work\a.txt*" (11 characters, 22 bytes) gives
                    // 20+22+40 = 82.
                    long headerLength = 4 + 16;             // version + head
                    for (int j = 0; j < entry.Count; j++)
                    {
                        string entryName = entry[j].Substring(rootPath.Length) + '*';
                        byte[] nameBuf = Encoding.Unicode.GetBytes(entryName);
                        headerLength += (nameBuf.Length + 40);
                    }

                    byte[] headerBuf = new byte[headerLength];
                    Array.Clear(headerBuf, 0, headerBuf.Length);

                    // ¼g¤J¼ÐÀY°T®§
                    byte[] fieldBuf = Encoding.ASCII.GetBytes(headStr);
                    Array.Copy(fieldBuf, headerBuf, fieldBuf.Length);

                    // The header length goes to bytes 16 to 19, just after the tag.
                    fieldBuf = BitConverter.GetBytes(headerBuf.Length);
                    Array.Copy(fieldBuf, 0, headerBuf, 16, fieldBuf.Length);

                    // If even the placeholder header can't be written, the archive is deleted and
                    // the next entry list is processed.
                    if (writeToOutputFile(fsDest, headerBuf) == false)
                    {
                        updateStatusView(archFile, languageBase.ReadString("Failed", true));
                        deleteFile(archFile);
                        continue;
                    }


                    // File offset where the next stream starts; it moves only after an entry is
                    // stored in full.
                    long position = headerBuf.Length;

                    // Write cursor in headerBuf for the next entry record, starting just after the
                    // 20-byte prefix.
                    int offset = 20;
                    // Sources that were not stored are kept by "Delete original files".
                    List<string> failed = new List<string>();
                    for (int j = 0; j < entry.Count; j++)
                    {
                        if (worker.CancellationPending == true)
                        {
                            e.Cancel = true;
                            break;
                        }

                        try
                        {
                            Invoke((MethodInvoker)(() => textBoxFile.Text = entry[j]));

                            // Each stream starts at position, so bytes left by an entry that
                            // failed or was skipped are overwritten by the next one.
                            fsDest.Seek(position, SeekOrigin.Begin);
                            // The times are read before the file is opened and are kept as ticks
                            // for the header.
                            DateTime dt = File.GetCreationTime(entry[j]);
                            long fileCreateTime = dt.Ticks;

                            dt = File.GetLastAccessTime(entry[j]);
                            long lastAccessTime = dt.Ticks;

                            dt = File.GetLastWriteTime(entry[j]);
                            long lastWriteTime = dt.Ticks;

                            FileStream fsSource = File.OpenRead(entry[j]);

                            try
                            {
                                // An empty file is only closed: no stream and no header record are
                                // written for it.
                                if (fsSource.Length <= 0)
                                {
                                    // ¦pªGÀɮפj¤p¬°0,«h²¤¹LEncrypt³Bºz
                                    fsSource.Close();
                                }
                                else
                                {
                                    bool ret_val = true;
                                    try
                                    {
                                        // Percent added per 4096-byte block; for a 40960-byte file
                                        // it is 10, and since the bar moves only when the gain
                                        // exceeds 10, it is updated every second block.
                                        double read_size = 4096.0 / fsSource.Length * 100.0;
                                        double process_ratio = 0.0;
                                        double bak_ratio = 0.0;

                                        byte[] buf = new byte[4096];
                                        // The AES writer encrypts straight into fsDest at the
                                        // current position; FlushFinalBlock must run to finish the
                                        // stream before its length is measured.
                                        SharpAESCrypt aes = new SharpAESCrypt(password, fsDest, OperationMode.Encrypt, true);
                                        int read;
                                        while ((read = fsSource.Read(buf, 0, buf.Length)) != 0)
                                        {
                                            aes.Write(buf, 0, read);

                                            process_ratio += read_size;
                                            if ((process_ratio - bak_ratio) > 10.0)
                                            {
                                                Invoke((MethodInvoker)(() => progressBar1.Value = (int)process_ratio > 100 ? 100 : (int)process_ratio));
                                                bak_ratio = process_ratio;
                                            }

                                            if (worker.CancellationPending == true)
                                            {
                                                e.Cancel = true;
                                                break;
                                            }
                                        }

                                        aes.FlushFinalBlock();
                                    }
                                    catch (System.Security.Cryptography.CryptographicException)
                                    {
                                        ret_val = false;
                                        failed.Add(entry[j]);
                                    }

                                    // Only an entry that is complete and not cancelled gets a
                                    // header record; other entries leave their slots zero at the
                                    // tail of the header.
                                    if (ret_val == true && worker.CancellationPending == false)
                                    {
                                        // seek ¨ì§¹¦¨ªº¦ì¸m¨Ã¤£·|ÀısetLength
                                        Invoke((MethodInvoker)(() => progressBar1.Value = 100));

                                        // ÀɦW*
                                        string entryName = entry[j].Substring(rootPath.Length).Replace('/', '\\') + '*';
                                        // The '*' marks where the name ends, since no name length
                                        // is stored; '/' is turned into '\' so that names use one
                                        // separator.
                                        byte[] nameBuf = Encoding.Unicode.GetBytes(entryName);
                                        Array.Copy(nameBuf, 0, headerBuf, offset, nameBuf.Length);
                                        offset += nameBuf.Length;

                                        // filePos
                                        fieldBuf = BitConverter.GetBytes(fsDest.Length - position);
                                        // First value: the bytes this entry's stream takes in the
                                        // archive, the growth of the file since position.
                                        Array.Copy(fieldBuf, 0, headerBuf, offset, fieldBuf.Length);
                                        offset += 8;

                                        // »s³y«e
                                        fieldBuf = BitConverter.GetBytes(fsSource.Length);
                                        // Second value: the original, unencrypted size.
                                        Array.Copy(fieldBuf, 0, headerBuf, offset, fieldBuf.Length);
                                        offset += 8;

                                        // Âà´¿«e
                                        fieldBuf = BitConverter.GetBytes(fileCreateTime);
                                        // Third to fifth values: creation, last access and last
                                        // write times, as captured before reading.
                                        Array.Copy(fieldBuf, 0, headerBuf, offset, fieldBuf.Length);
                                        offset += 8;

                                        // ¦sÂ_®É¶¡
                                        fieldBuf = BitConverter.GetBytes(lastAccessTime);
                                        Array.Copy(fieldBuf, 0, headerBuf, offset, fieldBuf.Length);
                                        offset += 8;

                                        // ©ñÂ_®É¶¡
                                        fieldBuf = BitConverter.GetBytes(lastWriteTime);
                                        Array.Copy(fieldBuf, 0, headerBuf, offset, fieldBuf.Length);
                                        offset += 8;

                                        // The next entry's stream begins right after this one.
                                        position = fsDest.Length;
                                    }

                                    fsSource.Close();
                                }
                            }
                            catch (Exception err)
                            {
                                err.ToString();
                                updateStatusView(entry[j], languageBase.ReadString("Failed", true));
                                failed.Add(entry[j]);
                                fsSource.Dispose();
                            }
                        }
                        catch (Exception err)
                        {
                            err.ToString();
                            updateStatusView(entry[j], languageBase.ReadString("Failed", true));
                            failed.Add(entry[j]);
                            continue;
                        }
                    }

                    // Without cancellation, the filled header replaces the placeholder at offset 0
                    // and the archive is closed.
                    if (worker.CancellationPending == false)
                    {
                        fsDest.Seek(0, SeekOrigin.Begin);
                        fsDest.Write(headerBuf, 0, headerBuf.Length);
                        fsDest.Close();

                        // Sources are removed only when the archive was finished, and only those
                        // not in failed: read-only is cleared, the contents are overwritten with
                        // zeros, and the file is deleted.
                        if (IsDelSourceFiles == true)
                        {
                            for (int j = 0; j < entry.Count; j++)
                            {
                                if (failed.Contains(entry[j]))
                                {
                                    continue;
                                }
                                Invoke((MethodInvoker)(() => textBoxFile.Text = languageBase.ReadString("Delete", true) + " : " + entry[j]));
                                Invoke((MethodInvoker)textBoxFile.Refresh);

                                FileInfo fi = new FileInfo(entry[j]);
                                fi.IsReadOnly = false;

                                if (openOutputFile(ref fsDest, entry[j]) == true)
                                {
                                    // ¥ý­«·sªì©l¤Æ³o­Óª÷ª«¥óìÀÉ®×.
                                    byte[] buffer = new byte[4096];
                                    Array.Clear(buffer, 0, buffer.Length);

                                    // Math.Max avoids a division by zero for empty files; the
                                    // do-while then writes zero bytes once and stops.
                                    double read_size = 4096.0 / Math.Max(fsDest.Length, 1) * 100.0;
                                    double process_ratio = 0.0;
                                    double bak_ratio = 0.0;

                                    long tempSize = fsDest.Length;
                                    do
                                    {
                                        // Whole 4096-byte blocks first, then the remainder; a
                                        // 10000-byte file gets 4096, 4096 and 1808 bytes.
                                        if (tempSize >= 4096)
                                        {
                                            fsDest.Write(buffer, 0, buffer.Length);
                                            tempSize -= 4096;
                                        }
                                        else
                                        {
                                            fsDest.Write(buffer, 0, (int)tempSize);
                                            tempSize = 0;
                                        }

                                        process_ratio += read_size;
                                        if ((process_ratio - bak_ratio) > 10.0)
                                        {
                                            Invoke((MethodInvoker)(() => progressBar1.Value = (int)process_ratio > 100 ? 100 : (int)process_ratio));
                                            bak_ratio = process_ratio;
                                        }
                                    }
                                    while (tempSize != 0);

                                    fsDest.Close();
                                    Invoke((MethodInvoker)(() => progressBar1.Value = 100));
                                }

                                // deleteFile is called even if the file couldn't be opened for
                                // wiping; its errors are swallowed.
                                deleteFile(entry[j]);
                            }
                        }
                    }
                    else
                    {
                        // When cancelled, the partial archive is closed and removed.
                        fsDest.Close();
                        deleteFile(archFile);
                    }


                }
                else
                {
                    // The archive file couldn't be created, so this entry list is reported and
                    // skipped.
                    updateStatusView(archFile, languageBase.ReadString("Failed", true));
                }
            }
        }

        private void backgroundWorkerEncrypt_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Setting DialogResult closes the modal form; on success the button turns into the
            // close button instead.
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

        private void backgroundWorkerDecrypt_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Decryption Start");

            FileStream fsSource = null;
            // The whole job needs the archive open; if it can't be opened, one failure row is
            // added and nothing is written.
            if (openFile(ref fsSource, encryptionFile) == true)
            {
                // expandList[0] holds the relative names to extract, one output file per name.
                List<string> entry = expandList[0];

                for (int i = 0; i < entry.Count; i++)
                {
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }

                    // The output path is destFolder joined with the stored relative name.
                    string fileOut = Path.Combine(destFolder, entry[i]);

                    // Names that resolve outside destFolder, for example through "..", are refused
                    // before any folder is created.
                    if (!isInsideFolder(destFolder, fileOut))
                    {
                        updateStatusView(fileOut, languageBase.ReadString("Failed", true));
                        continue;
                    }

                    if (fileOut.Length >= 260)
                    {
                        updateStatusView(fileOut, languageBase.ReadString("Path longer than 260 characters", true));
                        continue;
                    }

                    Invoke((MethodInvoker)(() => textBoxFile.Text = fileOut));
                    // Creates the folders between destFolder and the file's parent before the
                    // output file is made.
                    if (createDirectory(fileOut) == true)
                    {
                        FileStream fsDest = null;
                        if (createOutputFile(ref fsDest, fileOut) == true)
                        {
                            // Êì±µ¦h¤záɮ׮ɶµ¤Á¸Ì¸Ì­±¨ú¥X¦h¤záɮ׸ê®Æ

                            double read_size = 0;
                            long createTime = 0;
                            long LastAccessTime = 0;
                            long lastWriteTime = 0;
                            long filePos = 0;
                            long srcLength = 0;
                            long fileLength = 0;

                            // Old-format entries are found by name in fileIndex, and their six
                            // values are read from filesInfo at index*6.
                            if (ver2_0 == false)
                            {
                                int index;
                                for (index = 0; index < fileIndex.Count; index++)
                                {
                                    if (entry[i] == fileIndex[index])
                                    {
                                        break;
                                    }
                                }

                                filePos = filesInfo[index * 6 + 0];
                                srcLength = filesInfo[index * 6 + 1];
                                fileLength = filesInfo[index * 6 + 2];
                                createTime = filesInfo[index * 6 + 3];
                                LastAccessTime = filesInfo[index * 6 + 4];
                                lastWriteTime = filesInfo[index * 6 + 5];

                                // Percent per 4096-byte block, based on the original size of this
                                // entry.
                                read_size = 4096.0 / srcLength * 100.0;
                            }
                            else
                            {
                                read_size = 4096.0 / fsSource.Length * 100.0;
                            }


                            double process_ratio = 0.0;
                            double bak_ratio = 0.0;

                            byte[] buf = new byte[4096];
                            try
                            {
                                // New format: the AES stream is read from the source's current
                                // position until it ends, and no file times are restored.
                                if (ver2_0 == true)
                                {
                                    SharpAESCrypt aes = new SharpAESCrypt(password, fsSource, OperationMode.Decrypt, false);
                                    int read;
                                    while ((read = aes.Read(buf, 0, buf.Length)) != 0)
                                    {
                                        fsDest.Write(buf, 0, read);

                                        process_ratio += read_size;
                                        if ((process_ratio - bak_ratio) > 10.0)
                                        {
                                            Invoke((MethodInvoker)(() => progressBar1.Value = (int)process_ratio > 100 ? 100 : (int)process_ratio));
                                            bak_ratio = process_ratio;
                                        }

                                        if (worker.CancellationPending == true)
                                        {
                                            e.Cancel = true;
                                            break;
                                        }
                                    }

                                    fsDest.Close();

                                    // A cancelled output is incomplete, so it is deleted.
                                    if (worker.CancellationPending == true)
                                    {
                                        deleteFile(fileOut);
                                    }
                                }
                                else
                                {
                                    // Old format: seek to the entry's offset, then read exactly
                                    // fileLength decrypted bytes; the last read is capped, so 5000
                                    // bytes come as 4096 and 904.
                                    if (seekSource(fsSource, filePos) == true)
                                    {
                                        SharpAESCrypt aes = new SharpAESCrypt(password, fsSource, OperationMode.Decrypt, true);
                                        while (fileLength != 0)
                                        {
                                            int read;
                                            if (fileLength < buf.Length)
                                            {
                                                read = aes.Read(buf, 0, (int)fileLength);
                                            }
                                            else
                                            {
                                                read = aes.Read(buf, 0, buf.Length);
                                            }

                                            // The stream ended before fileLength bytes arrived;
                                            // the exception reaches the general catch, which
                                            // deletes the output and lists it.
                                            if (read == 0)
                                            {
                                                throw new EndOfStreamException();
                                            }
                                            fileLength -= read;

                                            fsDest.Write(buf, 0, read);

                                            process_ratio += read_size;
                                            if ((process_ratio - bak_ratio) > 10.0)
                                            {
                                                Invoke((MethodInvoker)(() => progressBar1.Value = (int)process_ratio > 100 ? 100 : (int)process_ratio));
                                                bak_ratio = process_ratio;
                                            }

                                            if (worker.CancellationPending == true)
                                            {
                                                e.Cancel = true;
                                                break;
                                            }
                                        }

                                        fsDest.Close();

                                        if (worker.CancellationPending == true)
                                        {
                                            deleteFile(fileOut);
                                        }
                                        else
                                        {
                                            // The three stored tick values are written back only
                                            // after a full, uncancelled extraction.
                                            File.SetCreationTime(fileOut, new DateTime(createTime));
                                            File.SetLastAccessTime(fileOut, new DateTime(LastAccessTime));
                                            File.SetLastWriteTime(fileOut, new DateTime(lastWriteTime));
                                            Invoke((MethodInvoker)(() => progressBar1.Value = 100));
                                        }
                                    }
                                    else
                                    {
                                        updateStatusView(fileOut, languageBase.ReadString("Failed", true));
                                    }
                                }
                            }
                            catch (System.Security.Cryptography.CryptographicException)
                            {
                                fsSource.Close();
                                fsDest.Close();
                                deleteFile(fileOut);
                                Invoke((MethodInvoker)(() => MessageBox.Show(languageBase.ReadString("Not a valid password", true))));
                                break;
                            }
                            catch (Exception err)
                            {
                                fsDest.Close();
                                deleteFile(fileOut);
                                err.ToString();
                                updateStatusView(fileOut, languageBase.ReadString("Failed", true));
                                continue;
                            }
                        }
                        else
                        {
                            updateStatusView(fileOut, languageBase.ReadString("Failed", true));
                        }
                    }
                    else
                    {
                        updateStatusView(fileOut, languageBase.ReadString("Create Folder fail", true));
                        continue;
                    }
                }

                fsSource.Close();
            }
            else
            {
                updateStatusView(encryptionFile, languageBase.ReadString("Failed", true));
            }
        }

        private void backgroundWorkerDecrypt_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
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

        private void backgroundWorkerBackup_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Backup Task : " + taskName);

            // fileCount, fail and size end up in the info file; fail also decides the status
            // written to topInfo.txt.
            long fileCount = 0;
            long fail = 0;
            long size = 0;

            // Compressed mode writes every file into one 7z archive named taskID.7z in
            // targetFolder, using LZMA with normal level.
            if (isCompress == true)
            {
                SevenZipBase.SetLibraryPath(Path7zip);
                SevenZipCompressor compressor = new SevenZipCompressor();
                compressor.ArchiveFormat = OutArchiveFormat.SevenZip;
                compressor.CompressionMethod = CompressionMethod.Lzma;
                compressor.ZipEncryptionMethod = ZipEncryptionMethod.Aes256;
                compressor.CompressionLevel = CompressionLevel.Normal;

                archFile = Path.Combine(targetFolder, taskID + ".7z");

                // One-element array reused for each call, so files are added to the archive one at
                // a time.
                string[] compressFiles = new String[1];
                for (int i = 0; i < expandList.Count; i++)
                {
                    List<string> entry = expandList[i];

                    // A list longer than one starts with its root, which is removed here; this
                    // changes the list inside expandList.
                    if (entry.Count > 1) entry.RemoveAt(0);

                    for (int j = 0; j < entry.Count; j++)
                    {
                        if (File.Exists(entry[j]))
                        {
                            nowRunningFile = entry[j];
                            compressFiles[0] = entry[j];

                            // Ĺ́ÀY¼Ò¦¡(third element) -> 0:append,1:³Ð«Ø·s§ë
                            // ¥ý¤£¥Î·s§ë¤£¦Y¥¢§Ò(·í¨ÃÅ£ªº­×¥¿½X¦n¤F)(­ì¥»´NÀ]¹³¬O¥´¬Gªkªº¶µ¥Ø)
                            // ·í¨ÃÅ£ªº­×¥¿½Xµ¥¦õ®æ¦¡³o°Ï®É«e­±ªºbug³£®É«áÀ³¸ӳ̦n­«·s§ë
                            if (fileCount == 0)
                            {
                                compressor.CompressionMode = CompressionMode.Create;
                            }
                            else
                            {
                                compressor.CompressionMode = CompressionMode.Append;
                            }

                            try
                            {
                                compressor.Compressing += new EventHandler<ProgressEventArgs>(cmp_Compressing);
                                compressor.FileCompressionStarted += new EventHandler<FileNameEventArgs>(cmp_FileCompressionStarted);
                                // The file is added with the task password; 0 is passed as the
                                // second argument.
                                compressor.CompressFilesEncrypted(archFile, 0, password, compressFiles[0]);
                                fileCount++;

                                FileInfo fi = new FileInfo(nowRunningFile);
                                // size sums the original file sizes, not the archive size.
                                size += fi.Length;
                                 
                                Invoke((MethodInvoker)(() => progressBar1.Value = 100));
                            }
                            catch (Exception err)
                            {
                                err.ToString();
                                updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                                fail++;
                            }
                        }
                        else
                        {
                            updateStatusView(nowRunningFile, languageBase.ReadString("File not found", true));
                            fail++;
                        }

                        if (worker.CancellationPending == true)
                        {
                            e.Cancel = true;
                            break;
                        }
                    }

                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                }
            }
            else
            {
                // Copy mode mirrors each file's full path under targetFolder, with ':' dropped:
                // "C:\data\a.txt" goes to targetFolder\C\data\a.txt, which restore turns back into
                // a drive path.
                for (int i = 0; i < expandList.Count; i++)
                {
                    List<string> entry = expandList[i];

                    if (entry.Count > 1) entry.RemoveAt(0);

                    for (int j = 0; j < entry.Count; j++)
                    {
                        if (File.Exists(entry[j]))
                        {
                            nowRunningFile = entry[j];

                            try
                            {
                                FileInfo fiSrc = new FileInfo(nowRunningFile);

                                string filename = Path.GetFileName(nowRunningFile);    // Ãö¾ÉÀɦW
                                string dirName = Path.GetDirectoryName(nowRunningFile); // ÀɮפơÀøªº¤À¥Ø¿ý
                                archFile = targetFolder + "\\" + dirName.Replace(":", "").TrimStart('/');

                                if (createTaskFolder(archFile))
                                {
                                    archFile = archFile + "\\" + filename;

                                    Invoke((MethodInvoker)(() => textBoxFile.Text = nowRunningFile));

                                    // Non-empty files go through CopyFile with the progress
                                    // callback; empty files are copied with CopyTo and do not add
                                    // to size.
                                    if (fiSrc.Length != 0)
                                    {
                                        // bug-fix 09/20 length==0³Bºz
                                        FileInfo fiDest = new FileInfo(archFile);
                                        FileLibrary.CopyFile(fiSrc, fiDest, new CopyFileCallback(copyProgressCallback));
                                        fileCount++;
                                        size += fiSrc.Length;
                                        Invoke((MethodInvoker)(() => progressBar1.Value = 100));
                                    }
                                    else
                                    {
                                        FileInfo fi = new FileInfo(nowRunningFile);
                                        fi.CopyTo(archFile);

                                        fileCount++;
                                    }
                                }
                                else
                                {
                                    updateStatusView(nowRunningFile, languageBase.ReadString("Create Folder fail", true));
                                    fail++;
                                }

                            }
                            catch (Exception err)
                            {
                                err.ToString();
                                // An exception raised while cancelling is not counted as a
                                // failure.
                                if (!worker.CancellationPending)
                                {
                                    updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                                    fail++;
                                }
                            }
                        }
                        else
                        {
                            updateStatusView(nowRunningFile, languageBase.ReadString("File not found", true));
                            fail++;
                        }

                        if (worker.CancellationPending == true)
                        {
                            e.Cancel = true;
                            break;
                        }
                    }

                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                }
            }

            // ¼g¤J¨t²Î¸ê®Æ«Ê
            try
            {
                string fileName = Path.GetFileName(infoFile);
                string fn = infoFile.Substring(0, infoFile.Length - fileName.Length) + "topInfo.txt";

                StreamWriter sw = new StreamWriter(fn, false, Encoding.GetEncoding(950));
                sw.WriteLine("[SP Widget backup info]");
                sw.WriteLine("Name={0}", taskName);
                // Time is the info file name without its 4-character ".ini" extension, which is
                // the run's timestamp.
                sw.WriteLine("Time={0}", fileName.Substring(0, fileName.Length - 4));
                sw.WriteLine("Target={0}", taskFolder);

                // Status 1 means cancelled, 2 means some files failed, and 0 means every file
                // succeeded.
                if (worker.CancellationPending == true)
                {
                    sw.WriteLine("Status=1");
                }
                else
                {
                    if (fail != 0)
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
            catch (Exception err)
            {
                err.ToString();
            }

            // ¥´­I´º«á,«D±`­«­n,°õ¦æªº³Ì«á¤@¨BÅ¥¤F,§_«h·|¬O¤@­Ó«Ü®`¤Âªºbug
            if (worker.CancellationPending == true)
            {
                try
                {
                    System.IO.Directory.Delete(targetFolder, true);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            else
            {
                // ¼g¤J¸Ô²Ó¸ê®Æ
                try
                {
                    // The per-run info file records totals, flags and the full backup folder; it
                    // is written only for runs that were not cancelled.
                    StreamWriter sw = new StreamWriter(infoFile, false, Encoding.GetEncoding(950));
                    sw.WriteLine("[SP Widget backup info]");
                    sw.WriteLine("ID={0}", taskID);
                    sw.WriteLine("Files={0}", fileCount);
                    sw.WriteLine("Size={0}", size);
                    sw.WriteLine("Fail={0}", fail);
                    sw.WriteLine("Encrypt={0}", password == "" ? "NO" : "YES");
                    sw.WriteLine("Compress={0}", isCompress == true ? "YES" : "NO");
                    sw.WriteLine("Target={0}", targetFolder);

                    sw.Close();

                    // After a run with failures, fileIndex holds only the backup folder; the
                    // completion handler then shows the delete button, which passes this list to
                    // DialogDelete.
                    fileIndex.Clear();
                    if (fail != 0)
                    {
                        fileIndex.Add(targetFolder);
                    }
                }
                catch (Exception err)
                {
                    err.ToString();
                }
            }
        }

        private void cmp_FileCompressionStarted(object sender, FileNameEventArgs e)
        {
            // Each file start resets the bar; setting e.Cancel from the pending flag stops the
            // compression when the user cancels.
            Invoke((MethodInvoker)(() => textBoxFile.Text = nowRunningFile));
            Invoke((MethodInvoker)(() => progressBar1.Value = 0));
            e.Cancel = currentworker.CancellationPending;
        }

        private void cmp_Compressing(object sender, ProgressEventArgs e)
        {
            // The library's own percentage drives the bar while a file is compressed.
            Invoke((MethodInvoker)(() => progressBar1.Value = e.PercentDone));
        }

        private CopyFileCallbackAction copyProgressCallback(FileInfo source, FileInfo destination, object state, long totalFileSize, long totalBytesTransferred)
        {
            // Percent copied; 3 MB of 12 MB gives 25. Backup calls this only for non-empty files,
            // because of the division by totalFileSize.
            double rate = (double)totalBytesTransferred / totalFileSize * 100.0;
            Invoke((MethodInvoker)(() => progressBar1.Value = (int)rate));

            // Returning Cancel asks the copy routine to stop mid-file when cancellation is
            // pending.
            if (currentworker.CancellationPending == true)
            {
                return CopyFileCallbackAction.Cancel;
            }

            return CopyFileCallbackAction.Continue;
        }

        private void backgroundWorkerBackup_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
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
                // Failures leave the backup folder in fileIndex, so the delete button is offered;
                // with no failures, autoClose can close the form right away.
                if (fileIndex.Count != 0)
                {
                    pictureBox_delete.Visible = true;
                }
                else if (autoClose == true)
                {
                    this.DialogResult = DialogResult.OK;
                }
                isFinished = true;
            }
        }

        private void backgroundWorkerRestore_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Restore data : " + Path.GetDirectoryName(taskFile));

            if (Compress == true)
            {
                // In compressed mode taskFile is the backup folder, and the first file with the
                // .7z extension in it is the archive.
                string[] taskFile_filenames = Directory.GetFiles(taskFile);

                string archiveFile = "";

                if (taskFile_filenames.Length != 0)
                {
                    // ³B²z»P¨Ó·½­«ÂЦWºÙÀɮ׸Ì­±¦æÅé¦r¦êªº°ÝÃD
                    // ¦³¦hÓ¿ï¶µ¬Ûµù³Â®Þ®É¾÷¡A¥t¦@­Ó¬L±o¦¨SharpBoxªº¿ï¶µ
                    // · ́Ó·½ÀɦV«e«ù®Ä
                    for (int i = 0; i < taskFile_filenames.Length; i++)
                    {
                        if (Path.GetExtension(taskFile_filenames[i]) == ".7z")
                        {
                            archiveFile = taskFile_filenames[i];
                            break;
                        }
                    }

                    if (archiveFile != "")
                    {
                        SevenZipBase.SetLibraryPath(Path7zip);
                        try
                        {
                            SevenZipExtractor arc;
                            // Encrypted archives must be opened with the password from the restore
                            // dialog.
                            if (Encrypt == true)
                            {
                                arc = new SevenZipExtractor(archiveFile, password);
                            }
                            else
                            {
                                arc = new SevenZipExtractor(archiveFile);
                            }

                            // count is only a display counter starting at 1; total sets how many
                            // archive entries are visited.
                            int total = arc.ArchiveFileData.Count;
                            int count = 1;

                            // ¥H°õ¦æ¦¨¥\ªº¦¸¼Æ°Ñ¦Ò­È
                            arc.Extracting += new EventHandler<ProgressEventArgs>(extr_Extracting);

                            for (int i = 0; i < total; i++)
                            {
                                string origin = arc.ArchiveFileData[i].FileName;

                                // ¶}©l²z§ë¥¿½T¥Øªü¦a
                                // Ã`·N­×¥¿¦¹¤§«e³Ð«Ø¿ùªº¦a¤è.
                                if (Path.DirectorySeparatorChar == '/' || origin[1].Equals('\\'))
                                {
                                    if (arc.ArchiveFileData[i].IsDirectory == false)
                                    {
                                        string outFile;

                                        // With no destFolder, the drive is rebuilt: "C\data\a.txt"
                                        // becomes "C:\data\a.txt"; with "E:\r" the file goes to
                                        // "E:\r\C\data\a.txt".
                                        if (destFolder == "")
                                        {
                                            outFile = Path.DirectorySeparatorChar == '/' ? "/" + origin : origin[0] + ":" + origin.Substring(1);
                                        }
                                        else
                                        {
                                            outFile = destFolder + "\\" + origin;
                                        }

                                        // Parent folder of the target, created below when it is
                                        // missing.
                                        targetFolder = outFile.Remove(outFile.LastIndexOf('\\'));

                                        // The containment check applies only under a chosen
                                        // destFolder; restoring to the original drives has no base
                                        // folder to check against.
                                        if (destFolder != "" && !isInsideFolder(destFolder, outFile))
                                        {
                                            updateStatusView(outFile, languageBase.ReadString("Failed", true));
                                            continue;
                                        }

                                        // Targets of 260 characters or more are reported and
                                        // skipped.
                                        if (outFile.Length >= 260)
                                        {
                                            updateStatusView(outFile, languageBase.ReadString("Path longer than 260 characters", true));
                                            continue;
                                        }

                                        if (!Directory.Exists(targetFolder))
                                        {
                                            if (createTaskFolder(targetFolder) == false)
                                            {
                                                updateStatusView(outFile, languageBase.ReadString("Create Folder fail", true));
                                                continue;
                                            }
                                        }

                                        // ³]©wú¥Ü¦Cªí­È
                                        Invoke((MethodInvoker)(() => textBoxFile.Text = "(" + count++ + ") " + outFile));

                                        // §PÂ_¥Ø¿ý¤U¬O§_¦³ÀɦWÀɦ¹ÀɮסC
                                        if (File.Exists(outFile))
                                        {
                                            // NO:0
                                            // ALL:1
                                            switch (sameFileMode)       // §Y¨ã­t¸Îªº¾÷§P¥[·s©w¸q
                                            {
                                                case SAMEFILEMODE.NEW:
                                                    FileInfo destInfo = new FileInfo(outFile);

                                                    // §P¦_ÀɮתºÀɤé,¦Ó«Dµ²§ôÀɶ¡.
                                                    if (arc.ArchiveFileData[i].LastWriteTime.CompareTo(destInfo.LastWriteTime) <= 0)
                                                    {
                                                        continue;
                                                    }
                                                    break;
                                                case SAMEFILEMODE.SKIP:
                                                    continue;
                                                default:
                                                    break;
                                            }
                                        }

                                        nowRunningFile = outFile;

                                        try
                                        {
                                            // ¶i¦æÀ£¨ú
                                            FileStream destStream = File.Create(outFile);
                                            // The entry is extracted into a newly created file,
                                            // and its times and attributes are then copied from
                                            // the archive data.
                                            arc.ExtractFile(i, destStream);
                                            destStream.Close();

                                            File.SetCreationTime(outFile, arc.ArchiveFileData[i].CreationTime);
                                            File.SetLastAccessTime(outFile, arc.ArchiveFileData[i].LastAccessTime);
                                            File.SetLastWriteTime(outFile, arc.ArchiveFileData[i].LastWriteTime);
                                            File.SetAttributes(outFile, (FileAttributes)arc.ArchiveFileData[i].Attributes);
                                        }
                                        catch (Exception err)
                                        {
                                            err.ToString();
                                            updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                                        }
                                    }
                                }

                                // The cancel check runs after each archive entry, including
                                // entries that were skipped.
                                if (worker.CancellationPending == true)
                                {
                                    e.Cancel = true;
                                    break;
                                }
                            }

                            // Releases the archive once the loop ends, whether it finished or was
                            // cancelled.
                            arc.Dispose();
                        }
                        catch (Exception err)
                        {
                            err.ToString();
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
                List<string> entry = new List<string>();
                // Plain backups are copied file by file from every path that getFiles lists under
                // taskFile.
                PublicLibrary.getFiles(taskFile, ref entry);

                foreach (string filename in entry)
                {
                    // Path relative to the backup folder: "E:\bk\T\stamp\C\data\a.txt" gives
                    // "C\data\a.txt", which becomes "C:\data\a.txt" when no destFolder is set.
                    string file = filename.Substring(taskFile.Length + 1).Replace('/', '\\');
                    
                    if (destFolder == "")
                    {
                        file = Path.DirectorySeparatorChar == '/' ? "/" + file : file[0] + ":" + file.Substring(1);
                    }
                    else
                    {
                        file = destFolder + "\\" + file;
                    }

                    // Parent folder of the target, created below when it is missing.
                    targetFolder = file.Remove(file.LastIndexOf('\\'));

                    if (file.Length >= 260)
                    {
                        updateStatusView(file, languageBase.ReadString("Path longer than 260 characters", true));
                        continue;
                    }

                    if (!Directory.Exists(targetFolder))
                    {
                        if (createTaskFolder(targetFolder) == false)
                        {
                            updateStatusView(file, languageBase.ReadString("Create Folder fail", true));
                            continue;
                        }
                    }

                    // ³]©wú¥Ü¦Cªí­È
                    Invoke((MethodInvoker)(() => textBoxFile.Text = file));

                    // §PÂ_¥Ø¿ý¤U¬O§_¦³ÀɦWÀɦ¹ÀɮסC
                    if (File.Exists(file))
                    {
                        /*
                            NO...............0
                            ALL..............1
                         */
                        switch (sameFileMode)       // §Y¨ã­t¸Îªº¾÷§P¥[·s©w¸q
                        {
                            case SAMEFILEMODE.NEW:
                                FileInfo srcInfo = new FileInfo(filename);
                                FileInfo destInfo = new FileInfo(file);

                                // §P¦_ÀɮתºÀɤé,¦Ó«Dµ²§ôÀɶ¡.
                                if (srcInfo.LastWriteTime.CompareTo(destInfo.LastWriteTime) <= 0)
                                {
                                    continue;
                                }
                                break;
                            case SAMEFILEMODE.SKIP:
                                continue;
                            default:
                                break;
                        }
                    }

                    try
                    {
                        FileInfo fiSource = new FileInfo(filename);
                        FileInfo fiDest = new FileInfo(file);
                        // Copies with the progress callback, which also lets a cancel stop a large
                        // file mid-copy.
                        FileLibrary.CopyFile(fiSource, fiDest, new CopyFileCallback(copyProgressCallback));
                        Invoke((MethodInvoker)(() => progressBar1.Value = 100));
                    }
                    catch (Exception err)
                    {
                        err.ToString();
                        updateStatusView(file, languageBase.ReadString("Failed", true));
                    }

                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                }
            }
        }

        private void extr_Extracting(object sender, ProgressEventArgs e)
        {
            // Progress of the current extraction, reported by the library as a percentage.
            Invoke((MethodInvoker)(() => progressBar1.Value = e.PercentDone));
        }

        private void backgroundWorkerRestore_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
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

        private void backgroundWorkerFavority_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Favorites jobs write under destFolder; targetFolder is set from it at the start of
            // the run.
            targetFolder = destFolder;

            if (isBackup == true)
            {
                PublicLibrary.writeLog("backup favority data : " + sourceFolder);
            }
            else
            {
                PublicLibrary.writeLog("restore favority data : " + sourceFolder);
            }

            for (int i = 0; i < expandList.Count; i++)
            {
                List<string> fileEntry = expandList[i];

                // Longer lists start with their root, which is removed; a one-element list is the
                // single chosen file.
                if (fileEntry.Count > 1) fileEntry.RemoveAt(0);

                for (int j = 0; j < fileEntry.Count; j++)
                {
                    if (File.Exists(fileEntry[j]))
                    {
                        nowRunningFile = fileEntry[j];

                        try
                        {
                            FileInfo source = new FileInfo(nowRunningFile);

                            string filename = Path.GetFileName(nowRunningFile);
                            string dirName = Path.GetDirectoryName(nowRunningFile);
                            // Type 1 flattens every file into destFolder, so files with the same
                            // name from different subfolders land on one path.
                            if (explorerType == 1)
                            {
                                archFile = targetFolder;
                            }
                            else
                            {
                                // A file directly in sourceFolder goes to the root; otherwise the
                                // subfolder path is kept, so "C:\fav\news\x.url" goes to
                                // dest\news\x.url.
                                if (dirName.Length == sourceFolder.Length)
                                {
                                    archFile = targetFolder;
                                }
                                else
                                {
                                    dirName = dirName.Substring(sourceFolder.Length + 1);
                                    archFile = targetFolder + "\\" + dirName;
                                }
                            }

                            if (createTaskFolder(archFile))
                            {
                                archFile = archFile + "\\" + filename;


                                // Empty files are not copied at all, though their folder has
                                // already been created.
                                if (source.Length != 0)
                                {
                                    // ¸T¤î³B²z­«³Æ¨Ó¦Û©ó ¦b size != 0 ®É®e©ö¤£¦a¤wªºÀɮ׸ê°T«Ê¥]¤£¥¿½T
                                    // ®Ø¤é¥i¯à·|¦b¦Û¤v¤w¸g¸IÀ__ÀÉ®×®É¼¶¤£µØ°ê¨t­I¯Ù¾Ô¶Ü.
                                    //【2010/09/07】
                                    FileInfo dest = new FileInfo(archFile);
                                    Invoke((MethodInvoker)(() => textBoxFile.Text = nowRunningFile));
                                    FileLibrary.CopyFile(source, dest, new CopyFileCallback(copyProgressCallback));
                                    Invoke((MethodInvoker)(() => progressBar1.Value = 100));
                                }
                            }
                            else
                            {
                                // ³oºØ±¡ªp¤èªk´NÅÜ±o¥¢¤ô¯Â°¡«ÂТapplication¯½Ã¾Ô¶Ü
                                updateStatusView(nowRunningFile, languageBase.ReadString("Create Folder fail", true));
                            }
                        }
                        catch (Exception err)
                        {
                            err.ToString();
                            // Errors raised while cancelling are not listed.
                            if (!worker.CancellationPending)
                            {
                                updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                            }
                        }
                    }
                    else
                    {
                        updateStatusView(nowRunningFile, languageBase.ReadString("File not found", true));
                    }

                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                }

                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        private void backgroundWorkerFavority_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Cancel", true));
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                // ¥æ¤jªÌ­×¥¿

                // ÅwÂÔ­×¥¿«áªº¨ç¦¡
                // Åw°w»¡¦p¦¹¥i¯à´N­n¦p¦¹,µLªk¦A§ó²³³æ.
                if (taskName == "Microsoft Edge" && isBackup == false)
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
                    // ³o¼Ë¤èªk¤]¯à±À¨ì¥h³Bºzmicrosoft edgeÃö¾Éªº°ÝÃD.

                    pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                    pictureBox_cancel.Refresh();
                    if (isBackup == true)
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
        /// The file helpers below catch every exception and return false, so the callers branch on
        /// a bool; the ref stream is assigned only on success.
        /// </summary>
        private bool createOutputFile(ref FileStream fs, string fileName)
        {
            bool ret_value = false;
            try
            {
                fs = File.Create(fileName);
                ret_value = true;
            }
            catch (Exception err)
            {
                err.ToString();
            }

            return ret_value;
        }

        /// <summary>
        /// Opens an existing file at offset 0 without truncating it, so the wipe loop can overwrite
        /// its bytes in place.
        /// </summary>
        private bool openOutputFile(ref FileStream fs, string fileName)
        {
            bool ret_value = false;
            try
            {
                fs = File.Open(fileName, FileMode.Open);
                ret_value = true;
            }
            catch (Exception err)
            {
                err.ToString();
            }

            return ret_value;
        }

        /// <summary>
        /// Read-only open used for the archive that is decrypted.
        /// </summary>
        private bool openFile(ref FileStream fs, string fileName)
        {
            bool ret_value = false;
            try
            {
                fs = File.OpenRead(fileName);
                ret_value = true;
            }
            catch (Exception err)
            {
                err.ToString();
            }

            return ret_value;
        }

        private bool writeToOutputFile(FileStream fs, byte[] buf)
        {
            bool ret_value = false;
            try
            {
                fs.Write(buf, 0, buf.Length);
                ret_value = true;
            }
            catch (Exception err)
            {
                err.ToString();
            }

            return ret_value;
        }

        /// <summary>
        /// Any seek error is turned into false, and decrypt then reports the entry as failed.
        /// </summary>
        private bool seekSource(FileStream fs, long position)
        {
            bool ret_value = false;
            try
            {
                fs.Seek(position, SeekOrigin.Begin);
                ret_value = true;
            }
            catch (Exception err)
            {
                err.ToString();
            }

            return ret_value;
        }

        private bool isInsideFolder(string baseFolder, string path)
        {
            try
            {
                // Both paths are made absolute, which resolves "..", and the root gets a trailing
                // separator so that "D:\out" does not match "D:\output\x"; an empty base means the
                // current folder.
                string root = Path.GetFullPath(baseFolder.Length == 0 ? "." : baseFolder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                // Case-insensitive prefix test; "D:\out" with "..\x.txt" resolves to "D:\x.txt",
                // which does not start with "D:\out\", so it returns false.
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception err)
            {
                err.ToString();
                return false;
            }
        }

        /// <summary>
        /// Errors are swallowed, because callers use this for cleanup where a missing file is fine.
        /// </summary>
        private void deleteFile(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception err)
            {
                err.ToString();
            }
        }

        /// <summary>
        /// Splits both paths on '\' and creates each missing folder from destFolder down to the
        /// file's parent; a file with no more parts than destFolder needs nothing created, and the
        /// method returns true.
        /// </summary>
        private bool createDirectory(string file)
        {
            bool ret_val = true;

            string[] destParts = destFolder.Split('\\');
            string[] fileParts = file.Split('\\');
            if (fileParts.Length > destParts.Length)
            {
                string path = destFolder;
                // With destFolder "D:\out\" (three parts, the last one empty) and file
                // "D:\out\a\b\c.txt", the loop creates "D:\out\a" and then "D:\out\a\b"; the first
                // failure returns false.
                for (int i = destParts.Length - 1; i < fileParts.Length - 1; i++)
                {
                    path = Path.Combine(path, fileParts[i]);
                    if (!Directory.Exists(path))
                    {
                        try
                        {
                            Directory.CreateDirectory(path);
                        }
                        catch (Exception err)
                        {
                            err.ToString();
                            ret_val = false;
                            break;
                        }
                    }
                }
            }

            return ret_val;
        }

        private bool createTaskFolder(string path)
        {
            // Rebuilds the path from its first part plus '\': "E:\bk\T\stamp" visits E:\, E:\bk,
            // E:\bk\T and E:\bk\T\stamp, and creates whichever are missing.
            string[] folders = path.Split('\\');
            string tmpPath = folders[0] + "\\";
            for (int i = 1; i < folders.Length; i++)
            {
                tmpPath = Path.Combine(tmpPath, folders[i]);
                try
                {
                    if (!Directory.Exists(tmpPath))
                    {
                        Directory.CreateDirectory(tmpPath);
                    }
                }
                catch (Exception err)
                {
                    err.ToString();
                    // The first folder that can't be created ends the walk with false; the folders
                    // made so far stay.
                    return false;
                }
            }

            return true;
        }

        private void updateStatusView(string file, string status)
        {
            // Workers call this from background threads, so the call is re-run on the UI thread
            // through Invoke.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => updateStatusView(file, status)));
                return;
            }

            ListViewItem item = new ListViewItem();
            // Rows are numbered from 1 in the order they are added.
            item.Text = (listViewErrorList.Items.Count + 1).ToString();
            item.SubItems.Add(file);
            item.SubItems.Add(status);
            listViewErrorList.Items.Add(item);
            // Pumps messages so the new row is drawn while the job keeps running.
            Application.DoEvents();
        }

        private void pictureBox_delete_Click(object sender, EventArgs e)
        {
            // Asks for confirmation first; on Yes, the run's info file is deleted and DialogDelete
            // (mode 1) removes the folders listed in fileIndex.
            DialogResult result = MessageBox.Show(languageBase.ReadString("Deltet backup data", true) + " ? (Y/N)", languageBase.ReadString("Notice", true), MessageBoxButtons.YesNo, MessageBoxIcon.Error);
            if (result == DialogResult.Yes)
            {
                File.Delete(infoFile);

                DialogDelete dialogDelete = new DialogDelete(languageBase, null, "", 1, fileIndex);
                dialogDelete.startPos = new Point(Location.X + (Size.Width - dialogDelete.Size.Width) / 2, Location.Y + (Size.Height - dialogDelete.Height) / 2);
                dialogDelete.ShowDialog();
                dialogDelete.Dispose();
                dialogDelete = null;
            }
        }

        private bool checkDiskExist(string diskNow)
        {
            List<string> disks = new List<string>();
            DeviceInfo device = new DeviceInfo();
            // The disk list, device.info and device.removable are read with the same index, so
            // they must be in the same order; only removable disks can match.
            device.scanDevice(ref disks);
            for (int i = 0; i < device.info.Count; i++)
            {
                if (device.removable[i] == true)
                {
                    if (diskNow == disks[i])
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// ¤W¶Çµ¥¦õ¸ê®Æ
        /// ¦]¬°½u¤W°£¹w³Æ¿ï¾Ü¥Ø¿ý¥~,¤w¸g±N¿ï¾Ü¥Ø¿ýºÞ¤î¦Ü¤@­Ó¸ê®Æªº°ò¦ ́I,
        /// ©Ò¥H¦b¦¹±Ä«D»´¿ý¤£¬Ò¥Ø¿ý¤@¤â¤@¤@¦A¨Ó°ÊÄýªº¨ç¦¡¹Bºâ.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorkerDropboxUpload_DoWork(object sender, DoWorkEventArgs e)
        {
            // Uploads each local file in fileIndex; progress and cancellation pass through
            // DropboxProgress.
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Dropbox Upload Start");

            for (int i = 0; i < fileIndex.Count; i++)
            {
                try
                {
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }

                    nowRunningFile = fileIndex[i];
                    Invoke((MethodInvoker)(() => textBoxFile.Text = nowRunningFile));

                    string dirName = Path.GetDirectoryName(nowRunningFile);
                    if (sourceFolder != "")
                    {
                        dirName = dirName.Substring(sourceFolder.Length + 1);

                        string[] pathParts = dirName.Split('\\');
                        dirName = "";
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            dirName = dirName + "/" + pathParts[j];
                        }

                        // A destFolder of "/" is the remote root, so the path already starting
                        // with '/' is used as it is.
                        if (destFolder != "/")
                        {
                            dirName = destFolder + dirName;
                        }

                        // The remote folder is created before each upload, so the nested path
                        // exists.
                        dropBoxStorage.CreateFolder(dirName);
                        dropBoxStorage.UploadFile(nowRunningFile, dirName, new FileOperationProgressChanged(DropboxProgress));
                    }
                    else
                    {
                        // Without sourceFolder every file goes straight into destFolder.
                        dropBoxStorage.UploadFile(nowRunningFile, destFolder, new FileOperationProgressChanged(DropboxProgress));
                    }
                }
                catch (Exception)
                {
                    // ¦]¬°¨ä¥L¯S®íÅÜ¼Æ¨¤¦¨¤£¦n­Åªkªº°ÝÃD¨M©w±NµL½́a±ø¥óªº«Ê¦u.
                    // ¨Ó¶ë®e©ö¥X²{°ÝÃD¤§³B²zªk.
                    if (worker.CancellationPending)
                    {
                        PublicLibrary.writeLog(languageBase.ReadString("Upload Cancel", true));
                        DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    }
                    else
                    {
                        updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                    }
                }
            }
        }

        private void backgroundWorkerDropboxUpload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Upload Cancel", true));
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
            else
            {
                pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                pictureBox_cancel.Refresh();
                PublicLibrary.writeLog(languageBase.ReadString("Upload Finished", true));
                isFinished = true;
            }
        }

        private void backgroundWorkerDropboxUpload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread through the worker's ProgressChanged event, so the bar is set
            // directly.
            progressBar1.Value = e.ProgressPercentage;
        }

        private void DropboxProgress(object sender, FileDataTransferEventArgs e)
        {
            // Forwards the transfer percentage through the running worker; only the two cloud
            // workers report progress, so this callback is meant for them.
            currentworker.ReportProgress(e.PercentageProgress);

            // Âà´¿γΘ£¨¤£¨Ì·Ó¥ß¨¤ªº¤è¦ ̧Ó¹ê²{,¨Ï¤è¦¡ªº¦Y¤U¤]ÅܱoÂЯuÄv¨Ó½ÍŪ¯Ç.
            e.Cancel = currentworker.CancellationPending;
        }

        private void backgroundWorkerDropboxDownload_DoWork(object sender, DoWorkEventArgs e)
        {
            // Downloads each remote path in fileIndex into destFolder; archFile records the local
            // file the download will create.
            BackgroundWorker worker = sender as BackgroundWorker;
            PublicLibrary.writeLog("Dropbox Download Start");

            for (int i = 0; i < fileIndex.Count; i++)
            {
                try
                {
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }

                    nowRunningFile = fileIndex[i];
                    Invoke((MethodInvoker)(() => textBoxFile.Text = nowRunningFile));

                    // The local path is set before the download, so the catch can delete a partly
                    // written file.
                    archFile = Path.Combine(destFolder, Path.GetFileName(nowRunningFile));
                    dropBoxStorage.DownloadFile(nowRunningFile, destFolder, new FileOperationProgressChanged(DropboxProgress));
                }
                catch
                {
                    // ¥Î·í«eªº¤èªk§R°£¤£§¹¾ãªºÀÉ®×©Î¸ê®æ¤¤¿ù»~¤§Àɮשҳеۤw¤U¸üªº¤£§¹¾ãÀɮקR°£.
                    if (File.Exists(archFile))
                    {
                        File.Delete(archFile);
                    }

                    if (worker.CancellationPending == true)
                    {
                        PublicLibrary.writeLog(languageBase.ReadString("Download Cancel", true));
                        DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    }
                    else
                    {
                        updateStatusView(nowRunningFile, languageBase.ReadString("Failed", true));
                    }
                }
            }
        }

        private void backgroundWorkerDropboxDownload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                PublicLibrary.writeLog(languageBase.ReadString("Download Cancel", true));
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
            else
            {
                pictureBox_cancel.text = languageBase.ReadString("Finished", true);
                pictureBox_cancel.Refresh();
                PublicLibrary.writeLog(languageBase.ReadString("Download Finished", true));
                isFinished = true;
            }
        }

        private void backgroundWorkerDropboxDownload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Same as for uploads: called on the UI thread with the percentage reported by
            // DropboxProgress.
            progressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the timer, then lets the base form
            // release everything else.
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
            // processForm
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
    }
}
