using System;

namespace DeviceMan.ORM.Device
{
    /// <summary>
    /// One row of a device database's DataType table, as NHibernate loads it (DataType.hbm.xml).
    /// Only the columns that the windows read are mapped.
    /// </summary>
    public class DataType
    {
        /// <summary>The kinds of type; each value is the number stored in DataType.CurrentType.</summary>
        public enum TypeKind
        {
            CArray = 0,
            CBitString = 1,
            CByte = 2,
            CEnum = 3,
            CHex = 4,
            CInt16 = 5,
            CInt32 = 6,
            CIPAddress = 7,
            CSByte = 8,
            CSmartBit = 9,
            CStructure = 10,
            CUInt16 = 11,
            CUInt32 = 12,
            CVisibleString = 13,
            CFloat = 14,
        }

        /// <summary>Stored as text, in Guid.ToString() form.</summary>
        public virtual Guid Id { get; set; }
        public virtual string Name { get; set; }
        public virtual TypeKind CurrentType { get; set; }
    }
}
