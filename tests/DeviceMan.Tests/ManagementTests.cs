using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DeviceMan.Management;
using ApplicationContext = DeviceMan.Management.ApplicationContext;
using Xunit;

namespace DeviceMan.Tests
{
    /// <summary>
    /// The management program's windows, driven through their own handlers on one UI thread (under
    /// Xvfb, with MONO_IOMAP=all: the program builds its paths with backslashes). Devices are made
    /// from the shipped schema Device.sql beside the program, in the Devices/ folder it reads.
    /// Nothing modal is waited on: MessageBoxEx answers through its Handler, and a timer fills in and
    /// closes the file dialogs and the export name dialog as a user would.
    /// </summary>
    public class ManagementTests : IDisposable
    {
        const string Int16 = "00000000-0000-0000-0000-000000000005", Mode = "a0000000-0000-0000-0000-000000000001",
            Rec = "a0000000-0000-0000-0000-000000000002", Arr = "a0000000-0000-0000-0000-000000000003",
            Bits = "a0000000-0000-0000-0000-000000000004", Label = "a0000000-0000-0000-0000-000000000005",
            Ext = "b0000000-0000-0000-0000-000000000001";
        // A device with an enum, a structure using it and Int16, an array, a smart bit set and a string;
        // its two data items use the structure and the array.
        static readonly string DeviceRows = ($@"
INSERT INTO DataType (Id,Name,CurrentType) VALUES ('{Mode}','Mode',3),('{Rec}','Rec',10),('{Arr}','Arr',0),('{Bits}','Bits',9),('{Label}','Label',13);
INSERT INTO EnumItem (Id,Name,Value,DataOrder,Owner) VALUES ('e1','Off',0,0,'{Mode}'),('e2','On',1,1,'{Mode}');
INSERT INTO StructItem (Id,Name,ItemType,DataOrder,Owner) VALUES ('s1','mode','{Mode}',0,'{Rec}'),('s2','count','{Int16}',1,'{Rec}');
INSERT INTO ArrayItem (Id,ItemType,DataOrder,Owner) VALUES ('a1','{Int16}',0,'{Arr}');
INSERT INTO SmartBitItem (Id,Bit,FalseName,TrueName,DataOrder,Owner) VALUES ('b1',0,'off','on',0,'{Bits}');
INSERT INTO DataItem (Id,Name,ItemType,DataOrder) VALUES ('d1','item1','{Rec}',0),('d2','item2','{Arr}',1);
INSERT INTO AIData (Id,Name) VALUES ('ai1','ai');");
        // A template holding the device's enum and a new structure that uses it.
        static readonly string TemplateRows = ($@"
INSERT INTO DataType (Id,Name,CurrentType) VALUES ('{Mode}','Mode',3),('{Ext}','Ext',10);
INSERT INTO EnumItem (Id,Name,Value,DataOrder,Owner) VALUES ('e1','Off',0,0,'{Mode}'),('e2','On',1,1,'{Mode}');
INSERT INTO StructItem (Id,Name,ItemType,DataOrder,Owner) VALUES ('x1','mode','{Mode}',0,'{Ext}');");

        static readonly string Bin = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
        static readonly string Devices = ApplicationContext.DeviceDirPath;
        static readonly string Work = Path.Combine(Path.GetTempPath(), "dm-mgmt-" + Guid.NewGuid().ToString("N"));
        static readonly List<string> Messages = new List<string>();
        static DialogResult Answer = DialogResult.Yes;
        static string NextFile, NextName;

        public ManagementTests()
        {
            Ui.Start();
            // The program opens its databases with Pooling=true: the pooled handles go before the files
            // are made again, or a later open can get a handle on the old, deleted file.
            SQLiteConnection.ClearAllPools();
            foreach (string d in new[] { Devices, Path.Combine(Bin, "DBManagement"), Work })
                if (Directory.Exists(d)) Directory.Delete(d, true);
            MakeDb(Path.Combine(Devices, "DevA", "Device.db3"), DeviceRows);
            lock (Messages) Messages.Clear();
            Answer = DialogResult.Yes;
            ApplicationContext.ActiveDevice = null;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = Bin;
            lock (Messages) Assert.DoesNotContain(Messages, m => m.StartsWith("exception:"));
            if (Directory.Exists(Work)) Directory.Delete(Work, true);
        }

        static void MakeDb(string file, string rows, bool older = false)
        {
            string schema = File.ReadAllText(Path.Combine(Bin, "Device.sql"));
            // The older schema, before SQLiteDBHelp's upgrade: the "upgrade" lines and the comma before them dropped.
            if (older) schema = Regex.Replace(string.Join("\n", schema.Split('\n').Where(l => !l.Contains("-- upgrade"))), @",(\s*\n\s*\))", "$1");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var c = new SQLiteConnection("Data Source=" + file))
            {
                c.Open();
                new SQLiteCommand(schema + rows, c).ExecuteNonQuery();
            }
        }

        /// <summary>The rows of a query, columns joined by '|', rows by ','.</summary>
        static string Q(string file, string sql)
        {
            using (var c = new SQLiteConnection("Data Source=" + file))
            {
                c.Open();
                var r = new SQLiteCommand(sql, c).ExecuteReader();
                var rows = new List<string>();
                while (r.Read()) rows.Add(string.Join("|", Enumerable.Range(0, r.FieldCount).Select(i => r[i].ToString())));
                return string.Join(",", rows);
            }
        }

        static string Dev(string name, string file = "Device.db3") { return Path.Combine(Devices, name, file); }
        static string Last { get { lock (Messages) return Messages.LastOrDefault(); } }

        static object Call(object o, string name, params object[] args)
        {
            System.Type t = o.GetType();
            while (t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null) t = t.BaseType;
            try { return t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        static T F<T>(object o, string name)
        {
            for (System.Type t = o.GetType(); ; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
            }
        }

        static void Click(object form, string handler) { Call(form, handler, form, EventArgs.Empty); }

        /// <summary>Selects node in the named tree and sends the mouse click the tree gets.</summary>
        static void Pick(Form f, string tree, TreeNode node)
        {
            F<TreeView>(f, tree).SelectedNode = node;
            Call(f, tree + "_NodeMouseClick", f, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
        }

        static TreeNode Node(Form f, string tree, string fullPath)
        {
            Func<TreeNodeCollection, TreeNode> find = null;
            find = ns => ns.Cast<TreeNode>().Select(n => n.FullPath == fullPath ? n : find(n.Nodes)).FirstOrDefault(n => n != null);
            return find(F<TreeView>(f, tree).Nodes);
        }

        static string Tree(Form f, string tree)
        {
            Func<TreeNode, string> show = null;
            show = n => n.Text + (n.ForeColor == System.Drawing.Color.Red ? "*" : "") + (n.Nodes.Count == 0 ? "" : "(" + string.Join(" ", n.Nodes.Cast<TreeNode>().Select(show).OrderBy(t => t, StringComparer.Ordinal)) + ")");
            return string.Join(" ", F<TreeView>(f, tree).Nodes.Cast<TreeNode>().Select(show));
        }

        static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>Opens DevA through the main window's Devices menu.</summary>
        static MainForm OpenDevA()
        {
            var main = new MainForm();
            Call(main, "devicesMenu_DropDownOpening", main, EventArgs.Empty);
            F<ToolStripMenuItem>(main, "devicesMenu").DropDownItems["DevA"].PerformClick();
            return main;
        }

        static T Show<T>(T f) where T : Form
        {
            f.Show();
            Application.DoEvents();
            return f;
        }

        static IEnumerable<DataGridViewRow> Rows(Form f, string grid) { return F<DataGridView>(f, grid).Rows.Cast<DataGridViewRow>(); }
        static string Names(Form f, string grid, bool visibleOnly = false)
        {
            return string.Join(" ", Rows(f, grid).Where(r => r.Visible || !visibleOnly).Select(r => r.Cells[2].Value.ToString()));
        }

        static void Check(Form f, string grid, string name)
        {
            DataGridView g = F<DataGridView>(f, grid);
            DataGridViewRow row = Rows(f, grid).First(r => r.Cells[2].Value.ToString() == name);
            g.CurrentCell = row.Cells[0];
            Call(f, grid + "_CellContentClick", g, new DataGridViewCellEventArgs(0, row.Index));
        }

        /// <summary>Runs a handler that works on another thread, until the loading picture hides again.</summary>
        static void ClickAndWait(Form f, string handler)
        {
            Click(f, handler);
            Pump(() => !F<PictureBox>(f, "pictureBox1").Visible);
        }

        static void ChooseTemplate(CreateNewUserDataWindow w, string file)
        {
            NextFile = file;
            Click(w, "button5_Click");
        }

        // DeviceLibraryManager

        [Fact]
        public void LibraryTreeListsDevicesAndFilesWithTheActiveOneMarked()
        {
            Ui.Run(() =>
            {
                MakeDb(Dev("DevB"), "");
                File.Copy(Dev("DevB"), Dev("DevB", "Device.db3.1"));
                using (var main = OpenDevA())
                using (var lib = Show(new DeviceLibraryManager()))
                    Assert.Equal("Devices(DevA*(Device.db3 Device.db3.tmp) DevB(Device.db3 Device.db3.1))", Tree(lib, "treeView1"));
            });
        }

        [Fact]
        public void LibraryDeletesAFileAndADeviceFolder()
        {
            Ui.Run(() =>
            {
                MakeDb(Dev("DevB"), "");
                File.Copy(Dev("DevB"), Dev("DevB", "Device.db3.1"));
                Directory.CreateDirectory(Path.Combine(Devices, "DevB", "old"));
                File.Copy(Dev("DevB"), Path.Combine(Devices, "DevB", "old", "Device.db3.2"));
                // The program may be started from another folder.
                Directory.CreateDirectory(Work);
                Environment.CurrentDirectory = Work;
                using (var lib = Show(new DeviceLibraryManager()))
                {
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\DevB\Device.db3.1"));
                    Click(lib, "button1_Click");
                    Assert.False(File.Exists(Dev("DevB", "Device.db3.1")));
                    Assert.Equal("Devices(DevA(Device.db3) DevB(Device.db3 old(Device.db3.2)))", Tree(lib, "treeView1"));
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\DevB"));
                    Click(lib, "button1_Click");
                    Assert.False(Directory.Exists(Path.Combine(Devices, "DevB")));
                    Assert.Equal("Devices(DevA(Device.db3))", Tree(lib, "treeView1"));
                    // The last device folder: no other message follows the question.
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\DevA"));
                    Click(lib, "button1_Click");
                    Assert.Equal("Devices", Tree(lib, "treeView1"));
                    Assert.Equal(new[] { "Delete [Device.db3.1]？", "Delete [DevB]？", "Delete [DevA]？" }, Messages);
                }
            });
        }

        [Fact]
        public void LibraryRefusesToDeleteTheRootOrTheActiveDevice()
        {
            Ui.Run(() =>
            {
                using (var main = OpenDevA())
                using (var lib = Show(new DeviceLibraryManager()))
                {
                    Pick(lib, "treeView1", Node(lib, "treeView1", "Devices"));
                    Click(lib, "button1_Click");
                    Assert.Equal("The Devices folder itself cannot be deleted.", Last);
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\DevA"));
                    Click(lib, "button1_Click");
                    Assert.Equal("The active device cannot be deleted.", Last);
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\DevA\Device.db3"));
                    Click(lib, "button1_Click");
                    Assert.Equal("The active device cannot be deleted.", Last);
                    Assert.True(File.Exists(Dev("DevA")));
                    Assert.Equal("Devices(DevA*(Device.db3 Device.db3.tmp))", Tree(lib, "treeView1"));
                }
            });
        }

        static DeviceLibraryManager LibraryWithImport(string lib)
        {
            MakeDb(Path.Combine(Work, lib, "Device.db3"), "");
            File.Copy(Path.Combine(Work, lib, "Device.db3"), Path.Combine(Work, lib, "Device.db3.7"));
            var f = Show(new DeviceLibraryManager());
            NextFile = Path.Combine(Work, lib, "Device.db3");
            Click(f, "button2_Click");
            return f;
        }

        [Fact]
        public void LibraryShowsAnImportFolder()
        {
            Ui.Run(() =>
            {
                using (var lib = LibraryWithImport("Lib1"))
                    Assert.Equal("Lib1(Device.db3 Device.db3.7)", Tree(lib, "treeView2"));
            });
        }

        [Fact]
        public void LibraryCopiesAndCutsAFile()
        {
            Ui.Run(() =>
            {
                using (var main = OpenDevA())
                using (var lib = LibraryWithImport("Lib1"))
                {
                    Pick(lib, "treeView2", Node(lib, "treeView2", @"Lib1\Device.db3.7"));
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\DevA"));
                    Click(lib, "button3_Click");
                    Assert.Equal("Copied.", Last);
                    Assert.True(File.Exists(Dev("DevA", "Device.db3.7")) && File.Exists(Path.Combine(Work, "Lib1", "Device.db3.7")));
                    Assert.Equal("Devices(DevA*(Device.db3 Device.db3.7 Device.db3.tmp))", Tree(lib, "treeView1"));
                    // Pressed again, with no node selected in the rebuilt tree: nothing happens.
                    Click(lib, "button3_Click");
                    Assert.Single(Messages);
                    File.Delete(Dev("DevA", "Device.db3.7"));
                    Pick(lib, "treeView2", Node(lib, "treeView2", @"Lib1\Device.db3.7"));
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\DevA"));
                    Click(lib, "button4_Click");
                    Assert.Equal("Moved.", Last);
                    Assert.True(File.Exists(Dev("DevA", "Device.db3.7")));
                    Assert.False(File.Exists(Path.Combine(Work, "Lib1", "Device.db3.7")));
                    Assert.Equal("Lib1(Device.db3)", Tree(lib, "treeView2"));
                }
            });
        }

        [Fact]
        public void LibraryCopiesAndCutsAFolder()
        {
            Ui.Run(() =>
            {
                // Each import folder holds a subfolder.
                foreach (string dir in new[] { "Lib1", "Lib2" })
                {
                    Directory.CreateDirectory(Path.Combine(Work, dir, "deep"));
                    File.WriteAllText(Path.Combine(Work, dir, "deep", "yd.db3.1"), "");
                }
                MakeDb(Path.Combine(Work, "Lib2", "Device.db3"), "");
                using (var main = OpenDevA())
                using (var lib = LibraryWithImport("Lib1"))
                {
                    Pick(lib, "treeView2", Node(lib, "treeView2", "Lib1"));
                    Pick(lib, "treeView1", Node(lib, "treeView1", "Devices"));
                    Click(lib, "button3_Click");
                    Assert.Equal("Devices(DevA*(Device.db3 Device.db3.tmp) Lib1(Device.db3 Device.db3.7 deep(yd.db3.1)))", Tree(lib, "treeView1"));
                    Assert.True(File.Exists(Path.Combine(Work, "Lib1", "Device.db3.7")));
                    Assert.Equal(new[] { "Copied." }, Messages);
                    NextFile = Path.Combine(Work, "Lib2", "Device.db3");
                    Click(lib, "button2_Click");
                    Pick(lib, "treeView2", Node(lib, "treeView2", "Lib2"));
                    Pick(lib, "treeView1", Node(lib, "treeView1", "Devices"));
                    Click(lib, "button4_Click");
                    Assert.Equal("Devices(DevA*(Device.db3 Device.db3.tmp) Lib1(Device.db3 Device.db3.7 deep(yd.db3.1)) Lib2(Device.db3 deep(yd.db3.1)))", Tree(lib, "treeView1"));
                    Assert.Equal("", Tree(lib, "treeView2"));
                    Assert.False(Directory.Exists(Path.Combine(Work, "Lib2")));
                    Assert.Equal(new[] { "Copied.", "Moved." }, Messages);
                    // Cut into a device folder merges the files into it.
                    Directory.CreateDirectory(Path.Combine(Work, "Lib3"));
                    File.Copy(Dev("DevA"), NextFile = Path.Combine(Work, "Lib3", "Device.db3.9"));
                    Click(lib, "button2_Click");
                    Pick(lib, "treeView2", Node(lib, "treeView2", "Lib3"));
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\DevA"));
                    Click(lib, "button4_Click");
                    Assert.Equal("Devices(DevA*(Device.db3 Device.db3.9 Device.db3.tmp) Lib1(Device.db3 Device.db3.7 deep(yd.db3.1)) Lib2(Device.db3 deep(yd.db3.1)))", Tree(lib, "treeView1"));
                    Assert.Equal("", Tree(lib, "treeView2"));
                    Assert.False(Directory.Exists(Path.Combine(Work, "Lib3")));
                    Assert.Equal("Moved.", Last);
                }
            });
        }

        [Fact]
        public void LibraryCopiesASubfolderAndAFolderWithSubfoldersIntoADevice()
        {
            Ui.Run(() =>
            {
                Directory.CreateDirectory(Path.Combine(Work, "Lib1", "deep"));
                File.WriteAllText(Path.Combine(Work, "Lib1", "deep", "yd.db3.1"), "");
                using (var lib = LibraryWithImport("Lib1"))
                {
                    // A subfolder of the import folder is copied as a folder.
                    Pick(lib, "treeView2", Node(lib, "treeView2", @"Lib1\deep"));
                    Pick(lib, "treeView1", Node(lib, "treeView1", "Devices"));
                    Click(lib, "button3_Click");
                    Answer = DialogResult.No;
                    Pick(lib, "treeView2", Node(lib, "treeView2", "Lib1"));
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\DevA"));
                    Click(lib, "button3_Click");
                    Assert.Equal("Devices(DevA(Device.db3 Device.db3.7 deep(yd.db3.1)) deep(yd.db3.1))", Tree(lib, "treeView1"));
                    Pick(lib, "treeView2", Node(lib, "treeView2", "Lib1"));
                    Pick(lib, "treeView1", Node(lib, "treeView1", @"Devices\deep"));
                    Click(lib, "button4_Click");
                    Assert.Equal("Devices(DevA(Device.db3 Device.db3.7 deep(yd.db3.1)) deep(Device.db3 Device.db3.7 deep(yd.db3.1) yd.db3.1))", Tree(lib, "treeView1"));
                    Assert.Equal("", Tree(lib, "treeView2"));
                    Assert.False(Directory.Exists(Path.Combine(Work, "Lib1")));
                }
            });
        }


        // CreateNewUserDataWindow

        static CreateNewUserDataWindow UserData() { return Show(new CreateNewUserDataWindow()); }

        [Fact]
        public void UserDataListsTheActiveDevicesUserTypes()
        {
            Ui.Run(() =>
            {
                using (var main = OpenDevA())
                using (var w = UserData())
                    Assert.Equal("Arr Bits Label Mode Rec", Names(w, "dataGridView1"));
            });
        }

        [Fact]
        public void UserDataChoosesAndUpgradesATemplate()
        {
            Ui.Run(() =>
            {
                string tpl = Path.Combine(Work, "Tpl.db3");
                MakeDb(tpl, TemplateRows, older: true);
                using (var main = OpenDevA())
                using (var w = UserData())
                {
                    ChooseTemplate(w, tpl);
                    Assert.Equal("Ext Mode", Names(w, "dataGridView2"));
                    Assert.True(F<Button>(w, "button2").Enabled);
                    Assert.Equal("Float|0", Q(tpl, "select Name, Flag from DataType where CurrentType=14"));
                }
            });
        }

        [Fact]
        public void UserDataExportsACheckedStructureWithTheTypesItUses()
        {
            Ui.Run(() =>
            {
                using (var main = OpenDevA())
                using (var w = UserData())
                {
                    Check(w, "dataGridView1", "Rec");
                    NextName = "RecTpl";
                    ClickAndWait(w, "button1_Click");
                    string tpl = Path.Combine(Bin, "DBManagement", "DevA", "RecTpl.db3");
                    Assert.Equal("Int16,Mode,Rec", Q(tpl, "select Name from DataType order by Name"));
                    Assert.Equal("e1,e2", Q(tpl, "select Id from EnumItem order by Id"));
                    Assert.Equal("s1,s2", Q(tpl, "select Id from StructItem order by Id"));
                    Assert.Equal("d1", Q(tpl, "select Id from DataItem"));
                    Assert.Equal("", Q(tpl, "select Id from ArrayItem union select Id from SmartBitItem union select Id from AIData"));
                    Assert.Equal("Rec", Names(w, "dataGridView2", visibleOnly: true));
                    Assert.Equal("The template has been exported.", Last);
                    // Show Child shows the whole template; unticked with a row that is not green current, it hides it again.
                    F<CheckBox>(w, "checkBox1").Checked = true;
                    Assert.Equal("Int16 Mode Rec", Names(w, "dataGridView2", visibleOnly: true));
                    F<DataGridView>(w, "dataGridView2").CurrentCell = Rows(w, "dataGridView2").First(r => r.Cells[2].Value.ToString() == "Mode").Cells[1];
                    F<CheckBox>(w, "checkBox1").Checked = false;
                    Assert.Equal("Rec", Names(w, "dataGridView2", visibleOnly: true));
                }
            });
        }

        [Fact]
        public void UserDataExportThatFailsHidesTheLoadingImage()
        {
            Ui.Run(() =>
            {
                // A folder stands where the device's copy goes.
                Directory.CreateDirectory(Path.Combine(Bin, "DBManagement", "DevA", "Device.db3"));
                using (var main = OpenDevA())
                using (var w = UserData())
                {
                    Check(w, "dataGridView1", "Rec");
                    ClickAndWait(w, "button1_Click");
                    Assert.Empty(Messages);
                }
            });
        }

        [Fact]
        public void UserDataRebuildCopiesTheTemplatesNewTypesWithTheirMembers()
        {
            Ui.Run(() =>
            {
                string tpl = Path.Combine(Work, "Tpl.db3"), arr2 = "c0000000-0000-0000-0000-000000000001";
                MakeDb(tpl, TemplateRows + $@"
INSERT INTO DataType (Id,Name,CurrentType) VALUES ('{arr2}','Arr2',0);
INSERT INTO ArrayItem (Id,ItemType,DataOrder,Owner) VALUES ('y1','{Int16}',0,'{arr2}');");
                using (var main = OpenDevA())
                using (var w = UserData())
                {
                    ChooseTemplate(w, tpl);
                    // The rows the device lacks, as the comparison marks them.
                    foreach (DataGridViewRow r in Rows(w, "dataGridView2").Where(r => r.Cells[2].Value.ToString() != "Mode"))
                        r.DefaultCellStyle.BackColor = System.Drawing.Color.Blue;
                    w.BinddataGridView1AnddataGridView2(F<DataGridView>(w, "dataGridView2"));
                    w.InsertDataTypesss(Ext, "10", 0, null);
                    w.InsertDataTypesss(arr2, "0", 0, null);
                    string db = Dev("NewGD6XDataBase");
                    Assert.Equal("Arr2|0|0,Ext|10|0", Q(db, "select Name, CurrentType, Flag from DataType where Id in ('" + Ext + "','" + arr2 + "') order by Name"));
                    Assert.Equal("x1|" + Ext + ",y1|" + arr2, Q(db, "select Id, Owner from StructItem where Id='x1' union select Id, Owner from ArrayItem where Id='y1'"));
                }
            });
        }

        [Fact]
        public void UserDataImportSkipsTypesTheDeviceHas()
        {
            Ui.Run(() =>
            {
                string tpl = Path.Combine(Work, "Tpl.db3");
                // As export leaves it: the Flag columns but no Float row.
                MakeDb(tpl, TemplateRows + "DELETE FROM DataType WHERE Name='Float';");
                using (var main = OpenDevA())
                using (var w = UserData())
                {
                    ChooseTemplate(w, tpl);
                    Check(w, "dataGridView2", "Mode");
                    ClickAndWait(w, "button2_Click");
                    Assert.Equal("Nothing was imported: the device already has these types.", Last);
                    Check(w, "dataGridView2", "Mode");
                    Check(w, "dataGridView2", "Ext");
                    ClickAndWait(w, "button2_Click");
                    Assert.Equal("The types have been imported into the device. Save the device to keep them.", Last);
                    string work = Dev("DevA", "Device.db3.tmp");
                    Assert.Equal("Ext|10,Mode|3", Q(work, "select Name, CurrentType from DataType where Name in ('Ext','Mode') order by Name"));
                    Assert.Equal("x1|" + Ext, Q(work, "select Id, Owner from StructItem where Id='x1'"));
                    Assert.Equal("2", Q(work, "select count(*) from EnumItem"));
                    Assert.Equal("Arr Bits Ext Label Mode Rec", Names(w, "dataGridView1"));
                    Assert.Equal("", Q(Dev("DevA"), "select Id from DataType where Name='Ext'"));
                    Assert.Equal("0", Q(tpl, "select max(Flag) from DataType"));
                }
            });
        }

        [Fact]
        public void UserDataSlimmingDeletesOnlyUnusedTypes()
        {
            Ui.Run(() =>
            {
                using (var main = OpenDevA())
                using (var w = UserData())
                {
                    ClickAndWait(w, "button3_Click");
                    Assert.Equal("The user types that nothing uses have been deleted.", Last);
                    string work = Dev("DevA", "Device.db3.tmp");
                    Assert.Equal("Arr,Byte,Float,IPAddress,Int16,Int32,Mode,Rec,SByte,UInt16,UInt32", Q(work, "select Name from DataType order by Name"));
                    Assert.Equal("", Q(work, "select Id from SmartBitItem"));
                    Assert.Equal("a1,d1,d2,e1,e2,s1,s2", Q(work, "select Id from ArrayItem union select Id from DataItem union select Id from EnumItem union select Id from StructItem order by 1"));
                    Assert.Equal("Arr Mode Rec", Names(w, "dataGridView1"));
                }
            });
        }

        [Fact]
        public void UserDataSearchSelectsAndCountsMatches()
        {
            Ui.Run(() =>
            {
                using (var main = OpenDevA())
                using (var w = UserData())
                {
                    F<TextBox>(w, "textBox2").Text = "R";
                    Click(w, "button4_Click");
                    Assert.Equal("Found 2 matching types.", Last);
                    Assert.Equal("Rec", F<DataGridView>(w, "dataGridView1").CurrentRow.Cells[2].Value);
                }
            });
        }

        // MainForm

        [Fact]
        public void MainFormOpensADeviceAndSavesItsWorkingCopy()
        {
            Ui.Run(() =>
            {
                using (var main = Show(OpenDevA()))
                {
                    Assert.Equal("DevA", ApplicationContext.ActiveDevice.Name);
                    Assert.Equal(Q(Dev("DevA"), "select * from DataType"), Q(Dev("DevA", "Device.db3.tmp"), "select * from DataType"));
                    Q(Dev("DevA", "Device.db3.tmp"), "delete from DataType where Name='Label'");
                    Click(main, "saveItem_Click");
                    Assert.Equal("", Q(Dev("DevA"), "select Id from DataType where Name='Label'"));
                }
            });
        }

        // DataGridViewDisableCheckBoxCell

        [Fact]
        public void DisableCheckBoxCellPaintsAClickedCellAndADisabledOne()
        {
            Ui.Run(() =>
            {
                Func<object, bool, string> paint = (value, enabled) =>
                {
                    var r = new System.Drawing.Rectangle(0, 0, 40, 22);
                    using (var bmp = new System.Drawing.Bitmap(40, 22))
                    {
                        using (var g = System.Drawing.Graphics.FromImage(bmp))
                            Call(new DataGridViewDisableCheckBoxCell { Enabled = enabled }, "Paint", g, r, r, 0, DataGridViewElementStates.None, value, value, "",
                                new DataGridViewCellStyle { BackColor = System.Drawing.Color.White }, new DataGridViewAdvancedBorderStyle(), DataGridViewPaintParts.All);
                        return string.Join(",", Enumerable.Range(0, 40 * 22).Select(i => bmp.GetPixel(i % 40, i / 40).ToArgb()));
                    }
                };
                // A click leaves true in the cell: drawn as selected.
                Assert.Equal(paint(SelectedStatus.Selected, true), paint(true, true));
                Assert.NotEqual(paint(false, true), paint(true, true));
                Assert.NotEqual(paint(true, true), paint(true, false));
                Assert.NotEqual(paint(false, true), paint(false, false));
            });
        }

        sealed class Ui
        {
            static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
            static Thread thread;

            public static void Start()
            {
                lock (Queue)
                {
                    if (thread != null) return;
                    // Export starts explorer.exe: the stand-in in stubs/explorer.
                    for (var d = new DirectoryInfo(Bin); d != null; d = d.Parent)
                        if (File.Exists(Path.Combine(d.FullName, "stubs", "explorer", "explorer.exe")))
                        {
                            Environment.SetEnvironmentVariable("PATH", Path.Combine(d.FullName, "stubs", "explorer") + ":" + Environment.GetEnvironmentVariable("PATH"));
                            break;
                        }
                    // The program reads its settings at BaseDirectory + "DeviceMan.ini": .NET ends the base
                    // directory with a separator, Mono leaves it off in the test runner's domain.
                    var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppDomain.CurrentDomain);
                    if (!setup.ApplicationBase.EndsWith("/")) setup.ApplicationBase += "/";
                    thread = new Thread(() =>
                    {
                        MessageBoxEx.Handler = (o, text, caption, b, i) => { lock (Messages) Messages.Add(text); return Answer; };
                        Application.ThreadException += (s, e) => { lock (Messages) Messages.Add("exception: " + e.Exception); };
                        var driver = new System.Windows.Forms.Timer { Interval = 20 };
                        driver.Tick += (s, e) => Drive();
                        driver.Start();
                        foreach (Action a in Queue.GetConsumingEnumerable()) a();
                    }) { IsBackground = true };
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
            }

            public static void Run(Action a)
            {
                ExceptionDispatchInfo error = null;
                using (var done = new ManualResetEventSlim())
                {
                    Queue.Add(() => { try { a(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } });
                    done.Wait();
                }
                if (error != null) error.Throw();
            }

            /// <summary>Answers an open file dialog with NextFile, and an export name dialog with NextName.</summary>
            static void Drive()
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (NextFile != null && f.GetType().Name == "DialogForm")
                    {
                        object dialog = F<object>(f, "owner"), view = F<object>(dialog, "mwfFileView");
                        // Mono's dialog opens in the folder it last showed (~/.mono/mwf_config); when that folder
                        // is gone, it answers a name with its own message box. So it goes to the file's folder first.
                        view.GetType().GetMethod("ChangeDirectory", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(object), typeof(string) }, null)
                            .Invoke(view, new object[] { null, Path.GetDirectoryName(NextFile) });
                        F<ComboBox>(dialog, "fileNameComboBox").Text = NextFile;
                        NextFile = null;
                        Call(dialog, "OnClickOpenSaveButton", null, EventArgs.Empty);
                    }
                    if (NextName != null && f is ExportRename)
                    {
                        F<TextBox>(f, "textBox1").Text = NextName;
                        NextName = null;
                        F<Button>(f, "buttonOK").PerformClick();
                    }
                }
            }
        }
    }
}
