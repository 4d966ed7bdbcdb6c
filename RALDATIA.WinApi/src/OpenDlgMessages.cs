namespace RALDATIA.WINAPI
{
    // If you need to send a control message to the dialog box you can use the Win32 SendMessage function.
    public enum OpenDlgMessages
    {
        /// <summary>
        /// Each message is an offset from CDM_FIRST, so changing the base shifts every value after
        /// it.
        /// </summary>
        CDM_FIRST = (0x0400 + 100), //WM_USER + 100
        CDM_GETSPEC = (CDM_FIRST + 0x0000),
        CDM_GETFILEPATH = (CDM_FIRST + 0x0001),
        CDM_GETFOLDERPATH = (CDM_FIRST + 0x0002),
        CDM_GETFOLDERIDLIST = (CDM_FIRST + 0x0003),
        CDM_SETCONTROLTEXT = (CDM_FIRST + 0x0004),
        CDM_HIDECONTROL = (CDM_FIRST + 0x0005),
        CDM_SETDEFEXT = (CDM_FIRST + 0x0006)
    }
}
