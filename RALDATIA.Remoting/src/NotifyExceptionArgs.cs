/*
 * Serializable event arguments carrying an exception; ToString gives its message.
 */
using System;

namespace RALDATIA.Remoting
{
    [Serializable]
    public class NotifyExceptionArgs : EventArgs
    {
        public NotifyExceptionArgs(Exception ex)
        {
            Exception = ex;
        }

        public Exception Exception { get; }

        public override string ToString()
        {
            // Throws NullReferenceException if constructed with a null exception.
            return Exception.Message;
        }
    }
}
