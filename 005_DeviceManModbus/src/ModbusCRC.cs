namespace DeviceMan.Modbus
{
    /// <summary>
    /// Modbus RTU CRC-16（初值0xFFFF，多项式0xA001，低字节在前）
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
        /// count 为整帧长度，含末尾两个CRC字节。
        /// </summary>
        public static bool isCRCOK(ref byte[] buf, int offset, int count)
        {
            if (count < 3 || offset + count > buf.Length) return false;
            ushort crc = CRC16(buf, offset, count - 2);
            return buf[offset + count - 2] == (byte)crc && buf[offset + count - 1] == (byte)(crc >> 8);
        }

        /// <summary>
        /// 在 count 个字节之后写入CRC。
        /// </summary>
        public static void addCRC(ref byte[] buf, int offset, int count)
        {
            ushort crc = CRC16(buf, offset, count);
            buf[offset + count] = (byte)crc;
            buf[offset + count + 1] = (byte)(crc >> 8);
        }
    }
}
