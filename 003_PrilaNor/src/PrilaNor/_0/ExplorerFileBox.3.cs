/*
 * Builds a borderless picker window with a folder tree and a file list, in the three layouts the
 * constructor handles: the file and project boxes let the user tick folders and files, while the
 * device box has no check boxes and lists drives with their sizes. The tree fills in as it is
 * opened: an unopened folder gets one placeholder child, and updateFolderList swaps it for the
 * real subfolders on expand. Ticks from the tree and from the list both go to selectedList through
 * updateSelectedList. The isTreeEntry and isListEntry flags mark changes made by code, so the
 * check handlers skip them instead of bouncing between the two views.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Delimon.Win32.IO;
using System.Security;

namespace PrilaNor._0
{
    public partial class ExplorerFileBox : Form
    {

        const int GWL_STYLE = (-16);
        //Window style contains title bar
        private const uint WS_CAPTION = 0x00C00000;
        //Window style contains sizing box
        private const uint WS_THICKFRAME = 0x00040000;

        /// <summary>
        /// Values for TVM_SETITEM: TVIF_STATE makes the control read only state and stateMask, and
        /// TVIS_STATEIMAGEMASK selects bits 12 to 15, which hold the state image index that draws a
        /// node's check box.
        /// </summary>
        private const int TVIF_STATE = 0x8;
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TV_FIRST = 0x1100;
        private const int TVM_SETITEM = TV_FIRST + 63;

        private const uint SHGFI_ICON = 0x000000100;     // get icon 
        private const uint SHGFI_LARGEICON = 0x000000000;     // get large icon 
        private const uint SHGFI_SMALLICON = 0x000000001;     // get small icon 
        /// <summary>
        /// With this flag the shell answers from the attributes and the extension passed in instead
        /// of reading the path, so a bare extension such as ".txt" or a null path still yields an
        /// icon and a type name.
        /// </summary>
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint SHGFI_TYPENAME = 0x000000400;     // get type name
        /// <summary>
        /// Passed as the attribute in the constructor and in buildFileImageList to get the generic
        /// folder icon and the folder type name.
        /// </summary>
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x000000010;

        const int CS_DROPSHADOW = 0x00020000;

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("Shell32.dll")]
        public static extern IntPtr SHGetFileInfo(
             string pszPath,
             uint dwFileAttributes,
             ref SHFILEINFO psfi,
             uint cbSizeFileInfo,
             uint uFlags
         );

        /// <summary>
        /// Laid out like the shell's SHFILEINFO; the two strings are marshaled inline with fixed
        /// sizes 260 and 80, so Marshal.SizeOf gives the size that SHGetFileInfo is told to fill.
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
        /// HideCheckBox copies this into unmanaged memory and sends it with TVM_SETITEM; only mask,
        /// hItem, state and stateMask are set there, and the text field is ignored because the mask
        /// carries only TVIF_STATE.
        /// </summary>
        public struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            [MarshalAs(UnmanagedType.LPTStr)]
            public String lpszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        /// <summary>
        /// Top of the tree, labeled with the machine name; the special folders and the drives are
        /// its level-1 children, and BeforeCheck refuses any tick on it.
        /// </summary>
        TreeNode rootNode = new TreeNode();

        /// <summary>
        /// Folder whose contents the list view shows; set by AfterSelect and AfterCheck, and null
        /// when the root is selected or after a delete. updateListView and
        /// listViewContent_ItemChecked build item paths from its Name.
        /// </summary>
        TreeNode selectedNode;

        /// <summary>
        /// Paths of the special folders and drives, appended as their nodes are added.
        /// </summary>
        private List<string> pathList = new List<string>();
        /// <summary>
        /// Selection read by callers: each entry is "d+" for a folder or "f+" for a file followed
        /// by the full path, e.g. "d+C:\Data" or "f+C:\Data\a.txt". updateSelectedList keeps it
        /// sorted and, when adding, skips a path already covered by its own or an ancestor's entry.
        /// </summary>
        public List<string> selectedList = new List<string>();

        /// <summary>
        /// Callbacks: formScan runs before a non-root node expands, formReady after the first load
        /// in Shown and after each non-root expand.
        /// </summary>
        public ExplorerFileBoxReady formScan;
        public ExplorerFileBoxReady formReady;

        /// <summary>
        /// Drives found by scanDevice in Shown; its removable and info lists are read with the
        /// drive's position in the scanned list.
        /// </summary>
        DeviceInfo devices = new DeviceInfo();

        /// <summary>
        /// Tree icons are added once in the constructor; the list icons are rebuilt by
        /// buildFileImageList every time the list is filled.
        /// </summary>
        ImageList treeImage = new ImageList();
        ImageList listImage = new ImageList();

        Language languageBase;

        /// <summary>
        /// Extensions whose icons and type names are fetched up front; buildFileImageList stores
        /// the entry for defaultType[i] at index i + 1 of both listImage and defaultIconType, and
        /// index 0 holds the folder.
        /// </summary>
        string[] defaultType = new string[]
        {
            ".txt", ".xls", ".ppt", ".pdf", ".zip", ".rar", ".ini", ".doc", ".jpg", ".bmp", ".rtf"
        };
        string[] defaultIconType;

        // for edit
        string nodeLabel;

        // check area
        bool isListEntry;
        /// <summary>
        /// Paired with isListEntry: AfterCheck and listViewContent_ItemChecked act only when both
        /// are false, so ticks set by code are not taken as user clicks and the two views don't
        /// keep updating each other.
        /// </summary>
        bool isTreeEntry;

        /// <summary>
        /// True for the file and project layouts; when false, updateListView does nothing.
        /// </summary>
        bool needFileView;

        /// <summary>
        /// Number of leading list items that are folders; updateListView adds folders before files,
        /// so an index below this marks a folder and picks "d+" over "f+".
        /// </summary>
        int folderCount;
        /// <summary>
        /// ExplorerBoxType value given to the constructor; drawing, icon and selection code branch
        /// on it.
        /// </summary>
        int activeType;

        /// <summary>
        /// Lays out the controls for the requested type, loads tree icons and column titles and
        /// adds the root. Except in the device box, Desktop, Favorites and Documents are added here
        /// as the root's first three children, so drive nodes added later in Shown start at index
        /// 3; the index tests in DrawNode, BeforeExpand, BeforeCollapse, AfterSelect and
        /// setParentNodeCheckedStateUnlessDrive depend on that order.
        /// </summary>
        public ExplorerFileBox(int type, Language languageLibrary)
        {
            InitializeComponent();

            languageBase = languageLibrary;

            activeType = type;

            switch (type)
            {
                case (int)ExplorerBoxType.File:
                    needFileView = true;
                    this.Size = new Size(640, 285);
                    this.Location = new Point(130, 15);
                    treeViewComputer.Location = new Point(5, 0);
                    treeViewComputer.Size = new Size(260, 285);
                    listViewContent.Location = new Point(275, 0);
                    listViewContent.Size = new Size(360, 285);
                    listViewContent.Visible = true;
                    break;
                case (int)ExplorerBoxType.Project:
                    needFileView = true;
                    this.Size = new Size(760, 262);
                    this.Location = new Point(10, 10);
                    treeViewComputer.Location = new Point(0, 0);
                    treeViewComputer.Size = new Size(240, 260);
                    listViewContent.Location = new Point(245, 0);
                    listViewContent.Size = new Size(515, 260);
                    listViewContent.Visible = true;
                    break;
                case (int)ExplorerBoxType.Device:
                    needFileView = false;
                    this.Size = new Size(640, 290);
                    this.Location = new Point(130, 15);
                    treeViewComputer.Location = new Point(5, 0);
                    treeViewComputer.Size = new Size(330, 290);
                    // The device box only browses, so the tree drops its check boxes.
                    treeViewComputer.CheckBoxes = false;
                    listViewDevice.Location = new Point(345, 0);
                    listViewDevice.Size = new Size(290, 290);
                    listViewDevice.Visible = true;
                    
                    listViewDevice.Columns[1].Text = languageBase.ReadString("Total space", true);
                    listViewDevice.Columns[2].Text = languageBase.ReadString("Space available", true);
                    break;
            }
                
            // for all ListView
            ExplorerFileBox.SHFILEINFO shfi = new ExplorerFileBox.SHFILEINFO();
            // With a null path, the directory attribute and SHGFI_USEFILEATTRIBUTES, the shell
            // returns the generic folder icon, which becomes tree image 0.
            SHGetFileInfo(null, FILE_ATTRIBUTE_DIRECTORY, ref shfi, (uint)Marshal.SizeOf(shfi), SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);
            treeImage.Images.Add(Icon.FromHandle(shfi.hIcon));
            treeImage.Images.Add(Properties.Resources.directory);
            treeImage.Images.Add(Properties.Resources.directoryOpen);
            treeImage.Images.Add(Properties.Resources.SP_UFD);

            // setup treeview featrue
            this.treeViewComputer.ImageList = treeImage;

            this.listViewContent.Columns[0].Text = languageBase.ReadString("File", true);
            this.listViewContent.Columns[1].Text = languageBase.ReadString("Size", true);
            this.listViewContent.Columns[2].Text = languageBase.ReadString("Type", true);
            this.listViewContent.Columns[3].Text = languageBase.ReadString("Revise time", true);

            rootNode.Text = Environment.MachineName;
            treeViewComputer.Nodes.Add(rootNode);
            // Each node keeps its full path in Name and its label in Text; Nodes.Find searches by
            // Name, which every path lookup in this class relies on.
            if (type != (int)ExplorerBoxType.Device)
            {
                TreeNode desktopNode = new TreeNode();
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                pathList.Add(desktop);
                desktopNode.Text = "Desktop";
                desktopNode.Name = desktop;
                desktopNode.ImageIndex = (int)TreeNodeLevel.Folder;
                rootNode.Nodes.Add(desktopNode);

                string favorites = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                pathList.Add(favorites);
                TreeNode favoritesNode = new TreeNode();
                favoritesNode.Text = "Favority";
                favoritesNode.Name = favorites;
                favoritesNode.ImageIndex = (int)TreeNodeLevel.Folder;
                rootNode.Nodes.Add(favoritesNode);

                string document = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                pathList.Add(document);
                TreeNode documentsNode = new TreeNode();
                documentsNode.Text = "Document";
                documentsNode.Name = document;
                documentsNode.ImageIndex = (int)TreeNodeLevel.Folder;
                rootNode.Nodes.Add(documentsNode);
            }
        }

        /// <summary>
        /// Refills the list for the current folder; isTreeEntry is raised so the ticks
        /// updateListView restores are not recorded again by listViewContent_ItemChecked.
        /// </summary>
        public void scanListView()
        {
            if (selectedNode != null)
            {
                this.isTreeEntry = true;
                updateListView(selectedNode.Name);
                this.isTreeEntry = false;
            }
        }

        /// <summary>
        /// Empties selectedList and unticks every list item and every loaded tree node, with
        /// isTreeEntry raised so the check handlers ignore these changes.
        /// </summary>
        public void cleanSelectedContent()
        {
            isTreeEntry = true;
            this.selectedList.Clear();
            foreach (ListViewItem item in listViewContent.Items)
            {
                item.Checked = false;
            }
            cleanSelectedNode(rootNode);

            isTreeEntry = false;
        }

        /// <summary>
        /// Unticks all loaded descendants recursively without touching selectedList.
        /// </summary>
        private void cleanSelectedNode(TreeNode node)
        {
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = false;
                this.cleanSelectedNode(child);
            }
        }

        #region Form Events
        private void ExplorerFileBox_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Adds the drive nodes after the special folders, so a drive's node index is its position
        /// in the scanned list plus 3, or plus 0 in the device box; AfterSelect uses this to read
        /// devices.removable. Then each top-level node gets its placeholder, the root opens and
        /// formReady is signalled.
        /// </summary>
        private void ExplorerFileBox_Shown(object sender, EventArgs e)
        {
            // prevent access deny
            List<string> deviceList = new List<string>();
            devices.scanDevice(ref deviceList);
            for (int i = 0; i < deviceList.Count; i++)
            {
                TreeNode deviceNode = new TreeNode();
                // The label keeps the first two characters, e.g. "D:" from "D:\", while Name keeps
                // the whole string for the directory calls.
                deviceNode.Text = deviceList[i].Substring(0, 2);
                deviceNode.Name = deviceList[i];
                rootNode.Nodes.Add(deviceNode);
                // Only removable drives get the Device image here.
                if (devices.removable[i])
                {
                    deviceNode.ImageIndex = (int)TreeNodeLevel.Device;
                }

                if (activeType == (int)ExplorerBoxType.Device)
                {
                    ListViewItem newItem = new ListViewItem();
                    newItem.Text = deviceNode.Text;
                    // Device box only: one row per drive with its total size and free space,
                    // formatted by PublicLibrary.FormatFileSize.
                    newItem.SubItems.Add(PublicLibrary.FormatFileSize(devices.info[i].TotalSize));
                    newItem.SubItems.Add(PublicLibrary.FormatFileSize(devices.info[i].TotalFreeSpace));
                    this.listViewDevice.Items.Add(newItem);
                }
                
                pathList.Add(deviceList[i]);
            }

            rootNode.Text = Environment.MachineName;
            
            // Top-level nodes have no children yet, so updateFolderList adds at most one
            // placeholder to each, which makes the expand sign appear only where a readable
            // subfolder exists.
            for (int i = 0; i < rootNode.GetNodeCount(false); i++)
            {
                this.updateFolderList(rootNode.Nodes[i]);
            }

            rootNode.Expand();
            if (activeType == (int)ExplorerBoxType.Device)
            {
                // In the device box the last drive is selected, which raises AfterSelect.
                treeViewComputer.SelectedNode = rootNode.Nodes[rootNode.Nodes.Count - 1];
            }

            if (formReady != null)
            {
                formReady.Invoke();
            }

        }

        #endregion

        #region Edit function

        // edit node
        public void editNode()
        {
            // Level 0 is the root and level 1 holds the special folders and drives, so only deeper
            // folders can be renamed; nodeLabel keeps the text from before the edit.
            if ((selectedNode != null) && selectedNode.Level > 1)
            {
                this.treeViewComputer.LabelEdit = true;
                if (!selectedNode.IsEditing)
                {
                    nodeLabel = selectedNode.Text;
                    this.selectedNode.BeginEdit();
                }
            }
        }

        /// <summary>
        /// Runs when a label edit ends. A null label means the edit ended without a change; an
        /// empty label, a name already used under the same parent, or one flagged by
        /// PublicLibrary.IsSpecialSymbolsInline cancels the edit and reopens it. The name check is
        /// case-sensitive and includes the node itself, which still shows its old text here.
        /// </summary>
        private void treeViewComputer_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label != null)
            {
                if (e.Label.Length > 0)
                {
                    // check exist
                    bool isExist = false;
                    foreach (TreeNode child in e.Node.Parent.Nodes)
                    {
                        if (child.Text == e.Label)
                        {
                            isExist = true;
                            break;
                        }
                    }

                    if (isExist)
                    {
                        MessageBox.Show(languageBase.ReadString("This folder name already exists", true));
                        e.CancelEdit = true;
                        e.Node.BeginEdit();
                        return;
                    }

                    if (!PublicLibrary.IsSpecialSymbolsInline(e.Label))
                    {
                        string oldname = e.Node.Name;
                        // Replaces the last part of the path with the label, e.g. old
                        // "C:\Data\Old" and label "New" give "C:\Data\" plus "New", so
                        // "C:\Data\New".
                        string newname = oldname.Substring(0, oldname.Length - Path.GetFileName(oldname).Length) + e.Label;
                        try
                        {
                            // rename
                            Directory.Move(oldname, newname);
                            e.Node.Name = newname;
                            // Loaded subfolders are read again under the new path, and ticked
                            // entries inside the folder take it too.
                            e.Node.Collapse();
                            e.Node.Nodes.Clear();
                            updateFolderList(e.Node);
                            // Each entry at or below the old folder keeps its two-character prefix
                            // and gets the new folder path before its remainder, e.g.
                            // "f+C:\Data\Old\a.txt" becomes "f+C:\Data\New\a.txt".
                            for (int k = 0; k < selectedList.Count; k++)
                            {
                                if (CheckIsParentOrSame(selectedList[k], oldname))
                                {
                                    selectedList[k] = selectedList[k].Substring(0, 2) + newname + selectedList[k].Substring(2 + oldname.Length);
                                }
                            }
                            e.Node.EndEdit(false);
                        }
                        catch (Exception w)
                        {
                            w.ToString();
                            e.CancelEdit = true;
                        }
                    }
                    else
                    {
                        e.CancelEdit = true;
                        e.Node.BeginEdit();
                        return;
                    }
                        
                        
                }
                else
                {
                    e.CancelEdit = true;
                    e.Node.BeginEdit();
                    return;
                }
            }
            else
            {
                e.CancelEdit = true;
            }
        }

        // create node
        public void createNode()
        {
            // Creates a subfolder of the selected node named with the localized "New Folder" text,
            // adding " (n)" when that name or a numbered form of it is already taken.
            if (selectedNode != null)
            {
                string name = languageBase.ReadString("New Folder", true);
                int otherCount = 0;
                // A node still holding only the placeholder gets its real subfolders first, so the
                // new node joins them.
                if (selectedNode.GetNodeCount(false) == 1 && selectedNode.Nodes[0].Text == "JALVAVEL Widget Empty Nmae (Placeholder)")
                {
                    updateFolderList(selectedNode);
                }

                // find all new folder count
                foreach (TreeNode item in selectedNode.Nodes)
                {
                    // Counts children named exactly like the base name or like it followed by one
                    // character and a parenthesized part; tail.Substring(1, 1) is the character
                    // after that space, e.g. tail " (2)" counts.
                    if (item.Text.IndexOf(name) == 0)
                    {
                        if (item.Text.Length > name.Length)
                        {
                            string tail = item.Text.Substring(name.Length);
                            if (tail.Length > 1 && tail.Substring(1, 1) == "(" && tail.Substring(tail.Length - 1, 1) == ")")
                            {
                                otherCount++;
                            }
                        }
                        else
                        {
                            otherCount++;
                        }
                    }
                }

                // find unique name
                if (otherCount != 0)
                {
                    // Tries " (1)", " (2)" and so on until no child has that text, e.g. with "New
                    // Folder" and "New Folder (1)" present the count is 2 and the result is "New
                    // Folder (2)". When nothing matched, the plain name is used.
                    int n = 1;
                    while (true)
                    {
                        string newName = string.Format("{0} ({1})", name, n);
                        bool isExist = false;
                        foreach (TreeNode item in selectedNode.Nodes)
                        {
                            if (item.Text == newName)
                            {
                                isExist = true;
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            name = newName;
                            break;
                        }
                        n++;
                    }

                }
                // check create node
                try
                {
                    // The node is added only after the directory exists; a failure shows a message
                    // and leaves the tree as it was.
                    string path = Path.Combine(selectedNode.Name, name);
                    Directory.CreateDirectory(path);
                    TreeNode newNode = new TreeNode();
                    newNode.Text = name;
                    newNode.Name = path;
                    newNode.ImageIndex = (int)TreeNodeLevel.Folder;
                    selectedNode.Nodes.Add(newNode);
                    selectedNode.Expand();
                }
                catch (Exception w)
                {
                    w.ToString();
                    MessageBox.Show(languageBase.ReadString("Create folder fail", true));
                }
            }
        }

        // delete node; as with renaming, the root, the special folders and the drives are kept
        public void deleteNode()
        {
            // After confirmation, deletes the folder with all its contents and then removes its
            // node; the list and selectedNode are cleared because they showed that folder. On
            // failure the exception text is shown and the node stays.
            if (selectedNode != null && selectedNode.Level > 1)
            {
                DialogResult execute = MessageBox.Show(languageBase.ReadString("Are you sure to delete folder ?", true) + " (Y/N)", languageBase.ReadString("Notice", true), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (execute == DialogResult.Yes)
                {
                    string path = selectedNode.Name;
                    try
                    {
                        Directory.Delete(path, true);
                        selectedNode.Remove();
                        listViewContent.Items.Clear();
                        selectedNode = null;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.ToString());
                    }
                }

            }
        }

        /// <summary>
        /// Returns the selected node's path, or an empty string when nothing or only the root is
        /// selected.
        /// </summary>
        public string getSelectTarget()
        {
            string target = "";
            if (selectedNode != null)
            {
                if (selectedNode.Level > 0) // device or folder
                {
                    target = selectedNode.Name;
                }
            }
            return target;
        }

        /// <summary>
        /// Restores a selection from entries in the selectedList format. A folder entry loads the
        /// tree down to the folder, selects it and ticks it; a file entry loads its parent folder
        /// and is added only if the file exists. The folder of the last entry ends up selected.
        /// </summary>
        public void Setup_DefaultNodes(List<string> selectedList_tmp)
        {
            string targetFolder = "";
            foreach (string path in selectedList_tmp)
            {
                // Drops a trailing backslash and the two-character prefix, e.g. "d+C:\Data\"
                // becomes "C:\Data".
                string realPath = path.TrimEnd('\\').Substring(2);

                if (path.Substring(0, 1) == "d")
                {
                    // add under nodes
                    AddUnderNodes(realPath);
                    TreeNode[] nodes = treeViewComputer.Nodes.Find(realPath, true);
                    if (nodes.Length > 0)
                    {
                        // Selecting raises AfterSelect, which sets selectedNode and fills the
                        // list; ticking raises AfterCheck, which records the folder and ticks its
                        // loaded subfolders.
                        this.treeViewComputer.SelectedNode = nodes[0];
                        this.treeViewComputer.SelectedNode.Checked = true;
                        updateSelectedList(path, true);
                    }
                    targetFolder = realPath;
                }
                else // path is file
                {
                    // add under nodes
                    targetFolder = Path.GetDirectoryName(realPath);
                    AddUnderNodes(targetFolder);

                    if (File.Exists(realPath))
                    {
                        // Added directly, so updateSelectedList's covered-entry check is not
                        // applied to file entries.
                        this.selectedList.Add(path);
                    }
                }
            }
            TreeNode[] node = treeViewComputer.Nodes.Find(targetFolder, true);
            if (node.Length != 0)
            {
                this.treeViewComputer.SelectedNode = node[0];
            }

        }

        /// <summary>
        /// Loads the tree down to path and selects the node whose Name equals it; returns false
        /// when no node matches, e.g. for a folder that listFolder skips.
        /// </summary>
        public bool Setup_Target (string path)
        {
            this.AddUnderNodes(path);

            TreeNode[] nodes = treeViewComputer.Nodes.Find(path, true);
            if (nodes.Length > 0)
            {
                this.treeViewComputer.SelectedNode = nodes[0];
                return true;
            }
            return false;
        }

        #endregion

        #region Treeview function
        /// <summary>
        /// The tree draws node text itself. In the file and project boxes the root and the drive
        /// nodes (level 1, index 3 or more) lose their check box and are drawn normally; every
        /// other node, and every node in the device box, gets a light blue background when it is
        /// selectedNode and white otherwise, with black text.
        /// </summary>
        private void treeViewComputer_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            bool isFixNode = false;

            if (this.activeType == (int)ExplorerBoxType.Device)
            {
                isFixNode = false;
            }
            else
            {
                if (e.Node.Level == 0)					// root node and computer name root node
                {
                    isFixNode = true;
                }
                else if (e.Node.Level == 1 && e.Node.Index > 2)	// device node
                {
                    isFixNode = true;
                }
                
            }

            if (isFixNode)
            {
                // Sent on each paint of such a node, so the check box stays removed.
                HideCheckBox(e.Node);
                e.DrawDefault = true;
            }
            else
            {
                if (selectedNode == e.Node)
                {
                    e.Graphics.FillRectangle(Brushes.LightBlue, e.Node.Bounds);
                    e.Graphics.DrawString(e.Node.Text, e.Node.TreeView.Font, Brushes.Black, e.Node.Bounds.X, e.Node.Bounds.Y);
                }
                else
                {
                    e.Graphics.FillRectangle(Brushes.White, e.Node.Bounds);
                    e.Graphics.DrawString(e.Node.Text, e.Node.TreeView.Font, Brushes.Black, e.Node.Bounds.X, e.Node.Bounds.Y);
                }
            }
        }

        /// <summary>
        /// Swaps the opened node's placeholder for its real subfolders, then gives each child a
        /// placeholder if it has a readable subfolder, so the next level shows expand signs. New
        /// nodes start unticked, so each "d+" entry is matched by Name and its nodes are ticked;
        /// unless a flag is raised, AfterCheck handles those ticks too.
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
                // Check under folder
                for (int i = 0; i < selectedList.Count; i++)
                {
                    if (selectedList[i].Substring(0, 1) == "d")
                    {
                        TreeNode[] nodes = treeViewComputer.Nodes.Find(selectedList[i].Substring(2), true);
                        if (nodes.Length != 0)
                        {
                            for (int k = 0; k < nodes.Length; k++)
                            {
                                if (!nodes[k].Checked)
                                {
                                    nodes[k].Checked = true;
                                }
                            }
                        }
                    }
                }
                if (formReady != null)
                {
                    formReady.Invoke();
                }
            }
        }

        /// <summary>
        /// Switches the special folders and deeper folders to the open-folder image, leaving drives
        /// alone, and calls formScan before AfterExpand loads the children.
        /// </summary>
        private void treeViewComputer_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Level > 0)
            {
                if (e.Node.Level == 1)	// standard dir
                {
                    if (this.activeType != (int)ExplorerBoxType.Device)
                    {
                        if (Convert.ToInt16(e.Node.Index) < 3)
                        {
                            e.Node.ImageIndex = (int)TreeNodeLevel.OpenFolder;
                            e.Node.SelectedImageIndex = (int)TreeNodeLevel.OpenFolder;
                        }
                    }
                }
                else                    // normal folder
                {
                    e.Node.ImageIndex = (int)TreeNodeLevel.OpenFolder;
                    e.Node.SelectedImageIndex = (int)TreeNodeLevel.OpenFolder;
                }

                if (formScan != null)
                {
                    formScan.Invoke();
                }
            }
        }

        /// <summary>
        /// Restores the closed-folder image on the same nodes BeforeExpand changed.
        /// </summary>
        private void treeViewComputer_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Level > 0)
            {
                if (e.Node.Level == 1)	// standard dir
                {
                    if (this.activeType != (int)ExplorerBoxType.Device)
                    {
                        if (Convert.ToInt16(e.Node.Index) < 3)
                        {
                            e.Node.ImageIndex = (int)TreeNodeLevel.Folder;
                            e.Node.SelectedImageIndex = (int)TreeNodeLevel.Folder;
                        }
                    }
                }
                else                    // normal folder
                {
                    e.Node.ImageIndex = (int)TreeNodeLevel.Folder;
                    e.Node.SelectedImageIndex = (int)TreeNodeLevel.Folder;
                }
            }
        }

        /// <summary>
        /// Makes the node the current folder, sets its image from its state and fills the list. In
        /// the device box a level-1 index is the drive index; elsewhere the first three are special
        /// folders and the drive index is the node index minus 3, e.g. index 4 reads
        /// devices.removable[1]. Selecting the root clears the list and selectedNode.
        /// </summary>
        private void treeViewComputer_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level > 0)
            {
                selectedNode = e.Node;
                if (e.Node.Level == 1)	// standard dir
                {
                    if (this.activeType == (int)ExplorerBoxType.Device)
                    {
                        int index = Convert.ToInt16(e.Node.Index);
                        if (devices.removable[index])
                        {
                            e.Node.ImageIndex = (int)TreeNodeLevel.Device;
                            e.Node.SelectedImageIndex = (int)TreeNodeLevel.Device;
                        }
                    }
                    else
                    {
                        if (Convert.ToInt16(e.Node.Index) < 3)
                        {
                            if (e.Node.IsExpanded)
                            {
                                e.Node.ImageIndex = (int)TreeNodeLevel.OpenFolder;
                                e.Node.SelectedImageIndex = (int)TreeNodeLevel.OpenFolder;
                            }
                            else
                            {
                                e.Node.ImageIndex = (int)TreeNodeLevel.Folder;
                                e.Node.SelectedImageIndex = (int)TreeNodeLevel.Folder;
                            }
                        }
                        else
                        {
                            int index = Convert.ToInt16(e.Node.Index) - 3;
                            if (devices.removable[index])
                            {
                                e.Node.ImageIndex = (int)TreeNodeLevel.Device;
                                e.Node.SelectedImageIndex = (int)TreeNodeLevel.Device;
                            }
                        }
                    }
                }
                else
                {
                    if (e.Node.IsExpanded)
                    {
                        e.Node.ImageIndex = (int)TreeNodeLevel.OpenFolder;
                        e.Node.SelectedImageIndex = (int)TreeNodeLevel.OpenFolder;
                    }
                    else
                    {
                        e.Node.ImageIndex = (int)TreeNodeLevel.Folder;
                        e.Node.SelectedImageIndex = (int)TreeNodeLevel.Folder;
                    }
                }

                // Keeps the ticks that updateListView restores from being recorded again by the
                // list handler.
                this.isTreeEntry = true;
                updateListView(e.Node.Name);
                this.isTreeEntry = false;
                // Repaints so DrawNode moves the highlight to the new selectedNode.
                this.treeViewComputer.Refresh();
            }
            else
            {
                listViewContent.Items.Clear();
                selectedNode = null;
            }
        }

        private void treeViewComputer_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // The root can't be ticked: any change on a node without a parent is cancelled.
            if (e.Node.Parent == null)
                e.Cancel = true;
        }

        /// <summary>
        /// Handles a tick change while no flag is raised. It records or removes the folder's "d+"
        /// entry, makes the node current and applies the state to every node with the same path.
        /// Ticking spreads to loaded subfolders; unticking also unticks ticked ancestors and splits
        /// their entries into the still-ticked siblings and files.
        /// </summary>
        private void treeViewComputer_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (!this.isTreeEntry && !this.isListEntry)
            {
                // Raised for the rest of the handler so the Checked changes below do not re-enter
                // this handler or listViewContent_ItemChecked.
                isTreeEntry = true;
                updateSelectedList("d+" + e.Node.Name, e.Node.Checked);
                selectedNode = e.Node;

                TreeNode[] nodes = treeViewComputer.Nodes.Find(e.Node.Name, true);
                for (int i = 0; i < nodes.Length; i++)
                {
                    nodes[i].Checked = e.Node.Checked;
                    this.SetChildNodeCheckedState(nodes[i], e.Node.Checked);
                    if (!e.Node.Checked)
                    {
                        this.SetParentNodeCheckedState(nodes[i], e.Node.Checked);
                    }
                }
                // Refilling the list ticks its items to match the updated selectedList.
                updateListView(e.Node.Name);

                this.isTreeEntry = false;
                this.treeViewComputer.Refresh();
            }
        }

        /// <summary>
        /// Sets the tick of all loaded descendants without touching selectedList; the list handler
        /// records the entries itself.
        /// </summary>
        private void ModifyChildNodeCheckedState(TreeNode currNode, bool isCheckedOrNot)
        {
            if (currNode.Nodes == null)
            {
                return;
            }
            foreach (TreeNode childNode in currNode.Nodes)
            {
                childNode.Checked = isCheckedOrNot;
                this.ModifyChildNodeCheckedState(childNode, isCheckedOrNot);
            }
        }
        #endregion

        #region listview function

        /// <summary>
        /// Records a tick made on a list item and mirrors it on the child node with the same label.
        /// Ticking the last unticked item of a folder that is not a drive (drive labels contain
        /// ":") stores the folder as one "d+" entry, which replaces the entries it covers.
        /// Unticking one item while all were ticked removes that folder entry and re-adds each
        /// still-ticked item.
        /// </summary>
        private void listViewContent_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!this.isListEntry && !this.isTreeEntry)
            {
                this.isListEntry = true;
                // sync tree view check
                foreach (TreeNode node in selectedNode.Nodes)
                {
                    if (node.Text == e.Item.Text)
                    {
                        node.Checked = e.Item.Checked;
                        ModifyChildNodeCheckedState(node, e.Item.Checked);
                        break;
                    }
                }

                if (e.Item.Checked)
                {
                    // The count already includes this item, e.g. in C:\A with items B and x.txt,
                    // ticking x.txt while B is ticked stores "d+C:\A" and drops "d+C:\A\B" as
                    // covered.
                    if (this.fileBoxCheckedCount() == listViewContent.Items.Count && selectedNode.Text.IndexOf(":") == -1)
                    {
                        updateSelectedList("d+" + selectedNode.Name, true);
                        selectedNode.Checked = true;
                    }
                    else
                    {
                        string itemPath = Path.Combine(selectedNode.Name, e.Item.Text);
                        // Items before folderCount are folders and get "d+", the rest "f+".
                        if (e.Item.Index < folderCount)
                        {
                            updateSelectedList("d+" + itemPath, true);
                        }
                        else
                        {
                            updateSelectedList("f+" + itemPath, true);
                        }
                    }
                }
                else
                {
                    // The count no longer includes this item, so count plus 1 equal to the item
                    // count means all were ticked before, e.g. 2 + 1 == 3.
                    if (this.fileBoxCheckedCount() + 1 == listViewContent.Items.Count && selectedNode.Text.IndexOf(":") == -1)
                    {
                        selectedNode.Checked = false;
                        // Unticks the folder's ticked parent unless that parent is a drive node.
                        this.setParentNodeCheckedStateUnlessDrive(selectedNode, false);
                        updateSelectedList("d+" + selectedNode.Name, false);
                        foreach (ListViewItem item in listViewContent.Items)
                        {
                            if (item.Checked)
                            {
                                string itemPath = Path.Combine(selectedNode.Name, item.Text);
                                if (item.Index < folderCount)
                                {
                                    updateSelectedList("d+" + itemPath, true);
                                }
                                else
                                {
                                    updateSelectedList("f+" + itemPath, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        string itemPath = Path.Combine(selectedNode.Name, e.Item.Text);
                        if (e.Item.Index < folderCount)
                        {
                            updateSelectedList("d+" + itemPath, false);
                        }
                        else
                        {
                            updateSelectedList("f+" + itemPath, false);
                        }
                    }
                }

                this.isListEntry = false;
            }
        }

        #endregion

        #region custom function

        /// <summary>
        /// Clears the node's state image through TVM_SETITEM: state 0 under TVIS_STATEIMAGEMASK
        /// sets the state image index to 0, which removes the check box. The struct is copied into
        /// unmanaged memory and freed after SendMessage returns, which happens only once the
        /// control has handled the message.
        /// </summary>
        private void HideCheckBox(TreeNode node)
        {
            TVITEM tvi = new TVITEM();
            tvi.hItem = node.Handle;
            tvi.mask = TVIF_STATE;
            tvi.stateMask = TVIS_STATEIMAGEMASK;
            tvi.state = 0;
            IntPtr lparam = Marshal.AllocHGlobal(Marshal.SizeOf(tvi));
            Marshal.StructureToPtr(tvi, lparam, false);
            SendMessage(node.TreeView.Handle, TVM_SETITEM, IntPtr.Zero, lparam);
            Marshal.FreeHGlobal(lparam);

        }

        /// <summary>
        /// Recreates listImage with the folder image at 0 and one image per defaultType entry at i
        /// + 1, and fills defaultIconType the same way with the folder type name at 0. Each pass
        /// adds exactly one image, shell icon or fallback, which keeps image and type indexes
        /// aligned; a fallback is marked with the type text "null".
        /// </summary>
        private void buildFileImageList()
        {
            // The old list and its images go on every refill, so icons appended for other
            // extensions don't pile up.
            listImage.Dispose();
            listImage = new ImageList();

            defaultIconType = new string[defaultType.Length + 1];
            //not add file set folder icon
            listImage.Images.Add(Properties.Resources.directory);

            string document = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            ExplorerFileBox.SHFILEINFO shfi = new ExplorerFileBox.SHFILEINFO();

            // Only the folder's type name is kept; the icon handle is released right away.
            SHGetFileInfo(document, FILE_ATTRIBUTE_DIRECTORY, ref shfi, (uint)Marshal.SizeOf(shfi), (SHGFI_TYPENAME | SHGFI_ICON | SHGFI_LARGEICON | SHGFI_USEFILEATTRIBUTES));
            defaultIconType[0] = shfi.szTypeName;
            DestroyIcon(shfi.hIcon);

            for (int i = 0; i < defaultType.Length; i++)
            {
                // 0x80: normal file attribute
                SHGetFileInfo(defaultType[i], 0x80, ref shfi, (uint)Marshal.SizeOf(shfi), (SHGFI_TYPENAME | SHGFI_ICON | SHGFI_LARGEICON | SHGFI_USEFILEATTRIBUTES));

                try
                {
                    listImage.Images.Add(Icon.FromHandle(shfi.hIcon));
                    defaultIconType[i + 1] = shfi.szTypeName;
                }
                catch (Exception)
                {
                    listImage.Images.Add(Properties.Resources.VelleNor_64);
                    defaultIconType[i + 1] = "null";
                }
                // Each icon handle from SHGetFileInfo is released after the icon has been added.
                DestroyIcon(shfi.hIcon);
            }

            // setup listview featrue
            listViewContent.SmallImageList = listImage;
        }

        /// <summary>
        /// Loads subfolders into node by what it holds. With only the placeholder, it removes it
        /// and adds every qualifying subfolder; with no children, it adds one placeholder if a
        /// qualifying subfolder exists; with real children it returns, so nothing is listed twice.
        /// Reparse points, compressed folders, "$recycle.bin" and "system volume information" (any
        /// case) never qualify.
        /// </summary>
        private void updateFolderList(TreeNode node)
        {
            bool clean = false;
            // check node is new node or update node
            if (node.GetNodeCount(false) == 1)
            {
                if (node.Nodes[0].Text == "JALVAVEL Widget Empty Nmae (Placeholder)")
                {
                    node.Nodes[0].Remove();
                    clean = true;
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
                string[] folder = Directory.GetDirectories(path);
                for (int i = 0; i < folder.Length; i++)
                {
                    try
                    {
                        // Listing the subfolder's own subfolders is a probe: if that fails, the
                        // exception skips the subfolder.
                        Directory.GetDirectories(folder[i]);
                        Delimon.Win32.IO.FileAttributes att = Delimon.Win32.IO.File.GetAttributes(folder[i]);
                        if ((att & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                        {
                            continue;
                        }
                        else if (((att & FileAttributes.Directory) == FileAttributes.Directory) && ((att & FileAttributes.Compressed) == FileAttributes.Compressed))
                        {
                            continue;
                        }
                        string name = Path.GetFileName(folder[i]);
                        if (name.ToLower() == "$recycle.bin" || name.ToLower() == "system volume information")
                        {
                            continue;
                        }
                        TreeNode child = new TreeNode();
                        if (clean)
                        {
                            child.Text = name;
                            child.ImageIndex = (int)TreeNodeLevel.Folder;
                            child.Name = folder[i];
                            node.Nodes.Add(child);
                        }
                        else
                        {
                            child.Text = "JALVAVEL Widget Empty Nmae (Placeholder)";
                            child.ImageIndex = (int)TreeNodeLevel.Folder;
                            child.Name = folder[i];
                            node.Nodes.Add(child);
                            break;	// add one child will be clean
                        }
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            
        }

        /// <summary>
        /// Applies a tick to every loaded descendant and its entries: the "d+" entry of each
        /// subfolder and the "f+" entries of its files. Called from AfterCheck after the folder's
        /// own entry is stored, ticking adds nothing because those entries are covered; unticking
        /// removes each exact entry. Folders not yet loaded are not visited.
        /// </summary>
        private void SetChildNodeCheckedState(TreeNode currNode, bool isCheckedOrNot)
        {
            if (currNode.Nodes == null)
            {
                return;
            }
            foreach (TreeNode childNode in currNode.Nodes)
            {
                childNode.Checked = isCheckedOrNot;
                this.updateSelectedList("d+" + childNode.Name, isCheckedOrNot);
                this.SelectFilesByPath(childNode.Name, isCheckedOrNot);
                this.SetChildNodeCheckedState(childNode, isCheckedOrNot);
            }
        }

        /// <summary>
        /// Walks up from currNode. Ticking ticks the parent only when all its children are ticked,
        /// stores or removes its entry to match and goes on upward. Unticking stops at the first
        /// unticked parent; a ticked one is unticked and its entry removed, the step repeats above
        /// it, and then its still-ticked children and its own files are recorded one by one.
        /// </summary>
        private void SetParentNodeCheckedState(TreeNode currNode, bool isCheckedOrNot)
        {
            if (currNode.Parent == null)
            {
                return;
            }
            if (isCheckedOrNot)
            {
                bool checkDone = true;
                foreach (TreeNode childNode in currNode.Parent.Nodes)
                {
                    if (!childNode.Checked)
                    {
                        checkDone = false;
                        break;
                    }
                }
                currNode.Parent.Checked = checkDone;
                updateSelectedList("d+" + currNode.Parent.Name, checkDone);
                this.SetParentNodeCheckedState(currNode.Parent, true);
            }
            else
            {
                // E.g. with "d+C:\A" stored and children B and C ticked, unticking B unticks A,
                // removes "d+C:\A", then adds "d+C:\A\C" and an "f+" entry for each file directly
                // in C:\A. The upward step runs first, while A is already unticked, so higher
                // levels never re-add A.
                if (currNode.Parent.Checked)
                {
                    currNode.Parent.Checked = false;
                    updateSelectedList("d+" + currNode.Parent.Name, false);
                    this.SetParentNodeCheckedState(currNode.Parent, false);
                    foreach (TreeNode childNode in currNode.Parent.Nodes)
                    {
                        if (childNode.Checked)
                        {
                            updateSelectedList("d+" + childNode.Name, true);
                        }
                    }
                    this.SelectFilesByPath(currNode.Parent.Name, true);
                }
            }
        }

        /// <summary>
        /// When isChecked is true, adds an "f+" entry for each file directly in setPath. When
        /// it is false, removes the "d+" entry of setPath and those file entries. File names are
        /// lower-cased, e.g. C:\Data\Report.TXT becomes "f+C:\Data\report.txt"; removal compares
        /// without case, so both spellings match. Subfolders are not visited.
        /// </summary>
        private void SelectFilesByPath(string setPath, bool isChecked)
        {
            // A folder that cannot be read has no files to record.
            try
            {
                if (isChecked)
                {
                    string[] paths = Directory.GetFiles(setPath);
                    for (int i = 0; i < paths.Length; i++)
                    {
                        string fileEntry = "f+" + Path.Combine(setPath, Path.GetFileName(paths[i]).ToLower());

                        updateSelectedList(fileEntry, true);
                    }
                }
                else
                {
                    updateSelectedList("d+" + setPath, false);
                    string[] paths = Directory.GetFiles(setPath);
                    for (int i = 0; i < paths.Length; i++)
                    {
                        string fileEntry = "f+" + Path.Combine(setPath, Path.GetFileName(paths[i]).ToLower());
                        updateSelectedList(fileEntry, false);
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// Adds or removes one entry. Adding is skipped when the path or an ancestor is listed,
        /// prefixes ignored; otherwise entries the new path covers are removed, it is added and the
        /// list is sorted. E.g. with "f+C:\A\x.txt" listed, adding "d+C:\A" replaces it, and adding
        /// "d+C:\A\B" after that does nothing. Removing deletes only the first entry equal to the
        /// path, prefix included and case ignored.
        /// </summary>
        private void updateSelectedList(string path, bool isChecked)
        {
            if (isChecked)
            {
                bool isAlreadyInclude = false;

                for (int i = 0; i < selectedList.Count; i++)
                {
                    if (CheckIsParentOrSame(path, selectedList[i]))
                    {
                        isAlreadyInclude = true;
                        break;
                    }
                }

                if (!isAlreadyInclude)
                {
                    // Runs from the end so RemoveAt doesn't shift entries not yet checked.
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
                for (int i = 0; i < selectedList.Count; i++)
                {
                    if (string.Compare(path, selectedList[i], true) == 0)
                    {
                        selectedList.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether CheckParentPath equals CheckPath or one of its ancestors, ignoring case
        /// and an "f+" or "d+" prefix. It climbs with Directory.GetParent while the path is longer
        /// than four characters, e.g. "C:\A\B\x.txt" against "C:\A" compares "C:\A\B\x.txt", then
        /// "C:\A\B", then "C:\A" and returns true. A CheckPath of four characters or fewer, such as
        /// "C:\A", is never compared and yields false.
        /// </summary>
        private bool CheckIsParentOrSame(string CheckPath, string CheckParentPath)
        {
            // The search covers only the first two characters, so a prefix is removed only at the
            // start.
            if (CheckPath.IndexOf("f+", 0, 2) == 0)
            {
                CheckPath = CheckPath.Remove(0, 2);
            }
            if (CheckPath.IndexOf("d+", 0, 2) == 0)
            {
                CheckPath = CheckPath.Remove(0, 2);
            }
            if (CheckParentPath.IndexOf("f+", 0, 2) == 0)
            {
                CheckParentPath = CheckParentPath.Remove(0, 2);
            }
            if (CheckParentPath.IndexOf("d+", 0, 2) == 0)
            {
                CheckParentPath = CheckParentPath.Remove(0, 2);
            }  
            while (CheckPath.Length > 4)
            {
                if (string.Compare(CheckPath, CheckParentPath, true) == 0)
                {
                    return true;
                }
                else
                {
                    CheckPath = Directory.GetParent(CheckPath).FullName;
                    if (string.Compare(CheckPath, CheckParentPath, true) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Works like SetParentNodeCheckedState, but returns at once when currNode's parent is a
        /// drive node (level 1, index above 2), so unticking from the list leaves the drive's tick
        /// alone; higher steps go through SetParentNodeCheckedState, which has no such test.
        /// </summary>
        private void setParentNodeCheckedStateUnlessDrive(TreeNode currNode, bool isCheckedOrNot)
        {
            if (currNode.Parent == null)
            {
                return;
            }

            TreeNode nextNode = currNode.Parent;
            if (nextNode.Level == 1 && nextNode.Index > 2)
            {
                return;
            }
            if (isCheckedOrNot)
            {
                bool checkDone = true;
                foreach (TreeNode childNode in currNode.Parent.Nodes)
                {
                    if (!childNode.Checked)
                    {
                        checkDone = false;
                        break;
                    }
                }
                currNode.Parent.Checked = checkDone;
                updateSelectedList("d+" + currNode.Parent.Name, checkDone);
                this.SetParentNodeCheckedState(currNode.Parent, true);
            }
            else
            {
                if (currNode.Parent.Checked)
                {
                    currNode.Parent.Checked = false;
                    updateSelectedList("d+" + currNode.Parent.Name, false);
                    this.SetParentNodeCheckedState(currNode.Parent, false);
                    foreach (TreeNode childNode in currNode.Parent.Nodes)
                    {
                        if (childNode.Checked)
                        {
                            updateSelectedList("d+" + childNode.Name, true);
                        }
                    }
                    this.SelectFilesByPath(currNode.Parent.Name, true);
                }
            }
        }

        /// <summary>
        /// Fills the list with the folders and files directly in path and ticks them from
        /// selectedList; does nothing in the device box. Callers set selectedNode to the node of
        /// path first, because the tick step builds item paths from selectedNode.Name. Folders pass
        /// the same filters as updateFolderList and come first. An exception while listing ends the
        /// fill with what was added so far.
        /// </summary>
        private void updateListView(string path)
        {
            if (needFileView)
            {
                this.listViewContent.Items.Clear();
                // Resets icon indexes: 0 for folders, 1 to defaultType.Length for known
                // extensions, and per-file icons appended after them.
                this.buildFileImageList();

                // prevent access deny
                try
                {
                    string[] dirs = Directory.GetDirectories(path);
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        try
                        {
                            Directory.GetDirectories(dirs[i]);

                            Delimon.Win32.IO.FileAttributes att = Delimon.Win32.IO.File.GetAttributes(dirs[i]);
                            if ((att & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                            {
                                continue;
                            }
                            else if (((att & FileAttributes.Directory) == FileAttributes.Directory) && ((att & FileAttributes.Compressed) == FileAttributes.Compressed))
                            {
                                continue;
                            }
                            string name = Path.GetFileName(dirs[i]);
                            if (name.ToLower() == "$recycle.bin" || name.ToLower() == "system volume information")
                            {
                                continue;
                            }

                            ListViewItem item = new ListViewItem();
                            item.Text = Path.GetFileName(dirs[i]);
                            item.ImageIndex = 0;
                            item.SubItems.Add("");
                            item.SubItems.Add(defaultIconType[0]);
                            FileInfo file = new FileInfo(dirs[i]);
                            // The date column shows the last access time, for folders and files
                            // alike.
                            item.SubItems.Add(file.LastAccessTime.ToString());
                            listViewContent.Items.Add(item);
                        }
                        catch (Exception e)
                        {
                            e.ToString();
                        }
                    }
                    this.folderCount = this.listViewContent.Items.Count;

                    string[] files = Directory.GetFiles(path);
                    for (int i = 0; i < files.Length; i++)
                    {
                        ListViewItem item = new ListViewItem();
                        item.Text = Path.GetFileName(files[i]);
                        FileInfo file = new FileInfo(files[i]);
                        item.SubItems.Add(PublicLibrary.FormatFileSize(file.Length));
                        // The lowercase extension is looked up in defaultType, and c equal to
                        // defaultType.Length means no match, e.g. ".TXT" matches ".txt" at c 0 and
                        // uses image and type index 1.
                        string ext = Path.GetExtension(files[i]).ToLower();
                        int c = 0;
                        for (c = 0; c < defaultType.Length; c++)
                        {
                            if (ext == defaultType[c])
                            {
                                break;
                            }
                        }
                        if (c == defaultType.Length)
                        {
                            ExplorerFileBox.SHFILEINFO shfi = new ExplorerFileBox.SHFILEINFO();
                            // 0x80: normal file attribute
                            SHGetFileInfo(files[i], 0x80, ref shfi, (uint)Marshal.SizeOf(shfi), (SHGFI_TYPENAME | SHGFI_ICON | SHGFI_LARGEICON | SHGFI_USEFILEATTRIBUTES));

                            try
                            {
                                listImage.Images.Add(Icon.FromHandle(shfi.hIcon));
                                item.ImageIndex = listImage.Images.Count - 1;
                                item.SubItems.Add(shfi.szTypeName);
                            }
                            catch (Exception)
                            {
                                item.SubItems.Add("");
                            }
                            DestroyIcon(shfi.hIcon);
                        }
                        else
                        {
                            // The "null" mark from buildFileImageList means no icon was available,
                            // so the item gets no image and an empty type.
                            if (defaultIconType[c + 1] != "null")
                            {
                                item.ImageIndex = c + 1;
                                item.SubItems.Add(defaultIconType[c + 1]);
                            }
                            else
                            {
                                item.SubItems.Add("");
                            }
                        }
                        item.SubItems.Add(file.LastAccessTime.ToString());
                        listViewContent.Items.Add(item);
                    }

                    // check reticule
                    if (selectedList.Count != 0)
                    {
                        string folderSelect = selectedNode.Name;
                        string folderEntry = "d+" + folderSelect;
                        int i = 0;
                        for (; i < selectedList.Count; i++)
                        {
                            if (CheckIsParentOrSame(folderEntry, selectedList[i]))
                            {
                                break;
                            }
                        }
                        if (i == selectedList.Count)
                        {
                            foreach (ListViewItem item in listViewContent.Items)
                            {
                                string itemPath = Path.Combine(folderSelect, item.Text);
                                itemPath = (item.Index < folderCount ? "d+" : "f+") + itemPath;
                                for (int j = 0; j < selectedList.Count; j++)
                                {
                                    if (string.Compare(itemPath, selectedList[j], true) == 0)
                                    {
                                        item.Checked = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (i < selectedList.Count)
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

        /// <summary>
        /// Counts the ticked direct children of pNode.
        /// </summary>
        private int childrenCheckedCount(TreeNode pNode)
        {
            int count = 0;
            foreach (TreeNode item in pNode.Nodes)
            {
                count += (item.Checked) ? 1 : 0;
            }
            return count;
        }

        /// <summary>
        /// Counts ticked list items; ItemChecked calls it after the item's own state has changed.
        /// </summary>
        private int fileBoxCheckedCount()
        {
            int counter = 0;
            foreach (ListViewItem item in listViewContent.Items)
            {
                counter += (item.Checked) ? 1 : 0;
            }
            return counter;
        }

        /// <summary>
        /// Makes sure each folder on fullpath is loaded so Nodes.Find can reach the last one.
        /// Prefixes are built part by part, e.g. "C:\Data\Sub" gives "C:\", "C:\Data" and
        /// "C:\Data\Sub". Each node found by Name with no descendants, or only the placeholder,
        /// gets its full subfolder list from listFolder; loaded nodes are left as they are.
        /// </summary>
        private void AddUnderNodes(string fullpath)
        {
            string[] paths = fullpath.Split('\\');
            string path = "";

            for (int i = 0; i < paths.Length; i++)
            {
                if (i == 0)
                {
                    path += paths[i] + '\\';
                }
                else if (i == 1)
                {
                    path += paths[i] ;
                }
                else
                {
                    path +='\\' + paths[i];
                }

                TreeNode[] nodes = treeViewComputer.Nodes.Find(path, true);

                for (int j = 0; j < nodes.Length; j++)
                {
                    if (nodes[j].GetNodeCount(true) == 0)
                    {
                        listFolder(nodes[j]);
                    }
                    else if (nodes[j].GetNodeCount(true) == 1 && nodes[j].Nodes[0].Text == "JALVAVEL Widget Empty Nmae (Placeholder)")
                    {
                        nodes[j].Nodes[0].Remove();
                        listFolder(nodes[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each subfolder of node's path as a child, skipping the same reparse, compressed and
        /// system folders as updateFolderList. It adds no placeholders and does not probe
        /// subfolders, and an exception ends the listing at the folder that raised it.
        /// </summary>
        private void listFolder(TreeNode node)
        {
            try
            {
                string[] folders = Directory.GetDirectories(node.Name);
                for (int i = 0; i < folders.Length; i++)
                {
                    Delimon.Win32.IO.FileAttributes att = Delimon.Win32.IO.File.GetAttributes(folders[i]);
                    if ((att & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                    {
                        continue;
                    }
                    else if (((att & FileAttributes.Directory) == FileAttributes.Directory) && ((att & FileAttributes.Compressed) == FileAttributes.Compressed))
                    {
                        continue;
                    }
                    string name = Path.GetFileName(folders[i]);
                    if (name.ToLower() == "$recycle.bin" || name.ToLower() == "system volume information")
                    {
                        continue;
                    }

                    TreeNode child = new TreeNode();
                    child.Text = name;
                    child.Name = folders[i];
                    child.ImageIndex = (int)TreeNodeLevel.Folder;
                    node.Nodes.Add(child);
                }

            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        #endregion
    }
}
