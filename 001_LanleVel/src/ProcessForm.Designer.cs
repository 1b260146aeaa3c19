namespace LanleVel
{
    partial class ProcessForm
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
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessForm));
            this.buttonAction = new System.Windows.Forms.Button();
            this.backgroundWorkerDecrypt = new System.ComponentModel.BackgroundWorker();
            this.listViewErrorList = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.pictureBox_info = new System.Windows.Forms.PictureBox();
            this.textBoxFile = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonAction
            // 
            this.buttonAction.Location = new System.Drawing.Point(827, 465);
            this.buttonAction.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonAction.Name = "buttonAction";
            this.buttonAction.Size = new System.Drawing.Size(191, 50);
            this.buttonAction.TabIndex = 7;
            this.buttonAction.Text = "Cancel";
            this.buttonAction.UseVisualStyleBackColor = true;
            this.buttonAction.Click += new System.EventHandler(this.buttonAction_Click);
            // 
            // backgroundWorkerDecrypt
            // 
            this.backgroundWorkerDecrypt.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDecrypt_DoWork);
            this.backgroundWorkerDecrypt.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDecrypt_RunWorkerCompleted);
            // 
            // listViewErrorList
            // 
            this.listViewErrorList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listViewErrorList.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewErrorList.GridLines = true;
            this.listViewErrorList.Location = new System.Drawing.Point(14, 12);
            this.listViewErrorList.Name = "listViewErrorList";
            this.listViewErrorList.Size = new System.Drawing.Size(758, 69);
            this.listViewErrorList.TabIndex = 9;
            this.listViewErrorList.UseCompatibleStateImageBehavior = false;
            this.listViewErrorList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Item";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "File";
            this.columnHeader2.Width = 504;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Error";
            this.columnHeader3.Width = 174;
            // 
            // pictureBox_info
            // 
            this.pictureBox_info.Image = global::LanleVel.Properties.Resources.frame_c5;
            this.pictureBox_info.Location = new System.Drawing.Point(10, 135);
            this.pictureBox_info.Name = "pictureBox_info";
            this.pictureBox_info.Size = new System.Drawing.Size(780, 359);
            this.pictureBox_info.TabIndex = 10;
            this.pictureBox_info.TabStop = false;
            // 
            // textBoxFile
            // 
            this.textBoxFile.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxFile.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxFile.Location = new System.Drawing.Point(21, 475);
            this.textBoxFile.Multiline = true;
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.ReadOnly = true;
            this.textBoxFile.Size = new System.Drawing.Size(758, 35);
            this.textBoxFile.TabIndex = 11;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(21, 516);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(758, 23);
            this.progressBar1.TabIndex = 12;
            // 
            // ProcessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::LanleVel.Properties.Resources.main_screen;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.textBoxFile);
            this.Controls.Add(this.pictureBox_info);
            this.Controls.Add(this.listViewErrorList);
            this.Controls.Add(this.buttonAction);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProcessForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ProcessForm";
            this.Load += new System.EventHandler(this.ProcessForm_Load);
            this.Shown += new System.EventHandler(this.ProcessForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button buttonAction;
        private System.ComponentModel.BackgroundWorker backgroundWorkerDecrypt;
        private System.Windows.Forms.ListView listViewErrorList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.PictureBox pictureBox_info;
        private System.Windows.Forms.TextBox textBoxFile;
        private System.Windows.Forms.ProgressBar progressBar1;
    }
}
