using System;
using DeviceMan.Common.Protocol;
using DeviceMan.Common.Util;

namespace DeviceMan.Common
{
    /// <summary>
    /// 设备操作接口类。用于完成设备信息管理、设定参数读取设置，数据、文件读取等功能。保持不同设备的一致性。
    /// </summary>
    public interface ITaskManager : IDisposable
    {
        /// <summary>
        /// 通道属性。用于设置和获得通道属性，保持不同设备的一致性。
        /// </summary>
        IChannel Channel { get; set; }
        /// <summary>
        /// 通道参数。
        /// </summary>
        ChannelData ChnParams { get; }
        /// <summary>
        /// 通道是否已准备好可进行数据传输。
        /// </summary>
        bool ChnReady { get; }
        /// <summary>
        /// 初始化接口类，应在成功设置通道类型属性之后执行。用于调用设备通道初始化函数及通信协议初始化函数。
        /// </summary>
        void Init();
        /// <summary>
        /// 等待数据接收的任务循环，应创建新的线程来执行该任务，各接口类任务线程相互独立。
        /// </summary>
        void BeginLoop();
        /// <summary>
        /// 结束等待数据接收的任务循环。
        /// </summary>
        void EndLoop();
        /// <summary>
        /// 打开通信通道，可设定通道参数。
        /// </summary>
        /// <returns>打开通信通道是否成功</returns>
        bool Connect();
        /// <summary>
        /// 关闭通信通道
        /// </summary>
        void Disconnect();
        /// <summary>
        /// 发送通信帧
        /// </summary>
        /// <param name="Req">通信帧</param>
        /// <param name="bWaitRecv">是否等待设备应答</param>
        void Send(Frame Req, bool bWaitRecv);
        /// <summary>
        /// 接收设备上传信息
        /// </summary>
        /// <param name="Recv">通信帧</param>
        /// <returns>是否有数据</returns>
        bool Recv(out Frame Recv);
        /// <summary>
        /// 系统状态
        /// </summary>
        int State { get; }
        /// <summary>
        /// 检查是否准备好数据接收
        /// </summary>
        /// <param name="buf">通道缓存</param>
        /// <param name="cbBuf">通道缓存长度</param>
        /// <returns>有可用数据则返回true，否则返回false</returns>
        bool CheckReadable(byte[] buf, int cbBuf);
    }
}
