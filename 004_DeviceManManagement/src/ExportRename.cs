using System;
using System.IO;
using System.Windows.Forms;

namespace DeviceMan.Management
{
    /// <summary>
    /// Asks for the name of an exported template. Export has left the stripped copy Device.db3 in
    /// folder; OK copies it to folder/&lt;dbName&gt;.db3 (a copy, not a rename, because pooled
    /// connections may still hold Device.db3 open). An empty name is not taken.
    /// </summary>
    public class ExportRename : Form
    {
        private readonly string _Folder;
        private TextBox textBox1;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>The template's file name without ".db3", set when the dialog ends with OK.</summary>
        public string dbName = "";

        /// <param name="folder">The folder holding the exported Device.db3, ending in a separator.</param>
        /// <param name="suggestedName">The name shown at first.</param>
        public ExportRename(string folder, string suggestedName)
        {
            _Folder = folder;
            Text = "Template name";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 70);
            textBox1 = new TextBox { Name = "textBox1", Location = new System.Drawing.Point(10, 10), Width = 280, Text = suggestedName ?? "" };
            buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new System.Drawing.Point(130, 38) };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(215, 38) };
            buttonOK.Click += buttonOK_Click;
            Controls.AddRange(new Control[] { textBox1, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            string name = textBox1.Text.Trim();
            if (name == "") return;
            if (!name.Equals("Device", StringComparison.OrdinalIgnoreCase))
                File.Copy(_Folder + "Device.db3", _Folder + name + ".db3", true);
            dbName = name;
            DialogResult = DialogResult.OK;
        }
    }
}
