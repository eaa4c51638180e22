/*
 * Runs one Modbus request/reply exchange at a time over an IChannel as a polled state machine.
 * Send stores the request and sets _State; each BeginLoop writes it, handles timeout and
 * resending, and reads and scans incoming bytes until ModbusDCACodec decodes a valid reply. Recv
 * hands that reply out once and EndLoop returns finished exchanges to idle, so callers run Send,
 * then BeginLoop with Recv until done, then EndLoop.
 */
using DeviceMan.Common;
using DeviceMan.Common.Protocol;
using DeviceMan.Common.Util;
using System;
using System.Diagnostics;

namespace DeviceMan.Modbus
{
    public class DCATaskManager : ITaskManager, IDisposable
    {
        private ICodec _Codec = new ModbusDCACodec();
        private IChannel _Comm = null;
        private ModbusDCAFrame _ReqFr = new ModbusDCAFrame();
        private ModbusDCAFrame _ResFr = new ModbusDCAFrame();
        /// <summary>
        /// Values: 0 idle, 1 queued expecting a reply, 2 sent and waiting, 3 reply decoded, 4 gave
        /// up, 6 queued without reply, 5 sent without reply; EndLoop clears only 3 and 4.
        /// </summary>
        private int _State = 0;
        private DateTime? _LastReqDT = null;
        private int _RetryCount = 0;
        /// <summary>
        /// Received bytes persist across BeginLoop calls; _RxCnt counts the valid ones from index
        /// 0.
        /// </summary>
        private byte[] _RxBuff = new byte[1024];
        private int _RxCnt = 0;
        private DateTime? _LastRecvDT = null;
        private DateTime _LastActivityDT = DateTime.Now;
        private bool _WaitRes = true;

        public DCATaskManager(IChannel chn)
        {
            _Comm = chn;
            Init();
        }

        /// <summary>
        /// Resets to idle, initialises the channel, then closes and reopens it; the constructor
        /// relies on this to open the channel.
        /// </summary>
        public void Init()
        {
            _State = 0;
            _Comm.Init();
            Disconnect();
            Connect();
        }

        public void Dispose()
        {
            Disconnect();
            _Comm.Dispose();
        }
        public int State { get { return _State; } }
        public ChannelData ChnParams
        {
            get
            {
                if (_Comm != null)
                    return _Comm.CommParams;
                return null;
            }
        }
        public IChannel Channel
        {
            get { return _Comm; }
            set { _Comm = value; }
        }
        public bool ChnReady { get { return _Comm.IsOpen; } }

        public void BeginLoop()
        {
            // do send.
            if (_ReqFr != null && (_State == 1 || _State == 6)) 
            { 
                byte[] btBuf = new byte[512];
                int _cbOut = 0;
                _cbOut = _Codec.Encode(_ReqFr, btBuf, btBuf.Length);
                if (_cbOut > 0 && _Comm.IsOpen)
                {
                    _Comm.WriteBytes(btBuf, 0, _cbOut);
                }
                _LastActivityDT = DateTime.Now;

                // Each fresh send resets the retry count.
                _RetryCount = 0;
                if (_State == 1)
                {
                    _State = 2;
                    _LastReqDT = DateTime.Now;
                }
                else
                {
                    // No reply timer here; state 5 persists until the next Send because EndLoop
                    // does not clear it.
                    _State = 5;
                    _LastReqDT = null;
                }
            }
            else if (_State == 2) // no response & timeout 
            {
                if (_LastReqDT != null && Math.Abs(DateTime.Now.Subtract((DateTime)_LastReqDT).TotalMilliseconds) > 3000)
                {
                    _RetryCount++;
                    // Each wait over 3000 ms counts one attempt. With DoRetryCount 0 the first
                    // timeout resends and the second gives up, about 6 s in all; any other value
                    // gives up at the first timeout without resending.
                    if(SQLiteConn.DoRetryCount == 0)
                    {
                        if (_RetryCount >= 2)
                        {
                            _State = 4; // give up.
                        }
                        else
                        {
                            // ReSending REQ.
                            byte[] btBuf = new byte[512];
                            int _cbOut = 0;
                            _cbOut = _Codec.Encode(_ReqFr, btBuf, btBuf.Length);
                            if (_cbOut > 0 && _Comm.IsOpen)
                            {
                                _Comm.WriteBytes(btBuf, 0, _cbOut);
                            }
                            _LastActivityDT = DateTime.Now;
                            _LastReqDT = DateTime.Now;
                        }
                    }
                    else
                    {
                        if (_RetryCount >= 1)
                        {
                            _State = 4; // give up.
                        }
                        else
                        {
                            // ReSending REQ.
                            byte[] btBuf = new byte[512];
                            int _cbOut = 0;
                            _cbOut = _Codec.Encode(_ReqFr, btBuf, btBuf.Length);
                            if (_cbOut > 0 && _Comm.IsOpen)
                            {
                                _Comm.WriteBytes(btBuf, 0, _cbOut);
                            }
                            _LastActivityDT = DateTime.Now;
                            _LastReqDT = DateTime.Now;
                        }
                    }
                }
            }

            // do read.
            int cbRead = 0;
            if (_Comm.IsOpen)
            {
                cbRead = _Comm.ReadBytes(_RxBuff, _RxCnt, _RxBuff.Length - _RxCnt);
            }
            if (cbRead > 0)
            {
                _RxCnt += cbRead;
                _LastRecvDT = DateTime.Now;
                _LastActivityDT = DateTime.Now;
            }
            // check read buffer to decode RES; clean all char not addr & check CRC.
            if (_RxCnt > 0)
            {
                // Resynchronise on the first byte equal to the request address; bytes before it
                // are dropped, and with no match the whole buffer is discarded.
                int _hit = -1;
                for (int i = 0; i < _RxCnt; i++)
                {
                    if (_RxCnt >= i + 1 && _RxBuff[i] == _ReqFr.Addr)
                    {
                        _hit = i;
                        break;
                    }
                }

                if (_hit < 0)
                {
                    _RxCnt = 0;
                }
                else
                {
                    // E.g. _RxCnt 7 with the address at index 2 moves 5 bytes to the front,
                    // leaving _RxCnt 5.
                    Buffer.BlockCopy(_RxBuff, _hit, _RxBuff, 0, _RxCnt - _hit);
                    _RxCnt -= _hit;

                    // ok to decode.
                    if (CheckReadable(_RxBuff, _RxCnt))
                    {
                        ModbusDCAFrame f = new ModbusDCAFrame();
                        int cbUsed = _Codec.Decode(f, _RxBuff, _RxCnt);
                        if (cbUsed > 0)
                        {
                            if (f.bValid)
                            {
                                Buffer.BlockCopy(_RxBuff, cbUsed, _RxBuff, 0, _RxCnt - cbUsed);
                                _RxCnt -= cbUsed;
                            }
                            else
                            {
                                // An invalid frame is not consumed; zeroing its first byte stops
                                // the next scan matching it there unless the address itself is 0.
                                if (_RxCnt > 0)
                                    _RxBuff[0] = 0;
                            }
                            if (f.bValid)
                            {
                                _ResFr = f;
                                _State = 3;
                            }
                        }
                    }

                    // check time out.
                    if (_LastRecvDT != null && Math.Abs(DateTime.Now.Subtract((DateTime)_LastRecvDT).TotalMilliseconds) > 1000)
                    {
                        // Bytes left undecoded for over 1000 ms since the last arrival are dropped
                        // so they cannot merge with a later reply.
                        _RxCnt = 0;
                        _LastRecvDT = null;
                    }

                    // check buffer full.
                    if (_RxCnt >= _RxBuff.Length)
                    {
                        System.Diagnostics.Trace.WriteLine("Nest.exe: Serial FIFO buffer full");
                    }
                }

            }
        }
        public void EndLoop()
        {
            // Only a decoded reply or a give-up returns to idle; in-progress states are left for
            // later loops.
            if (_State == 3 || _State == 4)
            {
                _State = 0;
                _LastReqDT = null;
            }
        }

        /// <summary>
        /// Ignores frames that are not ModbusDCAFrame. The request is kept by reference and written
        /// on the next BeginLoop; calling mid-exchange replaces it.
        /// </summary>
        public void Send(Frame Req, bool waitRecv)
        {
            if (!(Req is ModbusDCAFrame)) return;
            _ReqFr = (Req as ModbusDCAFrame);
            _State = waitRecv ? 1 : 6;
            _WaitRes = waitRecv;
        }

        /// <summary>
        /// Succeeds at most once per reply: _ResFr.bValid is cleared after cloning, so later calls
        /// fail even while the state stays 3.
        /// </summary>
        public bool Recv(out Frame Recv)
        {
            Recv = null;
            if (_State == 3 && _ResFr.bValid)
            {
                Recv = _ResFr.Clone() as ModbusDCAFrame;
                _ResFr.bValid = false;
                return true;
            }
            return false;
        }

        public bool Connect()
        {
            return _Comm.Open();
        }
        public void Disconnect() { _Comm.Close(); }

        /// <summary>
        /// Checks that buf starts with a complete reply to the current request: the function code
        /// must match after masking the exception bit 0x80, and the CRC is checked over the
        /// expected length. Exception replies are 5 bytes; reads (1 to 4) are 5 plus the byte count
        /// in buf[2], e.g. count 4 gives 9; writes (5, 6, 15, 16) are 8.
        /// </summary>
        public bool CheckReadable(byte[] buf, int cbBuf)
        {
            int func = buf[1];
            if ((func & 0x7F) != _ReqFr.Fun) return false;
            if ((func & 0x80) > 0 && cbBuf >= 5)
                return ModbusCRC.isCRCOK(ref buf, 0, 5);

            switch (func & 0x7F)
            {
                case 0x01: case 0x02: case 0x03: case 0x04:
                    return (cbBuf >= buf[2] + 5)
                        && ModbusCRC.isCRCOK(ref buf, 0, buf[2] + 5);
                case 0x05: case 0x06: case 0x0F: case 0x10:
                    return (cbBuf >= 8) && ModbusCRC.isCRCOK(ref buf, 0, 8);
            }
            
            return false;
        }


    }
}
