using System;
using System.Runtime.InteropServices;

namespace RALDATIA.WINAPI
{
    /// <summary>
    /// Common notification header; idFrom is a UINT_PTR natively and is declared here as uint.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        public uint idFrom;
        public uint code;
    }
}
