/*
 * Declares the operations offered over the remoting channel, on top of those inherited from
 * IConnect.
 */
using RALDATIA.Remoting;
using System;

namespace TestLibrary
{   
    public interface ITestInterface : IConnect
    {       
        void Execute(string message);
        
        /// <summary>
        /// Same call, also carrying a client identifier.
        /// </summary>
        void Execute(Guid clientID, string message);
        
        void ExecuteSync(string message);
        
        void ExecuteException();

        void ExecuteNotifyException();
    }
}
