using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DeviceMan.Common;
using DeviceMan.Common.Util;
using DeviceMan.IEC101;
using DeviceMan.Stubs;
using DeviceMan.Type;
using Xunit;

namespace DeviceMan.Tests
{
    // Each job runs through IEC101DCAInstance against the stand-in slave (stubs/IEC101Device). Tests in
    // this class run one at a time: SysDataHelper and CObjectPool keep their window sizes in statics.
    public class IEC101Tests : IDisposable
    {
        readonly CObjectPool _Pool = NewPool(), _DevPool = NewPool();
        readonly IEC101Device _Dev;
        readonly Line _Line;
        readonly IEC101DCAInstance _Master;
        readonly List<byte[]> _Frames = new List<byte[]>();

        public IEC101Tests()
        {
            for (int i = 0; i < 4; i++) _DevPool.DIData[i].Value = i == 1 ? 0 : -1;
            _DevPool.AIData[0] = 100; _DevPool.AIData[1] = 2000; _DevPool.AIData[2] = 30000;
            _DevPool.CounterData[0] = 123456; _DevPool.CounterData[1] = 7;
            _Dev = new IEC101Device(_DevPool);
            _Dev.FrameReceived += f => { lock (_Frames) _Frames.Add(f); };
            _Line = new Line(_Dev);
            _Master = new IEC101DCAInstance(_Line, _Pool, 1, 1, 2);
            _Master.Run();
        }

        public void Dispose() { _Master.Dispose(); }

        // The serial line between master and device; it flips one bit of the next reply of a given kind.
        class Line : IChannel
        {
            readonly IEC101Device _Dev;
            public volatile int FlipStart = -1, FlipIndex;
            public Line(IEC101Device dev) { _Dev = dev; }
            public ChannelData CommParams { get { return null; } }
            public bool IsOpen { get { return _Dev.IsOpen; } }
            public bool Open() { return _Dev.Open(); }
            public bool Close() { return _Dev.Close(); }
            public void Init() { }
            public void ClearRxBuf() { _Dev.ClearRxBuf(); }
            public void ClearTxBuf() { _Dev.ClearTxBuf(); }
            public void Dispose() { _Dev.Dispose(); }
            public int PeekBytes(byte[] bytes, int offset, int count) { return _Dev.PeekBytes(bytes, offset, count); }
            public int WriteBytes(byte[] bytes, int offset, int count) { return _Dev.WriteBytes(bytes, offset, count); }
            public int ReadBytes(byte[] bytes, int offset, int count)
            {
                int n = _Dev.ReadBytes(bytes, offset, count);
                if (n > FlipIndex && bytes[offset] == FlipStart) { bytes[offset + FlipIndex] ^= 1; FlipStart = -1; }
                return n;
            }
        }

        static CObjectPool NewPool()
        {
            var p = new CObjectPool
            {
                DeviceAddress = 1, SysInfoMapAddr = 0x1000, AppDataMapAddr = 0x2000, PubParaMapAddr = 0x3000,
                SGParaMapAddr = 0x4000, SoeRecMapAddr = 0x5000, CtrlRecMapAddr = 0x6000,
                IEC101DIInfoAddr = 0x0001, IEC101AIInfoAddr = 0x4001, IEC101CounterInfoAddr = 0x6401,
                IEC101DOInfoAddr = 0x6001, IEC101AOInfoAddr = 0x6201,
            };
            p.SysInfo.Add(Obj(new CUInt16(), 0));
            p.PubPara.Add(Obj(new CUInt16(), 0));
            p.PubPara.Add(Obj(new CInt32(), 0));
            for (int i = 0; i < 4; i++) p.DIData.Add(new TDIStru());
            p.AIData.AddRange(new float[3]);
            p.CounterData.AddRange(new long[2]);
            for (int i = 0; i < 2; i++) { p.DOData.Add(new TDOStru()); p.AOData.Add(new TAOStru()); }
            return p;
        }

        static CObject Obj(CType t, int v)
        {
            var o = new CObject(t, "o");
            Set(o, v, CObject.ValueState.Online); Set(o, v, CObject.ValueState.Offline);
            return o;
        }
        static void Set(CObject o, int v, CObject.ValueState s) { o.SetBytes("", BitConverter.GetBytes(v), Endian.LittleEndian, s); }
        static int Get(CObject o, CObject.ValueState s)
        {
            byte[] b = o.GetBytes("", Endian.LittleEndian, s);
            Array.Resize(ref b, 4);
            return BitConverter.ToInt32(b, 0);
        }

        // Runs one job and returns its task once the callback has fired and the master has moved on.
        TaskItem Job(Action<AsyncCallback> start)
        {
            var done = new ManualResetEventSlim();
            TaskItem task = null;
            int frames = 0;
            // Started on its own thread, so that a job that never returns fails the test.
            new Thread(() => start(r => { task = (TaskItem)r; frames = _Dev.FrameCount; done.Set(); })) { IsBackground = true }.Start();
            Assert.True(done.Wait(10000), "job did not end");
            // The master dequeues the task after the callback; its next frame shows it is done with it.
            SpinWait.SpinUntil(() => _Dev.FrameCount > frames, 2000);
            return task;
        }

        bool Polled()
        {
            return SpinWait.SpinUntil(() => Enumerable.Range(0, 4).All(i => _Pool.DIData[i].Value == _DevPool.DIData[i].Value)
                && _Pool.AIData.SequenceEqual(_DevPool.AIData) && _Pool.CounterData.SequenceEqual(_DevPool.CounterData), 3000);
        }

        List<byte[]> Sent(int type)
        {
            lock (_Frames) return _Frames.Where(f => f[0] == 0x68 && f[6] == type).ToList();
        }

        [Fact]
        public void Polling_fills_DI_AI_and_counters_from_the_device()
        {
            _DevPool.AIData[1] = -500;
            Assert.True(Polled());
            Assert.Equal(new[] { -1, 0, -1, -1 }, _Pool.DIData.Select(d => d.Value));
            Assert.Equal(new[] { 100f, -500f, 30000f }, _Pool.AIData);
            Assert.Equal(123456L, _Pool.CounterData[0]);
        }

        [Fact]
        public void Two_byte_addresses_go_out_whole()
        {
            CObjectPool pool = NewPool(), devPool = NewPool();
            pool.DeviceAddress = devPool.DeviceAddress = 0x0102;
            var dev = new IEC101Device(devPool, 2, 2, 2);
            var frames = new List<byte[]>();
            dev.FrameReceived += f => { lock (frames) frames.Add(f); };
            using (var master = new IEC101DCAInstance(dev, pool, 2, 2, 2))
            {
                master.Run();
                Assert.True(SpinWait.SpinUntil(() => { lock (frames) return frames.Any(f => f[0] == 0x68); }, 3000));
            }
            lock (frames)
            {
                // link address low byte first; a long frame also carries the originator (0) and the ASDU address
                Assert.Equal(new byte[] { 0x02, 0x01 }, frames.First(f => f[0] == 0x10).Skip(2).Take(2));
                Assert.Equal(new byte[] { 0x02, 0x01, 100, 1, 6, 0, 0x02, 0x01 }, frames.First(f => f[0] == 0x68).Skip(5).Take(8));
            }
        }

        [Fact]
        public void SyncTime_sets_the_device_clock()
        {
            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.SyncTime(false, cb)).ReqProg);
            Assert.InRange((_Dev.Clock - DateTime.Now).TotalSeconds, -5, 1);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DOCtrl_closes_the_device_point(bool withoutSelect)
        {
            _Pool.DOData[1].State = 1;
            var t = Job(cb => _Master.DOCtrl(new List<TDOStru> { new TDOStru { Point = 1, WithoutSelect = withoutSelect } }, false, cb));
            Assert.Equal(TaskItem.Progress.DONE, t.ReqProg);
            Assert.Equal(1, _DevPool.DOData[1].State);
            Assert.Equal(0, _DevPool.DOData[0].State);
            // IOA 0x6002, SCO: select close (0x81) then execute close (0x01)
            var sco = Sent(IEC101Frame.C_SC_NA_1).Select(f => f[12]).ToArray();
            Assert.Equal(withoutSelect ? new byte[] { 0x01 } : new byte[] { 0x81, 0x01 }, sco);
            // every frame with FCV set flips FCB; a link reset (function 0) clears it
            bool fcb = false;
            lock (_Frames)
                foreach (byte[] f in _Frames)
                {
                    int c = f[f[0] == 0x10 ? 1 : 4];
                    if ((c & 0x0F) == 0) fcb = false;
                    if ((c & 0x10) == 0) continue;
                    Assert.Equal(fcb, (c & 0x20) != 0);
                    fcb = !fcb;
                }
        }

        [Fact]
        public void AOCtrl_sets_the_device_setpoint()
        {
            _Pool.AOData[1].Value = -100;
            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.AOCtrl(new List<TAOStru> { new TAOStru { Point = 1 } }, false, cb)).ReqProg);
            Assert.Equal(-100, _DevPool.AOData[1].Value);
            Assert.Equal(0, _DevPool.AOData[0].Value);
        }

        [Fact]
        public void WriteUserData_then_ReadUserData_carry_a_value_to_the_device_and_back()
        {
            // two contiguous entries, merged into one run of three registers
            var ap = new List<BaseDCAInstance.AccessParam>
            {
                new BaseDCAInstance.AccessParam { ObjCatalog = BaseDCAInstance.Catalog.PUB_PARA, ObjIndex = 0 },
                new BaseDCAInstance.AccessParam { ObjCatalog = BaseDCAInstance.Catalog.PUB_PARA, ObjIndex = 1 },
            };
            Set(_Pool.PubPara[0], 0x0102, CObject.ValueState.Offline);
            Set(_Pool.PubPara[1], 0x12345678, CObject.ValueState.Offline);
            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.WriteUserData(ap, false, cb)).ReqProg);
            // the register data goes out high byte first
            byte[] w = Sent(IEC101Frame.ASDU_WriteSetting).Single();
            Assert.Equal(new byte[] { 0x01, 0x02, 0x12, 0x34, 0x56, 0x78 }, w.Skip(12).Take(w.Length - 14));
            Assert.Equal(0x12345678, Get(_DevPool.PubPara[1], CObject.ValueState.Online));
            Assert.Equal(0x0102, Get(_DevPool.PubPara[0], CObject.ValueState.Online));

            Set(_DevPool.PubPara[1], -5, CObject.ValueState.Online);
            int calls = 0;
            var t = Job(cb => _Master.ReadUserData(ap, false, false, r => { calls++; cb(r); }));
            Assert.Equal(TaskItem.Progress.DONE, t.ReqProg);
            Assert.Equal(-5, Get(_Pool.PubPara[1], CObject.ValueState.Online));
            Assert.Single(Sent(IEC101Frame.ASDU_ReadSetting));
            Thread.Sleep(50);
            Assert.Equal(1, calls);
        }

        static DateTime T0 = new DateTime(2024, 5, 6, 7, 8, 9, 123);

        [Fact]
        public void ReadSOEHead_and_ReadHisSOE_bring_the_device_history_across_its_wrap()
        {
            // 300-slot ring buffer: the 40 newest events are in slots 290 to 299 and 0 to 29, more than one frame carries
            for (int i = 0; i < 300; i++)
                _DevPool.HisSOE.Add(new TSOE { Point = i % 256, State = i % 2, Time = T0.AddMinutes(i) });
            _DevPool.HisSOEHead.First = 290; _DevPool.HisSOEHead.Count = 40; _DevPool.HisSOEHead.MaxBufCount = 300;

            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.ReadSOEHead(false, cb)).ReqProg);
            Assert.Equal(290, _Pool.HisSOEHead.First);
            Assert.Equal(40, _Pool.HisSOEHead.Count);
            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.ReadHisSOE(false, _Pool.HisSOEHead, cb)).ReqProg);
            var slots = Enumerable.Range(290, 40).Select(i => i % 300).ToList();
            Assert.Equal(slots.Select(i => T0.AddMinutes(i)), _Pool.HisSOE.Select(s => s.Time));
            Assert.Equal(slots.Select(i => i % 256), _Pool.HisSOE.Select(s => s.Point));
            Assert.Equal(slots.Select(i => i % 2), _Pool.HisSOE.Select(s => s.State));
        }

        [Fact]
        public void ReadCtrlRecHead_and_ReadHisCtrlRec_bring_the_device_records_across_its_wrap()
        {
            for (int i = 0; i < 260; i++)
                _DevPool.HisCtrlRec.Add(new TCtrlRec { CtrlPoint = i % 250, CtrlValue = 1, CtrlData = i % 7, CtrlType = 3, Src = 4, Time = T0.AddSeconds(i) });
            _DevPool.HisCtrlRecHead.First = 250; _DevPool.HisCtrlRecHead.Count = 40; _DevPool.HisCtrlRecHead.MaxBufCount = 260;

            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.ReadCtrlRecHead(false, cb)).ReqProg);
            Assert.Equal(250, _Pool.HisCtrlRecHead.First);
            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.ReadHisCtrlRec(false, _Pool.HisCtrlRecHead, cb)).ReqProg);
            var slots = Enumerable.Range(250, 40).Select(i => i % 260).ToList();
            Assert.Equal(slots.Select(i => new DateTime(2024, 5, 6, 7, 8, 9).AddSeconds(i)), _Pool.HisCtrlRec.Select(r => r.Time));
            Assert.Equal(slots.Select(i => i % 250), _Pool.HisCtrlRec.Select(r => r.CtrlPoint));
            Assert.Equal(slots.Select(i => i % 7), _Pool.HisCtrlRec.Select(r => r.CtrlData));
        }

        [Fact]
        public void ReadDIData_ends_done_with_the_points_read()
        {
            Assert.True(Polled());
            _DevPool.DIData[1].Value = -1; _DevPool.DIData[2].Value = 0;
            var t = Job(cb => _Master.ReadDIData(_Pool.DIData, false, cb));
            Assert.Equal(TaskItem.Progress.DONE, t.ReqProg);
            Assert.Equal(new[] { -1, -1, 0, -1 }, _Pool.DIData.Select(d => d.Value));
        }

        [Fact]
        public void A_device_that_stops_answering_gives_TIMEOUT_and_the_link_restarts_from_the_status_query()
        {
            Assert.True(Polled());
            int syncs = 0, statusQueries = 0;
            // silent from the first clock-sync request on, until the master asks for the link status again
            _Dev.FrameReceived += f =>
            {
                if (f[0] == 0x68 && f[6] == IEC101Frame.C_CS_NA_1 && syncs++ == 0) _Dev.Silent = true;
                if (_Dev.Silent && f[0] == 0x10 && (f[1] & 0x0F) == IEC101Frame.Fun_Request_State) { statusQueries++; _Dev.Silent = false; }
            };
            Assert.Equal(TaskItem.Progress.TIMEOUT, Job(cb => _Master.SyncTime(false, cb)).ReqProg);
            Assert.True(SpinWait.SpinUntil(() => statusQueries == 1, 5000));
            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.SyncTime(false, cb)).ReqProg);
        }

        [Theory]
        [InlineData(0x10, 4)]   // a short frame without its end byte
        [InlineData(0x68, 2)]   // a long frame whose two length bytes differ
        public void After_a_corrupted_reply_the_next_job_ends_DONE(int start, int index)
        {
            Assert.True(Polled());
            _Line.FlipIndex = index; _Line.FlipStart = start;
            // an idle poll's short reply, or else the long reply to the clock sync, is corrupted
            SpinWait.SpinUntil(() => _Line.FlipStart == -1, 500);
            Job(cb => _Master.SyncTime(false, cb));
            Assert.Equal(-1, _Line.FlipStart);
            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.SyncTime(false, cb)).ReqProg);
        }

        [Fact]
        public void A_clock_sync_confirmation_after_its_timeout_leaves_the_master_running()
        {
            Assert.True(Polled());
            int syncs = 0;
            // the link ack of the first clock sync is corrupted, so its confirmation comes after the timeout
            _Dev.FrameReceived += f => { if (f[0] == 0x68 && f[6] == IEC101Frame.C_CS_NA_1 && syncs++ == 0) { _Line.FlipIndex = 4; _Line.FlipStart = 0x10; } };
            Assert.Equal(TaskItem.Progress.TIMEOUT, Job(cb => _Master.SyncTime(false, cb)).ReqProg);
            Thread.Sleep(1000);
            Assert.Equal(TaskItem.Progress.DONE, Job(cb => _Master.SyncTime(false, cb)).ReqProg);
        }

        [Fact]
        public void DOCtrl_with_two_points_ends_in_ERROR_at_once()
        {
            TaskItem task = null;
            _Master.DOCtrl(new List<TDOStru> { new TDOStru(), new TDOStru { Point = 1 } }, false, r => task = (TaskItem)r);
            Assert.Equal(TaskItem.Progress.ERROR, task.ReqProg);
            Assert.Empty(Sent(IEC101Frame.C_SC_NA_1));
        }

        [Fact]
        public void A_negative_confirmation_ends_DOCtrl_in_ERROR()
        {
            _Pool.DOData.Add(new TDOStru { State = 1 });   // the device has no third point
            var t = Job(cb => _Master.DOCtrl(new List<TDOStru> { new TDOStru { Point = 2 } }, false, cb));
            Assert.Equal(TaskItem.Progress.ERROR, t.ReqProg);
            Assert.Single(Sent(IEC101Frame.C_SC_NA_1));
        }
    }
}
