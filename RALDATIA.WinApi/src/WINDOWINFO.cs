/*
 * Managed mirror of the native window-information record, relying on C#'s default sequential
 * struct layout.
 */
namespace RALDATIA.WINAPI
{
    public struct WINDOWINFO
    {
        /// <summary>
        /// Must hold the struct's byte size before a native call fills it.
        /// </summary>
        public int cbSize;
        public RECT rcWindow;
        public RECT rcClient;
        public WindowStyles dwStyle;
        public WindowExStyles dwExStyle;
        public int dwWindowStatus;
        public uint cxWindowBorders;
        public uint cyWindowBorders;
        public ushort atomWindowType;
        public ushort wCreatorVersion;
    }
}
