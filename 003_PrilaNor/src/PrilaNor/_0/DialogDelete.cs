/*
 * Shows a borderless progress dialog that deletes folders on a background thread and closes itself
 * when the work ends. With type 0 it clears the parent of keepFolder: all files there, every
 * subfolder except keepFolder, and the files under the application's "Backup Info" folder whose ID
 * matches taskID. With any other type it deletes each folder in the list passed in. When shown, it
 * draws the message, starts a one-second timer that animates trailing dots, and starts the worker.
 * The worker's completion handler closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Text;
using System.ComponentModel;

using Delimon.Win32.IO;
using AppLimit.CloudComputing.SharpBox;

namespace PrilaNor._0
{
    public class DialogDelete : Form
    {
        private const int CS_DROPSHADOW = 0x20000;
        private string strDelete;
        /// <summary>
        /// The folder to keep in type 0. Its parent directory is the one that gets cleared.
        /// </summary>
        private string skipFolder;
        private string ID;
        /// <summary>
        /// Number of dots shown after the message, cycling from 0 to 10.
        /// </summary>
        private int index;
        public Point startPos;
        /// <summary>
        /// 0 selects the keep-one-folder mode; any other value deletes the deleteFolder list.
        /// </summary>
        private int deleteType;
        private BackgroundWorker bw;
        private List<string> deleteFolder;
        private IContainer components;
        private System.Windows.Forms.Timer timer1;
        private PictureBox pictureBox_mseeage;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;   //啟用陰影
                return cp;
            }
        }
        /// <summary>
        /// Only stores the arguments. Nothing is deleted until the Shown handler starts the worker.
        /// </summary>
        public DialogDelete(Language languageLibrary, string keepFolder, string taskID, int type, List<string> folders)
        {
            InitializeComponent();
            this.deleteType = type;
            this.deleteFolder = folders;
            this.skipFolder = keepFolder;
            this.ID = taskID;
            this.strDelete = languageLibrary.ReadString("Delete folder", true);
        }
        private void DialogDelete_Load(object sender, EventArgs e)
        {
            this.Location = startPos;
            this.BackColor = Color.FromArgb(39, 170, 225);

        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            string[] dot = { "", ".", "..", "...", "....", ".....", "......", ".......", "........", ".........", ".........." };
            // Counts up to 10, then wraps to 0. Starting from 0, ten ticks show one to ten dots,
            // and the eleventh shows none.
            index = (index < 10) ? index + 1 : 0;
            drawMessage(strDelete + " " + dot[index]);
            // Pumps pending window messages so the redrawn image appears right away.
            Application.DoEvents();
        }

        /// <summary>
        /// The completion and work handlers are attached before RunWorkerAsync, so the end of the
        /// work cannot be missed.
        /// </summary>
        private void DialogDelete_Shown(object sender, EventArgs e)
        {
            drawMessage(strDelete);
            timer1.Start();
            bw = new BackgroundWorker();
            this.bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            this.bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerAsync();
        }
        /// <summary>
        /// Builds a fresh bitmap of the panel's size on each call and replaces the panel's image
        /// with it.
        /// </summary>
        private void drawMessage(string str)
        {
            Size pictureSize = pictureBox_mseeage.Size;
            var myBitmap = new Bitmap(pictureSize.Width, pictureBox_mseeage.Size.Height);
            using (var myGraphics = Graphics.FromImage(myBitmap))
            {
                myGraphics.Clear(Color.LightGray);
                var myFont = new Font("Verdana", 12);
                var sizef = myGraphics.MeasureString(str, myFont);
                // Centers the text. For example, a 471-wide bitmap and text 151 wide put x at (471
                // - 151) / 2 = 160.
                myGraphics.DrawString(str, myFont, Brushes.Black, new Point((myBitmap.Size.Width - (int)sizef.Width) / 2, (myBitmap.Size.Height - (int)sizef.Height) / 2));

            }
            this.pictureBox_mseeage.Image = myBitmap;
        }
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            if (deleteType == 0)
            {
                string folderName = Path.GetFileName(skipFolder);
                // Strips the last name and its separator to get the parent. For "D:\Backup\Task1"
                // (length 15) with name "Task1" (length 5), it keeps 15 - 5 - 1 = 9 characters,
                // "D:\Backup".
                string path = skipFolder.Substring(0, skipFolder.Length - folderName.Length - 1);   //-1為扣掉"\\"

                try
                {
                    // Only files directly in the parent are removed here; files inside the kept
                    // folder are untouched.
                    string[] files = Directory.GetFiles(path);
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                    string[] folders = Directory.GetDirectories(path);
                    foreach (var folder in folders)
                    {
                        // Full paths are compared without regard to case, so skipFolder is kept
                        // whatever form of it GetDirectories returns.
                        if (string.Compare(System.IO.Path.GetFullPath(skipFolder), System.IO.Path.GetFullPath(folder), true) != 0)
                        {
                            // Recursive, so each other subfolder goes with all of its contents.
                            Directory.Delete(folder, true);
                        }
                    }

                    //刪除backup資訊
                    string[] backupFiles = Directory.GetFiles(Path.Combine(Application.StartupPath, "Backup Info"));
                    // Each record is read as an INI file. Only those whose ID entry in the "SP
                    // Widget backup info" section equals this task's ID are deleted; records with
                    // no ID are skipped.
                    foreach (var file in backupFiles)
                    {
                        IniFileReader iniFileReader = new IniFileReader(file);
                        string rootName = "SP Widget backup info";
                        string id = iniFileReader.GetString(rootName, "ID");
                        if (id != "")
                        {
                            if (id == ID)
                            {
                                File.Delete(file);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure ends the rest of this branch, including the backup-record
                    // cleanup when the folder deletion fails. The worker still completes normally,
                    // so the dialog closes either way.
                    ex.ToString();
                }
            }
            else
            {
                try
                {
                    // Deletes in list order, and the first failure stops the deletion of the later
                    // folders.
                    for (int i = 0; i < deleteFolder.Count; i++)
                    {
                        Directory.Delete(deleteFolder[i], true);
                    }
                }
                catch(Exception ex)
                {
                    ex.ToString();
                }
            }
        }
        /// <summary>
        /// Raised back on the UI thread once the worker finishes, whether or not the deletion
        /// succeeded.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Close();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pictureBox_mseeage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_mseeage)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pictureBox_mseeage
            // 
            this.pictureBox_mseeage.Location = new System.Drawing.Point(12, 12);
            this.pictureBox_mseeage.Name = "pictureBox_mseeage";
            this.pictureBox_mseeage.Size = new System.Drawing.Size(471, 51);
            this.pictureBox_mseeage.TabIndex = 1;
            this.pictureBox_mseeage.TabStop = false;
            // 
            // DialogDelete
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(495, 74);
            this.Controls.Add(this.pictureBox_mseeage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DialogDelete";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DialogDelete";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DialogDelete_Load);
            this.Shown += new System.EventHandler(this.DialogDelete_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_mseeage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
