using System;
using System.IO;
using System.Text;

namespace DeviceMan.Config
{
    /// <summary>
    /// Reads a Windows-style INI file ("[Section]" headers, "key=value" lines, ';' comments) in
    /// managed code, as GetPrivateProfileString would: section and key names are matched without
    /// regard to case, a value in double quotes loses them (so it can keep outer spaces), and a
    /// missing file, section or key reads as "".
    /// </summary>
    public class INIFile
    {
        public string path;

        public INIFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// The value of key in section, trimmed, or "" when the file, the section or the key is
        /// missing. The file is read again on every call, so edits show at once.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path)) return "";
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;
                if (line[0] == '[')
                {
                    int end = line.IndexOf(']');
                    string name = end > 0 ? line.Substring(1, end - 1).Trim() : line.Substring(1).Trim();
                    inSection = string.Equals(name, Section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                if (!inSection) continue;
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                if (!string.Equals(line.Substring(0, eq).Trim(), Key, StringComparison.OrdinalIgnoreCase)) continue;
                string value = line.Substring(eq + 1).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                    value = value.Substring(1, value.Length - 2);
                return value;
            }
            return "";
        }
    }
}
