using DeviceMan.Common;
using DeviceMan.Common.Protocol;
using DeviceMan.Config;
using DeviceMan.IEC101;
using DeviceMan.Modbus;
using DeviceMan.Stubs;
using DeviceMan.Type;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Threading;

namespace DeviceMan.Examples
{
    /// <summary>
    /// 每个库一个简短示例，由第一个参数选择。
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                switch (args.Length > 0 ? args[0] : "")
                {
                    case "types": if (args.Length == 2) { Types(args[1]); return 0; } break;
                    case "sort": if (args.Length == 3) { Sort(args[1], args[2]); return 0; } break;
                    case "upgrade": if (args.Length == 2) { Upgrade(args[1]); return 0; } break;
                    case "modbus": if (args.Length >= 5) { Modbus(args); return 0; } break;
                    case "iec101": if (args.Length == 1) { IEC101(); return 0; } break;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            Console.Error.WriteLine("usage: types TEXT | sort DIR name|ext|time | upgrade DB | modbus ADDR FUNC(hex) START COUNT [VALUE] | iec101");
            return 2;
        }

        // 类型：结构体 {mode 枚举, vals Int16[3], name 可见字符串(8)}
        static void Types(string text)
        {
            CType mode = CUserTypeHelper.BuildType(new[] { "Off", "On", "Auto" }, new[] { 0, 1, 2 }, CEnum.Width.Bit8);
            CType vals = CUserTypeHelper.BuildType(typeof(CArray), new CInt16(), 3);
            CType name = CUserTypeHelper.BuildType(typeof(CVisibleString), 8);
            CType st = CUserTypeHelper.BuildType(new[] { "mode", "vals", "name" }, new[] { mode, vals, name },
                new int[3], new int[3], new string[3], new int[3], new int[3], new string[3], new Guid[3]);
            CObject obj = CObjectHelper.CreateInstance(st, "example");
            CObjectHelper.SetBytes(obj, Endian.LittleEndian, new byte[st.ByteCount], CObject.ValueState.Offline);
            CObjectHelper.ParseFromString(obj, text, CObject.ValueState.Offline);
            Console.WriteLine("text:          " + CObjectHelper.GetString(obj, CObject.ValueState.Offline));
            Console.WriteLine("little-endian: " + BitConverter.ToString(CObjectHelper.GetBytes(obj, Endian.LittleEndian, CObject.ValueState.Offline)));
            Console.WriteLine("big-endian:    " + BitConverter.ToString(CObjectHelper.GetBytes(obj, Endian.BigEndian, CObject.ValueState.Offline)));
            CObjectHelper.FreeInstance(obj);
        }

        // 文件排序
        static void Sort(string dir, string by)
        {
            SortOption so = by == "name" ? SortOption.FileName : by == "ext" ? SortOption.Extension
                : by == "time" ? SortOption.CreationTime : (SortOption)(-1);
            if (so < 0) throw new ArgumentException("sort by name, ext or time");
            FileInfo[] files = new DirectoryInfo(dir).GetFiles();
            Array.Sort(files, new FileSort(so));
            foreach (FileInfo f in files)
                Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss}  {1}", f.CreationTime, f.Name);
        }

        // 数据库升级，然后列出每个表的字段
        static void Upgrade(string db)
        {
            string path = Path.GetFullPath(db);
            if (!File.Exists(path)) throw new FileNotFoundException("no such database", path);
            new SQLiteDBHelp(path, "").CheckedSQLiteDB_Column();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + path))
            {
                conn.Open();
                DataTable tables = new DataTable();
                new SQLiteDataAdapter("select name from sqlite_master where type='table' order by name", conn).Fill(tables);
                foreach (DataRow t in tables.Rows)
                {
                    DataTable cols = new DataTable();
                    new SQLiteDataAdapter("pragma table_info('" + t[0] + "')", conn).Fill(cols);
                    string s = t[0] + ":";
                    foreach (DataRow c in cols.Rows) s += " " + c["name"];
                    Console.WriteLine(s);
                }
            }
        }

        // Modbus：经 DCATaskManager 向替身设备（地址1，100个线圈和寄存器）发送一个请求
        static void Modbus(string[] args)
        {
            byte fun = byte.Parse(args[2], NumberStyles.HexNumber);
            int start = int.Parse(args[3]), count = int.Parse(args[4]);
            int value = args.Length > 5 ? int.Parse(args[5]) : 0;
            ModbusDCAFrame req = new ModbusDCAFrame();
            req.Addr = byte.Parse(args[1]);
            req.Fun = fun;
            req.Data[0] = (byte)(start >> 8); req.Data[1] = (byte)start;
            if (fun == 5) value = value != 0 ? 0xFF00 : 0;
            int word = (fun == 5 || fun == 6) ? value : count;
            req.Data[2] = (byte)(word >> 8); req.Data[3] = (byte)word;
            req.DataSize = 4;
            if (fun == 0x0F || fun == 0x10)
            {
                int n = fun == 0x0F ? (count + 7) / 8 : count * 2;
                req.Data[req.DataSize++] = (byte)n;
                for (int i = 0; i < n; i++)
                    req.Data[req.DataSize++] = fun == 0x0F ? (byte)(value != 0 ? 0xFF : 0) : (byte)(i % 2 == 0 ? value >> 8 : value);
            }
            req.bValid = true;

            ModbusDevice dev = new ModbusDevice(1, 100);
            DeviceMan.Modbus.DCATaskManager mgr = new DeviceMan.Modbus.DCATaskManager(dev);
            mgr.Send(req, true);
            Frame fr = null;
            do
            {
                mgr.BeginLoop();
                Frame f;
                if (mgr.Recv(out f)) fr = f;
                mgr.EndLoop();
                Thread.Sleep(10);
            } while (mgr.State != 0);
            mgr.Dispose();

            ModbusDCAFrame res = fr as ModbusDCAFrame;
            if (res == null)
                Console.WriteLine("no reply: gave up");
            else if (res.hasError)
                Console.WriteLine("exception reply: function 0x{0:X2}, code {1}", res.Fun, res.Error);
            else if (fun <= 2)
            {
                string s = "";
                for (int i = 0; i < count; i++) s += ((res.Data[i / 8] >> (i % 8)) & 1) + " ";
                Console.WriteLine("coils {0}..{1}: {2}", start, start + count - 1, s.Trim());
            }
            else if (fun <= 4)
            {
                string s = "";
                for (int i = 0; i < res.DataSize / 2; i++) s += ((res.Data[i * 2] << 8) | res.Data[i * 2 + 1]) + " ";
                Console.WriteLine("registers {0}..{1}: {2}", start, start + count - 1, s.Trim());
            }
            else
            {
                Console.WriteLine("write reply: function 0x{0:X2}, start {1}, {2} {3}", res.Fun, (res.Data[0] << 8) | res.Data[1],
                    fun == 5 || fun == 6 ? "value" : "count", (res.Data[2] << 8) | res.Data[3]);
                string s = "";
                for (int i = start; i < start + (fun >= 0x0F ? count : 1); i++)
                    s += (fun == 5 || fun == 0x0F ? (dev.Coils[i] ? 1 : 0) : dev.Registers[i]) + " ";
                Console.WriteLine("device {0} {1}..: {2}", fun == 5 || fun == 0x0F ? "coils" : "registers", start, s.Trim());
            }
        }

        // IEC101：主站 IEC101DCAInstance 对替身从站（同样布局的数据池）
        static void IEC101()
        {
            CObjectPool pool = NewPool(), devPool = NewPool();
            devPool.DIData[0].Value = -1; devPool.DIData[2].Value = -1;
            devPool.AIData[0] = 100; devPool.AIData[1] = 2000; devPool.AIData[2] = 30000;
            devPool.CounterData[0] = 123456; devPool.CounterData[1] = 7;
            for (int i = 0; i < 3; i++)
                devPool.HisSOE.Add(new TSOE { Point = i, State = i % 2, Time = new DateTime(2024, 5, 6, 7, 8, 9).AddMinutes(i) });
            devPool.HisSOEHead.Count = 3; devPool.HisSOEHead.MaxBufCount = 16;
            IEC101Device dev = new IEC101Device(devPool);
            IEC101DCAInstance master = new IEC101DCAInstance(dev, pool, 1, 1, 2);
            master.Run();

            bool gi = SpinWait.SpinUntil(() => pool.CounterData[0] == devPool.CounterData[0] && pool.AIData[2] == devPool.AIData[2], 5000);
            Console.WriteLine("interrogation: " + (gi ? "done" : "no data"));
            PrintPool(pool);
            Job(dev, "SyncTime", cb => master.SyncTime(false, cb));
            Console.WriteLine("  device clock {0:yyyy-MM-dd HH:mm:ss.fff}", dev.Clock);
            pool.DOData[1].State = 1;
            Job(dev, "DOCtrl point 1 close", cb => master.DOCtrl(new List<TDOStru> { new TDOStru { Point = 1 } }, false, cb));
            Console.WriteLine("  device DO states {0} {1}", devPool.DOData[0].State, devPool.DOData[1].State);
            pool.AOData[0].Value = 1234;
            Job(dev, "AOCtrl point 0 = 1234", cb => master.AOCtrl(new List<TAOStru> { new TAOStru { Point = 0 } }, false, cb));
            Console.WriteLine("  device AO values {0} {1}", devPool.AOData[0].Value, devPool.AOData[1].Value);
            List<BaseDCAInstance.AccessParam> ap = new List<BaseDCAInstance.AccessParam> { new BaseDCAInstance.AccessParam { ObjCatalog = BaseDCAInstance.Catalog.PUB_PARA, ObjIndex = 1 } };
            CObjectHelper.ParseFromString(pool.PubPara[1], "-123456", CObject.ValueState.SV_VALUE);
            Job(dev, "WriteUserData PubPara[1] = -123456", cb => master.WriteUserData(ap, false, cb));
            Console.WriteLine("  device PubPara[1] " + CObjectHelper.GetString(devPool.PubPara[1], CObject.ValueState.DEV_VALUE));
            Job(dev, "ReadUserData PubPara[1]", cb => master.ReadUserData(ap, false, false, cb));
            Console.WriteLine("  master PubPara[1] " + CObjectHelper.GetString(pool.PubPara[1], CObject.ValueState.DEV_VALUE));
            Job(dev, "ReadSOEHead", cb => master.ReadSOEHead(false, cb));
            Console.WriteLine("  head First {0} Count {1} MaxBufCount {2}", pool.HisSOEHead.First, pool.HisSOEHead.Count, pool.HisSOEHead.MaxBufCount);
            Job(dev, "ReadHisSOE", cb => master.ReadHisSOE(false, pool.HisSOEHead, cb));
            foreach (TSOE s in pool.HisSOE)
                Console.WriteLine("  SOE point {0} state {1} at {2:yyyy-MM-dd HH:mm:ss.fff}", s.Point, s.State, s.Time);
            PrintPool(pool);
            master.Dispose();
        }

        static CObjectPool NewPool()
        {
            CObjectPool p = new CObjectPool();
            p.DeviceAddress = 1; p.SysInfoMapAddr = 0x1000; p.AppDataMapAddr = 0x2000; p.PubParaMapAddr = 0x3000;
            p.SGParaMapAddr = 0x4000; p.SoeRecMapAddr = 0x5000; p.CtrlRecMapAddr = 0x6000;
            p.IEC101DIInfoAddr = 0x0001; p.IEC101AIInfoAddr = 0x4001; p.IEC101CounterInfoAddr = 0x6401;
            p.IEC101DOInfoAddr = 0x6001; p.IEC101AOInfoAddr = 0x6201;
            p.SysInfo.Add(NewObj(new CUInt16(), "version"));
            p.PubPara.Add(NewObj(new CUInt16(), "ratio"));
            p.PubPara.Add(NewObj(new CInt32(), "limit"));
            for (int i = 0; i < 4; i++) p.DIData.Add(new TDIStru());
            p.AIData.AddRange(new float[3]);
            p.CounterData.AddRange(new long[2]);
            for (int i = 0; i < 2; i++) { p.DOData.Add(new TDOStru()); p.AOData.Add(new TAOStru()); }
            return p;
        }

        static CObject NewObj(CType t, string name)
        {
            CObject o = CObjectHelper.CreateInstance(t, name);
            CObjectHelper.SetBytes(o, Endian.LittleEndian, new byte[t.ByteCount], CObject.ValueState.Online);
            CObjectHelper.SetBytes(o, Endian.LittleEndian, new byte[t.ByteCount], CObject.ValueState.Offline);
            return o;
        }

        // 运行一个作业，等其回调，并等主站发出下一帧（作业已出队）
        static void Job(IEC101Device dev, string name, Action<AsyncCallback> start)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            TaskItem task = null;
            int frames = 0;
            start(r => { task = r as TaskItem; frames = dev.FrameCount; done.Set(); });
            if (!done.WaitOne(10000)) { Console.WriteLine(name + ": did not end"); return; }
            SpinWait.SpinUntil(() => dev.FrameCount > frames, 2000);
            Console.WriteLine(name + ": " + task.ReqProg);
        }

        static void PrintPool(CObjectPool p)
        {
            string di = "", ai = "", cnt = "";
            foreach (TDIStru d in p.DIData) di += " " + d.Value;
            foreach (float a in p.AIData) ai += " " + a;
            foreach (long c in p.CounterData) cnt += " " + c;
            Console.WriteLine("master pool: DI{0}; AI{1}; counters{2}", di, ai, cnt);
        }
    }
}
