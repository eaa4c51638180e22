/*
 * Converts link frames between objects and bytes. Encode writes an IEC101DCAFrame as a fixed short
 * frame (0x10) or a variable long frame (0x68 L L 0x68) and fills the checksum through addCRC.
 * Decode reads either shape into an IEC101DPAFrame. Field widths come from ASDUAddrLen and CotLen.
 * Decode checks lengths but not the checksum or stop byte, which DCATaskManager.CheckReadable
 * verifies before calling it.
 */
using System;
using DeviceMan.Common.Protocol;

namespace DeviceMan.IEC101
{
    /// <summary>
    /// Request frame; Encode packs fFCB, fFCV and fPRM into the control byte as 0x20, 0x10 and
    /// 0x40.
    /// </summary>
    public class IEC101DCAFrame : IEC101Frame
    {
        /// <summary>
        /// 帧计数位
        /// </summary>
        public bool fFCB;

        /// <summary>
        /// 帧计数有效位
        /// </summary>
        public bool fFCV;

        /// <summary>
        /// 来自启动站的报文
        /// </summary>
        public bool fPRM;

        /// <summary>
        /// 构造函数
        /// </summary>
        public IEC101DCAFrame()
        {

        }
    }

    public class IEC101DCACodec : ICodec
    {
        /// <summary>
        /// Cause-of-transmission width in bytes; each extra byte moves the ASDU address and the
        /// information data one byte later.
        /// </summary>
        int cotLen = 1;
        public int CotLen
        {
            get { return cotLen; }
            set { this.cotLen = value; }
        }
        /// <summary>
        /// Width of both the link address and the ASDU address; a short frame is 4 + this many
        /// bytes.
        /// </summary>
        int asduAddrLen = 1;
        public int ASDUAddrLen
        {
            get { return asduAddrLen; }
            set { this.asduAddrLen = value; }
        }

        int infoAddrLen = 2;
        public int InfoAddrLen
        {
            get { return infoAddrLen; }
            set { this.infoAddrLen = value; }
        }

        /// <summary>
        /// Sums into a byte, so the total wraps to its low 8 bits (0xF0 + 0x20 gives 0x10). Short
        /// frames sum from the control byte at 1, long frames from the control byte at 4, and both
        /// stop before the checksum slot at count-2.
        /// </summary>
        private bool addCRC(bool isShort, byte[] buf, int offset, int count)
        {
            byte sum;
            int pos = 0;

            // Nothing is written when the buffer is shorter than offset + count or count is below
            // the short-frame length.
            if (buf == null || buf.Length < offset + count || count < 4 + asduAddrLen)
                return false;

            if (isShort) //固定帧长的CS校验
            {
                pos = 1;
                sum = (byte)0;
                while (pos < count - 2)
                    sum += buf[offset + pos++];
                buf[offset + count - 2] = sum;
                return true;
            }

            //可变帧长的CS校验
            pos = 4;
            sum = (byte)0;
            while (pos < count - 2)
                sum += buf[offset + pos++];
            buf[offset + count - 2] = sum;

            return true;
        }

        /// <summary>
        /// 解包
        /// </summary>
        /// <param name="fr">数据帧</param>
        /// <param name="buf">数据缓冲区</param>
        /// <param name="cbBuf">缓存字节个数</param>
        /// <returns>解析后的字节个数</returns>
        public int Decode(Frame fr, byte[] buf, int cbBuf)
        {
            if (!(fr is IEC101DPAFrame))
                return 0;
            IEC101DPAFrame gdFraDecode = fr as IEC101DPAFrame;
            // Short frame layout: control byte at 1, link address at 2. The return value is the
            // fixed short-frame length, and 0 while the frame is not all in the buffer yet.
            if (buf[0] == 0x10) //短帧
            {
                if (cbBuf < 4 + asduAddrLen)
                    return 0;
                gdFraDecode.isShortMsg = true;
                gdFraDecode.linkAddr = buf[2];
                // Reply control byte: 0x10 DFC, 0x20 ACD, 0x40 PRM, low nibble function code.
                gdFraDecode.fDFC = (buf[1] & 0x10) == 0 ? false : true;
                gdFraDecode.fACD = (buf[1] & 0x20) == 0 ? false : true;
                gdFraDecode.fPRM = (buf[1] & 0x40) == 0 ? false : true;
                gdFraDecode.fun = (byte)(buf[1] & 0x0F);
                gdFraDecode.bValid = true;
                return 4 + asduAddrLen;
            }
            else if (buf[0] == 0x68) //长帧
            {
                // Returns 0 while fewer than L + 6 bytes are buffered or L is below the fixed
                // header, so the caller keeps the bytes and waits.
                if (cbBuf < 6 || buf[1] < 3 + asduAddrLen * 2 + cotLen || buf[1] + 6 > cbBuf)
                    return 0;
                gdFraDecode.isShortMsg = false;
                // Long layout after the header: control at 4, link address from 5, type at
                // 5+asduAddrLen, structure byte at 6+asduAddrLen, cause at 7+asduAddrLen, then the
                // ASDU address.
                gdFraDecode.linkAddr = buf[5];
                gdFraDecode.fDFC = (buf[4] & 0x10) == 0 ? false : true;
                gdFraDecode.fACD = (buf[4] & 0x20) == 0 ? false : true;
                gdFraDecode.fPRM = (buf[4] & 0x40) == 0 ? false : true;
                gdFraDecode.fun = (byte)(buf[4] & 0x0F);
                gdFraDecode.asduType = buf[5 + asduAddrLen];
                // The low 7 bits count the objects and 0x80 is the SQ flag; in the cause byte the
                // low 6 bits are the cause and 0x40 the P/N flag.
                gdFraDecode.infoCount = buf[6 + asduAddrLen] & 0x7F;
                gdFraDecode.sq = (buf[6 + asduAddrLen] & 0x80) == 0 ? false : true;
                gdFraDecode.cot = buf[7 + asduAddrLen] & 0x3F;
                gdFraDecode.pn = (buf[7 + asduAddrLen] & 0x40) == 0 ? false : true;
                gdFraDecode.asduAddr = buf[7 + asduAddrLen + cotLen];
                // Information length is L minus the fixed header; L 10 with lengths 1 and 1 leaves
                // 4 bytes.
                gdFraDecode.infoLength = buf[1] - (3 + asduAddrLen * 2 + cotLen);
                // A null or too short infoData rejects the frame with 0.
                if (gdFraDecode.infoLength < 0 || gdFraDecode.infoData == null || gdFraDecode.infoLength > gdFraDecode.infoData.Length)
                    return 0;
                Buffer.BlockCopy(buf, 7 + asduAddrLen * 2 + cotLen, gdFraDecode.infoData, 0, gdFraDecode.infoLength);
                gdFraDecode.bValid = true;
                // Bytes consumed, header and trailer included.
                return buf[1] + 6;
            }
            return 0;
        }
        /// <summary>
        /// 打包
        /// </summary> 
        /// <param name="fr">数据帧</param>
        /// <param name="buf">数据缓冲区</param>
        /// <param name="cbBuf">缓冲区长度</param> 
        /// <returns>打包后的字节个数</returns> 
        public int Encode(Frame fr, byte[] buf, int cbBuf)
        {
            int nRet = 0;
            // A frame with bValid false encodes to 0 bytes.
            if (!fr.bValid || !(fr is IEC101DCAFrame))
                return 0;
            IEC101DCAFrame iecFra = fr as IEC101DCAFrame;
            if (iecFra.isShortMsg)
            {
                int count = 4 + asduAddrLen;
                if (cbBuf < count) return 0;
                // With asduAddrLen 1, function 3, PRM and FCV set and link address 1, the result
                // is 10 53 01 54 16, the checksum 0x54 being 0x53 + 0x01.
                buf[nRet++] = 0x10;
                buf[nRet] = iecFra.fun;
                if (iecFra.fPRM) { buf[nRet] |= 0x40; }
                if (iecFra.fFCB) { buf[nRet] |= 0x20; }
                if (iecFra.fFCV) { buf[nRet] |= 0x10; }
                nRet++;
                // The link address takes asduAddrLen bytes, low byte first.
                for (int k = 0; k < asduAddrLen; k++)
                    buf[nRet++] = (byte)(iecFra.linkAddr >> (8 * k));
                // Checksum placeholder, overwritten by addCRC.
                buf[nRet++] = 0x00;
                buf[nRet++] = 0x16;
            }
            else
            {
                // Header 4 + control 1 + two addresses + type + structure byte + cotLen +
                // information + checksum + stop; bytes 1 and 2 hold this minus 6.
                int count = 9 + cotLen + asduAddrLen * 2 + iecFra.infoLength;
                if (cbBuf < count) return 0;
                buf[nRet++] = 0x68;
                buf[nRet++] = (byte)(count - 6);
                buf[nRet++] = (byte)(count - 6);
                buf[nRet++] = 0x68;
                buf[nRet] = iecFra.fun;
                if (iecFra.fPRM) { buf[nRet] |= 0x40; }
                if (iecFra.fFCB) { buf[nRet] |= 0x20; }
                if (iecFra.fFCV) { buf[nRet] |= 0x10; }
                nRet++;
                for (int k = 0; k < asduAddrLen; k++)
                    buf[nRet++] = (byte)(iecFra.linkAddr >> (8 * k));
                buf[nRet++] = (byte)(iecFra.asduType);
                buf[nRet++] = (byte)(iecFra.infoCount | (iecFra.sq ? 0x80 : 0));
                buf[nRet++] = (byte)(iecFra.cot | (iecFra.pn ? 0x40 : 0));
                // A second cause byte is the originator address, 0 here.
                for (int k = 1; k < cotLen; k++)
                    buf[nRet++] = 0;
                for (int k = 0; k < asduAddrLen; k++)
                    buf[nRet++] = (byte)(iecFra.asduAddr >> (8 * k));
                Buffer.BlockCopy(iecFra.infoData, 0, buf, nRet, iecFra.infoLength);
                nRet += iecFra.infoLength;
                // Leaves the checksum slot for addCRC.
                nRet++;
                buf[nRet++] = 0x16;
            }
            // Runs last because the checksum covers every byte from the control byte up to its
            // slot.
            addCRC(iecFra.isShortMsg, buf, 0, nRet);
            return nRet;
        }
    }

}
