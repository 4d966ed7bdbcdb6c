/*
 * Installs a low-level keyboard hook that tracks which keys are held and swallows key events while
 * any listed combination is fully held, such as Alt+Tab, Alt+F4, Alt+Space, Ctrl+Esc or either
 * Windows key. DisableShortCuts installs the hook once, and EnableShortCuts removes it.
 */
namespace RALDATIA.WINAPI;

using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class ShortcutHooker
{
    /// <summary>
    /// Returning a nonzero value from a low-level keyboard hook blocks the event.
    /// </summary>
    private readonly IntPtr _invalidHandle = new(-1);
    private readonly HashSet<VKCODES> _pressedKeys = new();
    /// <summary>
    /// A combination blocks only when every key in it is held; the single-key entries block that
    /// key alone.
    /// </summary>
    private readonly VKCODES[][] _blockCombinations =
    [
        [VKCODES.VK_ESCAPE, VKCODES.VK_LCONTROL],
        [VKCODES.VK_ESCAPE, VKCODES.VK_RCONTROL],
        [VKCODES.VK_ESCAPE, VKCODES.VK_LMENU],
        [VKCODES.VK_ESCAPE, VKCODES.VK_RMENU],
        [VKCODES.VK_TAB, VKCODES.VK_LMENU],
        [VKCODES.VK_TAB, VKCODES.VK_RMENU],
        [VKCODES.VK_F4, VKCODES.VK_LMENU],
        [VKCODES.VK_F4, VKCODES.VK_RMENU],
        [VKCODES.VK_RWIN],
        [VKCODES.VK_LWIN],
        [VKCODES.VK_SPACE, VKCODES.VK_LMENU],
        [VKCODES.VK_SPACE, VKCODES.VK_RMENU],
    ];

    private IntPtr _hKeyboardHook;
    /// <summary>
    /// The delegate is kept in a field so it stays alive while native code holds the hook.
    /// </summary>
    private User32.HookProc? _keyboardHookProcedure;

    public void DisableShortCuts()
    {
        // Guards against installing the hook twice and clears keys left over from an earlier
        // session.
        if (_hKeyboardHook == IntPtr.Zero)
        {
            _pressedKeys.Clear();
            _keyboardHookProcedure = KeyboardHookProc;

            using var curProcess = Process.GetCurrentProcess();
            using var curModule = curProcess.MainModule;
            Debug.Assert(curModule != null, "curModule != null");
            IntPtr hInstance = Kernel32.GetModuleHandle(curModule.ModuleName);
            _hKeyboardHook = User32.SetWindowsHookEx(WindowsHooks.WH_KEYBOARD_LL, _keyboardHookProcedure, hInstance, 0);

            // On failure the handle stays zero, so a later call tries again.
            if (_hKeyboardHook == IntPtr.Zero)
            {
                int errorCode = Marshal.GetLastWin32Error();
                NLog.LogManager.GetCurrentClassLogger().Error($"Error lock shortcuts. Error: {errorCode}");
            }
        }
    }

    public void EnableShortCuts()
    {
        if (_hKeyboardHook != IntPtr.Zero)
        {
            User32.UnhookWindowsHookEx(_hKeyboardHook);
            _hKeyboardHook = IntPtr.Zero;
        }
    }

    /// <summary>
    /// The key set is updated before the check, so the key-down that completes a combination is
    /// itself blocked. Example: Alt down passes, then Tab down gives {Alt, Tab} and is blocked, and
    /// Tab up leaves {Alt} and passes.
    /// </summary>
    private IntPtr KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
    {
        var kbh = (KeyBoardHookStruct)Marshal.PtrToStructure(lParam, typeof(KeyBoardHookStruct));
        Debug.Assert(kbh != null, "kbh != null");

        switch ((WindowMessages)wParam)
        {
            case WindowMessages.WM_KEYDOWN:
            case WindowMessages.WM_SYSKEYDOWN:
                _pressedKeys.Add((VKCODES)kbh.vkCode);
                break;
            case WindowMessages.WM_KEYUP:
            case WindowMessages.WM_SYSKEYUP:
                _pressedKeys.Remove((VKCODES)kbh.vkCode);
                break;
        }

        bool find = _blockCombinations.Any(blockCombination => blockCombination.All(x => _pressedKeys.Contains(x)));
        if (find)
            return _invalidHandle;
        else
            return User32.CallNextHookEx(_hKeyboardHook, nCode, wParam, lParam);
    }
}
