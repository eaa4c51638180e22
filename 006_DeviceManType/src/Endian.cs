using System;

namespace DeviceMan.Type
{
    /// <summary>
    /// Byte order chosen per call for GetBytes and SetBytes only.
    /// </summary>
    public enum Endian
    {
        LittleEndian, BigEndian,
        AA_BB = BigEndian   // 高字节在前（IEC101寄存器数据）
    };
}
