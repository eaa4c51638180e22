/*
 * Defines the one-byte signed integer type; it reads and writes a single byte at the given offset
 * and ignores byte order.
 */
using System;

namespace DeviceMan.Type
{
    public class CSByte : CSystemType
    {
        public CSByte()
        {
            SetByteCount(1);
            SetTypeName("SByte");
            SetHasRange(true);
            MinValue = -128;
            MaxValue = 127;
        }

        public override string GetString(byte[] b, int offset, int size)
        {
            if (b.Length - offset < ByteCount)
                return "";
            // The stored byte is reinterpreted as signed, so 0xC8 shows as -56.
            return ((SByte)b[offset]).ToString();
        }

        public override void ParseFromString(byte[] b, int offset, int size, string s)
        {
            SByte value = 0;
            // Text outside -128..127 fails TryParse and leaves the byte unchanged. A value of -1
            // is stored as 0xFF.
            if (SByte.TryParse(s, out value))
            {
                b[offset] = (byte)value;
            }
        }

        public override byte[] GetBytes(byte[] b, int offset, int size, Endian endian)
        {
            byte[] bytes = new byte[1];
            bytes[0] = b[offset];
            return bytes;
        }

        public override void SetBytes(byte[] b, int offset, int size, byte[] bytes, Endian endian)
        {
            b[offset] = bytes[0];
        }
    }
}
