namespace RaldaBex.Common.Enums
{
    /// <summary>
    /// 窗口类样式
    /// </summary>
    public enum ClassStyle
    {
        /// <summary>
        /// 支持DropSHADOW效果
        /// </summary>
        CS_DropSHADOW = 0x00020000
    }

}
