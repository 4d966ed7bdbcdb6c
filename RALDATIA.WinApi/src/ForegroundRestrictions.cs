/*
 * Decides whether a foreground window handle is allowed by combining three separate tests. The
 * window may belong to a process named in a fixed list, share the calling thread or belong to one
 * of the passed processes by PID, or appear among the child handles collected from the player
 * window. IsAllow combines the results with a non-short-circuiting OR, so every check runs even
 * after an earlier one succeeds. Name matching compares window thread IDs and uses only the first
 * running process with that name and its main window.
 */
using System.Diagnostics;
using System.Linq;

namespace RALDATIA.WINAPI
{
    /// <summary>
    /// Методы, позволяющие определить, разрешено ли окно переднего плана.
    /// </summary>
    public class ForegroundRestrictions
    {
        static readonly string[] AllowProcesses =
        {
            "MicroSIP",
        };        

        /// <param name="allowedProcesses">Также передаем список разрешенных процессов (по PID)</param>
        public static bool IsAllow(nint currentForeground, nint playerHwnd, Process[] allowedProcesses)
        {
            var icAllow = IsAllowByProcess(currentForeground);
            icAllow |= IsAllowByHwndPid(currentForeground, allowedProcesses);
            icAllow |= IsAllowByChild(currentForeground, playerHwnd);
            return icAllow;
        }
        
        public static bool IsAllowByProcess(nint hwnd)
        {
            bool icAllow = false;
            foreach (var p in AllowProcesses)
            {
                icAllow |= IsProcessWindow(hwnd, p);
            }
            return icAllow;
        }

        public static bool IsAllowByHwndPid(nint currentForeground, Process[] allowedProcesses)
        {
            var currentAppThreadId = Kernel32.GetCurrentThreadId();
            var foregroundThreadId = User32.GetWindowThreadProcessId(currentForeground, out var foregroundProcessId);

            // A window created on the calling thread passes at once; otherwise the PID that owns
            // the window must match one of the given processes.
            return currentAppThreadId == foregroundThreadId || allowedProcesses.Any(p => p.HasId(foregroundProcessId));
        }

        public static bool IsAllowByChild(nint currForeground, nint playerHwnd)
        {
            var foregroundHandle = new WindowHandleInfo(playerHwnd);
            return foregroundHandle.GetAllChildHandles().FirstOrDefault(i => i.Hwnd == currForeground) != null;
        }        

        protected static bool IsProcessWindow(nint hwnd, string processName)
        {
            var foregroundThreadId = User32.GetWindowThreadProcessId(hwnd, out _);

            var processThreadId = GetProcessThreadId(processName);

            // uint.MaxValue means no process with that name was found, so a match on that value is
            // rejected.
            return foregroundThreadId == processThreadId && processThreadId != uint.MaxValue;
        }

        protected static uint GetProcessThreadId(string processName)
        {
            var process = Process.GetProcessesByName(processName).FirstOrDefault();
            if (process != null)
            {                
                return User32.GetWindowThreadProcessId(process.MainWindowHandle, out _);
            }

            return uint.MaxValue;
        }
    }
}
