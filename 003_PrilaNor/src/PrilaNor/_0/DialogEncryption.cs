/*
 * Collects a password twice in a borderless, shadowed, topmost dialog and hands the result back
 * through the public password field. The constructor localizes the labels and messages through
 * languageLibrary, then builds two custom picture-box buttons and lays them out along the bottom
 * edge. Confirm rejects an empty first entry or a mismatch by keeping the dialog open; otherwise
 * it stores the password and returns OK. The caller sets startPos before showing the dialog,
 * because Load applies it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrilaNor._0
{
    public partial class DialogEncryption : Form
    {
        private const int CS_DROPSHADOW = 0x20000;
        public string password;
        private string strWrongPW;
        private string strEmptyPassword;
        public Point startPos;

        public DialogEncryption(Language languageLibrary)
        {
            InitializeComponent();
            strWrongPW = languageLibrary.ReadString("Passwords are not the same", true);
            strEmptyPassword = languageLibrary.ReadString("Setup password", true);
            Encrypt_Label_Setup.Text = languageLibrary.ReadString("Please enter a password", true);            
            Encrypt_Label_Dcheck.Text = languageLibrary.ReadString("Confirm the password", true); 
            // Splits the leftover width into three equal gaps: left, between and right. For
            // example, with the 378-pixel borderless width and a 100-pixel button, the gap is (378
            // - 200) / 3 = 59, so Confirm sits at x 59 and Cancel at 59 + 100 + 59 = 218.
            int buttonGap = (this.Size.Width - pictureBox_confirm.Size.Width * 2) / 3; 
            // Aligns the button's bottom 5 pixels above the form's bottom edge; Cancel reuses this
            // Y.
            pictureBox_confirm.Location = new Point(buttonGap, this.Size.Height - pictureBox_confirm.Size.Height - 5);  
            pictureBox_confirm.Click += new System.EventHandler(pictureBox_confirm_Click); 
            pictureBox_confirm.text = languageLibrary.ReadString("Confirm", true); 
            pictureBox_confirm.fontName = "Verdana"; 
            pictureBox_confirm.fontSize = 9; 
            pictureBox_confirm.InitialImage = global::PrilaNor._0.Properties.Resources.button2_1; 
            pictureBox_confirm.Image = global::PrilaNor._0.Properties.Resources.button2; 
            pictureBox_confirm.type = 7; 
            this.Controls.Add(pictureBox_confirm);  
            pictureBox_cancel.Click += new System.EventHandler(pictureBox_cancel_Click); 
            pictureBox_cancel.Location = new Point(pictureBox_confirm.Location.X + pictureBox_confirm.Width + buttonGap, pictureBox_confirm.Location.Y);  
            pictureBox_cancel.text = languageLibrary.ReadString("Cancel", true); 
            pictureBox_cancel.fontName = "Verdana"; 
            pictureBox_cancel.fontSize = 9; 
            pictureBox_cancel.InitialImage = global::PrilaNor._0.Properties.Resources.button2_1; 
            pictureBox_cancel.Image = global::PrilaNor._0.Properties.Resources.button2; 
            pictureBox_cancel.type = 7; 
            this.Controls.Add(pictureBox_cancel);  
        }

        private void DialogEncryption_Load(object sender, EventArgs e)
        {          
            // If the caller never sets startPos, it keeps its default of (0,0).
            this.Location = startPos;
            this.BackColor = Color.FromArgb(39, 170, 225);
        }    
        //-------------------------------------------
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Adds the drop-shadow window class style, because the form has no border of its
                // own.
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        private void pictureBox_confirm_Click(object sender, EventArgs e)
        {
            // Only the first box is tested for emptiness. An empty confirm box is caught below as
            // a mismatch.
            if (Encrypt_TextBox_Setup.Text.Length == 0)
            {
                PublicLibrary.DrawRedFrame(Encrypt_TextBox_Setup, strEmptyPassword);
                this.DialogResult = DialogResult.None;
                return;
            }

            // 如果不一致
            if (Encrypt_TextBox_Dcheck.IsHandleCreated && Encrypt_TextBox_Setup.Text != Encrypt_TextBox_Dcheck.Text)
            {
                // 第一個Text的紅框先消失
                Encrypt_TextBox_Setup.Refresh();
                // 並且把第一個Text框的紅框塗白
                PublicLibrary.DrawWhiteFrame(Encrypt_TextBox_Setup);
                // 第二個Text的紅框出現
                PublicLibrary.DrawRedFrame(Encrypt_TextBox_Dcheck, strWrongPW);
                // Red text keeps the mismatch visible after the frame is repainted.
                Encrypt_TextBox_Dcheck.ForeColor = Color.Red;

                // None keeps the modal dialog open so the user can correct the entry.
                this.DialogResult = DialogResult.None;
                return;
            }

            // password is set before OK closes the dialog, so the caller can read it after
            // ShowDialog returns OK.
            password = Encrypt_TextBox_Setup.Text;
            // Any result other than None closes a modal form.
            this.DialogResult = DialogResult.OK;
        }

        private void pictureBox_cancel_Click(object sender, EventArgs e)
        {
            // Cancel closes the dialog and leaves password unset.
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
