using System;
using System.Collections.Generic;
using DeviceMan.Type;

namespace DeviceMan.Common
{
    /// <summary>
    /// 设备数据池：参数对象、遥信遥测电度遥控遥调点、SOE与控制操作记录，以及它们的寄存器映射地址和101信息对象地址。
    /// </summary>
    public class CObjectPool
    {
        /// <summary>
        /// 历史SOE、控制操作记录缓冲区可容纳的记录数
        /// </summary>
        public static int MaxSOECount = 0;
        public static int MaxCtrlRecCount = 0;

        public List<CObject> SysInfo = new List<CObject>();
        public List<CObject> AppData = new List<CObject>();
        public List<CObject> PubPara = new List<CObject>();
        public List<CObject> SGPara = new List<CObject>();

        public List<TDIStru> DIData = new List<TDIStru>();
        public List<float> AIData = new List<float>();
        public List<long> CounterData = new List<long>();
        public List<TDOStru> DOData = new List<TDOStru>();
        public List<TAOStru> AOData = new List<TAOStru>();

        // 寄存器映射起始地址
        public int SysInfoMapAddr;
        public int AppDataMapAddr;
        public int PubParaMapAddr;
        public int SGParaMapAddr;
        public int SoeRecMapAddr;
        public int CtrlRecMapAddr;
        public int DIMapAddr;

        // 101信息对象起始地址
        public int IEC101DIInfoAddr;
        public int IEC101AIInfoAddr;
        public int IEC101CounterInfoAddr;
        public int IEC101DOInfoAddr;
        public int IEC101AOInfoAddr;

        /// <summary>
        /// 设备地址（链路地址与ASDU公共地址）
        /// </summary>
        public int DeviceAddress;

        public List<TSOE> SOE = new List<TSOE>();
        public List<TSOE> HisSOE = new List<TSOE>();
        public List<TCtrlRec> HisCtrlRec = new List<TCtrlRec>();
        public TSOEHead HisSOEHead = new TSOEHead();
        public TCtrlRecHead HisCtrlRecHead = new TCtrlRecHead();

        public void SetDIValue(int idx, int v) { DIData[idx].Value = v; }
        public void SetAIValue(int idx, float v) { AIData[idx] = v; }
        public void SetCounterValue(int idx, long v) { CounterData[idx] = v; }
        public void AddSOE(TSOE soe) { SOE.Add(soe); }
        public void AddHisSOE(TSOE soe) { HisSOE.Add(soe); }
        public void AddHisCtrlRec(TCtrlRec rec) { HisCtrlRec.Add(rec); }

        /// <summary>
        /// 第recIndex条历史SOE（设备端格式），不存在时返回null
        /// </summary>
        public TSOE_dev GetDPAHisSOE(int recIndex)
        {
            if (recIndex < 0 || recIndex >= HisSOE.Count) return null;
            TSOE s = HisSOE[recIndex];
            TSOE_dev d = new TSOE_dev();
            d.Point = (byte)s.Point; d.State = (byte)s.State;
            d.Year = (ushort)s.Time.Year; d.Mon = (byte)s.Time.Month; d.Day = (byte)s.Time.Day;
            d.Hour = (byte)s.Time.Hour; d.Min = (byte)s.Time.Minute;
            d.MSec = (ushort)(s.Time.Second * 1000 + s.Time.Millisecond);
            return d;
        }

        /// <summary>
        /// 第recIndex条历史控制操作记录（设备端格式），不存在时返回null
        /// </summary>
        public TCtrlRec_dev GetDPAHisCtrlRec(int recIndex)
        {
            if (recIndex < 0 || recIndex >= HisCtrlRec.Count) return null;
            TCtrlRec r = HisCtrlRec[recIndex];
            TCtrlRec_dev d = new TCtrlRec_dev();
            d.CtrlPoint = (byte)r.CtrlPoint; d.CtrlValue = (byte)r.CtrlValue; d.CtrlData = (byte)r.CtrlData;
            d.CtrlType = (byte)r.CtrlType; d.Src = (byte)r.Src;
            d.Year = (ushort)r.Time.Year; d.Mon = (byte)r.Time.Month; d.Day = (byte)r.Time.Day;
            d.Hour = (byte)r.Time.Hour; d.Min = (byte)r.Time.Minute; d.Sec = (byte)r.Time.Second;
            return d;
        }
    }
}
