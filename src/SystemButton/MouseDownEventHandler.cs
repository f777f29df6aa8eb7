namespace RaldaBex.Common.SystemButton
{
    /// <summary>
    /// 鼠标事件
    /// </summary>
    public delegate void MouseDownEventHandler();
}
