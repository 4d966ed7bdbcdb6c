/*
 * Exception event arguments that also carry a GUID; serializable for remoting.
 */
using System;

namespace RALDATIA.Remoting
{
    [Serializable]
    public class NotifyGuidExceptionArgs : NotifyExceptionArgs
    {
        public NotifyGuidExceptionArgs(Guid guid, Exception ex) : base(ex)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
