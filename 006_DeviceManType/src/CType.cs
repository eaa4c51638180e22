/*
 * Defines the type descriptors that lay out a device value inside a byte array and convert it.
 * CType carries a name, a byte size, flags and an optional integer range. Its virtual methods turn
 * the bytes at an offset into text and back, copy them out or in with a chosen byte order, and
 * resolve a member path; the base versions do nothing, return empty results, or accept only an
 * empty path. CSystemType and CUserType only set IsAbstract to false or true. Concrete types fill
 * in size, name and range in their constructors and override the conversions.
 */
using System;

namespace DeviceMan.Type
{
    public abstract class CType
    {
        private string _TypeName;
        private int _ByteCount;
        private bool _isAbstract;
        private bool _hasChildren;

        /// <summary>
        /// Unbounded by default: HasRange is false and the limits span the full int range until a
        /// subtype narrows them.
        /// </summary>
        private bool _hasRange = false;
        private int _MinValue = int.MinValue;
        private int _MaxValue = int.MaxValue;

        public CType()
        {
        }

        public virtual string TypeName
        {
            get
            {
                return _TypeName;
            }
        }

        /// <summary>
        /// Name and size have protected setters, so only a subtype can set them. Until one does,
        /// TypeName is null and ByteCount is 0.
        /// </summary>
        protected void SetTypeName(string typeName)
        {
            _TypeName = typeName;
        }

        /// <summary>
        /// Virtual so a subtype can compute the size instead of storing it, as CEnum does from its
        /// width.
        /// </summary>
        public virtual int ByteCount
        {
            get
            {
                return _ByteCount;
            }
        }

        protected void SetByteCount(int byteCount)
        {
            _ByteCount = byteCount;
        }

        public virtual bool IsAbstract
        {
            get
            {
                return _isAbstract;
            }
        }

        protected void SetIsAbstract(bool isAbstract)
        {
            _isAbstract = isAbstract;
        }

        public virtual bool hasChildren
        {
            get
            {
                return _hasChildren;
            }
        }

        protected void SetHasChildren(bool hasChildren)
        {
            _hasChildren = hasChildren;
        }

        /// <summary>
        /// Base conversions yield nothing: GetString gives an empty string, ParseFromString and
        /// SetBytes change no bytes, and GetBytes returns an empty array.
        /// </summary>
        public virtual string GetString(byte[] b, int offset, int size)
        {
            return "";
        }

        public virtual void ParseFromString(byte[] b, int offset, int size, string s)
        {
        }

        /// <summary>
        /// The empty path means the whole value and returns this, leaving nOffset as passed. Any
        /// other path returns null, which CObject's accessors treat as not found.
        /// </summary>
        public virtual CType ParseTypeFromPath(string path, ref int nOffset)
        {
            if (path == "")
            {
                return this;
            }
            return null;
        }

        public virtual byte[] GetBytes(byte[] b, int offset, int size, Endian endian)
        {
            return new byte[0];
        }

        public virtual void SetBytes(byte[] b, int offset, int size, byte[] bytes, Endian endian)
        {
        }

        public bool HasRange
        {
            get
            {
                return _hasRange;
            }
        }

        protected void SetHasRange(bool hasRange)
        {
            _hasRange = hasRange;
        }

        /// <summary>
        /// The limits are only stored; the conversions in these classes do not check values against
        /// them.
        /// </summary>
        public int MinValue { get { return _MinValue; } set { _MinValue = value; } }
        public int MaxValue { get { return _MaxValue; } set { _MaxValue = value; } }
    }

    public abstract class CSystemType: CType
    {
        public CSystemType()
        {
            SetIsAbstract(false);
        }
    }

    public class CByte: CSystemType
    {
        public CByte()
        {
            SetByteCount(1);
            SetTypeName("Byte");
            SetHasRange(true);
            MinValue = 0;
            MaxValue = 255;
        }

        public override string GetString(byte[] b, int offset, int size)
        {
            // Returns an empty string when no byte remains at offset, for example offset 4 in a
            // 4-byte array.
            if (b.Length - offset < ByteCount)
                return "";
            return b[offset].ToString();
        }

        public override void ParseFromString(byte[] b, int offset, int size, string s)
        {
            byte byte_val = 0;
            // Text outside 0..255, such as 256, fails TryParse and leaves the byte as it was.
            if (byte.TryParse(s, out byte_val))
            {
                b[offset] = byte_val;
            }
        }

        public override byte[] GetBytes(byte[] b, int offset, int size, Endian endian)
        {
            // A single byte, so endian has no effect.
            byte[] bytes = new byte[1];
            bytes[0] = b[offset];
            return bytes;
        }

        public override void SetBytes(byte[] b, int offset, int size, byte[] bytes, Endian endian)
        {
            b[offset] = bytes[0];
        }
    }

    public abstract class CUserType: CType
    {
        public CUserType()
        {
            SetIsAbstract(true);
        }
    }

    /// <summary>
    /// Bit-field type that gives each bit of its bytes a true name and a false name. Items is
    /// indexed as byte * 8 + bit, from bit 0 upward, so the conversions read ByteCount * 8 entries.
    /// </summary>
    public class CSmartBit : CUserType
    {
        public class ItemPair
        {
            public string TrueName;
            public string FalseName;

            public ItemPair(string t, string f)
            {
                TrueName = t;
                FalseName = f;
            }
        }

        private System.Collections.Generic.List<ItemPair> _Items = new System.Collections.Generic.List<ItemPair>();

        /// <summary>
        /// Leaves ByteCount at 0 and TypeName null, so GetString returns [].
        /// </summary>
        public CSmartBit()
        {
        }

        /// <summary>
        /// The width only picks size and name and is not stored. Any other value leaves ByteCount 0
        /// and TypeName null.
        /// </summary>
        public CSmartBit(CEnum.Width width)
        {
            if (width == CEnum.Width.Bit8)
            {
                SetByteCount(1);
                SetTypeName("SmartBit(1)");
            }
            else if (width == CEnum.Width.Bit16)
            {
                SetByteCount(2);
                SetTypeName("SmartBit(2)");
            }
            else if (width == CEnum.Width.Bit32)
            {
                SetByteCount(4);
                SetTypeName("SmartBit(4)");
            }
        }

        public System.Collections.Generic.List<ItemPair> Items
        {
            get
            {
                return _Items;
            }
        }

        public override string GetString(byte[] b, int offset, int size)
        {
            string str = "[";
            // Example: a single byte 0x05 has bits 0 and 2 set, so items 0 and 2 contribute their
            // TrueName and the other six their FalseName, all joined by '|' inside brackets.
            for (int i = 0; i < ByteCount; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    if ((b[offset + i] & (1 << j)) != 0)
                    {
                        str += _Items[i * 8 + j].TrueName;
                        str += "|";
                    }
                    else
                    {
                        str += _Items[i * 8 + j].FalseName;
                        str += "|";
                    }
                }
            }
            // Drops the separator after the last name.
            if (str.EndsWith("|"))
                str = str.Remove(str.Length - 1, 1);

            str += "]";
            return str;
        }

        public override void ParseFromString(byte[] b, int offset, int size, string s)
        {
            // Splits on '|' only at bracket depth 1, so a name may itself contain a bracketed
            // "[a|b]" part. Without a '[' the loop never runs.
            int index = s.IndexOf('[');
            // Example: "[On|Off]" splits at the '|' at depth 1 into "On", then at the final ']'
            // (depth back to 0) into "Off". In "[a[x|y]|b]" the inner '|' is at depth 2 and is
            // skipped, giving "a[x|y]" and "b".
            int lindex = s.LastIndexOf(']');
            var Names = new System.Collections.Generic.List<string>();
            int nDepth = 0;
            for (int i = index; index >= 0 && i < lindex + 1; i++)
            {
                if (s[i] == '[')
                {
                    nDepth++;
                }
                else if (nDepth == 1 && s[i] == '|')
                {
                    Names.Add(s.Substring(index + 1, i - index - 1));
                    index = i;
                }
                else if (s[i] == ']')
                {
                    nDepth--;
                    if (nDepth == 0)
                    {
                        Names.Add(s.Substring(index + 1, i - index - 1));
                        index = i;
                    }
                }
            }

            // If the name count differs from Items, the bytes are left untouched. Otherwise every
            // byte is cleared and rebuilt.
            if (Names.Count != _Items.Count)
                return;

            for (int i = 0; i < ByteCount; i++)
            {
                b[offset + i] = 0;
                for (int j = 0; j < 8; j++)
                {
                    // A case-insensitive match on TrueName sets the bit. A FalseName match or any
                    // other text leaves it cleared, so an unknown name counts as false.
                    if (Names[i * 8 + j].Equals(_Items[i * 8 + j].TrueName, StringComparison.OrdinalIgnoreCase))
                    {
                        b[offset + i] |= (byte)(1 << j);
                    }
                    else if (Names[i * 8 + j].Equals(_Items[i * 8 + j].FalseName, StringComparison.OrdinalIgnoreCase))
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Raw copy of ByteCount bytes; endian is ignored, so the stored bit layout is returned as
        /// is.
        /// </summary>
        public override byte[] GetBytes(byte[] b, int offset, int size, Endian endian)
        {
            byte[] bytes = new byte[ByteCount];

            System.Buffer.BlockCopy(b, offset, bytes, 0, ByteCount);

            return bytes;
        }

        public override void SetBytes(byte[] b, int offset, int size, byte[] bytes, Endian endian)
        {
            System.Buffer.BlockCopy(bytes, 0, b, offset, ByteCount);
        }
    }
}
