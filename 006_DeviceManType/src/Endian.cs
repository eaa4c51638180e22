using System;

namespace DeviceMan.Type
{
    /// <summary>
    /// Byte order chosen per call for GetBytes and SetBytes only.
    /// </summary>
    public enum Endian
    {
        LittleEndian, BigEndian,
        AA_BB = BigEndian   // high byte first (IEC101 register data)
    };
}
