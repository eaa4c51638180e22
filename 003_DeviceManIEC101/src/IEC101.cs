using System;
using System.Text;

using DeviceMan.Common;

using System.Runtime.InteropServices;

using System.Diagnostics;
using DeviceMan.Type;
using DeviceMan.Common.Protocol;
using DeviceMan.Common.Util;

namespace DeviceMan.IEC101
{
    #region SysDataHelper
    /// <summary>
    /// Maps Modbus-style 16-bit register addresses onto the pool's data areas. Each register is 2
    /// bytes. The static max register counts set the size of each area's address window. While they
    /// stay 0, no address can match an area.
    /// </summary>
    public class SysDataHelper
    {
        public static int nSysInfoMaxRegCount = 0;
        public static int nAppDataMaxRegCount = 0;
        public static int nPubParaMaxRegCount = 0;
        public static int nSGParaMaxRegCount = 0;
        public static int nSOEBufMaxRegCount = 0;
        public static int nCtrlRecBufMaxRegCount = 0;
        public static int nCtrlRecSizeRegCount = 0;
        // 一帧ASDU 114/115最多操作的寄存器数（须容纳于一帧：L = 3+c+2a+ioa+2n <= 255）
        public const int MAX_REG_OPERATE_COUNT = 120;

        /// <summary>
        /// Reads regCount registers starting at firstReg into dataBuf at offset. Returns 0 when all
        /// are copied, 2 when no area or item holds the address, and 3 when the area's items end
        /// before all bytes are copied. The areas are checked in a fixed order, and the first
        /// window that contains firstReg handles the whole request. A request that runs past that
        /// area is never continued into the next one.
        /// </summary>
        public static int ReadSysData( CObjectPool pool, CObject.ValueState valueState, int firstReg, byte[] dataBuf, int offset, int regCount )
        {
            int readBufI = offset;

            // The do/while(false) only groups the checks. Every path returns from inside it.
            do
            {
                // Addresses below the system info area are rejected first. This assumes that area
                // starts at the lowest mapped address.
                if ( firstReg < pool.SysInfoMapAddr )
                {
                    //找不到
                    return 2;
                }

                #region .系统信息区
                //找到包含目标寄存器地址的对象所在位置
                if ( ( firstReg >= pool.SysInfoMapAddr ) && ( firstReg < pool.SysInfoMapAddr + nSysInfoMaxRegCount ) )
                {
                    // Registers become a byte offset, because items are laid out as packed bytes.
                    // Example: firstReg = base + 3 is byte 6.
                    int addrOffset = (firstReg - pool.SysInfoMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int totalItemByteLen = 0;   //物理量总长度
                    int i_item = -1;            //包含地址的对象的索引
                    int cur_item_index = 0;
                    while ( cur_item_index < pool.SysInfo.Count )
                    {
                        int curItemByteLen = pool.SysInfo[cur_item_index].GetCType().ByteCount;
                        // Uses ">=" so an offset that lands exactly on the end of an item still
                        // picks that item. Its remaining length is then zero, the first copy moves
                        // nothing, and reading goes on at the next item. Example: items of 4 and 2
                        // bytes with addrOffset 4 select item 0 at byte 4, copy 0 bytes, then copy
                        // item 1.
                        if ( totalItemByteLen + curItemByteLen >= addrOffset )
                        {
                            i_item = cur_item_index;
                            // From here on totalItemByteLen is the byte offset inside the chosen
                            // item, no longer a running total. The copy loop resets it to zero
                            // after the first item.
                            totalItemByteLen = addrOffset - totalItemByteLen;
                            break;
                        }
                        totalItemByteLen += curItemByteLen;
                        cur_item_index++;
                    }

                    if ( i_item == -1 )
                    {
                        //找不到
                        return 2;
                    }

                    while ( ( byteCount > 0 ) && ( i_item < pool.SysInfo.Count ) )
                    {
                        // Items are serialized big-endian (AA_BB) in the requested value state, so
                        // register bytes come out high byte first.
                        byte[] item_bytes = pool.SysInfo[i_item].GetBytes( "", Endian.AA_BB, valueState );
                        // Only the first item can start part-way through. Every later item is
                        // copied from its start. Example: a 4-byte item at inner offset 2 with 6
                        // bytes wanted copies 2 bytes here and 4 bytes from the following items.
                        int count = Math.Min( item_bytes.Length - totalItemByteLen, byteCount );
                        Buffer.BlockCopy( item_bytes, totalItemByteLen, dataBuf, readBufI, count );
                        readBufI += count;
                        byteCount -= count;
                        i_item++;
                        totalItemByteLen = 0;
                    }

                    // Running out of items before byteCount reaches 0 means part of dataBuf was
                    // not filled.
                    if ( byteCount > 0 )
                    {
                        //部分成功
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                #endregion

                #region .应用数据区
                //找到包含目标寄存器地址的对象所在位置
                if ( ( firstReg >= pool.AppDataMapAddr ) && ( firstReg < pool.AppDataMapAddr + nAppDataMaxRegCount ) )
                {
                    int addrOffset = (firstReg - pool.AppDataMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int totalItemByteLen = 0;   //物理量总长度
                    int i_item = -1;            //包含地址的对象的索引
                    int cur_item_index = 0;
                    while ( cur_item_index < pool.AppData.Count )
                    {
                        int curItemByteLen = pool.AppData[cur_item_index].GetCType().ByteCount;
                        if ( totalItemByteLen + curItemByteLen >= addrOffset )
                        {
                            i_item = cur_item_index;
                            totalItemByteLen = addrOffset - totalItemByteLen;
                            break;
                        }
                        totalItemByteLen += curItemByteLen;
                        cur_item_index++;
                    }

                    if ( i_item == -1 )
                    {
                        //找不到
                        return 2;
                    }

                    while ( ( byteCount > 0 ) && ( i_item < pool.AppData.Count ) )
                    {
                        byte[] item_bytes = pool.AppData[i_item].GetBytes( "", Endian.AA_BB, valueState );
                        int count = Math.Min( item_bytes.Length - totalItemByteLen, byteCount );
                        Buffer.BlockCopy( item_bytes, totalItemByteLen, dataBuf, readBufI, count );
                        readBufI += count;
                        byteCount -= count;
                        i_item++;
                        totalItemByteLen = 0;
                    }

                    if ( byteCount > 0 )
                    {
                        //部分成功
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                #endregion

                #region .定值区
                //找到包含目标寄存器地址的对象所在位置
                if ( ( firstReg >= pool.PubParaMapAddr ) && ( firstReg < pool.PubParaMapAddr + nPubParaMaxRegCount ) )
                {
                    int addrOffset = (firstReg - pool.PubParaMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int totalItemByteLen = 0;   //物理量总长度
                    int i_item = -1;            //包含地址的对象的索引
                    int cur_item_index = 0;
                    while ( cur_item_index < pool.PubPara.Count )
                    {
                        int curItemByteLen = pool.PubPara[cur_item_index].GetCType().ByteCount;
                        if ( totalItemByteLen + curItemByteLen >= addrOffset )
                        {
                            i_item = cur_item_index;
                            totalItemByteLen = addrOffset - totalItemByteLen;
                            break;
                        }
                        totalItemByteLen += curItemByteLen;
                        cur_item_index++;
                    }

                    if ( i_item == -1 )
                    {
                        //找不到
                        return 2;
                    }

                    while ( ( byteCount > 0 ) && ( i_item < pool.PubPara.Count ) )
                    {
                        byte[] item_bytes = pool.PubPara[i_item].GetBytes( "", Endian.AA_BB, valueState );
                        int count = Math.Min( item_bytes.Length - totalItemByteLen, byteCount );
                        Buffer.BlockCopy( item_bytes, totalItemByteLen, dataBuf, readBufI, count );
                        readBufI += count;
                        byteCount -= count;
                        i_item++;
                        totalItemByteLen = 0;
                    }

                    if ( byteCount > 0 )
                    {
                        //部分成功
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                #endregion

                #region .软压板区
                //找到包含目标寄存器地址的对象所在位置
                if ( ( firstReg >= pool.SGParaMapAddr ) && ( firstReg < pool.SGParaMapAddr + nSGParaMaxRegCount ) )
                {
                    int addrOffset = (firstReg - pool.SGParaMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int totalItemByteLen = 0;   //物理量总长度
                    int i_item = -1;            //包含地址的对象的索引
                    int cur_item_index = 0;
                    while ( cur_item_index < pool.SGPara.Count )
                    {
                        int curItemByteLen = pool.SGPara[cur_item_index].GetCType().ByteCount;
                        if ( totalItemByteLen + curItemByteLen >= addrOffset )
                        {
                            i_item = cur_item_index;
                            totalItemByteLen = addrOffset - totalItemByteLen;
                            break;
                        }
                        totalItemByteLen += curItemByteLen;
                        cur_item_index++;
                    }

                    if ( i_item == -1 )
                    {
                        //找不到
                        return 2;
                    }

                    while ( ( byteCount > 0 ) && ( i_item < pool.SGPara.Count ) )
                    {
                        byte[] item_bytes = pool.SGPara[i_item].GetBytes( "", Endian.AA_BB, valueState );
                        int count = Math.Min( item_bytes.Length - totalItemByteLen, byteCount );
                        Buffer.BlockCopy( item_bytes, totalItemByteLen, dataBuf, readBufI, count );
                        readBufI += count;
                        byteCount -= count;
                        i_item++;
                        totalItemByteLen = 0;
                    }

                    if ( byteCount > 0 )
                    {
                        //部分成功
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                #endregion

                #region .SOE环形缓冲区
                {
                    // Head and record sizes come from the marshalled struct layout, so changing
                    // those structs shifts every record address in this area.
                    int iSOEHead = Marshal.SizeOf( typeof( TSOEHead ) );
                    int iSOE_dev = Marshal.SizeOf( typeof( TSOE_dev ) );
                    //找到包含目标寄存器地址的对象所在位置
                    if ( ( firstReg >= pool.SoeRecMapAddr ) && ( firstReg < pool.SoeRecMapAddr + nSOEBufMaxRegCount ) )
                    {
                        int addrOffset = (firstReg - pool.SoeRecMapAddr) * 2;
                        int byteCount = regCount * 2;

                        int nCopied = 0;
                        while ( byteCount > 0 )
                        {
                            // nCopied counts bytes already produced, so addrOffset + nCopied is
                            // the current byte position in the mapped buffer. While that position
                            // is before the end of the head structure, the head is emitted. The
                            // head is always copied from its first byte, whatever addrOffset is.
                            if ( addrOffset + nCopied < iSOEHead )
                            {
                                byte[] item_bytes = StructureMarshal.StructToBytes( pool.HisSOEHead );
                                Buffer.BlockCopy( item_bytes, 0, dataBuf, readBufI, Math.Min( item_bytes.Length, byteCount ) );
                                readBufI += Math.Min( item_bytes.Length, byteCount );
                                nCopied += Math.Min( item_bytes.Length, byteCount );
                                byteCount -= Math.Min( item_bytes.Length, byteCount );
                            }
                            else
                            {
                                // The bound rounds up so a trailing partial record is still
                                // copied. Example: 10 bytes wanted with 8-byte records gives 2
                                // passes, copying 8 bytes and then 2.
                                for ( int i = 0; i < ( byteCount + iSOE_dev - 1 ) / iSOE_dev && byteCount > 0; i++ )
                                {
                                    // Record index = (byte position minus head size) / record
                                    // size. Example: with a 16-byte head and 8-byte records, byte
                                    // position 40 reads record 3.
                                    TSOE_dev soe = pool.GetDPAHisSOE( ( addrOffset - iSOEHead + nCopied ) / iSOE_dev );
                                    if ( soe != null )
                                    {
                                        byte[] item_bytes = StructureMarshal.StructToBytes( soe );
                                        Buffer.BlockCopy( item_bytes, 0, dataBuf, readBufI, Math.Min( item_bytes.Length, byteCount ) );
                                        readBufI += Math.Min( item_bytes.Length, byteCount );
                                        nCopied += Math.Min( item_bytes.Length, byteCount );
                                        byteCount -= Math.Min( item_bytes.Length, byteCount );
                                    }
                                    else
                                    {
                                        //内存不足
                                        byte[] item_bytes = (byte[])Array.CreateInstance( typeof( byte ), iSOE_dev );
                                        // A record the pool cannot supply is returned as all 0xFF
                                        // bytes. The write path skips records whose point or state
                                        // is 0xFF, so such a block is never stored as an event.
                                        ByteArray.SetBytes( item_bytes, 0, 0xFF );
                                        Buffer.BlockCopy( item_bytes, 0, dataBuf, readBufI, Math.Min( item_bytes.Length, byteCount ) );
                                        readBufI += Math.Min( item_bytes.Length, byteCount );
                                        nCopied += Math.Min( item_bytes.Length, byteCount );
                                        byteCount -= Math.Min( item_bytes.Length, byteCount );
                                    }
                                }
                            }
                        }
                        // The ring-buffer areas always return 0 once the address falls inside
                        // them. Missing records are filled with 0xFF, not reported as a partial
                        // read.
                        return 0;
                    }
                }
                #endregion

                #region .操作记录环形缓冲区
                {
                    int iCtrlRecHead = Marshal.SizeOf( typeof( TCtrlRecHead ) );
                    int iCtrlRec_dev = Marshal.SizeOf( typeof( TCtrlRec_dev ) );
                    //找到包含目标寄存器地址的对象所在位置
                    if ( ( firstReg >= pool.CtrlRecMapAddr ) && ( firstReg < pool.CtrlRecMapAddr + nCtrlRecBufMaxRegCount ) )
                    {
                        int addrOffset = (firstReg - pool.CtrlRecMapAddr) * 2;
                        int byteCount = regCount * 2;

                        int nCopied = 0;
                        while ( byteCount > 0 )
                        {
                            if ( addrOffset + nCopied < iCtrlRecHead )
                            {
                                byte[] item_bytes = StructureMarshal.StructToBytes( pool.HisCtrlRecHead );
                                Buffer.BlockCopy( item_bytes, 0, dataBuf, readBufI, Math.Min( item_bytes.Length, byteCount ) );
                                readBufI += Math.Min( item_bytes.Length, byteCount );
                                nCopied += Math.Min( item_bytes.Length, byteCount );
                                byteCount -= Math.Min( item_bytes.Length, byteCount );
                            }
                            else
                            {
                                for ( int i = 0; i < ( byteCount + iCtrlRec_dev - 1 ) / iCtrlRec_dev && byteCount > 0; i++ )
                                {
                                    TCtrlRec_dev record = pool.GetDPAHisCtrlRec( ( addrOffset - iCtrlRecHead + nCopied ) / iCtrlRec_dev );
                                    if ( record != null )
                                    {
                                        byte[] item_bytes = StructureMarshal.StructToBytes( record );
                                        Buffer.BlockCopy( item_bytes, 0, dataBuf, readBufI, Math.Min( item_bytes.Length, byteCount ) );
                                        readBufI += Math.Min( item_bytes.Length, byteCount );
                                        nCopied += Math.Min( item_bytes.Length, byteCount );
                                        byteCount -= Math.Min( item_bytes.Length, byteCount );
                                    }
                                    else
                                    {
                                        //内存不足
                                        byte[] item_bytes = (byte[])Array.CreateInstance( typeof( byte ), iCtrlRec_dev );
                                        ByteArray.SetBytes( item_bytes, 0, 0xFF );
                                        Buffer.BlockCopy( item_bytes, 0, dataBuf, readBufI, Math.Min( item_bytes.Length, byteCount ) );
                                        readBufI += Math.Min( item_bytes.Length, byteCount );
                                        nCopied += Math.Min( item_bytes.Length, byteCount );
                                        byteCount -= Math.Min( item_bytes.Length, byteCount );
                                    }
                                }
                            }
                        }
                        return 0;
                    }
                }
                #endregion
                // No area's window contains firstReg.
                return 2;
            }
            while ( false );
        }

        /// <summary>
        /// Mirror of ReadSysData. It copies regCount registers from dataBuf into the pool and uses
        /// the same return codes. For the ring-buffer areas, a written head replaces the pool's
        /// head fields, and each written record is added as a new entry, not placed at a position.
        /// </summary>
        public static int WriteSysData( CObjectPool pool, CObject.ValueState valueState, int firstReg, byte[] dataBuf, int offset, int regCount )
        {
            // This index moves through the source buffer dataBuf.
            int readBufI = offset;    //源缓冲指针

            do
            {
                if ( firstReg < pool.SysInfoMapAddr )
                {
                    //找不到
                    return 2;
                }

                #region .系统信息区
                //找到包含目标寄存器地址的对象所在位置
                if ( ( firstReg >= pool.SysInfoMapAddr ) && ( firstReg < pool.SysInfoMapAddr + nSysInfoMaxRegCount ) )
                {
                    int addrOffset = (firstReg - pool.SysInfoMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int totalItemByteLen = 0;   //物理量总长度
                    int i_item = -1;            //包含地址的对象的索引
                    int cur_item_index = 0;
                    while ( cur_item_index < pool.SysInfo.Count )
                    {
                        int curItemByteLen = pool.SysInfo[cur_item_index].GetCType().ByteCount;
                        if ( totalItemByteLen + curItemByteLen >= addrOffset )
                        {
                            i_item = cur_item_index;
                            totalItemByteLen = addrOffset - totalItemByteLen;
                            break;
                        }
                        totalItemByteLen += curItemByteLen;
                        cur_item_index++;
                    }

                    if ( i_item == -1 )
                    {
                        //找不到
                        return 2;
                    }

                    while ( ( byteCount > 0 ) && ( i_item < pool.SysInfo.Count ) )
                    {
                        byte[] item_bytes = pool.SysInfo[i_item].GetBytes( "", Endian.AA_BB, valueState );
                        int count = Math.Min( item_bytes.Length - totalItemByteLen, byteCount );
                        // Writes patch the item's current bytes, so bytes outside the written
                        // range keep their present values. SetBytes then stores the whole item
                        // back.
                        Buffer.BlockCopy( dataBuf, readBufI, item_bytes, totalItemByteLen, count );
                        readBufI += count;
                        // SetBytes runs once per item touched. A write that covers part of an item
                        // still rewrites the whole item.
                        pool.SysInfo[i_item].SetBytes( "", item_bytes, Endian.AA_BB, valueState );
                        byteCount -= count;
                        i_item++;
                        totalItemByteLen = 0;
                    }

                    if ( byteCount > 0 )
                    {
                        //部分成功
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                #endregion

                #region .应用数据区
                //找到包含目标寄存器地址的对象所在位置
                if ( ( firstReg >= pool.AppDataMapAddr ) && ( firstReg < pool.AppDataMapAddr + nAppDataMaxRegCount ) )
                {
                    int addrOffset = (firstReg - pool.AppDataMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int totalItemByteLen = 0;   //物理量总长度
                    int i_item = -1;            //包含地址的对象的索引
                    int cur_item_index = 0;
                    while ( cur_item_index < pool.AppData.Count )
                    {
                        int curItemByteLen = pool.AppData[cur_item_index].GetCType().ByteCount;
                        if ( totalItemByteLen + curItemByteLen >= addrOffset )
                        {
                            i_item = cur_item_index;
                            totalItemByteLen = addrOffset - totalItemByteLen;
                            break;
                        }
                        totalItemByteLen += curItemByteLen;
                        cur_item_index++;
                    }

                    if ( i_item == -1 )
                    {
                        //找不到
                        return 2;
                    }

                    while ( ( byteCount > 0 ) && ( i_item < pool.AppData.Count ) )
                    {
                        byte[] item_bytes = pool.AppData[i_item].GetBytes( "", Endian.AA_BB, valueState );
                        int count = Math.Min( item_bytes.Length - totalItemByteLen, byteCount );
                        Buffer.BlockCopy( dataBuf, readBufI, item_bytes, totalItemByteLen, count );
                        readBufI += count;
                        pool.AppData[i_item].SetBytes( "", item_bytes, Endian.AA_BB, valueState );
                        byteCount -= count;
                        i_item++;
                        totalItemByteLen = 0;
                    }

                    if ( byteCount > 0 )
                    {
                        //部分成功
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                #endregion

                #region .定值区
                //找到包含目标寄存器地址的对象所在位置
                if ( ( firstReg >= pool.PubParaMapAddr ) && ( firstReg < pool.PubParaMapAddr + nPubParaMaxRegCount ) )
                {
                    int addrOffset = (firstReg - pool.PubParaMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int totalItemByteLen = 0;   //物理量总长度
                    int i_item = -1;            //包含地址的对象的索引
                    int cur_item_index = 0;
                    while ( cur_item_index < pool.PubPara.Count )
                    {
                        int curItemByteLen = pool.PubPara[cur_item_index].GetCType().ByteCount;
                        if ( totalItemByteLen + curItemByteLen >= addrOffset )
                        {
                            i_item = cur_item_index;
                            totalItemByteLen = addrOffset - totalItemByteLen;
                            break;
                        }
                        totalItemByteLen += curItemByteLen;
                        cur_item_index++;
                    }

                    if ( i_item == -1 )
                    {
                        //找不到
                        return 2;
                    }

                    while ( ( byteCount > 0 ) && ( i_item < pool.PubPara.Count ) )
                    {
                        byte[] item_bytes = pool.PubPara[i_item].GetBytes( "", Endian.AA_BB, valueState );
                        int count = Math.Min( item_bytes.Length - totalItemByteLen, byteCount );
                        Buffer.BlockCopy( dataBuf, readBufI, item_bytes, totalItemByteLen, count );
                        readBufI += count;
                        pool.PubPara[i_item].SetBytes( "", item_bytes, Endian.AA_BB, valueState );
                        byteCount -= count;
                        i_item++;
                        totalItemByteLen = 0;
                    }

                    if ( byteCount > 0 )
                    {
                        //部分成功
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                #endregion

                #region .软压板区
                //找到包含目标寄存器地址的对象所在位置
                if ( ( firstReg >= pool.SGParaMapAddr ) && ( firstReg < pool.SGParaMapAddr + nSGParaMaxRegCount ) )
                {
                    int addrOffset = (firstReg - pool.SGParaMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int totalItemByteLen = 0;   //物理量总长度
                    int i_item = -1;            //包含地址的对象的索引
                    int cur_item_index = 0;
                    while ( cur_item_index < pool.SGPara.Count )
                    {
                        int curItemByteLen = pool.SGPara[cur_item_index].GetCType().ByteCount;
                        if ( totalItemByteLen + curItemByteLen >= addrOffset )
                        {
                            i_item = cur_item_index;
                            totalItemByteLen = addrOffset - totalItemByteLen;
                            break;
                        }
                        totalItemByteLen += curItemByteLen;
                        cur_item_index++;
                    }

                    if ( i_item == -1 )
                    {
                        //找不到
                        return 2;
                    }

                    while ( ( byteCount > 0 ) && ( i_item < pool.SGPara.Count ) )
                    {
                        byte[] item_bytes = pool.SGPara[i_item].GetBytes( "", Endian.AA_BB, valueState );
                        int count = Math.Min( item_bytes.Length - totalItemByteLen, byteCount );
                        Buffer.BlockCopy( dataBuf, readBufI, item_bytes, totalItemByteLen, count );
                        readBufI += count;
                        pool.SGPara[i_item].SetBytes( "", item_bytes, Endian.AA_BB, valueState );
                        byteCount -= count;
                        i_item++;
                        totalItemByteLen = 0;
                    }

                    if ( byteCount > 0 )
                    {
                        //部分成功
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                #endregion

                #region .SOE环形缓冲区
                //找到包含目标寄存器地址的对象所在位置

                int iSOEHead = Marshal.SizeOf( typeof( TSOEHead ) );
                int iSOE_dev = Marshal.SizeOf( typeof( TSOE_dev ) );
                if ( ( firstReg >= pool.SoeRecMapAddr ) && ( firstReg < pool.SoeRecMapAddr + nSOEBufMaxRegCount ) )
                {
                    int addrOffset = (firstReg - pool.SoeRecMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int nCopied = 0;
                    while ( byteCount > 0 )
                    {
                        if ( addrOffset + nCopied < iSOEHead )
                        {
                            // A head is only taken whole. Fewer remaining bytes than the head size
                            // end the write, and the method still returns 0.
                            if ( byteCount >= iSOEHead )
                            {
                                TSOEHead head = StructureMarshal.BytesToStruct( dataBuf, readBufI, typeof( TSOEHead ) ) as TSOEHead;
                                if ( head != null )
                                {
                                    // Fields are copied one by one into the existing head object,
                                    // so holders of pool.HisSOEHead see the new values.
                                    pool.HisSOEHead.LastSOENo = head.LastSOENo;
                                    pool.HisSOEHead.ACKNo = head.ACKNo;
                                    pool.HisSOEHead.First = head.First;
                                    pool.HisSOEHead.Count = head.Count;
                                    pool.HisSOEHead.MaxBufCount = head.MaxBufCount;
                                    pool.HisSOEHead.CS = head.CS;
                                    // Count and First are clamped to MaxBufCount, so a written
                                    // head can never claim more entries than the buffer holds.
                                    if ( pool.HisSOEHead.Count > pool.HisSOEHead.MaxBufCount ) pool.HisSOEHead.Count = pool.HisSOEHead.MaxBufCount;
                                    if ( pool.HisSOEHead.First > pool.HisSOEHead.MaxBufCount ) pool.HisSOEHead.First = pool.HisSOEHead.MaxBufCount;
                                }
                                // Both the mapped position and the source index move forward by a
                                // whole head. The loop then treats the following bytes as records.
                                addrOffset += iSOEHead;
                                readBufI += iSOEHead;
                                byteCount -= iSOEHead;
                            }
                            else
                            {
                                byteCount = 0;
                                Debug.Assert( false );
                                break;
                            }
                        }
                        else
                        {
                            // A partial trailing record ends the write. The bytes before it are
                            // already stored.
                            if ( byteCount >= iSOE_dev )
                            {
                                TSOE_dev rec = StructureMarshal.BytesToStruct( dataBuf, readBufI, typeof( TSOE_dev ) ) as TSOE_dev;
                                // Records with point or state 0xFF are treated as empty and not
                                // added. They still use up a record's worth of input bytes.
                                if ( rec != null && rec.Point != 0xFF && rec.State != 0xFF )
                                {
                                    TSOE soe = new TSOE();
                                    // Each stored event gets a new Guid, so writing the same bytes
                                    // twice adds two events.
                                    soe.Id = Guid.NewGuid();
                                    soe.Point = rec.Point;
                                    soe.State = rec.State;
                                    try
                                    {
                                        // MSec holds seconds and milliseconds together. Example:
                                        // 12345 becomes 12 s and 345 ms.
                                        soe.Time = new DateTime( rec.Year, rec.Mon, rec.Day, rec.Hour, rec.Min, rec.MSec / 1000, rec.MSec % 1000 );
                                    }
                                    catch
                                    {
                                        // Any field the DateTime constructor rejects (a month of
                                        // 0, for example) stores the event with DateTime.MinValue
                                        // instead of dropping it.
                                        soe.Time = DateTime.MinValue;
                                    }
                                    pool.AddHisSOE( soe );
                                }
                                addrOffset += iSOE_dev;
                                readBufI += iSOE_dev;
                                byteCount -= iSOE_dev;
                            }
                            else
                            {
                                byteCount = 0;
                                Debug.Assert( false );
                                break;
                            }
                        }
                    }
                    return 0;
                }
                #endregion

                #region .操作记录环形缓冲区
                int iCtrlRecHead = Marshal.SizeOf( typeof( TCtrlRecHead ) );
                int iCtrlRec_dev = Marshal.SizeOf( typeof( TCtrlRec_dev ) );
                if ( ( firstReg >= pool.CtrlRecMapAddr ) && ( firstReg < pool.CtrlRecMapAddr + nCtrlRecBufMaxRegCount ) )
                {
                    int addrOffset = (firstReg - pool.CtrlRecMapAddr) * 2;
                    int byteCount = regCount * 2;

                    int nCopied = 0;
                    while ( byteCount > 0 )
                    {
                        if ( addrOffset + nCopied < iCtrlRecHead )
                        {
                            if ( byteCount >= iCtrlRecHead )
                            {
                                TCtrlRecHead head = StructureMarshal.BytesToStruct( dataBuf, readBufI, typeof( TCtrlRecHead ) ) as TCtrlRecHead;
                                if ( head != null )
                                {
                                    // The operation head has no LastSOENo or ACKNo. Only position,
                                    // count, size and CS are taken.
                                    pool.HisCtrlRecHead.First = head.First;
                                    pool.HisCtrlRecHead.Count = head.Count;
                                    pool.HisCtrlRecHead.MaxBufCount = head.MaxBufCount;
                                    pool.HisCtrlRecHead.CS = head.CS;
                                    // Same clamping as for the event head.
                                    if ( pool.HisCtrlRecHead.Count > pool.HisCtrlRecHead.MaxBufCount ) pool.HisCtrlRecHead.Count = pool.HisCtrlRecHead.MaxBufCount;
                                    if ( pool.HisCtrlRecHead.First > pool.HisCtrlRecHead.MaxBufCount ) pool.HisCtrlRecHead.First = pool.HisCtrlRecHead.MaxBufCount;
                                }
                                addrOffset += iCtrlRecHead;
                                readBufI += iCtrlRecHead;
                                byteCount -= iCtrlRecHead;
                            }
                            else
                            {
                                byteCount = 0;
                                Debug.Assert( false );
                                break;
                            }
                        }
                        else
                        {
                            if ( byteCount >= iCtrlRec_dev )
                            {
                                TCtrlRec_dev rec = StructureMarshal.BytesToStruct( dataBuf, readBufI, typeof( TCtrlRec_dev ) ) as TCtrlRec_dev;
                                // Entries with CtrlPoint or CtrlValue 0xFF are treated as empty.
                                // The input still advances by one record.
                                if ( rec != null && rec.CtrlPoint != 0xFF && rec.CtrlValue != 0xFF )
                                {
                                    TCtrlRec rec1 = new TCtrlRec();
                                    rec1.Id = Guid.NewGuid();
                                    rec1.CtrlPoint = rec.CtrlPoint;
                                    rec1.CtrlValue = rec.CtrlValue;
                                    rec1.CtrlData = rec.CtrlData;
                                    rec1.CtrlType = rec.CtrlType;
                                    rec1.Src = rec.Src;
                                    try
                                    {
                                        // Operation records carry whole seconds, unlike events,
                                        // which carry milliseconds.
                                        rec1.Time = new DateTime( rec.Year, rec.Mon, rec.Day, rec.Hour, rec.Min, rec.Sec );
                                    }
                                    catch
                                    {
                                        // An invalid time keeps the record and stores it with
                                        // DateTime.MinValue.
                                        rec1.Time = DateTime.MinValue;
                                    }
                                    pool.AddHisCtrlRec( rec1 );
                                }
                                addrOffset += iCtrlRec_dev;
                                readBufI += iCtrlRec_dev;
                                byteCount -= iCtrlRec_dev;
                            }
                            else
                            {
                                byteCount = 0;
                                Debug.Assert( false );
                                break;
                            }
                        }
                    }
                    return 0;
                }
                #endregion
                // No area's window contains firstReg.
                return 2;
            }
            while ( false );
        }
    }
    #endregion

    #region IEC101Frame
    /// <summary>
    /// IEC101Frame 101规约使用的帧格式
    /// </summary>
    public class IEC101Frame : Frame
    {
        /// <summary>
        /// Upper limit on the information field length in bytes.
        /// </summary>
        public const int MaxIEC101InfoLength = 255;  // 协议中规定信息域最多255字节，实际只对76协议有参考价值
        public const int MaxIEC101InfoCount = 40;
        public bool isShortMsg = false;
        /// <summary>
        /// Read/write flag of a DPA frame.
        /// </summary>
        public bool bRW = false; //DPA协议中读写标志
        /// <summary>
        /// Address of the device on the link.
        /// </summary>
        public int linkAddr = 0; //DPA地址，同101的通讯地址，只是多了1个字节
        public byte fun;         //功能码
        public int asduAddr = 0; //公共地址域
        public int asduType = 0; //类型标识
        public int cot;          //传送原因

        public const int Fun_Reset = 0;                   //!< 复位链路
        public const int Fun_Reset_Process = 1;           //!< 复位远动链路过程
        public const int Fun_Test = 2;                    //!< 链路测试功能
        public const int Fun_Data_Xmit = 3;               //!< 发送/确认 用户数据
        public const int Fun_Silence_Data_Xmit = 4;       //!< 发送/不回答 用户数据
        public const int Fun_Request_Access = 8;          //!< 召唤要求访问的事件数据
        public const int Fun_Request_State = 9;           //!< 招链路状态
        public const int Fun_Req_Class1 = 10;             //!< 请求一级用户数据
        public const int Fun_Req_Class2 = 11;             //!< 请求二级用户数据

        public const int CFM_Positive = 0;                //!< 肯定认可
        public const int CFM_Negative = 1;                //!< 否定认可

        /// <summary>
        /// Response codes overlap in value with the request codes above. Frame direction decides
        /// which set applies.
        /// </summary>
        public const int ACK_Link_State = 11;             //!< 响应链路状态
        public const int ACK_User_Data = 8;               //!< 后跟用户数据
        public const int ACK_No_User_Data = 9;            //!< 无用户数据
        public const int ACK_Service_Unfinish = 15;       //!< 访问服务未就绪

        /// <summary>
        /// Shares the value 15 with ACK_Service_Unfinish. Which meaning applies depends on frame
        /// direction.
        /// </summary>
        public const int Fun_None = 15;                   //!< 无 用于私有字段

        public const int Cot_Spont = 3;                   //!< 自发
        public const int Cot_Init = 4;                    //!< 初始化
        public const int Cot_Req = 5;                     //!< 召唤
        public const int Cot_Act = 6;                     //!< 激活
        public const int Cot_Actcon = 7;                  //!< 激活认可
        public const int Cot_Deact = 8;                   //!< 停止激活
        public const int Cot_Deactcon = 9;                //!< 停止激活认可
        public const int Cot_Actterm = 10;                //!< 激活终止

        /// <summary>
        /// Causes 21 to 36 are the group interrogations that follow the general one.
        /// </summary>
        public const int Cot_Introgen = 20;               //!< 总召唤
        public const int Cot_Intro1 = 21;
        public const int Cot_Intro2 = 22;
        public const int Cot_Intro3 = 23;
        public const int Cot_Intro4 = 24;
        public const int Cot_Intro5 = 25;
        public const int Cot_Intro6 = 26;
        public const int Cot_Intro7 = 27;
        public const int Cot_Intro8 = 28;
        public const int Cot_Intro9 = 29;
        public const int Cot_Intro10 = 30;
        public const int Cot_Intro11 = 31;
        public const int Cot_Intro12 = 32;
        public const int Cot_Intro13 = 33;
        public const int Cot_Intro14 = 34;
        public const int Cot_Intro15 = 35;
        public const int Cot_Intro16 = 36;
        public const int Cot_Reqcogen = 37;

        /// <summary>
        /// Causes 44 to 47 are sent back to reject a received frame.
        /// </summary>
        public const int Cot_InvalidASDUType = 44;        //!< 未知的类型标识，表明接收到的帧中的类型标识不符合规定
        public const int Cot_InvalidCot = 45;             //!< 未知的传送原因
        public const int Cot_InvalidASDUAddr = 46;        //!< 未知的类别地址
        public const int Cot_InvalidInfoAddr = 47;        //!< 未知的信息对象地址

        public const int M_SP_NA_1 = 1;      //!< 单点信息
        public const int M_ME_NA_1 = 9;      //!< 测量值，归一化值
        public const int M_IT_NA_1 = 15;     //!< 累计量
        public const int M_ME_ND_1 = 21;     //!< 测量值，不带品质描述的归一化值

        public const int M_SP_TB_1 = 30;     //!< 单点信息，带CP56Time2a时标
        public const int ASDU_SettingData = 42;     //!< 定值数据域
        public const int C_SC_NA_1 = 45;     //!< 单点命令
        public const int C_SE_NA_1 = 48;     //!< 设定命令，归一化值
        public const int M_EI_NA_1 = 70;     //!< 初始化结束

        public const int C_IC_NA_1 = 100;    //!< 总召唤命令
        public const int C_RD_NA_1 = 102;    //!< 读命令
        public const int C_CS_NA_1 = 103;    //!< 时钟同步命令
        public const int C_CD_NA_1 = 106;  //延时获得命令

        public const int ASDU_ReadSetting = 114;     //!< 读定值
        public const int ASDU_WriteSetting = 115;     //!< 写定值
        //QOI定义
        public const int QOI_RESPOND_ALL = 20;  //总召唤
        /// <summary>
        /// The QOI values match the Cot_Intro causes one for one.
        /// </summary>
        public const int QOI_RES_GG1 = 21;      //站召
        public const int QOI_RES_GG2 = 22;      //第1组
        public const int QOI_RES_GG3 = 23;      //第2组
        public const int QOI_RES_GG4 = 24;      //第3组
        public const int QOI_RES_GG5 = 25;      //第4组
        public const int QOI_RES_GG6 = 26;      //第5组
        public const int QOI_RES_GG7 = 27;      //第6组
        public const int QOI_RES_GG8 = 28;      //第7组
        public const int QOI_RES_GG9 = 29;      //第8组
        public const int QOI_RES_GG10 = 30;     //第9组
        public const int QOI_RES_GG11 = 31;     //第10组
        public const int QOI_RES_GG12 = 32;     //第11组
        public const int QOI_RES_GG13 = 33;     //第12组
        public const int QOI_RES_GG14 = 34;     //第13组
        public const int QOI_RES_GG15 = 35;     //第14组
        public const int QOI_RES_GG16 = 36;     //第15组


        public const int SIQ_SPI_OFF = 0x00;//单点遥信分
        public const int SIQ_SPI_ON = 0x01;//单点遥信合

        //QOC定义
        public const int QOC_SE_BIT = 7;        //选择位
        /// <summary>
        /// Execute when the bit is 0, select when it is 1.
        /// </summary>
        public const int QOC_SE_EXE = 0;        //执行
        public const int QOC_SE_SEL = 1;        //选择
        //SCO定义
        public const int SCO_SCS_OFF = 0x00;    //电压分
        public const int SCO_SCS_ON = 0x01;     //电压合

        //复位原因
        public const int ResetReason_SysReset = 0x00;
        public const int ResetReason_UserReq = 0x01;

        /// <summary>
        /// Counts the sections held in infoData.
        /// </summary>
        public int infoCount = 0;//帧内包含的DPA段数量
        /// <summary>
        /// When set, the objects in a frame use consecutive information object addresses.
        /// </summary>
        public bool sq;//信息体地址连续位
        public bool pn = false;//肯定/否定确认位
        public int infoLength = 0; //标准中的长度
        /// <summary>
        /// Fixed 512-byte buffer. infoLength gives how much of it is used.
        /// </summary>
        public byte[] infoData = new byte[512];//不包含协议头的字节序列

        /// <summary>
        /// 101协议的CP通用格式定义
        /// </summary>
        /// <param name="buff">包含了CP56Time2a的字节数组</param>
        /// <param name="nOffset">CP56的起始偏移量</param>
        /// <param name="dt">输出日期时间</param>
        /// <returns>解析是否成功</returns>
        public static bool ConvertCP56ToDateTime( byte[] buff, int nOffset, int nCount, out DateTime dt )
        {
            // Returns false, with dt set to DateTime.MinValue, when the bytes do not form a valid
            // date or the buffer is too short. nCount is not read.
            bool ret = true;
            try
            {
                int year, month, day, hour, minute, msec, sec;

                // The first two bytes are milliseconds within the minute, low byte first. Example:
                // 0x39 0x30 = 12345 gives 12 s and 345 ms.
                msec = buff[nOffset] + buff[nOffset + 1] * 256;
                sec = msec / 1000;
                msec %= 1000;

                // Minute and hour are taken as full bytes, with no flag bits masked off. A set
                // flag bit makes the value out of range, and the parse then fails.
                minute = buff[nOffset + 2];

                hour = buff[nOffset + 3];

                // Only the low 5 bits hold the day of month. The upper bits are masked off.
                day = buff[nOffset + 4] & 0x1F;
                month = buff[nOffset + 5];
                // The year byte counts from 2000. Example: 23 gives 2023.
                year = buff[nOffset + 6] + 2000;

                dt = new DateTime( year, month, day, hour, minute, sec, msec );
            }
            catch
            {
                // Any exception from indexing or from DateTime ends up here.
                ret = false;
                dt = DateTime.MinValue;
            }
            return ret;
        }
    }
    #endregion

    #region IEC101DPAFrame
    /// <summary>
    /// IEC101DPAFrame 通用分类服务规约使用的帧格式
    /// </summary>
    public class IEC101DPAFrame : IEC101Frame
    {
        /// <summary>
        /// Link control bits used by the DPA variant.
        /// </summary>
        public bool fDFC = false;
        public bool fACD = false;
        public bool fPRM;
    }
    #endregion
}
