using System;
using System.Runtime.InteropServices;

namespace DeviceMan.Common
{
    #region 设备配置类

    /// <summary>
    /// 设备配置文件头结构
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct TSettingFileHead
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String DeviceName;
        /// <summary>
        /// 设备版本号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
        public Byte[] DeviceVersion;
        /// <summary>
        /// 节点名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String NodeName;
        /// <summary>
        /// 文件大小
        /// </summary>
        public int FileSize;
        /// <summary>
        /// 文件CS校验
        /// </summary>
        public int CS;
    }
    #endregion
}
