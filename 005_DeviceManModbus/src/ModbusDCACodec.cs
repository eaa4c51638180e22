/*
 * Converts between ModbusDCAFrame objects and RTU byte frames: Decode parses a reply from the
 * start of a buffer and reports how many bytes it took, and Encode writes address, function, data
 * and a CRC. Decode returns 0 for other frame types, and Encode also for frames not marked valid.
 */
using DeviceMan.Common.Protocol;
using System;

namespace DeviceMan.Modbus
{
    public class ModbusDCACodec : ICodec
    {
        public int Decode(Frame fr, byte[] buf, int cbBuf)
        {
            int i = 0;
            if (!(fr is ModbusDCAFrame)) return 0;
            ModbusDCAFrame f = (fr as ModbusDCAFrame);
            f.isRes = true;
            f.Addr = buf[i++];
            f.Fun = buf[i++];

            // error codes
            f.bValid = true;
            // A function byte of 0x80 or more marks an exception reply of address, function, error
            // code and CRC, so 5 bytes are consumed.
            f.hasError = f.Fun >= 0x80;
            if (f.hasError)
            {
                f.Error = buf[i++];
                return i + 2;
            }

            // Normal codes.
            f.Fun &= 0x7F;
            switch (f.Fun)
            {
                // Read replies carry their own byte count; write replies always echo 4 data bytes.
                case 0x01: case 0x02: case 0x03: case 0x04:
                    f.DataSize = buf[i++];
                    if (f.DataSize > f.Data.Length || i + f.DataSize > cbBuf)
                    {
                        f.bValid = false;
                        break;
                    }
                    Buffer.BlockCopy(buf, i, f.Data, 0, f.DataSize);
                    i += f.DataSize;
                    break;
                case 0x05: case 0x06: case 0x0F: case 0x10:
                    f.DataSize = 4;
                    if (f.DataSize > f.Data.Length || i + f.DataSize > cbBuf)
                    {
                        f.bValid = false;
                        break;
                    }
                    Buffer.BlockCopy(buf, i, f.Data, 0, f.DataSize);
                    i += f.DataSize;
                    break;
                default:
                    f.bValid = false;
                    System.Diagnostics.Trace.Assert(false);
                    break;
            }
            // Counts the two CRC bytes as consumed, as the exception path does.
            return i + 2;
        }

        public int Encode(Frame fr, byte[] buf, int cbBuf)
        {
            int i = 0;
            if (!fr.bValid || !(fr is ModbusDCAFrame)) return 0;
            ModbusDCAFrame f = (fr as ModbusDCAFrame);
            buf[i++] = f.Addr;
            buf[i++] = (byte)(f.Fun & 0x7F);

            // Data bytes follow the function code and the CRC covers everything before it, e.g. 4
            // data bytes give 6 covered and 8 returned.
            Buffer.BlockCopy(f.Data, 0, buf, i, f.DataSize);
            i += f.DataSize;

            ModbusCRC.addCRC(ref buf, 0, i);
            i += 2;

            return i; // total output count.
        }
    }
}
