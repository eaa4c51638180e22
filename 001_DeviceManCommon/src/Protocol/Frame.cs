namespace DeviceMan.Common.Protocol
{
    /// <summary>
    /// 通信帧基类。Clone 保留运行时类型。
    /// </summary>
    public class Frame
    {
        public bool bValid { get; set; }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
