/*
 * Holds the bit flags for SetWindowPos, combined with bitwise OR. DrawFrame and FrameChanged share
 * 0x0020, and NoOwnerZOrder and NoReposition share 0x0200, so each pair is interchangeable.
 */
using System;


namespace RaldaBex.Common
{
    [Flags]
    enum SetWindowPosFlags : uint
    {
        AsyncWindowPosition = 0x4000,
        DeferErase = 0x2000,
        DrawFrame = 0x0020,
        FrameChanged = 0x0020,
        HideWindow = 0x0080,
        NoActivate = 0x0010,
        NoCopyBits = 0x0100,
        NoMove = 0x0002,
        NoOwnerZOrder = 0x0200,
        NoRedraw = 0x0008,
        NoReposition = 0x0200,
        NoSendChanging = 0x0400,
        NoSize = 0x0001,
        NoZOrder = 0x0004,
        ShowWindow = 0x0040
    }
}
