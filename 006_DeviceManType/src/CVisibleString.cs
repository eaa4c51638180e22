/*
 * Stores text in a fixed number of bytes using Encoding.Default: parsing truncates or zero-pads to
 * ByteCount, and rendering decodes the whole field and trims padding and delimiter characters from
 * its ends. Byte export and import are raw copies that ignore Endian.
 */
using System;
using System.Text;

namespace DeviceMan.Type
{
    public class CVisibleString : CUserType
    {
        public CVisibleString()
            : base()
        {

        }

        /// <summary>
        /// len is both the byte count and part of the name, e.g. 8 gives "VisibleString(8)".
        /// </summary>
        public CVisibleString(Int32 len)
            : base()
        {
            SetByteCount(len);
            SetTypeName(String.Format("VisibleString({0})", len));
        }

        public override String GetString(Byte[] b, Int32 offset, Int32 size)
        {
            if(b.Length - offset < ByteCount)
            {
                return "";
            }

            // Trims from both ends the NUL padding written by ParseFromString, CR and LF, and the
            // comma and brace characters that CArray and CStructure parsing treat as separators.
            return Encoding.Default.GetString(b, offset, ByteCount).Trim(new Char[]{(Char)0,//null for utf8 \0
                (Char)13,//回车 \r
                (Char)10,//换行 \n
                (Char)44,//,
                (Char)123,//{
                (Char)125//}
            });
        }

        /// <summary>
        /// Example with ByteCount 5 and single-byte characters: "ab" writes 61 62 00 00 00, and
        /// "abcdefg" writes only "abcde"; a character that encodes to several bytes may be cut
        /// mid-sequence.
        /// </summary>
        public override void ParseFromString(Byte[] b, Int32 offset, Int32 size, String s)
        {
            Byte[] bytes = Encoding.Default.GetBytes(s);
            Int32 n = 0;
            while(n < ByteCount)
            {
                if(n < bytes.Length)
                {
                    b[offset + n] = bytes[n];
                }
                else
                {
                    b[offset + n] = (Byte)0;//null for utf8 \0
                }

                n++;
            }
        }

        /// <summary>
        /// Copies the ByteCount raw bytes; text has no byte order to apply.
        /// </summary>
        public override Byte[] GetBytes(Byte[] b, Int32 offset, Int32 size, Endian endian)
        {
            Byte[] bytes = new Byte[ByteCount];
            System.Buffer.BlockCopy(b, offset, bytes, 0, ByteCount);

            return bytes;
        }

        public override void SetBytes(Byte[] b, Int32 offset, Int32 size, Byte[] bytes, Endian endian)
        {
            System.Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
        }
    }
}
