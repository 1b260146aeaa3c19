/*
 * Collects a password in a borderless, topmost dialog and reports the outcome through
 * DialogResult. The constructor fetches localized strings and places two custom image buttons
 * along the bottom edge. Confirm with an empty box keeps the dialog open and flags the box with a
 * red frame and a balloon tip. Confirm with text closes with OK, and cancel closes with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanleVel
{
    public partial class DialogDecryption : Form
    {
        private PictureBoxClass pictureBox_confirm = new PictureBoxClass();
        private PictureBoxClass pictureBox_cancel = new PictureBoxClass();

        public string password;
        /// <summary>
        /// Note shown in the balloon tip when confirm is pressed while the text box is empty.
        /// </summary>
        private string strEmptyPassword;

        public Point startPos;

        /// <summary>
        /// Borderless, topmost password prompt. After OK, password holds the entered text. The
        /// caller sets startPos before ShowDialog, and it is applied on Load.
        /// </summary>
        public DialogDecryption(Language languageLibrary)
        {
            InitializeComponent();

            this.strEmptyPassword = languageLibrary.ReadString("Setup password", true);

            this.label_Decrypt_Password.Text = languageLibrary.ReadString("Please enter a password", true);

            // Splits the spare width into three equal gaps: left margin, between the buttons, and
            // right margin. The button width read here is the control's size at construction,
            // because PictureBoxClass only resizes itself to its image when it paints. For
            // example, with 100-pixel buttons on a 420-pixel form, the gap is (420 - 200) / 3 =
            // 73, so the buttons start at x = 73 and x = 246.
            int buttonGap = (this.Size.Width - pictureBox_confirm.Size.Width * 2) / 3;

            // Bottom-aligns the confirm button 5 pixels above the form's lower edge; the cancel
            // button reuses this Y.
            this.pictureBox_confirm.Location = new Point(buttonGap, this.Size.Height - pictureBox_confirm.Size.Height - 5);
            this.pictureBox_confirm.Click += new EventHandler(this.pictureBox_confirm_Click);
            this.pictureBox_confirm.text = languageLibrary.ReadString("Confirm", true);
            this.pictureBox_confirm.fontName = "Verdana";
            this.pictureBox_confirm.fontSize = 9;
            // PictureBoxClass paints InitialImage while the pointer is outside and Image while it
            // hovers, so both must be set.
            this.pictureBox_confirm.InitialImage = LanleVel.Properties.Resources.button2_1;
            this.pictureBox_confirm.Image = LanleVel.Properties.Resources.button2;
            this.Controls.Add(this.pictureBox_confirm);

            this.pictureBox_cancel.Click += new EventHandler(this.pictureBox_cancel_Click);
            this.pictureBox_cancel.Location = new Point(this.pictureBox_confirm.Location.X + this.pictureBox_confirm.Width + buttonGap, this.pictureBox_confirm.Location.Y);
            this.pictureBox_cancel.text = languageLibrary.ReadString("Cancel", true);
            this.pictureBox_cancel.fontName = "Verdana";
            this.pictureBox_cancel.fontSize = 9;
            this.pictureBox_cancel.InitialImage = LanleVel.Properties.Resources.button2_1;
            this.pictureBox_cancel.Image = LanleVel.Properties.Resources.button2;
            this.Controls.Add(this.pictureBox_cancel);
        }

        private void DialogDecryption_Load(object sender, EventArgs e)
        {
            // Applied on Load rather than in the constructor, because the caller sets startPos
            // only after construction.
            this.Location = startPos;

            // Same colour as PictureBoxClass.bMoveOut, so the form background matches the button
            // palette.
            this.BackColor = Color.FromArgb(39, 170, 225);
        }

        /// <summary>
        /// Adds a drop-shadow class style, read when the window handle is created, to give the
        /// borderless window an edge.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                const int CS_DROPSHADOW = 0x00020000;
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        private void pictureBox_confirm_Click(object sender, EventArgs e)
        {
            // DialogResult.None keeps the modal dialog open so the user can retry.
            if (this.textBox_Decrypt.Text.Length == 0)
            {
                DrawRedFrame(this.textBox_Decrypt, this.strEmptyPassword);

                this.DialogResult = DialogResult.None;
            }
            else
            {
                this.password = this.textBox_Decrypt.Text;

                // Setting DialogResult on a modal form closes it; the picture boxes are not
                // buttons, so this is the only path to OK.
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Draws on the parent's surface in the parent's coordinates, so the frame is not part of
        /// the parent's own painting and is lost when the parent repaints. The balloon shows just
        /// below the control for 4000 ms, and SetToolTip also attaches the note to hovering.
        /// </summary>
        public void DrawRedFrame(Control control, string note)
        {
            Graphics g = control.Parent.CreateGraphics();    
            Pen myPen = new Pen(Color.Red, 4);

            g.DrawRectangle(myPen, new Rectangle(control.Location, control.Size));
            myPen.Dispose();

            ToolTip toolTip = new ToolTip();
            toolTip.IsBalloon = true;
            toolTip.SetToolTip(control, note);
            toolTip.Show(note, control, 10, control.Height, 4000);
        }

        private void pictureBox_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
