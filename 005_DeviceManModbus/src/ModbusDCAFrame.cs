using DeviceMan.Common.Protocol;

namespace DeviceMan.Modbus
{
    /// <summary>
    /// Modbus RTU 帧。Data 为功能码之后的全部字节（不含CRC）。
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
