using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace RALDATIA.WINAPI
{
    /// <summary>
    /// OLE imports. Memory handed out by CoTaskMemAlloc or CoTaskMemRealloc must be released
    /// through CoTaskMemFree, not through another allocator's free.
    /// </summary>
    public static class Ole32
    {
        // The OleDraw function draws an OLE object on the target device context.
        [DllImport("ole32.dll", EntryPoint = "OleDraw")]
        public static extern int OleDraw(
            [MarshalAs(UnmanagedType.IUnknown)] object pUnk,  //ptr to IUnknown intf of object to be drawn 
            [MarshalAs(UnmanagedType.U4)] DVASPECT dwAspect,  // aspect of the object to be drawn 
            IntPtr hdcDraw,  // handle of device context to draw into 
            [In] ref RECT lprcBounds); // rectangular area into which object will be drawn  

        // The OLE library CoTaskMemFree() function frees a block of task memory previously allocated through a call to the CoTaskMemAlloc or CoTaskMemRealloc function.
        [DllImport("ole32.dll", EntryPoint = "CoTaskMemFree")]
        public static extern void CoTaskMemFree(IntPtr pv);
    }
}
