using System;
using System.IO;
using System.Windows.Forms;
using DeviceMan.Config;

namespace DeviceMan.Management.Resource
{
    /// <summary>
    /// The program's texts in the language that DeviceMan.ini's [Base] Language picks: 0 reads
    /// Chinese.ini, any other value English.ini, both beside the program. A language file has one
    /// section per form name; in it "Text" is the form's title, a control's Name its text, and any
    /// other key a message. What the file lacks stays as the form has it, and a missing message
    /// reads as its key.
    /// </summary>
    public class SelectLanguage11
    {
        private readonly INIFile _Lang;

        public SelectLanguage11()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string language = new INIFile(Path.Combine(dir, "DeviceMan.ini")).IniReadValue("Base", "Language");
            _Lang = new INIFile(Path.Combine(dir, language == "0" ? "Chinese.ini" : "English.ini"));
        }

        /// <summary>Sets the texts of form and of every control in it from section formName.</summary>
        public void SetLanguage(Form form, string formName, string kind, string a, string b)
        {
            string text = _Lang.IniReadValue(formName, "Text");
            if (text != "") form.Text = text;
            SetControls(form.Controls, formName);
        }

        private void SetControls(Control.ControlCollection controls, string formName)
        {
            foreach (Control c in controls)
            {
                string text = c.Name == "" ? "" : _Lang.IniReadValue(formName, c.Name);
                if (text != "") c.Text = text;
                SetControls(c.Controls, formName);
            }
        }

        /// <summary>The message key of section formName, or key itself when the file lacks it.</summary>
        public string getMsg_MessageBox(string key, string formName)
        {
            string text = _Lang.IniReadValue(formName, key);
            return text == "" ? key : text;
        }
    }
}
