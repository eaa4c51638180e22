/*
 * Defines three more value types over CType's byte-array interface: a named enumeration of 1, 2 or
 * 4 bytes, a two-byte signed integer, and an opaque fixed-length byte block. Text conversion uses
 * BitConverter, which follows the host byte order. For the enumeration and the integer, GetBytes
 * and SetBytes treat the stored bytes as little-endian and reverse them for any other Endian
 * value. Every ParseFromString writes nothing when its input does not match or parse.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceMan.Type
{
    public class CEnum : CUserType
    {
        public class ItemPair
        {
            public string Name;
            public int Value;
            public ItemPair(string n, int val)
            {
                Name = n;
                Value = val;
            }
        }
        public enum Width
        {
            /// <summary>
            /// The member values are bit counts. ByteCount maps 8, 16 and 32 to 1, 2 and 4 bytes.
            /// </summary>
            Bit8 = 8,
            Bit16 = 16,
            Bit32 = 32
        }

        /// <summary>
        /// Zero is no Width member, so a constructor call with any other width leaves ByteCount
        /// returning 0.
        /// </summary>
        private Width _DataWidth = (Width)0;
        public CEnum(Width width)
        {
            if (width == Width.Bit8)
            {
                SetByteCount(1);
                SetTypeName("Enum(1)");
            }
            else if (width == Width.Bit16)
            {
                SetByteCount(2);
                SetTypeName("Enum(2)");
            }
            else if (width == Width.Bit32)
            {
                SetByteCount(4);
                SetTypeName("Enum(4)");
            }
            _DataWidth = width;
        }

        public Width DataWidth
        {
            get
            {
                return _DataWidth;
            }
        }

        private System.Collections.Generic.List<ItemPair> _Items = new System.Collections.Generic.List<ItemPair>();
        public System.Collections.Generic.List<ItemPair> Items
        {
            get
            {
                return _Items;
            }
        }

        /// <summary>
        /// Computed from the width rather than from the stored count, so the size always agrees
        /// with the width branches in the conversions.
        /// </summary>
        public override int ByteCount
        {
            get
            {
                if (_DataWidth == Width.Bit8)
                    return 1;
                if (_DataWidth == Width.Bit16)
                    return 2;
                if (_DataWidth == Width.Bit32)
                    return 4;
                return 0;
            }
        }

        public override string GetString(byte[] b, int offset, int size)
        {
            if (b.Length - offset < ByteCount)
                return "";

            int val = 0;
            // Bit8 reads unsigned while Bit16 and Bit32 read signed in host order, so the stored
            // bytes FF FF read as -1 for Bit16.
            if (_DataWidth == Width.Bit8)
                val = (int)b[offset];
            else if (_DataWidth == Width.Bit16)
                val = (int)BitConverter.ToInt16(b, offset);
            else if (_DataWidth == Width.Bit32)
                val = BitConverter.ToInt32(b, offset);

            // Linear search: the first item with the value wins, and a value with no item gives an
            // empty string.
            foreach (var i in _Items)
            {
                if (i.Value == val)
                {
                    return i.Name;
                }
            }
            return "";
        }

        public override void ParseFromString(byte[] b, int offset, int size, string s)
        {
            // Names are compared case-insensitively and the loop does not stop at a match, so if
            // two items share a name the last one is written. No match leaves the bytes as they
            // were.
            foreach (var i in _Items)
            {
                if (i.Name.Equals(s, StringComparison.OrdinalIgnoreCase))
                {
                    if (_DataWidth == Width.Bit8)
                    {
                        // The cast truncates: an item value of 300 is stored as 44 in an 8-bit
                        // enum.
                        b[offset] = (byte)i.Value;
                    }
                    else if (_DataWidth == Width.Bit16)
                    {
                        // BlockCopy moves exactly ByteCount bytes of the host-order value into
                        // place.
                        byte[] bytes = BitConverter.GetBytes((short)i.Value);
                        Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
                    }
                    else if (_DataWidth == Width.Bit32)
                    {
                        byte[] bytes = BitConverter.GetBytes(i.Value);
                        Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
                    }
                }
            }
        }

        public override byte[] GetBytes(byte[] b, int offset, int size, Endian endian)
        {
            // LittleEndian copies the stored bytes in order; any other value reverses them, so
            // stored 34 12 comes out as 12 34 for a 16-bit enum.
            if (endian == Endian.LittleEndian)
            {
                if (_DataWidth == Width.Bit8)
                {
                    byte[] bytes = new byte[1];
                    bytes[0] = b[offset];
                    return bytes;
                }
                else if (_DataWidth == Width.Bit16)
                {
                    byte[] bytes = new byte[2];
                    bytes[0] = b[offset + 0];
                    bytes[1] = b[offset + 1];
                    return bytes;
                }
                else if (_DataWidth == Width.Bit32)
                {
                    byte[] bytes = new byte[4];
                    bytes[0] = b[offset + 0];
                    bytes[1] = b[offset + 1];
                    bytes[2] = b[offset + 2];
                    bytes[3] = b[offset + 3];
                    return bytes;
                }
                // An unknown width returns an empty array.
                return new byte[0];
            }
            else
            {
                if (_DataWidth == Width.Bit8)
                {
                    byte[] bytes = new byte[1];
                    bytes[0] = b[offset];
                    return bytes;
                }
                else if (_DataWidth == Width.Bit16)
                {
                    byte[] bytes = new byte[2];
                    bytes[0] = b[offset + 1];
                    bytes[1] = b[offset + 0];
                    return bytes;
                }
                else if (_DataWidth == Width.Bit32)
                {
                    byte[] bytes = new byte[4];
                    bytes[0] = b[offset + 3];
                    bytes[1] = b[offset + 2];
                    bytes[2] = b[offset + 1];
                    bytes[3] = b[offset + 0];
                    return bytes;
                }
                return new byte[0];
            }
        }

        public override void SetBytes(byte[] b, int offset, int size, byte[] bytes, Endian endian)
        {
            // Mirror of GetBytes: incoming bytes in the given order are stored little-endian.
            // bytes needs ByteCount entries, or the indexing throws.
            if (endian == Endian.LittleEndian)
            {
                if (_DataWidth == Width.Bit8)
                {
                    b[offset] = bytes[0];
                }
                else if (_DataWidth == Width.Bit16)
                {
                    b[offset + 0] = bytes[0];
                    b[offset + 1] = bytes[1];
                }
                else if (_DataWidth == Width.Bit32)
                {
                    b[offset + 0] = bytes[0];
                    b[offset + 1] = bytes[1];
                    b[offset + 2] = bytes[2];
                    b[offset + 3] = bytes[3];
                }
            }
            else
            {
                if (_DataWidth == Width.Bit8)
                {
                    b[offset] = bytes[0];
                }
                else if (_DataWidth == Width.Bit16)
                {
                    b[offset + 0] = bytes[1];
                    b[offset + 1] = bytes[0];
                }
                else if (_DataWidth == Width.Bit32)
                {
                    b[offset + 0] = bytes[3];
                    b[offset + 1] = bytes[2];
                    b[offset + 2] = bytes[1];
                    b[offset + 3] = bytes[0];
                }
            }
        }
    }

    public class CInt16 : CSystemType
    {
        /// <summary>
        /// Signed two-byte integer, with its range set to match Int16.
        /// </summary>
        public CInt16()
        {
            SetByteCount(2);
            SetTypeName("Int16");
            SetHasRange(true);
            MinValue = -32768;
            MaxValue = 32767;
        }

        public override string GetString(byte[] b, int offset, int size)
        {
            // Needs two bytes after offset; otherwise it returns an empty string.
            if (b.Length - offset < ByteCount)
                return "";
            return BitConverter.ToInt16(b, offset).ToString();
        }

        public override void ParseFromString(byte[] b, int offset, int size, string s)
        {
            Int16 value = 0;
            // Text outside the Int16 range, such as 40000, fails to parse and leaves the bytes
            // unchanged.
            if (Int16.TryParse(s, out value))
            {
                byte[] bytes = BitConverter.GetBytes(value);
                Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
            }
        }

        public override byte[] GetBytes(byte[] b, int offset, int size, Endian endian)
        {
            // Example: 0x1234 stored as 34 12 is returned as 34 12 for LittleEndian and as 12 34
            // otherwise.
            if (endian == Endian.LittleEndian)
            {
                byte[] bytes = new byte[2];
                bytes[0] = b[offset + 0];
                bytes[1] = b[offset + 1];
                return bytes;
            }
            else
            {
                byte[] bytes = new byte[2];
                bytes[0] = b[offset + 1];
                bytes[1] = b[offset + 0];
                return bytes;
            }
        }

        public override void SetBytes(byte[] b, int offset, int size, byte[] bytes, Endian endian)
        {
            if (endian == Endian.LittleEndian)
            {
                b[offset + 0] = bytes[0];
                b[offset + 1] = bytes[1];
            }
            else
            {
                b[offset + 0] = bytes[1];
                b[offset + 1] = bytes[0];
            }
        }
    }

    /// <summary>
    /// Opaque block of a fixed number of bytes that is moved only as raw bytes.
    /// </summary>
    public class CHex : CUserType
    {
        /// <summary>
        /// This form leaves ByteCount 0, so its copies move nothing.
        /// </summary>
        public CHex()
        {
        }

        public CHex(int len)
        {
            SetByteCount(len);
            // Example: a len of 6 gives the TypeName Hex(6).
            SetTypeName(string.Format("Hex({0})", len));
        }

        public override string GetString(byte[] b, int offset, int size)
        {
            // Returns the literal text Hex, and ParseFromString ignores its input, so the content
            // can only be read or changed through GetBytes and SetBytes.
            return "Hex";
        }

        public override void ParseFromString(byte[] b, int offset, int size, string s)
        {
        }

        public override byte[] GetBytes(byte[] b, int offset, int size, Endian endian)
        {
            byte[] bytes = new byte[ByteCount];
            // Copies ByteCount bytes in stored order whatever the endian. BlockCopy throws if
            // fewer bytes remain after offset.
            Buffer.BlockCopy(b, offset, bytes, 0, ByteCount);
            return bytes;
        }

        public override void SetBytes(byte[] b, int offset, int size, byte[] bytes, Endian endian)
        {
            // bytes must hold at least ByteCount entries; otherwise BlockCopy throws before
            // writing anything.
            Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
        }
    }
}
