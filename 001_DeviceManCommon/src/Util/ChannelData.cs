namespace DeviceMan.Common.Util
{
    /// <summary>
    /// 通道参数
    /// </summary>
    public class ChannelData
    {
    }
}
