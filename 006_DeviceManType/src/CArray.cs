/*
 * Describes a fixed-length run of identical elements of one child type, laid out back to back in a
 * byte buffer. Every operation walks the elements in index order, advancing a running offset by
 * the child's ByteCount and delegating each element to the child type, so nested arrays or
 * structures recurse. Text form is a brace-wrapped, comma-separated list; a path selects an
 * element with a ".[i]" segment; byte conversion assembles or splits the element bytes, passing
 * the caller's Endian to each child.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceMan.Type
{
    public class CArray : CUserType
    {
        /// <summary>
        /// Type of every element; all layout arithmetic here multiplies or steps by its ByteCount.
        /// </summary>
        CType _ChildrenType = null;
        Int32 _Size = 0;
        /// <summary>
        /// Holds the set passed to the second constructor; the first constructor leaves it null.
        /// </summary>
        public Iesi.Collections.ISet _Id;
        /// <summary>
        /// Example: a child of 4 bytes and n = 3 gives a byte count of 12 and the name "CArray(3)".
        /// </summary>
        public CArray(CType ct, Int32 n)
            : base()
        {
            SetByteCount(ct.ByteCount * n);
            SetTypeName(String.Format("CArray({0})", n));
            SetHasChildren(true);

            _ChildrenType = ct;
            _Size = n;
        }
        public CArray(CType ct, Int32 n, Iesi.Collections.ISet arrayChildren)
            : base()
        {
            SetByteCount(ct.ByteCount * n);
            SetTypeName(String.Format("CArray({0})", n));
            SetHasChildren(true);

            _ChildrenType = ct;
            _Size = n;
            _Id = arrayChildren;
        }
        public CType ChildrenType
        {
            get{return _ChildrenType;}
        }

        public Int32 Size
        {
            get{return _Size;}
        }

        /// <summary>
        /// Recomputed on each read from the element count and the child's current size, rather than
        /// returning the value stored by the constructor.
        /// </summary>
        public override Int32 ByteCount
        {
            get{return _Size * _ChildrenType.ByteCount;}
        }

        /// <summary>
        /// Each element is rendered by the child at offset + n with the remaining size, e.g. three
        /// Int32 elements give "{1,2,3}".
        /// </summary>
        public override String GetString(Byte[] b, Int32 offset, Int32 size)
        {
            // Returns "" when the buffer after offset is shorter than the whole array.
            if(b.Length - offset < ByteCount)
                return "";

            String s = "{";

            Int32 n = 0;
            for(Int32 i=0; i<_Size; i++)
            {
                s += _ChildrenType.GetString(b, offset+n, size-n);
                s += ",";
                n += _ChildrenType.ByteCount;
            }

            // Drops the trailing separator; with zero elements there is none, and the result is
            // "{}".
            if(s.EndsWith(","))
                s = s.Remove(s.Length-1, 1);

            s += "}";

            return s;
        }

        /// <summary>
        /// Splits s into top-level elements between its first '{' and last '}', then parses each
        /// trimmed element into consecutive child-sized slots.
        /// </summary>
        public override void ParseFromString(Byte[] b, Int32 offset, Int32 size, String s)
        {
            Int32 nLeft = s.IndexOf('{');
            Int32 nRight = s.LastIndexOf('}');

            if((nLeft==-1)||(nRight==-1))
                return;

            List<String> sl=new List<String>();

            // Commas count only at depth 1, so nested values stay whole: "{{1,2},{3,4}}" splits
            // into "{1,2}" and "{3,4}", each taken from just after the previous separator.
            Int32 nDepth = 0;
            for(Int32 i=nLeft; i<nRight+1; i++)
            {
                if(s[i]=='{')
                {
                    nDepth++;
                }
                else if((nDepth==1)&&(s[i]==','))
                {
                    sl.Add(s.Substring(nLeft+1, i-nLeft-1));
                    nLeft = i;
                }
                else if(s[i]=='}')
                {
                    nDepth--;

                    if(nDepth==0)
                    {
                        sl.Add(s.Substring(nLeft+1, i-nLeft-1));
                        nLeft = i;
                    }
                }
                else
                {

                }
            }

            // A wrong element count aborts before any element is written, so the buffer keeps its
            // old contents.
            if(sl.Count != _Size)
                return;

            Int32 n = 0;
            Int32 j = 0;
            while(j<_Size)
            {
                _ChildrenType.ParseFromString(b, offset+n, size, sl[j].Trim());
                n += _ChildrenType.ByteCount;
                j++;
            }
        }

        /// <summary>
        /// Resolves a path such as ".[2]" or ".[2].x" to the type at that element and adds the
        /// element's byte offset to nOffset. An empty path returns this; anything else that does
        /// not match an index returns null and leaves nOffset unchanged.
        /// </summary>
        public override CType ParseTypeFromPath(String path, ref Int32 nOffset)
        {
            if(path == "")
            {
                return this;
            }

            if(path.StartsWith("."))
            {
                Int32 n = path.Substring(1).IndexOf('.');

                String name = "";
                if(n == -1)
                {
                    name = path.Substring(1);
                }
                else
                {
                    name = path.Substring(1, n);
                }

                // nOffset2 steps one child size per index; with a 4-byte child and nOffset 10,
                // ".[2]" resolves with nOffset 18.
                Int32 nOffset2 = nOffset;
                Int32 i = 0;
                while(i<_Size)
                {
                    if(name.Equals(String.Format("[{0}]", i)))
                    {
                        // path.Substring(n+1) keeps the leading '.' of the next segment, because n
                        // was found in the path without its first character.
                        CType type = _ChildrenType.ParseTypeFromPath(n == -1 ? "" : path.Substring(n+1), ref nOffset2);
                        if(type != null)
                        {
                            nOffset = nOffset2;
                            return type;
                        }
                    }

                    nOffset2 += _ChildrenType.ByteCount;
                    i++;
                }
            }

            return null;
        }

        /// <summary>
        /// Concatenates each element's bytes, converted with endian by the child type, into one
        /// array of ByteCount bytes.
        /// </summary>
        public override Byte[] GetBytes(Byte[] b, Int32 offset, Int32 size, Endian endian)
        {
            Byte[] bytes = new Byte[ByteCount];
            Int32 n = 0;
            for(Int32 i=0; i<_Size; i++)
            {
                Byte[] b1 = _ChildrenType.GetBytes(b, offset+n, size, endian);
                System.Buffer.BlockCopy(b1, 0, bytes, n, b1.Length);

                n += b1.Length;
            }

            return bytes;
        }

        /// <summary>
        /// Cuts bytes into child-sized slices in order and lets the child write each slice into b
        /// at the matching offset; bytes must hold at least ByteCount bytes.
        /// </summary>
        public override void SetBytes(Byte[] b, Int32 offset, Int32 size, Byte[] bytes, Endian endian)
        {
            Int32 n = 0;
            for(Int32 i=0; i<_Size; i++)
            {
                Byte[] b1 = new Byte[_ChildrenType.ByteCount];
                System.Buffer.BlockCopy(bytes, n, b1, 0, b1.Length);

                _ChildrenType.SetBytes(b, offset+n, size, b1, endian);
                n += b1.Length;
            }
        }
    };
}
