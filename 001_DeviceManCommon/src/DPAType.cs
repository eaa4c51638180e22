/*
 * Declares an enum whose only member, Modbus, carries a Description attribute.
 */
using System.ComponentModel;

namespace DeviceMan.Common
{
    public enum DPAType
    {
        [Description("NORREMEX Modbus")]
        Modbus,
    }
}
