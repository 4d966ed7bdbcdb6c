/*
 * Declares two native functions, debug output and the current thread id.
 */
using System.Runtime.InteropServices;

namespace RALDATIA.WINAPI
{
    /// <summary>
    /// kernel32.dll imports.
    /// </summary>
    public static class Kernel32
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string lpOutputString);

        /// <summary>
        /// This is the native thread id that CenterWindow passes to SetWindowsHookEx to install a
        /// hook limited to its own thread.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();
    }
}
