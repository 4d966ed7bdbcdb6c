using System;

namespace RALDATIA.WINAPI
{
    [Flags]
    public enum WmPrintParams
    {
        PRF_CHECKVISIBLE = 0x1, //Draws the window only if it is visible.
        PRF_NONCLIENT = 0x2, //Draws the nonclient area of the window.
        PRF_CLIENT = 0x4, //Draws the client area of the window. 
        PRF_ERASEBKGND = 0x8, //Erases the background before drawing the window.
        PRF_CHILDREN = 0x10, //Draws all visible children windows.
        PRF_OWNED = 0x20 // Draws all owned windows.
    }
}
