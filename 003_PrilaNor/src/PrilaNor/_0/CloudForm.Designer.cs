namespace PrilaNor._0
{
    partial class CloudForm
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CloudForm));
            this.pictureBox_info = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pictureBox_cloud = new System.Windows.Forms.PictureBox();
            this.listViewContent = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.radioButton_Same2Override = new System.Windows.Forms.RadioButton();
            this.radioButton_Same2Skip = new System.Windows.Forms.RadioButton();
            this.label_same = new System.Windows.Forms.Label();
            this.backgroundWorkerScanDirectory = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_cloud)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox_info
            // 
            this.pictureBox_info.Image = global::PrilaNor._0.Properties.Resources.frame_c2;
            this.pictureBox_info.Location = new System.Drawing.Point(165, 135);
            this.pictureBox_info.Name = "pictureBox_info";
            this.pictureBox_info.Size = new System.Drawing.Size(465, 359);
            this.pictureBox_info.TabIndex = 7;
            this.pictureBox_info.TabStop = false;
            this.pictureBox_info.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pictureBox_cloud
            // 
            this.pictureBox_cloud.Image = global::PrilaNor._0.Properties.Resources.frame_c6;
            this.pictureBox_cloud.Location = new System.Drawing.Point(10, 135);
            this.pictureBox_cloud.Name = "pictureBox_cloud";
            this.pictureBox_cloud.Size = new System.Drawing.Size(100, 100);
            this.pictureBox_cloud.TabIndex = 8;
            this.pictureBox_cloud.TabStop = false;
            this.pictureBox_cloud.Visible = false;
            // 
            // listViewContent
            // 
            this.listViewContent.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this.listViewContent.AllowDrop = true;
            this.listViewContent.CheckBoxes = true;
            this.listViewContent.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.listViewContent.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewContent.FullRowSelect = true;
            this.listViewContent.GridLines = true;
            this.listViewContent.Location = new System.Drawing.Point(226, 146);
            this.listViewContent.Name = "listViewContent";
            this.listViewContent.OwnerDraw = true;
            this.listViewContent.Size = new System.Drawing.Size(329, 297);
            this.listViewContent.TabIndex = 9;
            this.listViewContent.UseCompatibleStateImageBehavior = false;
            this.listViewContent.View = System.Windows.Forms.View.Details;
            this.listViewContent.Visible = false;
            this.listViewContent.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.listViewContent_DrawColumnHeader);
            this.listViewContent.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.listViewContent_DrawItem);
            this.listViewContent.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.listViewContent_DrawSubItem);
            this.listViewContent.ItemActivate += new System.EventHandler(this.listViewContent_ItemActivate);
            this.listViewContent.DragDrop += new System.Windows.Forms.DragEventHandler(this.listViewContent_DragDrop);
            this.listViewContent.DragEnter += new System.Windows.Forms.DragEventHandler(this.listViewContent_DragEnter);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 350;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Size";
            this.columnHeader2.Width = 80;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Type";
            this.columnHeader3.Width = 100;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Date";
            this.columnHeader4.Width = 200;
            // 
            // textBoxPath
            // 
            this.textBoxPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxPath.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxPath.Location = new System.Drawing.Point(10, 89);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.ReadOnly = true;
            this.textBoxPath.Size = new System.Drawing.Size(744, 15);
            this.textBoxPath.TabIndex = 13;
            this.textBoxPath.Visible = false;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.radioButton_Same2Override);
            this.flowLayoutPanel1.Controls.Add(this.radioButton_Same2Skip);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(12, 511);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(730, 39);
            this.flowLayoutPanel1.TabIndex = 16;
            this.flowLayoutPanel1.Visible = false;
            // 
            // radioButton_Same2Override
            // 
            this.radioButton_Same2Override.AutoSize = true;
            this.radioButton_Same2Override.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_Same2Override.Location = new System.Drawing.Point(3, 3);
            this.radioButton_Same2Override.Name = "radioButton_Same2Override";
            this.radioButton_Same2Override.Size = new System.Drawing.Size(49, 18);
            this.radioButton_Same2Override.TabIndex = 1;
            this.radioButton_Same2Override.Tag = "1";
            this.radioButton_Same2Override.Text = "覆寫";
            this.radioButton_Same2Override.UseVisualStyleBackColor = true;
            // 
            // radioButton_Same2Skip
            // 
            this.radioButton_Same2Skip.AutoSize = true;
            this.radioButton_Same2Skip.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_Same2Skip.Location = new System.Drawing.Point(58, 3);
            this.radioButton_Same2Skip.Name = "radioButton_Same2Skip";
            this.radioButton_Same2Skip.Size = new System.Drawing.Size(49, 18);
            this.radioButton_Same2Skip.TabIndex = 2;
            this.radioButton_Same2Skip.Tag = "2";
            this.radioButton_Same2Skip.Text = "略過";
            this.radioButton_Same2Skip.UseVisualStyleBackColor = true;
            // 
            // label_same
            // 
            this.label_same.AutoSize = true;
            this.label_same.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_same.Location = new System.Drawing.Point(12, 478);
            this.label_same.Name = "label_same";
            this.label_same.Size = new System.Drawing.Size(83, 16);
            this.label_same.TabIndex = 17;
            this.label_same.Text = "同檔案動作";
            this.label_same.Visible = false;
            // 
            // backgroundWorkerScanDirectory
            // 
            this.backgroundWorkerScanDirectory.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerScanDirectory_DoWork);
            this.backgroundWorkerScanDirectory.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerScanDirectory_RunWorkerCompleted);
            // 
            // CloudForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::PrilaNor._0.Properties.Resources.main_screen1;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.label_same);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.listViewContent);
            this.Controls.Add(this.pictureBox_cloud);
            this.Controls.Add(this.pictureBox_info);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CloudForm";
            this.Text = "CloudForm";
            this.Load += new System.EventHandler(this.CloudForm_Load);
            this.Shown += new System.EventHandler(this.CloudForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_cloud)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private PictureBoxClass dropbox = new PictureBoxClass();
        private PictureBoxClass upload = new PictureBoxClass();
        private PictureBoxClass download = new PictureBoxClass();
        private PictureBoxClass pictureBox_back = new PictureBoxClass();
        private PictureBoxClass pictureBox_logout = new PictureBoxClass();
        private System.Windows.Forms.PictureBox boxName = new System.Windows.Forms.PictureBox();
        private System.Windows.Forms.Timer backupTimer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.PictureBox pictureBox_info;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.PictureBox pictureBox_cloud;
        private System.Windows.Forms.ListView listViewContent;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ImageList listImage = new System.Windows.Forms.ImageList();
        private System.Windows.Forms.TextBox textBoxPath;
        private string tokenPath = System.Windows.Forms.Application.StartupPath + "\\Browser"; // 認證存放路徑
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.RadioButton radioButton_Same2Override;
        private System.Windows.Forms.RadioButton radioButton_Same2Skip;
        private System.Windows.Forms.Label label_same;
        private System.Collections.Generic.List<int> selectList = new System.Collections.Generic.List<int>();
        private System.Collections.Generic.List<string> fileList = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.List<string> folderList = new System.Collections.Generic.List<string>();
        private System.ComponentModel.BackgroundWorker backgroundWorkerScanDirectory;
    }
}
