/*
 * Lists the explorer's selection in a details list view on a framed picture box, in a window whose
 * caption and sizing border are stripped through Win32 style calls in the constructor. Load places
 * the window, fills the rows from selectedList and starts a one-shot timer whose tick makes the
 * hidden controls visible. Dragging on the client area moves the window through the hit-test
 * rewrite in WndProc, and the Back button ends the modal loop with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PrilaNor._0
{
    /// <summary>
    /// Full-size window that lists the explorer's selection ("d+" folders and "f+" files) read
    /// only. The caller sets startPos and selectedList, hides itself during ShowDialog and takes
    /// this window's Location afterwards.
    /// </summary>
    public class SelectedListForm : Form
    {
        /// <summary>
        /// Both calls act on the window's style word; GetWindowLong returns it as int, and the
        /// constructor casts it to uint for the bit masks.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        private const int GWL_STYLE = -16;
        private const uint WS_CAPTION = 0xC00000;
        private const uint WS_THICKFRAME = 0x40000;

        private const int CS_DROPSHADOW = 0x00020000;

        public Point startPos;
        /// <summary>
        /// The explorer's own list; it is only read here.
        /// </summary>
        public List<string> selectedList;

        private Language languageBase;
        private string strFolder;
        private string strFile;
        private ImageList listImage = new ImageList();

        private IContainer components;
        private PictureBox pictureBox_info;
        private Label label_hit;
        private ListView listViewSelected;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Timer timer1;
        private PictureBoxClass pictureBox_back = new PictureBoxClass();

        public SelectedListForm(Language languageLibrary)
        {
            InitializeComponent();

            languageBase = languageLibrary;

            // Reading Handle creates the window handle here in the constructor, so the style is
            // changed before the form is ever shown; clearing both bits removes the title bar and
            // the sizing border.
            uint windowStyle = (uint)GetWindowLong(Handle, GWL_STYLE);
            windowStyle &= ~WS_CAPTION;
            windowStyle &= ~WS_THICKFRAME;
            SetWindowLong(Handle, GWL_STYLE, windowStyle);

            // Overrides the designer's 784 by 562 client size with an 800 by 600 outer size.
            Size = new Size(800, 600);
            pictureBox_info.Location = new Point(10, 135);
            pictureBox_info.Size = new Size(780, 359);
            pictureBox_info.BackColor = Color.Transparent;

            label_hit.BackColor = Color.Transparent;
            label_hit.ForeColor = Color.FromArgb(39, 170, 225);
            label_hit.Text = languageBase.ReadString("View list", true);

            strFolder = languageBase.ReadString("Folder", true);
            strFile = languageBase.ReadString("File", true);

            // The list holds one image, index 0, which fillList uses only for folder rows.
            listImage.ColorDepth = ColorDepth.Depth32Bit;
            listImage.ImageSize = new Size(16, 16);
            listImage.Images.Add(Properties.Resources.directory);
            listViewSelected.SmallImageList = listImage;
            listViewSelected.Location = new Point(10, 10);
            listViewSelected.Size = new Size(758, 335);
            listViewSelected.Columns[0].Text = languageBase.ReadString("Item", true);
            listViewSelected.Columns[1].Text = languageBase.ReadString("Type", true);
            listViewSelected.Columns[2].Text = languageBase.ReadString("Path", true);
            // Inside the picture box, the list's (10, 10) is relative to the box at (10, 135), so
            // on the form the list starts at (20, 145).
            pictureBox_info.Controls.Add(listViewSelected);

            pictureBox_back.Click += new System.EventHandler(pictureBox_back_Click);
            pictureBox_back.Location = new Point(630, 505);
            pictureBox_back.text = languageBase.ReadString("Back", true);
            pictureBox_back.fontName = "Verdana";
            pictureBox_back.fontSize = 9;
            pictureBox_back.InitialImage = Properties.Resources.button2_1;
            pictureBox_back.Image = Properties.Resources.button2;
            pictureBox_back.type = 7;
            // Hidden like the designer's controls until the first timer tick.
            pictureBox_back.Visible = false;
            this.Controls.Add(pictureBox_back);
        }

        private void SelectedListForm_Load(object sender, EventArgs e)
        {
            Location = startPos;
            // selectedList is read only here, so it must be set before ShowDialog; later changes
            // to it are not shown.
            fillList();
            // Interval is left at the Timer default of 100 ms, so the controls appear about that
            // long after Load.
            timer1.Start();
        }

        /// <summary>
        /// One row per entry in the order of selectedList: number, Folder or File, path without
        /// its "d+" or "f+" mark. An entry without a mark is shown as it is, with an empty type.
        /// </summary>
        private void fillList()
        {
            // BeginUpdate holds redraws until EndUpdate, so a long list paints once.
            listViewSelected.BeginUpdate();
            listViewSelected.Items.Clear();
            if (selectedList != null)
            {
                for (int i = 0; i < selectedList.Count; i++)
                {
                    string entry = selectedList[i];
                    string type = "";
                    string path = entry;
                    // -1 leaves the row without an icon, as for files and unmarked entries.
                    int image = -1;
                    if (entry.StartsWith("d+"))
                    {
                        type = strFolder;
                        path = entry.Substring(2);
                        image = 0;
                    }
                    else if (entry.StartsWith("f+"))
                    {
                        type = strFile;
                        path = entry.Substring(2);
                    }
                    // Example: {"d+X", "f+Y"} gives the rows 1, Folder, X with the folder icon and
                    // 2, File, Y without an icon.
                    ListViewItem item = new ListViewItem((i + 1).ToString(), image);
                    item.SubItems.Add(type);
                    item.SubItems.Add(path);
                    listViewSelected.Items.Add(item);
                }
            }
            listViewSelected.EndUpdate();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopping first makes this a one-shot tick.
            timer1.Stop();
            pictureBox_info.Visible = true;
            label_hit.Visible = true;
            listViewSelected.Visible = true;
            pictureBox_back.Visible = true;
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

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WindowHelper.WM_NCHITTEST:
                    // DefWndProc gives the default hit-test result; 1 (HTCLIENT) is turned into 2
                    // (HTCAPTION), so pressing anywhere on the client area drags the window, which
                    // has no title bar.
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
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        private void pictureBox_back_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it and makes ShowDialog
            // return OK.
            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // listImage comes from a field initializer, not from components, so it needs its
                // own Dispose.
                listImage.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedListForm));
            this.pictureBox_info = new System.Windows.Forms.PictureBox();
            this.label_hit = new System.Windows.Forms.Label();
            this.listViewSelected = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox_info
            // 
            this.pictureBox_info.Image = global::PrilaNor._0.Properties.Resources.frame_c5;
            this.pictureBox_info.Location = new System.Drawing.Point(10, 135);
            this.pictureBox_info.Name = "pictureBox_info";
            this.pictureBox_info.Size = new System.Drawing.Size(780, 359);
            this.pictureBox_info.TabIndex = 0;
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
            this.label_hit.TabIndex = 1;
            this.label_hit.Text = "label1";
            this.label_hit.Visible = false;
            // 
            // listViewSelected
            // 
            this.listViewSelected.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listViewSelected.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewSelected.FullRowSelect = true;
            this.listViewSelected.GridLines = true;
            this.listViewSelected.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewSelected.Location = new System.Drawing.Point(10, 10);
            this.listViewSelected.MultiSelect = false;
            this.listViewSelected.Name = "listViewSelected";
            this.listViewSelected.Size = new System.Drawing.Size(758, 335);
            this.listViewSelected.TabIndex = 2;
            this.listViewSelected.UseCompatibleStateImageBehavior = false;
            this.listViewSelected.View = System.Windows.Forms.View.Details;
            this.listViewSelected.Visible = false;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Item";
            this.columnHeader1.Width = 60;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Type";
            this.columnHeader2.Width = 100;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Path";
            this.columnHeader3.Width = 575;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // SelectedListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::PrilaNor._0.Properties.Resources.main_screen;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.label_hit);
            this.Controls.Add(this.pictureBox_info);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectedListForm";
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "SelectedListForm";
            this.Load += new System.EventHandler(this.SelectedListForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
