using System;
using System.Runtime.InteropServices;

namespace DeviceMan.Common
{
    #region 设备端历史记录结构（按Marshal布局收发）

    /// <summary>
    /// SOE环形缓冲区头。MaxBufCount为缓冲区可容纳的记录数，First为最早记录所在位置。
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class TSOEHead
    {
        public ushort LastSOENo;
        public ushort ACKNo;
        public ushort First;
        public ushort Count;
        public ushort MaxBufCount;
        public ushort CS;
    }

    /// <summary>
    /// 设备端SOE记录。Point或State为0xFF表示空记录；MSec = 秒*1000 + 毫秒。
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class TSOE_dev
    {
        public byte Point;
        public byte State;
        public ushort Year;
        public byte Mon;
        public byte Day;
        public byte Hour;
        public byte Min;
        public ushort MSec;
    }

    /// <summary>
    /// 控制操作记录环形缓冲区头
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class TCtrlRecHead
    {
        public ushort First;
        public ushort Count;
        public ushort MaxBufCount;
        public ushort CS;
    }

    /// <summary>
    /// 设备端控制操作记录。CtrlPoint或CtrlValue为0xFF表示空记录。
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class TCtrlRec_dev
    {
        public byte CtrlPoint;
        public byte CtrlValue;
        public byte CtrlData;
        public byte CtrlType;
        public byte Src;
        public ushort Year;
        public byte Mon;
        public byte Day;
        public byte Hour;
        public byte Min;
        public byte Sec;
    }

    #endregion

    #region 数据池记录

    /// <summary>
    /// SOE事件
    /// </summary>
    public class TSOE
    {
        public Guid Id;
        public int Point;
        public int State;
        public DateTime Time;
    }

    /// <summary>
    /// 控制操作记录
    /// </summary>
    public class TCtrlRec
    {
        public Guid Id;
        public int CtrlPoint;
        public int CtrlValue;
        public int CtrlData;
        public int CtrlType;
        public int Src;
        public DateTime Time;
    }

    /// <summary>
    /// 遥信点。Value为-1表示合，0表示分。
    /// </summary>
    public class TDIStru
    {
        public int Value;
    }

    /// <summary>
    /// 遥控点。State的bit0为1表示合闸。
    /// </summary>
    public class TDOStru
    {
        public int Point;
        public bool WithoutSelect;
        public int State;
    }

    /// <summary>
    /// 遥调点
    /// </summary>
    public class TAOStru
    {
        public int Point;
        public int Value;
    }

    #endregion
}
