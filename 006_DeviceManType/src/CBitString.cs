/*
 * Shows a 1-, 2- or 4-byte field as a string of '0' and '1' characters, one per bit, and parses
 * such a string back. Bits are listed byte by byte, least significant bit first within each byte.
 * Byte conversion copies the raw bytes and ignores the Endian argument.
 */
using System;

namespace DeviceMan.Type
{
    public class CBitString : CUserType
    {
        public CBitString()
            : base()
        {

        }

        /// <summary>
        /// Only Bit8, Bit16 and Bit32 set a byte count and name; any other width leaves both as the
        /// base constructor set them.
        /// </summary>
        public CBitString(CEnum.Width width)
        {
            if(width == CEnum.Width.Bit8)
            {
                SetByteCount(1);
                SetTypeName("BitString(1)");
            }
            else if(width == CEnum.Width.Bit16)
            {
                SetByteCount(2);
                SetTypeName("BitString(2)");
            }
            else if(width == CEnum.Width.Bit32)
            {
                SetByteCount(4);
                SetTypeName("BitString(4)");
            }
        }

        /// <summary>
        /// Example: a single byte 0x05 (bits 0 and 2 set) yields "10100000". There is no
        /// short-buffer check here, so b must hold ByteCount bytes from offset.
        /// </summary>
        public override String GetString(Byte[] b, Int32 offset, Int32 size)
        {
            String s = "";

            for(Int32 i=0; i<ByteCount; i++)
            {
                for(Int32 j=0; j<8; j++)
                {

                    if((b[offset+i]&(1<<j))!=0)
                    {
                        s += "1";
                    }
                    else
                    {
                        s += "0";
                    }
                }
            }

            return s;
        }

        /// <summary>
        /// Inverse of GetString: character i*8+j sets bit j of byte i when it is '1', any other
        /// character leaves it clear. Each byte is zeroed first, and s must have at least
        /// ByteCount*8 characters.
        /// </summary>
        public override void ParseFromString(Byte[] b, Int32 offset, Int32 size, String s)
        {
            Char[] cs = s.ToCharArray();

            for(Int32 i=0; i<ByteCount; i++)
            {
                b[offset+i] = 0;
                for(Int32 j=0; j<8; j++)
                {
                    if(cs[i * 8 + j] == '1')
                    {
                        b[offset + i] |= (Byte)(1<<j);
                    }
                }
            }
        }

        /// <summary>
        /// Raw copy in buffer order; endian is not consulted, so bit strings are never
        /// byte-swapped.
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
