/*
 * Keeps one named device value of a given CType in two unmanaged blocks, each ByteCount bytes
 * long: Offline holds the value sent to the device and Online holds the value read back. Each
 * public accessor first asks the type to resolve a path into a sub-type and a byte offset. A
 * private helper then copies the whole chosen block into a managed array and lets the sub-type
 * read or change its bytes at that offset. For writes, the helper copies the whole array back.
 * Every accessor needs the blocks, so accessors must run before Dispose frees them.
 */
using System;
using System.Text;

namespace DeviceMan.Type
{
    /// <summary>
    /// The class owns unmanaged memory and has no finalizer, so the two blocks are released only
    /// when Dispose is called.
    /// </summary>
    public class CObject : IDisposable, ICloneable
    {
        public enum ValueState
        {
            Offline = 0,
            Online = 1,
            SV_VALUE = Offline,     // the value sent to the device
            DEV_VALUE = Online      // the value read back from the device
        }
        
        /// <summary>
        /// Stays Guid.Empty until a caller assigns it, and Clone does not carry it over.
        /// </summary>
        private System.Guid _Id = System.Guid.Empty;
        public virtual System.Guid Id
        {
            set
            {
                _Id = value;
            }
            get
            {
                return _Id;
            }
        }

        private string _Name;
        private int _OwnerNodeIndex;
        private CType _Type;
        private int _ReadAccessLevel;
        private int _WriteAccessLevel;
        private string _Category = "Common";
        private string _Description = "Description";
        
        /// <summary>
        /// These are set to IntPtr.Zero once freed, which is what Dispose checks before freeing.
        /// </summary>
        IntPtr _hOnlineMem = IntPtr.Zero;
        IntPtr _hOfflineMem = IntPtr.Zero;

        public CObject(CType t, string n)
        {
            _Type = t;
            _Name = n;

            // AllocHGlobal does not clear memory, so both blocks hold arbitrary bytes until a
            // value is written. The CType is kept by reference.
            _hOnlineMem = System.Runtime.InteropServices.Marshal.AllocHGlobal(t.ByteCount);
            _hOfflineMem = System.Runtime.InteropServices.Marshal.AllocHGlobal(t.ByteCount);
        }

        public void Dispose()
        {
            // Each handle is zeroed after freeing, so a second Dispose call frees nothing twice.
            if(_hOnlineMem != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(_hOnlineMem);
                _hOnlineMem = IntPtr.Zero;
            }

            if(_hOfflineMem != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(_hOfflineMem);
                _hOfflineMem = IntPtr.Zero;
            }
        }

        public object Clone()
        {
            // The clone gets fresh buffers but shares the same CType instance, so later changes to
            // that type, such as enum items, affect both objects. Id and OwnerNodeIndex are not
            // copied and stay Guid.Empty and 0.
            CObject newobj = new CObject(_Type, _Name);
            newobj.ReadAccessLevel = this.ReadAccessLevel;
            newobj.WriteAccessLevel = this.WriteAccessLevel;
            newobj.Category = Category;
            newobj.Description = Description;

            // Both states go through CObjectHelper with LittleEndian on the read and the write
            // side, Online first and then Offline.
            byte[] bytes = CObjectHelper.GetBytes(this, Endian.LittleEndian, ValueState.Online);
            CObjectHelper.SetBytes(newobj, Endian.LittleEndian, bytes, ValueState.Online);
            bytes = CObjectHelper.GetBytes(this, Endian.LittleEndian, ValueState.Offline);
            CObjectHelper.SetBytes(newobj, Endian.LittleEndian, bytes, ValueState.Offline);

            return newobj;
        }

        public string Name
        {
            set
            {
                _Name = value;
            }
            get
            {
                return _Name;
            }
        }

        public int OwnerNodeIndex
        {
            set
            {
                _OwnerNodeIndex = value;
            }
            get
            {
                return _OwnerNodeIndex;
            }
        }

        public CType GetCType()
        {
            return _Type;
        }

        public int ReadAccessLevel
        {
            set
            {
                _ReadAccessLevel = value;
            }
            get
            {
                return _ReadAccessLevel;
            }
        }

        public int WriteAccessLevel
        {
            set
            {
                _WriteAccessLevel = value;
            }
            get
            {
                return _WriteAccessLevel;
            }
        }

        public string Category { set { _Category = value; } get { return _Category; } }

        public string Description { set { _Description = value; } get { return _Description; } }

        /// <summary>
        /// Raw pointer to a block this object owns and frees in Dispose. It reads IntPtr.Zero after
        /// Dispose, and a caller that freed it would cause a second free.
        /// </summary>
        public IntPtr hOnlineMem
        {
            get
            {
                return _hOnlineMem;
            }
        }

        public IntPtr hOfflineMem
        {
            get
            {
                return _hOfflineMem;
            }
        }

        public string GetString(string path, ValueState state)
        {
            // nOffset starts at 0, and ParseTypeFromPath may move it to the member's byte offset.
            // CType's own version accepts only an empty path, which returns the whole type and
            // leaves the offset at 0.
            int nOffset = 0;
            CType t = _Type.ParseTypeFromPath(path, ref nOffset);
            // An unresolved path gives an empty string rather than an exception.
            if (t == null)
                return "";
            return GetString(t, nOffset, t.ByteCount, state);
        }

        //get value from local cache
        private string GetString(CType t, int offset, int size, ValueState state)
        {
            // Copies the whole block, not just the member, because the sub-type indexes into the
            // full value at offset.
            byte[] bytes = new byte[_Type.ByteCount];
            if (state == ValueState.Online)
            {
                System.Runtime.InteropServices.Marshal.Copy(_hOnlineMem, bytes, 0, _Type.ByteCount);
            }
            else
            {
                System.Runtime.InteropServices.Marshal.Copy(_hOfflineMem, bytes, 0, _Type.ByteCount);
            }
            return t.GetString(bytes, offset, size);
        }

        public void ParseFromString(string path, string text, ValueState state)
        {
            int nOffset = 0;
            CType t = _Type.ParseTypeFromPath(path, ref nOffset);
            if (t == null)
                return;
            ParseFromString(t, nOffset, t.ByteCount, text, state);
        }

        private void ParseFromString(CType t, int offset, int size, string text, ValueState state)
        {
            // Read-modify-write: the full current block is copied out first, so bytes outside the
            // member keep their values when the whole array is copied back below.
            byte[] bytes = new byte[_Type.ByteCount];
            if (state == ValueState.Online)
            {
                System.Runtime.InteropServices.Marshal.Copy(_hOnlineMem, bytes, 0, _Type.ByteCount);
            }
            else
            {
                System.Runtime.InteropServices.Marshal.Copy(_hOfflineMem, bytes, 0, _Type.ByteCount);
            }
            // CByte, CSByte and CInt16 leave the bytes untouched when the text fails to parse, so
            // the copy back then rewrites the block with its old contents.
            t.ParseFromString(bytes, offset, size, text);
            if (state == ValueState.Online)
            {
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, _hOnlineMem, _Type.ByteCount);
            }
            else
            {
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, _hOfflineMem, _Type.ByteCount);
            }
        }

        public byte[] GetBytes(string path, Endian endian, ValueState state)
        {
            int nOffset = 0;
            CType t = _Type.ParseTypeFromPath(path, ref nOffset);
            // Unlike GetString, an unresolved path returns null here, so callers must check before
            // using the array.
            if (t == null)
                return null;
            return GetBytes(t, nOffset, t.ByteCount, endian, state);
        }

        private byte[] GetBytes(CType t, int offset, int size, Endian endian, ValueState state)
        {
            byte[] bytes = new byte[_Type.ByteCount];
            if (state == ValueState.Online)
            {
                System.Runtime.InteropServices.Marshal.Copy(_hOnlineMem, bytes, 0, _Type.ByteCount);
            }
            else
            {
                System.Runtime.InteropServices.Marshal.Copy(_hOfflineMem, bytes, 0, _Type.ByteCount);
            }
            WriteFile("---------GetBytes---------\r\n" + t.TypeName.ToString() + "_" + bytes[offset].ToString() + "_" + size.ToString());
            return t.GetBytes(bytes, offset, size, endian);
        }
        public static void WriteFile(string str)
        {
        }

        public void SetBytes(string path, byte[] bytes, Endian endian, ValueState state)
        {
            int nOffset = 0;
            CType t = _Type.ParseTypeFromPath(path, ref nOffset);
            if (t == null)
                return;
            SetBytes(t, nOffset, t.ByteCount, bytes, endian, state);
        }

        private void SetBytes(CType t, int offset, int size, byte[] newBytes, Endian endian, ValueState state)
        {
            // newBytes must hold the member's bytes in the given byte order. The sub-type places
            // them at offset inside the full copy, which is then written back whole.
            byte[] bytes = new byte[_Type.ByteCount];
            if (state == ValueState.Online)
            {
                System.Runtime.InteropServices.Marshal.Copy(_hOnlineMem, bytes, 0, _Type.ByteCount);
            }
            else
            {
                System.Runtime.InteropServices.Marshal.Copy(_hOfflineMem, bytes, 0, _Type.ByteCount);
            }
            t.SetBytes(bytes, offset, size, newBytes, endian);
            if (state == ValueState.Online)
            {
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, _hOnlineMem, _Type.ByteCount);
            }
            else
            {
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, _hOfflineMem, _Type.ByteCount);
            }
        }
    }
}
