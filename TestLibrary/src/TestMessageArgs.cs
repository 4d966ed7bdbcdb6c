/*
 * Event data holding one read-only message, set once by the constructor and marked serializable.
 */
using System;

namespace TestLibrary
{
    [Serializable]
    public class TestMessageArgs : EventArgs
    {
        public string Message { get; }

        public TestMessageArgs(string message)
        {
            Message = message;
        }
    }
}
