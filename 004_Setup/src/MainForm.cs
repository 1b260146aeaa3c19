/*
 * Unpacks a bundle of files stored in the Net_4_0 resource into a fixed folder under the local
 * application data Temp folder, then starts one of them and closes. The Shown handler paints a
 * splash image and checks the bundle's header, file list and start program, then starts timer1.
 * timer1's tick writes each file out in list order while moving the progress bar, then prepares
 * the start process and starts timer2. timer2's tick launches that process. Any failure goes
 * through displayMessage, which shows a numbered code and closes the form.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Setup.Properties;

namespace Setup
{
    public class MainForm : Form
    {
        /// <summary>
        /// ORed into the window class style in CreateParams so that the borderless form gets a drop
        /// shadow.
        /// </summary>
        private const int CS_DROPSHADOW = 0x00020000;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox_Main;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;

        private string appRootPath;
        private string Path7zip;
        private string startProgram;
        /// <summary>
        /// Alternating entries from the bundle's comma-separated list: even indexes are relative
        /// file paths, odd indexes are byte lengths as decimal text.
        /// </summary>
        private string[] fileList;
        /// <summary>
        /// Byte offset where file data begins in VelleNor; the file list text also ends here.
        /// </summary>
        private int filePoint;
        /// <summary>
        /// The whole bundle: a header, the start program name at bytes 32 to 511, the file list
        /// from byte 544, then the file contents back to back.
        /// </summary>
        private byte[] VelleNor;

        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLangID();

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.pictureBox_Main = new System.Windows.Forms.PictureBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Main)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox_Main
            // 
            this.pictureBox_Main.Location = new System.Drawing.Point(13, 13);
            this.pictureBox_Main.Name = "pictureBox_Main";
            this.pictureBox_Main.Size = new System.Drawing.Size(348, 122);
            this.pictureBox_Main.TabIndex = 0;
            this.pictureBox_Main.TabStop = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(28, 98);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(317, 23);
            this.progressBar1.TabIndex = 1;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Interval = 500;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(373, 147);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.pictureBox_Main);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SP Widget";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Main)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaced in timer1_Tick and started in timer2_Tick, so timer2 must only run after timer1
        /// has finished.
        /// </summary>
        private System.Diagnostics.Process widget = new System.Diagnostics.Process();

        public MainForm()
        {
            InitializeComponent();
            appRootPath = Application.StartupPath;
            // New position is relative to the picture box, because the next line makes the bar its
            // child.
            progressBar1.Location = new Point(15, 85);
            // especially for transparent background of progress bar
            pictureBox_Main.Controls.Add(progressBar1);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            BackColor = Color.FromArgb(39, 170, 225);
        }

        /// <summary>
        /// Paints the splash image, then checks the bundle step by step; only a fully valid bundle
        /// starts extraction, and each check that fails shows its own code.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // draw backdrop
            Bitmap bmp = new Bitmap(pictureBox_Main.Size.Width, pictureBox_Main.Size.Height);

            using (Graphics graph = Graphics.FromImage(bmp))
            {
                // setup backdrop
                graph.Clear(Color.FromArgb(39, 170, 225));
                graph.DrawRectangle(new Pen(Color.White, 3), new Rectangle(0, 0, bmp.Width - 1, bmp.Height - 1));
                // draw logo
                graph.DrawIcon(Resources.VelleNor_64, 15, 10);
                // draw program name
                Font font = new Font("Verdana", 14);
                graph.DrawString("SP Widget", font, Brushes.White, new Point(100, 30));
            }

            pictureBox_Main.Image = bmp;
            // Lets the new image paint before the bundle is parsed.
            Application.DoEvents();

            ASCIIEncoding encoder = new ASCIIEncoding();
            VelleNor = Resources.Net_4_0;
            string vellenor = encoder.GetString(VelleNor, 0, 9);
            if (vellenor == "SP Widget")
            {
                // Reads a 32-bit integer at offset 16 in machine byte order.
                filePoint = BitConverter.ToInt32(VelleNor, 16);
                // string of all file names saved in a file as plain text
                string buf = encoder.GetString(VelleNor, 544, filePoint - 32 - 512);
                // The list runs from byte 544 up to filePoint; a filePoint of 600 gives 56 bytes
                // of list text.
                if (buf.Length != 0)
                {
                    fileList = buf.Split(',');
                    // Requires more than two entries.
                    if (fileList.Length > 2)
                    {
                        // Reads bytes 32 to 511, stopping at the first zero byte.
                        startProgram = readStringFromBuf(32, 512);
                        if (startProgram.Length != 0)
                        {
                            int i;

                            // Steps by two so that only the name entries are compared with the
                            // start program.
                            for (i = 0; i < fileList.Length; i += 2)
                            {
                                if (fileList[i] == startProgram)
                                {
                                    break;
                                }
                            }
                            if (i < fileList.Length)
                            {
                                // Extraction runs on timer1's first tick, after this handler has
                                // returned.
                                timer1.Start();
                            }
                            else
                            {
                                displayMessage("3"); // wrong start program
                            }
                        }
                        else
                        {
                            displayMessage("3"); // wrong start program
                        }
                    }
                    else
                    {
                        displayMessage("2"); // wrong or no file list
                    }
                }
                else
                {
                    displayMessage("2"); // wrong file list
                }
            }
            else
            {
                displayMessage("1"); // wrong or no SP Widget file
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        /// <summary>
        /// Stops timer1 so that extraction runs once, creates the target folder, and copies each
        /// file's bytes in list order.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            bool result = true;

            timer1.Stop();

            string localPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string path = System.IO.Path.Combine(localPath, "Temp", "SP Widget 3.0"); // install in LOCALAPPDATA

            if (!System.IO.Directory.Exists(path))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                catch
                {
                    result = false;
                    displayMessage("4"); // failed making folder
                }
            }
            if (result)
            {
                // Moves forward through the data by each file's length, so the list order must
                // match the order of the data.
                int point = filePoint;

                // Integer division drops an unpaired last name; five entries give two files.
                for (int i = 0; i < (fileList.Length / 2); i++)
                {
                    string filePath = System.IO.Path.Combine(path, fileList[i * 2]);
                    if (createFolder(System.IO.Path.GetDirectoryName(filePath)))
                    {
                        System.IO.FileStream stream = System.IO.File.Create(filePath);
                        if (stream != null)
                        {
                            // Convert.ToInt32 throws if the length text is not a number.
                            int len = Convert.ToInt32(fileList[i * 2 + 1]);

                            System.IO.BinaryWriter wr = new System.IO.BinaryWriter(stream);
                            wr.Write(VelleNor, point, len);
                            wr.Close();
                            stream.Close();

                            point += len;
                            // The long cast keeps point * 100 from overflowing int on large
                            // bundles; point 3,000,000 of 12,000,000 gives 25.
                            progressBar1.Value = (int)((long)point * 100 / VelleNor.Length);
                            Application.DoEvents();
                        }
                        else
                        {
                            displayMessage("5"); // failed making file
                        }
                    }
                    else
                    {
                        displayMessage("4"); // failed making folder
                    }
                }
                progressBar1.Value = 100;
                Application.DoEvents();
                widget = new System.Diagnostics.Process();
                // UseShellExecute false runs the file directly, with the extraction folder as its
                // working directory.
                widget.StartInfo.FileName = System.IO.Path.Combine(path, startProgram);
                widget.StartInfo.UseShellExecute = false;
                widget.StartInfo.WorkingDirectory = path;
                // Waits 500 ms before launching.
                timer2.Start();
            }
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            timer2.Stop();
            try
            {
                // The form closes only if the start call does not throw; otherwise code 6 is
                // shown.
                widget.Start();
                Close();
            }
            catch
            {
                displayMessage("6"); // failed SP Widget execution
            }
        }

        /// <summary>
        /// Returns true if the folder already exists or was created; Directory.CreateDirectory
        /// throws instead of returning on failure.
        /// </summary>
        private bool createFolder(string path)
        {
            bool result = System.IO.Directory.Exists(path);
            if (result == false)
            {
                System.IO.DirectoryInfo info = System.IO.Directory.CreateDirectory(path);
                result = info.Exists;
            }
            return result;
        }

        /// <summary>
        /// Picks a failure text by the system language, shows it with the code, and closes the
        /// form.
        /// </summary>
        private void displayMessage(string code)
        {
            string message = "";
            int lang;

            // languages
            // English               9
            // Chinese (Traditional) 1028
            // Chinese (Simplified)  2052
            // Russian               25
            // Japanese              17
            lang = GetSystemDefaultLangID() & 0x0ffff;
            // Except for the two Chinese IDs, which stay whole, only the low ten bits (the primary
            // language) are kept: 1033 (0x409) gives 9 and 1049 (0x419) gives 25.
            if (lang != 1028 && lang != 2052)
            {
                lang &= 0x3ff;
            }
            switch (lang)
            {
                case 9: // English
                    message = "Failed";
                    break;
                case 1028: // Chinese (Traditional)
                    message = "\u5931\u6557";
                    break;
                case 2052: // Chinese (Simplified)
                    message = "\u5931\u8d25";
                    break;
                case 17: // Japanese
                    message = "\u5931\u6557";
                    break;
                case 25: // Russian
                    message = "\u041e\u043f\u0435\u0440\u0430\u0446\u0438\u044f \u043d\u0435 \u0432\u044b\u043f\u043e\u043b\u043d\u0435\u043d\u0430";
                    break;
                // Any other language falls back to the English text.
                default:
                    message = "Failed";
                    break;
            }
            System.Windows.Forms.MessageBox.Show(message + " : " + code);
            // Closing the main form ends Application.Run in Program.Main.
            Close();
        }

        /// <summary>
        /// Returns the ASCII text from start up to the first zero byte or stop, whichever comes
        /// first, and an empty string if the first byte is zero.
        /// </summary>
        private string readStringFromBuf(int start, int stop)
        {
            string buf = "";
            ASCIIEncoding encoder = new ASCIIEncoding();

            int i;

            for (i = start; i < stop; i++)
            {
                if (VelleNor[i] == 0)
                {
                    break;
                }
            }
            if ((i - start) != 0)
            {
                buf = encoder.GetString(VelleNor, start, i - start);
            }
            return buf;
        }
    }
}
