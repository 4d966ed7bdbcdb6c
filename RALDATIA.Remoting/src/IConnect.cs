/*
 * Contract a server object offers clients: connect and disconnect by GUID, register notify
 * handlers, and raise connection events.
 */
using System;

namespace RALDATIA.Remoting
{
    public interface IConnect
    {
        event EventHandler<Guid> ClientConnect;
        event EventHandler<Guid> ClientDisconnect;
        void SetNotifyHandler(Guid clientID, EventHandler notifyClient);
        void ResetNotifyHandler(Guid clientID, EventHandler notifyClient);
        Guid Connect(Guid clientID);
        void Disconnect(Guid clientID);
    }
}
