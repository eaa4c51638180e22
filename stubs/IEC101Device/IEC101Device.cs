// Stand-in for an IEC 60870-5-101 slave device (unbalanced mode, FT1.2 frames on a serial line), the
// device that DeviceMan.IEC101's IEC101DCAInstance polls. It is an IChannel: each WriteBytes call
// carries the master's frames; the replies, computed from each request and the device's own
// CObjectPool, are read back with ReadBytes. Link: status query (fun 9) -> fun 11, reset (fun 0) ->
// ack, user data (fun 3) -> ack, class-1 poll (fun 10) -> next queued ASDU (fun 8) or "no data" (fun 9);
// ACD is set while ASDUs wait. FCB is not checked. ASDUs: GI (100) -> ACTCON, DI (1), AI (9),
// counters (15), ACTTERM; clock sync (103) sets Clock; single command (45) select/execute -> ACTCON
// (+ ACTTERM on execute, which sets DOData[i].State); set-point (48) sets AOData[i].Value; register
// read (114) -> 42 and write (115), served by SysDataHelper.ReadSysData/WriteSysData on the pool's
// DEV_VALUE copy, SOE and control-record history included. An unknown point or register range gets
// a negative confirmation (PN). Frames for another link address, or with a bad checksum, get no
// reply, and so does everything while Silent is set. The register-window sizes are SysDataHelper's
// statics, which the master sets from a pool of the same layout.
using System;
using System.Collections.Generic;
using System.Threading;
using DeviceMan.Common;
using DeviceMan.Common.Util;
using DeviceMan.IEC101;
using DeviceMan.Type;

namespace DeviceMan.Stubs
{
    public class IEC101Device : IChannel
    {
        public CObjectPool Pool;
        public DateTime Clock = DateTime.MinValue;
        public volatile bool Silent;
        /// <summary>Raised with each frame from the master, before it is answered.</summary>
        public event Action<byte[]> FrameReceived;
        public int FrameCount;
        private readonly int _A, _C, _Ioa;
        private readonly List<byte> _Rx = new List<byte>(), _Tx = new List<byte>();
        private readonly Queue<byte[]> _Class1 = new Queue<byte[]>();
        private bool _Open;

        public IEC101Device(CObjectPool pool, int asduAddrLen = 1, int cotLen = 1, int infoAddrLen = 2)
        {
            Pool = pool; _A = asduAddrLen; _C = cotLen; _Ioa = infoAddrLen;
        }

        public ChannelData CommParams { get { return null; } }
        public bool IsOpen { get { return _Open; } }
        public bool Open() { _Open = true; return true; }
        public bool Close() { _Open = false; ClearRxBuf(); ClearTxBuf(); return true; }
        public void Init() { }
        public void ClearRxBuf() { lock (_Rx) _Rx.Clear(); }
        public void ClearTxBuf() { lock (_Tx) _Tx.Clear(); }
        public void Dispose() { Close(); }

        public int ReadBytes(byte[] bytes, int offset, int count)
        {
            lock (_Tx)
            {
                int n = Math.Min(count, _Tx.Count);
                _Tx.CopyTo(0, bytes, offset, n);
                _Tx.RemoveRange(0, n);
                return n;
            }
        }

        public int PeekBytes(byte[] bytes, int offset, int count)
        {
            lock (_Tx)
            {
                int n = Math.Min(count, _Tx.Count);
                _Tx.CopyTo(0, bytes, offset, n);
                return n;
            }
        }

        public int WriteBytes(byte[] bytes, int offset, int count)
        {
            lock (_Rx)
            {
                for (int i = 0; i < count; i++) _Rx.Add(bytes[offset + i]);
                byte[] fr;
                while ((fr = NextFrame()) != null)
                {
                    Interlocked.Increment(ref FrameCount);
                    Action<byte[]> h = FrameReceived;
                    if (h != null) h(fr);
                    if (!Silent) Answer(fr);
                }
            }
            return count;
        }

        // Cuts one complete frame off the receive buffer; drops bytes that cannot start or end one.
        private byte[] NextFrame()
        {
            while (_Rx.Count > 0 && _Rx[0] != 0x10 && _Rx[0] != 0x68) _Rx.RemoveAt(0);
            if (_Rx.Count < 4 + _A) return null;
            int len = _Rx[0] == 0x10 ? 4 + _A : _Rx[1] + 6, start = _Rx[0] == 0x10 ? 1 : 4;
            if (_Rx[0] == 0x68 && _Rx[1] != _Rx[2]) { _Rx.RemoveAt(0); return NextFrame(); }
            if (_Rx.Count < len) return null;
            byte[] fr = _Rx.GetRange(0, len).ToArray();
            byte sum = 0;
            for (int i = start; i < len - 2; i++) sum += fr[i];
            if (sum != fr[len - 2] || fr[len - 1] != 0x16) { _Rx.RemoveAt(0); return NextFrame(); }
            _Rx.RemoveRange(0, len);
            return fr;
        }

        private void Answer(byte[] fr)
        {
            bool isShort = fr[0] == 0x10;
            int c = fr[isShort ? 1 : 4], addr = fr[isShort ? 2 : 5];
            if ((c & 0x40) == 0 || addr != (Pool.DeviceAddress & 0xFF)) return;
            switch (c & 0x0F)
            {
                case 9: SendFixed(11); break;                   // 链路状态
                case 0: SendFixed(0); break;                    // 复位链路
                case 10:                                        // 一级数据
                    if (_Class1.Count == 0) SendFixed(9);
                    else SendVariable(_Class1.Dequeue());
                    break;
                case 3:                                         // 用户数据
                    if (!isShort) OnAsdu(fr, 5 + _A);
                    SendFixed(0);
                    break;
            }
        }

        private void OnAsdu(byte[] fr, int p)
        {
            int type = fr[p], vsq = fr[p + 1], cot = fr[p + 2] & 0x3F;
            int info = p + 2 + _C + _A, infoLen = fr.Length - 2 - info;
            int ioa = fr[info] + (_Ioa > 1 ? fr[info + 1] << 8 : 0);
            byte[] data = new byte[Math.Max(infoLen, 0)];
            Array.Copy(fr, info, data, 0, data.Length);
            switch (type)
            {
                case IEC101Frame.C_IC_NA_1:
                    Queue(type, 1, IEC101Frame.Cot_Actcon, false, data);
                    SendGI();
                    Queue(type, 1, IEC101Frame.Cot_Actterm, false, data);
                    break;
                case IEC101Frame.C_CS_NA_1:
                {
                    int t = info + _Ioa, ms = fr[t] + fr[t + 1] * 256;
                    Clock = new DateTime(fr[t + 6] % 100 + 2000, fr[t + 5] & 0x0F, fr[t + 4] & 0x1F, fr[t + 3] & 0x1F, fr[t + 2] & 0x3F, ms / 1000, ms % 1000);
                    Queue(type, 1, IEC101Frame.Cot_Actcon, false, data);
                    break;
                }
                case IEC101Frame.C_SC_NA_1:
                {
                    int pt = ioa - Pool.IEC101DOInfoAddr, sco = data[_Ioa];
                    bool bad = pt < 0 || pt >= Pool.DOData.Count;
                    Queue(type, 1, IEC101Frame.Cot_Actcon, bad, data);
                    if (!bad && (sco & 0x80) == 0)
                    {
                        Pool.DOData[pt].State = sco & 1;
                        Queue(type, 1, IEC101Frame.Cot_Actterm, false, data);
                    }
                    break;
                }
                case IEC101Frame.C_SE_NA_1:
                {
                    int pt = ioa - Pool.IEC101AOInfoAddr;
                    bool bad = pt < 0 || pt >= Pool.AOData.Count;
                    if (!bad) Pool.AOData[pt].Value = (short)(data[_Ioa] + data[_Ioa + 1] * 256);
                    Queue(type, 1, IEC101Frame.Cot_Actcon, bad, data);
                    break;
                }
                case IEC101Frame.ASDU_ReadSetting:
                {
                    int cnt = data[_Ioa] + data[_Ioa + 1] * 256;
                    byte[] res = new byte[_Ioa + cnt * 2];
                    Array.Copy(data, res, _Ioa);
                    bool bad = SysDataHelper.ReadSysData(Pool, CObject.ValueState.DEV_VALUE, ioa, res, _Ioa, cnt) != 0;
                    Queue(IEC101Frame.ASDU_SettingData, 0x81, IEC101Frame.Cot_Actcon, bad, bad ? data : res);
                    break;
                }
                case IEC101Frame.ASDU_WriteSetting:
                {
                    bool bad = SysDataHelper.WriteSysData(Pool, CObject.ValueState.DEV_VALUE, ioa, data, _Ioa, vsq & 0x7F) != 0;
                    Queue(type, vsq, IEC101Frame.Cot_Actcon, bad, data);
                    break;
                }
            }
        }

        // DI (SIQ), AI (NVA + QDS) and counters (BCR + sequence) as sequences of consecutive addresses.
        private void SendGI()
        {
            int n = Pool.DIData.Count, cot = IEC101Frame.Cot_Introgen;
            QueueSeq(IEC101Frame.M_SP_NA_1, Pool.IEC101DIInfoAddr, n, 1, cot, (b, i) => b[0] = (byte)(Pool.DIData[i].Value != 0 ? 1 : 0));
            QueueSeq(IEC101Frame.M_ME_NA_1, Pool.IEC101AIInfoAddr, Pool.AIData.Count, 3, cot, (b, i) =>
            {
                int v = (int)Pool.AIData[i];
                b[0] = (byte)v; b[1] = (byte)(v >> 8);
            });
            QueueSeq(IEC101Frame.M_IT_NA_1, Pool.IEC101CounterInfoAddr, Pool.CounterData.Count, 5, cot, (b, i) =>
            {
                long v = Pool.CounterData[i];
                for (int k = 0; k < 4; k++) b[k] = (byte)(v >> (8 * k));
            });
        }

        private void QueueSeq(int type, int firstIoa, int count, int size, int cot, Action<byte[], int> fill)
        {
            int perFrame = Math.Min(127, (200 - _Ioa) / size);
            for (int first = 0; first < count; first += perFrame)
            {
                int n = Math.Min(perFrame, count - first);
                byte[] data = new byte[_Ioa + n * size], el = new byte[size];
                data[0] = (byte)(firstIoa + first);
                if (_Ioa > 1) data[1] = (byte)((firstIoa + first) >> 8);
                for (int i = 0; i < n; i++)
                {
                    Array.Clear(el, 0, size);
                    fill(el, first + i);
                    Array.Copy(el, 0, data, _Ioa + i * size, size);
                }
                Queue(type, 0x80 | n, cot, false, data);
            }
        }

        // Queues one ASDU (type, VSQ, COT, common address, information) for the class-1 polls.
        private void Queue(int type, int vsq, int cot, bool pn, byte[] info)
        {
            byte[] asdu = new byte[2 + _C + _A + info.Length];
            asdu[0] = (byte)type; asdu[1] = (byte)vsq; asdu[2] = (byte)(cot | (pn ? 0x40 : 0));
            asdu[2 + _C] = (byte)Pool.DeviceAddress;
            Array.Copy(info, 0, asdu, 2 + _C + _A, info.Length);
            _Class1.Enqueue(asdu);
        }

        private byte Control(int fun) { return (byte)(fun | (_Class1.Count > 0 ? 0x20 : 0)); }

        private void SendFixed(int fun)
        {
            byte[] f = new byte[4 + _A];
            f[0] = 0x10; f[1] = Control(fun); f[2] = (byte)Pool.DeviceAddress;
            Send(f, 1);
        }

        private void SendVariable(byte[] asdu)
        {
            byte[] f = new byte[asdu.Length + 7 + _A];
            f[0] = f[3] = 0x68; f[1] = f[2] = (byte)(asdu.Length + 1 + _A);
            f[4] = Control(IEC101Frame.ACK_User_Data); f[5] = (byte)Pool.DeviceAddress;
            Array.Copy(asdu, 0, f, 5 + _A, asdu.Length);
            Send(f, 4);
        }

        private void Send(byte[] f, int sumFrom)
        {
            byte sum = 0;
            for (int i = sumFrom; i < f.Length - 2; i++) sum += f[i];
            f[f.Length - 2] = sum; f[f.Length - 1] = 0x16;
            lock (_Tx) _Tx.AddRange(f);
        }
    }
}
