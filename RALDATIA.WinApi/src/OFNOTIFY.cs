/*
 * File-dialog notification payload: NMHDR header first, then two pointer fields.
 */
using System;

namespace RALDATIA.WINAPI
{
    public struct OFNOTIFY
    {
        public NMHDR hdr;
        public IntPtr OPENFILENAME;
        public IntPtr fileNameShareViolation;
    }
}
