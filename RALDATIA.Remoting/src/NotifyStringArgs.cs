/*
 * Serializable event arguments pairing a name with a message; ToString joins them as
 * "name:message", e.g. "Pump:Started".
 */
using System;

namespace RALDATIA.Remoting
{
    [Serializable]
    public class NotifyStringArgs : EventArgs
    {
        public NotifyStringArgs(string name, string message)
        {
            Name = name;
           Message = message;
        }

        public string Name { get; }
        public string Message { get; }

        public override string ToString()
        {
            return $"{Name}:{Message}";
        }
    }
}
