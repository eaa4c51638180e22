using System;

namespace DeviceMan.Common.Util
{
    #region 通道类型

    /// <summary>
    /// 与设备的连接方式
    /// </summary>
    public enum ChannelType
    {
        /// <summary>
        /// Each connection type carries a Description label used as its display text.
        /// </summary>
        [System.ComponentModel.Description("UART")]
        UART,
        [System.ComponentModel.Description("UDP")]
        UDP,
        [System.ComponentModel.Description("TCP")]
        TCP,
        [System.ComponentModel.Description("Bluetooth")]
        Bluetooth
    }

    #endregion

    /// <summary>
    /// 通道接口类
    /// </summary>
    public interface IChannel : IDisposable
    {
        /// <summary>
        /// 通道参数
        /// </summary>
        ChannelData CommParams { get; }
        /// <summary>
        /// 通道写入字节
        /// </summary>
        /// <param name="Bytes">写入字节集</param>
        /// <param name="Offset">偏移地址</param>
        /// <param name="Count">写入长度</param>
        /// <returns>要写入的字节数</returns>
        Int32 WriteBytes(Byte[] Bytes, Int32 Offset, Int32 Count);
        /// <summary>
        /// 通道读取字节
        /// </summary>
        /// <param name="Bytes">读取字节集</param>
        /// <param name="Offset">偏移地址</param>
        /// <param name="Count">读取长度</param>
        /// <returns>实际读取的数据长度</returns>
        Int32 ReadBytes(Byte[] Bytes, Int32 Offset, Int32 Count);
        /// <summary>
        /// 预读字节
        /// </summary>
        Int32 PeekBytes(Byte[] Bytes, Int32 Offset, Int32 Count);
        /// <summary>
        /// 初始化通道
        /// </summary>
        void Init();
        /// <summary>
        /// 通道是否打开
        /// </summary>
        bool IsOpen { get; } 
        /// <summary>
        /// 打开通道
        /// </summary>
        bool Open();
        /// <summary>
        /// 关闭通道
        /// </summary>
        bool Close();
        /// <summary>
        /// 清理读缓存
        /// </summary>
        void ClearRxBuf();
        /// <summary>
        /// 清理写缓存
        /// </summary>
        void ClearTxBuf();
    }
    #region 自定义通道结构体
    /// <summary>
    /// 通道参数头结构体
    /// </summary>
    public struct TCommCodeHead
    {
        /// <summary>
        /// 标志
        /// </summary>
        public int Flag;
        /// <summary>
        /// 通道号
        /// </summary>
        public int CommNo;
        /// <summary>
        /// 大小
        /// </summary>
        public int Size;
    }
    #endregion
}
