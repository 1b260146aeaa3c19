/*
 * Extracts the entries listed in expandList from one encrypted container file into destFolder on a
 * background worker, showing progress and an error row per failed entry. On Shown it asks for a
 * password through DialogDecryption; OK starts the worker, and any other result closes the form.
 * Before the form is shown, the caller must fill encryptionFile, destFolder and ver2_0, and also
 * fileIndex and filesInfo when ver2_0 is false. DoWork checks each destination path, creates its
 * folders and output file, then decrypts either the whole source stream or a slice of it located
 * through filesInfo. The custom button cancels while the worker runs and returns OK once
 * RunWorkerCompleted marks the job finished.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace LanleVel
{
    public partial class ProcessForm : Form
    {
        /// <summary>
        /// Style bits cleared in the constructor to remove the title bar and the resizing frame.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const uint WS_CAPTION = 0xc00000;
        private const uint WS_THICKFRAME = 0x00040000;
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        private const int CS_DROPSHADOW = 0x00020000;

        private PictureBoxClass pictureBox_cancel = new PictureBoxClass();

        private Language languageBase;
        /// <summary>
        /// Only the first inner list is read. Each string is a path relative to destFolder and,
        /// when ver2_0 is false, the key looked up in fileIndex.
        /// </summary>
        private List<List<string>> expandList;

        /// <summary>
        /// True decrypts the whole source as one stream for each entry. False seeks to each entry's
        /// own slice, using the sizes and times in filesInfo.
        /// </summary>
        public bool ver2_0;

        public string encryptionFile;
        public string destFolder;

        /// <summary>
        /// Flat list of six values per entry: seek position, source size, output size, then
        /// creation, access and write times in ticks. Entry k occupies indices k*6 to k*6+5; for
        /// example, entry 2 uses indices 12 to 17.
        /// </summary>
        public List<long> filesInfo;
        /// <summary>
        /// Entry names in the same order as the six-value groups in filesInfo.
        /// </summary>
        public List<string> fileIndex;

        public Point startPos;
        /// <summary>
        /// Copied from the password dialog before the worker starts; DoWork passes it to every
        /// decryptor.
        /// </summary>
        private string password;

        /// <summary>
        /// Set only when the worker completes without cancellation; it turns the cancel button into
        /// a finish button.
        /// </summary>
        private bool isFinished;

        public ProcessForm(Language languageLibrary, List<List<string>> entryList)
        {
            InitializeComponent();

            this.expandList = entryList;

            this.languageBase = languageLibrary;

            CheckForIllegalCrossThreadCalls = false;

            // Reading Handle forces the window to be created here, so its style can be changed
            // before the form is shown.
            uint tempStyle = (uint)GetWindowLong(this.Handle, GWL_STYLE);
            tempStyle &= (~(WS_CAPTION | WS_THICKFRAME)); //關鍵代碼  
            SetWindowLong(this.Handle, GWL_STYLE, tempStyle);

            this.Size = new System.Drawing.Size(800, 600);

            this.pictureBox_info.Location = new Point(10, 135);
            this.pictureBox_info.Size = new Size(780, 359);
            this.pictureBox_info.BackColor = Color.Transparent;

            this.listViewErrorList.Location = new Point(10, 10);
            // The list, text box and progress bar are moved inside pictureBox_info, so their
            // locations are relative to that picture box.
            this.pictureBox_info.Controls.Add(this.listViewErrorList);
            this.listViewErrorList.Size = new Size(758, 250);

            this.listViewErrorList.Columns[0].Text = languageBase.ReadString("Item", true);
            this.listViewErrorList.Columns[1].Text = languageBase.ReadString("File", true);
            this.listViewErrorList.Columns[2].Text = languageBase.ReadString("Error", true);

            this.textBoxFile.Location = new Point(10, 270);
            this.textBoxFile.Size = new Size(758, 35);
            this.textBoxFile.BackColor = Color.White;
            this.pictureBox_info.Controls.Add(this.textBoxFile);

            this.progressBar1.Location = new Point(10, 310);
            this.progressBar1.Size = new Size(758, 23);
            this.pictureBox_info.Controls.Add(this.progressBar1);

            this.pictureBox_cancel.Click += new EventHandler(this.pictureBox_cancel_Click);
            this.pictureBox_cancel.Location = new Point(630, 505);
            this.pictureBox_cancel.text = languageBase.ReadString("Cancel", true);
            this.pictureBox_cancel.fontName = "Verdana";
            this.pictureBox_cancel.fontSize = 9;
            this.pictureBox_cancel.InitialImage = LanleVel.Properties.Resources.button2_1;
            this.pictureBox_cancel.Image = LanleVel.Properties.Resources.button2;
            this.Controls.Add(this.pictureBox_cancel);
        }

        private void ProcessForm_Load(object sender, EventArgs e)
        {
            // Applies the position the caller set after construction.
            this.Location = startPos;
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
        /// For message 0x84, the default handler runs first through DefWndProc. A result of 1 is
        /// replaced with 2 and returned directly; any other result, and every other message, goes
        /// through base.WndProc.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case 0x84:
                    base.DefWndProc(ref m);
                    if ((int)m.Result == 0x1)
                    {
                        m.Result = (IntPtr)0x2;
                        return;
                    }
                    else
                    {
                        base.WndProc(ref m);
                        break;
                    }

                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        private void buttonAction_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// After completion, the OK result closes the modal form. While the worker runs, the click
        /// only requests cancellation and shows "Wait". The form then closes with Cancel in
        /// RunWorkerCompleted once DoWork notices the request.
        /// </summary>
        private void pictureBox_cancel_Click(object sender, EventArgs e)
        {
            if (this.isFinished)
            {
                this.DialogResult = DialogResult.OK;
            }
            if (this.backgroundWorkerDecrypt != null && this.backgroundWorkerDecrypt.IsBusy)
            {
                this.backgroundWorkerDecrypt.CancelAsync();
                this.backgroundWorkerDecrypt.Dispose();

                this.pictureBox_cancel.text = languageBase.ReadString("Wait", true);
                this.pictureBox_cancel.Refresh();
            }
        }

        private void ProcessForm_Shown(object sender, EventArgs e)
        {
            DialogDecryption dlg_decrypt = new DialogDecryption(this.languageBase);
            // Centres the dialog over this form. For example, a form at (100, 100) sized 800x600
            // and a 420x134 dialog give (100 + 190, 100 + 233) = (290, 333).
            dlg_decrypt.startPos = new Point(this.Location.X + (this.Size.Width - dlg_decrypt.Size.Width) / 2, this.Location.Y + (this.Size.Height - dlg_decrypt.Height) / 2);
            if (dlg_decrypt.ShowDialog() == DialogResult.OK)
            {
                this.password = dlg_decrypt.password;

                dlg_decrypt.Dispose();
                dlg_decrypt = null;

                // password must be stored before the worker starts, because DoWork reads it on the
                // worker thread.
                this.backgroundWorkerDecrypt.RunWorkerAsync();
            }
            else
            {
                // Cancelling the password prompt closes the whole form without extracting
                // anything.
                this.Close();
            }
        }

        private void backgroundWorkerDecrypt_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            FileStream fs_source = null;

            // A single source stream is opened once and shared by every entry. It is closed after
            // the loop, or in the password-failure handler.
            if (openFile(ref fs_source, this.encryptionFile))
            {
                List<string> fileList = this.expandList[0];

                for (int i = 0; i < fileList.Count; i++)
                {
                    // Cancellation is checked before each entry as well as after each chunk, so a
                    // request made between files stops the loop.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    // Path.Combine returns fileList[i] unchanged when it is rooted, and
                    // isInsideFolder below then rejects it.
                    string file_dest = System.IO.Path.Combine(this.destFolder, fileList[i]);

                    // Entries whose combined path reaches 260 characters, or that resolve outside
                    // destFolder (for example "..\x"), get an error row and are skipped. The loop
                    // then moves on to the next entry.
                    if (file_dest.Length >= 260)
                    {
                        updateStatusView(file_dest, this.languageBase.ReadString("Path longer than 260 characters", true));
                    }
                    else if (!isInsideFolder(file_dest, this.destFolder))
                    {
                        updateStatusView(file_dest, this.languageBase.ReadString("Failed", true));
                    }
                    else
                    {
                        // UI controls are updated through Invoke because this code runs on the
                        // worker thread.
                        Invoke((MethodInvoker)(() => textBoxFile.Text = file_dest));

                        // Folders are created first, since File.Create does not create missing
                        // directories.
                        if (createDirectory(file_dest))
                        {
                            FileStream outputFS = null;
                            if (createOutputFile(ref outputFS, file_dest))
                            {
                                double percent;

                                long seekPos = 0;
                                long srcSize = 0;
                                long dstSize = 0;

                                long creTime = 0;
                                long accTime = 0;
                                long wrtTime = 0;

                                if (!(this.ver2_0))
                                {
                                    int entryIndex = 0;
                                    // Linear search for the entry's position in fileIndex; that
                                    // position selects its six-value group in filesInfo.
                                    for (entryIndex = 0; entryIndex < this.fileIndex.Count; entryIndex++)
                                    {
                                        if(fileList[i] == this.fileIndex[entryIndex])
                                        {
                                            break;
                                        }
                                    }

                                    seekPos = this.filesInfo[entryIndex * 6];
                                    srcSize = this.filesInfo[(entryIndex * 6) + 1];
                                    dstSize = this.filesInfo[(entryIndex * 6) + 2];
                                    creTime = this.filesInfo[(entryIndex * 6) + 3];
                                    accTime = this.filesInfo[(entryIndex * 6) + 4];
                                    wrtTime = this.filesInfo[(entryIndex * 6) + 5];

                                    // Percentage added per 4096-byte chunk. For example, a
                                    // 40960-byte source gives 10 per chunk; ver2_0 uses the whole
                                    // source length instead.
                                    percent = ((double)4096 / srcSize) * 100;
                                }
                                else
                                {
                                    percent = ((double)4096 / fs_source.Length) * 100;
                                }

                                // The bar only moves when more than 10 points have built up since
                                // the last update. At 10 per chunk, 20 - 0 triggers an update, 30
                                // - 20 does not, and 40 - 20 does, so the bar moves in steps of
                                // 20, capped at 100.
                                double currentPercent = 0;
                                double prevPercent = 0;

                                byte[] buf = new byte[4096];

                                try
                                {
                                    if (this.ver2_0)
                                    {
                                        // Reads until the decryptor returns 0 bytes, writing each
                                        // block straight to the output file.
                                        SharpAESCrypt aes = new SharpAESCrypt(password, fs_source, OperationMode.Decrypt, false);

                                        int bytesRead;
                                        while ((bytesRead = aes.Read(buf, 0, buf.Length)) != 0)
                                        {
                                            outputFS.Write(buf, 0, bytesRead);

                                            currentPercent += percent;
                                            if ((currentPercent - prevPercent) > 10)
                                            {
                                                Invoke((MethodInvoker)(() => this.progressBar1.Value = (int)currentPercent > 100 ? 100 : (int)currentPercent));
                                                prevPercent = currentPercent;
                                            }

                                            if (worker.CancellationPending)
                                            {
                                                e.Cancel = true;
                                                break;
                                            }
                                        }

                                        // The output file is closed before any delete, so a
                                        // cancelled partial file can be removed.
                                        outputFS.Close();

                                        if (worker.CancellationPending)
                                        {
                                            deleteFile(file_dest);
                                        }
                                    }
                                    else if (seekSource(fs_source, seekPos))
                                    {
                                        // seekSource has already moved the shared source to this
                                        // entry's seekPos; a failed seek falls through to the
                                        // Failed row below.
                                        SharpAESCrypt aes = new SharpAESCrypt(password, fs_source, OperationMode.Decrypt, true);

                                        // Reads exactly dstSize bytes, never asking for more than
                                        // remain. For example, 10000 bytes are read as 4096, 4096
                                        // and 1808. A 0-byte read before the end throws
                                        // EndOfStreamException, which the general catch turns into
                                        // a Failed row and a deleted partial file.
                                        while (dstSize != 0)
                                        {
                                            int bytesRead;

                                            if (dstSize < buf.Length)
                                            {
                                                bytesRead = aes.Read(buf, 0, (int)dstSize);
                                            }
                                            else
                                            {
                                                bytesRead = aes.Read(buf, 0, buf.Length);
                                            }

                                            if (bytesRead == 0)
                                            {
                                                throw new EndOfStreamException();
                                            }
                                            dstSize -= bytesRead;

                                            outputFS.Write(buf, 0, bytesRead);

                                            currentPercent += percent;
                                            if ((currentPercent - prevPercent) > 10)
                                            {
                                                Invoke((MethodInvoker)(() => this.progressBar1.Value = (int)currentPercent > 100 ? 100 : (int)currentPercent));
                                                prevPercent = currentPercent;
                                            }

                                            if (worker.CancellationPending)
                                            {
                                                e.Cancel = true;
                                                break;
                                            }
                                        }

                                        outputFS.Close();

                                        if (worker.CancellationPending)
                                        {
                                            deleteFile(file_dest);
                                        }
                                        else
                                        {
                                            // The stored values are DateTime ticks; they are
                                            // restored only for entries that finished without
                                            // cancellation.
                                            File.SetCreationTime(file_dest, new DateTime(creTime));
                                            File.SetLastAccessTime(file_dest, new DateTime(accTime));
                                            File.SetLastWriteTime(file_dest, new DateTime(wrtTime));

                                            Invoke((MethodInvoker)(() => this.progressBar1.Value = 100));
                                        }
                                    }
                                    else
                                    {
                                        updateStatusView(file_dest, this.languageBase.ReadString("Failed", true));
                                    }
                                }
                                catch (CryptographicException)
                                {
                                    // A CryptographicException is treated as a wrong password.
                                    // Both streams are closed, the partial output is deleted and a
                                    // message is shown. The entry loop then stops, so later
                                    // entries are not attempted and the worker ends without a
                                    // cancellation flag.
                                    fs_source.Close();
                                    outputFS.Close();
                                    deleteFile(file_dest);
                                    Invoke((MethodInvoker)(() => MessageBox.Show(this.languageBase.ReadString("Not a valid password", true))));
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    // Any other failure removes the partial output, adds a Failed
                                    // row and moves on to the next entry.
                                    outputFS.Close();
                                    deleteFile(file_dest);
                                    ex.ToString();
                                    updateStatusView(file_dest, this.languageBase.ReadString("Failed", true));
                                }
                            }
                            else
                            {
                                updateStatusView(file_dest, this.languageBase.ReadString("Failed", true));
                            }
                        }
                        else
                        {
                            updateStatusView(file_dest, this.languageBase.ReadString("Create Folder fail", true));
                        }
                    }
                }

                fs_source.Close();
            }
            else
            {
                // The source could not be opened, so a single row names the container and nothing
                // is extracted.
                updateStatusView(this.encryptionFile, this.languageBase.ReadString("Failed", true));
            }
        }

        private void backgroundWorkerDecrypt_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled runs close the form with Cancel. Otherwise the button becomes "Finished",
            // even when some entries failed, and its next click returns OK.
            if (e.Cancelled)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                this.pictureBox_cancel.text = this.languageBase.ReadString("Finished", true);
                this.pictureBox_cancel.Refresh();
                this.isFinished = true;
            }
        }

        /// <summary>
        /// Returns false instead of throwing; fs is valid only when the result is true. File.Create
        /// overwrites an existing file.
        /// </summary>
        private bool createOutputFile(ref FileStream fs, string fileName)
        {
            bool result = false;
            try
            {
                fs = File.Create(fileName);
                result = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// Opens the source read-only; like createOutputFile, fs is only assigned on success.
        /// </summary>
        private bool openFile(ref FileStream fs, string fileName)
        {
            bool result = false;
            try
            {
                fs = File.OpenRead(fileName);
                result = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// Writes the whole buffer and reports any exception as false.
        /// </summary>
        private bool writeToOutputFile(FileStream fs, byte[] buf)
        {
            bool result = false;
            try
            {
                fs.Write(buf, 0, buf.Length);
                result = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// Seeks to an absolute position measured from the start of the stream.
        /// </summary>
        private bool seekSource(FileStream fs, long position)
        {
            bool result = false;
            try
            {
                fs.Seek(position, SeekOrigin.Begin);
                result = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// Both paths are made absolute, and the base gets a trailing separator so that "C:\out"
        /// does not accept "C:\output\x". The comparison ignores case. An empty folder means the
        /// current directory, and any exception, such as invalid path characters, counts as
        /// outside.
        /// </summary>
        private bool isInsideFolder(string path, string folder)
        {
            try
            {
                string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseFull += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(path);
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Errors are swallowed, so a failed delete leaves the partial file in place without any
        /// notice.
        /// </summary>
        private void deleteFile(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Splits both paths on backslashes and creates each missing folder between destFolder and
        /// the file name. The start index lines up with the first subfolder only when destFolder
        /// ends with a backslash. For example, "C:\out\" has three segments and "C:\out\a\b\f.txt"
        /// has five, so the loop visits "a" and "b". A file directly inside destFolder creates
        /// nothing and returns true.
        /// </summary>
        private bool createDirectory(string file)
        {
            bool result = true;

            string[] destFolderArr = destFolder.Split('\\');
            string[] filePathArr = file.Split('\\');

            if (filePathArr.Length > destFolderArr.Length)
            {
                string path = destFolder;
                
                for (int i = destFolderArr.Length - 1; i < (filePathArr.Length - 1); i++)
                {
                    path = System.IO.Path.Combine(path, filePathArr[i]);

                    if (!System.IO.Directory.Exists(path))
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(path);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                            result = false;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Re-enters itself on the UI thread through a synchronous Invoke when called from the
        /// worker. The file goes in the row's main text and the status in its first subitem.
        /// DoEvents then pumps pending messages so the row appears at once.
        /// </summary>
        private void updateStatusView(string file, string status)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => updateStatusView(file, status)));
                return;
            }

            ListViewItem i = new ListViewItem();
            i.Text = file;
            i.SubItems.Add(status);
            this.listViewErrorList.Items.Add(i);

            Application.DoEvents();
        }
    }
}
