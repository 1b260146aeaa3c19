namespace PrilaNor._0
{
	partial class ExplorerFileBox {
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

		#region 元件設計工具產生的程式碼

		/// <summary>
		/// 此為設計工具支援所需的方法 - 請勿使用程式碼
		/// 編輯器修改這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{
            this.treeViewComputer = new System.Windows.Forms.TreeView();
            this.listViewContent = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.listViewDevice = new System.Windows.Forms.ListView();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // treeViewComputer
            // 
            this.treeViewComputer.CheckBoxes = true;
            this.treeViewComputer.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeViewComputer.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewComputer.Location = new System.Drawing.Point(12, 12);
            this.treeViewComputer.Name = "treeViewComputer";
            this.treeViewComputer.Size = new System.Drawing.Size(260, 297);
            this.treeViewComputer.TabIndex = 4;
            this.treeViewComputer.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewComputer_AfterLabelEdit);
            this.treeViewComputer.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewComputer_BeforeCheck);
            this.treeViewComputer.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewComputer_AfterCheck);
            this.treeViewComputer.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewComputer_BeforeCollapse);
            this.treeViewComputer.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewComputer_BeforeExpand);
            this.treeViewComputer.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeViewComputer_AfterExpand);
            this.treeViewComputer.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeViewComputer_DrawNode);
            this.treeViewComputer.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewComputer_AfterSelect);
            // 
            // listViewContent
            // 
            this.listViewContent.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this.listViewContent.CheckBoxes = true;
            this.listViewContent.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.listViewContent.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewContent.GridLines = true;
            this.listViewContent.Location = new System.Drawing.Point(278, 12);
            this.listViewContent.Name = "listViewContent";
            this.listViewContent.Size = new System.Drawing.Size(329, 297);
            this.listViewContent.TabIndex = 5;
            this.listViewContent.UseCompatibleStateImageBehavior = false;
            this.listViewContent.View = System.Windows.Forms.View.Details;
            this.listViewContent.Visible = false;
            this.listViewContent.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewContent_ItemChecked);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 200;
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
            // listViewDevice
            // 
            this.listViewDevice.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this.listViewDevice.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader9,
            this.columnHeader10,
            this.columnHeader11});
            this.listViewDevice.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewDevice.GridLines = true;
            this.listViewDevice.Location = new System.Drawing.Point(613, 11);
            this.listViewDevice.Name = "listViewDevice";
            this.listViewDevice.Size = new System.Drawing.Size(290, 297);
            this.listViewDevice.TabIndex = 6;
            this.listViewDevice.UseCompatibleStateImageBehavior = false;
            this.listViewDevice.View = System.Windows.Forms.View.Details;
            this.listViewDevice.Visible = false;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "";
            this.columnHeader9.Width = 33;
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "Total space";
            this.columnHeader10.Width = 95;
            // 
            // columnHeader11
            // 
            this.columnHeader11.Text = "Space Available";
            this.columnHeader11.Width = 137;
            // 
            // ExplorerFileBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(925, 320);
            this.ControlBox = false;
            this.Controls.Add(this.listViewDevice);
            this.Controls.Add(this.listViewContent);
            this.Controls.Add(this.treeViewComputer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ExplorerFileBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ExplorerFileBox";
            this.Load += new System.EventHandler(this.ExplorerFileBox_Load);
            this.Shown += new System.EventHandler(this.ExplorerFileBox_Shown);
            this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TreeView treeViewComputer;
		private System.Windows.Forms.ListView listViewContent;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ListView listViewDevice;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		private System.Windows.Forms.ColumnHeader columnHeader11;
	}
}
