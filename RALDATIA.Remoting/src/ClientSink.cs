/*
 * Base for remote sinks that track connected client IDs. Each ID maps to its notify delegate or to
 * null, and every new instance is announced through the static SinkCreated event.
 */
using System;
using System.Collections.Generic;

namespace RALDATIA.Remoting
{
    public abstract class ClientSink : MarshalByRefObject
    {
        protected readonly Dictionary<Guid, Delegate> _clients = new Dictionary<Guid, Delegate>();

        protected ClientSink()
        {
            // Raised from the base constructor, so subscribers receive the object before any
            // derived constructor body has run.
            SinkCreated?.Invoke(this, EventArgs.Empty);
        }

        internal static event EventHandler SinkCreated;

        public override object InitializeLifetimeService()
        {
            // never expire the license
            return null;
        }

        protected bool AddClient(Guid clientID)
        {
            // A duplicate ID is refused with false and its existing delegate is kept.
            if (_clients.ContainsKey(clientID)) return false;

            _clients.Add(clientID, null);
            return true;
        }

        protected bool RemoveClient(Guid clientID)
        {
            if (!_clients.ContainsKey(clientID)) return false;

            _clients.Remove(clientID);
            return true;
        }
    }
}
