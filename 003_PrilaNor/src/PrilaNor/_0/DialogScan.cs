using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrilaNor._0
{
    /// <summary>
    /// Borderless topmost dialog, shown modal, that expands a list of sources on a
    /// BackgroundWorker and closes itself when done. Each source is "f+path" (a file), "d+path" (a
    /// folder) or a plain path taken by what it is on disk. expandList gets one entry per source
    /// found: [file] for a file, [folder, every file under it] for a folder. Missing sources and
    /// folders without any file are left out.
    /// </summary>
    public class DialogScan : Form
    {
        private const int CS_DROPSHADOW = 0x20000;
        public Point startPos;
        public List<List<string>> expandList = new List<List<string>>();
        private List<string> sources;
        private string strScan;
        /// <summary>
        /// Folder the worker is reading, shown under the message by the timer.
        /// </summary>
        private volatile string currentFolder = "";
        private int index;
        private BackgroundWorker bw;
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

        public DialogScan(Language languageLibrary, List<string> list)
        {
            InitializeComponent();
            // A copy, so the caller's list may change while the worker runs.
            this.sources = (list == null) ? new List<string>() : new List<string>(list);
            this.strScan = languageLibrary.ReadString("Scanning", true);
        }

        private void DialogScan_Load(object sender, EventArgs e)
        {
            this.Location = startPos;
            this.BackColor = Color.FromArgb(39, 170, 225);
        }

        /// <summary>
        /// Work starts on Shown, so the dialog is visible while the scan runs.
        /// </summary>
        private void DialogScan_Shown(object sender, EventArgs e)
        {
            drawMessage(strScan, "");
            timer1.Start();
            bw = new BackgroundWorker();
            this.bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            this.bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.RunWorkerAsync();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            string[] dot = { "", ".", "..", "...", "....", "....." };
            index = (index < dot.Length - 1) ? index + 1 : 0;
            drawMessage(strScan + " " + dot[index], currentFolder);
        }

        /// <summary>
        /// The message is centred on the upper part of a light gray bitmap the size of the picture
        /// box, the folder in a smaller font below it, cut with an ellipsis when too long.
        /// </summary>
        private void drawMessage(string str, string folder)
        {
            Size pictureSize = pictureBox_mseeage.Size;
            var myBitmap = new Bitmap(pictureSize.Width, pictureSize.Height);
            using (var myGraphics = Graphics.FromImage(myBitmap))
            using (var myFont = new Font("Verdana", 12))
            using (var smallFont = new Font("Verdana", 8))
            {
                myGraphics.Clear(Color.LightGray);
                var sizef = myGraphics.MeasureString(str, myFont);
                myGraphics.DrawString(str, myFont, Brushes.Black, new Point((myBitmap.Size.Width - (int)sizef.Width) / 2, 10));
                if (!string.IsNullOrEmpty(folder))
                {
                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.Trimming = StringTrimming.EllipsisPath;
                    format.FormatFlags = StringFormatFlags.NoWrap;
                    myGraphics.DrawString(folder, smallFont, Brushes.DimGray, new RectangleF(5, 45, myBitmap.Size.Width - 10, smallFont.Height + 2), format);
                }
            }
            Image old = this.pictureBox_mseeage.Image;
            this.pictureBox_mseeage.Image = myBitmap;
            if (old != null) old.Dispose();
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            List<List<string>> result = new List<List<string>>();
            foreach (string item in sources)
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                string path = item;
                bool? isFolder = null;
                if (item.StartsWith("f+"))
                {
                    path = item.Substring(2);
                    isFolder = false;
                }
                else if (item.StartsWith("d+"))
                {
                    path = item.Substring(2);
                    isFolder = true;
                }

                if (isFolder != true && File.Exists(path))
                {
                    result.Add(new List<string> { path });
                }
                else if (isFolder != false && Directory.Exists(path))
                {
                    List<string> entry = new List<string>();
                    entry.Add(path);
                    addFiles(path, entry);
                    if (entry.Count > 1)
                    {
                        result.Add(entry);
                    }
                }
            }
            e.Result = result;
        }

        /// <summary>
        /// Adds the files of folder, then those of each subfolder, depth first. A folder that
        /// cannot be read is skipped with what is under it; links to folders (junctions, symbolic
        /// links) are not followed, so a link to a parent cannot loop.
        /// </summary>
        private void addFiles(string folder, List<string> entry)
        {
            currentFolder = folder;
            string[] files;
            string[] folders;
            try
            {
                files = Directory.GetFiles(folder);
                folders = Directory.GetDirectories(folder);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return;
            }
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
            entry.AddRange(files);
            foreach (string sub in folders)
            {
                try
                {
                    if ((File.GetAttributes(sub) & FileAttributes.ReparsePoint) != 0) continue;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    continue;
                }
                addFiles(sub, entry);
            }
        }

        /// <summary>
        /// Runs on the UI thread. A failed scan leaves expandList empty.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            timer1.Stop();
            if (e.Error == null && e.Result != null)
            {
                expandList = (List<List<string>>)e.Result;
            }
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
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pictureBox_mseeage
            // 
            this.pictureBox_mseeage.Location = new System.Drawing.Point(12, 12);
            this.pictureBox_mseeage.Name = "pictureBox_mseeage";
            this.pictureBox_mseeage.Size = new System.Drawing.Size(471, 66);
            this.pictureBox_mseeage.TabIndex = 1;
            this.pictureBox_mseeage.TabStop = false;
            // 
            // DialogScan
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(495, 90);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox_mseeage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DialogScan";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DialogScan";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DialogScan_Load);
            this.Shown += new System.EventHandler(this.DialogScan_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_mseeage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
