using System;
using DeviceMan.Type;
using Xunit;

namespace DeviceMan.Tests
{
    public class TypeTests
    {
        // A structure of every kind of member, built as the program builds user types.
        static CObject NewRecord()
        {
            CType mode = CUserTypeHelper.BuildType(new[] { "Off", "On", "Auto" }, new[] { 0, 1, 2 }, CEnum.Width.Bit16);
            var t = new string[8]; var f = new string[8];
            for (int i = 0; i < 8; i++) { t[i] = "T" + i; f[i] = "F" + i; }
            CType flags = CUserTypeHelper.BuildType(t, f, CEnum.Width.Bit8);
            CType bits = CUserTypeHelper.BuildType(typeof(CBitString), CEnum.Width.Bit8);
            CType name = CUserTypeHelper.BuildType(typeof(CVisibleString), 6);
            CType arr = CUserTypeHelper.BuildType(typeof(CArray), new CInt16(), 3);
            var names = new[] { "mode", "flags", "bits", "name", "ip", "gain", "vals" };
            var types = new CType[] { mode, flags, bits, name, new CIPAddress(), new CFloat(), arr };
            int n = names.Length;
            CType rec = CUserTypeHelper.BuildType(names, types, new int[n], new int[n], new string[n], new int[n], new int[n], new string[n], new Guid[n]);
            var obj = new CObject(rec, "rec");
            obj.SetBytes("", new byte[rec.ByteCount], Endian.LittleEndian, CObject.ValueState.Offline);
            return obj;
        }

        const string Text = "{Auto,[T0|F1|T2|F3|F4|F5|F6|T7],10100000,abc,192.168.1.2,1.5,{1,-2,300}}";

        [Fact]
        public void StructureTextRoundTrip()
        {
            var o = NewRecord();
            o.ParseFromString("", Text, CObject.ValueState.Offline);
            Assert.Equal(Text, o.GetString("", CObject.ValueState.Offline));
            Assert.Equal("-2", o.GetString(".vals.[1]", CObject.ValueState.Offline));
        }

        [Fact]
        public void BytesInBothOrders()
        {
            var o = NewRecord();
            o.ParseFromString("", Text, CObject.ValueState.Offline);
            byte[] le = o.GetBytes("", Endian.LittleEndian, CObject.ValueState.Offline);
            byte[] be = o.GetBytes("", Endian.BigEndian, CObject.ValueState.Offline);
            Assert.Equal("02-00-85-05-61-62-63-00-00-00-C0-A8-01-02-00-00-C0-3F-01-00-FE-FF-2C-01", BitConverter.ToString(le));
            Assert.Equal("00-02-85-05-61-62-63-00-00-00-02-01-A8-C0-3F-C0-00-00-00-01-FF-FE-01-2C", BitConverter.ToString(be));

            var back = NewRecord();
            back.SetBytes("", be, Endian.BigEndian, CObject.ValueState.Online);
            Assert.Equal(Text, back.GetString("", CObject.ValueState.Online));
        }

        [Fact]
        public void TextThatDoesNotParseLeavesTheValue()
        {
            var o = NewRecord();
            o.ParseFromString("", Text, CObject.ValueState.Offline);
            o.ParseFromString(".vals.[0]", "twelve", CObject.ValueState.Offline);
            o.ParseFromString(".vals", "{7,8}", CObject.ValueState.Offline);
            o.ParseFromString("", "{Off,[]}", CObject.ValueState.Offline);
            o.ParseFromString(".mode", "Manual", CObject.ValueState.Offline);
            o.ParseFromString(".flags", "T0|F1", CObject.ValueState.Offline);
            Assert.Equal(Text, o.GetString("", CObject.ValueState.Offline));
        }
    }
}
