/*
 * Describes a record of named fields stored back to back in a byte buffer, in the order of the
 * Properties list. ByteCount and every conversion walk that list, advancing a running offset by
 * each field type's ByteCount and delegating to the field type, so nested structures and arrays
 * recurse. Text form is a brace-wrapped, comma-separated list of field values without names; a
 * path selects a field with a ".Name" segment. WriteFile has an empty body, so the log strings
 * only cost their evaluation.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceMan.Type
{
    public class CStructure : CUserType
    {
        /// <summary>
        /// One field of the structure: its name, its type and per-field settings that the
        /// conversions here never read; only Name and Type affect layout and parsing.
        /// </summary>
        public class PropertyPair
        {
            public String Name;
            public CType Type;

            public Int32 ReadAccessLevel;//read access limit
            public Int32 WriteAccessLevel;//write access limit
            public String Description;//description 
            public Int32 MinNum;//low min num in user page
            public Int32 MaxNum;//high max num in user page
            public String Expr;//0.1 * x
            public Guid Id;
            public PropertyPair(String n, CType t)
            {
                Name = n;
                Type = t;
            }

            public PropertyPair(String n, CType t,
                Int32 ral,
                Int32 wal,
                String d,
                Int32 min,
                Int32 max,
                String expr,
                Guid id)
            {
                Name = n;
                Type = t;

                ReadAccessLevel = ral;
                WriteAccessLevel = wal;

                Description = d;

                MinNum = min;
                MaxNum = max;

                Expr = expr;
                Id = id;
            }
        };
        private const String FILE_NAME="CStruct.txt";
        /// <summary>
        /// Order in this list is the byte layout order; fields are added through Properties, and
        /// ByteCount reflects changes at once because it is recomputed.
        /// </summary>
        private List<PropertyPair> _Properties=new List<PropertyPair>();

        public CStructure()
            : base()
        {
            SetHasChildren(true);
        }

        public List<PropertyPair> Properties
        {
            get{return _Properties;}
        }

        /// <summary>
        /// Example: fields A:UInt16 and B:Int32 give 2 + 4 = 6; an empty structure gives 0.
        /// </summary>
        public override Int32 ByteCount
        {
            get
            {
                Int32 nCount = 0;
                foreach(PropertyPair p in _Properties)
                {
                    nCount += p.Type.ByteCount;
                }

                return nCount;
            }
        }

        /// <summary>
        /// Example: three fields yield "CStructure(3)".
        /// </summary>
        public override String TypeName
        {
            get
            {
                WriteFile("---------TypeName---------\r\n"+_Properties.Count.ToString());
                return String.Format("CStructure({0})", _Properties.Count);
            }
        }

        /// <summary>
        /// Returns "" when the buffer after offset is shorter than the whole structure. Fields
        /// render in list order, e.g. "{7,-1}" for A = 7, B = -1; with no fields the result is
        /// "{}".
        /// </summary>
        public override String GetString(Byte[] b, Int32 offset, Int32 size)
        {
            if(b.Length - offset < ByteCount)
                return "";

            String s = "{";

            Int32 n = 0;
            foreach(PropertyPair p in _Properties)
            {
                s += p.Type.GetString(b, offset+n, size-n);
                s += ",";
                n += p.Type.ByteCount;
                WriteFile("---------Foreach---------\r\n"+offset.ToString()+"_"+size.ToString()+"_"+p.Name.ToString()+"_"+s);
            }

            if(s.EndsWith(","))
                s = s.Remove(s.Length-1, 1);

            s += "}";

            WriteFile("---------Foreach---------\r\n"+s);
            return s;
        }
        public static void WriteFile(String str)
        {
        }
        /// <summary>
        /// Splits s into top-level elements between its first '{' and last '}', then hands each
        /// trimmed element to the matching field type at its offset.
        /// </summary>
        public override void ParseFromString(Byte[] b, Int32 offset, Int32 size, String s)
        {
            WriteFile("---------ParseFromString---------\r\n"+offset.ToString()+"_"+s);
            Int32 nLeft = s.IndexOf('{');
            Int32 nRight = s.LastIndexOf('}');

            if((nLeft==-1)||(nRight==-1))
                return;

            List<String> sl=new List<String>();

            // Commas count only at depth 1, so nested values stay whole: "{1,{2,3},4}" splits into
            // "1", "{2,3}" and "4", each taken from just after the previous separator.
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

            // A count mismatch aborts before anything is written, so a partly matching string
            // changes no field.
            if(sl.Count != _Properties.Count)
                return;

            Int32 n = 0;
            Int32 j = 0;
            foreach(PropertyPair p in _Properties)
            {
                // size is passed unchanged to every field, unlike GetString, which passes size
                // minus the running offset.
                p.Type.ParseFromString(b, offset+n, size, sl[j++].Trim());
                n += p.Type.ByteCount;
            }
        }

        /// <summary>
        /// Resolves a dotted path such as ".B" or ".B.[2]" to the type at that position and adds
        /// the member's byte offset to nOffset. An empty path returns this; a path not starting
        /// with '.' or naming no field returns null and leaves nOffset unchanged.
        /// </summary>
        public override CType ParseTypeFromPath(String path, ref Int32 nOffset)
        {
            if(path == "")
            {
                WriteFile("---------ParseTypeFromPath（path）---------\r\n" + nOffset.ToString()+"_"+path);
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

                // nOffset2 accumulates the sizes of the fields passed so far; with A:UInt16,
                // B:Int32 and nOffset 0, ".B" returns the Int32 type and sets nOffset to 2.
                Int32 nOffset2 = nOffset;
                foreach(PropertyPair p in _Properties)
                {
                    if(name.Equals(p.Name))
                    {
                        // path.Substring(n+1) keeps the leading '.' of the next segment, because n
                        // was found in the path without its first character; ".B.[2]" passes
                        // ".[2]" on.
                        CType type = p.Type.ParseTypeFromPath(n == -1 ? "" : path.Substring(n+1), ref nOffset2);
                        if(type != null)
                        {
                            WriteFile("---------ParseTypeFromPath（Foreache）---------\r\n" + nOffset2.ToString()+"_"+type.TypeName.ToString()+"_"+type.ByteCount.ToString()+"_"+p.Name.ToString()+"_"+p.Type.ByteCount.ToString());
							nOffset = nOffset2;
							return type;
                        }
                    }
					
					nOffset2 += p.Type.ByteCount;
                }
            }

            return null;
        }

        /// <summary>
        /// Concatenates each field's bytes, converted with endian by the field type, into one array
        /// of ByteCount bytes.
        /// </summary>
        public override Byte[] GetBytes(Byte[] b, Int32 offset, Int32 size, Endian endian)
        {
            Byte[] bytes = new Byte[ByteCount];
            Int32 n = 0;
            foreach(PropertyPair p in _Properties)
            {
                Byte[] b1 = p.Type.GetBytes(b, offset+n, size, endian);
                System.Buffer.BlockCopy(b1, 0, bytes, n, b1.Length);
                // Although WriteFile discards it, this text is still built and reads b[offset + n]
                // and b[n].
                WriteFile("---------<< GetBytes >>---------" + "\r\n" + p.Name + "_" + p.Type.ByteCount.ToString() + "_" + b[offset + n].ToString() + "_" + b[n].ToString() + "_" + b[offset].ToString() + "_" + n.ToString() + "_" + bytes.Length.ToString() + "_" + offset.ToString() + "_" + size.ToString());
                n += b1.Length;
            }

            return bytes;
        }

        /// <summary>
        /// Cuts bytes into consecutive slices of each field's ByteCount and lets the field type
        /// write its slice into b at the matching offset; bytes must hold at least ByteCount bytes.
        /// </summary>
        public override void SetBytes(Byte[] b, Int32 offset, Int32 size, Byte[] bytes, Endian endian)
        {
            Int32 n = 0;
            foreach(PropertyPair p in _Properties)
            {
                Byte[] b1 = new Byte[p.Type.ByteCount];
                System.Buffer.BlockCopy(bytes, n, b1, 0, b1.Length);

                p.Type.SetBytes(b, offset+n, size, b1, endian);
                WriteFile("==================== SetBytes ====================" + "\r\n" + p.Name + "_" + p.Type.ByteCount.ToString() + "_" + b[offset + n].ToString() + "_" + b[n].ToString() + "_" + b[offset].ToString() + "_" + n.ToString() + "_" + b1.Length.ToString() + "_" + offset.ToString() + "_" + size.ToString());
                n += b1.Length;
            }
        }
    };
}
