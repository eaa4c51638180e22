/*
 * Handles a signed 32-bit integer stored in four buffer bytes: text conversion via BitConverter in
 * host byte order, and byte export or import that keeps or reverses the four bytes according to
 * Endian. The range limits are the full Int32 range.
 */
using System;
using System.Text;

namespace DeviceMan.Type
{
    public class CInt32 : CSystemType
    {
        public CInt32()
            : base()
        {
            SetByteCount(4);
            SetTypeName("Int32");

            SetHasRange(true);

            MinValue = Int32.MinValue;
            MaxValue = Int32.MaxValue;
        }

        /// <summary>
        /// Returns "" when fewer than four bytes remain after offset; otherwise the value is read
        /// in host byte order.
        /// </summary>
        public override String GetString(Byte[] b, Int32 offset, Int32 size)
        {
            if(b.Length - offset < ByteCount)
                return "";

            return BitConverter.ToInt32(b, offset).ToString();
        }

        /// <summary>
        /// Non-numeric or out-of-range text makes TryParse fail and leaves the buffer unchanged;
        /// "-1" stores FF FF FF FF.
        /// </summary>
        public override void ParseFromString(Byte[] b, Int32 offset, Int32 size, String s)
        {
            Int32 value = 0;
            if(Int32.TryParse(s, out value))
            {
                Byte[] bytes = BitConverter.GetBytes(value);
                System.Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
            }
        }

        /// <summary>
        /// BigEndian example: stored 78 56 34 12 is returned as 12 34 56 78.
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
        /// Reverses the same way as GetBytes, so the two round-trip for a given Endian.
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
