/*
 * Lists the visual states a button can be in.
 */
namespace RaldaBex.Common.Enums
{
    public enum ButtonStatus
    {
        Normal,
        HighLight,
        Pressed,
        PressedLeave
    }
}
