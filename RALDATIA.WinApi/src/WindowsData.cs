/*
 * Holds interop and window-enumeration types. WINDOWPOS mirrors the native structure, WindowInfo
 * holds one window's handle, class, caption, parent and thread, and WindowHandleInfo walks the
 * descendants of a root window with EnumChildWindows. The public methods set the filter fields,
 * run the enumeration and reset the fields, so these fields are shared state for one enumeration
 * at a time. GetAllChildHandles collects every window, FindChild returns the first window matching
 * class substring, caption substring and parent, and FindChildren collects every window of one
 * process.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RALDATIA.WINAPI;

/// <summary>
/// Sequential layout keeps the field order matching the native WINDOWPOS; cx and cy are width and
/// height.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct WINDOWPOS
{
    public IntPtr hwnd;

    public IntPtr hwndAfter;

    /// <summary>
    /// X coordinate
    /// </summary>
    public int x;

    /// <summary>
    /// Y coordinate
    /// </summary>
    public int y;

    public int cx;
    public int cy;

    public SetWindowPosFlags flags;

    /// <summary>
    /// For example, x=10, y=20, cx=300, cy=200 gives "10:20:300:200:" followed by the flag names.
    /// </summary>
    public override string ToString()
    {
        return x + ":" + y + ":" + cx + ":" + cy + ":" + flags.ToString();
    }
}

public class WindowInfo
{
    /// <summary>
    /// Window handle
    /// </summary>
    public IntPtr Hwnd { get; set; }

    /// <summary>
    /// Window class
    /// </summary>
    public string Class { get; set; }

    /// <summary>
    /// Window caption
    /// </summary>
    public string Caption { get; set; }

    /// <summary>
    /// Window ancestor
    /// </summary>
    public IntPtr AncestorHwnd { get; set; }

    /// <summary>
    /// Window thread id
    /// </summary>
    public uint ThreadId { get; set; }
}

public class WindowHandleInfo
{
    private readonly IntPtr _mainHandle;
    /// <summary>
    /// The same list is returned by GetAllChildHandles and cleared by the next search on this
    /// instance.
    /// </summary>
    private readonly List<WindowInfo> _childHandles;
    private readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// _findWindow turns filtering on. _findWindows makes the callback keep enumerating after a
    /// match; without it, enumeration stops at the first match.
    /// </summary>
    private bool _findWindow;
    private bool _findWindows;
    private IntPtr _findAncestorHwnd;
    private string _findClassName;
    private string _findCaption;
    private uint _findProcessId;

    public WindowHandleInfo(IntPtr handle)
    {
        _mainHandle = handle;
        _childHandles = new List<WindowInfo>();
    }

    public List<WindowInfo> GetAllChildHandles()
    {
        _findWindow = false;
        _findWindows = false;

        _childHandles.Clear();
        User32.EnumChildWindows(_mainHandle, EnumWindow, 0);
        return _childHandles;
    }

    /// <summary>
    /// A null or empty className or caption, or a zero ancestorHwnd, turns that criterion off.
    /// </summary>
    public WindowInfo? FindChild(string className, string caption, IntPtr ancestorHwnd)
    {
        _findWindow = true;
        _findClassName = className;
        _findCaption = caption;
        _findAncestorHwnd = ancestorHwnd;

        _childHandles.Clear();
        User32.EnumChildWindows(_mainHandle, EnumWindow, 0);

        _findWindow = false;
        _findClassName = null;
        _findCaption = null;
        _findAncestorHwnd = IntPtr.Zero;

        return _childHandles.FirstOrDefault();
    }

    /// <summary>
    /// Only the process id filters here, because the class, caption and ancestor fields are null or
    /// zero unless a search is under way; an id of 0 matches every window.
    /// </summary>
    public WindowInfo[] FindChildren(uint findProcessId)
    {
        _findWindow = true;
        _findWindows = true;
        _findProcessId = findProcessId;

        _childHandles.Clear();
        User32.EnumChildWindows(_mainHandle, EnumWindow, 0);

        _findWindow = false;
        _findWindows = false;
        _findProcessId = 0;

        return _childHandles.ToArray();
    }

    /// <summary>
    /// Returning true continues the enumeration and returning false stops it, so a rejected window
    /// returns true.
    /// </summary>
    private bool EnumWindow(IntPtr hWnd, int lParam)
    {
        try
        {
            var winInfo = new WindowInfo { Hwnd = hWnd };

            // Class names longer than 1023 characters are cut off.
            var stringBuilder = new StringBuilder(1024);
            User32.GetClassName(hWnd, stringBuilder, stringBuilder.Capacity);
            winInfo.Class = stringBuilder.ToString();
            // Matching uses an ordinal, case-sensitive substring test, so "SDL_app" also matches
            // longer class names.
            if (_findWindow && !string.IsNullOrEmpty(_findClassName) && !winInfo.Class.Contains(_findClassName))
            {
                return true;
            }

            winInfo.Caption = User32.GetWindowText(hWnd);
            if (_findWindow && !string.IsNullOrEmpty(_findCaption) && !winInfo.Caption.Contains(_findCaption))
            {
                return true;
            }

            var ancestorHwnd = User32.GetAncestor(hWnd, GetAncestorFlags.GetParent);
            winInfo.AncestorHwnd = ancestorHwnd;
            if (_findWindow && _findAncestorHwnd != IntPtr.Zero && _findAncestorHwnd != winInfo.AncestorHwnd)
            {
                return true;
            }

            uint threadId = User32.GetWindowThreadProcessId(hWnd, out uint processId);
            if (_findWindow && _findProcessId != 0 && _findProcessId != processId)
            {
                return true;
            }

            winInfo.ThreadId = threadId;

            // Past the earlier filters this holds whenever filtering is on, so a match is added
            // and the return value decides whether to continue.
            if (_findWindow
                && (string.IsNullOrEmpty(_findClassName) || winInfo.Class.Contains(_findClassName))
                && (string.IsNullOrEmpty(_findCaption) || winInfo.Caption.Contains(_findCaption))
                && (_findAncestorHwnd == IntPtr.Zero || _findAncestorHwnd == winInfo.AncestorHwnd))
            {
                _childHandles.Add(winInfo);
                return _findWindows;
            }

            // Reached only when filtering is off, so every window is collected.
            _childHandles.Add(winInfo);
        }
        catch (Exception e)
        {
            // A failure on one window is logged, and enumeration goes on with the next.
            _logger.Error(e, "Error EnumWindow.");
        }

        return true;
    }
}
