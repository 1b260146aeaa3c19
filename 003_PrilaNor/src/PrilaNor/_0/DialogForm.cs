using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrilaNor._0
{
    /// <summary>
    /// Borderless topmost busy notice, shown modeless while the caller works. The caller sets
    /// startPos and displayStr before Show and closes it with Dispose; its Size is fixed from the
    /// constructor on, so the caller can centre it before it is shown.
    /// </summary>
    public class DialogForm : Form
    {
        private const int CS_DROPSHADOW = 0x20000;
        public Point startPos;
        public string displayStr = "";
        private int index;
        private IContainer components;
        private System.Windows.Forms.Timer timer1;
        private PictureBox pictureBox_mseeage;

        public DialogForm()
        {
            InitializeComponent();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;   //啟用陰影
                return cp;
            }
        }

        private void DialogForm_Load(object sender, EventArgs e)
        {
            this.Location = startPos;
            this.BackColor = Color.FromArgb(39, 170, 225);
            drawMessage(displayStr);
        }

        /// <summary>
        /// The dots only move while the caller lets the message loop run (Application.DoEvents or
        /// work on another thread); a caller busy on the UI thread keeps the first picture.
        /// </summary>
        private void DialogForm_Shown(object sender, EventArgs e)
        {
            timer1.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            string[] dot = { "", ".", "..", "...", "....", "....." };
            index = (index < dot.Length - 1) ? index + 1 : 0;
            drawMessage(displayStr + " " + dot[index]);
        }

        /// <summary>
        /// Centres the text on a light gray bitmap the size of the picture box, as DialogDelete
        /// does.
        /// </summary>
        private void drawMessage(string str)
        {
            Size pictureSize = pictureBox_mseeage.Size;
            var myBitmap = new Bitmap(pictureSize.Width, pictureSize.Height);
            using (var myGraphics = Graphics.FromImage(myBitmap))
            using (var myFont = new Font("Verdana", 12))
            {
                myGraphics.Clear(Color.LightGray);
                var sizef = myGraphics.MeasureString(str, myFont);
                myGraphics.DrawString(str, myFont, Brushes.Black, new Point((myBitmap.Size.Width - (int)sizef.Width) / 2, (myBitmap.Size.Height - (int)sizef.Height) / 2));
            }
            Image old = this.pictureBox_mseeage.Image;
            this.pictureBox_mseeage.Image = myBitmap;
            if (old != null) old.Dispose();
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
            this.pictureBox_mseeage.Size = new System.Drawing.Size(471, 51);
            this.pictureBox_mseeage.TabIndex = 1;
            this.pictureBox_mseeage.TabStop = false;
            // 
            // DialogForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(495, 74);
            this.Controls.Add(this.pictureBox_mseeage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DialogForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DialogForm";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DialogForm_Load);
            this.Shown += new System.EventHandler(this.DialogForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_mseeage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
