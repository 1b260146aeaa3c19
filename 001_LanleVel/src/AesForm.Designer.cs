namespace LanleVel
{
    partial class AesForm
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AesForm));
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.treeViewPath = new System.Windows.Forms.TreeView();
            this.listViewFile = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.pictureBox_info = new System.Windows.Forms.PictureBox();
            this.textBoxFile = new System.Windows.Forms.TextBox();
            this.label_hit = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxPath
            // 
            this.textBoxPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxPath.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxPath.Location = new System.Drawing.Point(10, 114);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.ReadOnly = true;
            this.textBoxPath.Size = new System.Drawing.Size(759, 15);
            this.textBoxPath.TabIndex = 12;
            // 
            // treeViewPath
            // 
            this.treeViewPath.Location = new System.Drawing.Point(12, 453);
            this.treeViewPath.Name = "treeViewPath";
            this.treeViewPath.Size = new System.Drawing.Size(121, 97);
            this.treeViewPath.TabIndex = 11;
            this.treeViewPath.Visible = false;
            // 
            // listViewFile
            // 
            this.listViewFile.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this.listViewFile.CheckBoxes = true;
            this.listViewFile.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewFile.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewFile.FullRowSelect = true;
            this.listViewFile.GridLines = true;
            this.listViewFile.Location = new System.Drawing.Point(192, 453);
            this.listViewFile.Name = "listViewFile";
            this.listViewFile.OwnerDraw = true;
            this.listViewFile.Size = new System.Drawing.Size(103, 97);
            this.listViewFile.TabIndex = 10;
            this.listViewFile.UseCompatibleStateImageBehavior = false;
            this.listViewFile.View = System.Windows.Forms.View.Details;
            this.listViewFile.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.listViewFile_DrawColumnHeader);
            this.listViewFile.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.listViewFile_DrawSubItem);
            this.listViewFile.ItemActivate += new System.EventHandler(this.listViewFile_ItemActivate);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "File";
            this.columnHeader1.Width = 732;
            // 
            // pictureBox_info
            // 
            this.pictureBox_info.Image = global::LanleVel.Properties.Resources.frame_c5;
            this.pictureBox_info.Location = new System.Drawing.Point(10, 135);
            this.pictureBox_info.Name = "pictureBox_info";
            this.pictureBox_info.Size = new System.Drawing.Size(780, 359);
            this.pictureBox_info.TabIndex = 15;
            this.pictureBox_info.TabStop = false;
            // 
            // textBoxFile
            // 
            this.textBoxFile.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxFile.Location = new System.Drawing.Point(10, 86);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.ReadOnly = true;
            this.textBoxFile.Size = new System.Drawing.Size(756, 22);
            this.textBoxFile.TabIndex = 16;
            // 
            // label_hit
            // 
            this.label_hit.AutoSize = true;
            this.label_hit.Font = new System.Drawing.Font("Verdana", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_hit.Location = new System.Drawing.Point(247, 58);
            this.label_hit.Name = "label_hit";
            this.label_hit.Size = new System.Drawing.Size(95, 32);
            this.label_hit.TabIndex = 18;
            this.label_hit.Text = "label1";
            // 
            // AesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::LanleVel.Properties.Resources.main_screen;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.label_hit);
            this.Controls.Add(this.textBoxFile);
            this.Controls.Add(this.pictureBox_info);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.treeViewPath);
            this.Controls.Add(this.listViewFile);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SP Widget Decryption";
            this.Load += new System.EventHandler(this.AesForm_Load);
            this.Shown += new System.EventHandler(this.AesForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.TreeView treeViewPath;
        private System.Windows.Forms.ListView listViewFile;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.PictureBox pictureBox_info;
        private System.Windows.Forms.TextBox textBoxFile;
        private System.Windows.Forms.Label label_hit;
    }
}
