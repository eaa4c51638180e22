using System;
using System.Collections.Generic;
using System.Threading;

namespace DeviceMan.Common
{
    /// <summary>
    /// 任务：按顺序执行的一组请求。完成时以任务自身作为IAsyncResult回调TaskDoneCallback。
    /// </summary>
    public class TaskItem : IAsyncResult
    {
        public enum Progress { IDLE, RUNNING, DONE, TIMEOUT, ERROR }

        public Progress ReqProg { get; set; }
        public AsyncCallback TaskDoneCallback;
        public LinkedList<ReqItem> ReqItems = new LinkedList<ReqItem>();
        public object UserData;
        public bool IgnoreAnyError;

        public void FireTaskDone()
        {
            if (TaskDoneCallback != null) TaskDoneCallback(this);
        }

        public object AsyncState { get { return UserData; } }
        public WaitHandle AsyncWaitHandle { get { return null; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get { return ReqProg >= Progress.DONE; } }
    }

    /// <summary>
    /// 请求：一帧请求及其应答。完成时以请求自身作为IAsyncResult回调ReqDoneCallback。
    /// </summary>
    public class ReqItem : IAsyncResult
    {
        public enum Progress { IDLE, RUNNING, DONE, TIMEOUT, ERROR }

        public Progress ReqProg { get; set; }
        public bool IsRW;
        public bool HasRes;
        public AsyncCallback ReqDoneCallback;
        public object ReqParam;

        public object AsyncState { get { return ReqParam; } }
        public WaitHandle AsyncWaitHandle { get { return null; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get { return ReqProg >= Progress.DONE; } }
    }
}
