/*
 * Reads an archive named on the command line, lists its entries as a folder view with check boxes,
 * and passes the checked entries to ProcessForm. AesForm_Shown reads the header. A file without
 * the 16-byte marker becomes a single entry. A marked file yields entry paths in files, their
 * offsets and sizes in filesInfo, and every folder path in folders, from which a hidden TreeView
 * is built. updateListView fills the list with one folder level of that tree, and
 * listViewFile_ItemActivate moves between levels. selectedNode and folderCount are set by each
 * listing and tell the click and draw handlers which rows are "..", folders or files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using LanleVel.Properties;

namespace LanleVel
{
    public partial class AesForm : Form
    {
        /// <summary>
        /// Read and write the window style; the constructor uses them with GWL_STYLE to drop the
        /// title bar and sizing border.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, UInt32 dwNewLong);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        // GetWindowLong から SetWindowLong へ渡すパラメータ
        private const int GWL_STYLE = (-16);

        // Windowのスタイルを表す値
        private const uint WS_CAPTION = 0xc00000;
        private const uint WS_THICKFRAME = 0x40000;

        // TreeView に対するメッセージなど
        private const int TVIF_STATE = 0x8;
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TV_FIRST = 0x1100;
        private const int TVM_SETITEM = (TV_FIRST + 63);
        /// <summary>
        /// Flags for SHGetFileInfo: get the icon and type name, and take the attributes from the
        /// call instead of an existing file, so only the extension of the path matters.
        /// </summary>
        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint SHGFI_TYPENAME = 0x000000400;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo
            (string pszPath,
            uint dwFileAttributes,
            ref SHFILEINFO psfi,
            uint cbSizeFileInfo,
            uint uFlags);
        /// <summary>
        /// Managed copy of the shell's file-info record; the fixed sizes 260 and 80 shape its
        /// marshaled layout, and its size is passed as cbSizeFileInfo.
        /// </summary>
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        /// <summary>
        /// Tree node whose contents the list shows now; set by updateListView, or to rootNode in
        /// single-entry mode, and read by the click and draw handlers.
        /// </summary>
        TreeNode selectedNode;
        /// <summary>
        /// Root of the folder tree, with empty text, so a child's FullPath is "\\a" and
        /// Substring(rootNode.FullPath.Length + 1) gives "a".
        /// </summary>
        TreeNode rootNode = new TreeNode();

        /// <summary>
        /// Entry paths in archive order, '\\'-separated and relative to the archive root.
        /// </summary>
        List<string> files = new List<string>();
        /// <summary>
        /// Each distinct folder that holds an entry, together with all its ancestor folders; sorted
        /// before the tree is built.
        /// </summary>
        List<string> folders = new List<string>();
        /// <summary>
        /// Per entry, its start offset and then the five 64-bit values that follow its name; when
        /// every record is complete that is six values each, so entry k starts at index 6k.
        /// </summary>
        List<long> filesInfo = new List<long>();
        List<string> selectedList = new List<string>();
        /// <summary>
        /// Class style added in CreateParams to give the window a shadow.
        /// </summary>
        const int CS_DROPSHADOW = 0x00020000;
        /// <summary>
        /// Index 0 is the folder icon, index 1 the shell icon for text files.
        /// </summary>
        ImageList listImage = new ImageList();

        /// <summary>
        /// -1 means unset; the registry value, or else the system language, replaces it in the
        /// constructor.
        /// </summary>
        int language = -1;
        /// <summary>
        /// Replaced by the first command-line argument when one is given.
        /// </summary>
        string decryptionFile = "C:\\Users\\sampleuser\\Videos\\Desktop\\Test Data 1\\Folder 1_2015-10-22_9-26-17.spe";
        /// <summary>
        /// Image buttons whose captions come from languageBase.
        /// </summary>
        PictureBoxClass pictureBox_action = new PictureBoxClass();
        PictureBoxClass pictureBox_cancel = new PictureBoxClass();
        /// <summary>
        /// True when the file has no marker header and is treated as a single entry.
        /// </summary>
        bool ver2_0 = false;
        /// <summary>
        /// Count of folder rows in the current list, not counting ".."; the rows after them are
        /// files.
        /// </summary>
        int folderCount = 0;

        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLangID();
        Language languageBase;

        /// <summary>
        /// Strips the window frame, picks a language, moves the text boxes and list onto the info
        /// panel, builds the icon list and adds the two image buttons; the file itself is read
        /// later in AesForm_Shown.
        /// </summary>
        public AesForm(String[] _args)
        {
            InitializeComponent();
            // Reading Handle creates the window, so the style change applies to the real window;
            // removing caption and thick frame leaves a borderless form that WndProc makes
            // draggable.
            UInt32 oldValue = (UInt32)GetWindowLong(Handle, GWL_STYLE);
            oldValue &= ~(WS_CAPTION | WS_THICKFRAME);
            SetWindowLong(Handle, GWL_STYLE, oldValue);
            Size = new Size(800, 600);

            pictureBox_info.Location = new Point(10, 135);
            pictureBox_info.Size = new Size(780, 359);

            // Only when no registry value set language does the system language decide.
            GetLanguageID();
            if (language == -1)
            {
                // Only the low 16 bits form the LANGID.
                int languageID = GetSystemDefaultLangID() & 0xffff;
                // both Chinese IDs keep the whole ID, every other only its primary language
                if (languageID != 0x0404 && languageID != 0x0804)
                {
                    // The low 10 bits are the primary language, so 0x0411 becomes 0x11 and maps to
                    // index 3; 0x0404 and 0x0804 would both mask to 0x04, hence the check before
                    // masking.
                    languageID &= 0x3ff;
                }
                switch (languageID)
                {
                    case 0x09:
                        language = 0; break;
                    case 0x0404:
                        language = 1; break;
                    case 0x0804:
                        language = 2; break;
                    case 0x0011:
                        language = 3; break;
                    case 0x0019:
                        language = 4; break;
                    default:
                        // Any unlisted language uses index 0, the same as 0x09.
                        language = 0; break;
                }
            }

            languageBase = new Language(language);

            // Once added to pictureBox_info, these locations are relative to the panel rather than
            // the form.
            textBoxFile.Location = new Point(10, 20);
            textBoxFile.Size = new Size(756, 22);
            pictureBox_info.Controls.Add(textBoxFile);
            
            textBoxPath.Location = new Point(10, 50);
            textBoxPath.Size = new Size(759, 15);
            pictureBox_info.Controls.Add(textBoxPath);

            listImage.Images.Add(Resources.directory);
            SHFILEINFO fileInfo = new SHFILEINFO();
            // Attribute 128 is the plain-file attribute; with SHGFI_USEFILEATTRIBUTES no real
            // ".txt" file is needed, only its extension.
            SHGetFileInfo(".txt", 128, ref fileInfo, (uint)Marshal.SizeOf(fileInfo),
                    SHGFI_ICON | SHGFI_TYPENAME | SHGFI_USEFILEATTRIBUTES);
            listImage.Images.Add(Icon.FromHandle(fileInfo.hIcon));

            listViewFile.SmallImageList = listImage;
            listViewFile.Columns[0].Text = languageBase.ReadString("File", true);
            listViewFile.Location = new Point(10, 75);
            listViewFile.Size = new Size(760, 270);
            pictureBox_info.Controls.Add(listViewFile);

            // Without an argument the path already in the field stays.
            if (_args.Length > 0)
            {
                decryptionFile = _args[0];
            }
            textBoxFile.Text = decryptionFile;

            // pictureBox_cancel
            pictureBox_cancel.Click += new EventHandler(pictureBox_cancel_Click);
            // The image buttons go straight onto the form, below the info panel at y 505.
            pictureBox_cancel.Location = new Point(630, 505);
            pictureBox_cancel.text = languageBase.ReadString("Cancel", true);
            pictureBox_cancel.fontName = "Verdana";
            pictureBox_cancel.fontSize = 9;
            pictureBox_cancel.InitialImage = Resources.button2_1;
            pictureBox_cancel.Image = Resources.button2;
            this.Controls.Add(pictureBox_cancel);

            // pictureBox_action
            pictureBox_action.Click += new EventHandler(pictureBox_action_Click);
            pictureBox_action.Location = new Point(470, 505);
            pictureBox_action.text = languageBase.ReadString("Decryption", true);
            pictureBox_action.fontName = "Verdana";
            pictureBox_action.fontSize = 9;
            pictureBox_action.InitialImage = Resources.button2_1;
            pictureBox_action.Image = Resources.button2;
            this.Controls.Add(pictureBox_action);

            // label_hit
            label_hit.BackColor = Color.Transparent;
            label_hit.ForeColor = Color.FromArgb(39, 170, 225);
            label_hit.Text = languageBase.ReadString("File decryption", true);
            // A transparent panel background lets the form's background image show through.
            pictureBox_info.BackColor = Color.Transparent;
        }

        /// <summary>
        /// Closes the form at once when no file path is set.
        /// </summary>
        private void AesForm_Load(object sender, EventArgs e)
        {
            if(decryptionFile == null)
            {
                this.Close();
            }
        }

        /// ウィンドウのスタイルを更新する (XP以前は効かない)
        protected override CreateParams CreateParams
        {
            get
            {
                // Adds CS_DROPSHADOW to the class style before the window is created.
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        // WndProc は、メッセージを処理する WindowsForm の機能
        // Windows から送られてくるすべてのメッセージに対して、
        // まず、この関数が呼ばれる。
        // m にメッセージに関する情報が入って来る
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x84:  //WM_NCHITTEST:

                    // 現在のウィンドウのスタイルは何かな (マウス位置も関係するかない)
                    this.DefWndProc(ref m);

                    if (m.Result.ToInt32() == 0x01)
                    {

                        //あなたはクライアント領域内です
                        // この項目を2にすることにより、タイトルバーを掴んでいる
                        //事にして、ドラッグ移動可能にする

                        m.Result = new IntPtr(0x02);    // Caption に設定して返す
                        break;
                    }

                    // Any other hit-test result continues through the normal handling.
                    base.WndProc(ref m);
                    break;

                default:

                    base.WndProc(ref m);
                    break;
            }
        }

        // フォーム初期化
        private void AesForm_Shown(object sender, EventArgs e)
        {
            // TreeView
            treeViewPath.Nodes.Add(rootNode);
            // Each failure along open, header, length and list read shows one error box and stops;
            // fs is closed at the end whenever it was opened.
            FileStream fs = null;
            if (openFile(ref fs, decryptionFile))
            {
                int type = 0;
                if (checkHead(fs, ref type))
                {
                    // Without the marker the whole file is one entry; its row shows the name
                    // without the last four characters, so "data.spe" shows as "data".
                    if (type == 0)
                    {
                        ver2_0 = true;
                        selectedNode = rootNode;
                        files.Add(Path.GetFileName(decryptionFile));
                        listViewFile.Items.Clear();
                        ListViewItem lvi = new ListViewItem();
                        string name = Path.GetFileName(decryptionFile);
                        lvi.Text = name.Substring(0, name.Length - 4);
                        lvi.ImageIndex = 0;
                        listViewFile.Items.Add(lvi);
                    }
                    else
                    {
                        // The next four bytes give the header length in the machine's byte order;
                        // 0 counts as a read error.
                        int headLength = readHeadLength(fs);
                        if (headLength != 0)
                        {
                            if (readFileList(fs, headLength))
                            {
                                if (folders.Count != 0)
                                {
                                    // フォルダ一覧をソート
                                    folders.Sort();
                                    // Sorting puts a parent such as "a" before "a\\b", and because
                                    // buildNode and updateListView both walk this same sorted
                                    // list, each node's children are added in the order the list
                                    // later shows its folder rows, which listViewFile_ItemActivate
                                    // relies on.
                                    for (int i = 0; i < folders.Count; i++)
                                    {
                                        buildNode(folders[i]);
                                    }
                                }
                                // Starts the listing at the top level.
                                updateListView(rootNode);
                            }
                            else
                            {
                                MessageBox.Show(languageBase.ReadString("A read error occurred", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            MessageBox.Show(languageBase.ReadString("A read error occurred", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(languageBase.ReadString("A read error occurred", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(languageBase.ReadString("Failed", true), languageBase.ReadString("Notice", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if(fs != null)
            {
                fs.Close();
            }
        }

        /// <summary>
        /// Closes without processing anything.
        /// </summary>
        private void pictureBox_cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void pictureBox_action_Click(object sender, EventArgs e)
        {
            // Nothing happens unless at least one row is checked.
            int checkCount = 0;
            foreach (ListViewItem item in listViewFile.Items)
            {
                checkCount += item.Checked ? 1 : 0;
            }
            if (checkCount != 0)
            {
                selectedList.Clear();
                string name = Path.GetFileName(decryptionFile);
                // destFolder keeps the archive's folder with its trailing separator:
                // "C:\\d\\a.spe" gives "C:\\d\\".
                string destFolder = decryptionFile.Substring(0, decryptionFile.Length - name.Length);
                if (ver2_0)
                {
                    // In single-entry mode the one name, minus its last four characters, is the
                    // only selection.
                    selectedList.Add(files[0].Substring(0, files[0].Length - 4));
                }
                else
                {
                    // At the top level every entry is selected, whichever rows are checked.
                    if (selectedNode.Parent == null)
                    {
                        selectedList = new List<string>(files);
                    }
                    else
                    {
                        // Path of the shown folder relative to the archive root, such as "a\\b".
                        string path = selectedNode.FullPath.Substring(rootNode.FullPath.Length + 1);
                        // A checked ".." in row 0 selects everything below the shown folder.
                        if (selectedNode.Parent != null && listViewFile.Items[0].Checked)
                        {
                            scanFile(path);
                        }
                        else
                        {
                            // Row 0 is "..", so rows 1 to folderCount are folders and later rows
                            // are files: with folderCount 2, rows 1 and 2 pass i - 1 < folderCount
                            // and are expanded through scanFile, while row 3 is added as a file
                            // path.
                            for (int i = (selectedNode.Parent.Level == 0 ? 0 : 1); i < listViewFile.Items.Count; i++)
                            {
                                ListViewItem item = listViewFile.Items[i];
                                if (item.Checked)
                                {
                                    if (i - 1 < folderCount)
                                    {
                                        scanFile(path + "\\" + item.Text);
                                    }
                                    else
                                    {
                                        selectedList.Add(path + "\\" + item.Text);
                                    }
                                }
                            }
                        }
                    }
                }
                // The selection goes over as a one-element list of lists; ProcessForm also gets
                // the archive path, output folder, offsets and entry names.
                List<List<string>> decryptionList = new List<List<string>>();
                decryptionList.Add(selectedList);
                ProcessForm crf = new ProcessForm(languageBase, decryptionList);
                crf.ver2_0 = ver2_0;
                crf.startPos = Location;
                crf.encryptionFile = decryptionFile;
                crf.destFolder = destFolder;
                crf.filesInfo = filesInfo;
                crf.fileIndex = files;
                // The form hides while the modal ProcessForm runs, then takes its position and
                // closes.
                this.Visible = false;
                crf.ShowDialog();
                this.Visible = true;
                this.Location = crf.Location;
                this.Close();
            }
        }

        // 指定したパスに含まれるファイルを選択触れる
        private void scanFile(string path)
        {
            // Appending "\\" to both sides matches whole segments only: "docs" selects
            // "docs\\x.txt" but not "docs2\\y.txt".
            for (int i = 0; i < files.Count; i++)
            {
                if ((files[i] + "\\").IndexOf(path + "\\") == 0)
                {
                    selectedList.Add(files[i]);
                }
            }
        }

        // ファイルオープン
        private bool openFile(ref FileStream fs, string fileName)
        {
            // Any exception from opening leaves fs null and returns false.
            bool ret = false;
            try
            {
                fs = File.OpenRead(fileName);
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }

        // ヘッダ確認
        private bool checkHead(FileStream fs, ref int type)
        {
            bool ret = false;
            try
            {
                // 先頭16文字を読み込む
                byte[] data = new byte[16];
                // A shorter file leaves zero bytes in the buffer, so the compare fails and the
                // file counts as type 0.
                fs.Read(data, 0, data.Length);
                string str = Encoding.ASCII.GetString(data);
                if (str == "<SP Widget 1.00>")
                {
                    // Marker found: the file holds a header with an entry list; anything else,
                    // type 0, is read as one single entry, and ret is false only when reading
                    // throws.
                    type = 1;
                }
                else
                {
                    type = 0;
                }
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }

        // ヘッダ情報読み込み
        private int readHeadLength(FileStream fs)
        {
            // Returns 0 when the read throws, which AesForm_Shown treats as an error.
            int ret = 0;
            try
            {
                byte[] data = new byte[4];
                fs.Read(data, 0, data.Length);
                ret = BitConverter.ToInt32(data, 0);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }

        // ファイルリスト読み込み
        private bool readFileList(FileStream fs, int length)
        {
            bool ret = false;
            try
            {
                // The header length counts the 16-byte marker and the 4-byte length, so the list
                // takes length - 20 bytes: a length of 120 gives 100 bytes; a length under 20
                // throws and the method returns false.
                byte[] data = new byte[length - 20];
                fs.Read(data, 0, data.Length);
                int pos = 0;
                int startPos = 0;
                // Entry data begins right after the header, so the first entry's offset is the
                // header length itself.
                long nowPos = length;
                while (pos != data.Length)
                {
                    // 区切り文字 '*' があったら
                    // The names are UTF-16, so the '*' that ends one is the two bytes 2A 00 at an
                    // even offset.
                    if (data[pos] == '*' && data[pos + 1] == 0)
                    {
                        // The bytes from startPos up to the terminator form the name.
                        byte[] filename = new byte[pos - startPos];
                        Array.Copy(data, startPos, filename, 0, filename.Length);
                        string entryName = Encoding.Unicode.GetString(filename);
                        // A rooted name or one with a ".." segment fails the whole list, which
                        // AesForm_Shown reports as a read error.
                        if (!isRelativeEntry(entryName))
                        {
                            return false;
                        }
                        files.Add(entryName);
                        checkFolderList(files[files.Count - 1]);
                        // Offset of this entry's data.
                        filesInfo.Add(nowPos);

                        pos += 2;
                        // Each name is followed by 40 bytes, five 64-bit values; when fewer
                        // remain, startPos stays and scanning goes on.
                        if (data.Length - pos >= 40)
                        {
                            byte[] fileLength = new byte[8];
                            for (int i = 0; i < 5; i++)
                            {
                                Array.Copy(data, pos, fileLength, 0, 8);
                                long nowFileLength = BitConverter.ToInt64(fileLength, 0);
                                if (i == 0)
                                {
                                    // Only the first value advances the offset: with a header of
                                    // 120 and a first value of 500, the next entry starts at 620.
                                    nowPos += nowFileLength;
                                }
                                filesInfo.Add(nowFileLength);
                                pos += 8;
                            }
                            startPos = pos;
                        }
                        continue;
                    }
                    pos += 2;
                }
                ret = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return ret;
        }

        // アーカイブ内のエントリ名が相対パスで上位フォルダを指さないか判定
        private static bool isRelativeEntry(string name)
        {
            // Rejects a path with a drive or leading separator and any segment that is "..", even
            // with spaces around it: "a\\..\\b" fails, "a\\b..c" passes.
            if (Path.IsPathRooted(name))
            {
                return false;
            }
            foreach (string part in name.Split('\\', '/'))
            {
                if (part.Trim() == "..")
                {
                    return false;
                }
            }
            return true;
        }

        // 指定したパスより上にあるパスをListに格納する
        private void checkFolderList(string name)
        {
            // Adds the folder holding name, then its parents by recursion: "a\\b\\c.txt" adds
            // "a\\b", then "a"; a name with no separator sits at the top and adds nothing.
            string[] list = name.Split('\\');
            // 一段目のファイルは無視
            if (list.Length == 1)
            {
                return;
            }
            // Drops the last segment and its separator.
            string folderPath = name.Substring(0, name.Length - list[list.Length - 1].Length - 1);
            // すでに登録されているか判定
            bool isExists = false;
            for (int j = 0; j < folders.Count; j++)
            {
                if (folders[j] == folderPath)
                {
                    isExists = true;
                    break;
                }
            }
            // Recursion stops at a folder already listed, since its parents were added along with
            // it.
            if (!isExists)
            {
                folders.Add(folderPath);
                // Its parents are listed too, also one that holds only folders.
                checkFolderList(folderPath);
            }
        }

        // TreeView にノードを追加する
        private void buildNode(string path)
        {
            // Follows existing nodes one segment at a time, then adds the rest: for "a\\b\\c" with
            // only "a" present, the walk stops at "b" and nodes "b" and "c" are added under "a".
            string[] pathList = path.Split('\\');
            TreeNode targetNode = rootNode;
            int targetNodeIndex = 0;
            bool isExists = false;
            for (; targetNodeIndex < pathList.Length; targetNodeIndex++)
            {
                isExists = false;
                // 既にあるかどうか判定
                for (int j = 0; j < targetNode.Nodes.Count; j++)
                {
                    if (targetNode.Nodes[j].Text == pathList[targetNodeIndex])
                    {
                        targetNode = targetNode.Nodes[j];
                        isExists = true;
                        break;
                    }
                }
                if (!isExists)
                {
                    break;
                }
            }
            while (targetNodeIndex < pathList.Length)
            {
                targetNode = addNode(targetNode, pathList[targetNodeIndex]);
                targetNodeIndex++;
            }
        }

        // Node の追加
        private TreeNode addNode(TreeNode parent, string text)
        {
            TreeNode add = new TreeNode();
            add.Text = text;
            // New nodes go last, so children keep the order they were added in.
            parent.Nodes.Add(add);
            return add;
        }

        // ListView の更新
        private void updateListView(TreeNode node)
        {
            // Rebuilds the list for node and records it in selectedNode; folderCount is reset with
            // it.
            selectedNode = node;
            listViewFile.Items.Clear();
            string path = "";
            string[] folderList = null;
            if (node.Parent != null)
            {
                // For a subfolder textBoxPath shows a form like "\\a\\b\\".
                path = node.FullPath.Substring(rootNode.FullPath.Length + 1);
                folderList = path.Split('\\');
                textBoxPath.Text = "";
                for (int i = 0; i < folderList.Length; i++)
                {
                    textBoxPath.Text += '\\' + folderList[i];
                }
                textBoxPath.Text += '\\';
                // In every subfolder listing row 0 is "..", which listViewFile_ItemActivate and
                // listViewFile_DrawSubItem detect by index.
                ListViewItem lvItem = new ListViewItem();
                lvItem.Text = "..";
                lvItem.ImageIndex = 0;
                listViewFile.Items.Add(lvItem);
                for (int i = 0; i < folders.Count; i++)
                {
                    if ((folders[i] + "\\").IndexOf(path + "\\") == 0)
                    {
                        string[] list = folders[i].Split('\\');
                        // Only direct children: a child has one segment more than path, so for
                        // "a", "a\\b" is listed but "a\\b\\c" is not.
                        if (list.Length == folderList.Length + 1)
                        {
                            // フォルダ
                            lvItem = new ListViewItem();
                            lvItem.Text = list[list.Length - 1];
                            lvItem.ImageIndex = 0;
                            listViewFile.Items.Add(lvItem);
                        }
                    }
                }
                // Minus one for the ".." row.
                folderCount = listViewFile.Items.Count - 1;
                for (int i = 0; i < files.Count; i++)
                {
                    if ((files[i] + "\\").IndexOf(path + "\\") == 0)
                    {
                        string[] list = files[i].Split('\\');
                        if (list.Length == folderList.Length + 1)
                        {
                            // ファイル
                            lvItem = new ListViewItem();
                            lvItem.Text = list[list.Length - 1];
                            lvItem.ImageIndex = 1;
                            listViewFile.Items.Add(lvItem);
                        }
                    }
                }
            }
            else
            {
                // At the top level each distinct first segment of folders is one row, in order of
                // first appearance.
                textBoxPath.Text = @"\";
                if (folders.Count != 0)
                {
                    List<string> topFolders = new List<string>();
                    for (int i = 0; i < folders.Count; i++)
                    {
                        string[] list = folders[i].Split('\\');
                        bool isNew = true;
                        for (int j = 0; j < topFolders.Count; j++)
                        {
                            if (topFolders[j] == list[0])
                            {
                                isNew = false;
                                break;
                            }
                        }
                        if (isNew)
                        {
                            ListViewItem lvItem = new ListViewItem();
                            lvItem.Text = list[0];
                            lvItem.ImageIndex = 0;
                            listViewFile.Items.Add(lvItem);
                            topFolders.Add(list[0]);
                        }
                    }
                    folderCount = listViewFile.Items.Count;
                }
                else
                {
                    // With no folders, the single row is the first entry.
                    ListViewItem lvItem = new ListViewItem();
                    lvItem.Text = files[0];
                    lvItem.ImageIndex = 1;
                    listViewFile.Items.Add(lvItem);
                }
            }
        }

        private void listViewFile_ItemActivate(object sender, EventArgs e)
        {
            // Only a single selected row is acted on.
            if (listViewFile.SelectedItems.Count == 1)
            {
                ListView.SelectedListViewItemCollection selectedItem = listViewFile.SelectedItems;
                ListViewItem item = selectedItem[0];
                // Below the top level row 0 is "..", so folder rows are shifted by one.
                int addValue = selectedNode.Level == 0 ? 0 : 1;
                if (addValue > 0)
                {
                    // Row 0 moves up to the parent folder.
                    if (item.Index == 0)
                    {
                        updateListView(selectedNode.Parent);
                        return;
                    }
                }
                // Folder rows map to child nodes by position: with the shift, row 2 opens
                // selectedNode.Nodes[1]; file rows do nothing, and in single-entry mode
                // folderCount is 0, so activating the row does nothing.
                if (item.Index - addValue < folderCount)
                {
                    int index = item.Index - addValue;
                    updateListView(selectedNode.Nodes[index]);
                }
            }
        }

        // 言語IDを入手
        private void GetLanguageID()
        {
            try
            {
                // Reads a DWORD value under the current user's registry; a missing key or value,
                // or a value that is not an int, leaves language at -1.
                RegistryKey rKey = Registry.CurrentUser;
                RegistryKey rKey2 = rKey.OpenSubKey("SOFTWARE\\JALVAVEL Widget");
                if (rKey2 != null)
                {
                    object obj = rKey2.GetValue("Language");
                    if (obj != null)
                    {
                        language = (int)obj;
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        private void listViewFile_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // The header is drawn by the system.
            e.DrawDefault = true;
        }

        private void listViewFile_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Below the top level row 0 ("..") is drawn by hand: background, folder image 20
            // pixels in and text 37 pixels in; other rows use the default drawing.
            int addValue = selectedNode.Level == 0 ? 0 : 1;
            if (e.ItemIndex < addValue)
            {
                e.DrawBackground();
                e.Graphics.DrawImage(e.Item.ImageList.Images[e.Item.ImageIndex], e.SubItem.Bounds.Location.X + 20, e.SubItem.Bounds.Location.Y);
                e.Graphics.DrawString(e.SubItem.Text, e.SubItem.Font, new SolidBrush(e.SubItem.ForeColor), e.SubItem.Bounds.Location.X + 37, e.SubItem.Bounds.Location.Y);
                return;
            }
            e.DrawDefault = true;
        }
    }
}
