/*
 * Factory that builds user-defined type descriptors: arrays, fixed-length strings or hex fields,
 * bit strings, structures, enumerations and smart-bit sets. The overloads taking a System.Type
 * build only when it names the matching class and otherwise return null; the list-based overloads
 * pair their input arrays index by index and return null when the two leading arrays differ in
 * length.
 */
using System;
using System.Collections.Generic;

namespace DeviceMan.Type
{
    public sealed class CUserTypeHelper
    {
        /// <summary>
        /// Returns a CArray of size elements of type, or null for any other baseType.
        /// </summary>
        public static CUserType BuildType(System.Type baseType, CType type, Int32 size)//array
        {
            if(baseType == typeof(CArray))
            {
                return new CArray(type, size);
            }

            return null;
        }
        /// <summary>
        /// As above, but the array also stores arrayChildren in its _Id field.
        /// </summary>
        public static CUserType BuildType(System.Type baseType, CType type, Int32 size, Iesi.Collections.ISet arrayChildren)//array
        {
            if(baseType == typeof(CArray))
            {
                return new CArray(type, size, arrayChildren);
            }

            return null;
        }
        /// <summary>
        /// size becomes the byte count of a CVisibleString or CHex; any other baseType gives null.
        /// </summary>
        public static CUserType BuildType(System.Type baseType, Int32 size)//visible string or hex
        {
            if(baseType == typeof(CVisibleString))
            {
                return new CVisibleString(size);
            }
            else if(baseType == typeof(CHex))
            {
                return new CHex(size);
            }

            return null;
        }

        public static CUserType BuildType(System.Type baseType, CEnum.Width width)//bit string
        {
            if(baseType == typeof(CBitString))
            {
                return new CBitString(width);
            }

            return null;
        }

        /// <summary>
        /// Only propNames and propTypes are compared in length; the remaining arrays are indexed by
        /// the same i and must be at least as long, or indexing throws. Fields are added in array
        /// order, which fixes the structure's byte layout.
        /// </summary>
        public static CUserType BuildType(String[] propNames, CType[] propTypes, Int32[] RALs, Int32[] WALs, String[] Descriptions, Int32[] MinNums, Int32[] MaxNums, String[] Expr, Guid[] Id)
        {
            if(propNames.Length != propTypes.Length)
                return null;

            CStructure structType = new CStructure();
            for(Int32 i=0; i<propNames.Length; i++)
            {
                structType.Properties.Add(new CStructure.PropertyPair(propNames[i],
                    propTypes[i], RALs[i], WALs[i], Descriptions[i], MinNums[i], MaxNums[i], Expr[i], Id[i]));
            }

            return structType;
        }

        /// <summary>
        /// Builds a CEnum of the given width with one item per name/value pair, in array order.
        /// </summary>
        public static CUserType BuildType(String[] itemNames, Int32[] itemValues, CEnum.Width valWidth)//enum
        {
            if(itemNames.Length != itemValues.Length)
                return null;

            CEnum enumType = new CEnum(valWidth);
            for(Int32 i=0; i<itemNames.Length; i++)
            {
                enumType.Items.Add(new CEnum.ItemPair(itemNames[i], itemValues[i]));
            }

            return enumType;
        }

        /// <summary>
        /// Pairs trueDesc[i] with falseDesc[i] for each i into a CSmartBit of the given width.
        /// </summary>
        public static CUserType BuildType(String[] trueDesc, String[] falseDesc, CEnum.Width width)//smart bit
        {
            if(trueDesc.Length != falseDesc.Length)
                return null;

            CSmartBit smartBit = new CSmartBit(width);
            for(Int32 i=0; i<trueDesc.Length; i++)
            {
                smartBit.Items.Add(new CSmartBit.ItemPair(trueDesc[i], falseDesc[i]));
            }

            return smartBit;
        }
    };
}
