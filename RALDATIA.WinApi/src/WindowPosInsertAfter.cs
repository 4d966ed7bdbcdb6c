/*
 * Z-order insert-after values; HWND_TOPMOST and HWND_NOTOPMOST are negative sentinels -1 and -2.
 */
using System;

namespace RALDATIA.WINAPI
{
    [Flags]
    public enum WindowPosInsertAfter
    {
        HWND_TOP = 0,
        HWND_BOTTOM = 1,
        HWND_TOPMOST = -1,
        HWND_NOTOPMOST = -2,
    }
}
