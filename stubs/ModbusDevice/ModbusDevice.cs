// Stand-in for a Modbus RTU slave device on a serial line (the device that DeviceMan.Modbus's
// DCATaskManager polls). It is an IChannel: each WriteBytes call is one request frame (RTU frames are
// delimited by line silence); the reply, computed from the request and the device's own coils and
// holding registers, is then read back with ReadBytes. Functions 01/02 read the coils, 03/04 the
// holding registers, 05/0F write coils, 06/10 write registers. Unknown function: exception 01;
// address out of range: exception 02; bad count or coil value: exception 03. A frame with a bad CRC
// or another device address gets no reply. Coil i starts as (i % 2 == 1), register i as i * 10.
using DeviceMan.Common.Util;
using DeviceMan.Modbus;
using System;
using System.Collections.Generic;

namespace DeviceMan.Stubs
{
    public class ModbusDevice : IChannel
    {
        public byte Address;
        public bool[] Coils;
        public ushort[] Registers;
        private List<byte> _Tx = new List<byte>();
        private bool _Open;

        public ModbusDevice(byte addr, int count)
        {
            Address = addr;
            Coils = new bool[count];
            Registers = new ushort[count];
            for (int i = 0; i < count; i++) { Coils[i] = i % 2 == 1; Registers[i] = (ushort)(i * 10); }
        }

        public int WriteBytes(byte[] Bytes, int Offset, int Count)
        {
            byte[] req = new byte[Count];
            Buffer.BlockCopy(Bytes, Offset, req, 0, Count);
            if (Count < 4 || req[0] != Address || !ModbusCRC.isCRCOK(ref req, 0, Count)) return Count;
            byte[] res = Answer(req, Count - 2);
            ModbusCRC.addCRC(ref res, 0, res.Length - 2);
            lock (_Tx) _Tx.AddRange(res);
            return Count;
        }

        private int Word(byte[] b, int i) { return (b[i] << 8) | b[i + 1]; }

        private byte[] Error(byte fun, byte code) { return new byte[] { Address, (byte)(fun | 0x80), code, 0, 0 }; }

        // req holds address, function and data, without the CRC (n bytes).
        private byte[] Answer(byte[] req, int n)
        {
            byte fun = req[1];
            if (fun < 1 || (fun > 6 && fun != 0x0F && fun != 0x10)) return Error(fun, 1);
            if (n < 6) return Error(fun, 3);
            int start = Word(req, 2), count = (fun == 5 || fun == 6) ? 1 : Word(req, 4);
            bool bits = fun == 1 || fun == 2 || fun == 5 || fun == 0x0F;
            int max = bits ? 2000 : 125;
            if (count < 1 || count > max || (fun >= 0x0F && (n < 7 || req[6] != (bits ? (count + 7) / 8 : count * 2) || n < 7 + req[6]))) return Error(fun, 3);
            if (start + count > (bits ? Coils.Length : Registers.Length)) return Error(fun, 2);
            byte[] res;
            switch (fun)
            {
                case 1: case 2:
                    res = new byte[3 + (count + 7) / 8 + 2];
                    res[2] = (byte)((count + 7) / 8);
                    for (int i = 0; i < count; i++)
                        if (Coils[start + i]) res[3 + i / 8] |= (byte)(1 << (i % 8));
                    break;
                case 3: case 4:
                    res = new byte[3 + count * 2 + 2];
                    res[2] = (byte)(count * 2);
                    for (int i = 0; i < count; i++)
                    {
                        res[3 + i * 2] = (byte)(Registers[start + i] >> 8);
                        res[4 + i * 2] = (byte)Registers[start + i];
                    }
                    break;
                default:
                    if (fun == 5 && Word(req, 4) != 0xFF00 && Word(req, 4) != 0) return Error(fun, 3);
                    for (int i = 0; i < count; i++)
                    {
                        if (fun == 5) Coils[start] = Word(req, 4) == 0xFF00;
                        else if (fun == 6) Registers[start] = (ushort)Word(req, 4);
                        else if (fun == 0x0F) Coils[start + i] = (req[7 + i / 8] & (1 << (i % 8))) != 0;
                        else Registers[start + i] = (ushort)Word(req, 7 + i * 2);
                    }
                    // The write replies echo address, function and the first four data bytes.
                    res = new byte[8];
                    Buffer.BlockCopy(req, 0, res, 0, 6);
                    break;
            }
            res[0] = Address;
            res[1] = fun;
            return res;
        }

        public int ReadBytes(byte[] Bytes, int Offset, int Count)
        {
            lock (_Tx)
            {
                int n = Math.Min(Count, _Tx.Count);
                _Tx.CopyTo(0, Bytes, Offset, n);
                _Tx.RemoveRange(0, n);
                return n;
            }
        }

        public int PeekBytes(byte[] Bytes, int Offset, int Count)
        {
            lock (_Tx)
            {
                int n = Math.Min(Count, _Tx.Count);
                _Tx.CopyTo(0, Bytes, Offset, n);
                return n;
            }
        }

        public ChannelData CommParams { get { return null; } }
        public void Init() { }
        public bool IsOpen { get { return _Open; } }
        public bool Open() { _Open = true; return true; }
        public bool Close() { _Open = false; return true; }
        public void ClearRxBuf() { lock (_Tx) _Tx.Clear(); }
        public void ClearTxBuf() { }
        public void Dispose() { Close(); }
    }
}
