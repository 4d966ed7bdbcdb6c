/*
 * Declares the window and hook functions of user32.dll used elsewhere in the program. CenterWindow
 * relies on the hook trio (SetWindowsHookEx, CallNextHookEx and UnhookWindowsHookEx), together
 * with GetWindowRect, MoveWindow, GetDesktopWindow and PostMessage, to centre a message box and
 * close it later.
 */
using System;
using System.Runtime.InteropServices;

namespace RALDATIA.WINAPI
{
    /// <summary>
    /// user32.dll imports.
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// Native code calls back through this delegate type. A delegate instance handed to
        /// SetWindowsHookEx must stay referenced for as long as the hook is installed.
        /// </summary>
        public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern int IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// Fills the RECT with the window's outer bounds in screen coordinates and returns false on
        /// failure.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int left, int top, int width, int height, bool repaint);

        /// <summary>
        /// The int array is marshalled as a pointer to its first element, for messages that take a
        /// buffer in lParam.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int[] lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// A zero return means failure. SetLastError lets Marshal.GetLastWin32Error report the
        /// reason.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        /// <summary>
        /// Passes the event on to the next hook in the chain, and a hook procedure must return its
        /// result.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
    }
}
