namespace PrilaNor._0
{
    partial class DialogEncryption
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PictureBoxClass pictureBox_confirm = new PictureBoxClass();
        private PictureBoxClass pictureBox_cancel = new PictureBoxClass();

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 元件設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel_Encrypt = new System.Windows.Forms.FlowLayoutPanel();
            this.Encrypt_Label_Setup = new System.Windows.Forms.Label();
            this.Encrypt_TextBox_Setup = new System.Windows.Forms.TextBox();
            this.Encrypt_flowLayoutPanel_Dcheck = new System.Windows.Forms.FlowLayoutPanel();
            this.Encrypt_Label_Dcheck = new System.Windows.Forms.Label();
            this.Encrypt_TextBox_Dcheck = new System.Windows.Forms.TextBox();
            this.flowLayoutPanel_Encrypt.SuspendLayout();
            this.Encrypt_flowLayoutPanel_Dcheck.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel_Encrypt
            // 
            this.flowLayoutPanel_Encrypt.Controls.Add(this.Encrypt_Label_Setup);
            this.flowLayoutPanel_Encrypt.Controls.Add(this.Encrypt_TextBox_Setup);
            this.flowLayoutPanel_Encrypt.Controls.Add(this.Encrypt_flowLayoutPanel_Dcheck);
            this.flowLayoutPanel_Encrypt.Location = new System.Drawing.Point(12, 12);
            this.flowLayoutPanel_Encrypt.Name = "flowLayoutPanel_Encrypt";
            this.flowLayoutPanel_Encrypt.Padding = new System.Windows.Forms.Padding(10);
            this.flowLayoutPanel_Encrypt.Size = new System.Drawing.Size(355, 123);
            this.flowLayoutPanel_Encrypt.TabIndex = 4;
            // 
            // Encrypt_Label_Setup
            // 
            this.Encrypt_Label_Setup.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Encrypt_Label_Setup.Location = new System.Drawing.Point(20, 15);
            this.Encrypt_Label_Setup.Margin = new System.Windows.Forms.Padding(10, 5, 3, 5);
            this.Encrypt_Label_Setup.Name = "Encrypt_Label_Setup";
            this.Encrypt_Label_Setup.Size = new System.Drawing.Size(128, 40);
            this.Encrypt_Label_Setup.TabIndex = 0;
            this.Encrypt_Label_Setup.Text = "請輸入密碼:";
            this.Encrypt_Label_Setup.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // Encrypt_TextBox_Setup
            // 
            this.Encrypt_TextBox_Setup.Location = new System.Drawing.Point(154, 13);
            this.Encrypt_TextBox_Setup.Name = "Encrypt_TextBox_Setup";
            this.Encrypt_TextBox_Setup.PasswordChar = '*';
            this.Encrypt_TextBox_Setup.Size = new System.Drawing.Size(153, 22);
            this.Encrypt_TextBox_Setup.TabIndex = 2;
            // 
            // Encrypt_flowLayoutPanel_Dcheck
            // 
            this.Encrypt_flowLayoutPanel_Dcheck.Controls.Add(this.Encrypt_Label_Dcheck);
            this.Encrypt_flowLayoutPanel_Dcheck.Controls.Add(this.Encrypt_TextBox_Dcheck);
            this.Encrypt_flowLayoutPanel_Dcheck.Location = new System.Drawing.Point(10, 60);
            this.Encrypt_flowLayoutPanel_Dcheck.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.Encrypt_flowLayoutPanel_Dcheck.Name = "Encrypt_flowLayoutPanel_Dcheck";
            this.Encrypt_flowLayoutPanel_Dcheck.Size = new System.Drawing.Size(331, 45);
            this.Encrypt_flowLayoutPanel_Dcheck.TabIndex = 3;
            // 
            // Encrypt_Label_Dcheck
            // 
            this.Encrypt_Label_Dcheck.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Encrypt_Label_Dcheck.Location = new System.Drawing.Point(10, 5);
            this.Encrypt_Label_Dcheck.Margin = new System.Windows.Forms.Padding(10, 5, 3, 5);
            this.Encrypt_Label_Dcheck.Name = "Encrypt_Label_Dcheck";
            this.Encrypt_Label_Dcheck.Size = new System.Drawing.Size(128, 40);
            this.Encrypt_Label_Dcheck.TabIndex = 3;
            this.Encrypt_Label_Dcheck.Text = "再確認密碼:";
            this.Encrypt_Label_Dcheck.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // Encrypt_TextBox_Dcheck
            // 
            this.Encrypt_TextBox_Dcheck.Location = new System.Drawing.Point(144, 3);
            this.Encrypt_TextBox_Dcheck.Name = "Encrypt_TextBox_Dcheck";
            this.Encrypt_TextBox_Dcheck.PasswordChar = '*';
            this.Encrypt_TextBox_Dcheck.Size = new System.Drawing.Size(153, 22);
            this.Encrypt_TextBox_Dcheck.TabIndex = 4;
            // 
            // DialogEncryption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(378, 185);
            this.Controls.Add(this.flowLayoutPanel_Encrypt);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "DialogEncryption";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DialogEncryption";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DialogEncryption_Load);
            this.flowLayoutPanel_Encrypt.ResumeLayout(false);
            this.flowLayoutPanel_Encrypt.PerformLayout();
            this.Encrypt_flowLayoutPanel_Dcheck.ResumeLayout(false);
            this.Encrypt_flowLayoutPanel_Dcheck.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_Encrypt;
        private System.Windows.Forms.Label Encrypt_Label_Setup;
        private System.Windows.Forms.TextBox Encrypt_TextBox_Setup;
        private System.Windows.Forms.FlowLayoutPanel Encrypt_flowLayoutPanel_Dcheck;
        private System.Windows.Forms.Label Encrypt_Label_Dcheck;
        private System.Windows.Forms.TextBox Encrypt_TextBox_Dcheck;
    }
}
