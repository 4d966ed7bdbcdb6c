using System;
using System.Runtime.InteropServices;

namespace RALDATIA.WINAPI
{
    /// <summary>
    /// Common notification header; idFrom is a UINT_PTR natively, so it is pointer-sized here too.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        public UIntPtr idFrom;
        public uint code;
    }
}
