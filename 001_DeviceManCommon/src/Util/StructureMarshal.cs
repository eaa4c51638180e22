using System;
using System.Runtime.InteropServices;

namespace DeviceMan.Common.Util
{
    /// <summary>
    /// 按Marshal布局在对象与字节数组之间转换
    /// </summary>
    public static class StructureMarshal
    {
        public static byte[] StructToBytes(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] bytes = new byte[size];
            IntPtr p = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj, p, false);
                Marshal.Copy(p, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
            return bytes;
        }

        /// <summary>
        /// 字节不足时返回null
        /// </summary>
        public static object BytesToStruct(byte[] buf, int offset, System.Type t)
        {
            int size = Marshal.SizeOf(t);
            if (offset < 0 || buf.Length - offset < size) return null;
            IntPtr p = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(buf, offset, p, size);
                return Marshal.PtrToStructure(p, t);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }
    }

    public static class ByteArray
    {
        /// <summary>
        /// 从start到末尾全部填为value
        /// </summary>
        public static void SetBytes(byte[] buf, int start, byte value)
        {
            for (int i = start; i < buf.Length; i++) buf[i] = value;
        }
    }
}
