/*
 * Name-and-message arguments with an added GUID; ToString still shows only name and message.
 */
using System;

namespace RALDATIA.Remoting
{
    [Serializable]
    public class NotifyGuidStringArgs : NotifyStringArgs
    {
        public NotifyGuidStringArgs(string name, Guid guid, string message) : base(name, message)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
