using System;
using System.IO;
using System.Windows.Forms;
using DeviceMan.Management.Resource;
using DeviceMan.ORM.Device;

namespace DeviceMan.Management
{
    /// <summary>
    /// The main window, a menu bar over a status line. Devices lists the device folders under
    /// Devices/ (those holding a Device.db3); choosing one opens it as the active device, working
    /// on the copy Device.db3.tmp. Save copies that working copy back over Device.db3. Device
    /// library opens DeviceLibraryManager, User data types opens CreateNewUserDataWindow (only with
    /// an active device).
    /// </summary>
    public class MainForm : Form
    {
        private MenuStrip menuStrip1;
        private ToolStripMenuItem devicesMenu;
        private ToolStripMenuItem saveItem;
        private ToolStripMenuItem libraryItem;
        private ToolStripMenuItem userDataItem;
        private Label label1;

        public MainForm()
        {
            menuStrip1 = new MenuStrip { Name = "menuStrip1" };
            devicesMenu = new ToolStripMenuItem("Devices") { Name = "devicesMenu" };
            saveItem = new ToolStripMenuItem("Save", null, saveItem_Click) { Name = "saveItem" };
            libraryItem = new ToolStripMenuItem("Device library", null, libraryItem_Click) { Name = "libraryItem" };
            userDataItem = new ToolStripMenuItem("User data types", null, userDataItem_Click) { Name = "userDataItem" };
            devicesMenu.DropDownOpening += devicesMenu_DropDownOpening;
            devicesMenu.DropDownItems.Add(new ToolStripMenuItem("(none)") { Enabled = false });
            menuStrip1.Items.AddRange(new ToolStripItem[] { devicesMenu, saveItem, libraryItem, userDataItem });
            label1 = new Label { Name = "label1", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
            Controls.Add(label1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "MainForm";
            Text = "DeviceMan";
            ClientSize = new System.Drawing.Size(600, 300);
            StartPosition = FormStartPosition.CenterScreen;
            new SelectLanguage11().SetLanguage(this, "MainForm", "Form", "", "");
            ApplicationContext.ActiveDeviceChanged += OnActiveDeviceChanged;
            OnActiveDeviceChanged(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ApplicationContext.ActiveDeviceChanged -= OnActiveDeviceChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Makes device name (a folder under Devices/) the active device: copies its Device.db3 to
        /// the working copy Device.db3.tmp, maps that copy, and tells ActiveDeviceChanged.
        /// </summary>
        public void OpenDevice(string name)
        {
            string dir = Path.Combine(ApplicationContext.DeviceDirPath, name);
            string work = Path.Combine(dir, ApplicationContext.DefaultTempDeviceFile);
            File.Copy(Path.Combine(dir, ApplicationContext.DefaultDeviceFile), work, true);
            DeviceContext old = ApplicationContext.ActiveDevice;
            ApplicationContext.ActiveDevice = new DeviceContext(name, work);
            if (old != null && old.Factory != null) old.Factory.Close();
            ApplicationContext.FireActiveDeviceChanged(this, EventArgs.Empty);
        }

        /// <summary>Copies the active device's working copy back over its Device.db3.</summary>
        public void SaveDevice()
        {
            DeviceContext dev = ApplicationContext.ActiveDevice;
            if (dev == null) return;
            string dir = Path.Combine(ApplicationContext.DeviceDirPath, dev.Name);
            File.Copy(Path.Combine(dir, ApplicationContext.DefaultTempDeviceFile), Path.Combine(dir, ApplicationContext.DefaultDeviceFile), true);
        }

        private void OnActiveDeviceChanged(object sender, EventArgs e)
        {
            DeviceContext dev = ApplicationContext.ActiveDevice;
            label1.Text = dev == null ? "No device is open: choose one under Devices." : "Active device: " + dev.Name;
            saveItem.Enabled = userDataItem.Enabled = dev != null;
        }

        private void devicesMenu_DropDownOpening(object sender, EventArgs e)
        {
            devicesMenu.DropDownItems.Clear();
            if (Directory.Exists(ApplicationContext.DeviceDirPath))
            {
                string[] dirs = Directory.GetDirectories(ApplicationContext.DeviceDirPath);
                Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
                foreach (string d in dirs)
                {
                    if (!File.Exists(Path.Combine(d, ApplicationContext.DefaultDeviceFile))) continue;
                    string name = Path.GetFileName(d);
                    ToolStripMenuItem item = new ToolStripMenuItem(name, null, (s, a) => OpenDevice(name)) { Name = name };
                    item.Checked = ApplicationContext.ActiveDevice != null && ApplicationContext.ActiveDevice.Name == name;
                    devicesMenu.DropDownItems.Add(item);
                }
            }
            if (devicesMenu.DropDownItems.Count == 0)
                devicesMenu.DropDownItems.Add(new ToolStripMenuItem("(none)") { Enabled = false });
        }

        private void saveItem_Click(object sender, EventArgs e)
        {
            SaveDevice();
        }

        private void libraryItem_Click(object sender, EventArgs e)
        {
            using (DeviceLibraryManager f = new DeviceLibraryManager()) f.ShowDialog(this);
        }

        private void userDataItem_Click(object sender, EventArgs e)
        {
            if (ApplicationContext.ActiveDevice == null) return;
            using (CreateNewUserDataWindow f = new CreateNewUserDataWindow()) f.ShowDialog(this);
        }
    }
}
