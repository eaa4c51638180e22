/*
 * Holds application-wide static state: folder paths beside the running assembly, the active device
 * model, the main form and an active-device-changed event. Setting ActiveDevice does not raise the
 * event, so callers must call FireActiveDeviceChanged themselves for listeners to hear of the
 * change.
 */
using System;
using System.Reflection;
using System.IO;
using DeviceMan.ORM.Device;

namespace DeviceMan.Management
{
    class ApplicationContext
    {
        public const string DefaultDeviceDir = "Devices";
        public const string DefaultTemplateDir = "Templates";
        public const string DefaultDeviceFile = "Device.db3";
        public const string DefaultTempDeviceFile = "Device.db3.tmp";

        /// <summary>
        /// 当激活的设备状态变化时触发
        /// </summary>
        public static event EventHandler<EventArgs> ActiveDeviceChanged;
        //添加通知
        public static void FireActiveDeviceChanged(object sender, EventArgs e)
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (ActiveDeviceChanged != null)
            {
                ActiveDeviceChanged(sender, e);
            }
        }

        public static string TemplateDirPath 
        {
            // Recomputed on every read: an assembly in folder X yields X\Templates.
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DefaultTemplateDir); }
        }
        public static string DeviceDirPath
        {
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DefaultDeviceDir); }
        }

        private static DeviceContext _ActiveDevice=null;
        /// <summary>
        /// 当前激活的设备模型
        /// </summary>
        public static DeviceContext ActiveDevice 
        {
            get{return _ActiveDevice;}
            set { _ActiveDevice = value; }
        }

        public static MainForm AppContMainForm = null;
    }
}
