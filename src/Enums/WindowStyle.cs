/*
 * Holds Win32 window style and extended window style bit flags as enum values. They can be
 * combined with bitwise OR and passed where a native window style is expected. Some names are
 * aliases, or are combinations of other members, rather than separate bits.
 */
namespace RaldaBex.Common.Enums
{   
        /// <summary>
        /// 窗口样式
        /// </summary>
       public enum WindowStyle : uint
        {
        WS_OVERLAPPED = 0x00000000,
        WS_POPUP = 0x80000000,
        WS_CHILD = 0x40000000,
        WS_MINIMIZE = 0x20000000,
        WS_VISIBLE = 0x10000000,
        WS_DISABLED = 0x08000000,
        WS_CLIPSIBLINGS = 0x04000000,
        WS_CLIPCHILDREN = 0x02000000,
        WS_MAXIMIZE = 0x01000000,
        WS_CAPTION = 0x00C00000,     /* WS_BORDER | WS_DLGFRAME  */
        WS_BORDER = 0x00800000,
        WS_DLGFRAME = 0x00400000,
        WS_VSCROLL = 0x00200000,
        WS_HSCROLL = 0x00100000,
        WS_SYSMENU = 0x00080000,
        WS_THICKFRAME = 0x00040000,
        WS_GROUP = 0x00020000,
        WS_TABSTOP = 0x00010000,


        /// <summary>
        /// These share bits with WS_GROUP and WS_TABSTOP (0x00020000 and 0x00010000), so which
        /// meaning applies depends on whether the style belongs to a top-level window or to a
        /// dialog control.
        /// </summary>
        WS_MINIMIZEBOX = 0x00020000,
        WS_MAXIMIZEBOX = 0x00010000,

        WS_TILED = WS_OVERLAPPED,
        WS_ICONIC = WS_MINIMIZE,
        WS_SIZEBOX = WS_THICKFRAME,
       /// <summary>
       /// Has the same value as WS_OVERLAPPEDWINDOW below (0x00CF0000), so the two names can be
       /// used interchangeably.
       /// </summary>
       WS_TILEDWINDOW = (WS_OVERLAPPED|WS_CAPTION|WS_SYSMENU|WS_THICKFRAME|WS_MINIMIZEBOX|WS_MAXIMIZEBOX),

       /*
        * Common Window Styles
        */
       WS_OVERLAPPEDWINDOW =  (WS_OVERLAPPED|WS_CAPTION|WS_SYSMENU|WS_THICKFRAME|WS_MINIMIZEBOX|WS_MAXIMIZEBOX),
       WS_POPUPWINDOW = (WS_POPUP|WS_BORDER|WS_SYSMENU),
       WS_CHILDWINDOW = (WS_CHILD)
        }

       /// <summary>
    /// 扩展窗口样式
    /// </summary>
       public enum WindowStyleEx
       {
           #region 定义

           WS_EX_DLGMODALFRAME     = 0x00000001,
           WS_EX_NOPARENTNOTIFY    = 0x00000004,
           WS_EX_TOPMOST           = 0x00000008,
           WS_EX_ACCEPTFILES       = 0x00000010,
           WS_EX_TRANSPARENT       = 0x00000020,
           WS_EX_MDICHILD          = 0x00000040,
           WS_EX_TOOLWINDOW        = 0x00000080,
           WS_EX_WINDOWEDGE            = 0x00000100,
           WS_EX_CLIENTEDGE            = 0x00000200,
           WS_EX_CONTEXTHELP           = 0x00000400,

           WS_EX_RIGHT                 = 0x00001000,
           /// <summary>
           /// WS_EX_LEFT, WS_EX_LTRREADING and WS_EX_RIGHTSCROLLBAR are zero, the defaults, so a
           /// bitwise AND test can never detect them; they are present whenever the opposite flag
           /// is absent.
           /// </summary>
           WS_EX_LEFT                  = 0x00000000,
           WS_EX_RTLREADING            = 0x00002000,
           WS_EX_LTRREADING            = 0x00000000,
           WS_EX_LEFTSCROLLBAR         = 0x00004000,
           WS_EX_RIGHTSCROLLBAR        = 0x00000000,

           WS_EX_CONTROLPARENT         = 0x00010000,
           WS_EX_STATICEDGE            = 0x00020000,
           WS_EX_APPWINDOW             = 0x00040000,

           /// <summary>
           /// Combines two values: 0x00000100 | 0x00000200 = 0x00000300.
           /// </summary>
           WS_EX_OVERLAPPEDWINDOW      = (WS_EX_WINDOWEDGE | WS_EX_CLIENTEDGE),
           WS_EX_PALETTEWINDOW         = (WS_EX_WINDOWEDGE | WS_EX_TOOLWINDOW | WS_EX_TOPMOST),

           WS_EX_LAYERED               = 0x00080000,
           WS_EX_NOINHERITLAYOUT       = 0x00100000, // Disable inheritence of mirroring by children
           WS_EX_LAYOUTRTL             = 0x00400000, // Right to left mirroring
           WS_EX_COMPOSITED            = 0x02000000,
           WS_EX_NOACTIVATE            = 0x08000000

           #endregion
       }
}
