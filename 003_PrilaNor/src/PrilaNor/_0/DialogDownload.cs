/*
 * A fixed-size window whose public label and progress bar sit on a gray panel inside a blue
 * border. It places itself at startPos on Load and draws a drop shadow set through its class
 * style.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrilaNor._0
{
    /// <summary>
    /// Borderless topmost progress notice for the user's manual download, shown modeless by
    /// SettingForm. The caller writes message.Text, moves progress.Value (0 to 100) from the
    /// WebClient progress event and closes it with Dispose when the download ends.
    /// </summary>
    public class DialogDownload : Form
    {
        private const int CS_DROPSHADOW = 0x20000;
        public Point startPos;
        public Label message;
        public ProgressBar progress;
        private IContainer components;
        private Panel panel_info;

        public DialogDownload()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Windows reads these parameters when the handle is created, so the shadow bit added below
        /// lasts for the window's whole life.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;   //啟用陰影
                return cp;
            }
        }

        private void DialogDownload_Load(object sender, EventArgs e)
        {
            // Load runs once, before the form is first shown, so startPos must be set before Show;
            // with StartPosition Manual the value is kept.
            this.Location = startPos;
            this.BackColor = Color.FromArgb(39, 170, 225);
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
            this.panel_info = new System.Windows.Forms.Panel();
            this.message = new System.Windows.Forms.Label();
            this.progress = new System.Windows.Forms.ProgressBar();
            this.panel_info.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_info
            // 
            this.panel_info.BackColor = System.Drawing.Color.LightGray;
            this.panel_info.Controls.Add(this.message);
            this.panel_info.Controls.Add(this.progress);
            this.panel_info.Location = new System.Drawing.Point(12, 12);
            this.panel_info.Name = "panel_info";
            this.panel_info.Size = new System.Drawing.Size(471, 75);
            this.panel_info.TabIndex = 0;
            // 
            // message
            // 
            this.message.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.message.Location = new System.Drawing.Point(10, 8);
            this.message.Name = "message";
            this.message.Size = new System.Drawing.Size(451, 25);
            this.message.TabIndex = 0;
            this.message.Text = "Downloading";
            this.message.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progress
            // 
            this.progress.Location = new System.Drawing.Point(10, 40);
            this.progress.Maximum = 100;
            this.progress.Minimum = 0;
            this.progress.Name = "progress";
            this.progress.Size = new System.Drawing.Size(451, 23);
            this.progress.TabIndex = 1;
            // 
            // DialogDownload
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(495, 99);
            this.Controls.Add(this.panel_info);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DialogDownload";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DialogDownload";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DialogDownload_Load);
            this.panel_info.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
