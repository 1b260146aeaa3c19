/*
 * Borderless password prompt with a label, a masked text box, and two image buttons laid out from
 * the form's width. Confirm refuses empty input, marks the box, and keeps the dialog open.
 * Otherwise it stores the text in password and returns OK. Cancel returns Cancel without touching
 * password. Load moves the form to startPos, which the caller sets before showing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;



using Delimon.Win32.IO;


namespace PrilaNor._0
{
	/// <summary>
	/// Password prompt. After OK, password holds the entered text.
	/// </summary>
	public class DialogDecryption : Form
	{
        private const int CS_DROPSHADOW = 0x20000;
        private IContainer components;

        PictureBoxClass pictureBox_confirm = new PictureBoxClass();
        PictureBoxClass pictureBox_cancel = new PictureBoxClass();
        public string password;
        /// <summary>
        /// Localized message passed along when the user confirms with an empty box.
        /// </summary>
        string strEmptyPassword;
        public Point startPos;

		public DialogDecryption(Language languageLibrary)
		{
			//
			// 此為 Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
            strEmptyPassword = languageLibrary.ReadString("Setup password", true);
            label_Decrypt_Password.Text = languageLibrary.ReadString("Please enter a password", true);
            // Splits the width left over after the two buttons into three equal gaps: left, middle
            // and right. For example, with a 420-wide form and 100-wide buttons, blank = (420 -
            // 200) / 3 = 73.
            int blank = (this.Size.Width - pictureBox_confirm.Size.Width * 2) / 3;
            //ok button
            pictureBox_confirm.Location = new System.Drawing.Point(blank, this.Size.Height - pictureBox_confirm.Size.Height - 5);
            pictureBox_confirm.Click += new System.EventHandler(this.pictureBox_confirm_Click);
            pictureBox_confirm.text = languageLibrary.ReadString("Confirm", true);
            pictureBox_confirm.fontName = "Verdana";
            pictureBox_confirm.fontSize = 9;
            pictureBox_confirm.InitialImage = PrilaNor._0.Properties.Resources.button2_1;
            pictureBox_confirm.Image = PrilaNor._0.Properties.Resources.button2;
            pictureBox_confirm.type = 7;
            this.Controls.Add(pictureBox_confirm);
            //取消 button
            pictureBox_cancel.Click += new System.EventHandler(this.pictureBox_cancel_Click);
            // Placed one gap after the confirm button on the same row. In the example above that
            // is 73 + 100 + 73 = 246, which leaves 74 pixels on the right.
            pictureBox_cancel.Location = new System.Drawing.Point(pictureBox_confirm.Location.X + pictureBox_confirm.Width + blank, pictureBox_confirm.Location.Y);
            pictureBox_cancel.text = languageLibrary.ReadString("Cancel", true);
            pictureBox_cancel.fontName = "Verdana";
            pictureBox_cancel.fontSize = 9;
            pictureBox_cancel.InitialImage = PrilaNor._0.Properties.Resources.button2_1;
            pictureBox_cancel.Image = PrilaNor._0.Properties.Resources.button2;
            pictureBox_cancel.type = 7;
            this.Controls.Add(pictureBox_cancel);
		}


        private void DialogDecryption_Load(object sender, EventArgs e)
        {
            this.Location = startPos;

            this.BackColor = Color.FromArgb(39, 170, 225);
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
        /// <summary>
        /// The only check is length, so any non-empty text, even spaces, is accepted.
        /// </summary>
        private void pictureBox_confirm_Click(object sender, EventArgs e)
        {
            if (textBox_Decrypt.Text.Length == 0)
            {
                PublicLibrary.DrawRedFrame(textBox_Decrypt, strEmptyPassword);
                // None keeps a modal dialog open, so the user can type a password and try again.
                DialogResult = DialogResult.None;
            }
            else
            {
                // password is set only here, so it stays unset when the dialog is cancelled.
                password = textBox_Decrypt.Text;
                DialogResult = DialogResult.OK;
            }
        }

        private void pictureBox_cancel_Click(object sender, EventArgs e)
        {
            // Returns Cancel to the ShowDialog caller and leaves password as it was.
            DialogResult = DialogResult.Cancel;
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
            this.flowLayoutPanel_Decrypt = new System.Windows.Forms.FlowLayoutPanel();
            this.label_Decrypt_Password = new System.Windows.Forms.Label();
            this.textBox_Decrypt = new System.Windows.Forms.TextBox();
            this.flowLayoutPanel_Decrypt.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel_Decrypt
            // 
            this.flowLayoutPanel_Decrypt.Controls.Add(this.label_Decrypt_Password);
            this.flowLayoutPanel_Decrypt.Controls.Add(this.textBox_Decrypt);
            this.flowLayoutPanel_Decrypt.Location = new System.Drawing.Point(13, 12);
            this.flowLayoutPanel_Decrypt.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.flowLayoutPanel_Decrypt.Name = "flowLayoutPanel_Decrypt";
            this.flowLayoutPanel_Decrypt.Padding = new System.Windows.Forms.Padding(13, 12, 13, 12);
            this.flowLayoutPanel_Decrypt.Size = new System.Drawing.Size(392, 67);
            this.flowLayoutPanel_Decrypt.TabIndex = 10;
            // 
            // label_Decrypt_Password
            // 
            this.label_Decrypt_Password.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Decrypt_Password.Location = new System.Drawing.Point(26, 18);
            this.label_Decrypt_Password.Margin = new System.Windows.Forms.Padding(13, 6, 4, 6);
            this.label_Decrypt_Password.Name = "label_Decrypt_Password";
            this.label_Decrypt_Password.Size = new System.Drawing.Size(126, 47);
            this.label_Decrypt_Password.TabIndex = 0;
            this.label_Decrypt_Password.Text = "請輸入密碼:";
            this.label_Decrypt_Password.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBox_Decrypt
            // 
            this.textBox_Decrypt.Location = new System.Drawing.Point(160, 15);
            this.textBox_Decrypt.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBox_Decrypt.Name = "textBox_Decrypt";
            this.textBox_Decrypt.PasswordChar = '*';
            this.textBox_Decrypt.Size = new System.Drawing.Size(203, 22);
            this.textBox_Decrypt.TabIndex = 2;
            // 
            // DialogDecryption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 134);
            this.Controls.Add(this.flowLayoutPanel_Decrypt);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "DialogDecryption";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DialogDecryption";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DialogDecryption_Load);
            this.flowLayoutPanel_Decrypt.ResumeLayout(false);
            this.flowLayoutPanel_Decrypt.PerformLayout();
            this.ResumeLayout(false);
        }
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_Decrypt;
        private System.Windows.Forms.Label label_Decrypt_Password;
        private System.Windows.Forms.TextBox textBox_Decrypt;
	}
}
