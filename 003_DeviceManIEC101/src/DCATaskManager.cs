/*
 * Runs one request/reply exchange at a time over an IChannel as a polled state machine. Send
 * stores a request and sets state 1 (reply expected) or 6 (no reply). Each BeginLoop writes a
 * pending request, reads available bytes into a receive FIFO, realigns it on a 0x10 or 0x68 start
 * byte and decodes one complete, checksum-checked frame into _ResFr with state 3. Recv hands out a
 * copy of that frame, and EndLoop returns state 3 (reply) or state 4 (3-second timeout) to idle 0.
 * The constructor closes the channel, so Connect must succeed before anything is written or read.
 */
using System;
using System.Diagnostics;
using DeviceMan.Common;
using DeviceMan.Common.Util;
using DeviceMan.Common.Protocol;

namespace DeviceMan.IEC101
{
    public class DCATaskManager : ITaskManager, IDisposable
    {
        /// <summary>
        /// Holds the address and cause lengths set by the constructor; CheckReadable also reads
        /// ASDUAddrLen and CotLen from it to size frames.
        /// </summary>
        private IEC101DCACodec _Codec = new IEC101DCACodec();
        private IChannel _Comm = null;
        private IEC101DCAFrame _ReqFr = new IEC101DCAFrame();
        private IEC101DPAFrame _ResFr = new IEC101DPAFrame();
        /// <summary>
        /// Exchange state: 0 idle, 1 request pending with reply, 6 request pending without reply, 2
        /// waiting for reply, 5 sent without reply, 3 reply decoded, 4 reply timed out.
        /// </summary>
        private int _State = 0;
        /// <summary>
        /// Set when a request that expects a reply is written; state 2 times out 3000 ms after it.
        /// </summary>
        private DateTime? _LastReqDT = null;
        /// <summary>
        /// Receive FIFO; bytes before the first start byte are dropped and decoded frames are
        /// shifted out of the front, so a candidate frame stays at index 0.
        /// </summary>
        private byte[] _RxBuff = new byte[1024];
        private int _RxCnt = 0;
        /// <summary>
        /// Time of the last read that returned bytes; cleared when the FIFO empties and used to
        /// break a partial frame that has stalled for over 7000 ms.
        /// </summary>
        private DateTime? _LastRecvDT = null;
        private DateTime _LastActivityDT = DateTime.Now;
        private bool _WaitRes = true;
        /// <param name="chn">通讯通道</param>
        /// <param name="asduAddrLen">ASDU地址长度</param>
        /// <param name="cotLen">传输原因长度</param>
        /// <param name="infoAddrLen">信息对象地址长度</param>
        public DCATaskManager(IChannel chn, int asduAddrLen, int cotLen, int infoAddrLen)
        {
            _Codec.ASDUAddrLen = asduAddrLen;
            _Codec.CotLen = cotLen;
            _Codec.InfoAddrLen = infoAddrLen;
            _Comm = chn;
            // Init closes the channel, so a new manager stays disconnected until Connect is
            // called.
            Init();
        }

        public void Init()
        {
            _State = 0;
            _Comm.Close();
        }

        public void Dispose()
        {
            Disconnect();
            // The channel is disposed together with the manager.
            _Comm.Dispose();
        }

        public int State
        {
            get { return _State; }
        }

        public ChannelData ChnParams
        {
            get
            {
                if (_Comm != null)
                {
                    return _Comm.CommParams;
                }
                return null;
            }
        }

        public IChannel Channel
        {
            get { return _Comm; }
            set { _Comm = value; }
        }

        public bool ChnReady
        {
            get { return _Comm.IsOpen; }
        }

        public void BeginLoop()
        {
            if (_ReqFr != null)
            {
                // States 1 and 6 are left right after the write, so each request is written once
                // and later loops only read.
                if (_State == 1 || _State == 6)
                {
                    byte[] buf = new byte[512];
                    int cnt = 0;
                    cnt = _Codec.Encode(_ReqFr, buf, buf.Length);
                    // The state still advances when encoding returns 0 (for example a frame with
                    // bValid false) or the channel is closed, so a request that was never written
                    // times out after 3 s in state 2.
                    if (cnt > 0 && _Comm.IsOpen)
                    {
                        _Comm.WriteBytes(buf, 0, cnt);
                    }
                    _LastActivityDT = DateTime.Now;

                    if (_State == 1)
                    {
                        _State = 2; _LastReqDT = DateTime.Now;
                    }
                    else
                    {
                        // State 5 tracks no reply, though a frame arriving later still moves the
                        // state to 3.
                        _State = 5; _LastReqDT = null;
                    }
                }
                else if (_State == 2)
                {
                    // After more than 3000 ms without a reply the state becomes 4 and this pass
                    // returns before reading, so EndLoop can reset to idle.
                    if (_LastReqDT != null && Math.Abs(DateTime.Now.Subtract(_LastReqDT.Value).TotalMilliseconds) > 3000)
                    {
                        _State = 4;
                        return;
                    }
                }
            }

            int cb = 0;
            if (_Comm.IsOpen)
            {
                // Reads only into the free tail of the FIFO; when it is full the requested count
                // is 0.
                cb = _Comm.ReadBytes(_RxBuff, _RxCnt, _RxBuff.Length - _RxCnt);
            }
            if (cb > 0)
            {
                _RxCnt += cb;
                _LastRecvDT = DateTime.Now;
                _LastActivityDT = DateTime.Now;
            }

            if (_RxCnt > 0)
            {
                int offset = -1;
                // 将缓冲区定位到起始字节
                for (int i = 0; i < _RxCnt; i++)
                {
                    // 0x10 starts a fixed-length frame and 0x68 a variable-length one.
                    if ((_RxBuff[i] == 0x10) || (_RxBuff[i] == 0x68))
                    {
                        offset = i;
                        break;
                    }
                }
                if (offset < 0) //丢弃所有内容
                {
                    _RxCnt = 0;
                }
                else
                {
                    // Moves the candidate frame to index 0 so CheckReadable and Decode can use
                    // fixed offsets; with _RxCnt 10 and a start byte at 3, 7 bytes remain.
                    Buffer.BlockCopy(_RxBuff, offset, _RxBuff, 0, _RxCnt - offset);
                    _RxCnt -= offset;

                    // 检查数据可读
                    if (CheckReadable(_RxBuff, _RxCnt))
                    {
                        // Decoding into a new object leaves the stored _ResFr untouched when
                        // decoding fails.
                        IEC101DPAFrame fr = new IEC101DPAFrame();
                        int nLenDecoded = _Codec.Decode(fr, _RxBuff, _RxCnt);
                        if (nLenDecoded > 0)
                        {
                            if (fr.bValid)
                            {
                                // Removes only the decoded frame; any following bytes wait for the
                                // next call, which decodes at most one frame.
                                Buffer.BlockCopy(_RxBuff, nLenDecoded, _RxBuff, 0, _RxCnt - nLenDecoded);
                                _RxCnt -= nLenDecoded;
                            }
                            if (fr.bValid)
                            {
                                _ResFr = fr;
                                // State 3 is set whatever the current state, so an unsolicited
                                // frame is also offered to Recv.
                                _State = 3;
                            }
                        }
                    }

                    if (_RxCnt == 0) _LastRecvDT = null;
                    // A partial frame with no new bytes for over 7000 ms gets its start byte
                    // zeroed, so the next loop searches on for the next 0x10 or 0x68.
                    if (_LastRecvDT != null && Math.Abs(DateTime.Now.Subtract(_LastRecvDT.Value).TotalMilliseconds) > 7000)
                    {
                        if (_RxCnt > 0)
                            _RxBuff[0] = 0;
                        _LastRecvDT = null;
                    }
                    if (_RxCnt >= _RxBuff.Length)
                    {
                        Trace.WriteLine("Nest.exe: Serial FIFO buffer full");
                    }
                }
            }
        }

        public void EndLoop()
        {
            // Only a reply or a timeout ends an exchange; states 0 and 5 are left as they are.
            if (_State == 3 || _State == 4)
            {
                _State = 0;
                _LastReqDT = null;
            }
        }

        public void Send(Frame Req, bool waitRecv)
        {
            // A frame of another type is ignored and the state is left unchanged.
            if (!(Req is IEC101DCAFrame)) return;

            _ReqFr = Req as IEC101DCAFrame;
            // Replaces any request still pending; the next BeginLoop writes it.
            _State = waitRecv ? 1 : 6;
            _WaitRes = waitRecv;
        }

        public bool Recv(out Frame Recv)
        {
            Recv = null;
            // Clearing bValid makes a second Recv return false until another frame is decoded.
            if (_State == 3 && _ResFr.bValid)
            {
                Recv = _ResFr.Clone() as IEC101DPAFrame;
                _ResFr.bValid = false;
                return true;
            }
            return false;
        }

        public bool Connect()
        {
            return _Comm.Open();
        }

        public void Disconnect()
        {
            _Comm.Close();
        }

        /// <summary>
        /// 检查数据是否可读
        /// </summary>
        /// <param name="buf">待检测缓冲</param>
        /// <param name="cbBuf">缓冲字节数</param>
        public bool CheckReadable(byte[] buf, int cbBuf)
        {
            // Returns true only when buf begins with a complete frame whose checksum and stop byte
            // match. A bad frame start is set to 0 so BeginLoop skips past it, while a long frame
            // not yet fully received returns false with its bytes untouched.
            int n, sum;
            if (cbBuf < 4 + _Codec.ASDUAddrLen) return false;
            if (buf[0] == 0x10)
            {
                if (buf[3 + _Codec.ASDUAddrLen] == 0x16)
                {
                    // Short frame: 0x10, control, asduAddrLen address bytes, checksum, 0x16; with
                    // asduAddrLen 1 that is 5 bytes, and the checksum is the low byte of the sum
                    // of indices 1 and 2.
                    int len = 4 + _Codec.ASDUAddrLen;
                    n = 1;
                    sum = 0;
                    while (n < len - 2)
                        sum += buf[n++];
                    sum %= 256;
                    if (sum != buf[len - 2])
                    {
                        buf[0] = 0;
                        return false;
                    }
                    return true;
                }
                buf[0] = 0;
                return false;
            }
            else if (buf[0] == 0x68 && buf[1] == buf[2])
            {
                int len = buf[1];
                // An L below the fixed header 3 + 2·asduAddrLen + cotLen (6 for lengths 1 and 1)
                // cannot hold an ASDU.
                if (len < 3 + _Codec.ASDUAddrLen * 2 + _Codec.CotLen)
                {
                    buf[0] = 0;
                    return false;
                }
                // Adds the 0x68 L L 0x68 header plus the checksum and stop bytes; L 6 gives 12
                // bytes, with the checksum summed over indices 4 to 9.
                len += 6;
                if (cbBuf >= len)
                {
                    n = 4;
                    sum = 0;
                    while (n < len - 2)
                        sum += buf[n++];
                    sum %= 256;
                    if (buf[len - 1] != 0x16 || sum != buf[len - 2])
                    {
                        buf[0] = 0;
                        return false;
                    }
                    return true;
                }
            }
            else if (buf[0] == 0x68)
                buf[0] = 0;
            return false;
        }
    }
}
