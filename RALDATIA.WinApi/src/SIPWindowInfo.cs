/*
 * Pairs the video window handle with its parent handle.
 */
using System;

namespace RALDATIA.WINAPI;

public class SIPWindowInfo
{
    public IntPtr VideoHwnd { get; set; }

    public IntPtr ParentHwnd { get; set; }
}
