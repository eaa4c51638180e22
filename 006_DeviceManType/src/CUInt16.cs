/*
 * Handles an unsigned 16-bit value in two buffer bytes: text conversion through BitConverter in
 * host byte order, and two-byte export or import that keeps or swaps the pair according to Endian.
 * The range is 0 to 65535.
 */
using System;
using System.Text;

namespace DeviceMan.Type
{
    public class CUInt16 : CSystemType
    {
        public CUInt16()
            : base()
        {
            SetByteCount(2);
            SetTypeName("UInt16");

            SetHasRange(true);

            MinValue = UInt16.MinValue;
            MaxValue = UInt16.MaxValue;
        }

        public override String GetString(Byte[] b, Int32 offset, Int32 size)
        {
            if(b.Length - offset < ByteCount)
                return "";

            // Returns "" when fewer than two bytes remain after offset.
            return BitConverter.ToUInt16(b, offset).ToString();
        }

        /// <summary>
        /// Text that is negative, above 65535 or not a number fails TryParse and leaves the buffer
        /// unchanged.
        /// </summary>
        public override void ParseFromString(Byte[] b, Int32 offset, Int32 size, String s)
        {
            UInt16 value = 0;
            if(UInt16.TryParse(s, out value))
            {
                Byte[] bytes = BitConverter.GetBytes(value);
                System.Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
            }
        }

        /// <summary>
        /// BigEndian example: stored 34 12 is returned as 12 34.
        /// </summary>
        public override Byte[] GetBytes(Byte[] b, Int32 offset, Int32 size, Endian endian)
        {
            if(endian == Endian.LittleEndian)
            {
                Byte[] bytes = new Byte[2];
                bytes[0] = b[offset];
                bytes[1] = b[offset + 1];
                return bytes;
            }
            else
            {
                Byte[] bytes = new Byte[2];
                bytes[0] = b[offset + 1];
                bytes[1] = b[offset];
                return bytes;
            }
        }

        /// <summary>
        /// Swaps the same way as GetBytes, so the two round-trip for a given Endian.
        /// </summary>
        public override void SetBytes(Byte[] b, Int32 offset, Int32 size, Byte[] bytes, Endian endian)
        {
            if(endian == Endian.LittleEndian)
            {
                b[offset] = bytes[0];
                b[offset + 1] = bytes[1];
            }
            else
            {
                b[offset] = bytes[1];
                b[offset + 1] = bytes[0];
            }
        }
    }
}
