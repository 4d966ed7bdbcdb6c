using System;
using System.Threading;

namespace RALDATIA.WINAPI
{
    /// <summary>
    /// While it lives, the message box that the creating thread opens next is centred over the owner
    /// window (over the screen when the owner handle is zero) and, when the timeout is above zero,
    /// closed after timeout milliseconds. Dispose ends both.
    /// </summary>
    public sealed class CenterWindow : IDisposable
    {
        private const int WH_CBT = 5;
        private const int HCBT_ACTIVATE = 5;
        private const int WM_CLOSE = 0x0010;

        private readonly IntPtr _owner;
        private readonly uint _timeout;
        // Kept in a field so that the garbage collector keeps the delegate while the hook holds it.
        private readonly User32.HookProc _hookProc;
        private IntPtr _hook;
        private Timer _timer;

        public CenterWindow(IntPtr owner, uint timeout)
        {
            _owner = owner;
            _timeout = timeout;
            _hookProc = OnCbtHook;
            // Thread hook: only windows of this thread are seen.
            _hook = User32.SetWindowsHookEx(WH_CBT, _hookProc, IntPtr.Zero, Kernel32.GetCurrentThreadId());
        }

        public void Dispose()
        {
            Unhook();
            _timer?.Dispose();
            _timer = null;
        }

        private IntPtr OnCbtHook(int nCode, IntPtr wParam, IntPtr lParam)
        {
            var hook = _hook;

            // The message box is activated before it is first shown: wParam is its handle.
            if (nCode == HCBT_ACTIVATE)
            {
                var box = wParam;
                Center(box);
                // Only the next message box.
                Unhook();

                if (_timeout > 0)
                {
                    _timer = new Timer(state => User32.PostMessage(box, WM_CLOSE, IntPtr.Zero, IntPtr.Zero), null, _timeout, Timeout.Infinite);
                }
            }

            return User32.CallNextHookEx(hook, nCode, wParam, lParam);
        }

        private void Center(IntPtr box)
        {
            var boxRect = new RECT();
            var ownerRect = new RECT();
            if (!User32.GetWindowRect(box, ref boxRect) ||
                !User32.GetWindowRect(_owner == IntPtr.Zero ? User32.GetDesktopWindow() : _owner, ref ownerRect))
            {
                return;
            }

            int width = boxRect.right - boxRect.left;
            int height = boxRect.bottom - boxRect.top;
            int left = ownerRect.left + (ownerRect.right - ownerRect.left - width) / 2;
            int top = ownerRect.top + (ownerRect.bottom - ownerRect.top - height) / 2;

            User32.MoveWindow(box, left, top, width, height, false);
        }

        private void Unhook()
        {
            if (_hook != IntPtr.Zero)
            {
                User32.UnhookWindowsHookEx(_hook);
                _hook = IntPtr.Zero;
            }
        }
    }
}
