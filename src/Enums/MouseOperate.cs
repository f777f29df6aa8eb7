/*
 * Lists the kinds of mouse action a control can receive.
 */
namespace RaldaBex.Common.Enums
{
    /// <summary>
    /// 鼠标操作类型
    /// </summary>
    public enum MouseOperate
    {
        Move,
        Down,
        Up,
        Leave
    }    
}
