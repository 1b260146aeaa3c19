/*
 * Shows a borderless picker with the machine as the tree root, the special folders and drives as
 * level-one nodes and, in lock and load modes, the selected folder's contents as a checkable list.
 * Folders load lazily: a node gets one placeholder child so it shows an expand glyph, and the
 * placeholder is swapped for real subfolders when the node is expanded or a path is opened by
 * code. Ticks in either view are turned into selectedList, a sorted list of "d+" folder and "f+"
 * file paths kept minimal so that no entry lies under another. The isTreeEntry and isListEntry
 * guards stop the check events raised by code changes from being recorded twice. The owner creates
 * the form with a mode, may call Setup_DefaultNodes or Setup_Target, uses createNode, editNode and
 * deleteNode for folder actions, and reads selectedList or getSelectTarget.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PrilaNor._0
{
    public class ExplorerFileBox : Form
    {
        const int GWL_STYLE = -16;
        const uint WS_CAPTION = 0xc00000;
        const uint WS_THICKFRAME = 0x40000;
        /// <summary>
        /// Tree-view item flag, state-image mask and set-item message that HideCheckBox sends to
        /// strip a node's checkbox image.
        /// </summary>
        const int TVIF_STATE = 8;
        const int TVIS_STATEIMAGEMASK = 0xF000;
        const int TV_FIRST = 0x1100;
        const int TVM_SETITEM = TV_FIRST + 63;
        const int CS_DROPSHADOW = 0x20000;

        /// <summary>
        /// Native tree-view item layout passed by pointer with TVM_SETITEM; HideCheckBox fills only
        /// mask, hItem, state and stateMask and leaves the rest zero or null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        /// <summary>
        /// Receives the icon handle and type name that SHGetFileInfo writes; the fixed string sizes
        /// give the struct the size passed as cbSizeFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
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

        const uint SHGFI_ICON = 0x000000100;     // get icon
        const uint SHGFI_LARGEICON = 0x000000000;     // get large icon
        const uint SHGFI_SMALLICON = 0x000000001;     // get small icon
        const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;     //  use passed dwFileAttribute
        const uint SHGFI_TYPENAME = 0x000000400;     // get type name
        /// <summary>
        /// With SHGFI_USEFILEATTRIBUTES the shell builds its answer from this attribute and the
        /// name's extension instead of reading the item, so the path need not exist.
        /// </summary>
        const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        /// <summary>
        /// Sent synchronously, so the unmanaged buffer passed as lParam can be freed as soon as the
        /// call returns.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Frees an icon handle that SHGetFileInfo handed back, once the image list holds its copy.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
        [DllImport("shell32.DLL", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath,
                    uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        /// <summary>
        /// Invoked from BeforeExpand, before a node's subfolders are read.
        /// </summary>
        public ExplorerFileBoxReady formScan = null;
        /// <summary>
        /// Invoked once the form is shown and after each expansion has filled its nodes and
        /// re-applied the checks.
        /// </summary>
        public ExplorerFileBoxReady formReady = null;
        private Language languageBase = null;
        /// <summary>
        /// The folder whose contents fill the list. AfterSelect and AfterCheck set it; it is null
        /// while the root is selected and after a delete.
        /// </summary>
        private TreeNode selectedNode = null;
        /// <summary>
        /// Type names kept parallel to listImage: slot 0 is the folder type and slot n+1 belongs to
        /// defaultType[n].
        /// </summary>
        private string[] defaultIconType;
        private string nodeLabel = "";
        /// <summary>
        /// Re-entry guards: while either is set, AfterCheck and ItemChecked return at once, so
        /// check changes made by code are not recorded as user choices.
        /// </summary>
        private bool isListEntry = false;
        private bool isTreeEntry = false;
        /// <summary>
        /// True only in lock and load modes; in backup mode updateListView does nothing.
        /// </summary>
        private bool needFileView = false;
        /// <summary>
        /// Number of folder rows at the top of the list. Rows with a smaller index are folders and
        /// get a "d+" prefix; the rest are files and get "f+".
        /// </summary>
        private int folderCount = 0;
        private int activeType = 0;

        private System.ComponentModel.IContainer components;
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
        private TreeNode rootNode = new TreeNode();
        /// <summary>
        /// Collects the special-folder and drive paths in the order their level-one nodes are
        /// added.
        /// </summary>
        private List<string> pathList = new List<string>();
        /// <summary>
        /// The selection result: each entry is "d+" or "f+" followed by a full path, kept sorted,
        /// with no entry inside a folder that is also listed.
        /// </summary>
        public List<string> selectedList = new List<string>();
        private DeviceInfo devices = new DeviceInfo();

        private ImageList treeImage = new ImageList();
        private ImageList listImage = new ImageList();
        /// <summary>
        /// Extensions whose icon and type name are fetched once per listing; listImage holds the
        /// folder image at 0 and defaultType[n]'s icon at n+1.
        /// </summary>
        private string[] defaultType = new string[] { ".txt", ".xls", ".ppt", ".pdf", ".zip", ".rar", ".ini", ".doc", ".jpg", ".bmp", ".rtf" };
        /// <summary>
        /// Lays out the panels for the given mode, prepares the tree icons and column captions, and
        /// adds the root node. Outside backup mode it also adds Desktop, Favorites and Documents as
        /// level-one nodes 0 to 2; drives are added later by the Shown handler.
        /// </summary>
        public ExplorerFileBox(int type, Language languageLibrary)
        {
            InitializeComponent();
            this.languageBase = languageLibrary;
            this.activeType = type;

            switch (type)
            {
                case Define.Enum_PopupForm_Load_And_Decompress:
                    {
                        // for load and decompress
                        this.needFileView = true;
                        this.Size = new Size(640, 285);
                        this.Location = new System.Drawing.Point(130, 15);

                        this.treeViewComputer.Location = new System.Drawing.Point(5, 0);
                        this.treeViewComputer.Size = new System.Drawing.Size(260, 285);

                        this.listViewContent.Location = new System.Drawing.Point(275, 0);
                        this.listViewContent.Size = new System.Drawing.Size(360, 285);
                        this.listViewContent.Visible = true;
                    }
                    break;
                case Define.Enum_PopupForm_Lock:
                    {
                        // for lock
                        this.needFileView = true;
                        this.Size = new Size(760, 262);
                        this.Location = new System.Drawing.Point(10, 10);

                        this.treeViewComputer.Location = new System.Drawing.Point(0, 0);
                        this.treeViewComputer.Size = new System.Drawing.Size(240, 260);

                        this.listViewContent.Location = new System.Drawing.Point(245, 0);
                        this.listViewContent.Size = new System.Drawing.Size(515, 260);
                        this.listViewContent.Visible = true;
                    }
                    break;
                case Define.Enum_PopupForm_Backup_Device:
                    {
                        // for backup device
                        this.needFileView = false;
                        this.Size = new Size(640, 290);
                        this.Location = new System.Drawing.Point(130, 15);

                        this.treeViewComputer.Location = new System.Drawing.Point(5, 0);
                        this.treeViewComputer.Size = new System.Drawing.Size(330, 290);
                        // The backup picker chooses a single drive, so the tree shows no
                        // checkboxes.
                        this.treeViewComputer.CheckBoxes = false;

                        // Backup mode shows the drive table in place of the file list, with
                        // localized size captions.
                        this.listViewDevice.Location = new System.Drawing.Point(345, 0);
                        this.listViewDevice.Size = new System.Drawing.Size(290, 290);
                        this.listViewDevice.Visible = true;
                        this.listViewDevice.Columns[1].Text = this.languageBase.ReadString("Total space", true);
                        this.listViewDevice.Columns[2].Text = this.languageBase.ReadString("Space available", true);
                    }
                    break;
            }

            /** initial explorer window **/
            // tree image
            ExplorerFileBox.SHFILEINFO shinfo = new ExplorerFileBox.SHFILEINFO();
            // A null path with the directory attribute returns the shell's generic small folder
            // icon, which becomes tree image 0.
            ExplorerFileBox.SHGetFileInfo(
                    null, FILE_ATTRIBUTE_DIRECTORY, ref shinfo,
                    (uint)Marshal.SizeOf(shinfo),
                    SHGFI_USEFILEATTRIBUTES | SHGFI_ICON
                    | SHGFI_SMALLICON);
            // Other code depends on this image order: 0 shell folder, 1 closed folder, 2 open
            // folder, 3 removable drive.
            this.treeImage.Images.Add(Icon.FromHandle(shinfo.hIcon));
            this.treeImage.Images.Add(Properties.Resources.directory);
            this.treeImage.Images.Add(Properties.Resources.directoryOpen);
            this.treeImage.Images.Add(Properties.Resources.SP_UFD);
            this.treeViewComputer.ImageList = this.treeImage;

            this.listViewContent.Columns[0].Text = this.languageBase.ReadString("File", true);
            this.listViewContent.Columns[1].Text = this.languageBase.ReadString("Size", true);
            this.listViewContent.Columns[2].Text = this.languageBase.ReadString("Type", true);
            this.listViewContent.Columns[3].Text = this.languageBase.ReadString("Revise time", true);

            this.rootNode.Text = Environment.MachineName;
            this.treeViewComputer.Nodes.Add(rootNode);

            // The three special folders take level-one indexes 0 to 2. The event handlers rely on
            // this to tell them from the drives, which follow at index 3 and up.
            if (type != Define.Enum_PopupForm_Backup_Device)
            {
                TreeNode desktopNode = new TreeNode();
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                pathList.Add(desktopPath);
                desktopNode.Text = "Desktop";
                // A node's Name holds its full path; Nodes.Find, renaming and listing all look
                // nodes up by this key.
                desktopNode.Name = desktopPath;
                desktopNode.ImageIndex = 1;
                rootNode.Nodes.Add(desktopNode);

                string favoritePath = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                pathList.Add(favoritePath);
                TreeNode favoritesNode = new TreeNode();
                favoritesNode.Text = "Favority";
                favoritesNode.Name = favoritePath; ;
                favoritesNode.ImageIndex = 1;
                rootNode.Nodes.Add(favoritesNode);

                
                string documentPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                pathList.Add(documentPath);
                TreeNode documentsNode = new TreeNode();
                documentsNode.Text = "Document";
                documentsNode.Name = documentPath;
                documentsNode.ImageIndex = 1;
                rootNode.Nodes.Add(documentsNode);
            }
        }

        /// <summary>
        /// Rereads the selected folder into the list with isTreeEntry set, so the checks re-applied
        /// there are not fed back into selectedList.
        /// </summary>
        public void scanListView()
        {
            if (this.selectedNode != null)
            {
                this.isTreeEntry = true;
                updateListView(this.selectedNode.Name);
                this.isTreeEntry = false;
            }
        }

        /// <summary>
        /// Empties the selection and unticks every list row and tree node; the guard keeps the
        /// resulting check events from writing to selectedList.
        /// </summary>
        public void cleanSelectedContent()
        {
            this.isTreeEntry = true;
            this.selectedList.Clear();
            foreach (ListViewItem item in this.listViewContent.Items)
            {
                item.Checked = false;
            }
            cleanSelectedNode(rootNode);
            this.isTreeEntry = false;
        }

        /// <summary>
        /// Walks every descendant depth-first. The root itself is left as it is, since BeforeCheck
        /// never lets it be checked.
        /// </summary>
        private void cleanSelectedNode(TreeNode node)
        {
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = false;
                cleanSelectedNode(child);
            }
        }

        private void ExplorerFileBox_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds one level-one node per drive found, in the same order as devices.removable and
        /// devices.info, so a drive node's position gives its index into those arrays.
        /// </summary>
        private void ExplorerFileBox_Shown(object sender, EventArgs e)
        {
            List<string> devicesList = new List<string>();
            this.devices.scanDevice(ref devicesList);

            for (int i = 0; i < devicesList.Count; i++)
            {
                TreeNode driveNode = new TreeNode();
                // The node text is the drive path less its trailing backslash ("C:", or a mount
                // point such as "/"), while Name keeps the full path.
                driveNode.Text = devicesList[i].TrimEnd('\\');
                driveNode.Name = devicesList[i];
                rootNode.Nodes.Add(driveNode);
                // Non-removable drives keep the tree's default image.
                if (this.devices.removable[i])
                {
                    driveNode.ImageIndex = 3;
                }

                if (this.activeType == Define.Enum_PopupForm_Backup_Device)
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = driveNode.Text;
                    item.SubItems.Add(PublicLibrary.FormatFileSize(this.devices.info[i].TotalSize));
                    item.SubItems.Add(PublicLibrary.FormatFileSize(this.devices.info[i].TotalFreeSpace));
                    this.listViewDevice.Items.Add(item);
                }

                pathList.Add(devicesList[i]);
            }
            rootNode.Text = Environment.MachineName;

            // Each level-one node gets a placeholder child if it has any listable subfolder, so an
            // expand glyph appears without reading deeper.
            for (int i = 0; i < rootNode.GetNodeCount(false); i++)
            {
                updateFolderList(rootNode.Nodes[i]);
            }
            rootNode.Expand();

            // In backup mode the last drive node is preselected, which raises AfterSelect.
            if (this.activeType == Define.Enum_PopupForm_Backup_Device)
            {
                treeViewComputer.SelectedNode = rootNode.Nodes[rootNode.Nodes.Count - 1];
            }

            if (this.formReady != null)
            {
                this.formReady.Invoke();
            }
        }

        /// <summary>
        /// Starts in-place renaming only below level one, so the root, the special folders and the
        /// drives cannot be renamed; treeViewComputer_AfterLabelEdit handles the result.
        /// </summary>
        public void editNode()
        {
            if (selectedNode != null && selectedNode.Level > 1)
            {
                this.treeViewComputer.LabelEdit = true;
                if (selectedNode.IsEditing == false)
                {
                    this.nodeLabel = selectedNode.Text;
                    selectedNode.BeginEdit();
                }
            }
        }

        /// <summary>
        /// A null label means the user cancelled. An empty label, a sibling with the same text, or
        /// a label that IsSpecialSymbolsInline flags reopens the editor. Otherwise the folder is
        /// moved on disk before the node keeps the new text.
        /// </summary>
        private void treeViewComputer_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label != null)
            {
                if (e.Label.Length > 0)
                {
                    bool hasRepeat = false;
                    // The edited node is itself among its parent's children, so a label equal to
                    // its current text also counts as a repeat.
                    foreach (TreeNode item in e.Node.Parent.Nodes)
                    {
                        if (item.Text == e.Label)
                        {
                            hasRepeat = true;
                            break;
                        }
                    }

                    if (hasRepeat == true)
                    {
                        MessageBox.Show(this.languageBase.ReadString("This folder name already exists", true));
                        e.CancelEdit = true;
                        e.Node.BeginEdit();
                    }
                    else
                    {
                        // check the label to avoid illegal format
                        if (PublicLibrary.IsSpecialSymbolsInline(e.Label) == false)
                        {
                            // begin rename real file or folder
                            string oldName = e.Node.Name;
                            // Keeps the old parent part and swaps the last segment: Name
                            // "C:\a\old" with label "new" gives "C:\a\new".
                            string newName = oldName.Substring(0, oldName.Length - Path.GetFileName(oldName).Length) + e.Label;
                            try
                            {
                                // The node's Name follows the folder only after the move succeeds;
                                // if the move throws, cancelling restores the old text and Name
                                // stays unchanged.
                                Directory.Move(oldName, newName);
                                e.Node.Name = newName;
                                // Loaded subfolders are read again under the new path, and ticked
                                // entries inside the folder take it too.
                                e.Node.Collapse();
                                e.Node.Nodes.Clear();
                                updateFolderList(e.Node);
                                for (int k = 0; k < selectedList.Count; k++)
                                {
                                    if (CheckIsParentOrSame(selectedList[k], oldName))
                                    {
                                        selectedList[k] = selectedList[k].Substring(0, 2) + newName + selectedList[k].Substring(2 + oldName.Length);
                                    }
                                }
                                e.Node.EndEdit(false);
                            }
                            catch (Exception ee)
                            {
                                ee.ToString();
                                e.CancelEdit = true;
                            }
                        }
                        else
                        {
                            e.CancelEdit = true;
                            e.Node.BeginEdit();
                        }
                    }
                }
                else
                {
                    e.CancelEdit = true;
                    e.Node.BeginEdit();
                }
            }
            else
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Creates a folder under the selected node on disk and adds its node. The name is the
        /// localized "New Folder" text, numbered when that name is already taken.
        /// </summary>
        public void createNode()
        {
            if (selectedNode != null)
            {
                string newFolder = this.languageBase.ReadString("New Folder", true);
                int sameNameCount = 0;
                // A node still holding only the placeholder gets its real subfolders first, so the
                // new node joins them.
                if (selectedNode.GetNodeCount(false) == 1 && selectedNode.Nodes[0].Text == "JALVAVEL Widget Empty Nmae (Dana)")
                {
                    updateFolderList(selectedNode);
                }
                // Counts loaded children named exactly like the base text, or like the base text
                // followed by a suffix whose second character is "(" and last character is ")",
                // such as " (2)".
                foreach (TreeNode child in selectedNode.Nodes)
                {
                    if (child.Text.IndexOf(newFolder) == 0)
                    {
                        if (child.Text.Length > newFolder.Length)
                        {
                            string lastWord = child.Text.Substring(newFolder.Length);
                            if (lastWord.Length > 1 && lastWord.Substring(1, 1) == "(" && lastWord.Substring(lastWord.Length - 1, 1) == ")")
                            {
                                sameNameCount++;
                            }
                        }
                        else
                        {
                            sameNameCount++;
                        }
                    }
                }

                // Any such child forces numbering, and the first " (n)" counting up from 1 that no
                // child uses is chosen. Example: children "New Folder" and "New Folder (1)" give
                // sameNameCount 2; (1) is taken, so "New Folder (2)" is used.
                if (sameNameCount != 0)
                {
                    int counter = 1;
                    while (true)
                    {
                        string newFolderName = newFolder + " (" + counter.ToString() + ")";
                        bool isRepeat = false;
                        foreach (TreeNode child in selectedNode.Nodes)
                        {
                            if (child.Text == newFolderName)
                            {
                                isRepeat = true;
                                break;
                            }
                        }
                        if (isRepeat == false)
                        {
                            newFolder = newFolderName;
                            break;
                        }

                        counter++;
                    }
                }

                try
                {
                    string newPath = Path.Combine(selectedNode.Name, newFolder);
                    // The node is added only after the directory exists, so a failed create leaves
                    // the tree unchanged and only shows the localized message.
                    Directory.CreateDirectory(newPath);

                    TreeNode node = new TreeNode();
                    node.Text = newFolder;
                    node.Name = newPath;
                    node.ImageIndex = 1;
                    selectedNode.Nodes.Add(node);
                    selectedNode.Expand();
                }
                catch (Exception e)
                {
                    e.ToString();
                    MessageBox.Show(this.languageBase.ReadString("Create folder fail", true));
                }
            }
        }

        /// <summary>
        /// After a Yes answer, deletes the selected folder with all its contents, then removes its
        /// node, empties the list and clears selectedNode so later calls see no selection. As
        /// with renaming, the root, the special folders and the drives cannot be deleted.
        /// </summary>
        public void deleteNode()
        {
            if (selectedNode != null && selectedNode.Level > 1)
            {
                DialogResult result = MessageBox.Show(this.languageBase.ReadString("Are you sure to delete folder ?", true) + " (Y/N)",
                                                        this.languageBase.ReadString("Notice", true), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    try
                    {
                        Directory.Delete(selectedNode.Name, true);
                        selectedNode.Remove();
                        listViewContent.Items.Clear();
                        selectedNode = null;
                    }
                    catch (Exception ee)
                    {
                        MessageBox.Show(ee.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns the selected node's full path, or an empty string when nothing or only the root
        /// is selected.
        /// </summary>
        public string getSelectTarget()
        {
            string result = "";
            if (selectedNode != null && selectedNode.Level > 0)
            {
                result = selectedNode.Name;
            }
            return result;
        }

        /// <summary>
        /// Restores a saved selection given as "d+" or "f+" paths. Folder entries open the tree
        /// down to the folder and tick its node. File entries open their parent folder and are
        /// added only if the file still exists.
        /// </summary>
        public void Setup_DefaultNodes(List<string> selectedList_tmp)
        {
            string lastTargetPath = "";
            string real_path;
            foreach (string full_path in selectedList_tmp)
            {
                // Drops a trailing backslash and the two-character prefix, so "d+C:\a\" becomes
                // "C:\a".
                real_path = full_path.TrimEnd('\\').Substring(2);

                if (full_path.Substring(0, 1) == "d")
                {
                    AddUnderNodes(real_path);
                    TreeNode[] nodes = this.treeViewComputer.Nodes.Find(real_path, true);
                    if (nodes.Length > 0)
                    {
                        this.treeViewComputer.SelectedNode = nodes[0];
                        this.treeViewComputer.SelectedNode.Checked = true;
                        updateSelectedList(full_path, true);
                    }
                    lastTargetPath = real_path;
                }
                else
                {
                    lastTargetPath = Path.GetDirectoryName(real_path);
                    AddUnderNodes(lastTargetPath);
                    if (File.Exists(real_path) == true)
                    {
                        // File entries go straight into selectedList, bypassing the merging and
                        // sorting done by updateSelectedList.
                        selectedList.Add(full_path);
                    }
                }
            }

            // Selecting the last folder touched raises AfterSelect, which lists that folder and
            // ticks the rows found in selectedList.
            TreeNode[] target_nodes = this.treeViewComputer.Nodes.Find(lastTargetPath, true);
            if (target_nodes.Length > 0)
            {
                this.treeViewComputer.SelectedNode = target_nodes[0];
            }
        }

        /// <summary>
        /// Opens the tree down to path and selects the first node whose Name matches. Returns false
        /// when no node carries that path.
        /// </summary>
        public bool Setup_Target(string path)
        {
            AddUnderNodes(path);

            TreeNode[] nodes = this.treeViewComputer.Nodes.Find(path, true);
            if (nodes.Length > 0)
            {
                this.treeViewComputer.SelectedNode = nodes[0];
                return true;
            }
            return false;
        }
        #region TreeView Event
        /// <summary>
        /// Owner-draws the node text. Outside backup mode, the root and the drive nodes (level one,
        /// index 3 and up) lose their checkbox and use default drawing. Other nodes get a light
        /// blue background when they are selectedNode and a white one otherwise.
        /// </summary>
        private void treeViewComputer_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            bool clearCheckBox = false;
            if (this.activeType == Define.Enum_PopupForm_Backup_Device)
            {
                clearCheckBox = false;
            }
            else if (e.Node.Level == 0
                    || (e.Node.Level == 1 && e.Node.Index > 2))
            {
                clearCheckBox = true;
            }

            if (clearCheckBox == true)
            {
                HideCheckBox(e.Node);
                e.DrawDefault = true;
            }
            else if (selectedNode == e.Node)
            {
                e.Graphics.FillRectangle(Brushes.LightBlue, e.Node.Bounds);
                e.Graphics.DrawString(e.Node.Text, e.Node.TreeView.Font,
                    Brushes.Black, e.Node.Bounds.X, e.Node.Bounds.Y);
            }
            else
            {
                e.Graphics.FillRectangle(Brushes.White, e.Node.Bounds);
                e.Graphics.DrawString(e.Node.Text, e.Node.TreeView.Font,
                    Brushes.Black, e.Node.Bounds.X, e.Node.Bounds.Y);
            }
        }

        /// <summary>
        /// Once a node opens, its placeholder is replaced by real subfolders and each new child
        /// gets its own placeholder, so the next level also shows expand glyphs.
        /// </summary>
        private void treeViewComputer_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level > 0)
            {
                updateFolderList(e.Node);
                foreach (TreeNode child in e.Node.Nodes)
                {
                    updateFolderList(child);
                }
                // New child nodes start unticked, so every "d+" entry is looked up again and all
                // nodes with that path are ticked. No guard is set here, so each tick also passes
                // through AfterCheck.
                for (int k = 0; k < selectedList.Count; k++)
                {
                    if (selectedList[k].Substring(0, 1) == "d")
                    {
                        // Substring(2) drops the "d+" prefix to give the node Name.
                        TreeNode[] nodes = this.treeViewComputer.Nodes.Find(selectedList[k].Substring(2), true);
                        if (nodes.Length > 0)
                        {
                            for (int i = 0; i < nodes.Length; i++)
                            {
                                if (nodes[i].Checked == false)
                                {
                                    nodes[i].Checked = true;
                                }
                            }
                        }
                    }
                }
                if (this.formReady != null)
                {
                    this.formReady.Invoke();
                }
            }
        }

        /// <summary>
        /// Switches folder nodes to the open-folder image before they expand, while drives keep
        /// theirs. formScan is raised before AfterExpand reads the subfolders.
        /// </summary>
        private void treeViewComputer_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Level > 0)
            {
                if (e.Node.Level == 1)
                {
                    // At level one, only indexes 0 to 2 are special folders, and only outside
                    // backup mode; in backup mode the drives start at index 0.
                    if (this.activeType != Define.Enum_PopupForm_Backup_Device && Convert.ToInt16(e.Node.Index) < 3)
                    {
                        e.Node.ImageIndex = 2;
                        e.Node.SelectedImageIndex = 2;
                    }
                }
                else
                {
                    e.Node.ImageIndex = 2;
                    e.Node.SelectedImageIndex = 2;
                }
                if (this.formScan != null)
                {
                    this.formScan.Invoke();
                }
            }
        }

        /// <summary>
        /// Mirrors BeforeExpand: folder nodes go back to the closed-folder image.
        /// </summary>
        private void treeViewComputer_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Level > 0)
            {
                if (e.Node.Level == 1)
                {
                    if (this.activeType != Define.Enum_PopupForm_Backup_Device
                        && Convert.ToInt16(e.Node.Index) < 3)
                    {
                        e.Node.ImageIndex = 1;
                        e.Node.SelectedImageIndex = 1;
                    }
                }
                else
                {
                    e.Node.ImageIndex = 1;
                    e.Node.SelectedImageIndex = 1;
                }
            }
        }

        /// <summary>
        /// Makes the node the current folder, refreshes its icon and lists its contents. Choosing
        /// the root clears the list and selectedNode instead.
        /// </summary>
        private void treeViewComputer_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level > 0)
            {
                this.selectedNode = e.Node;
                if (e.Node.Level == 1)
                {
                    if (this.activeType == Define.Enum_PopupForm_Backup_Device)
                    {
                        // In backup mode only drives sit at level one, so the node index is the
                        // drive index.
                        int index = Convert.ToInt16(e.Node.Index);
                        if (this.devices.removable[index])
                        {
                            e.Node.ImageIndex = 3;
                            e.Node.SelectedImageIndex = 3;
                        }
                    }
                    else if (Convert.ToInt16(e.Node.Index) < 3)
                    {
                        if (e.Node.IsExpanded == true)
                        {
                            e.Node.ImageIndex = 2;
                            e.Node.SelectedImageIndex = 2;
                        }
                        else
                        {
                            e.Node.ImageIndex = 1;
                            e.Node.SelectedImageIndex = 1;
                        }
                    }
                    else
                    {
                        // Outside backup mode the three special folders come first, so the drive
                        // index is the node index minus 3; node 5 maps to drive 2.
                        int index = Convert.ToInt16(e.Node.Index) - 3;
                        if (this.devices.removable[index])
                        {
                            e.Node.ImageIndex = 3;
                            e.Node.SelectedImageIndex = 3;
                        }
                    }
                }
                else
                {
                    if (e.Node.IsExpanded == true)
                    {
                        e.Node.ImageIndex = 2;
                        e.Node.SelectedImageIndex = 2;
                    }
                    else
                    {
                        e.Node.ImageIndex = 1;
                        e.Node.SelectedImageIndex = 1;
                    }
                }

                // The guard keeps the row ticks made while listing from being recorded as user
                // choices.
                this.isTreeEntry = true;
                updateListView(e.Node.Name);
                this.isTreeEntry = false;

                // Repaints so the owner-drawn highlight moves to the new selectedNode.
                treeViewComputer.Refresh();
            }
            else
            {
                listViewContent.Items.Clear();
                selectedNode = null;
            }
        }

        /// <summary>
        /// The root stands for the machine and can never be ticked.
        /// </summary>
        private void treeViewComputer_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Parent == null)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Handles a user tick on a folder node. It records the node and makes it current, then
        /// applies the same state to every node with that path and to all their descendants. When
        /// the node is unticked, it also clears ticked ancestors.
        /// </summary>
        private void treeViewComputer_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (isTreeEntry || isListEntry)
            {
                return;
            }
            else
            {
                // Set before the cascade, so every nested check change returns early from this
                // handler and from the list handler.
                isTreeEntry = true;
                // Adding a folder drops any entries inside it; removing drops only the exact
                // entry.
                updateSelectedList("d+" + e.Node.Name, e.Node.Checked);
                selectedNode = e.Node;
                // A folder can appear both under a special folder and under its drive, so every
                // node with this Name is updated.
                TreeNode[] nodes = this.treeViewComputer.Nodes.Find(e.Node.Name, true);
                for (int i = 0; i < nodes.Length; i++)
                {
                    nodes[i].Checked = e.Node.Checked;
                    SetChildNodeCheckedState(nodes[i], e.Node.Checked);
                    if (e.Node.Checked == false)
                    {
                        SetParentNodeCheckedState(nodes[i], e.Node.Checked);
                    }
                }

                // Relists the folder with the guard still set, so the row ticks follow the new
                // selection without being recorded.
                updateListView(e.Node.Name);
                isTreeEntry = false;
                treeViewComputer.Refresh();
            }
        }

        /// <summary>
        /// Ticks or unticks every descendant in the tree only and leaves selectedList alone; the
        /// list handler records the change itself.
        /// </summary>
        private void ModifyChildNodeCheckedState(TreeNode currNode, bool isCheckedOrNot)
        {
            if (currNode.Nodes == null) return;
            foreach (TreeNode item in currNode.Nodes)
            {
                item.Checked = isCheckedOrNot;
                ModifyChildNodeCheckedState(item, isCheckedOrNot);
            }
        }
        #endregion
        #region ListView Check Event
        /// <summary>
        /// Handles a user tick on a list row: mirrors it onto the matching child node, then records
        /// either the whole current folder or only that row.
        /// </summary>
        private void listViewContent_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (isListEntry || isTreeEntry)
            {
                return;
            }
            else
            {
                isListEntry = true;
                // Rows and child nodes are matched by display text; file rows have no node, so
                // they match nothing.
                foreach (TreeNode item in selectedNode.Nodes)
                {
                    if (item.Text == e.Item.Text)
                    {
                        item.Checked = e.Item.Checked;
                        ModifyChildNodeCheckedState(item, e.Item.Checked);
                        break;
                    }
                }

                if (e.Item.Checked == true)
                {
                    // If this tick completes the folder, the folder itself is recorded, which
                    // absorbs the entries of its rows. Drive nodes have a colon in their text, so
                    // they are never recorded whole. Example: ticking the third of three rows in
                    // C:\a records "d+C:\a".
                    if (fileBoxCheckedCount() == listViewContent.Items.Count && selectedNode.Text.IndexOf(":") == -1)  // 避免disk共有根目录被记录挂
                    {
                        updateSelectedList("d+" + selectedNode.Name, true);
                        selectedNode.Checked = true;
                    }
                    else
                    {
                        string path = Path.Combine(selectedNode.Name, e.Item.Text);
                        // Folders are listed before files, so the row index tells which prefix to
                        // use.
                        if (e.Item.Index < folderCount)
                        {
                            updateSelectedList("d+" + path, true);
                        }
                        else
                        {
                            updateSelectedList("f+" + path, true);
                        }
                    }
                }
                else
                {
                    // A ticked count plus one equal to the row count means every row was ticked
                    // before this untick. The folder is then unticked and removed along with its
                    // ticked ancestors, and the rows still ticked are recorded one by one.
                    // Example: unticking x.txt in a full three-row C:\a replaces "d+C:\a" with the
                    // two remaining paths.
                    if (fileBoxCheckedCount() + 1 == listViewContent.Items.Count && selectedNode.Text.IndexOf(":") == -1)  // 避免disk共有根目录被记录挂
                    {
                        selectedNode.Checked = false;
                        setParentNodeCheckedStateUnlessDrive(selectedNode, false);
                        updateSelectedList("d+" + selectedNode.Name, false);
                        int counter = 0;
                        foreach (ListViewItem item in listViewContent.Items)
                        {
                            if (item.Checked == true)
                            {
                                string path = Path.Combine(selectedNode.Name, item.Text);

                                if (item.Index < folderCount)
                                {
                                    updateSelectedList("d+" + path, true);
                                }
                                else
                                {
                                    updateSelectedList("f+" + path, true);
                                }
                            }
                            counter++;
                        }
                    }
                    else
                    {
                        string path = Path.Combine(selectedNode.Name, e.Item.Text);
                        if (e.Item.Index < folderCount)
                        {
                            updateSelectedList("d+" + path, false);
                        }
                        else
                        {
                            updateSelectedList("f+" + path, false);
                        }
                    }
                }
                isListEntry = false;
            }
        }
        #endregion

        #region Node Method
        // here, I want to hide the checkbox of node.
        private void HideCheckBox(TreeNode node)
        {
            // Clears the node's state image, which is what draws its checkbox, by sending
            // TVM_SETITEM with only the state-image bits in the mask and a zero state. The item is
            // built in unmanaged memory because the message takes a pointer, and the buffer is
            // freed once the synchronous SendMessage returns.
            ExplorerFileBox.TVITEM ti = new ExplorerFileBox.TVITEM();
            ti.hItem = node.Handle;
            ti.mask = TVIF_STATE;
            ti.stateMask = TVIS_STATEIMAGEMASK;
            ti.state = 0;
            IntPtr lpTreeItem = Marshal.AllocHGlobal(Marshal.SizeOf(ti));
            Marshal.StructureToPtr(ti, lpTreeItem, false);
            SendMessage(node.TreeView.Handle, TVM_SETITEM, IntPtr.Zero, lpTreeItem);
            Marshal.FreeHGlobal(lpTreeItem);
        }

        /// <summary>
        /// Rebuilds listImage for each listing: the folder image comes first, then one icon per
        /// defaultType extension, with defaultIconType holding the matching type names. A known
        /// extension at position n therefore always uses image n+1.
        /// </summary>
        private void buildFileImageList()
        {
            this.listImage.Dispose();
            this.listImage = new ImageList();
            this.defaultIconType = new string[this.defaultType.Length + 1];

            this.listImage.Images.Add(Properties.Resources.directory);
            string defaultFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            ExplorerFileBox.SHFILEINFO shinfo = new ExplorerFileBox.SHFILEINFO();
            // Only the type name from this call is kept; it becomes the folder type shown in the
            // list.
            ExplorerFileBox.SHGetFileInfo(
                    defaultFolderPath, FILE_ATTRIBUTE_DIRECTORY, ref shinfo,
                    (uint)Marshal.SizeOf(shinfo),
                    SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME);
            this.defaultIconType[0] = shinfo.szTypeName;
            ExplorerFileBox.DestroyIcon(shinfo.hIcon);

            for (int i = 0; i < this.defaultType.Length; i++)
            {
                // Passing only the extension with SHGFI_USEFILEATTRIBUTES gives the registered
                // icon and type name for that kind of file.
                ExplorerFileBox.SHGetFileInfo(
                        this.defaultType[i], 128, ref shinfo,
                        (uint)Marshal.SizeOf(shinfo),
                        SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME);

                // If no icon can be built from the handle, a resource image and the type name
                // "null" fill the slot so later indexes stay aligned.
                try
                {
                    this.listImage.Images.Add(Icon.FromHandle(shinfo.hIcon));
                    this.defaultIconType[i + 1] = shinfo.szTypeName;
                }
                catch (Exception)
                {
                    this.listImage.Images.Add(Properties.Resources.VelleNor_64);
                    this.defaultIconType[i + 1] = "null";
                }
                ExplorerFileBox.DestroyIcon(shinfo.hIcon);
            }
            this.listViewContent.SmallImageList = this.listImage;
        }

        /// <summary>
        /// Loads folders lazily. A node with no children gets one placeholder child if it has at
        /// least one listable subfolder. A node whose only child is the placeholder has it replaced
        /// by all listable subfolders. Any other node is left alone, and folders that cannot be
        /// read are skipped silently.
        /// </summary>
        private void updateFolderList(TreeNode node)
        {
            bool fillNode = false;

            // A single real child means the node is already filled, so nothing is done.
            if (node.GetNodeCount(false) == 1)
            {
                if (node.Nodes[0].Text == "JALVAVEL Widget Empty Nmae (Dana)")
                {
                    node.Nodes[0].Remove();
                    fillNode = true;
                }
                else
                {
                    return;
                }
            }
            else if (node.GetNodeCount(false) != 0)
            {
                return;
            }

            string path = node.Name;
            try
            {
                string[] subDirectories = Directory.GetDirectories(path);
                for (int i = 0; i < subDirectories.Length; i++)
                {
                    try
                    {
                        FileAttributes attrs = File.GetAttributes(subDirectories[i]);
                        // Reparse points, compressed folders, the recycle bin and System Volume
                        // Information are left out; the last two names are compared
                        // case-insensitively.
                        if ((attrs & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint //sys file
                            || ((attrs & FileAttributes.Directory) == FileAttributes.Directory && (attrs & FileAttributes.Compressed) == FileAttributes.Compressed) // compress file
                            )
                        {
                            continue;
                        }

                        string name = Path.GetFileName(subDirectories[i]);
                        if (name.ToLower() == "$recycle.bin" || name.ToLower() == "system volume information") continue;
                        TreeNode subNode = new TreeNode();
                        if (fillNode == true)
                        {
                            subNode.Text = name;
                            subNode.ImageIndex = 1;
                            subNode.Name = subDirectories[i];
                            node.Nodes.Add(subNode);
                        }
                        else
                        {
                            // The placeholder keeps a real subfolder path in Name but a fixed
                            // text, which is how later code recognises it; one is enough to show
                            // the glyph, hence the break.
                            subNode.Text = "JALVAVEL Widget Empty Nmae (Dana)";
                            subNode.ImageIndex = 1;
                            subNode.Name = subDirectories[i];
                            node.Nodes.Add(subNode);
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }
                }
            }
            catch (Exception ee)
            {
                ee.ToString();
            }
        }

        // check child if need to be checked
        private void SetChildNodeCheckedState(TreeNode currNode, bool isCheckedOrNot)
        {
            // Pushes a state down the whole subtree and records each folder and, through
            // SelectFilesByPath, each file directly inside it. When ticking, those additions are
            // absorbed because an ancestor is already listed; when unticking, each folder and file
            // entry is removed.
            if (currNode.Nodes == null) return;

            foreach (TreeNode item in currNode.Nodes)
            {
                item.Checked = isCheckedOrNot;

                updateSelectedList("d+" + item.Name, isCheckedOrNot);
                SelectFilesByPath(item.Name, isCheckedOrNot);

                SetChildNodeCheckedState(item, isCheckedOrNot);
            }
        }

        // check parent if need to be checked
        private void SetParentNodeCheckedState(TreeNode currNode, bool isCheckedOrNot)
        {
            // Walks up from the parent. Ticking marks the parent only when all its children are
            // ticked, records or drops it to match, and continues upward. Unticking acts only if
            // the parent was ticked: it unticks and drops it, continues upward, then re-records
            // the parent's still-ticked children and its own files. Example: with "d+C:\a" listed,
            // unticking C:\a\b leaves its ticked siblings and the files of C:\a as separate
            // entries.
            if (currNode.Parent == null) 
                return;

            if (isCheckedOrNot)
            {
                bool checkDone = true;
                foreach (TreeNode item in currNode.Parent.Nodes)
                {
                    if (item.Checked == false)
                    {
                        checkDone = false;
                        break;
                    }
                }
                currNode.Parent.Checked = checkDone;

                updateSelectedList("d+" + currNode.Parent.Name, checkDone);

                SetParentNodeCheckedState(currNode.Parent, true);
            }
            else
            {
                if (currNode.Parent.Checked)
                {
                    currNode.Parent.Checked = false;

                    updateSelectedList("d+" + currNode.Parent.Name, false);
                    SetParentNodeCheckedState(currNode.Parent, false);

                    // re-select other nodes
                    foreach (TreeNode item in currNode.Parent.Nodes)
                    {
                        if (item.Checked)
                        {
                            updateSelectedList("d+" + item.Name, true);
                        }
                    }


                    // update files
                    SelectFilesByPath(currNode.Parent.Name, true);
                }
            }
        }

        /// <summary>
        /// Records (true) or drops (false) an "f+" entry for each file directly inside setPath;
        /// dropping also removes setPath's own "d+" entry. File names keep their case, and removal
        /// in updateSelectedList ignores case.
        /// </summary>
        private void SelectFilesByPath(string setPath, bool isChecked)
        {
            // A folder that cannot be read has no files to record.
            try
            {
                if (isChecked == true)
                {
                    string[] files = Directory.GetFiles(setPath);
                    for (int j = 0; j < files.Length; j++)
                    {
                        string fileEntry = "f+" + Path.Combine(setPath, Path.GetFileName(files[j]));
                        updateSelectedList(fileEntry, true);
                    }
                }
                else
                {
                    updateSelectedList("d+" + setPath, false);

                    string[] files = Directory.GetFiles(setPath);
                    for (int j = 0; j < files.Length; j++)
                    {
                        string fileEntry = "f+" + Path.Combine(setPath, Path.GetFileName(files[j]));
                        updateSelectedList(fileEntry, false);
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        //  add into or delete 
        private void updateSelectedList(string path, bool isChecked)
        {
            // An add is skipped when the path or one of its ancestors is already listed.
            // Otherwise, entries inside the new path are removed first, then the path is added and
            // the list sorted. Example: with "f+C:\a\x.txt" listed, adding "d+C:\a" removes the
            // file entry, and adding "f+C:\a\y.txt" afterwards does nothing.
            if (isChecked)
            {
                bool isExist = false;
                for (int i = 0; i < selectedList.Count; i++)
                {
                    if (CheckIsParentOrSame(path, selectedList[i]))
                    {
                        isExist = true;
                        break;
                    }
                }
                if (isExist == false)
                {
                    for (int i = selectedList.Count - 1; i >= 0; i--)
                    {
                        if (CheckIsParentOrSame(selectedList[i], path))
                        {
                            selectedList.RemoveAt(i);
                        }
                    }
                    selectedList.Add(path);
                    selectedList.Sort();
                }
            }
            else
            {
                // Removal takes out only the first entry equal to the path, ignoring case; entries
                // inside it stay.
                for (int i = 0; i < selectedList.Count; i++)
                {
                    if (String.Compare(path, selectedList[i], true) == 0)
                    {
                        selectedList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether CheckPath equals CheckParentPath or lies below it by climbing CheckPath's
        /// parents, ignoring case and any "d+" or "f+" prefix on either path. Example:
        /// "f+C:\a\b\x.txt" against "d+C:\a" goes C:\a\b\x.txt, C:\a\b, C:\a and returns true.
        /// </summary>
        private bool CheckIsParentOrSame(string CheckPath, string CheckParentPath)
        {
            if (CheckPath.IndexOf("f+", 0, 2) == 0) 
                CheckPath = CheckPath.Remove(0, 2);
            
            if (CheckPath.IndexOf("d+", 0, 2) == 0) 
                CheckPath = CheckPath.Remove(0, 2);
            
            if (CheckParentPath.IndexOf("f+", 0, 2) == 0) 
                CheckParentPath = CheckParentPath.Remove(0, 2);
            
            if (CheckParentPath.IndexOf("d+", 0, 2) == 0) 
                CheckParentPath = CheckParentPath.Remove(0, 2);

            // The climb runs while the path is longer than four characters and compares again
            // after each step up, so drive roots are still reached. A CheckPath of four characters
            // or fewer, such as "C:\a", is never compared and returns false.
            while (CheckPath.Length > 4)
            {
                if (String.Compare(CheckPath, CheckParentPath, true) == 0) 
                    return true;
                
                CheckPath = Directory.GetParent(CheckPath).FullName;

                if (String.Compare(CheckPath, CheckParentPath, true) == 0) 
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Works like SetParentNodeCheckedState, except it stops without changes when the parent is
        /// a drive node (level one, index 3 and up), so a drive root is never ticked, recorded or
        /// unticked here. Above that level it hands over to SetParentNodeCheckedState.
        /// </summary>
        private void setParentNodeCheckedStateUnlessDrive(TreeNode currNode, bool isCheckedOrNot)
        {
            if (currNode.Parent == null) return;

            TreeNode nextNode = currNode.Parent;
            if (nextNode.Level == 1 && nextNode.Index > 2) return;

            if (isCheckedOrNot)
            {
                bool checkDone = true;
                foreach (TreeNode item in currNode.Parent.Nodes)
                {
                    if (item.Checked == false)
                    {
                        checkDone = false;
                        break;
                    }
                }
                currNode.Parent.Checked = checkDone;

                updateSelectedList("d+" + currNode.Parent.Name, checkDone);

                SetParentNodeCheckedState(currNode.Parent, true);
            }
            else
            {
                if (currNode.Parent.Checked)
                {
                    currNode.Parent.Checked = false;

                    updateSelectedList("d+" + currNode.Parent.Name, false);
                    SetParentNodeCheckedState(currNode.Parent, false);

                    // re-select other nodes
                    foreach (TreeNode item in currNode.Parent.Nodes)
                    {
                        if (item.Checked)
                        {
                            updateSelectedList("d+" + item.Name, true);
                        }
                    }


                    // update files
                    SelectFilesByPath(currNode.Parent.Name, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Fills the list with the listable subfolders of path and then its files, rebuilding the
        /// icon list each time, and ticks rows from selectedList. It does nothing in backup mode,
        /// and an error reading path leaves the list as far as it got.
        /// </summary>
        private void updateListView(string path)
        {
            if (this.needFileView)
            {
                listViewContent.Items.Clear();
                this.buildFileImageList();

                try
                {
                    string[] subDirectories = Directory.GetDirectories(path);
                    for (int i = 0; i < subDirectories.Length; i++)
                    {
                        try
                        {
                            // Reading the subfolder's children probes access; a folder that throws
                            // is left out of the list.
                            Directory.GetDirectories(subDirectories[i]);    //try permission

                            FileAttributes attrs = File.GetAttributes(subDirectories[i]);
                            if ((attrs & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint //sys file
                                || ((attrs & FileAttributes.Directory) == FileAttributes.Directory && (attrs & FileAttributes.Compressed) == FileAttributes.Compressed) // compress file
                                )
                            {
                                continue;
                            }

                            string name = Path.GetFileName(subDirectories[i]);
                            if (name.ToLower() == "$recycle.bin" || name.ToLower() == "system volume information") continue;
                            ListViewItem item = new ListViewItem();
                            item.Text = Path.GetFileName(subDirectories[i]);
                            item.ImageIndex = 0;
                            item.SubItems.Add("");
                            item.SubItems.Add(this.defaultIconType[0]);
                            FileInfo d = new FileInfo(subDirectories[i]);
                            item.SubItems.Add(d.LastAccessTime.ToString());
                            listViewContent.Items.Add(item);
                        }
                        catch (Exception e)
                        {
                            e.ToString();
                        }
                    }
                    // Folders occupy the rows before this count.
                    this.folderCount = listViewContent.Items.Count;
                    string[] files = Directory.GetFiles(path);
                    for (int i = 0; i < files.Length; i++)
                    {
                        ListViewItem item = new ListViewItem();
                        item.Text = Path.GetFileName(files[i]);
                        FileInfo fi = new FileInfo(files[i]);
                        item.SubItems.Add(PublicLibrary.FormatFileSize(fi.Length));
                        string extension = Path.GetExtension(files[i]).ToLower();
                        // A file whose extension is defaultType[n] reuses image n+1; any other
                        // file gets its own icon from the shell, appended to the list.
                        int n = 0;
                        for (; n < this.defaultType.Length; n++)
                        {
                            if (extension == this.defaultType[n])
                            {
                                break;
                            }
                        }

                        if (n == this.defaultType.Length)
                        {
                            ExplorerFileBox.SHFILEINFO shinfo = new ExplorerFileBox.SHFILEINFO();
                            ExplorerFileBox.SHGetFileInfo(
                                    files[i], 128, ref shinfo,
                                    (uint)Marshal.SizeOf(shinfo),
                                    SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME);
                            this.listImage.Images.Add(Icon.FromHandle(shinfo.hIcon));
                            ExplorerFileBox.DestroyIcon(shinfo.hIcon);
                            item.ImageIndex = this.listImage.Images.Count - 1;
                            item.SubItems.Add(shinfo.szTypeName);
                        }
                        else
                        {
                            item.ImageIndex = n + 1;
                            item.SubItems.Add(this.defaultIconType[n + 1]);
                        }
                        item.SubItems.Add(fi.LastAccessTime.ToString());
                        listViewContent.Items.Add(item);
                    }


                    // Row ticks are taken for the current folder, selectedNode, not for path. If
                    // that folder or an ancestor is recorded, every row is ticked; otherwise only
                    // rows whose prefixed path matches an entry, ignoring case.
                    if (this.selectedList.Count > 0)
                    {
                        string target_path = this.selectedNode.Name;
                        string target_path_new = "d+" + target_path;
                        int i = 0;
                        for (; i < this.selectedList.Count; i++)
                        {
                            if (CheckIsParentOrSame(target_path_new, this.selectedList[i]))
                            {
                                break;
                            }
                        }

                        if (i == this.selectedList.Count)
                        {
                            foreach (ListViewItem item in listViewContent.Items)
                            {
                                string rowEntry = Path.Combine(target_path, item.Text);
                                rowEntry = (item.Index < folderCount ? "d+" : "f+") + rowEntry;
                                for (int j = 0; j < selectedList.Count; j++)
                                {
                                    if (String.Compare(rowEntry, selectedList[j], true) == 0)
                                    {
                                        item.Checked = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (ListViewItem item in listViewContent.Items)
                            {
                                item.Checked = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            }
        }

        private int childrenCheckedCount(TreeNode pNode)
        {
            int counter = 0;
            foreach (TreeNode item in pNode.Nodes)
            {
                counter += item.Checked == true ? 1 : 0;
            }
            return counter;
        }

        /// <summary>
        /// Counts the ticked rows; the list handler compares this with the row count to detect a
        /// full folder.
        /// </summary>
        private int fileBoxCheckedCount()
        {
            int counter = 0;
            foreach (ListViewItem item in listViewContent.Items)
            {
                counter += item.Checked == true ? 1 : 0;
            }
            return counter;
        }

        /// <summary>
        /// Loads tree nodes along a path so Nodes.Find can reach it. The path is rebuilt one
        /// segment at a time ("C:\a\b" gives "C:\", "C:\a", "C:\a\b"). Every node with each prefix
        /// as its Name that has no descendants, or only the placeholder, is filled by listFolder.
        /// </summary>
        private void AddUnderNodes(string fullpath)
        {
            string[] paths = fullpath.Split(Path.DirectorySeparatorChar);
            string path = "";
            for (int i = 0; i < paths.Length; i++)
            {
                if (i == 0)
                {
                    path = path + paths[i] + Path.DirectorySeparatorChar;
                }
                else if (i == 1)
                {
                    path = path + paths[i];
                }
                else
                {
                    path = path + Path.DirectorySeparatorChar + paths[i];
                }

                // Find searches the whole tree, so a folder shown both under a special folder and
                // under its drive is filled in both places.
                TreeNode[] nodes = this.treeViewComputer.Nodes.Find(path, true);
                for (int j = 0; j < nodes.Length; j++)
                {
                    if (nodes[j].GetNodeCount(true) == 0)
                    {
                        listFolder(nodes[j]);
                    }
                    else if (nodes[j].GetNodeCount(true) == 1 && nodes[j].Nodes[0].Text == "JALVAVEL Widget Empty Nmae (Dana)")
                    {
                        nodes[j].Nodes[0].Remove();
                        listFolder(nodes[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Adds every listable subfolder of the node as a child, without placeholders; the first
        /// unreadable entry ends the listing for this node.
        /// </summary>
        private void listFolder(TreeNode node)
        {
            try
            {
                string[] subDirectories = Directory.GetDirectories(node.Name);
                for (int i = 0; i < subDirectories.Length; i++)
                {
                    FileAttributes attrs = File.GetAttributes(subDirectories[i]);
                    if ((attrs & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint //sys file
                        || (attrs & FileAttributes.Directory) == FileAttributes.Directory && (attrs & FileAttributes.Compressed) == FileAttributes.Compressed
                        )
                    {
                        continue;
                    }

                    string name = Path.GetFileName(subDirectories[i]);
                    if (name.ToLower() == "$recycle.bin" || name.ToLower() == "system volume information") continue;
                    TreeNode subNode = new TreeNode();
                    subNode.Text = name;
                    subNode.Name = subDirectories[i];
                    subNode.ImageIndex = 1;
                    node.Nodes.Add(subNode);
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
    }

}
