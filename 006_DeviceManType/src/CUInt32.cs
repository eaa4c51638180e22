/*
 * Handles an unsigned 32-bit value in four buffer bytes, with text conversion through BitConverter
 * in host byte order and four-byte export or import that keeps or reverses the bytes according to
 * Endian.
 */
using System;
using System.Text;

namespace DeviceMan.Type
{
    public class CUInt32 : CSystemType
    {
        public CUInt32()
            : base()
        {
            SetByteCount(4);
            SetTypeName("UInt32");

            SetHasRange(true);

            MinValue = 0;
            // UInt32.MaxValue (0xFFFFFFFF) does not fit in Int32; the unchecked cast keeps the bit
            // pattern, which as Int32 is -1.
            MaxValue = unchecked((Int32)UInt32.MaxValue);
        }

        /// <summary>
        /// Returns "" when fewer than four bytes remain; values above Int32.MaxValue still print
        /// unsigned, e.g. FF FF FF FF gives 4294967295.
        /// </summary>
        public override String GetString(Byte[] b, Int32 offset, Int32 size)
        {
            if(b.Length - offset < ByteCount)
                return "";

            return BitConverter.ToUInt32(b, offset).ToString();
        }

        /// <summary>
        /// Negative, over-range or non-numeric text fails TryParse and leaves the buffer unchanged.
        /// </summary>
        public override void ParseFromString(Byte[] b, Int32 offset, Int32 size, String s)
        {
            UInt32 value = 0;
            if(UInt32.TryParse(s, out value))
            {
                Byte[] bytes = BitConverter.GetBytes(value);
                System.Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
            }
        }

        /// <summary>
        /// LittleEndian copies the stored order; BigEndian reverses it, e.g. 78 56 34 12 becomes 12
        /// 34 56 78.
        /// </summary>
        public override Byte[] GetBytes(Byte[] b, Int32 offset, Int32 size, Endian endian)
        {
            if(endian == Endian.LittleEndian)
            {
                Byte[] bytes = new Byte[4];
                bytes[0] = b[offset];
                bytes[1] = b[offset + 1];
                bytes[2] = b[offset + 2];
                bytes[3] = b[offset + 3];

                return bytes;
            }
            else
            {
                Byte[] bytes = new Byte[4];
                bytes[3] = b[offset];
                bytes[2] = b[offset + 1];
                bytes[1] = b[offset + 2];
                bytes[0] = b[offset + 3];

                return bytes;
            }
        }

        /// <summary>
        /// Inverse of GetBytes for the same Endian.
        /// </summary>
        public override void SetBytes(Byte[] b, Int32 offset, Int32 size, Byte[] bytes, Endian endian)
        {
            if(endian == Endian.LittleEndian)
            {

                b[offset] = bytes[0];
                b[offset + 1] = bytes[1];
                b[offset + 2] = bytes[2];
                b[offset + 3] = bytes[3];
            }
            else
            {
                b[offset] = bytes[3];
                b[offset + 1] = bytes[2];
                b[offset + 2] = bytes[1];
                b[offset + 3] = bytes[0];
            }
        }
    }
}
