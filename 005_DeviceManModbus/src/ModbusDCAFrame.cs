using DeviceMan.Common.Protocol;

namespace DeviceMan.Modbus
{
    /// <summary>
    /// A Modbus RTU frame. Data holds every byte after the function code, without the CRC.
    /// </summary>
    public class ModbusDCAFrame : Frame
    {
        public byte Addr;
        public byte Fun;
        public byte Error;
        public int DataSize;
        public byte[] Data = new byte[256];
        public bool isRes;
        public bool hasError;
    }
}
