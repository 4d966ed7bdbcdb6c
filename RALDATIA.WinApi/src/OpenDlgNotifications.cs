/*
 * Common-dialog notification codes as UInt32 values counting downward from CDN_FIRST, e.g.
 * CDN_FILEOK is -606 wrapped.
 */
using System;

namespace RALDATIA.WINAPI
{
    public enum OpenDlgNotifications : UInt32
    {
        /// <summary>
        /// unchecked is required because a negative constant cannot otherwise convert to UInt32.
        /// </summary>
        CDN_FIRST = unchecked((UInt32)(-601)),
        CDN_INITDONE = CDN_FIRST,
        CDN_SELCHANGE = CDN_INITDONE - 1,
        CDN_FOLDERCHANGE = CDN_INITDONE - 2,
        CDN_SHAREVIOLATION = CDN_INITDONE - 3,
        CDN_HELP = CDN_INITDONE - 4,
        CDN_FILEOK = CDN_INITDONE - 5,
        CDN_TYPECHANGE = CDN_INITDONE - 6
    }
}
