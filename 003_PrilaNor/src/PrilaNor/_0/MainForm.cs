/*
 * Runs the borderless main window: it strips the caption and sizing frame, adds a drop shadow,
 * lets the client area drag the window, and builds five function buttons that each open a modal
 * child form sharing one Language and one TaskQueue. On startup a "Data reading" dialog is shown,
 * then a one-shot timer reveals the buttons, calls the queue's OTBdeviceCheck and paints the
 * last-backup panel from an INI file. Tasks arrive as the first command-line argument or through
 * WM_COPYDATA. The queue reports a backup through backupEvent, which defers a ProcessForm dialog
 * to a second one-shot timer. Hiding moves the window to the tray icon, and a custom window
 * message brings it back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

using AppLimit.CloudComputing.SharpBox;

namespace PrilaNor._0
{
	public class MainForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// Holds the selected language; its language value also picks the button font size, 9 for
		/// value 3 and 11 otherwise.
		/// </summary>
		private Language languageBase = new Language();
		/// <summary>
		/// The same queue instance is handed to every child form, so tasks added or removed there
		/// are seen here.
		/// </summary>
		private TaskQueue taskQueue = new TaskQueue();
		private string appRootPath;
        private PictureBoxClass hidden = new PictureBoxClass();
        private PictureBoxClass close = new PictureBoxClass();
		private PictureBoxClass setting = new PictureBoxClass();
		private PictureBoxClass backup = new PictureBoxClass();
		private PictureBoxClass encryption = new PictureBoxClass();
		private PictureBoxClass favorite = new PictureBoxClass();
		private PictureBoxClass cloud = new PictureBoxClass();
		private System.Windows.Forms.PictureBox info = new System.Windows.Forms.PictureBox();
		/// <summary>
		/// Carries the task name from backupEvent to backupTimer_Tick, which builds the task file
		/// path from it.
		/// </summary>
		private string backupTaskName;
		private object thisLock = new Object();
		/// <summary>
		/// Set once in the constructor from checkTaskContent and never rechecked; backup_Click
		/// refuses to open its form while it is false.
		/// </summary>
		private bool taskFlag;
		/// <summary>
		/// One-shot timer that opens the progress dialog after backupEvent is called.
		/// </summary>
		private System.Windows.Forms.Timer backupTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Matches the Win32 COPYDATASTRUCT layout; lpData is marshaled as an ANSI null-terminated
		/// string, so WM_COPYDATA senders must pass text in that form.
		/// </summary>
		public struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpData;
		}
		/// <summary>
		/// Index that GetWindowLong/SetWindowLong use to read and write the window style bits.
		/// </summary>
		private const int GWL_STYLE = -16;

		//window title setting Caption Bottom
		private const uint WS_CAPTION = 0xC00000;

		//Enable window drag size
		private const uint WS_THICKFRAME = 0x00040000;

		//shadow setting form
		private const int CS_DROPSHADOW = 0x20000;
		/// <summary>
		/// Returns the style as a signed int; the constructor casts it to uint before masking.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
		[DllImport("user32.dll")]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
		private System.Windows.Forms.NotifyIcon notifyIconActive;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.PictureBox pictureBox_info;
		private System.Windows.Forms.TextBox textBox_target;
		private System.Windows.Forms.TextBox textBox_name;
		/// <summary>
		/// Exists only from MainForm_Shown until the first timer1 tick, which disposes it and sets
		/// it to null.
		/// </summary>
		private DialogForm scanForm;
		private IContainer components;

		/// <summary>
		/// Only the first argument is queued; any further arguments are ignored.
		/// </summary>
		public MainForm(string[] _args)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (_args.Length > 0) {
				taskQueue.taskPool.Add(_args[0]);
			}
			
			// This static switch turns off WinForms' cross-thread access check for every control
			// in the process, not only this form.
			MainForm.CheckForIllegalCrossThreadCalls = false;

			appRootPath = Application.StartupPath;

			//remove window caption and sizing frame
			uint originalStyle = (uint)GetWindowLong(this.Handle, GWL_STYLE);
			// Clearing both bits leaves a window with no title bar or resize border; dragging is
			// then supplied by WndProc.
			originalStyle = originalStyle & ~(WS_CAPTION) & ~(WS_THICKFRAME);
			SetWindowLong(this.Handle, GWL_STYLE, originalStyle);
			
			
			PublicLibrary.RegisterFile();
			
			// Overrides the designer's 784x562 client size with an 800x600 outer size.
			this.Size = new System.Drawing.Size(800, 600);
			
			this.pictureBox_info.Location = new System.Drawing.Point(330,135);
			this.pictureBox_info.Size = new System.Drawing.Size(442,406);
			
			languageBase.selectLanguage();
			languageBase.initialContent();
			
			this.notifyIconActive.Visible = false;

			info.Location = new System.Drawing.Point(10,10);
			info.Size = new Size(420,220);
			// Adding the text boxes to info moves them out of the form's own Controls, so their
			// locations from here on are relative to info.
			info.Controls.Add(this.textBox_name);
			info.Controls.Add(this.textBox_target);
			pictureBox_info.Controls.Add(info);
			this.pictureBox_info.BackColor = Color.Transparent;

			hidden.Click += new EventHandler(hidden_Click);
			hidden.Location = new System.Drawing.Point(740,5);
			hidden.Size = new Size(20,20);
			hidden.type = 1;
			hidden.InitialImage = global::PrilaNor._0.Properties.Resources.hidden;
			hidden.Image = global::PrilaNor._0.Properties.Resources.hidden_1;
			this.Controls.Add(hidden);		
			
			close.Click += new EventHandler(close_Click);
			close.Location = new System.Drawing.Point(770,5);
			close.Size = new Size(20,20);
			close.type = 1;
			close.InitialImage = global::PrilaNor._0.Properties.Resources.close;
			close.Image = global::PrilaNor._0.Properties.Resources.close_1;
			this.Controls.Add(close);
			
			backup.Click += new EventHandler(backup_Click);
			backup.Location = new System.Drawing.Point(60,130);
			backup.Size = new System.Drawing.Size(260,80);
			backup.Image = global::PrilaNor._0.Properties.Resources.func_backup;
			backup.text = languageBase.ReadString("Project backup",true);
			backup.fontName = "Verdana";
			if (languageBase.language == 3) {
				backup.fontSize = 9;
			} else {
				backup.fontSize = 11;
			}
			backup.type = 4;
			// The five function buttons stay hidden until the first timer1 tick, while the "Data
			// reading" dialog is up.
			backup.Visible = false;
			this.Controls.Add(backup);
			
			encryption.Click += new EventHandler(encryption_Click);
			encryption.Location = new System.Drawing.Point(60,210);
			encryption.Size = new System.Drawing.Size(260,80);
			encryption.Image = global::PrilaNor._0.Properties.Resources.func_encryption;
			encryption.text = languageBase.ReadString("Data encryption",true);
			encryption.fontName = "Verdana";
			if (languageBase.language == 3) {
				encryption.fontSize = 9;
			} else {
				encryption.fontSize = 11;
			}
			encryption.type = 4;
			encryption.Visible = false;
			this.Controls.Add(encryption);			

			favorite.Click += new EventHandler(favorite_Click);
			favorite.Location = new System.Drawing.Point(60,290);
			favorite.Size = new System.Drawing.Size(260,80);
			favorite.Image = global::PrilaNor._0.Properties.Resources.func_favorite;
			favorite.text = languageBase.ReadString("My Favorite backup",true);
			favorite.fontName = "Verdana";
			if (languageBase.language == 3) {
				favorite.fontSize = 9;
			} else {
				favorite.fontSize = 11;
			}
			favorite.type = 4;
			favorite.Visible = false;
			this.Controls.Add(favorite);

			cloud.Click += new EventHandler(cloud_Click);
			cloud.Location = new System.Drawing.Point(60,370);
			cloud.Size = new System.Drawing.Size(260,80);
			cloud.Image = global::PrilaNor._0.Properties.Resources.func_cloud;
			cloud.text = languageBase.ReadString("Cloud Data",true);
			cloud.fontName = "Verdana";
			if (languageBase.language == 3) {
				cloud.fontSize = 9;
			} else {
				cloud.fontSize = 11;
			}
			cloud.type = 4;
			cloud.Visible = false;
			this.Controls.Add(cloud);
						
			setting.Click += new EventHandler(setting_Click);
			setting.Location = new System.Drawing.Point(60,450);
			setting.Size = new System.Drawing.Size(260,80);
			setting.Image = global::PrilaNor._0.Properties.Resources.func_setup;
			setting.text = languageBase.ReadString("Setup",true);
			setting.fontName = "Verdana";
			if (languageBase.language == 3) {
				setting.fontSize = 9;
			} else {
				setting.fontSize = 11;
			}
			setting.type = 4;
			setting.Visible = false;
			this.Controls.Add(setting);

			PublicLibrary.buildWidgetFolder();
			
			// initial task 
			taskFlag = taskQueue.checkTaskContent();

			// The tick stops the timer first, so each backupEvent call yields at most one dialog
			// per start.
			backupTimer.Interval = 100;
			backupTimer.Tick += new EventHandler(backupTimer_Tick);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.notifyIconActive = new System.Windows.Forms.NotifyIcon(this.components);
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.pictureBox_info = new System.Windows.Forms.PictureBox();
			this.textBox_target = new System.Windows.Forms.TextBox();
			this.textBox_name = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).BeginInit();
			this.SuspendLayout();
			// 
			// notifyIconActive
			// 
			this.notifyIconActive.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconActive.Icon")));
			this.notifyIconActive.Text = "SP Widget 3.0";
			this.notifyIconActive.Visible = true;
			this.notifyIconActive.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIconActive_MouseClick);
			// 
			// timer1
			// 
			this.timer1.Interval = 50;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// pictureBox_info
			// 
			this.pictureBox_info.Image = global::PrilaNor._0.Properties.Resources.frame_c1;
			this.pictureBox_info.Location = new System.Drawing.Point(330, 135);
			this.pictureBox_info.Name = "pictureBox_info";
			this.pictureBox_info.Size = new System.Drawing.Size(442, 406);
			this.pictureBox_info.TabIndex = 0;
			this.pictureBox_info.TabStop = false;
			this.pictureBox_info.Visible = false;
			// 
			// textBox_target
			// 
			this.textBox_target.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBox_target.Location = new System.Drawing.Point(12, 135);
			this.textBox_target.Name = "textBox_target";
			this.textBox_target.ReadOnly = true;
			this.textBox_target.Size = new System.Drawing.Size(100, 22);
			this.textBox_target.TabIndex = 10;
			this.textBox_target.Visible = false;
			// 
			// textBox_name
			// 
			this.textBox_name.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBox_name.Location = new System.Drawing.Point(12, 163);
			this.textBox_name.Name = "textBox_name";
			this.textBox_name.ReadOnly = true;
			this.textBox_name.Size = new System.Drawing.Size(100, 22);
			this.textBox_name.TabIndex = 11;
			this.textBox_name.Visible = false;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::PrilaNor._0.Properties.Resources.main_screen;
			this.ClientSize = new System.Drawing.Size(784, 562);
			this.Controls.Add(this.textBox_name);
			this.Controls.Add(this.textBox_target);
			this.Controls.Add(this.pictureBox_info);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SP Widget";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Shown += new System.EventHandler(this.MainForm_Shown);
			this.VisibleChanged += new System.EventHandler(this.MainForm_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_info)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void MainForm_Load(object sender, System.EventArgs e){


		}

		/// <summary>
		/// Runs once the form is first displayed, so the dialog can be centered on the form's real
		/// position.
		/// </summary>
		private void MainForm_Shown(object sender, System.EventArgs e)
		{
			scanForm = new DialogForm();
			// Centers the dialog over this form; for an 800-wide form and a 300-wide dialog, X is
			// this.Location.X + 250.
			scanForm.startPos = new Point(this.Location.X + (this.Size.Width - scanForm.Size.Width)/2,this.Location.Y + (this.Size.Height - scanForm.Height)/2);
			scanForm.displayStr = languageBase.ReadString("Data reading",true);
			scanForm.Show();
			// Lets the dialog paint before timer1 starts the slower startup work.
			Application.DoEvents();

			timer1.Start();

			// The queue can call back into this form only from here on.
			taskQueue.backupEvent = new backupProcessFunction(backupEvent);
		}

        /// <summary>
        /// Read by WinForms when the window handle is created, so the drop-shadow class style
        /// applies from the start.
        /// </summary>
        protected override CreateParams CreateParams{
            get{
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

		protected override void WndProc(ref Message m) {
            switch (m.Msg) {
                // WM_NCHITTEST: the default hit-test runs first; a result of HTCLIENT (1) is
                // rewritten to HTCAPTION (2), so a press anywhere in the client area drags the
                // window as if on a title bar, and base.WndProc is skipped for that case.
                case 0x0084:       
                    //let the client area drag the window
                    base.DefWndProc(ref m);
                    if ((int)m.Result == 0x01) {
                        m.Result = (IntPtr)0x02;
                        return;
                    }
                    base.WndProc(ref m);
                    break;
				// Application-defined message; it restores the window only while it is minimized
				// to the tray, which is when the notify icon is visible.
				case 0xfffe:
					if (notifyIconActive.Visible)
					{
						this.Show();
						this.WindowState = FormWindowState.Normal;
						this.Show();
						notifyIconActive.Visible = false;
					}
					break;
				case 0x4A:  //WM_COPYDATA
					COPYDATASTRUCT cds = (COPYDATASTRUCT) m.GetLParam(typeof(COPYDATASTRUCT));
					// Queues the text sent by another window through WM_COPYDATA.
					taskQueue.addTask(cds.lpData);
					break;
				default:
					base.WndProc(ref m);  //The passed "m" will be processed in the base class
					break;
            }
		}

		/// <summary>
		/// One-shot: the timer is stopped at once so the startup work below runs a single time.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Stop();
			backup.Visible = true;
			encryption.Visible = true;
			favorite.Visible = true;
			cloud.Visible = true;
			setting.Visible = true;
			pictureBox_info.Visible = true;
			Application.DoEvents();
			
			// OTB function, auto backup to local device when plugin the external device.
			taskQueue.OTBdeviceCheck();
			
			drawLastbackupInfo();

			// The "Data reading" dialog is closed only after the device check and panel drawing
			// finish.
			scanForm.Dispose();
			scanForm = null;
			// Clearing the active control keeps focus off the read-only text boxes so none shows a
			// caret or selection.
			this.ActiveControl = null;
		}

		private void hidden_Click(object sender, EventArgs e)
		{
			// Hiding and showing the tray icon together is what the 0xfffe message and the icon
			// click rely on to restore the window.
			this.Hide();
			this.notifyIconActive.Visible = true;
		}

		private void notifyIconActive_MouseClick(object sender, MouseEventArgs e)
		{
			this.WindowState = FormWindowState.Normal;		
			this.Show();
			this.notifyIconActive.Visible = false;
		}
		
		private void close_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Shows Setup in the window's place: the main form hides, the modal child opens at the
		/// same spot, and afterwards the main form moves to wherever the child was left. The queue
		/// callback is pointed back at this form and the last-backup panel is redrawn, since the
		/// child form shared the same queue.
		/// </summary>
		private void setting_Click(object sender, System.EventArgs e)
		{
            SettingForm otherForm = new SettingForm(languageBase,taskQueue);
            otherForm.startPos = this.Location;
			this.Visible = false;
            otherForm.ShowDialog();
            this.Visible = true;
            this.Location = otherForm.Location;
            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
			drawLastbackupInfo();
			this.ActiveControl = null;
		}
		
		private void backup_Click(object sender, System.EventArgs e)
		{
			// Uses the flag computed at construction; a failed check there blocks this button for
			// the rest of the run.
			if (taskFlag){
	            TaskBackupForm otherForm = new TaskBackupForm(languageBase,taskQueue);
	            otherForm.startPos = this.Location;
				this.Visible = false;
	            otherForm.ShowDialog();
	            this.Visible = true;
	            this.Location = otherForm.Location;
	            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
				drawLastbackupInfo();
				this.ActiveControl = null;
			}else{
				MessageBox.Show(languageBase.ReadString("Fail to start scheduled tasks",true));
			}
		}
		
		private void encryption_Click(object sender, System.EventArgs e)
		{
            // Same hide, show modal, follow location, reattach callback and redraw sequence as
            // setting_Click.
            EncryptionForm otherForm = new EncryptionForm(languageBase,taskQueue);
            otherForm.startPos = this.Location;
			this.Visible = false;
            otherForm.ShowDialog();
            this.Visible = true;
            this.Location = otherForm.Location;
            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
			drawLastbackupInfo();
			this.ActiveControl = null;
		}
		
		private void favorite_Click(object sender, System.EventArgs e)
		{
            // Same hide, show modal, follow location, reattach callback and redraw sequence as
            // setting_Click.
            FavorityForm otherForm = new FavorityForm(languageBase,taskQueue);
            otherForm.startPos = this.Location;
			this.Visible = false;
            otherForm.ShowDialog();
            this.Visible = true;
            this.Location = otherForm.Location;
            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
			drawLastbackupInfo();
			this.ActiveControl = null;
		}

		private void cloud_Click(object sender, System.EventArgs e)
		{
            // Same hide, show modal, follow location, reattach callback and redraw sequence as
            // setting_Click.
            CloudForm otherForm = new CloudForm(languageBase,taskQueue);
            otherForm.startPos = this.Location;
			this.Visible = false;
            otherForm.ShowDialog();
            this.Visible = true;
            this.Location = otherForm.Location;
            taskQueue.backupEvent = new backupProcessFunction(backupEvent);
			drawLastbackupInfo();
			this.ActiveControl = null;
		}
		
		private void MainForm_VisibleChanged(object sender, System.EventArgs e)
		{
			// Every time the form becomes visible, including after each child form closes, the
			// language is reselected and all five button labels and font sizes are rebuilt and
			// repainted.
			if (this.Visible) {
				languageBase.selectLanguage();
				backup.text = languageBase.ReadString("Project backup",true);
				if (languageBase.language == 3) {
					backup.fontSize = 9;
				} else {
					backup.fontSize = 11;
				}
				backup.Refresh();
				encryption.text = languageBase.ReadString("Data encryption",true);
				if (languageBase.language == 3) {
					encryption.fontSize = 9;
				} else {
					encryption.fontSize = 11;
				}
				encryption.Refresh();
				favorite.text = languageBase.ReadString("My Favorite backup",true);
				if (languageBase.language == 3) {
					favorite.fontSize = 9;
				} else {
					favorite.fontSize = 11;
				}
				favorite.Refresh();
				cloud.text = languageBase.ReadString("Cloud Data",true);
				if (languageBase.language == 3) {
					cloud.fontSize = 9;
				} else {
					cloud.fontSize = 11;
				}
				cloud.Refresh();
				setting.text = languageBase.ReadString("Setup",true);
				if (languageBase.language == 3) {
					setting.fontSize = 9;
				} else {
					setting.fontSize = 11;
				}
				setting.Refresh();
			}
		}

		//20130222 add for OTB device
		public void backupEvent(string taskName)
		{
			// The dialog is not opened here; starting the 100 ms WinForms timer defers it to a
			// tick on the form's message loop, after the caller has returned.
			backupTaskName = taskName;
			backupTimer.Start();
		}
		
		//20130222 add for OTB device
		private void backupTimer_Tick(object sender, System.EventArgs e)
		{
			// Stops first so one start yields one dialog; the task file comes from backupTaskName
			// while the displayed name comes from the first pool entry, so the pool must hold at
			// least one task here.
			backupTimer.Stop();
			ProcessForm otherForm = new ProcessForm(languageBase,taskQueue,null,3);
			otherForm.taskFile = Path.Combine(Application.StartupPath,"Task Info\\" + backupTaskName + ".bin");
            otherForm.startPos = this.Location;        
            otherForm.taskName = taskQueue.taskPool[0];
			otherForm.autoClose = true;
			this.Visible = false;
            otherForm.ShowDialog();
            this.Visible = true;
            this.Location = otherForm.Location;
			// After the dialog closes, the first queued task is dropped and the queue status
			// cleared before the panel is redrawn.
			taskQueue.removeFirstTask();
			taskQueue.clearTaskStatus();
			drawLastbackupInfo();
		}

		/// <summary>
		/// Fields missing from Backup Info\topInfo.txt, or the whole file, leave empty strings,
		/// which draw as blank values.
		/// </summary>
		private void drawLastbackupInfo()
		{
			string taskName = "";
			string taskTime = "";
			string taskTarget = "";
			string taskStatus = "";
			String infoFile = Path.Combine(Application.StartupPath,"Backup Info\\topInfo.txt");
			if (File.Exists(infoFile)) {
				IniFileReader iniReader = new IniFileReader(infoFile);
				taskName = iniReader.GetString("SP Widget backup info","Name");
				taskTime = iniReader.GetString("SP Widget backup info","Time");
				taskTarget = iniReader.GetString("SP Widget backup info","Target");
				taskStatus = iniReader.GetString("SP Widget backup info","Status");
			}
			
			// Sized to info (420x220), so everything below is laid out in info's own coordinates.
			Bitmap backgroundImage = new Bitmap(this.info.Size.Width,this.info.Size.Height);
			Graphics infoPanel = Graphics.FromImage(backgroundImage);
			try
			{	
				infoPanel.Clear(Color.White);
				
				string titleStr = languageBase.ReadString("Last backup",true);
				Font titleFont = new System.Drawing.Font("Verdana", 11F);
				SizeF textSize = infoPanel.MeasureString(titleStr,titleFont);
				// Centers the title: a title 80 pixels wide is drawn at X = 5 + (420 - 80) / 2 =
				// 175.
				infoPanel.DrawString(titleStr,titleFont,Brushes.Black,new Point(5 + (backgroundImage.Width - (int)textSize.Width)/2,5));
				infoPanel.DrawLine(Pens.LightBlue,new Point(5,30),new Point(backgroundImage.Width - 5,30));
				
				string[] strTitle =new string[] {"Name","Time","Status","Destination"};				
				Point drawPoint = new Point(10,40);
				Font font = new System.Drawing.Font("Verdana", 9F);
				Font labelFont = new System.Drawing.Font("Verdana", 9F, FontStyle.Bold);
				string labelText;
				// Rows start at Y=40 and each step adds 30; Name and Destination put their text
				// box on an extra line, so Name is at 40 (box at 70), Time at 100, Status at 130,
				// Destination at 160 (box at 190).
				for (int i=0 ; i < 4; i++){
					drawPoint.X = 10;
					labelText = languageBase.ReadString(strTitle[i],true);
					labelText += " : ";
					infoPanel.DrawString(labelText,labelFont,Brushes.Black,drawPoint);
					textSize = infoPanel.MeasureString(labelText,labelFont);
					// Moves the value position past the bold label so Time and Status text starts
					// right after the colon.
					drawPoint.X += Convert.ToInt16(textSize.Width);
					switch(i){
						case 0:
							drawPoint.X = 10;
							drawPoint.Y += 30;
							this.textBox_name.Location = drawPoint;
							// Both text boxes are 400 wide (420 minus 20) and take their height
							// from textBox_target.
							this.textBox_name.Size = new System.Drawing.Size(backgroundImage.Width - 20,this.textBox_target.Size.Height);
							this.textBox_name.Visible = true;
							this.textBox_name.Text = taskName;
							break;
						case 1:
							if (taskTime.Length != 0) {
								infoPanel.DrawString(getDateTime(taskTime),font,Brushes.Black,drawPoint);
						    }
							break;
						case 2:
							if (taskStatus.Length != 0) {
								// Only status codes "0", "1" and "2" map to text; any other value
								// leaves the status row blank.
								if (taskStatus == "0") {
									infoPanel.DrawString(languageBase.ReadString("Finished"),
									                               font,Brushes.Black,drawPoint);
								}else if (taskStatus == "1") {
									infoPanel.DrawString(languageBase.ReadString("Cancel"),
									                               font,Brushes.Black,drawPoint);
								}else if (taskStatus == "2") {
									infoPanel.DrawString(languageBase.ReadString("Failed"),
									                               font,Brushes.Black,drawPoint);
								}
						    }
							break;
						case 3:
							drawPoint.X = 10;
							drawPoint.Y += 30;
							this.textBox_target.Location = drawPoint;
							this.textBox_target.Size = new System.Drawing.Size(backgroundImage.Width - 20,this.textBox_target.Size.Height);
							this.textBox_target.Visible = true;
							this.textBox_target.Text = taskTarget;
							break;
					}
					drawPoint.Y += 30;
				}
				titleFont.Dispose();
				font.Dispose();
				labelFont.Dispose();
			}finally{
				if (infoPanel != null)
					infoPanel.Dispose();
			}
			this.info.Image = backgroundImage;
		}

		/// <summary>
		/// Turns a "date_h-m-s" stamp into a 12-hour form, e.g. "2012-04-12_18-05-30" becomes
		/// "2012-04-12 06-05-30 PM" and "2012-04-12_6-58-30" becomes "2012-04-12 6-58-30 AM"; input
		/// without exactly one underscore and three time parts is returned unchanged.
		/// </summary>
		private string getDateTime(string str)
		{
			string ret = str;
			//input: 2012-04-12_6-58-30
			string[] strs = str.Split('_');
			if (strs.Length == 2) {
				string[] strTime = strs[1].Split('-');
				if (strTime.Length == 3){
					// A non-numeric hour makes Convert.ToInt16 throw a FormatException.
					int hh = Convert.ToInt16(strTime[0]);
					if (hh >= 12) {
						// Hour 12 stays 12 with PM; hours 13 to 23 drop by 12 and are zero-padded
						// to two digits.
						if (hh == 12) {
							ret = string.Format("{0} {1:00}-{2}-{3} PM",
						                    strs[0],hh,strTime[1],strTime[2]);
						}else{
							ret = string.Format("{0} {1:00}-{2}-{3} PM",
						                    strs[0],hh-12,strTime[1],strTime[2]);
						}
					}else{
						ret = string.Format("{0} {1}-{2}-{3} AM",
						                    strs[0],strTime[0],strTime[1],strTime[2]);
					}
				}
			}
			return ret;
		}

	}

}
