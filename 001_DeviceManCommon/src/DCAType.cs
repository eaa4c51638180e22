/*
 * Declares an enum whose only member, Modbus, is described as Modbus.
 */
namespace DeviceMan.Common
{
    public enum DCAType
    {
        [System.ComponentModel.Description("Modbus")]
        Modbus,
    }
}
