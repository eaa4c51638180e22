/*
 * Declares a codec contract for converting between a Frame and a byte buffer with cbBuf usable
 * bytes; both methods return int.
 */
using System;

namespace DeviceMan.Common.Protocol
{
    public interface ICodec
    {
        /// <summary>
        /// 根据通信缓存解析通报信息，具体信息由具体设备的具体函数实现
        /// </summary>
        int Decode(Frame fr, Byte[] buf, int cbBuf);
        /// <summary>
        /// 根加载待发送的消息体生成相应协议的通信帧
        /// </summary>
        int Encode(Frame fr, Byte[] buf, int cbBuf);
    }
}
