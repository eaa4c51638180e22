/*
 * Maps a 4-byte single-precision value in a buffer to and from text and to and from an ordered
 * byte sequence. Text conversion goes through BitConverter and so uses the host byte order;
 * GetBytes and SetBytes instead keep or reverse the four bytes according to the Endian argument,
 * and are inverses of each other for the same Endian.
 */
using System;
using System.Text;

namespace DeviceMan.Type
{
    public class CFloat : CSystemType
    {
        public CFloat()
            : base()
        {
            SetByteCount(4);
            SetTypeName("Float");

            // The range flag is on, but both limits are set to 0 here.
            SetHasRange(true);

            MinValue = 0;
            MaxValue = 0;
        }

        /// <summary>
        /// Returns "" when fewer than four bytes remain after offset.
        /// </summary>
        public override String GetString(Byte[] b, Int32 offset, Int32 size)
        {
            if(b.Length - offset < ByteCount)
                return "";

            return BitConverter.ToSingle(b, offset).ToString();
        }

        /// <summary>
        /// float.TryParse uses the current culture; on failure the buffer is left as it was.
        /// </summary>
        public override void ParseFromString(Byte[] b, Int32 offset, Int32 size, String s)
        {
            float value = 0;
            if(float.TryParse(s, out value))
            {
                Byte[] bytes = BitConverter.GetBytes(value);
                System.Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
            }
        }

        /// <summary>
        /// LittleEndian copies the bytes as stored; BigEndian reverses them. Example: stored 01 02
        /// 03 04 read as BigEndian returns 04 03 02 01.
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
        /// Mirror of GetBytes: BigEndian writes bytes[3] first, so SetBytes then GetBytes with the
        /// same Endian returns the original array.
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
