/*
 * Opens and closes firewall ports and authorizes or removes programs in the current profile of the
 * Windows Firewall, through its COM objects created from ProgIDs at run time. Each method builds
 * its own firewall manager, so the methods share no state and can be called in any order. Every
 * change goes straight into the current profile's globally open ports or authorized applications
 * and takes effect without a separate save step.
 */
using System;
using NetFwTypeLib;
using System.Windows.Forms;
namespace DeviceMan.Config
{
    public class FireWallHelp
    {
        public static void NetFwAddPorts(string name, int port, string protocol)
        {
            // GetTypeFromProgID returns null when the ProgID is not registered, and CreateInstance
            // then throws instead of returning a manager.
            Type objectType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
            INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(objectType);
            Type objectTypeport = Type.GetTypeFromProgID("HNetCfg.FwOpenPort");
            INetFwOpenPort netOPort = (INetFwOpenPort)Activator.CreateInstance(objectTypeport);
            netOPort.Name = name;
            netOPort.Port = port;
            // Only "TCP", in any letter case, selects TCP; any other string, such as "udp" or a
            // misspelling, is taken as UDP. A null protocol throws here.
            if (protocol.ToUpper() == "TCP")
            {
                netOPort.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
            }
            else
            {
                netOPort.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
            }
            // The new port is open to all remote addresses and is enabled as soon as it is added.
            netOPort.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
            netOPort.Enabled = true;
            bool isExist = false;
            // An open port with the same number and protocol counts as the same port.
            foreach (INetFwOpenPort tempPort in netFwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts)
            {
                if (netOPort.Port == tempPort.Port && netOPort.Protocol == tempPort.Protocol)
                {
                    isExist = true;
                    break;
                }
            }
            // When a match is found, a message box is shown and nothing is added, so two calls
            // with port 8080/TCP leave a single entry.
            if (isExist)
            {
                MessageBox.Show("exist");
            }
            if (!isExist)
            {
                netFwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(netOPort);
            }

        }
        /// <summary>
        /// 添加应用程序
        /// </summary>
        public static void NetFwAddApps(string name, string executablePath)
        {
            Type objectType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
            INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(objectType);

            Type objectTypeApp = Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication");
            INetFwAuthorizedApplication netApp =
                                   (INetFwAuthorizedApplication)Activator.CreateInstance(objectTypeApp);
            netApp.Name = name;
            netApp.ProcessImageFileName = executablePath;
            netApp.Enabled = true;
            // No lookup for an existing entry is made before adding, unlike the port method; a
            // repeated path is handled by the firewall collection itself.
            netFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(netApp);
        }
        //删除端口
        public static void NetFwDelPorts(int port, string protocol)

        {
            Type objectType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
            INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(objectType);
            // Same TCP-or-else-UDP rule as when adding, but compared ordinally; a null protocol is
            // not equal to "TCP", so it takes the UDP branch rather than throwing.
            if (string.Equals(protocol, "TCP", StringComparison.OrdinalIgnoreCase))
            {
                netFwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(port, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
            }
            else
            {
                netFwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(port, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP);
            }
        }
        //删除应用
        public static void NetFwDelApps(string executablePath)
        {
            Type objectType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
            INetFwMgr netFwMgr = (INetFwMgr)Activator.CreateInstance(objectType);
            // Applications are removed by executable path, so the display name given when adding
            // plays no part here.
            netFwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Remove(executablePath);
        }
    }
}
