using System;
using System.Runtime.InteropServices;

namespace RALDATIA.WINAPI
{
    /// <summary>
    /// user32.dll imports.
    /// </summary>
    public static class User32
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern int IsWindow(IntPtr hWnd);
    }
}
