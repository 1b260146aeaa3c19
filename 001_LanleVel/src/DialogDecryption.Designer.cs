namespace LanleVel
{
    partial class DialogDecryption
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

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_Decrypt;
        private System.Windows.Forms.Label label_Decrypt_Password;
        private System.Windows.Forms.TextBox textBox_Decrypt;
    }
}
