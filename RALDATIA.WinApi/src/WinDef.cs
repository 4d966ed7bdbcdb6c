using System;

namespace RALDATIA.WINAPI;

/// <summary>
/// HWND_TOPMOST is a static field rather than a const because an IntPtr cannot be a compile-time
/// constant.
/// </summary>
public static class WinDef
{
    //
    // Maximum size of a path:
    //
    public const int MAX_PATH = 260;

    //
    // Additional window position constants
    //
    public static IntPtr HWND_TOPMOST = new IntPtr(-1);
}
