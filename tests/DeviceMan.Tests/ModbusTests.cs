using System;
using System.Collections.Generic;
using System.Threading;
using DeviceMan.Common.Protocol;
using DeviceMan.Common.Util;
using DeviceMan.Modbus;
using Xunit;

namespace DeviceMan.Tests
{
    public class ModbusTests
    {
        // A serial line that the test scripts: each ReadBytes call hands out the next queued chunk.
        class ScriptedChannel : IChannel
        {
            public readonly List<byte[]> Sent = new List<byte[]>();
            public readonly Queue<byte[]> Replies = new Queue<byte[]>();
            public ChannelData CommParams { get { return null; } }
            public bool IsOpen { get; private set; }
            public int WriteBytes(byte[] b, int o, int n) { var f = new byte[n]; Buffer.BlockCopy(b, o, f, 0, n); Sent.Add(f); return n; }
            public int ReadBytes(byte[] b, int o, int n)
            {
                if (Replies.Count == 0) return 0;
                byte[] c = Replies.Dequeue();
                Buffer.BlockCopy(c, 0, b, o, c.Length);
                return c.Length;
            }
            public int PeekBytes(byte[] b, int o, int n) { return 0; }
            public void Init() { }
            public bool Open() { IsOpen = true; return true; }
            public bool Close() { IsOpen = false; return true; }
            public void ClearRxBuf() { }
            public void ClearTxBuf() { }
            public void Dispose() { }
        }

        static byte[] WithCrc(params byte[] b)
        {
            var f = new byte[b.Length + 2];
            Buffer.BlockCopy(b, 0, f, 0, b.Length);
            ModbusCRC.addCRC(ref f, 0, b.Length);
            return f;
        }

        static ModbusDCAFrame ReadRequest()
        {
            var f = new ModbusDCAFrame { Addr = 1, Fun = 3, DataSize = 4, bValid = true };
            f.Data[3] = 2; // start 0, count 2
            return f;
        }

        [Fact]
        public void ReadRequestAndSplitReplyWithNoise()
        {
            var ch = new ScriptedChannel();
            var tm = new DCATaskManager(ch);
            tm.Send(ReadRequest(), true);
            byte[] reply = WithCrc(1, 3, 4, 0x12, 0x34, 0x56, 0x78);
            ch.Replies.Enqueue(new byte[] { 0x55, 0x00, 0xAA, reply[0], reply[1], reply[2] });
            ch.Replies.Enqueue(new byte[] { reply[3], reply[4], reply[5], reply[6], reply[7], reply[8] });

            tm.BeginLoop();
            Assert.Equal("01-03-00-00-00-02-C4-0B", BitConverter.ToString(ch.Sent[0]));
            Assert.Equal(2, tm.State);
            tm.BeginLoop();
            Assert.Equal(3, tm.State);

            Frame fr;
            Assert.True(tm.Recv(out fr));
            var res = fr as ModbusDCAFrame;
            Assert.Equal(4, res.DataSize);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, new ArraySegment<byte>(res.Data, 0, 4));
            Assert.False(tm.Recv(out fr));
            tm.EndLoop();
            Assert.Equal(0, tm.State);

            // Two exchanges back to back: the first reply's CRC (F8 01) ends in the address byte,
            // so CRC bytes left in the buffer would hide the second reply.
            tm.Send(ReadRequest(), true);
            ch.Replies.Enqueue(WithCrc(1, 3, 2, 0, 243));
            tm.BeginLoop();
            Assert.True(tm.Recv(out fr));
            tm.EndLoop();
            tm.Send(ReadRequest(), true);
            ch.Replies.Enqueue(WithCrc(1, 3, 2, 0, 9));
            tm.BeginLoop();
            Assert.True(tm.Recv(out fr));
            Assert.Equal(9, ((ModbusDCAFrame)fr).Data[1]);
        }

        [Fact]
        public void ExceptionReply()
        {
            var ch = new ScriptedChannel();
            var tm = new DCATaskManager(ch);
            tm.Send(ReadRequest(), true);
            ch.Replies.Enqueue(WithCrc(1, 0x83, 2));
            tm.BeginLoop();
            Frame fr;
            Assert.True(tm.Recv(out fr));
            var res = (ModbusDCAFrame)fr;
            Assert.True(res.hasError);
            Assert.Equal(2, res.Error);
        }

        [Fact]
        public void BadCrcIsNotAccepted()
        {
            var ch = new ScriptedChannel();
            var tm = new DCATaskManager(ch);
            tm.Send(ReadRequest(), true);
            byte[] reply = WithCrc(1, 3, 2, 0, 7);
            reply[reply.Length - 1] ^= 0xFF;
            ch.Replies.Enqueue(reply);
            tm.BeginLoop();
            Frame fr;
            Assert.False(tm.Recv(out fr));
            Assert.Equal(2, tm.State);
        }

        [Fact]
        public void NoReplyResendsOnceThenGivesUp()
        {
            var ch = new ScriptedChannel();
            var tm = new DCATaskManager(ch);
            tm.Send(ReadRequest(), true);
            tm.BeginLoop();
            DateTime end = DateTime.Now.AddSeconds(10);
            while (tm.State != 4 && DateTime.Now < end)
            {
                Thread.Sleep(100);
                tm.BeginLoop();
            }
            Assert.Equal(4, tm.State);
            Assert.Equal(2, ch.Sent.Count);
            Assert.Equal(ch.Sent[0], ch.Sent[1]);
        }
    }
}
