/*
 * Manages a local device library under the executable's "Devices" folder, shown in treeView1, and
 * an import source chosen by the user, shown in treeView2. Every file operation turns a tree node
 * into a disk path by joining a base path with the node's FullPath. The base is locatPath for the
 * local tree and openPath for the import tree, so each tree's shape must match its folders on
 * disk. The user must first pick a file with the browse button, which fills treeView2 and
 * openPath. Copy and cut then read both trees' selections, write to disk and rebuild treeView1.
 * isSelectNodes carries the device name to re-expand after that rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using DevComponents.DotNetBar;
using DeviceMan.Management.Resource;

namespace DeviceMan.Management
{
    /// <summary>
    /// Two-pane form: the left tree is the local library, the right tree is the import source, and
    /// the buttons between them copy or cut from right to left.
    /// </summary>
    public class DeviceLibraryManager : Form
    {
        #region 成员变量

        /// <summary>
        /// Local library tree. Its root text is "Devices", so a FullPath such as
        /// "Devices\Dev1\a.db3.1" is also a path relative to the executable folder.
        /// </summary>
        private TreeView treeView1;
        private Button button1;
        private Button button2;
        /// <summary>
        /// Hidden 10x10 list (Visible is false in InitializeComponent). Only FindFile fills it.
        /// </summary>
        private ListView listView1;
        /// <summary>
        /// Import tree. Its root is the chosen file's folder, so openPath + FullPath gives a full
        /// source path.
        /// </summary>
        private TreeView treeView2;
        private Button button3;
        private Button button4;
        private Label label1;
        private Label label2;
        /// <summary>
        /// Hidden label that treeView1_NodeMouseClick fills with the clicked node's text.
        /// </summary>
        private Label label4;

        /// <summary>
        /// Executable folder with a trailing backslash. Example: "C:\App\" + "Devices\Dev1" gives
        /// "C:\App\Devices\Dev1".
        /// </summary>
        private static string locatPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
        /// <summary>
        /// Row counter for listView1, shared by every instance because it is static. FindFile
        /// treats row listRow as the row it has just added, so this only lines up while listRow
        /// equals the number of items in the list.
        /// </summary>
        private static int listRow = 0;

        /// <summary>
        /// Name of the device folder to expand after treeView1 is rebuilt. "" means nothing chosen
        /// yet. It is set by clicks in either tree and by deleting a node that has children.
        /// </summary>
        private string isSelectNodes = "";
        /// <summary>
        /// Folder prefix for treeView2 FullPaths, ending in a backslash. It stays "" until a file
        /// is picked with button2.
        /// </summary>
        private string openPath = "";

        #endregion 成员变量
        public DeviceLibraryManager()
        {
            // Controls must exist before the tree is filled and before the language texts are
            // applied to them.
            InitializeComponent();

            this.GetBindTreeView();
            new SelectLanguage11().SetLanguage(this, "DeviceLibraryManager", "Form", "", "");
        }
        #region 页面数据初始化

        /// <summary>
        /// 加载树形菜单
        /// </summary>
        private void GetBindTreeView()
        {
            // Clearing also drops the selection, so after every rebuild SelectedNode is null until
            // the user clicks again. The copy and cut handlers then return early, and delete shows
            // its not-selected message.
            this.treeView1.Nodes.Clear();
            this.treeView1.SelectedNode = null;
            TreeNode treeNode = new TreeNode();
            // The root must be named "Devices" because the delete and copy code use its text as
            // the folder name under the executable directory.
            treeNode.Text = "Devices";
            GetFileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Devices", treeNode);
            this.treeView1.Nodes.Add(treeNode);
            // Only the root is expanded here. Callers expand one device folder afterwards through
            // ExpandTreeViewNode.
            this.treeView1.Nodes[0].Expand();
        }

        /// <summary>
        /// 加载树形菜单设备文件夹
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="node"></param>
        private void GetFileInfo(string filePath, TreeNode node)
        {
            // Recursive, depth-first. For each folder, its subfolders become child nodes first and
            // its matching files come after them.
            DirectoryInfo dir = new DirectoryInfo(filePath);
            try
            {
                DirectoryInfo[] subDir = dir.GetDirectories();

                for (int i = 0; i < subDir.Length; i++)
                {
                    DirectoryInfo item = subDir[i];
                    TreeNode newNode = new TreeNode(item.Name);
                    newNode.Tag = item.Name;
                    // The child node is filled with its own contents before it is attached, so the
                    // whole subtree is built from disk in one pass.
                    GetFileInfo(filePath + "\\" + item.Name, newNode);
                    node.Nodes.Add(newNode);

                    // Any folder at any depth whose name equals the trimmed active device name is
                    // shown in red. The same name in two places marks both.
                    if (ApplicationContext.ActiveDevice != null)
                    {
                        if (item.Name == ApplicationContext.ActiveDevice.Name.Trim())
                        {
                            newNode.ForeColor = Color.Red;
                        }
                    }
                }
                // Only files whose names match *.db3.* get nodes. Other files stay on disk unseen,
                // which is why DeletTreeViewNode checks the disk before removing a folder.
                FileInfo[] dirFile = dir.GetFiles("*.db3.*");
                for (int j = 0; j < dirFile.Length; j++)
                {
                    FileInfo itemFile = dirFile[j];
                    TreeNode newNodeFile = new TreeNode();
                    newNodeFile.Text = itemFile.Name;
                    newNodeFile.Tag = itemFile.Name;
                    node.Nodes.Add(newNodeFile);
                }
            }
            catch { }
        }

        /// <summary>
        /// 查找文件
        /// </summary>
        /// <param name="dir"></param>
        public void FindFile(string dir)
        {
            // The dir argument must end in a backslash, because subfolder and file names are
            // appended to it directly.
            DirectoryInfo d = new DirectoryInfo(dir);
            try
            {
                DirectoryInfo[] dirs = d.GetDirectories();

                foreach (DirectoryInfo path1 in dirs)//遍历目录中的文件
                {
                    // Subfolders are listed first and recursively, so deeper files appear in the
                    // list before the current folder's own files.
                    FindFile(dir + path1.ToString() + "\\");
                }

                listView1.BeginUpdate();
                FileInfo[] Files = d.GetFiles("*.*");

                foreach (FileInfo myfile in Files)//遍历目录中文件
                {
                    listView1.Items.Add(dir + myfile.ToString());
                    // The size goes into the row at index listRow, so each new row must land at
                    // that index for the size to sit beside its own file.
                    listView1.Items[listRow].SubItems.Add(myfile.Length.ToString());
                    listRow++;
                }
                listView1.EndUpdate();
            }
            catch { MessageBox.Show("错误"); }

        }
        private void AddNode(string path, TreeNode node)
        {
        }
        /// <summary>
        /// Writes each file's full path and length to the console, recursing into subfolders. A
        /// missing path or a plain file writes nothing.
        /// </summary>
        public static void ListFiles(FileSystemInfo info)
        {
            if (!info.Exists) return;
            DirectoryInfo dir = info as DirectoryInfo;       //不是目录 
            if (dir == null) return;
            FileSystemInfo[] files = dir.GetFileSystemInfos();
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo file = files[i] as FileInfo;        //是文件 
                if (file != null)
                    Console.WriteLine(file.FullName + "\t " + file.Length);
                else
                    ListFiles(files[i]);           //对于子目录，进行递归调用 
            }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Fetched before the try so that both the root warning and the catch block can use it
            // as their title.
            string msg_MessageBox = new SelectLanguage11().getMsg_MessageBox("MgbxNotDelTitle_Warning", "DeviceLibraryManager");
            try
            {
                // A null selection, as after GetBindTreeView, throws here and lands in the catch,
                // which shows the not-selected message.
                if (treeView1.SelectedNode.Text != "Devices")
                {
                    string str = new SelectLanguage11().getMsg_MessageBox("MgbxDelMg", "DeviceLibraryManager");
                    string str1 = new SelectLanguage11().getMsg_MessageBox("MgbxDelTitle_Info", "DeviceLibraryManager");
                    string Mgbxstr = new SelectLanguage11().getMsg_MessageBox("MgbxDelFailMg", "DeviceLibraryManager");
                    // A node with children is a folder that has content. A leaf is either a db3
                    // file or an empty folder.
                    if (treeView1.SelectedNode.IsSelected && treeView1.SelectedNode.Nodes.Count >= 1)
                    {
                        if (MessageBoxEx.Show(this, str + "[" + treeView1.SelectedNode.Text + "]？",
                            str1, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) != DialogResult.Yes)
                        {
                            return;
                        }
                        if (ApplicationContext.ActiveDevice != null)
                        {
                            // The folder of the active device cannot be deleted; the user only
                            // sees the failure message.
                            if (treeView1.SelectedNode.Text.Trim() == ApplicationContext.ActiveDevice.Name.Trim())
                            {

                                MessageBoxEx.Show(this,
                                     Mgbxstr,
                                                str1, MessageBoxButtons.OK,
                                               MessageBoxIcon.Asterisk);
                                return;
                            }
                        }
                        // The parent is saved before Remove detaches the node, so selection and
                        // re-expansion can move to it.
                        TreeNode parent = treeView1.SelectedNode.Parent;
                        // FullPath, for example "Devices\Dev1", is resolved against the executable
                        // folder inside DeleteFolder. If DeleteFolder rethrows, Remove is skipped
                        // and the node stays.
                        DeleteFolder(treeView1.SelectedNode.FullPath);
                        treeView1.SelectedNode.Remove();
                        // The parent's text becomes the folder to re-expand after the next
                        // rebuild. It can be "Devices" when a top-level device was deleted.
                        this.isSelectNodes = parent.Text;
                        this.treeView1.SelectedNode = parent;
                    }
                    else
                    {
                        if (MessageBoxEx.Show(this, str + "[" + treeView1.SelectedNode.Text + "]？",
                            str1, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) != DialogResult.Yes)
                        {
                            return;
                        }
                        if (ApplicationContext.ActiveDevice != null)
                        {
                            // For a leaf, the parent's name is checked, so files inside the active
                            // device's folder are protected. For an empty top-level folder the
                            // parent is "Devices".
                            if (treeView1.SelectedNode.Parent.Text.Trim() == ApplicationContext.ActiveDevice.Name.Trim())
                            {

                                MessageBoxEx.Show(this,
                                    Mgbxstr,
                                     str1, MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);
                                return;
                            }
                        }

                        // A file node works here too: listing a file path as a directory throws,
                        // and DeleteFolder's catch then deletes the file instead.
                        DeleteFolder(treeView1.SelectedNode.FullPath);
                        treeView1.SelectedNode.Remove();
                    }
                }
                else
                {
                    string Mgbxstr1 = new SelectLanguage11().getMsg_MessageBox("MgbxNotDelMg", "DeviceLibraryManager");
                    MessageBoxEx.Show(this, Mgbxstr1,
                                        msg_MessageBox, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception)
            {
                // Any failure ends here, including a missing selection or a folder that could not
                // be removed, and all of them show the same not-selected message.
                string Mgbxstr2 = new SelectLanguage11().getMsg_MessageBox("MgbxNotSelectNodesMg", "DeviceLibraryManager");
                MessageBoxEx.Show(this,
                                              Mgbxstr2,
                                              msg_MessageBox, MessageBoxButtons.OK,
                                              MessageBoxIcon.Warning);
            }
        }
        private void DeleteFile(string name)
        {

            // The name is resolved against the executable folder, and the folder is shown in a
            // message box before the file is deleted.
            FileInfo a = new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + name);
            MessageBox.Show(a.DirectoryName);
            if (a.Exists)
            {
                a.Delete();
            }
        }
        /// <summary>
        /// 删除文件及下一级文件夹
        /// </summary>
        /// <param name="dir"></param>
        private void DeleteFolder(string dir)
        {
            // The dir argument is relative to the executable folder, normally a treeView1 FullPath
            // such as "Devices\Dev1".
            string dirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + dir;

            try
            {
                // Returns both files and subfolders. Files are deleted here, and subfolders are
                // emptied by DeleteFolders, which takes full paths.
                string[] FileSystemEntries = Directory.GetFileSystemEntries(dirPath);//得到文件夹存在文件的数目
                foreach (string file in FileSystemEntries)
                {
                    if (File.Exists(file))
                    {
                        FileInfo fileInfo = new FileInfo(file);
                        if (!fileInfo.Attributes.ToString().IndexOf("Readonly").Equals(1))
                        {
                            fileInfo.Attributes = FileAttributes.Normal;
                        }
                        // Each file is deleted before the folder itself, because Directory.Delete
                        // without the recursive flag needs an empty folder.
                        File.Delete(file);
                    }
                    else
                    {
                        DeleteFolders(file);
                    }
                }
                // Reached only when every entry above was removed. An entry that is still there
                // makes this call throw into the catch.
                Directory.Delete(dirPath);
            }
            catch
            {
                // The catch covers three cases: the path was a file, which is deleted; the folder
                // still exists, which is rethrown; or nothing exists, which is ignored.
                FileInfo fileInfo = new FileInfo(dirPath);
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }
                else if (Directory.Exists(dirPath))
                {
                    // The folder could not be deleted: the caller keeps its node.
                    throw;
                }
            }
        }
        /// <summary>
        /// 删除文件及下一级文件夹
        /// </summary>
        /// <param name="dir"></param>
        private void DeleteFolders(string dir)
        {
            // Same steps as DeleteFolder, but it takes a full path and swallows any failure
            // silently. The cut code also calls it on single files, which its catch deletes.
            string dirPath = dir;

            try
            {
                string[] FileSystemEntries = Directory.GetFileSystemEntries(dirPath);//得到文件夹存在文件的数目
                foreach (string file in FileSystemEntries)
                {
                    if (File.Exists(file))
                    {
                        FileInfo fileInfo = new FileInfo(file);
                        if (!fileInfo.Attributes.ToString().IndexOf("Readonly").Equals(1))
                        {
                            fileInfo.Attributes = FileAttributes.Normal;
                        }
                        File.Delete(file);
                    }
                    else
                    {
                        DeleteFolders(file);
                    }
                }
                // Non-recursive delete: this succeeds only once every entry above has been
                // removed.
                Directory.Delete(dir);
            }
            catch
            {
                FileInfo fileInfo = new FileInfo(dirPath);
                // Handles a file path passed in, since listing it as a directory throws. A folder
                // that cannot be removed stays, and nothing is reported.
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }
            }
        }
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }
        /// <summary>
        /// 导入工程文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // The dialog shows only .db3 files with "Device" in their names.
            ofd.Filter = "db3|*Device*.db3*";
            ofd.RestoreDirectory = true;
            // Cancelling returns before anything changes, so treeView2 and openPath keep their
            // earlier contents.
            if (ofd.ShowDialog() == DialogResult.OK)
            {

            }
            else
            {
                return;
            }
            // Mono's dialog gives the path with "/"; the code below splits it at "\".
            ofd.FileName = ofd.FileName.Replace('/', '\\');
            // Each browse replaces the whole import tree. The chosen file only decides which
            // folder gets loaded.
            treeView2.Nodes.Clear();
            // DirectoryInfo is built on a file path only to reach Parent, which is the file's
            // containing folder.
            DirectoryInfo dirInfo = new DirectoryInfo(ofd.FileName);
            string dirPath = dirInfo.Parent.FullName;
            string dirName = Path.GetFileName(dirPath);
            // dirName is empty only when the file sits in a drive root. For example, the parent of
            // "C:\x.db3" is "C:\".
            if (dirName != "")
            {
                // The root is named after the containing folder, so FullPaths look like
                // "Dev1\a.db3.1".
                TreeNode treeNode = new TreeNode();
                treeNode.Text = dirName;
                GetFileInfo(ofd.FileName.Substring(0, ofd.FileName.LastIndexOf("\\")), treeNode);
                treeView2.Nodes.Add(treeNode);
                string oPath = ofd.FileName.Substring(0, ofd.FileName.LastIndexOf("\\"));
                // openPath is the folder above the root. Example: "D:\Lib\Dev1\a.db3" gives oPath
                // "D:\Lib\Dev1" and openPath "D:\Lib\", so openPath + "Dev1\a.db3" rebuilds the
                // source path.
                openPath = oPath.Substring(0, oPath.LastIndexOf("\\") + 1);
            }
            else
            {
                // In a drive root, the whole drive is loaded under a node named "Devices", and
                // openPath is the drive root, for example "C:\".
                TreeNode treeNode = new TreeNode();
                treeNode.Text = "Devices";
                GetFileInfo(ofd.FileName.Substring(0, ofd.FileName.LastIndexOf("\\") + 1), treeNode);
                treeView2.Nodes.Add(treeNode);
                openPath = ofd.FileName.Substring(0, ofd.FileName.LastIndexOf("\\") + 1);
            }
            treeView2.Nodes[0].Expand();

        }
        private void treeView1_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void DeviceLibraryManager_Load(object sender, EventArgs e)
        {

        }

        private void treeView1_DragDrop(object sender, DragEventArgs e)
        {
        }

        private void treeView2_ItemDrag(object sender, ItemDragEventArgs e)
        {
        }
        /// <summary>
        /// 复制文件或文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button3_Click(object sender, EventArgs e)
        {

            // Both trees need a selected node. After a rebuild, treeView1 has none until the user
            // clicks, so the copy does nothing.
            if (treeView2.Nodes.Count == 0 || treeView2.SelectedNode == null) return;
            if (treeView1.Nodes.Count == 0 || treeView1.SelectedNode == null) return;
            string iPath = treeView2.SelectedNode.FullPath;
            // A backslash in FullPath means a child of the import root is selected, usually a db3
            // file. Without one, or for a subfolder, the whole folder is copied.
            if (iPath.IndexOf("\\") >= 0 && !Directory.Exists(openPath + iPath))
            {
                string source = openPath + treeView2.SelectedNode.FullPath;
                string destination = locatPath + treeView1.SelectedNode.FullPath;
                // "db3" anywhere in the local path marks a selected file. The import file then
                // goes beside it rather than inside it.
                int n = destination.IndexOf("db3");
                if (n >= 0)
                {
                    // Example: local "Devices\Dev1\a.db3.1" with import "b.db3.2" gives
                    // "C:\App\Devices\Dev1\b.db3.2". A selected folder instead gets the file
                    // appended inside it.
                    destination = destination.Substring(0, destination.LastIndexOf("\\") + 1) + treeView2.SelectedNode.Text;
                }
                else
                {
                    destination = destination + "\\" + treeView2.SelectedNode.Text;
                }
                FileInfo target = new FileInfo(destination);
                string str = new SelectLanguage11().getMsg_MessageBox("MgbxCopyMg", "DeviceLibraryManager");
                string str1 = new SelectLanguage11().getMsg_MessageBox("MgbxDelTitle_Info", "DeviceLibraryManager");
                string Mgbxstr = new SelectLanguage11().getMsg_MessageBox("MgbxCopyDoneMg", "DeviceLibraryManager");
                // Only an existing target asks for confirmation. Declining returns before anything
                // is written.
                if (target.Exists)
                {
                    if (MessageBoxEx.Show(this, "[" + target.Name + "]" + str,
                        str1, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Asterisk) != DialogResult.Yes)
                    {
                        return;
                    }
                    // The third argument true overwrites the existing file the user just agreed to
                    // replace.
                    File.Copy(source, destination, true);
                    MessageBoxEx.Show(this,
                       Mgbxstr,
                        str1, MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    // The tree is rebuilt so the new file appears, and then the remembered device
                    // folder is expanded.
                    this.GetBindTreeView();
                    ExpandTreeViewNode(treeView1, isSelectNodes);
                }
                else
                {
                    File.Copy(source, destination, true);
                    MessageBoxEx.Show(this,  Mgbxstr,
                        str1, MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    this.GetBindTreeView();
                    ExpandTreeViewNode(treeView1, isSelectNodes);
                }
            }
            else
            {
                // Whole-folder copy. The source is the import root or one of its subfolders.
                string source = openPath + treeView2.SelectedNode.FullPath;
                string destination = locatPath + treeView1.SelectedNode.FullPath;
                int n = destination.IndexOf("db3");
                string s1 = treeView1.SelectedNode.FullPath;
                // The number of path segments gives the depth of the local selection: 1 is
                // "Devices", 2 is a device or a top-level file, 3 is an entry inside a device. A
                // deeper selection matches no branch below, so nothing is copied, but the tree is
                // still rebuilt.
                int len = s1.Split(new char[] { '\\' }).Length;
                if (len == 3)//本地选择的是数据库文件,拷到数据库文件的设备下
                {
                    // The last segment is dropped whatever it is. Example:
                    // "C:\App\Devices\Dev1\a.db3.1" becomes "C:\App\Devices\Dev1\", so the
                    // contents merge into Dev1.
                    destination = destination.Substring(0, destination.LastIndexOf("\\") + 1);
                    CopyDir(source, destination);
                }
                // A device folder is selected, so the files and subfolders are copied straight
                // into it.
                if (len == 2 && n < 0)//本地选择的是设备名,拷到文件夹下
                {
                    CopyDir(source, destination);
                }
                if (len == 1)//本地选择的是Devices
                {
                    // With the root selected, a new subfolder named after the selected import
                    // folder is created under Devices.
                    CopyDirectory(source, destination + "\\" + treeView2.SelectedNode.Text);
                }
                if (len == 2 && n >= 0)//本地选择的是数据库文件,拷到数据库文件的设备下
                {
                    // A file directly under Devices is selected. Dropping it leaves
                    // "C:\App\Devices", and a new folder named after the import selection is
                    // created there.
                    destination = destination.Substring(0, destination.LastIndexOf("\\"));
                    CopyDirectory(source, destination + "\\" + treeView2.SelectedNode.Text);
                }
                // Rebuilding clears treeView1's selection. isSelectNodes decides which device is
                // expanded.
                this.GetBindTreeView();
                ExpandTreeViewNode(treeView1, isSelectNodes);

            }
        }
        /// <summary>
        /// 剪切文件或文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button4_Click(object sender, EventArgs e)
        {
            if (treeView2.Nodes.Count == 0 || treeView2.SelectedNode == null) return;
            if (treeView1.Nodes.Count == 0 || treeView1.SelectedNode == null) return;
            string iPath = treeView2.SelectedNode.FullPath;
            // Same routing as copy. A file selected in the import tree is moved on its own, and
            // anything else goes through the folder branch.
            if (iPath.IndexOf("\\") >= 0 && !Directory.Exists(openPath + iPath))
            {

                string source = openPath + treeView2.SelectedNode.FullPath;
                // The destination is worked out the same way as in the copy handler.
                string destination = locatPath + treeView1.SelectedNode.FullPath; ;
                int n = destination.IndexOf("db3");
                if (n >= 0)
                {
                    destination = destination.Substring(0, destination.LastIndexOf("\\") + 1) + treeView2.SelectedNode.Text;
                }
                else
                {
                    destination = destination + "\\" + treeView2.SelectedNode.Text;
                }
                FileInfo target = new FileInfo(destination);
                string str = new SelectLanguage11().getMsg_MessageBox("MgbxCopyMg", "DeviceLibraryManager");
                string str1 = new SelectLanguage11().getMsg_MessageBox("MgbxDelTitle_Info", "DeviceLibraryManager");
                // Same dialogs as copy, but the done message uses the cut text.
                string Mgbxstr = new SelectLanguage11().getMsg_MessageBox("MgbxCutDoneMg", "DeviceLibraryManager");
                if (target.Exists)
                {
                    if (MessageBoxEx.Show(this, "[" + target.Name + "]" + str,
                        str1, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Asterisk) != DialogResult.Yes)
                    {
                        // Declining the overwrite returns before the source is deleted, so the
                        // import file and its node stay.
                        return;
                    }
                    File.Copy(source, destination, true);
                    MessageBoxEx.Show(this,
                        Mgbxstr,
                        str1, MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
                else
                {
                    File.Copy(source, destination, true);
                    MessageBoxEx.Show(this,
                        Mgbxstr,
                        str1, MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
                // The copied source file is deleted through DeleteFolders' file fallback, and then
                // its node leaves the import tree.
                DeleteFolders(source);
                treeView2.SelectedNode.Remove();
                this.GetBindTreeView();
                ExpandTreeViewNode(treeView1, isSelectNodes);
            }
            else
            {

                string source = openPath + treeView2.SelectedNode.FullPath;
                string destination = locatPath + treeView1.SelectedNode.FullPath;
                int n = destination.IndexOf("db3");
                string s1 = treeView1.SelectedNode.FullPath;
                int len = s1.Split(new char[] { '\\' }).Length;
                if (len == 3)//本地选择的是数据库文件,拷到数据库文件的设备下
                {
                    destination = destination.Substring(0, destination.LastIndexOf("\\") + 1);
                    // The _Del variants copy like CopyDir and CopyDirectory, and also delete each
                    // source file and prune treeView2 as they go.
                    CopyDir_Del(source, destination);
                }
                if (len == 2 && n < 0)//本地选择的是设备名,拷到文件夹下
                {
                    CopyDir_Del(source, destination);
                }
                if (len == 1)//本地选择的是Devices
                {
                    CopyDirectory_Del(source, destination + "\\" + treeView2.SelectedNode.Text);
                }
                if (len == 2 && n >= 0)//本地选择的是数据库文件,拷到数据库文件的设备下
                {
                    destination = destination.Substring(0, destination.LastIndexOf("\\"));
                    CopyDirectory_Del(source, destination + "\\" + treeView2.SelectedNode.Text);
                }
                // When a whole folder is selected, its files are moved: the *_Del copies delete each
                // source file and its import node.
                this.GetBindTreeView();
                ExpandTreeViewNode(treeView1, isSelectNodes);

            }
        }

        #endregion
        /// <summary>
        /// 复制文件夹，存在则覆盖
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="aimPath"></param>
        public void CopyDir(string srcPath, string aimPath)
        {
            // The whole walk sits in one try. The first exception is shown as text and stops the
            // remaining entries, while files already copied stay.
            try
            {
                // 检查目标目录是否以目录分割字符结束如果不是则添加之
                if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
                    aimPath += Path.DirectorySeparatorChar;
                // 判断目标目录是否存在如果不存在则新建之
                if (!Directory.Exists(aimPath))
                    Directory.CreateDirectory(aimPath);
                // 得到源目录的文件列表，该里面是包含文件以及目录路径的一个数组
                string[] fileList = Directory.GetFileSystemEntries(srcPath);
                //遍历文件列表
                foreach (string file in fileList)
                {
                    //先当作目录处理如果存在这个目录就递归Copy该目录下面的文件
                    if (Directory.Exists(file))
                    {
                        // Subfolders are copied recursively to the same name under the target. The
                        // recursive call creates the target folder when it is missing.
                        CopyDir(file, aimPath + Path.GetFileName(file));
                    }
                    //否则直接Copy文件
                    else
                    {
                        FileInfo fInfo = new FileInfo(aimPath + Path.GetFileName(file));
                        // The dialog texts are fetched again for every file in the walk.
                        string str = new SelectLanguage11().getMsg_MessageBox("MgbxCopyMg", "DeviceLibraryManager");
                        string str1 = new SelectLanguage11().getMsg_MessageBox("MgbxDelTitle_Info", "DeviceLibraryManager");
                        string Mgbxstr = new SelectLanguage11().getMsg_MessageBox("MgbxCopyDoneMg", "DeviceLibraryManager");
                        if (fInfo.Exists)
                        {
                            if (MessageBoxEx.Show(this, "[" + fInfo.Name + "]" + str,
                                 str1, MessageBoxButtons.YesNo,
                                MessageBoxIcon.Asterisk) != DialogResult.Yes)
                            {
                                // "No" skips only this file, and the loop goes on with the next
                                // entry.
                                continue;
                            }
                            File.Copy(file, aimPath + Path.GetFileName(file), true);
                            // One done dialog is shown for each copied file, so a large folder
                            // produces many dialogs.
                            MessageBoxEx.Show(this,  Mgbxstr,
                                 str1, MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            File.Copy(file, aimPath + Path.GetFileName(file), true);
                            MessageBoxEx.Show(this, Mgbxstr,
                                 str1, MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                MessageBoxEx.Show(e.ToString());
            }
        }
        /// <summary>
        /// 复制文件夹及文件
        /// </summary>
        /// <param name="sourcePath">原文件路径</param>
        /// <param name="destinationPath">目标文件路径</param>
        public void CopyDirectory(string sourcePath, string destinationPath)
        {
            // Nothing is caught here. A copy or delete failure propagates to the button handler
            // that called it.
            DirectoryInfo info = new DirectoryInfo(sourcePath);
            string copyStr = new SelectLanguage11().getMsg_MessageBox("MgbxCopyMg", "DeviceLibraryManager");
            string str = new SelectLanguage11().getMsg_MessageBox("MgbxDelTitle_Info", "DeviceLibraryManager");
            string Mgbxstr = new SelectLanguage11().getMsg_MessageBox("MgbxCopyDoneMg", "DeviceLibraryManager");
            // An existing target gets one question for the whole folder instead of one per file.
            if (Directory.Exists(destinationPath))
            {
                if (MessageBoxEx.Show(this, "[" + info.Name + "]" + copyStr,
                    str, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Asterisk) != DialogResult.Yes)
                {
                    return;
                }
                // Always deletes "Devices\<selected import name>" under the executable folder. For
                // both button-handler calls this is exactly destinationPath, so the folder is
                // recreated empty before the copy.
                DeleteFolder(treeView1.Nodes[0].Text + "\\" + treeView2.SelectedNode.Text);
                Directory.CreateDirectory(destinationPath);
                FileSystemInfo[] fileSystemInfos = info.GetFileSystemInfos();
                foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
                {
                    string destinationFileName = Path.Combine(destinationPath, fileSystemInfo.Name);
                    if (fileSystemInfo is FileInfo)
                    {
                        // No overwrite flag, so this relies on the target folder having just been
                        // created empty.
                        File.Copy(fileSystemInfo.FullName, destinationFileName);
                    }
                    else
                    {
                        CopyDirectory(fileSystemInfo.FullName, destinationFileName);
                        // The done dialog appears only after a subfolder finishes. A folder
                        // holding only files shows none.
                        MessageBoxEx.Show(this,Mgbxstr,
                                str, MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk);
                    }
                }
            }
            else
            {
                // A new target, so no question is asked and the contents are copied straight in.
                Directory.CreateDirectory(destinationPath);
                FileSystemInfo[] fileSystemInfos = info.GetFileSystemInfos();
                foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
                {
                    string destinationFileName = Path.Combine(destinationPath, fileSystemInfo.Name);
                    if (fileSystemInfo is FileInfo)
                    {
                        File.Copy(fileSystemInfo.FullName, destinationFileName);
                    }
                    else
                    {
                        CopyDirectory(fileSystemInfo.FullName, destinationFileName);
                        MessageBoxEx.Show(this, Mgbxstr,
                                 str, MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk);
                    }
                }
            }
        }
        /// <summary>
        /// 剪切文件夹，存在则覆盖
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="aimPath"></param>
        public void CopyDir_Del(string srcPath, string aimPath)
        {
            // Same walk and error handling as CopyDir. Each copied file is then deleted at the
            // source and its node is pruned from treeView2.
            try
            {
                // 检查目标目录是否以目录分割字符结束如果不是则添加之
                if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
                    aimPath += Path.DirectorySeparatorChar;
                // 判断目标目录是否存在如果不存在则新建之
                if (!Directory.Exists(aimPath))
                    Directory.CreateDirectory(aimPath);
                // 得到源目录的文件列表，该里面是包含文件以及目录路径的一个数组
                string[] fileList = Directory.GetFileSystemEntries(srcPath);
                //遍历文件列表
                foreach (string file in fileList)
                {
                    //先当作目录处理如果存在这个目录就递归Copy该目录下面的文件
                    if (Directory.Exists(file))
                    {
                        CopyDir_Del(file, aimPath + Path.GetFileName(file));
                        // The moved subfolder's node goes too, as a moved file's does.
                        DeletTreeViewNode(treeView2, Path.GetFileName(file), srcPath);
                    }
                    //否则直接Copy文件
                    else
                    {
                        FileInfo fInfo = new FileInfo(aimPath + Path.GetFileName(file));
                        string str = new SelectLanguage11().getMsg_MessageBox("MgbxCopyMg", "DeviceLibraryManager");
                        string str1 = new SelectLanguage11().getMsg_MessageBox("MgbxDelTitle_Info", "DeviceLibraryManager");
                        string Mgbxstr = new SelectLanguage11().getMsg_MessageBox("MgbxCutDoneMg", "DeviceLibraryManager");
                        if (fInfo.Exists)
                        {
                            if (MessageBoxEx.Show(this, "[" + fInfo.Name + "]" + str,
                                str1, MessageBoxButtons.YesNo,
                                MessageBoxIcon.Asterisk) != DialogResult.Yes)
                            {
                                // A declined file stays at the source, and its node stays in the
                                // import tree.
                                continue;
                            }
                            File.Copy(file, aimPath + Path.GetFileName(file), true);
                            // Called on a file path, so the file is removed by DeleteFolders'
                            // catch fallback.
                            DeleteFolders(file);
                            // Pruning looks only at direct children of treeView2's roots. Once no
                            // file is left under srcPath, the emptied root and the srcPath folder
                            // go too.
                            DeletTreeViewNode(treeView2, Path.GetFileName(file), srcPath);
                            MessageBoxEx.Show(this,Mgbxstr,
                                str1, MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            File.Copy(file, aimPath + Path.GetFileName(file), true);
                            DeleteFolders(file);
                            DeletTreeViewNode(treeView2, Path.GetFileName(file), srcPath);
                            MessageBoxEx.Show(this, Mgbxstr,
                                str1, MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                MessageBoxEx.Show(e.ToString());
            }
        }
        /// <summary>
        /// 剪切文件夹及文件
        /// </summary>
        /// <param name="sourcePath">原文件路径</param>
        /// <param name="destinationPath">目标文件路径</param>
        public void CopyDirectory_Del(string sourcePath, string destinationPath)
        {
            // Move counterpart of CopyDirectory, with the same overwrite question and the same
            // deletion of "Devices\<selected import name>" before the copy.
            DirectoryInfo info = new DirectoryInfo(sourcePath);
            string copyStr = new SelectLanguage11().getMsg_MessageBox("MgbxCopyMg", "DeviceLibraryManager");
            string str = new SelectLanguage11().getMsg_MessageBox("MgbxDelTitle_Info", "DeviceLibraryManager");
            string Mgbxstr = new SelectLanguage11().getMsg_MessageBox("MgbxCutDoneMg", "DeviceLibraryManager");
            if (Directory.Exists(destinationPath))
            {
                if (MessageBoxEx.Show(this, "[" + info.Name + "]" + copyStr,
                    str, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Asterisk) != DialogResult.Yes)
                {
                    return;
                }
                DeleteFolder(treeView1.Nodes[0].Text + "\\" + treeView2.SelectedNode.Text);
                Directory.CreateDirectory(destinationPath);
                FileSystemInfo[] fileSystemInfos = info.GetFileSystemInfos();
                foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
                {
                    string destinationFileName = Path.Combine(destinationPath, fileSystemInfo.Name);
                    if (fileSystemInfo is FileInfo)
                    {
                        File.Copy(fileSystemInfo.FullName, destinationFileName);
                        // The source file is deleted right after its copy, so a later failure
                        // leaves the files moved so far in the target.
                        DeleteFolders(fileSystemInfo.FullName);
                        DeletTreeViewNode(treeView2, fileSystemInfo.Name, sourcePath);
                        treeView2.Nodes.RemoveByKey(fileSystemInfo.FullName);
                    }
                    else
                    {
                        CopyDirectory_Del(fileSystemInfo.FullName, destinationFileName);
                        // The subfolder's node is removed after its recursive move has emptied it.
                        DeletTreeViewNode(treeView2, fileSystemInfo.Name, sourcePath);
                        MessageBoxEx.Show(this,Mgbxstr,
                             str, MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk);
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(destinationPath);
                FileSystemInfo[] fileSystemInfos = info.GetFileSystemInfos();
                foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
                {
                    string destinationFileName = Path.Combine(destinationPath, fileSystemInfo.Name);
                    if (fileSystemInfo is FileInfo)
                    {
                        // No overwrite flag, which is safe only because destinationPath was just
                        // created.
                        File.Copy(fileSystemInfo.FullName, destinationFileName);
                        DeleteFolders(fileSystemInfo.FullName);
                        DeletTreeViewNode(treeView2, fileSystemInfo.Name, sourcePath);
                    }
                    else
                    {
                        CopyDirectory_Del(fileSystemInfo.FullName, destinationFileName);
                        DeletTreeViewNode(treeView2, fileSystemInfo.Name, sourcePath);
                        MessageBoxEx.Show(this,
                            Mgbxstr,
                               str, MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The full path of the clicked node is shown in label1 after a localized prefix.
            string msg_MessageBox = new SelectLanguage11().getMsg_MessageBox("LabelSelMg", "DeviceLibraryManager");
            this.label4.Text = e.Node.Text;
            this.label1.Visible = true;
            this.label1.Text = msg_MessageBox + e.Node.FullPath;
            // A click on a db3 file remembers its parent folder as the device to re-expand.
            int n = e.Node.Text.IndexOf("db3");
            if (n >= 0)
            {
                isSelectNodes = e.Node.Parent.Text;
            }
            else
            {
                // Any folder other than the root remembers its own name.
                if (e.Node.Text.Trim() != "Devices")
                {
                    isSelectNodes = e.Node.Text;
                }
                else
                {
                    // A click on the root takes the import tree's selected name, which names the
                    // folder a copy to the root will create. With no import selection the
                    // exception is swallowed and the old value stays.
                    try
                    {
                        isSelectNodes = treeView2.SelectedNode.Text;
                    }
                    catch (Exception)
                    {
                    }

                }
            }

        }

        private void treeView2_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The import path is shown in label2 after the same localized prefix.
            string msg_MessageBox = new SelectLanguage11().getMsg_MessageBox("LabelSelMg", "DeviceLibraryManager");
            this.label2.Visible = true;
            this.label2.Text = msg_MessageBox + e.Node.FullPath;
            int n = e.Node.Text.IndexOf("db3");
            // An import folder's name is used only when the local tree has not set a device, or
            // has set the root name. A db3 file is never used.
            if ((isSelectNodes == "" || isSelectNodes == "Devices") && n < 0)
            {
                isSelectNodes = e.Node.Text;
            }
        }
        /// <summary>
        /// Searches only the top-level nodes and expands the first one whose text matches exactly.
        /// </summary>
        private void expandNode(TreeView tv, string node)
        {
            foreach (TreeNode tn in tv.Nodes)
            {
                if (tn.Text == node)
                {
                    tn.Expand();
                    break;
                }
            }
        }
        private void ExpandTreeViewNode(TreeView tv, string node)
        {
            // With no remembered device, the import tree's selected name is used. This assumes
            // treeView2 still has a selection.
            if (node == "")
            {
                node = treeView2.SelectedNode.Text.Trim();
            }
            // Only children of root nodes, the device folders directly under Devices, are checked.
            // Deeper nodes with the same name are not expanded.
            foreach (TreeNode tn in tv.Nodes)
            {
                for (int i = 0; i < tn.Nodes.Count; i++)
                {
                    if (tn.Nodes[i].Text == node)
                    {
                        tn.Nodes[i].Expand();
                        break;
                    }

                }
            }
        }
        /// <summary>
        /// Removes the first child of each root whose text equals node. A root left with no
        /// children is then removed, and its folder dirPath is deleted from disk, once no file is
        /// left under it (the tree lists only *.db3.* files, and a file not yet moved or one the
        /// user kept stays there).
        /// </summary>
        private void DeletTreeViewNode(TreeView tv, string node, string dirPath)
        {
            foreach (TreeNode tn in tv.Nodes)
            {
                for (int i = 0; i < tn.Nodes.Count; i++)
                {
                    if (tn.Nodes[i].Text == node)
                    {
                        tn.Nodes[i].Remove();
                        break;
                    }
                }
                // Every file counts here, not just *.db3.* files, so a folder still holding
                // unlisted files keeps its root node.
                if (tn.Nodes.Count == 0 && Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories).Length == 0)
                {
                    tn.Remove();
                    DeleteFolders(dirPath);
                }
            }
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Base disposal also disposes the form's child controls, including both trees.
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.treeView2 = new System.Windows.Forms.TreeView();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Location = new System.Drawing.Point(12, 32);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(240, 280);
            this.treeView1.TabIndex = 1;
            this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView1_DragDrop);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeView1_DragEnter);
            this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
            // 
            // button1
            // 
            this.button1.Image = global::DeviceMan.Management.Properties.Resources.cross;
            this.button1.Location = new System.Drawing.Point(89, 318);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Delete";
            this.button1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.button1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Image = global::DeviceMan.Management.Properties.Resources.checkmark2;
            this.button2.Location = new System.Drawing.Point(412, 318);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Browse";
            this.button2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.button2.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // listView1
            // 
            this.listView1.Location = new System.Drawing.Point(567, 277);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(10, 10);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.Visible = false;
            // 
            // treeView2
            // 
            this.treeView2.Location = new System.Drawing.Point(332, 32);
            this.treeView2.Name = "treeView2";
            this.treeView2.Size = new System.Drawing.Size(240, 280);
            this.treeView2.TabIndex = 4;
            this.treeView2.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView2_NodeMouseClick);
            this.treeView2.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView2_ItemDrag);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(258, 125);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(68, 23);
            this.button3.TabIndex = 5;
            this.button3.Text = "<=Copy";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(258, 176);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(68, 23);
            this.button4.TabIndex = 6;
            this.button4.Text = "<=Cut";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 12);
            this.label1.TabIndex = 7;
            this.label1.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(312, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 12);
            this.label2.TabIndex = 8;
            this.label2.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(271, 147);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(0, 12);
            this.label4.TabIndex = 10;
            this.label4.Visible = false;
            // 
            // DeviceLibraryManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(578, 351);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.treeView2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.listView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceLibraryManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DeviceLibraryManager";
            this.Load += new System.EventHandler(this.DeviceLibraryManager_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
