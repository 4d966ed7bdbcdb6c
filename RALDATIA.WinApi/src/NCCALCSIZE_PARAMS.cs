/*
 * Sequential mirror of WM_NCCALCSIZE data: three rectangles, then a pointer-sized lppos field.
 */
using System;
using System.Runtime.InteropServices;

namespace RALDATIA.WINAPI
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NCCALCSIZE_PARAMS
    {
        public RECT rgrc1;
        public RECT rgrc2;
        public RECT rgrc3;
        public nint lppos;
    }
}
