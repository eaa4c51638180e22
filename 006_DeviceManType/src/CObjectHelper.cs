/*
 * Static entry points that forward to a CObject: creation and disposal, byte export and import,
 * text rendering and parsing, and path-to-type lookup. Each shorter overload supplies an empty
 * path string, which ParseTypeFromPath in the type classes resolves to the type itself.
 */
using System;
using System.Text;

namespace DeviceMan.Type
{
    public sealed class CObjectHelper
    {
        private const String FILE_NAME="Cobj.txt";
        public static CObject CreateInstance(CType type, String name)
        {
            return new CObject(type, name);
        }

        /// <summary>
        /// Disposes obj and does nothing else.
        /// </summary>
        public static void FreeInstance(CObject obj)
        {
            obj.Dispose();
        }

        /// <summary>
        /// The log text is built before forwarding, but WriteFile discards it; the result comes
        /// only from obj.GetBytes.
        /// </summary>
        public static Byte[] GetBytes(CObject obj, String s, Endian endian, CObject.ValueState state)
        {
            WriteFile("---------GetBytes---------\r\n"+obj.Name.ToString()+"_"+s);
            return obj.GetBytes(s, endian, state);
        }

        public static Byte[] GetBytes(CObject obj, Endian endian, CObject.ValueState state)
        {
            return GetBytes(obj, "", endian, state);
        }

        /// <summary>
        /// Empty body: calls here have no effect beyond evaluating their argument.
        /// </summary>
        public static void WriteFile(String str)
        {
        }
        public static void SetBytes(CObject obj, String s, Byte[] bytes, Endian endian, CObject.ValueState state)
        {
            obj.SetBytes(s, bytes, endian, state);
        }

        /// <summary>
        /// The parameter order differs from the path overload: endian comes before bytes.
        /// </summary>
        public static void SetBytes(CObject obj, Endian endian, Byte[] bytes, CObject.ValueState state)
        {
            SetBytes(obj, "", bytes, endian, state);
        }

        public static String GetString(CObject obj, String path, CObject.ValueState state)
        {
            return obj.GetString(path, state);
        }

        public static String GetString(CObject obj, CObject.ValueState state)
        {
            return GetString(obj, "", state);
        }

        public static void ParseFromString(CObject obj, String path, String text, CObject.ValueState state)
        {
            obj.ParseFromString(path, text, state);
        }

        public static void ParseFromString(CObject obj, String text, CObject.ValueState state)
        {
            ParseFromString(obj, "", text, state);
        }

        /// <summary>
        /// Resolves against obj's type rather than the object; nOffset is passed through to the
        /// type's ParseTypeFromPath, which in CArray and CStructure adds the member's byte offset
        /// on success.
        /// </summary>
        public static CType ParseTypeFromPath(CObject obj, String path, ref Int32 nOffset)
        {
            return obj.GetCType().ParseTypeFromPath(path, ref nOffset);
        }
    };
}
