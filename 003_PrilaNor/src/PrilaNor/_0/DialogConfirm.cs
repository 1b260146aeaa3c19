/*
 * Shows a borderless, always-on-top dialog that asks the user to pick one of two options and then
 * confirm or cancel. The caller passes four strings, sets startPos and shows the form. Load moves
 * the form to startPos, and Shown then reveals the two image buttons and the two radio buttons. A
 * button click sets DialogResult to OK or Cancel, and the caller reads radioButton1 or
 * radioButton2.Checked to learn which option was picked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PrilaNor._0
{
    public class DialogConfirm : Form
    {
        private const int CS_DROPSHADOW = 0x20000;
        private IContainer components;
        /// <summary>
        /// Light-gray panel that holds both radio buttons. Because they share this parent, checking
        /// one clears the other.
        /// </summary>
        private PictureBox pictureBox_mseeage;

        PictureBoxClass pictureBox_cancel = new PictureBoxClass();
        PictureBoxClass pictureBox_confirm = new PictureBoxClass();
        public RadioButton radioButton1 = new RadioButton();
        public RadioButton radioButton2 = new RadioButton();
        /// <summary>
        /// Applied as the form's Location in Load, so it must be assigned before the form is shown;
        /// left unset it stays at (0,0).
        /// </summary>
        public Point startPos;

        /// <summary>
        /// info needs at least four entries: [0] is the cancel caption, [1] the confirm caption,
        /// and [2] and [3] the two option captions. A shorter array throws IndexOutOfRangeException
        /// here.
        /// </summary>
        public DialogConfirm(string[] info)
        {
            InitializeComponent();

            this.pictureBox_mseeage.BackColor = Color.LightGray;
            //cancel button
            pictureBox_cancel.Click += new System.EventHandler(this.pictureBox_cancel_Click);
            // Cancel sits right of confirm (x 340 against 180). Both are at y 100, just below the
            // 75-pixel-high panel that starts at y 13.
            pictureBox_cancel.Location = new System.Drawing.Point(340, 100);
            pictureBox_cancel.text = info[0];
            pictureBox_cancel.fontName = "Verdana";
            pictureBox_cancel.fontSize = 9;
            pictureBox_cancel.InitialImage = PrilaNor._0.Properties.Resources.button2;
            pictureBox_cancel.Image = PrilaNor._0.Properties.Resources.button2_1;
            pictureBox_cancel.type = 7;
            // Kept hidden until the Shown handler, like the other three controls.
            pictureBox_cancel.Visible = false;
            this.Controls.Add(pictureBox_cancel);
            //confirm button
            pictureBox_confirm.Click += new System.EventHandler(this.pictureBox_confirm_Click);
            pictureBox_confirm.Location = new System.Drawing.Point(180, 100);
            pictureBox_confirm.text = info[1];
            pictureBox_confirm.fontName = "Verdana";
            pictureBox_confirm.fontSize = 9;
            pictureBox_confirm.InitialImage = PrilaNor._0.Properties.Resources.button2;
            pictureBox_confirm.Image = PrilaNor._0.Properties.Resources.button2_1;
            pictureBox_confirm.type = 7;
            pictureBox_confirm.Visible = false;
            this.Controls.Add(pictureBox_confirm);

            radioButton1.Location = new Point(10, 12);
            radioButton1.Font = new Font("Verdana", 10);
            // The panel is 471 wide, so the width is 451; with the left offset of 10 the caption
            // stops 10 pixels short of the panel's right edge.
            radioButton1.Size = new Size(pictureBox_mseeage.Size.Width - 20, radioButton1.Size.Height);
            radioButton1.Text = info[2];
            radioButton1.Visible = false;
            pictureBox_mseeage.Controls.Add(radioButton1);
            // Checked only after it joins the panel, which makes the first option the default
            // answer.
            radioButton1.Checked = true;

            // Placed 25 pixels below the first option, inside the same panel.
            radioButton2.Location = new Point(10, 37);
            radioButton2.Font = new Font("Verdana", 10);
            radioButton2.Size = new Size(pictureBox_mseeage.Size.Width - 20, radioButton2.Size.Height);
            radioButton2.Text = info[3];
            radioButton2.Visible = false;
            pictureBox_mseeage.Controls.Add(radioButton2);
        }

        private void DialogConfirm_Load(object sender, EventArgs e)
        {
            this.Location = startPos;

            this.BackColor = Color.FromArgb(39, 170, 225);
        }
        /// <summary>
        /// Runs after the first display, so the buttons and options appear only once the form is on
        /// screen.
        /// </summary>
        private void DialogConfirm_Shown(object sender, EventArgs e)
        {
            pictureBox_cancel.Visible = true;
            pictureBox_confirm.Visible = true;
            radioButton1.Visible = true;
            radioButton2.Visible = true;

        }
        /// <summary>
        /// Adds the Win32 drop-shadow class style to the window class, because the borderless form
        /// has no frame of its own.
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
        /// <summary>
        /// Setting DialogResult closes a form opened with ShowDialog and hands that value back to
        /// the caller.
        /// </summary>
        private void pictureBox_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        private void pictureBox_confirm_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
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
            this.pictureBox_mseeage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_mseeage)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox_mseeage
            // 
            this.pictureBox_mseeage.Location = new System.Drawing.Point(12, 13);
            this.pictureBox_mseeage.Name = "pictureBox_mseeage";
            this.pictureBox_mseeage.Size = new System.Drawing.Size(471, 75);
            this.pictureBox_mseeage.TabIndex = 2;
            this.pictureBox_mseeage.TabStop = false;
            // 
            // DialogConfirm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(495, 150);
            this.Controls.Add(this.pictureBox_mseeage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DialogConfirm";
            this.Text = "DialgoConfirm";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DialogConfirm_Load);
            this.Shown += new System.EventHandler(this.DialogConfirm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_mseeage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
