namespace DeviceMan.Modbus
{
    /// <summary>
    /// Modbus RTU CRC-16 (initial value 0xFFFF, polynomial 0xA001, low byte first).
    /// </summary>
    public static class ModbusCRC
    {
        private static ushort CRC16(byte[] buf, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= buf[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        /// <summary>
        /// count is the whole frame's length, the two CRC bytes at its end included.
        /// </summary>
        public static bool isCRCOK(ref byte[] buf, int offset, int count)
        {
            if (count < 3 || offset + count > buf.Length) return false;
            ushort crc = CRC16(buf, offset, count - 2);
            return buf[offset + count - 2] == (byte)crc && buf[offset + count - 1] == (byte)(crc >> 8);
        }

        /// <summary>
        /// Writes the CRC after the first count bytes.
        /// </summary>
        public static void addCRC(ref byte[] buf, int offset, int count)
        {
            ushort crc = CRC16(buf, offset, count);
            buf[offset + count] = (byte)crc;
            buf[offset + count + 1] = (byte)(crc >> 8);
        }
    }
}
