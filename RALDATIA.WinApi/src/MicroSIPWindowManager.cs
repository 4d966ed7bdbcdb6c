/*
 * Finds the remote video window, a top-level window whose class contains "SDL_app" and whose
 * caption contains "Remote video", and keeps it frameless, in the foreground and placed at an
 * offset from a relative window. The relative window is the desktop or the first
 * "CefBrowserWindow" descendant. SetRemoteWindowPos stores the wanted position in
 * _remoteVideoState and arms a background loop that the constructor starts. About once a second
 * that loop puts the window back if it moved, was resized or lost the foreground. HideVideoWindow
 * pauses the loop until ShowVideoWindow, and a second cancellable loop hides the "Local Video"
 * window every 10 ms.
 */
#nullable enable
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RALDATIA.WINAPI;

public class MicroSIPWindowManager
{
    /// <summary>
    /// _stopWatch is set before the watch loop starts, so the loop only idles until the first
    /// SetRemoteWindowPos call supplies a target.
    /// </summary>
    public MicroSIPWindowManager()
    {
        _remoteVideoState = null;
        _relativeWindow = RelativeWindow.Undefined;

        StopWatchForWindow();
        Task.Run(ControlRemoteVideoWindowsState);
    }

    /// <summary>
    /// x and y are offsets from the relative window's top-left corner: with its left edge at 100
    /// and x = 20, the video window's left edge lands at 120. The state is stored even when no
    /// window is found; Window is then null, and the watch loop retries placement once the window
    /// appears.
    /// </summary>
    public void SetRemoteWindowPos(int x, int y, int width, int height)
    {
        SIPWindowInfo? remoteWindow = GetRemoteSipWindowInfo();

        RECT rc = new();
        User32.GetWindowRect(GetRelativeWindowHwnd(), ref rc);

        if (remoteWindow is not null)
        {
            RidOfWindowsFrame(remoteWindow);
            User32.MoveWindow(remoteWindow.VideoHwnd, left: rc.left + x, top: rc.top + y, width, height, repaint: true);
            WindowsHelper.ForceWindowIntoForeground(remoteWindow.VideoHwnd);
        }

        _remoteVideoState = new SIPWindowInfoState { X = x, Y = y, Width = width, Height = height, Window = remoteWindow };
        // Clearing the flag here is what lets ControlRemoteVideoWindowsState start checking the
        // window.
        _stopWatch = false;
    }

    public void SetLocalVideoWindowVisibility(bool visible) { }

    public void SetRelativeWindow(RelativeWindow win)
    {
        _relativeWindow = win;
    }

    /// <summary>
    /// Only CefSharpChrome searches for a browser window, and it still falls back to the desktop
    /// handle if none is found; every other value uses the desktop.
    /// </summary>
    protected nint GetRelativeWindowHwnd()
    {
        var desktopWindow = User32.GetDesktopWindow();
        WindowHandleInfo helper = new(desktopWindow);
        switch (_relativeWindow)
        {
            case RelativeWindow.CefSharpChrome:
                WindowInfo? cefWin = helper.GetAllChildHandles().FirstOrDefault(i => i.Class == "CefBrowserWindow");
                return cefWin?.Hwnd ?? User32.GetDesktopWindow();
            default:
                return User32.GetDesktopWindow();
        }
    }

    public void StopWatchForWindow()
    {
        _stopWatch = true;
    }

    /// <summary>
    /// A second call while a loop is running does nothing. The token is copied before Task.Run, so
    /// the running loop keeps its token after Stop clears the field.
    /// </summary>
    public void StartControlWindowsVisibility()
    {
        if (_controlWindowsVisibilityCancellationTokenSource == null)
        {
            _controlWindowsVisibilityCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _controlWindowsVisibilityCancellationTokenSource.Token;

            Task.Run(() => ControlMicroSipWindows(cancellationToken));
        }
    }

    /// <summary>
    /// Cancels, disposes and clears the source, so a later StartControlWindowsVisibility can create
    /// a new loop.
    /// </summary>
    public void StopControlWindowsVisibility()
    {
        _controlWindowsVisibilityCancellationTokenSource?.Cancel();
        _controlWindowsVisibilityCancellationTokenSource?.Dispose();
        _controlWindowsVisibilityCancellationTokenSource = null;
    }

    public void HideVideoWindow()
    {
        SIPWindowInfo? remoteWindow = GetRemoteSipWindowInfo();
        if (remoteWindow is not null)
        {
            // The flag is set only when the window exists, and it makes the watch loop stop
            // repositioning and re-raising the hidden window.
            _remoteVideoIsHidden = true;
            User32.ShowWindow(remoteWindow.VideoHwnd, ShowWindowFlags.SW_HIDE);
        }
    }

    public void ShowVideoWindow()
    {
        SIPWindowInfo? remoteWindow = GetRemoteSipWindowInfo();
        if (remoteWindow is not null)
        {
            _remoteVideoIsHidden = false;
            User32.ShowWindow(remoteWindow.VideoHwnd, ShowWindowFlags.SW_SHOW);
        }
    }

    /// <summary>
    /// Read-modify-write: only the bits set in dwRemoveStyle, and bit 0 of the extended style, are
    /// cleared; all other style bits are kept.
    /// </summary>
    protected void RidOfWindowsFrame(SIPWindowInfo winInfo)
    {
        int dwRemoveStyle = unchecked((int)0x80C40000);
        int dwRemoveExStyle = 1;

        User32.SetWindowLong(winInfo.VideoHwnd, WindowLong.GWL_STYLE, User32.GetWindowLong(winInfo.VideoHwnd, WindowLong.GWL_STYLE) & ~dwRemoveStyle);
        User32.SetWindowLong(winInfo.VideoHwnd, WindowLong.GWL_EXSTYLE, User32.GetWindowLong(winInfo.VideoHwnd, WindowLong.GWL_EXSTYLE) & ~dwRemoveExStyle);
    }

    /// <summary>
    /// Returns null if no window matches. ParentHwnd comes from the GetParent ancestor, which the
    /// ancestor filter forces to be the desktop.
    /// </summary>
    protected SIPWindowInfo? GetRemoteSipWindowInfo()
    {
        var desktopWindow = User32.GetDesktopWindow();
        WindowHandleInfo helper = new(desktopWindow);

        WindowInfo? sdlWindow = helper.FindChild("SDL_app", "Remote video", desktopWindow);
        if (sdlWindow is not null)
            return new SIPWindowInfo
            {
                VideoHwnd = sdlWindow.Hwnd,
                ParentHwnd = sdlWindow.AncestorHwnd,
            };
        return null;
    }

    /// <summary>
    /// Hides only the first top-level window whose class contains "Afx" and whose caption contains
    /// "Local Video".
    /// </summary>
    protected void HideAllUnnecessaryWindows()
    {
        IntPtr desktopWindow = User32.GetDesktopWindow();
        WindowHandleInfo helper = new(desktopWindow);

        WindowInfo? videoWindow = helper.FindChild("Afx", "Local Video", desktopWindow);
        if (videoWindow is not null)
        {
            User32.ShowWindow(videoWindow.Hwnd, ShowWindowFlags.SW_HIDE);
        }
    }
    
    private CancellationTokenSource? _controlWindowsVisibilityCancellationTokenSource;
    private SIPWindowInfoState? _remoteVideoState;
    private RelativeWindow _relativeWindow;
    /// <summary>
    /// Both flags are volatile because the background loop reads them while callers on other
    /// threads write them.
    /// </summary>
    private volatile bool _stopWatch;
    private volatile bool _remoteVideoIsHidden;

    private async void ControlRemoteVideoWindowsState()
    {
        while (true)
        {
            // While paused, the loop polls every 100 ms.
            if (_stopWatch || _remoteVideoIsHidden)
            {
                await Task.Delay(100);
                continue;
            }

            SIPWindowInfo? remoteWindow = GetRemoteSipWindowInfo();
            if (remoteWindow is not null && _remoteVideoState is not null)
            {
                SIPWindowInfoState? winState = _remoteVideoState;
                // The state was stored before the window existed, so placing it now fills in
                // Window for later passes.
                if (_remoteVideoState.Window is null)
                {
                    SetRemoteWindowPos(winState.X, winState.Y, winState.Width, winState.Height);
                }

                RECT rc = new();
                User32.GetWindowRect(remoteWindow.VideoHwnd, ref rc);
                // X and Y are offsets from the relative window's corner, as SetRemoteWindowPos places them.
                RECT relativeRc = new();
                User32.GetWindowRect(GetRelativeWindowHwnd(), ref relativeRc);
                // Compares the stored offsets with the window's offset from the relative window,
                // so a moved parent also triggers a reposition.
                bool needChangePosition = winState.X != rc.Location.x - relativeRc.left || winState.Y != rc.Location.y - relativeRc.top || winState.Width != rc.Width || winState.Height != rc.Height;

                // winState still holds the old Window when SetRemoteWindowPos ran above, so the
                // foreground check uses the handle from the previous state.
                bool isForegroundWindow = winState.Window is not null && User32.GetForegroundWindow() == winState.Window.VideoHwnd;

                // Also runs when the window lost the foreground, so SetRemoteWindowPos raises it
                // again.
                if (needChangePosition || !isForegroundWindow)
                {
                    SetRemoteWindowPos(winState.X, winState.Y, winState.Width, winState.Height);
                }

                await Task.Delay(1000);

                remoteWindow = null;
                winState = null;
            }
        }
    }
    
    private async void ControlMicroSipWindows(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            HideAllUnnecessaryWindows();

            // DelayWithTry swallows the cancellation exception, so the loop ends through its while
            // condition.
            await DelayWithTry(10, cancellationToken);
        }
    }

    private static async Task DelayWithTry(int millisecondsDelay, CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(millisecondsDelay, cancellationToken);
        }
        catch (TaskCanceledException) { }
    }
}
