/*
 * Window kinds, with Undefined as the zero default and CefSharpChrome as 1.
 */
namespace RALDATIA.WINAPI
{
    public enum RelativeWindow
    {
        Undefined = 0,
        CefSharpChrome,

    }
}
