/*
 * Runs an IEC 60870-5-101 master link to one device and maps the device's data into a CObjectPool.
 * The constructor sizes the register areas and starts a poll that keeps itself going: each time a
 * link task ends, OnTaskDone picks the next frame from per-function state machines in _TaskStates,
 * OnCreateReq encodes it, and OnRes decodes the reply, writes the pool and advances those states.
 * The public request methods send nothing themselves; they queue a TaskItem in _UserTaskQueue as a
 * template, and OnTaskDone copies its parameters into fresh link requests one item at a time. With
 * no user task waiting, the link sends class 1 polls, with a general interrogation at most every
 * 30 seconds. The frame count bit in _FCB is shared by every frame that sets FCV.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DeviceMan.Common;
using DeviceMan.Common.Util;
using DeviceMan.Common.Protocol;
using DeviceMan.Type;

namespace DeviceMan.IEC101
{
    /// <summary>
    /// The constructor hands one link task to the base class, and each OnTaskDone call hands
    /// exactly one more. The fields below are therefore changed both from that cycle and from the
    /// public request methods. User TaskItems are never given to the base class; only the link
    /// tasks built in OnTaskDone carry frames.
    /// </summary>
    public class IEC101DCAInstance : BaseDCAInstance
    {
        /// <summary>
        /// Register counts for each data area, where one register is two bytes. They are computed
        /// once in the constructor. For the four object areas and the two record buffers they are
        /// also copied into SysDataHelper's static fields, so the instance constructed last sets
        /// the values every instance sees there.
        /// </summary>
        private int nSysInfoMaxRegCount = 0;
        private int nAppDataMaxRegCount =0;
        private int nPubParaMaxRegCount = 0;
        private int nSGParaMaxRegCount = 0;
        /// <summary>
        /// DI and AI count one register per point. Of the two, only nDIMaxRegCount is read again,
        /// in the text that ReadDIData builds.
        /// </summary>
        private int nDIMaxRegCount = 0;
        private int nAIMaxRegCount = 0;
        /// <summary>
        /// Two registers per counter, which matches the four-byte counter values that OnRes
        /// decodes.
        /// </summary>
        private int nCounterRegCount = 0;
        /// <summary>
        /// Header plus a full record buffer, halved. ReadHisSOE and ReadHisCtrlRec recompute these
        /// two when a device header reports its buffer size.
        /// </summary>
        private int nHisSOERegCount = 0;
        private int nHisCtrlRecRegCount = 0;

        /// <summary>
        /// Frame count bit for the next frame that sets FCV. OnCreateReq copies it into each such
        /// frame and then inverts it. A reset-link frame clears it, so the first variable frame
        /// after a reset carries FCB false, as the IEC 60870-5-101 link layer requires.
        /// </summary>
        private bool _FCB = false;

        /// <summary>
        /// These lengths are handed to DCATaskManager. Only _InfoAddrLen is read again in this
        /// class: every encoder and decoder moves past an information object address by it. Only
        /// the address's first two bytes are ever written or read.
        /// </summary>
        private int _CotLen = 1;
        private int _AsduAddrLen = 1;
        private int _InfoAddrLen = 2;

        /// <summary>
        /// Static, so all instances share it. ReadDIData overwrites it with the DI point count,
        /// DIMapAddr, nDIMaxRegCount and IEC101DIInfoAddr, joined by underscores.
        /// </summary>
        public static string dst = "";

        /// <summary>
        /// State for one function, stored in _TaskStates. SubState holds one of that function's
        /// SUB_ constants. PollParam holds the user request item being served, or null when the
        /// function is busy with no user request, as in the background general interrogation.
        /// </summary>
        private class TaskStateContext
        {
            /// <summary>
            /// Every function's idle substate has the value 0. The reset in OnTaskDone relies on
            /// this when it assigns SUB_GI_IDLE to every non-link function.
            /// </summary>
            public int SubState=0;
            public IEC101PollParam PollParam=null;
        };

        /// <summary>
        /// Environment.TickCount at the end of the last general interrogation. A value of 0 means
        /// none since the last link reset, and OnTaskDone then sends one at its next idle chance.
        /// </summary>
        private int _LastGITick=0;
        /// <summary>
        /// Keys are the seven family constants. The constructor adds all seven, so indexing by any
        /// of them finds an entry.
        /// </summary>
        private IDictionary<int, TaskStateContext> _TaskStates =new Dictionary<int,TaskStateContext>();

        /// <summary>
        /// LINK_OPER's substates track the link layer itself. The request states (QUERY_REQ,
        /// RESET_REQ, CLASS1_REQ) tell OnTaskDone which fixed frame to send next. The WAIT states
        /// tell OnRes which reply it expects.
        /// </summary>
        public const int LINK_OPER = 0;    // 链路运行
        /// <summary>
        /// With SUB_LR_IDLE, and with any state that has no dedicated branch, OnTaskDone scans user
        /// tasks and family states. SUB_LR_WAIT_USER_DATA records that a user data frame was just
        /// sent, and OnRes handles its reply the same way as a class 1 reply.
        /// </summary>
        public const int SUB_LR_IDLE = 0;   // 链路运行_空闲
        public const int SUB_LR_QUERY_REQ = 1;  // 链路运行_查询链路请求
        public const int SUB_LR_QUERY_WAIT_RES = 2; // 链路运行_等待查询链路响应
        public const int SUB_LR_RESET_REQ = 3;  // 链路运行_复位链路请求
        public const int SUB_LR_WAIT_RESET_RES = 4; // 链路运行_等待复位链路响应
        public const int SUB_LR_CLASS1_REQ = 5; // 链路运行_召唤1级数据请求
        public const int SUB_LR_WAIT_CLASS1_RES = 6;    // 链路运行_等待召唤1级数据响应
        public const int SUB_LR_WAIT_USER_DATA = 7; // 链路运行_等待用户报文

        /// <summary>
        /// Time sync ends in SUB_TS_DONE once OnRes sees the activation confirmation. OnTaskDone
        /// then removes the finished item from the head user task.
        /// </summary>
        public const int TIME_SNC = 1;      // 对时
        public const int SUB_TS_IDLE = 0;   // 对时_空闲
        public const int SUB_TS_REQ = 1;    // 对时_对时报文发送请求
        public const int SUB_TS_WAIT_RES = 2;   // 对时_等待对时响应
        public const int SUB_TS_DONE = 3;   // 对时_对时完成

        /// <summary>
        /// The interrogation family serves two callers. One is the background poll, where PollParam
        /// stays null. The other is a user DI read, where PollParam is set; its task completes when
        /// the family returns to idle.
        /// </summary>
        public const int GENERAL_INVOKE = 2;    // 总召唤
        public const int SUB_GI_IDLE = 0;   // 总召唤_等待执行
        public const int SUB_GI_REQ = 1;    // 总召唤_总召唤请求
        public const int SUB_GI_WAIT_RES = 2;   // 总召唤_等待总召唤响应
        public const int SUB_GI_WAIT_TERM_RES = 3;  // 总召唤_等待总召唤终止

        /// <summary>
        /// Control with select. OnRes moves the select confirmation to EXEC, the execute
        /// confirmation to WAIT_TERM, and the termination to DONE. OnTaskDone sends the execute
        /// frame itself on seeing EXEC, so one user request item covers both frames.
        /// </summary>
        public const int DO_CTRL = 3;       // 二遥控制
        public const int SUB_DO_IDLE = 0;   // 二遥控制_等待控制
        public const int SUB_DO_SELECT = 1; // 二遥控制_遥控预置请求
        public const int SUB_DO_WAIT_SELECT = 2;    // 二遥控制_等待遥控预置响应
        public const int SUB_DO_EXEC = 3;    // 二遥控制_遥控执行请求
        public const int SUB_DO_WAIT_EXEC = 4;  // 二遥控制_等待遥控执行响应
        public const int SUB_DO_WAIT_TERM = 5;  // 二遥控制_等待遥控执行终止报文
        public const int SUB_DO_DONE = 6;   // 二遥控制_二遥控制完成

        /// <summary>
        /// Setpoint control has no select and no termination wait: a single activation confirmation
        /// moves WAIT_EXEC straight to DONE.
        /// </summary>
        public const int AO_CTRL = 4;       // 三遥控制
        public const int SUB_AO_IDLE = 0;   // 三遥控制_等待控制
        public const int SUB_AO_EXEC = 1;   // 三遥控制_遥调执行请求
        public const int SUB_AO_WAIT_EXEC = 4;  // 三遥控制_等待遥调执行响应
        public const int SUB_AO_DONE = 5;  // 三遥控制_三遥控制完成

        /// <summary>
        /// Setting reads and writes are served one request item at a time. At DONE, OnTaskDone
        /// removes the head task's first item. It then either finishes the task or sets it back to
        /// IDLE, so its next item is started.
        /// </summary>
        public const int READ_SETTING = 5;  // 读定值
        public const int SUB_RS_IDLE = 0;   // 读定值_等待读取定值
        public const int SUB_RS_READ = 1;   // 读定值_读取定值请求
        public const int SUB_RS_WAIT_READ = 2;  // 读定值_等待读取定值
        public const int SUB_RS_DONE = 3;   // 读定值_读取定值结束

        public const int WRITE_SETTING = 6; // 写定值
        public const int SUB_WS_IDLE = 0;   // 写定值_等待写定值
        public const int SUB_WS_WRITE = 1;  // 写定值_写定值请求
        public const int SUB_WS_WAIT_WRITE = 2; // 写定值_等待写定值
        public const int SUB_WS_DONE = 3;   // 写定值_写定值结束

        /// <summary>
        /// Request parameter carried by each ReqItem. Step is one ScanStep bit that chooses the
        /// frame. FirstReg is a register address, or for controls an information object address,
        /// and RegCount is a register count. The one-argument constructor leaves both numbers at 0.
        /// </summary>
        private class IEC101PollParam
        {
            public IEC101PollParam(uint step)
            {
                Step = step;
            }
            public IEC101PollParam(uint step, int firstReg, int regCount)
            {
                Step = step;
                FirstReg = firstReg;
                RegCount = regCount;
            }
            public uint Step=0;
            public int FirstReg;
            public int RegCount;
        };

        /// <summary>
        /// User tasks waiting to be served. Only the head is ever in progress: OnTaskDone arms a
        /// family from it, marks it DONE, TIMEOUT or ERROR as replies and failures come in, and
        /// then fires its callback and dequeues it.
        /// </summary>
        private Queue<TaskItem> _UserTaskQueue = new Queue<TaskItem>();

        /// <summary>
        /// asduAddrLen, cotLen and infoAddrLen go to the DCATaskManager that moves the frames.
        /// infoAddrLen is also kept here for laying out information objects.
        /// </summary>
        public IEC101DCAInstance(IChannel chn, CObjectPool pool, int asduAddrLen, int cotLen, int infoAddrLen): base(new DCATaskManager(chn, asduAddrLen, cotLen, infoAddrLen), pool)
        {
            _CotLen = cotLen;
            _AsduAddrLen = asduAddrLen;
            _InfoAddrLen = infoAddrLen;

            // 计算系统信息需要的寄存器个数
            foreach (CObject o in pool.SysInfo)
            {
                // Integer halving drops an odd trailing byte of each object, so objects of 4 and
                // of 5 bytes each add 2 registers.
                nSysInfoMaxRegCount += o.GetCType().ByteCount / 2;
            }

            // 计算自由数据区需要的寄存器个数
            foreach (CObject o in pool.AppData)
            {
                nAppDataMaxRegCount += o.GetCType().ByteCount / 2;
            }
            
            // 计算公共定值区需要的寄存器个数
            foreach (CObject o in pool.PubPara)
            {
                nPubParaMaxRegCount += o.GetCType().ByteCount / 2;
            }

            // 计算定值区需要的寄存器个数
            foreach (CObject o in pool.SGPara)
            {
                nSGParaMaxRegCount += o.GetCType().ByteCount / 2;
            }

            // 计算遥信区需要的寄存器个数
            nDIMaxRegCount = _Pool.DIData.Count;

            // 计算遥测区需要的寄存器个数
            nAIMaxRegCount = _Pool.AIData.Count;

            // 计算电度区需要的寄存器个数
            nCounterRegCount = _Pool.CounterData.Count * 2;

            // 计算历史SOE区需要的寄存器个数
            nHisSOERegCount = (System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSOEHead)) +
                            CObjectPool.MaxSOECount * System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSOE_dev))) / 2;

            // 计算历史遥控记录区需要的寄存器个数
            nHisCtrlRecRegCount = (System.Runtime.InteropServices.Marshal.SizeOf(typeof(TCtrlRecHead)) +
                            CObjectPool.MaxCtrlRecCount * System.Runtime.InteropServices.Marshal.SizeOf(typeof(TCtrlRec_dev))) / 2;

            // These are static SysDataHelper fields, so the values written here are shared with
            // every other user of that helper.
            SysDataHelper.nSysInfoMaxRegCount = nSysInfoMaxRegCount;
            SysDataHelper.nAppDataMaxRegCount = nAppDataMaxRegCount;
            SysDataHelper.nPubParaMaxRegCount = nPubParaMaxRegCount;
            SysDataHelper.nSGParaMaxRegCount = nSGParaMaxRegCount;
            SysDataHelper.nSOEBufMaxRegCount = nHisSOERegCount;
            SysDataHelper.nCtrlRecBufMaxRegCount = nHisCtrlRecRegCount;

            // LINK_OPER starts at SUB_LR_QUERY_REQ, so the first frame built is a link status
            // request. The other six families start at 0, their idle substate.
            _TaskStates.Add(LINK_OPER, new TaskStateContext());
            _TaskStates[LINK_OPER].SubState = SUB_LR_QUERY_REQ;
            _TaskStates.Add(TIME_SNC, new TaskStateContext());            
            _TaskStates.Add(DO_CTRL, new TaskStateContext());            
            _TaskStates.Add(AO_CTRL, new TaskStateContext());           
            _TaskStates.Add(WRITE_SETTING, new TaskStateContext());          
            _TaskStates.Add(READ_SETTING, new TaskStateContext());
            _TaskStates.Add(GENERAL_INVOKE, new TaskStateContext());

            // 该任务始终处于运行状态
            TaskItem t = new TaskItem();
            // This first task's only request has a null parameter. OnCreateReq marks such a
            // request ERROR without sending anything. Its done callback is OnTaskDone, which
            // builds the first real frame from the LINK_OPER state.
            t.TaskDoneCallback = new System.AsyncCallback(OnTaskDone);
            AddReqItem(t, null, true);
            base.AddTask(t);
            // Sets the link back to a status request and clears the interrogation timer before the
            // poll cycle runs.
            ResetLink();
        }

        /// <summary>
        /// Only the link state and the interrogation timer are reset here. The other families are
        /// cleared in OnTaskDone while the link sits at SUB_LR_RESET_REQ, which it reaches once the
        /// link status reply arrives.
        /// </summary>
        private void ResetLink()
        {
            _LastGITick = 0;
            _TaskStates[LINK_OPER].SubState = SUB_LR_QUERY_REQ;
        }

        /// <summary>
        /// Runs when each link task ends and queues exactly one new link task, unless the result is
        /// not a TaskItem. First it charges a failed task to the running user task or restarts the
        /// link. Then it picks the next frame from the link state, the head user task and the
        /// family states, and falls back to a class 1 poll.
        /// </summary>
        protected void OnTaskDone(IAsyncResult result)
        {
            if (!(result is TaskItem))
                return;

            TaskItem task = result as TaskItem;
            // TIMEOUT is tested before the general case because TIMEOUT is also "not DONE".
            // Testing in this order keeps the two results apart on the user task.
            if (task.ReqProg == TaskItem.Progress.TIMEOUT)       // 必须先判断超时
            {
                // A failure while a user task is RUNNING is recorded on that task and left for the
                // scan below to finish off. Only a failure outside a user task restarts link
                // initialisation.
                if (_UserTaskQueue.Count > 0 && _UserTaskQueue.Peek().ReqProg == TaskItem.Progress.RUNNING)
                {
                    _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.TIMEOUT;
                }
                else
                {
                    // 可能是链路终止，通讯恢复后从链路初始化开始
                    ResetLink();
                }
                Trace.WriteLine("Read Timeout");                
            }
            else if (task.ReqProg != TaskItem.Progress.DONE)
            {
                if (_UserTaskQueue.Count > 0 && _UserTaskQueue.Peek().ReqProg == TaskItem.Progress.RUNNING)
                {
                    _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.ERROR;
                }
                else
                {
                    // 可能是链路终止，通讯恢复后从链路初始化开始
                    ResetLink();
                }
                Trace.WriteLine("Read Error");
            }

            // While the link waits to be reset, every other family goes back to idle and drops its
            // user parameter. The interrogation timer is cleared so that a general interrogation
            // follows once the link is up again.
            TaskStateContext ctx = _TaskStates[LINK_OPER];
            if (ctx.SubState == SUB_LR_RESET_REQ)
            {
                _LastGITick = 0;
                foreach (KeyValuePair<int, TaskStateContext> pair in _TaskStates)
                {
                    if (pair.Key != LINK_OPER)
                    {
                        pair.Value.SubState = SUB_GI_IDLE;
                        pair.Value.PollParam = null;
                    }   
                }
            }

            // OnTaskDone is this task's done callback as well, which keeps the cycle going.
            TaskItem t = new TaskItem();
            t.TaskDoneCallback = new System.AsyncCallback(OnTaskDone);
            // 根据状态生成扫描帧
            if (ctx.SubState == SUB_LR_QUERY_REQ)
            {
                // Link set-up frames go out on their own. The WAIT state set with each one is what
                // OnRes checks before it accepts a short reply.
                AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollQueryLink), true);
                // 将状态由"发送"变为"等待"
                ctx.SubState = SUB_LR_QUERY_WAIT_RES;
            }
            else if (ctx.SubState == SUB_LR_RESET_REQ)
            {
                AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollResetLink), true);
                // 将状态由"发送"变为"等待"
                ctx.SubState = SUB_LR_WAIT_RESET_RES;
            }
            else if (ctx.SubState == SUB_LR_CLASS1_REQ)
            {
                AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollQueryClass1), true);
                // 将状态由"发送"变为"等待"
                ctx.SubState = SUB_LR_WAIT_CLASS1_RES;
            }
            else
            {
                // Scans user tasks and family states until a frame has been chosen or nothing is
                // pending. A continue restarts the scan after a change that needs no frame, such
                // as completing or dequeuing a task. Every branch that adds a frame instead
                // reaches the break at the end.
                for (; ; )
                {
                    int tc = Environment.TickCount;
                    if (_UserTaskQueue.Count > 0)
                    {
                        // Only the head task is examined; the tasks behind it wait until it is
                        // dequeued.
                        TaskItem tt = _UserTaskQueue.Peek();
                        // An IDLE head task is started. Its first item with an IEC101PollParam
                        // decides which family is armed. Control then falls through to the family
                        // checks below, which send that family's frame in this same pass.
                        if (tt.ReqProg == TaskItem.Progress.IDLE)
                        {
                            tt.ReqProg = TaskItem.Progress.RUNNING;
                            foreach (ReqItem ri in tt.ReqItems)
                            {
                                if (ri.ReqParam is IEC101PollParam)
                                {
                                    IEC101PollParam param = ri.ReqParam as IEC101PollParam;
                                    // Each step maps to one family's request substate and stores
                                    // the user parameter for the frame builders below. Steps that
                                    // are not listed leave every family unchanged.
                                    if (param.Step == (uint)ScanStep.PollReadSetting)
                                    {
                                        _TaskStates[READ_SETTING].SubState = SUB_RS_READ;
                                        _TaskStates[READ_SETTING].PollParam = param;
                                    }
                                    else if (param.Step == (uint)ScanStep.PollDOSel)
                                    {
                                        _TaskStates[DO_CTRL].SubState = SUB_DO_SELECT;
                                        _TaskStates[DO_CTRL].PollParam = param;
                                    }
                                    else if (param.Step == (uint)ScanStep.PollDOExe)
                                    {
                                        _TaskStates[DO_CTRL].SubState = SUB_DO_EXEC;
                                        _TaskStates[DO_CTRL].PollParam = param;
                                    }
                                    else if (param.Step == (uint)ScanStep.PollAOExe)
                                    {
                                        _TaskStates[AO_CTRL].SubState = SUB_AO_EXEC;
                                        _TaskStates[AO_CTRL].PollParam = param;
                                    }
                                    else if (param.Step == (uint)ScanStep.PollWriteSetting)
                                    {
                                        _TaskStates[WRITE_SETTING].SubState = SUB_WS_WRITE;
                                        _TaskStates[WRITE_SETTING].PollParam = param;
                                    }
                                    else if (param.Step == (uint)ScanStep.PollSyncTime)
                                    {
                                        _TaskStates[TIME_SNC].SubState = SUB_TS_REQ;
                                        _TaskStates[TIME_SNC].PollParam = param;
                                    }
                                    else if (param.Step == (uint)ScanStep.PollReadDI)
                                    {
                                        _TaskStates[GENERAL_INVOKE].SubState = SUB_GI_REQ;
                                        _TaskStates[GENERAL_INVOKE].PollParam = param;
                                    }

                                    // Only the first such item is used. A task's items are served
                                    // one after another: the DONE handling below removes the
                                    // finished item and sets the task back to IDLE for the next.
                                    break;
                                }
                            }
                        }
                        else if (tt.ReqProg == TaskItem.Progress.DONE || tt.ReqProg == TaskItem.Progress.TIMEOUT || tt.ReqProg == TaskItem.Progress.ERROR)
                        {
                            // A task with no items left has nothing to inspect. For setting reads,
                            // setting writes and time sync, the family was already set idle when
                            // the last item was removed.
                            if (tt.ReqItems.Count > 0)
                            {
                                ReqItem ri = tt.ReqItems.First.Value;
                                IEC101PollParam param = ri.ReqParam as IEC101PollParam;
                                if (param.Step == (uint)ScanStep.PollReadSetting)
                                {
                                    _TaskStates[READ_SETTING].SubState = SUB_RS_IDLE;
                                    _TaskStates[READ_SETTING].PollParam = null;
                                }
                                else if (param.Step == (uint)ScanStep.PollDOSel)
                                {
                                    _TaskStates[DO_CTRL].SubState = SUB_DO_IDLE;
                                    _TaskStates[DO_CTRL].PollParam = null;
                                }
                                else if (param.Step == (uint)ScanStep.PollDOExe)
                                {
                                    _TaskStates[DO_CTRL].SubState = SUB_DO_IDLE;
                                    _TaskStates[DO_CTRL].PollParam = null;
                                }
                                else if (param.Step == (uint)ScanStep.PollAOExe)
                                {
                                    _TaskStates[AO_CTRL].SubState = SUB_AO_IDLE;
                                    _TaskStates[AO_CTRL].PollParam = null;
                                }
                                else if (param.Step == (uint)ScanStep.PollWriteSetting)
                                {
                                    _TaskStates[WRITE_SETTING].SubState = SUB_WS_IDLE;
                                    _TaskStates[WRITE_SETTING].PollParam = null;
                                }
                                else if (param.Step == (uint)ScanStep.PollSyncTime)
                                {
                                    _TaskStates[TIME_SNC].SubState = SUB_TS_IDLE;
                                    _TaskStates[TIME_SNC].PollParam = null;
                                }
                                else if (param.Step == (uint)ScanStep.PollReadDI)
                                {
                                    _TaskStates[GENERAL_INVOKE].SubState = SUB_GI_IDLE;
                                    _TaskStates[GENERAL_INVOKE].PollParam = null;
                                }
                            }
                            tt.FireTaskDone();
                            _UserTaskQueue.Dequeue();
                            continue;
                        }
                    }
                    else
                    {
                        // With no user task waiting, a general interrogation is sent if none has
                        // ended since the last reset, or if more than 30000 ms have passed since
                        // the last one ended, and none is running. Example: one that ended at tick
                        // 100000 blocks a new one until the tick passes 130000.
                        if (_LastGITick == 0 || (Environment.TickCount - _LastGITick) > 30000)
                        {
                            if (_TaskStates[GENERAL_INVOKE].SubState == SUB_GI_IDLE)
                            {
                                _TaskStates[GENERAL_INVOKE].SubState = SUB_GI_WAIT_RES;
                                ctx.SubState = SUB_LR_WAIT_USER_DATA;
                                // The family's PollParam stays null here, so the termination of
                                // this interrogation completes no user task.
                                AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollGI), true);
                            }
                        }
                    }
                    
                    // The checks run in a fixed order, time sync first, and at most one acts per
                    // pass. A request state sends its frame and ends the scan; a done state
                    // updates the head task and restarts the scan.
                    if (_TaskStates[TIME_SNC].SubState == SUB_TS_REQ)
                    {
                        _TaskStates[TIME_SNC].SubState = SUB_TS_WAIT_RES;
                        ctx.SubState = SUB_LR_WAIT_USER_DATA;
                        AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollSyncTime), true);
                    }
                    else if (_TaskStates[TIME_SNC].SubState == SUB_TS_DONE)
                    {
                        _TaskStates[TIME_SNC].SubState = SUB_TS_IDLE;

                        // The finished item is removed. If items are left, the head goes back to
                        // IDLE, so the next pass arms the family of its new first item.
                        _UserTaskQueue.Peek().ReqItems.RemoveFirst();
                        if (_UserTaskQueue.Peek().ReqItems.Count == 0)
                        {
                            _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.DONE;
                        }
                        else
                        {
                            _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.IDLE;
                        }
                        continue;
                    }
                    else if (_TaskStates[DO_CTRL].SubState == SUB_DO_SELECT)
                    {
                        _TaskStates[DO_CTRL].SubState = SUB_DO_WAIT_SELECT;
                        ctx.SubState = SUB_LR_WAIT_USER_DATA;
                        // Select and execute both take the address from the stored user parameter.
                        // The execute frame is built on the pass after OnRes accepts the select
                        // confirmation, from that same stored parameter, whose own Step is still
                        // PollDOSel.
                        AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollDOSel, _TaskStates[DO_CTRL].PollParam.FirstReg, _TaskStates[DO_CTRL].PollParam.RegCount), true);
                    }
                    else if (_TaskStates[DO_CTRL].SubState == SUB_DO_EXEC)
                    {
                        _TaskStates[DO_CTRL].SubState = SUB_DO_WAIT_EXEC;
                        ctx.SubState = SUB_LR_WAIT_USER_DATA;
                        AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollDOExe, _TaskStates[DO_CTRL].PollParam.FirstReg, _TaskStates[DO_CTRL].PollParam.RegCount), true);
                    }
                    else if (_TaskStates[DO_CTRL].SubState == SUB_DO_DONE)
                    {
                        // Control completion marks the head task DONE but keeps its item. On the
                        // next pass the finishing branch above frees the DO family again, fires
                        // the callback and dequeues the task.
                        _TaskStates[DO_CTRL].SubState = SUB_DO_IDLE;
                        _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.DONE;
                        continue;
                    }
                    else if (_TaskStates[AO_CTRL].SubState == SUB_AO_EXEC)
                    {
                        _TaskStates[AO_CTRL].SubState = SUB_AO_WAIT_EXEC;
                        ctx.SubState = SUB_LR_WAIT_USER_DATA;
                        AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollAOExe, _TaskStates[AO_CTRL].PollParam.FirstReg, _TaskStates[AO_CTRL].PollParam.RegCount), true);
                    }
                    else if (_TaskStates[AO_CTRL].SubState == SUB_AO_DONE)
                    {
                        _TaskStates[AO_CTRL].SubState = SUB_AO_IDLE;
                        // As with DO control, the item stays until the finishing branch dequeues
                        // the task.
                        _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.DONE;
                        continue;
                    }
                    else if (_TaskStates[READ_SETTING].SubState == SUB_RS_READ)
                    {
                        _TaskStates[READ_SETTING].SubState = SUB_RS_WAIT_READ;
                        ctx.SubState = SUB_LR_WAIT_USER_DATA;
                        // Each setting read frame covers only the current item's register range. A
                        // long read queued by ReadUserData therefore takes one frame per item.
                        AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollReadSetting, _TaskStates[READ_SETTING].PollParam.FirstReg, _TaskStates[READ_SETTING].PollParam.RegCount), true);
                    }
                    else if (_TaskStates[READ_SETTING].SubState == SUB_RS_DONE)
                    {
                        _TaskStates[READ_SETTING].SubState = SUB_RS_IDLE;

                        // Same item handling as time sync. A task with several read chunks
                        // alternates between IDLE and RUNNING until its last chunk is confirmed.
                        _UserTaskQueue.Peek().ReqItems.RemoveFirst();
                        if (_UserTaskQueue.Peek().ReqItems.Count == 0)
                        {
                            _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.DONE;
                        }
                        else
                        {
                            _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.IDLE;
                        }
                        continue;
                    }
                    else if (_TaskStates[WRITE_SETTING].SubState == SUB_WS_WRITE)
                    {
                        _TaskStates[WRITE_SETTING].SubState = SUB_WS_WAIT_WRITE;
                        ctx.SubState = SUB_LR_WAIT_USER_DATA;
                        // The register values are not in the parameter. OnCreateReq reads them
                        // from the pool when this frame is built.
                        AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollWriteSetting, _TaskStates[WRITE_SETTING].PollParam.FirstReg, _TaskStates[WRITE_SETTING].PollParam.RegCount), true);
                    }
                    else if (_TaskStates[WRITE_SETTING].SubState == SUB_WS_DONE)
                    {
                        _TaskStates[WRITE_SETTING].SubState = SUB_WS_IDLE;

                        _UserTaskQueue.Peek().ReqItems.RemoveFirst();
                        if (_UserTaskQueue.Peek().ReqItems.Count == 0)
                        {
                            _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.DONE;
                        }
                        else
                        {
                            _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.IDLE;
                        }
                        continue;
                    }
                    else if (_TaskStates[GENERAL_INVOKE].SubState == SUB_GI_REQ)
                    {
                        // 召唤遥信：发送总召唤
                        _TaskStates[GENERAL_INVOKE].SubState = SUB_GI_WAIT_RES;
                        ctx.SubState = SUB_LR_WAIT_USER_DATA;
                        // A user DI read is served by the same PollGI frame that the background
                        // poll sends.
                        AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollGI), true);
                    }
                    else if (_TaskStates[GENERAL_INVOKE].SubState == SUB_GI_IDLE && _TaskStates[GENERAL_INVOKE].PollParam != null)
                    {
                        // 总召唤终止，遥信已读到
                        _TaskStates[GENERAL_INVOKE].PollParam = null;
                        _UserTaskQueue.Peek().ReqProg = TaskItem.Progress.DONE;
                        continue;
                    }
                    // No family needs action in this pass.
                    break;
                }
            }

            // When nothing was chosen, including when a family only waits for a reply, a class 1
            // poll keeps the link busy. Confirmations, terminations and spontaneous data reach
            // OnRes in the replies to such polls, whatever request they answer.
            if (t.ReqItems.Count == 0)
            {
                ctx.SubState = SUB_LR_WAIT_CLASS1_RES;
                AddReqItem(t, new IEC101PollParam((uint)ScanStep.PollQueryClass1), true);
            }

            base.AddTask(t);
        }

        /// <summary>
        /// Appends one request item to a task. Every item expects a response, and OnReqDone is its
        /// completion callback. isRW is passed through unchanged: WriteUserData passes false, and
        /// every other caller passes true.
        /// </summary>
        private void AddReqItem(TaskItem task, IEC101PollParam param, bool isRW)
        {
            ReqItem ri = new ReqItem();
            ri.IsRW = isRW;
            ri.HasRes = true;
            ri.ReqDoneCallback = new System.AsyncCallback(OnReqDone);
            ri.ReqProg = ReqItem.Progress.IDLE;
            ri.ReqParam = param;
            task.ReqItems.AddLast(ri);
        }

        /// <summary>
        /// Checks that count bytes starting at offset lie within both the declared info length and
        /// the buffer, so a short frame stops decoding instead of indexing past its data. With
        /// infoLength 10, offset 8 and count 3 it returns false, since 11 exceeds 10. Negative
        /// offsets and counts are rejected.
        /// </summary>
        private static bool HasInfoBytes(IEC101DPAFrame res, int offset, int count)
        {
            return offset >= 0 && count >= 0
                && offset + count <= res.infoLength
                && offset + count <= res.infoData.Length;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        
        /// <summary>
        /// 开始进行通讯
        /// </summary>
        public override void Run()
        {
            base.Run();
        }
        
        /// <summary>
        /// Builds and sends the frame for one link request. The step bits are tested in a fixed
        /// order and the first set bit chooses the branch. A branch that cannot build its frame
        /// marks the request ERROR and returns before the send and before its FCB inversion, so the
        /// next frame reuses the current FCB.
        /// </summary>
        protected override void OnCreateReq(ReqItem req)
        {
            int len = 0;
            IEC101DCAFrame f = new IEC101DCAFrame();
            IEC101PollParam param =req.ReqParam as IEC101PollParam;
            if (param == null)
            {
                // 没有参数，不应该走到这儿
                req.ReqProg = ReqItem.Progress.ERROR;
            }
            else
            {
                // The link address and the ASDU common address both come from the pool's
                // DeviceAddress, and every frame is sent as a primary frame.
                f.linkAddr = _Pool.DeviceAddress;
                f.asduAddr = _Pool.DeviceAddress;

                f.fPRM = true;

                if ((param.Step & (uint)ScanStep.PollQueryLink) != 0)
                {
                    // 招链路状态
                    f.isShortMsg = true;
                    f.bRW = true;

                    // 固定帧中FCV/FCB无效
                    f.fFCV = false;

                    // 链路召唤
                    f.fun = IEC101Frame.Fun_Request_State;

                    f.bValid = true;
                }
                else if ((param.Step & (uint)ScanStep.PollResetLink) != 0)
                {
                    // 复位链路
                    f.isShortMsg = true;
                    f.bRW = true;
                    
                    // 固定帧中FCV/FCB无效
                    f.fFCV = false;

                    // A link reset restarts frame counting, so the next frame with FCV set carries
                    // FCB false.
                    f.fun = IEC101Frame.Fun_Reset;
                    _FCB = false;
                }
                else if ((param.Step & (uint)ScanStep.PollQueryClass1) != 0)
                {
                    // 招1级数据
                    f.isShortMsg = true;
                    f.bRW = true;
                    
                    f.fFCV = true;
                    // Class 1 polls carry the current bit and then invert it, so successive polls
                    // after a reset carry false, true, false, and so on.
                    f.fFCB = _FCB;

                    f.fun = IEC101Frame.Fun_Req_Class1;

                    // 换状态
                    _FCB = !_FCB;
                }
                else if ((param.Step & (uint)ScanStep.PollWriteSetting) != 0)
                {
                    // 写定值
                    f.isShortMsg = false;
                    f.bRW = true;

                    f.fFCV = true;
                    f.fFCB = _FCB;

                    // 用户数据
                    f.fun = IEC101Frame.Fun_Data_Xmit;
                    
                    // 激活
                    f.cot = IEC101Frame.Cot_Act;

                    // Sequence mode: one start address followed by RegCount consecutive two-byte
                    // registers, filled by SysDataHelper from the pool with
                    // CObject.ValueState.SV_VALUE. For FirstReg 0x0123, RegCount 3 and a 2-byte
                    // address, the payload is 23 01 followed by six data bytes, and infoLength is
                    // 8.
                    f.asduType = IEC101Frame.ASDU_WriteSetting;
                    f.sq = true;
                    f.infoCount = param.RegCount;

                    len = 0;
                    // The address is written little-endian from its low 16 bits. With a 3-byte
                    // address length the third byte is skipped over, not written.
                    f.infoData[len] = (byte)param.FirstReg;
                    f.infoData[len + 1] = (byte)(param.FirstReg >> 8);
                    len += _InfoAddrLen;

                    int ret = SysDataHelper.ReadSysData(_Pool, CObject.ValueState.SV_VALUE, param.FirstReg, f.infoData, len, f.infoCount);
                    len += f.infoCount * 2;

                    // A failed pool read stops before the send, so nothing goes out and the
                    // request reports ERROR.
                    if (ret != 0)
                    {
                        req.ReqProg = ReqItem.Progress.ERROR;
                        return;
                    }

                    f.infoLength = len;

                    // 换状态
                    _FCB = !_FCB;
                }
                else if ((param.Step & (uint)ScanStep.PollReadSetting) != 0)
                {
                    // 读定值
                    f.isShortMsg = false;
                    f.bRW = true;

                    f.fFCV = true;
                    f.fFCB = _FCB;

                    f.fun = IEC101Frame.Fun_Data_Xmit;
                    f.cot = IEC101Frame.Cot_Act;

                    // A read request carries one object: the start address, then a two-byte
                    // register count. For FirstReg 0x0200 and RegCount 10 the payload is 00 02 0A
                    // 00, and infoLength is 4.
                    f.asduType = IEC101Frame.ASDU_ReadSetting;
                    f.sq = true;
                    f.infoCount = 1;

                    len = 0;
                    f.infoData[len] = (byte)param.FirstReg;
                    f.infoData[len + 1] = (byte)(param.FirstReg >> 8);
                    len += _InfoAddrLen;

                    // 寄存器个数
                    f.infoData[len++] = (byte)param.RegCount;
                    f.infoData[len++] = (byte)(param.RegCount >> 8);

                    f.infoLength = len;

                    // 换状态
                    _FCB = !_FCB;
                }
                else if ((param.Step & (uint)ScanStep.PollDOSel) != 0)
                {
                    // 遥控预置
                    f.isShortMsg = false;
                    f.bRW = true;

                    f.fFCV = true;
                    f.fFCB = _FCB;

                    f.fun = IEC101Frame.Fun_Data_Xmit;
                    f.cot = IEC101Frame.Cot_Act;

                    // 单命令
                    f.asduType = IEC101Frame.C_SC_NA_1;
                    f.sq = false;
                    f.infoCount = 1;

                    len = 0;

                    // 数据对象地址
                    f.infoData[len] = (byte)param.FirstReg;
                    f.infoData[len + 1] = (byte)(param.FirstReg >> 8);
                    len += _InfoAddrLen;

                    // The address must fall inside the DO block that starts at IEC101DOInfoAddr.
                    // Bit 0 of the pool's DOData state at that offset chooses on or off; with base
                    // 100, FirstReg 102 reads DOData[2]. Outside the block the request fails
                    // without sending.
                    if (param.FirstReg >= _Pool.IEC101DOInfoAddr && param.FirstReg < _Pool.IEC101DOInfoAddr + _Pool.DOData.Count)
                    {
                        // The select values 129 and 128 differ from the execute values 1 and 0
                        // only in the top bit. In the single command qualifier that bit marks a
                        // select rather than an execute.
                        if ((_Pool.DOData[param.FirstReg - _Pool.IEC101DOInfoAddr].State & 1) > 0)
                        {
                            // 请求合闸预置
                            f.infoData[len++] = 129;
                        }
                        else
                        {
                            // 请求分闸预置
                            f.infoData[len++] = 128;
                        }
                    }
                    else
                    {
                        req.ReqProg = ReqItem.Progress.ERROR;
                        return;
                    }

                    f.infoLength = len;

                    // 换状态
                    _FCB = !_FCB;
                }
                else if ((param.Step & (uint)ScanStep.PollDOExe) != 0)
                {
                    // 遥控执行
                    f.isShortMsg = false;
                    f.bRW = true;

                    f.fFCV = true;
                    f.fFCB = _FCB;

                    f.fun = IEC101Frame.Fun_Data_Xmit;
                    f.cot = IEC101Frame.Cot_Act;

                    // 单命令
                    f.asduType = IEC101Frame.C_SC_NA_1;
                    f.sq = false;
                    f.infoCount = 1;

                    len = 0;

                    // 数据对象地址
                    f.infoData[len] = (byte)param.FirstReg;
                    f.infoData[len + 1] = (byte)(param.FirstReg >> 8);
                    len += _InfoAddrLen;

                    // Same range check and state bit as the select frame, but with the top bit
                    // clear.
                    if (param.FirstReg >= _Pool.IEC101DOInfoAddr && param.FirstReg < _Pool.IEC101DOInfoAddr + _Pool.DOData.Count)
                    {
                        if ((_Pool.DOData[param.FirstReg - _Pool.IEC101DOInfoAddr].State & 1) > 0)
                        {
                            // 请求合闸执行
                            f.infoData[len++] = 1;
                        }
                        else
                        {
                            // 请求分闸执行
                            f.infoData[len++] = 0;
                        }
                    }
                    else
                    {
                        req.ReqProg = ReqItem.Progress.ERROR;
                        return;
                    }

                    f.infoLength = len;

                    // 换状态
                    _FCB = !_FCB;
                }
                else if ((param.Step & (uint)ScanStep.PollAOExe) != 0)
                {
                    // 遥调执行
                    f.isShortMsg = false;
                    f.bRW = true;

                    f.fFCV = true;
                    f.fFCB = _FCB;

                    f.fun = IEC101Frame.Fun_Data_Xmit;
                    f.cot = IEC101Frame.Cot_Act;

                    f.asduType = IEC101Frame.C_SE_NA_1;
                    f.sq = false;
                    f.infoCount = 1;

                    len = 0;

                    // 数据对象地址
                    f.infoData[len] = (byte)param.FirstReg;
                    f.infoData[len + 1] = (byte)(param.FirstReg >> 8);
                    len += _InfoAddrLen;

                    // The value is read from the pool's AOData when the frame is built, not from
                    // the caller's list. It is cast to ushort and written little-endian, followed
                    // by a zero qualifier: a value of 1000 gives E8 03 00 after the address.
                    if (param.FirstReg >= _Pool.IEC101AOInfoAddr && param.FirstReg < _Pool.IEC101AOInfoAddr + _Pool.AOData.Count)
                    {
                        ushort usValue = (ushort)_Pool.AOData[param.FirstReg - _Pool.IEC101AOInfoAddr].Value;

                        f.infoData[len++] = (byte)usValue;
                        f.infoData[len++] = (byte)(usValue >> 8);

                        // 限定词
                        f.infoData[len++] = 0;
                    }
                    else
                    {
                        req.ReqProg = ReqItem.Progress.ERROR;
                        return;
                    }

                    f.infoLength = len;

                    // 换状态
                    _FCB = !_FCB;
                }
                else if ((param.Step & (uint)ScanStep.PollGI) != 0)
                {
                    // 总召唤
                    f.isShortMsg = false;
                    f.bRW = true;

                    f.fFCV = true;
                    f.fFCB = _FCB;

                    f.fun = IEC101Frame.Fun_Data_Xmit;
                    f.cot = IEC101Frame.Cot_Act;

                    // 总召唤命令
                    f.asduType = IEC101Frame.C_IC_NA_1;
                    f.infoCount = 1;

                    len = 0;
                    // 信息对象地址
                    f.infoData[len] = 0;
                    f.infoData[len + 1] = 0;
                    len += _InfoAddrLen;
                    // 召唤限定词
                    f.infoData[len++] = IEC101Frame.QOI_RESPOND_ALL; 
                    f.infoLength = len;

                    // 换状态
                    _FCB = !_FCB;
                }
                else if ((param.Step & (uint)ScanStep.PollSyncTime) != 0)
                {
                    // 发送定时对时报文
                    f.isShortMsg = false;
                    f.bRW = true;
                    f.fFCV = true;
                    f.fFCB = _FCB;
                    f.fun = IEC101Frame.Fun_Data_Xmit;
                    f.cot = IEC101Frame.Cot_Act;

                    // 时钟同步命令
                    f.asduType = IEC101Frame.C_CS_NA_1;
                    f.infoCount = 1;

                    len = 0;
                    // 信息对象地址
                    f.infoData[len] = 0;
                    f.infoData[len + 1] = 0;
                    len += _InfoAddrLen;

                    // 设置值
                    DateTime now = DateTime.Now;
                    int iMilliseconds = now.Millisecond + now.Second * 1000;

                    f.infoData[len++] = (byte)(iMilliseconds & 0xff);
                    f.infoData[len++] = (byte)((iMilliseconds >> 8) & 0xff);
                    f.infoData[len++] = (byte)(now.Minute & 0x3f);
                    f.infoData[len++] = (byte)(now.Hour & 0x1f);
                    f.infoData[len++] = (byte)(now.Day & 0x1f);
                    f.infoData[len++] = (byte)(now.Month & 0x3f);
                    f.infoData[len++] = (byte)(now.Year % 100);

                    f.infoLength = len;

                    // 换状态
                    _FCB = !_FCB;
                }
                
                // bValid is set whichever branch ran. The second Send argument is false only for
                // the silent-transmit function code.
                f.bValid = true;

                if (f.bValid)
                {
                    // 发送报文
                    _TaskMgr.Send(f, f.fun != IEC101Frame.Fun_Silence_Data_Xmit);
                }
            }
        }

        /// <summary>
        /// Handles one reply. Long user-data frames are decoded by ASDU type into the pool or into
        /// family state. Then the link state advances from the frame kind and its ACD bit, and the
        /// base handler runs. The early returns skip the base handler; most other failures only
        /// mark the request and carry on.
        /// </summary>
        protected override void OnRes(ReqItem req, Frame fr)
        {
            IEC101DPAFrame res = fr as IEC101DPAFrame;
            if (res == null)
            {
                // 不可能出现
                req.ReqProg = ReqItem.Progress.ERROR;
                return;
            }

            IEC101PollParam param = req.ReqParam as IEC101PollParam;
            if (param == null)
            {
                req.ReqProg = ReqItem.Progress.ERROR;
                return;
            }

            int len = 0;

            TaskStateContext ctx = _TaskStates[LINK_OPER];

            // Long frames are decoded only when the function code is ACK_User_Data. Other long
            // frames, and all short frames, go straight to the link step.
            if (!res.isShortMsg)
            {
                // 数据帧
                if (res.fun == IEC101Frame.ACK_User_Data)   // 用户数据响应
                {
                    switch (res.asduType)
                    {
                        // In sequence mode the first address is read once and each element is a
                        // single byte whose address rises by one; otherwise each element carries
                        // its own address. Bit 0 gives on (-1 in the pool) or off (0). Example:
                        // 2-byte addresses, IEC101DIInfoAddr 1, data 01 00 01 00 set DI 0 on and
                        // DI 1 off.
                        case IEC101Frame.M_SP_NA_1:	// 单点信息
                            {
                                len = 0;

                                int fI = 0;
                                if (res.sq)
                                {
                                    // 顺序
                                    if (!HasInfoBytes(res, len, Math.Max(_InfoAddrLen, 2)))
                                    {
                                        break;
                                    }

                                    fI = res.infoData[len] + res.infoData[len + 1] * 256;

                                    len += _InfoAddrLen;

                                    for (int i = 0; i < res.infoCount; i++)
                                    {
                                        if (!HasInfoBytes(res, len, 1))
                                        {
                                            break;
                                        }

                                        // Points outside the pool's DI block are skipped, but the
                                        // offset and the address still advance, so the later
                                        // elements stay aligned.
                                        int di = fI - _Pool.IEC101DIInfoAddr;

                                        if (di < 0 || di >= _Pool.DIData.Count)
                                        {
                                            // 说明返回的是无效遥信
                                            len++;
                                            fI++;
                                            continue;
                                        }

                                        int xV = res.infoData[len];

                                        _Pool.SetDIValue(di, ((xV & 1) == 1 ? -1 : 0));

                                        len++;

                                        fI++;
                                    }
                                }
                                else
                                {
                                    // 非顺序
                                    for (int i = 0; i < res.infoCount; i++)
                                    {
                                        if (!HasInfoBytes(res, len, _InfoAddrLen + 1))
                                        {
                                            break;
                                        }

                                        fI = res.infoData[len] + res.infoData[len + 1] * 256;

                                        len += _InfoAddrLen;

                                        int di = fI - _Pool.IEC101DIInfoAddr;

                                        if (di < 0 || di >= _Pool.DIData.Count)
                                        {
                                            // 说明返回的是无效遥信
                                            len++;
                                            continue;
                                        }

                                        int xV = res.infoData[len];

                                        _Pool.SetDIValue(di, ((xV & 1) == 1 ? -1 : 0));

                                        len++;
                                    }
                                }
                            }
                            break;
                        // Each element is a two-byte signed value followed by a quality byte that
                        // is not read. Bytes 18 FC give (short)0xFC18 = -1000, which is stored as
                        // -1000f.
                        case IEC101Frame.M_ME_NA_1: // 测量值
                            {
                                len = 0;

                                int fI = 0;
                                if (res.sq)
                                {
                                    if (!HasInfoBytes(res, len, Math.Max(_InfoAddrLen, 2)))
                                    {
                                        break;
                                    }

                                    fI = res.infoData[len] + res.infoData[len + 1] * 256;

                                    len += _InfoAddrLen;

                                    for (int i = 0; i < res.infoCount; i++)
                                    {
                                        if (!HasInfoBytes(res, len, 3))
                                        {
                                            break;
                                        }

                                        int ai = fI - _Pool.IEC101AIInfoAddr;

                                        if (ai < 0 || ai >= _Pool.AIData.Count)
                                        {
                                            // 说明返回的是无效遥测
                                            len+=3;
                                            fI++;
                                            continue;
                                        }

                                        int xV = (short)(res.infoData[len] + res.infoData[len + 1] * 256);

                                        _Pool.SetAIValue(ai, (float)xV);

                                        len+=3;

                                        fI++;
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < res.infoCount; i++)
                                    {
                                        if (!HasInfoBytes(res, len, _InfoAddrLen + 3))
                                        {
                                            break;
                                        }

                                        fI = res.infoData[len] + res.infoData[len + 1] * 256;

                                        len += _InfoAddrLen;

                                        int ai = fI - _Pool.IEC101AIInfoAddr;

                                        if (ai < 0 || ai >= _Pool.AIData.Count)
                                        {
                                            // 说明返回的是无效遥测
                                            len+=3;
                                            continue;
                                        }

                                        int xV = (short)(res.infoData[len] + res.infoData[len + 1] * 256);

                                        _Pool.SetAIValue(ai, (float)xV);

                                        len+=3;
                                    }
                                }
                            }
                            break;
                        // Each element is a four-byte little-endian count followed by one more
                        // byte that is skipped. Bytes 10 27 00 00 give 10000.
                        case IEC101Frame.M_IT_NA_1:	// 电度量
                            {
                                len = 0;

                                int fI = 0;
                                if (res.sq)
                                {
                                    if (!HasInfoBytes(res, len, Math.Max(_InfoAddrLen, 2)))
                                    {
                                        break;
                                    }

                                    fI = res.infoData[len] + res.infoData[len + 1] * 256;

                                    len += _InfoAddrLen;

                                    for (int i = 0; i < res.infoCount; i++)
                                    {
                                        if (!HasInfoBytes(res, len, 5))
                                        {
                                            break;
                                        }

                                        int ci = fI - _Pool.IEC101CounterInfoAddr;

                                        if (ci < 0 || ci >= _Pool.CounterData.Count)
                                        {
                                            // 说明返回的是无效电度
                                            len +=5;
                                            fI++;
                                            continue;
                                        }

                                        long xV = res.infoData[len] + res.infoData[len + 1] * 256
                                            + res.infoData[len + 2] * 65536 + res.infoData[len + 3] * 65536 * 256;

                                        _Pool.SetCounterValue(ci, xV);

                                        len += 5;

                                        fI++;
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < res.infoCount; i++)
                                    {
                                        if (!HasInfoBytes(res, len, _InfoAddrLen + 5))
                                        {
                                            break;
                                        }

                                        fI = res.infoData[len] + res.infoData[len + 1] * 256;

                                        len += _InfoAddrLen;

                                        int ci = fI - _Pool.IEC101CounterInfoAddr;

                                        if (ci < 0 || ci >= _Pool.CounterData.Count)
                                        {
                                            // 说明返回的是无效电度
                                            len +=5;
                                            continue;
                                        }

                                        long xV = res.infoData[len] + res.infoData[len + 1] * 256
                                            + res.infoData[len + 2] * 65536 + res.infoData[len + 3] * 65536 * 256;

                                        _Pool.SetCounterValue(ci, xV);

                                        len += 5;
                                    }
                                }
                            }
                            break;
                        // Each element is one quality byte and a seven-byte CP56Time2a time. A
                        // record gets a new Guid, the DI index and state 1 or 0 from bit 0, and is
                        // added only when the time converts. Out-of-range points and unconvertible
                        // times are dropped but still use up eight bytes.
                        case IEC101Frame.M_SP_TB_1:	// 带时标的单点信息(SOE)
                            {
                                len = 0;

                                int fI = 0;
                                if (res.sq)
                                {
                                    // 顺序
                                    if (!HasInfoBytes(res, len, Math.Max(_InfoAddrLen, 2)))
                                    {
                                        break;
                                    }

                                    fI = res.infoData[len] + res.infoData[len + 1] * 256;

                                    len += _InfoAddrLen;

                                    for (int i = 0; i < res.infoCount; i++)
                                    {
                                        if (!HasInfoBytes(res, len, 8))
                                        {
                                            break;
                                        }

                                        TSOE newSOE = new TSOE();

                                        newSOE.Id = Guid.NewGuid();

                                        int di = fI - _Pool.IEC101DIInfoAddr;

                                        if (di >= 0 && di < _Pool.DIData.Count)
                                        {
                                            newSOE.Point = di;

                                            int xV = res.infoData[len];

                                            newSOE.State = (xV & 1) == 1 ? 1 : 0;

                                            // The time starts right after the quality byte, and
                                            // the record is stored only when ConvertCP56ToDateTime
                                            // reports success.
                                            if (IEC101Frame.ConvertCP56ToDateTime(res.infoData, len + 1, 7, out newSOE.Time))
                                            {
                                                _Pool.AddSOE(newSOE);
                                            }
                                        }

                                        len += 8;//SIQ + CP56Time

                                        fI++;
                                    }
                                }
                                else
                                {
                                    // 非顺序
                                    for (int i = 0; i < res.infoCount; i++)
                                    {
                                        if (!HasInfoBytes(res, len, _InfoAddrLen + 8))
                                        {
                                            break;
                                        }

                                        TSOE newSOE = new TSOE();

                                        newSOE.Id = Guid.NewGuid();

                                        fI = res.infoData[len] + res.infoData[len + 1] * 256;

                                        len += _InfoAddrLen;

                                        int di = fI - _Pool.IEC101DIInfoAddr;

                                        if (di >= 0 && di < _Pool.DIData.Count)
                                        {
                                            newSOE.Point = di;

                                            int xV = res.infoData[len];

                                            newSOE.State = (xV & 1) == 1 ? 1 : 0;

                                            if (IEC101Frame.ConvertCP56ToDateTime(res.infoData, len + 1, 7, out newSOE.Time))
                                            {
                                                _Pool.AddSOE(newSOE);
                                            }
                                        }

                                        len += 8;
                                    }
                                }
                            }
                            break;
                        // A setting read reply is accepted only as an activation confirmation. A
                        // negative one fails the request and leaves the family waiting.
                        case IEC101Frame.ASDU_SettingData:    // 读定值响应
                            {
                                if (res.cot == IEC101Frame.Cot_Actcon)
                                {
                                    if (res.pn)
                                    {
                                        req.ReqProg = ReqItem.Progress.ERROR;
                                    }
                                    else if (_TaskStates[READ_SETTING].SubState == SUB_RS_WAIT_READ)
                                    {
                                        len = 0;
                                        // The register count comes from the info length, not from
                                        // infoCount. With infoLength 12 and a 2-byte address, 5
                                        // registers starting at the reply's address go into the
                                        // pool with CObject.ValueState.DEV_VALUE.
                                        int infoCount = (res.infoLength - _InfoAddrLen)/2;

                                        if (!HasInfoBytes(res, len, Math.Max(_InfoAddrLen, 2)) || infoCount < 0 || !HasInfoBytes(res, _InfoAddrLen, infoCount * 2))
                                        {
                                            req.ReqProg = ReqItem.Progress.ERROR;
                                        }
                                        else
                                        {
                                            int fI = res.infoData[len] + res.infoData[len + 1] * 256;
                                            // 消息地址
                                            len += _InfoAddrLen;

                                            int ret = SysDataHelper.WriteSysData(_Pool, CObject.ValueState.DEV_VALUE, fI, res.infoData, len, infoCount);
                                            if (ret != 0)
                                            {
                                                req.ReqProg = ReqItem.Progress.ERROR;
                                            }
                                        }

                                        // The family reaches DONE even when the data were
                                        // rejected, so the user task moves on. The failure is left
                                        // on the request as ERROR.
                                        _TaskStates[READ_SETTING].SubState = SUB_RS_DONE;
                                    }
                                }
                                else
                                {
                                    req.ReqProg = ReqItem.Progress.ERROR;
                                }
                            }
                            break;
                        // Confirmations move the control from select to execute, and then on to
                        // waiting for termination. A termination outside WAIT_TERM is ignored, and
                        // any other cause fails the request.
                        case IEC101Frame.C_SC_NA_1:    // 遥控
                            {
                                if (res.cot == IEC101Frame.Cot_Actcon)
                                {
                                    if (res.pn)
                                    {
                                        req.ReqProg = ReqItem.Progress.ERROR;
                                    }
                                    else if (_TaskStates[DO_CTRL].SubState == SUB_DO_WAIT_SELECT)
                                    {
                                        // 预置确认，开始执行
                                        _TaskStates[DO_CTRL].SubState = SUB_DO_EXEC;
                                    }
                                    else if (_TaskStates[DO_CTRL].SubState == SUB_DO_WAIT_EXEC)
                                    {
                                        _TaskStates[DO_CTRL].SubState = SUB_DO_WAIT_TERM;
                                    }
                                }
                                else if (res.cot == IEC101Frame.Cot_Actterm)
                                {
                                    if (_TaskStates[DO_CTRL].SubState == SUB_DO_WAIT_TERM)
                                    {
                                        _TaskStates[DO_CTRL].SubState = SUB_DO_DONE;
                                    }
                                }
                                else
                                {
                                    req.ReqProg = ReqItem.Progress.ERROR;
                                }
                            }
                            break;
                        case IEC101Frame.C_SE_NA_1:    // 遥调执行
                            {
                                if (res.cot == IEC101Frame.Cot_Actcon)
                                {
                                    if (res.pn)
                                    {
                                        req.ReqProg = ReqItem.Progress.ERROR;
                                    }
                                    else if (_TaskStates[AO_CTRL].SubState == SUB_AO_WAIT_EXEC)
                                    {
                                        // One positive confirmation completes a setpoint. A
                                        // negative one marks the request ERROR and leaves the
                                        // family in WAIT_EXEC.
                                        _TaskStates[AO_CTRL].SubState = SUB_AO_DONE;
                                    }
                                }
                                else
                                {
                                    req.ReqProg = ReqItem.Progress.ERROR;
                                }
                            }
                            break;
                        case IEC101Frame.ASDU_WriteSetting:   // 写定值响应
                            {
                                if (res.cot == IEC101Frame.Cot_Actcon)
                                {
                                    if (res.pn)
                                    {
                                        req.ReqProg = ReqItem.Progress.ERROR;
                                    }
                                    else if (_TaskStates[WRITE_SETTING].SubState == SUB_WS_WAIT_WRITE)
                                    {
                                        // A write is complete at its activation confirmation; no
                                        // termination is awaited.
                                        _TaskStates[WRITE_SETTING].SubState = SUB_WS_DONE;
                                    }
                                }
                                else
                                {
                                    req.ReqProg = ReqItem.Progress.ERROR;
                                }
                            }
                            break;
                        // A reply that carries the read request type is treated as a failure; read
                        // data arrive under ASDU_SettingData.
                        case IEC101Frame.ASDU_ReadSetting:
                            req.ReqProg = ReqItem.Progress.ERROR;
                            break;
                        case IEC101Frame.C_CS_NA_1:   // 对时
                            if (res.cot == IEC101Frame.Cot_Actcon)
                            {
                                // A confirmation that comes after its task has timed out is
                                // dropped, as no user task waits for it.
                                if (_TaskStates[TIME_SNC].SubState == SUB_TS_WAIT_RES)
                                    _TaskStates[TIME_SNC].SubState = SUB_TS_DONE;
                            }
                            else
                            {
                                req.ReqProg = ReqItem.Progress.ERROR;
                            }
                            break;
                        // The confirmation moves the family to waiting for termination. The
                        // termination records the tick that starts the next 30 s interval and
                        // returns the family to idle, which also lets OnTaskDone complete a user
                        // DI read. Any other cause changes nothing.
                        case IEC101Frame.C_IC_NA_1:   // 总召唤
                            if (res.cot == IEC101Frame.Cot_Actcon)
                            {
                                _TaskStates[GENERAL_INVOKE].SubState = SUB_GI_WAIT_TERM_RES;
                            }
                            if (res.cot == IEC101Frame.Cot_Actterm)
                            {
                                _LastGITick = Environment.TickCount;
                                _TaskStates[GENERAL_INVOKE].SubState = SUB_GI_IDLE;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // 状态切换
            if (ctx.SubState == SUB_LR_QUERY_WAIT_RES && res.isShortMsg)
            {
                // 链路状态响应
                if (res.fun == IEC101Frame.ACK_Link_State)
                {
                    ctx.SubState = SUB_LR_RESET_REQ;
                }
                else
                {
                    req.ReqProg = ReqItem.Progress.ERROR;
                    return;
                }
            }
            else if (ctx.SubState == SUB_LR_WAIT_RESET_RES && res.isShortMsg)
            {
                // 确认
                if (res.fun == IEC101Frame.CFM_Positive)
                {
                    // ACD means the device has class 1 data waiting, so the next frame is a class
                    // 1 poll. Otherwise the link goes idle and OnTaskDone looks for user work.
                    if (res.fACD == true) //有一级数据
                    {
                        ctx.SubState = SUB_LR_CLASS1_REQ;
                    }
                    else
                    {
                        ctx.SubState = SUB_LR_IDLE;
                    }
                }
                else
                {
                    req.ReqProg = ReqItem.Progress.ERROR;
                    return;
                }
            }
            else if (ctx.SubState == SUB_LR_WAIT_CLASS1_RES || ctx.SubState == SUB_LR_WAIT_USER_DATA)
            {
                if (res.fACD == true)
                {
                    ctx.SubState = SUB_LR_CLASS1_REQ;
                }
                else
                {
                    ctx.SubState = SUB_LR_IDLE;
                }
            }

            base.OnRes(req, fr);
        }

        /// <summary>
        /// Turns object accesses, all in the first entry's catalog, into setting-write items.
        /// Adjacent accesses merge into runs of whole registers, runs with an odd byte count are
        /// dropped, and long runs are split into chunks of at most
        /// SysDataHelper.MAX_REG_OPERATE_COUNT registers. The values are read from the pool when
        /// each frame is built.
        /// </summary>
        public override void WriteUserData(List<AccessParam> DCAAccessParams, bool ignoreError, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;
            task.UserData = DCAAccessParams;
            task.IgnoreAnyError = ignoreError;

            int DCAStartAddr = 0;

            // 根据目录类型获取数据起始地址
            List<CObject> objectPool=null;
            // The catalog chooses both the object list whose byte layout is summed below and the
            // register address where that area starts.
            switch (DCAAccessParams[0].ObjCatalog)
            {
                case Catalog.SYS_INFO:
                    objectPool = _Pool.SysInfo;
                    DCAStartAddr = _Pool.SysInfoMapAddr;
                    break;
                case Catalog.APP_DATA:
                    objectPool = _Pool.AppData;
                    DCAStartAddr = _Pool.AppDataMapAddr;
                    break;
                case Catalog.PUB_PARA:
                    objectPool = _Pool.PubPara;
                    DCAStartAddr = _Pool.PubParaMapAddr;
                    break;
                case Catalog.SG_PARA:
                    objectPool = _Pool.SGPara;
                    DCAStartAddr = _Pool.SGParaMapAddr;
                    break;
                default:
                    break;
            }

            for (int i = 0; i < DCAAccessParams.Count; i++)
            {
                CObject curObject = null;
                AccessParam curAP = DCAAccessParams[i];
                int skipTypeByteCount = 0;
                // The byte offset of an access is the sum of all earlier objects' sizes plus the
                // path's offset inside its object, as ParseTypeFromPath returns it.
                for (int j = 0; j < curAP.ObjIndex; j++)
                {
                    skipTypeByteCount += objectPool[j].GetCType().ByteCount;
                }

                curObject = objectPool[curAP.ObjIndex];
                if (curObject == null)
                    continue;

                int apOffset = 0;
                int apByteCount = 0;
                CType t = CObjectHelper.ParseTypeFromPath(curObject, curAP.AccessPath, ref apOffset);
                skipTypeByteCount += apOffset;

                // 偏移量
                apOffset = 0;

                // 字节数
                apByteCount = t.ByteCount;

                // 如果操作起始地址是单字节，则退回一个字节使得操作起始地址成为双字节
                if (skipTypeByteCount %2 !=0)
                {
                    skipTypeByteCount-- ;
                }

                int lastIndex = -1;
    
                // 从当前位置开始搜索，计算 total Bytecount
                for (int j=i+1;j<DCAAccessParams.Count;j++)
                {
                    // 计算Object跨度
                    // 首先获取起始偏移量，然后获取当前AccessPath的类型，并且加上偏移量，判断数据类型是否连接
                    // 如果连接将该条读取合并，然后把读取范围加上当前AP的类型。

                    int startOffset = 0;
                    for (int k = 0; k < DCAAccessParams[j].ObjIndex; k++)
                    {
                        startOffset += objectPool[k].GetCType().ByteCount;
                    }

                    curObject = objectPool[DCAAccessParams[j].ObjIndex];
                    if (curObject == null)
                    {
                        break;
                    }

                    apOffset = 0;
                    t = CObjectHelper.ParseTypeFromPath(curObject, DCAAccessParams[j].AccessPath, ref apOffset);
                    startOffset += apOffset;

                    if (startOffset != (skipTypeByteCount+apByteCount))
                    {
                        lastIndex = j;
                        break;
                    }

                    apByteCount += t.ByteCount;
                }

                // The run reached the end of the list. If it is even, i jumps to the last entry so
                // the outer loop ends. If it is odd, i is left unchanged, the run is skipped
                // below, and the next pass starts a new run at the following entry.
                if (lastIndex == -1) // 说明是最后一条
                {
                    // 获取到末尾索引值等于 DCAAccessParams.Count - 1 
                    lastIndex = DCAAccessParams.Count - 1;
                    // An even run that takes every entry left ends the outer loop.
                    if (apByteCount % 2 == 0)
                        i = lastIndex;
                }
                else
                {
                    // The run was broken by a gap. If it is even, i is set so that the outer
                    // loop's increment resumes at the entry that broke it.
                    if (apByteCount % 2 == 0)
                    {
                        // 先设定好，下面可能改变
                        i = lastIndex - 1;
                    }
                    else
                    {
                        // Odd run: entries are taken off its end until the byte count is even, and
                        // the outer loop resumes at the first entry taken off. Widths 2 and 1
                        // followed by a gap give 3 bytes; dropping the 1-byte entry leaves 2, one
                        // register is written, and the next run starts at that entry. If nothing
                        // helps, i jumps to the end.
                        bool isMerged = false;
                        // 如果当前合并不成功，则需要从后往前寻找可以合并的AP
                        // 总数减去当前的数据类型宽度，如果能够构成偶数，则说明可以，跳出，否则继续。
                        for (int j = lastIndex - 1; j > 0 && j>i; j--)
                        {
                            curObject = objectPool[DCAAccessParams[j].ObjIndex];
                            apOffset = 0;
                            t = CObjectHelper.ParseTypeFromPath(curObject, DCAAccessParams[j].AccessPath, ref apOffset);
                            apByteCount -= t.ByteCount;
                            if (apByteCount % 2 == 0)
                            {
                                isMerged = true;
                                // 继续执行外层循环的时候需要加1，所以这里先设置了 i = j - 1
                                i = j-1;
                                lastIndex = j;
                                break;
                            }
                        }

                        // 没找到
                        if (!isMerged)
                        {
                            i = DCAAccessParams.Count - 1;
                        }
                    }
                }

                // 如果合并之后奇数，则需要跳过，一般情况下是合并之后读写183寄存器
                if (apByteCount % 2 != 0)
                {
                    continue;
                }

                // 寄存器寻址
                skipTypeByteCount = DCAStartAddr + skipTypeByteCount / 2;

                // skipTypeByteCount now holds a register address: the area start plus half the
                // byte offset, so area 200 and byte 6 give register 203. The loop cuts the run
                // into requests of at most MAX_REG_OPERATE_COUNT registers; with a limit of 4, a
                // 10-byte run becomes requests of 4 registers and then 1.
                int writeCount = 0;
                while (apByteCount > 0)
                {
                    writeCount = 0;
                    if (apByteCount > SysDataHelper.MAX_REG_OPERATE_COUNT * 2)
                    {
                        writeCount = SysDataHelper.MAX_REG_OPERATE_COUNT;
                    }
                    else
                    {
                        writeCount = apByteCount / 2;
                    }

                    IEC101PollParam paramWriteSettings = new IEC101PollParam((uint)ScanStep.PollWriteSetting, skipTypeByteCount, writeCount);
                    // Write items pass isRW false; every read item passes true.
                    AddReqItem(task, paramWriteSettings, false);

                    // apByteCount不会溢出
                    skipTypeByteCount += writeCount;
                    apByteCount -= writeCount * 2;
                    apOffset += writeCount * 2;
                }
            }

            // A list that yields no items completes at once, with the callback running inside this
            // call. Otherwise the task waits in the queue for OnTaskDone.
            if (task.ReqItems.Count == 0)
            {
                task.ReqProg = TaskItem.Progress.DONE;
                task.FireTaskDone();
            }
            else
            {
                _UserTaskQueue.Enqueue(task);
            }
        }
        
        /// <summary>
        /// Builds setting-read items. With isAll, each entry is read on its own in its own catalog.
        /// Otherwise the entries share the first entry's catalog and merge into register runs
        /// exactly as in WriteUserData. The values arrive through OnRes, which stores them in the
        /// pool.
        /// </summary>
        public override void ReadUserData(List<BaseDCAInstance.AccessParam> DCAAccessParams, bool isAll, bool ignoreError, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;
            task.UserData = DCAAccessParams;
            task.IgnoreAnyError = ignoreError;

            if (isAll)
            {
                // 第一个条目是数据类型，单独生成一条读取数据的任务
                int DCAStartAddr = 0;
                CObject curObject = null;

                foreach (AccessParam curAP in DCAAccessParams)
                {
                    // 根据目录类型将数据起始地址定位到需要操作的起始地址
                    switch (curAP.ObjCatalog)
                    {
                        case Catalog.SYS_INFO:
                            // An entry past the end of its list is skipped.
                            if (curAP.ObjIndex >= _Pool.SysInfo.Count)
                                continue;

                            DCAStartAddr = _Pool.SysInfoMapAddr;
                            // In this branch the start register adds each earlier object's size
                            // halved, so an object of odd size loses a byte. With sizes 3 and 4,
                            // object 2 starts at area start + 1 + 2.
                            for (int i = 0; i < curAP.ObjIndex; i++)
                            {
                                DCAStartAddr += _Pool.SysInfo[i].GetCType().ByteCount / 2;
                            }

                            curObject = _Pool.SysInfo[curAP.ObjIndex];
                            break;
                        case Catalog.APP_DATA:
                            if (curAP.ObjIndex >= _Pool.AppData.Count)
                                continue;

                            DCAStartAddr = _Pool.AppDataMapAddr;
                            for (int i = 0; i < curAP.ObjIndex; i++)
                            {
                                DCAStartAddr += _Pool.AppData[i].GetCType().ByteCount / 2;
                            }
                            curObject = _Pool.AppData[curAP.ObjIndex];
                            break;
                        case Catalog.PUB_PARA:
                            if (curAP.ObjIndex >= _Pool.PubPara.Count)
                                continue;

                            DCAStartAddr = _Pool.PubParaMapAddr;
                            for (int i = 0; i < curAP.ObjIndex; i++)
                            {
                                DCAStartAddr += _Pool.PubPara[i].GetCType().ByteCount / 2;
                            }
                            curObject = _Pool.PubPara[curAP.ObjIndex];
                            break;
                        case Catalog.SG_PARA:
                            if (curAP.ObjIndex >= _Pool.SGPara.Count)
                                continue;

                            DCAStartAddr = _Pool.SGParaMapAddr;
                            for (int i = 0; i < curAP.ObjIndex; i++)
                            {
                                DCAStartAddr += _Pool.SGPara[i].GetCType().ByteCount / 2;
                            }
                            curObject = _Pool.SGPara[curAP.ObjIndex];
                            break;
                        default:
                            break;
                    }

                    // curObject keeps its value from earlier entries, so it is null only when no
                    // entry so far resolved to an object. The method then returns without queuing
                    // or completing the task.
                    if (curObject == null)
                    {
                        return;
                    }

                    int apOffset = 0;
                    int apByteCount = 0;
                    CType t = CObjectHelper.ParseTypeFromPath(curObject, curAP.AccessPath, ref apOffset);
                    // The path offset is halved too, and an odd byte count loses its last byte: a
                    // 5-byte field reads 2 registers, and a 1-byte field reads none.
                    DCAStartAddr += apOffset / 2;
                    // 偏移量
                    apOffset = 0;

                    // 字节数
                    apByteCount = t.ByteCount;

                    // 字节数为奇数时舍去最后一个字节
                    if (apByteCount % 2 != 0)
                    {
                        apByteCount--;
                    }

                    // Reads are chunked by MAX_REG_OPERATE_COUNT registers, each chunk starting
                    // where the previous one ended.
                    while (apByteCount > 0)
                    {
                        int readCount = 0;
                        if (apByteCount > SysDataHelper.MAX_REG_OPERATE_COUNT * 2)
                        {
                            readCount = SysDataHelper.MAX_REG_OPERATE_COUNT;
                        }
                        else
                        {
                            readCount = apByteCount / 2;
                        }

                        IEC101PollParam paramReadSettings = new IEC101PollParam((uint)ScanStep.PollReadSetting, DCAStartAddr, readCount);
                        AddReqItem(task, paramReadSettings, true);

                        // apByteCount不会溢出
                        DCAStartAddr += readCount;
                        apByteCount -= readCount * 2;
                        apOffset += readCount * 2;
                    }
                }
            }
            else
            {
                // 第一个条目是数据类型，单独生成一条读取数据的任务
                int DCAStartAddr = 0;

                // 根据目录类型获取数据起始地址
                List<CObject> objectPool=null;
                // Same catalog choice, merging and parity rules as WriteUserData, but here they
                // produce read items.
                switch (DCAAccessParams[0].ObjCatalog)
                {
                    case Catalog.SYS_INFO:
                        objectPool = _Pool.SysInfo;
                        DCAStartAddr = _Pool.SysInfoMapAddr;
                        break;
                    case Catalog.APP_DATA:
                        objectPool = _Pool.AppData;
                        DCAStartAddr = _Pool.AppDataMapAddr;
                        break;
                    case Catalog.PUB_PARA:
                        objectPool = _Pool.PubPara;
                        DCAStartAddr = _Pool.PubParaMapAddr;
                        break;
                    case Catalog.SG_PARA:
                        objectPool = _Pool.SGPara;
                        DCAStartAddr = _Pool.SGParaMapAddr;
                        break;
                    default:
                        break;
                }

                for (int i = 0; i < DCAAccessParams.Count; i++)
                {
                    CObject curObject = null;
                    AccessParam curAP = DCAAccessParams[i];
                    int skipTypeByteCount = 0;
                    for (int j = 0; j < curAP.ObjIndex; j++)
                    {
                        skipTypeByteCount += objectPool[j].GetCType().ByteCount;
                    }

                    curObject = objectPool[curAP.ObjIndex];
                    if (curObject == null)
                        continue;

                    int apOffset = 0;
                    int apByteCount = 0;
                    CType t = CObjectHelper.ParseTypeFromPath(curObject, curAP.AccessPath, ref apOffset);
                    skipTypeByteCount += apOffset;

                    // 偏移量
                    apOffset = 0;

                    // 字节数
                    apByteCount = t.ByteCount;

                    // 如果操作起始地址是单字节，则退回一个字节使得操作起始地址成为双字节
                    if (skipTypeByteCount % 2 != 0)
                    {
                        skipTypeByteCount--;
                    }

                    int lastIndex = -1;

                    // 从当前位置开始搜索，计算 total Bytecount
                    for (int j = i + 1; j < DCAAccessParams.Count; j++)
                    {
                        // 计算Object跨度
                        // 首先获取起始偏移量，然后获取当前AccessPath的类型，并且加上偏移量，判断数据类型是否连接
                        // 如果连接将该条读取合并，然后把读取范围加上当前AP的类型。

                        int startOffset = 0;
                        for (int k = 0; k < DCAAccessParams[j].ObjIndex; k++)
                        {
                            startOffset += objectPool[k].GetCType().ByteCount;
                        }

                        curObject = objectPool[DCAAccessParams[j].ObjIndex];
                        if (curObject == null)
                        {
                            break;
                        }

                        apOffset = 0;
                        t = CObjectHelper.ParseTypeFromPath(curObject, DCAAccessParams[j].AccessPath, ref apOffset);
                        startOffset += apOffset;

                        if (startOffset != (skipTypeByteCount + apByteCount))
                        {
                            lastIndex = j;
                            break;
                        }

                        apByteCount += t.ByteCount;
                    }

                    if (lastIndex == -1) // 说明是最后一条
                    {
                        // 获取到末尾索引值等于 DCAAccessParams.Count - 1 
                        lastIndex = DCAAccessParams.Count - 1;
                        if (apByteCount % 2 == 0)
                            i = lastIndex;
                    }
                    else
                    {
                        if (apByteCount % 2 == 0)
                        {
                            // 先设定好，下面可能改变
                            i = lastIndex - 1;
                        }
                        else
                        {
                            bool isMerged = false;
                            // 如果当前合并不成功，则需要从后往前寻找可以合并的AP
                            // 总数减去当前的数据类型宽度，如果能够构成偶数，则说明可以，跳出，否则继续。
                            for (int j = lastIndex - 1; j > 0 && j > i; j--)
                            {
                                curObject = objectPool[DCAAccessParams[j].ObjIndex];
                                apOffset = 0;
                                t = CObjectHelper.ParseTypeFromPath(curObject, DCAAccessParams[j].AccessPath, ref apOffset);
                                apByteCount -= t.ByteCount;
                                if (apByteCount % 2 == 0)
                                {
                                    isMerged = true;
                                    // 继续执行外层循环的时候需要加1，所以这里先设置了 i = j - 1
                                    i = j - 1;
                                    lastIndex = j;
                                    break;
                                }
                            }

                            // 没找到
                            if (!isMerged)
                            {
                                i = DCAAccessParams.Count - 1;
                            }
                        }
                    }

                    // 如果合并之后奇数，则需要跳过，一般情况下是合并之后读写183寄存器
                    if (apByteCount % 2 != 0)
                    {
                        continue;
                    }

                    // 寄存器寻址
                    skipTypeByteCount = DCAStartAddr + skipTypeByteCount / 2;

                    int readCount = 0;
                    while (apByteCount > 0)
                    {
                        readCount = 0;
                        if (apByteCount > SysDataHelper.MAX_REG_OPERATE_COUNT * 2)
                        {
                            readCount = SysDataHelper.MAX_REG_OPERATE_COUNT;
                        }
                        else
                        {
                            readCount = apByteCount / 2;
                        }

                        IEC101PollParam paramReadSettings = new IEC101PollParam((uint)ScanStep.PollReadSetting, skipTypeByteCount, readCount);
                        AddReqItem(task, paramReadSettings, true);

                        // apByteCount不会溢出
                        skipTypeByteCount += readCount;
                        apByteCount -= readCount * 2;
                        apOffset += readCount * 2;
                    }
                }
            }

            // As in WriteUserData, a list that yields no items completes at once with DONE.
            if (task.ReqItems.Count == 0)
            {
                task.ReqProg = TaskItem.Progress.DONE;
                task.FireTaskDone();
            }
            else
            {
                _UserTaskQueue.Enqueue(task);
            }
        }

        /// <summary>
        /// 读取SOE头，每次都读取
        /// </summary>
        public override void ReadSOEHead(bool ignoreError, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;
            task.UserData = null;
            task.IgnoreAnyError = ignoreError;

            // One read covering the header at the start of the SOE record area; the register count
            // is the header struct's size halved.
            IEC101PollParam paramReadSettings = new IEC101PollParam((uint)ScanStep.PollReadSetting, _Pool.SoeRecMapAddr, System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSOEHead)) / 2);

            AddReqItem(task, paramReadSettings, true);

            _UserTaskQueue.Enqueue(task);
        }

        /// <summary>
        /// 按SOE头读取历史SOE，同时更新SOE缓冲区大小
        /// </summary>
        public override void ReadHisSOE(bool ignoreError, TSOEHead hisSOEHead, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;
            task.UserData = null;
            task.IgnoreAnyError = ignoreError;
            int nHead = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSOEHead));
            int recSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSOE_dev));
            // maxReadCount is the number of records one read takes: as many as fit one frame.
            int maxReadCount = SysDataHelper.MAX_REG_OPERATE_COUNT * 2 / recSize;
            // The header must describe a non-empty ring with First inside it. Otherwise no items
            // are added and the task fails at once.
            if (hisSOEHead.MaxBufCount > 0 && hisSOEHead.Count > 0 && hisSOEHead.First >= 0 && hisSOEHead.First < hisSOEHead.MaxBufCount)
            {
                // The global record limit is set from this header's buffer size, which sizes the
                // window the reads below are clamped to, so every slot up to MaxBufCount is mapped.
                CObjectPool.MaxSOECount = hisSOEHead.MaxBufCount;
                nHisSOERegCount = (System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSOEHead)) +
                    CObjectPool.MaxSOECount * System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSOE_dev))) / 2;
                SysDataHelper.nSOEBufMaxRegCount = nHisSOERegCount;
                int hasReadCount = 0;
                // Records are read from the ring starting at First, wrapping to slot 0 past the
                // end. Each read is limited to maxReadCount records and to the end of the buffer
                // window, so no single read crosses the wrap.
                while (hasReadCount < hisSOEHead.Count)
                {
                    int newFirst = (hisSOEHead.First + hasReadCount) % hisSOEHead.MaxBufCount;
                    int firstRead = _Pool.SoeRecMapAddr + (nHead + newFirst * recSize) / 2;
                    int readCount = (hisSOEHead.Count - hasReadCount) * recSize / 2;
                    if ((hisSOEHead.Count - hasReadCount) > maxReadCount)
                    {
                        readCount = maxReadCount * recSize / 2;
                    }
                    // For instance, take a 4-byte header, 16-byte records, MaxBufCount 10, First
                    // 8, Count 5 and room for 5 records per read. The window is 82 registers. The
                    // first read starts 66 registers in and is cut from 40 registers to 16 (2
                    // records). The second starts at slot 0, 2 registers in, and reads 24
                    // registers (3 records).
                    if (firstRead + readCount > _Pool.SoeRecMapAddr + nHisSOERegCount)
                    {
                        readCount = _Pool.SoeRecMapAddr + nHisSOERegCount - firstRead;
                    }

                    IEC101PollParam paramReadSettings = new IEC101PollParam((uint)ScanStep.PollReadSetting, firstRead, readCount);
                    AddReqItem(task, paramReadSettings, true);

                    // Progress is counted in records read, so the next pass starts at the slot
                    // after them.
                    hasReadCount += readCount * 2 / recSize;
                }
            }

            if (task.ReqItems.Count == 0)
            {
                // An invalid header reports ERROR immediately through the callback.
                task.ReqProg = TaskItem.Progress.ERROR;
                task.FireTaskDone();
            }
            else
            {
                _UserTaskQueue.Enqueue(task);
            }
        }

        /// <summary>
        /// 读取控制操作记录头，每次都读取
        /// </summary>
        public override void ReadCtrlRecHead(bool ignoreError, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;
            task.UserData = null;
            task.IgnoreAnyError = ignoreError;

            // One read covering the control record header, at the start of that area.
            IEC101PollParam paramReadSettings = new IEC101PollParam((uint)ScanStep.PollReadSetting, _Pool.CtrlRecMapAddr, System.Runtime.InteropServices.Marshal.SizeOf(typeof(TCtrlRecHead)) / 2);
            AddReqItem(task, paramReadSettings, true);

            _UserTaskQueue.Enqueue(task);
        }

        /// <summary>
        /// 按控制操作记录头读取历史控制操作记录，同时更新记录缓冲区大小
        /// </summary>
        public override void ReadHisCtrlRec(bool ignoreError, TCtrlRecHead hisCtrlRecHead, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;
            task.UserData = null;
            task.IgnoreAnyError = ignoreError;
            int nHead = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TCtrlRecHead));
            int recSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TCtrlRec_dev));
            int maxReadCount = SysDataHelper.MAX_REG_OPERATE_COUNT * 2 / recSize;
            // Same ring reading as ReadHisSOE, applied to control records and to
            // CObjectPool.MaxCtrlRecCount.
            if (hisCtrlRecHead.MaxBufCount > 0 && hisCtrlRecHead.Count > 0 && hisCtrlRecHead.First >= 0 && hisCtrlRecHead.First < hisCtrlRecHead.MaxBufCount)
            {
                CObjectPool.MaxCtrlRecCount = hisCtrlRecHead.MaxBufCount;
                nHisCtrlRecRegCount = (System.Runtime.InteropServices.Marshal.SizeOf(typeof(TCtrlRecHead)) +
                    CObjectPool.MaxCtrlRecCount * System.Runtime.InteropServices.Marshal.SizeOf(typeof(TCtrlRec_dev))) / 2;
                SysDataHelper.nCtrlRecBufMaxRegCount = nHisCtrlRecRegCount;
                int hasReadCount = 0;
                while (hasReadCount < hisCtrlRecHead.Count)
                {
                    int newFirst = (hisCtrlRecHead.First + hasReadCount) % hisCtrlRecHead.MaxBufCount;
                    int firstRead = _Pool.CtrlRecMapAddr + (nHead + newFirst * recSize) / 2;
                    int readCount = (hisCtrlRecHead.Count - hasReadCount) * recSize / 2;
                    if ((hisCtrlRecHead.Count - hasReadCount) > maxReadCount)
                    {
                        readCount = maxReadCount * recSize / 2;
                    }
                    if (firstRead + readCount > _Pool.CtrlRecMapAddr + nHisCtrlRecRegCount)
                    {
                        readCount = _Pool.CtrlRecMapAddr + nHisCtrlRecRegCount - firstRead;
                    }

                    IEC101PollParam paramReadSettings = new IEC101PollParam((uint)ScanStep.PollReadSetting, firstRead, readCount);
                    AddReqItem(task, paramReadSettings, true);

                    hasReadCount += readCount * 2 / recSize;
                }
            }

            if (task.ReqItems.Count == 0)
            {
                task.ReqProg = TaskItem.Progress.ERROR;
                task.FireTaskDone();
            }
            else
            {
                _UserTaskQueue.Enqueue(task);
            }
        }

        /// <summary>
        /// 读取遥信数据
        /// </summary>
        public override void ReadDIData(List<TDIStru> diData, bool ignoreError, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;
            task.UserData = diData;
            task.IgnoreAnyError = ignoreError;
            // dst is rewritten on every call. No register read is issued for DI data.
            dst = string.Concat(diData.Count, "_", _Pool.DIMapAddr.ToString(), "_", nDIMaxRegCount.ToString(), "_", _Pool.IEC101DIInfoAddr.ToString());
            // The task completes when the general interrogation that OnTaskDone runs for it
            // terminates. diData is only attached as UserData.
            IEC101PollParam paramReadDIs = new IEC101PollParam((uint)ScanStep.PollReadDI);
            AddReqItem(task, paramReadDIs, true);

            _UserTaskQueue.Enqueue(task);
        }

        /// <summary>
        /// 进行开关控制
        /// </summary>
        public override void DOCtrl(List<TDOStru> doData, bool ignoreError, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;
            task.UserData = doData;
            // Only a one-entry list is accepted; any other count fails at once through the
            // callback. The address is the DO base plus the point index. WithoutSelect skips the
            // select frame, and OnCreateReq takes on or off from the pool's DOData, not from
            // doData.
            if (doData.Count == 1)
            {
                if (doData[0].WithoutSelect)
                {
                    IEC101PollParam wrDOWrite = new IEC101PollParam((uint)ScanStep.PollDOExe, _Pool.IEC101DOInfoAddr + doData[0].Point, 1);
                    AddReqItem(task, wrDOWrite, true);
                }
                else
                {
                    IEC101PollParam wrDOSel = new IEC101PollParam((uint)ScanStep.PollDOSel, _Pool.IEC101DOInfoAddr + doData[0].Point, 1);
                    AddReqItem(task, wrDOSel, true);
                }   
            }

            if (task.ReqItems.Count == 0)
            {
                task.ReqProg = TaskItem.Progress.ERROR;
                task.FireTaskDone();
            }
            else
            {
                _UserTaskQueue.Enqueue(task);
            }
        }

        public override void AOCtrl(List<TAOStru> aoData, bool ignoreError, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;
            task.UserData = aoData;
            if (aoData.Count == 1)
            {
                // Only a one-entry list is accepted. The setpoint value is read from the pool's
                // AOData when the frame is built.
                IEC101PollParam wrAO = new IEC101PollParam((uint)ScanStep.PollAOExe, _Pool.IEC101AOInfoAddr + aoData[0].Point, 1);
                AddReqItem(task, wrAO, true);
            }

            if (task.ReqItems.Count == 0)
            {
                task.ReqProg = TaskItem.Progress.ERROR;
                task.FireTaskDone();
            }
            else
            {
                _UserTaskQueue.Enqueue(task);
            }
        }

        /// <summary>
        /// 发送同步时钟指令
        /// </summary>
        public override void SyncTime(bool ignoreError, AsyncCallback callback)
        {
            TaskItem task = new TaskItem();
            task.TaskDoneCallback = callback;

            // The time sent is taken when OnCreateReq builds the frame, not when this method is
            // called.
            IEC101PollParam wrParam = new IEC101PollParam((uint)ScanStep.PollSyncTime);
            AddReqItem(task, wrParam, true);

            if (task.ReqItems.Count == 0)
            {
                task.ReqProg = TaskItem.Progress.ERROR;
                task.FireTaskDone();
            }
            else
            {
                _UserTaskQueue.Enqueue(task);
            }
        }

        /// <summary>
        /// The values are distinct bits so that OnCreateReq can test them with a mask. PollReadDI
        /// is carried out as a general interrogation (PollGI), and PollReadAI is not used.
        /// </summary>
        private enum ScanStep : uint
        {
            /// <summary>
            /// Idle has no bits set, so none of OnCreateReq's bit tests match it.
            /// </summary>
            Idle = 0x0000,			// 空闲扫描
            PollQueryLink = 0x0001,   // 请求链路状态
            PollReadSetting = 0x0002,	// 读定值
            PollResetLink = 0x0004,   // 链路复位
            PollWriteSetting = 0x0008,// 写定值
            PollGI = 0x0010,		   // 总召唤
            PollReadDI = 0x0020,     // 召唤遥信
            PollReadAI = 0x0040,     // 召唤遥测
            PollQueryClass1 = 0x0080,    // 召唤1级数据
            PollDOSel = 0x0100,      // 遥控预置
            PollDOExe = 0x0200,      // 遥控执行
            PollAOExe = 0x0400,       // 遥调执行
            PollSyncTime = 0x0800,    // 定时对时
        };
    }
}
