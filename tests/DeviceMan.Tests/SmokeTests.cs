using Xunit;
namespace DeviceMan.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Crc() { var b = new byte[] { 1, 3, 0, 0, 0, 10, 0, 0 }; DeviceMan.Modbus.ModbusCRC.addCRC(ref b, 0, 6); Assert.Equal(0xC5, b[6]); Assert.Equal(0xCD, b[7]); }
    }
}
