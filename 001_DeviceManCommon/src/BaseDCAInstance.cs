using System;
using System.Collections.Generic;
using System.Threading;
using DeviceMan.Common.Protocol;

namespace DeviceMan.Common
{
    /// <summary>
    /// 设备访问实例基类。Run打开通道并在独立线程中逐个执行任务：每个请求先由OnCreateReq生成并发送，
    /// 再循环BeginLoop/Recv/EndLoop，收到应答交给OnRes，任务管理器状态4（应答超时）记为TIMEOUT。
    /// 任务的全部请求完成后置DONE，否则取失败请求的ERROR/TIMEOUT，并回调TaskDoneCallback。
    /// </summary>
    public abstract class BaseDCAInstance : IDisposable
    {
        /// <summary>
        /// 数据目录
        /// </summary>
        public enum Catalog { SYS_INFO, APP_DATA, PUB_PARA, SG_PARA }

        /// <summary>
        /// 访问参数：目录、对象索引和对象内的访问路径（""为整个对象）
        /// </summary>
        public class AccessParam
        {
            public Catalog ObjCatalog;
            public int ObjIndex;
            public string AccessPath = "";
        }

        protected ITaskManager _TaskMgr;
        protected CObjectPool _Pool;
        private Queue<TaskItem> _Tasks = new Queue<TaskItem>();
        private Thread _Thread = null;
        private volatile bool _Running = false;

        public BaseDCAInstance(ITaskManager taskMgr, CObjectPool pool)
        {
            _TaskMgr = taskMgr;
            _Pool = pool;
        }

        public void AddTask(TaskItem task)
        {
            lock (_Tasks)
            {
                _Tasks.Enqueue(task);
            }
        }

        public virtual void Run()
        {
            _TaskMgr.Connect();
            _Running = true;
            _Thread = new Thread(Loop);
            _Thread.IsBackground = true;
            _Thread.Start();
        }

        public virtual void Dispose()
        {
            _Running = false;
            if (_Thread != null && _Thread != Thread.CurrentThread)
                _Thread.Join();
            _TaskMgr.Dispose();
        }

        private void Loop()
        {
            while (_Running)
            {
                TaskItem task = null;
                lock (_Tasks)
                {
                    if (_Tasks.Count > 0) task = _Tasks.Dequeue();
                }
                if (task == null)
                {
                    Thread.Sleep(10);
                    continue;
                }

                task.ReqProg = TaskItem.Progress.RUNNING;
                TaskItem.Progress result = TaskItem.Progress.DONE;
                foreach (ReqItem req in new List<ReqItem>(task.ReqItems))
                {
                    req.ReqProg = ReqItem.Progress.RUNNING;
                    OnCreateReq(req);
                    // 生成失败（ERROR）时不发送，直接结束
                    while (_Running && req.ReqProg == ReqItem.Progress.RUNNING)
                    {
                        Thread.Sleep(1);
                        _TaskMgr.BeginLoop();
                        Frame fr;
                        if (_TaskMgr.Recv(out fr))
                            OnRes(req, fr);
                        else if (_TaskMgr.State == 4)
                            req.ReqProg = ReqItem.Progress.TIMEOUT;
                        _TaskMgr.EndLoop();
                    }
                    if (req.ReqProg != ReqItem.Progress.DONE)
                    {
                        result = req.ReqProg == ReqItem.Progress.TIMEOUT ? TaskItem.Progress.TIMEOUT : TaskItem.Progress.ERROR;
                        break;
                    }
                }
                if (!_Running)
                    break;
                task.ReqProg = result;
                task.FireTaskDone();
            }
        }

        /// <summary>
        /// 生成并发送请求帧；无法生成时置ERROR
        /// </summary>
        protected abstract void OnCreateReq(ReqItem req);

        /// <summary>
        /// 处理应答：请求未出错则置DONE，并回调ReqDoneCallback
        /// </summary>
        protected virtual void OnRes(ReqItem req, Frame fr)
        {
            if (req.ReqProg != ReqItem.Progress.ERROR)
                req.ReqProg = ReqItem.Progress.DONE;
            if (req.ReqDoneCallback != null)
                req.ReqDoneCallback(req);
        }

        /// <summary>
        /// 单个请求完成通知
        /// </summary>
        protected virtual void OnReqDone(IAsyncResult result)
        {
        }

        public abstract void WriteUserData(List<AccessParam> DCAAccessParams, bool ignoreError, AsyncCallback callback);
        public abstract void ReadUserData(List<AccessParam> DCAAccessParams, bool isAll, bool ignoreError, AsyncCallback callback);
        public abstract void ReadSOEHead(bool ignoreError, AsyncCallback callback);
        public abstract void ReadHisSOE(bool ignoreError, TSOEHead hisSOEHead, AsyncCallback callback);
        public abstract void ReadCtrlRecHead(bool ignoreError, AsyncCallback callback);
        public abstract void ReadHisCtrlRec(bool ignoreError, TCtrlRecHead hisCtrlRecHead, AsyncCallback callback);
        public abstract void ReadDIData(List<TDIStru> diData, bool ignoreError, AsyncCallback callback);
        public abstract void DOCtrl(List<TDOStru> doData, bool ignoreError, AsyncCallback callback);
        public abstract void AOCtrl(List<TAOStru> aoData, bool ignoreError, AsyncCallback callback);
        public abstract void SyncTime(bool ignoreError, AsyncCallback callback);
    }
}
