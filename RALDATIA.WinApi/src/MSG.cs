/*
 * Sequential structs mirroring native layouts: MSG holds a queued window message and
 * MSLLHOOKSTRUCT holds low-level mouse hook data.
 */
using System.Runtime.InteropServices;


namespace RALDATIA.WINAPI
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MSG
    {
        public nint handle;
        public uint msg;
        public nint wParam;
        public nint lParam;
        public uint time;
        public POINT p;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MSLLHOOKSTRUCT
    {
        public POINT pt;
        public uint mouseData;
        public uint flags;
        public uint time;
        /// <summary>
        /// nint keeps this pointer-sized, so the layout matches on 32-bit and 64-bit processes.
        /// </summary>
        public nint dwExtraInfo;
    }
}
