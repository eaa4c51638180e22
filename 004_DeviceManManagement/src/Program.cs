using System;
using System.Windows.Forms;

namespace DeviceMan.Management
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ApplicationContext.AppContMainForm = new MainForm();
            Application.Run(ApplicationContext.AppContMainForm);
        }
    }
}
