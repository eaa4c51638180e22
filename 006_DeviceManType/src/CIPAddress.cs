/*
 * Treats four buffer bytes as an IPv4 address, converting to and from dotted text with
 * System.Net.IPAddress, and exposes the bytes kept or reversed according to the Endian argument.
 */
using System;

using System.Net;

namespace DeviceMan.Type
{
    public class CIPAddress : CSystemType
    {
        public CIPAddress()
            : base()
        {
            SetByteCount(4);
            SetTypeName("IPAddress");
        }

        /// <summary>
        /// BitConverter reads the four bytes in host order and IPAddress(Int64) writes them out low
        /// byte first, so on a little-endian host the byte at offset becomes the first dotted
        /// field. Returns "" when fewer than four bytes remain.
        /// </summary>
        public override String GetString(Byte[] b, Int32 offset, Int32 size)
        {
            if(b.Length - offset < ByteCount)
                return "";

            Int64 n = BitConverter.ToUInt32(b, offset);
            return new IPAddress(n).ToString();
        }

        /// <summary>
        /// GetAddressBytes returns the first dotted field first, matching what GetString reads;
        /// only ByteCount bytes are copied. Unparseable text leaves the buffer unchanged.
        /// </summary>
        public override void ParseFromString(Byte[] b, Int32 offset, Int32 size, String s)
        {
            IPAddress value = IPAddress.Any;
            if(IPAddress.TryParse(s, out value))
            {
                Byte[] bytes = value.GetAddressBytes();
                System.Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
            }
        }

        /// <summary>
        /// BigEndian reverses the four bytes; LittleEndian copies them as stored.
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
    };
}
