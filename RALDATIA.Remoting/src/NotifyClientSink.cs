/*
 * Server-side sink that keeps connected clients and pushes notifications to their remote handlers.
 * Connect registers a client, and SetNotifyHandler binds its handler both into the private
 * NotifyClients event and against its ID in the inherited dictionary. Every dispatch runs through
 * OnCallDelegate under _lockNotifyClients, which matches each delegate back to its client and
 * drops delegates with no owner. On a socket or remoting failure it removes that client and raises
 * ClientDisconnect on a new thread. The first handler also starts a watchdog thread that keeps
 * calling the handlers with null arguments until none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Threading;
using RALDATIA.Common;
using RALDATIA.Diagnostics;
using T = System.Diagnostics.Trace;

namespace RALDATIA.Remoting
{
    public class NotifyClientSink : ClientSink, IDisposable
    {
        private readonly object _lockNotifyClients = new object();
        private const int WATCHDOG_TIMEOUT = 1000;
        private static readonly Logger _logger = Logger.GetLogger();

        private event EventHandler NotifyClients;
        private WorkingThread _workingThread;

        protected bool _disposed { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (_disposed) return;
            if (disposing)
            {
                // Managed cleanup only: stops the watchdog thread if one was started.
                _workingThread?.Stop();
            }
            _disposed = true;
        }

        public event EventHandler<Guid> ClientConnect;
        public event EventHandler<Guid> ClientDisconnect;

        public void SetNotifyHandler(Guid clientID, EventHandler notifyClient)
        {
            lock (_lockNotifyClients)
            {
                // Snapshot taken before adding, so the watchdog starts only when the event goes
                // from no handlers to at least one.
                var curNotifyClients = NotifyClients;

                NotifyClients += notifyClient;
                // The indexer assignment also creates the entry if Connect was never called with
                // this ID.
                _clients[clientID] = notifyClient;

                if (curNotifyClients == null)
                {
                    // The thread is named after the client ID in its 32-digit "N" form.
                    _workingThread = ThreadFactory.CreateThread(clientID.ToString("N"), WatchdogNotifyClientsThread, WATCHDOG_TIMEOUT);
                    _workingThread.Start();
                }
            }
        }

        public void ResetNotifyHandler(Guid clientID, EventHandler notifyClient)
        {
            lock (_lockNotifyClients)
            {
                // The ID stays in the dictionary with a null delegate, so ShutDown still
                // disconnects it.
                NotifyClients -= notifyClient;
                _clients[clientID] = null;
            }
        }

        private void WatchdogNotifyClientsThread(object workingThread)
        {
            try
            {
                // Loops until WaitOne(0) on the working thread returns true, or until no handler
                // remains.
                while (!_workingThread.WaitOne(0))
                {
                    lock (_lockNotifyClients)
                    {
                        if (NotifyClients == null) break;
                        // Clients built on RemoteConnector drop null arguments in
                        // OnRemoteCallback, so these calls only test reachability. A failing
                        // client is pruned, and once the last handler is gone the next pass breaks
                        // out.
                        OnCallDelegate(ref NotifyClients, Guid.Empty, null);

                    }
                }
            }
            catch (ThreadInterruptedException ex)
            {
                _logger.Error(ex, "Interrupted");
            }
            catch (ThreadAbortException ex)
            {
                _logger.Error(ex, "Abort");
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public virtual void ShutDown()
        {
            List<Guid> clients;
            lock (_lockNotifyClients)
            {
                // Keys are copied under the lock because each Disconnect removes an entry from the
                // dictionary.
                clients = new List<Guid>(_clients.Keys);
            }

            // Each Disconnect raises ClientDisconnect on its own thread, and that thread may still
            // be running after the Dispose below.
            clients.ForEach(Disconnect);
            Dispose();
        }

        public Guid Connect(Guid clientID)
        {
            lock (_lockNotifyClients)
            {
                // An empty ID means the caller has none yet, so a new one is issued and returned
                // for later calls.
                if (clientID == Guid.Empty) clientID = Guid.NewGuid();

                // A reconnect with a known ID makes AddClient return false, which is only logged;
                // ClientConnect is still raised.
                var isAdded = AddClient(clientID);

                _logger.Info($"Client [{clientID:D}] connected: {isAdded}");

                try
                {
                    // Subscriber exceptions are logged so the remote caller still receives its ID.
                    ClientConnect?.Invoke(this, clientID);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
                return clientID;
            }
        }

        public void Disconnect(Guid clientID)
        {
            lock (_lockNotifyClients)
            {
                // Only the dictionary entry goes here; a still-chained delegate is dropped later,
                // when OnCallDelegate finds it has no owner.
                RemoveClient(clientID);
            }
            _logger.Info($"Client [{clientID:D}] disconnect");

            // ClientDisconnect runs on a new thread, so its handlers neither block the caller nor
            // hold up the lock.
            var thread = new Thread(ThreadMethodClientDisconnect);
            thread.Start(clientID);
        }

        public void PerformNotifyClients(EventArgs e)
        {
            // Returns before any client is called; the new thread waits for the lock like every
            // other dispatch.
            var thread = new Thread(ThreadMethodNotifyClients);
            thread.Start(e);
        }

        public void PerformNotifyClient(Guid clientId, EventArgs e)
        {
            var thread = new Thread(ThreadMethodNotifyOneClient);
            // Packed into one object because Thread.Start passes a single parameter.
            var param = new KeyValuePair<Guid, EventArgs>(clientId, e);
            thread.Start(param);
        }

        public void PerformNotifyClientsSync(EventArgs e)
        {
            lock (_lockNotifyClients)
            {
                // Runs on the caller's thread and blocks until every matching handler has
                // returned.
                OnCallDelegate(ref NotifyClients, Guid.Empty, e);
            }
        }

        private void Disconnected(Guid clientID, Exception ex)
        {
            // Reached from OnCallDelegate while that caller already holds the lock.
            RemoveClient(clientID);
            _logger.Warning(ex, $"Unable to raise event on Client machine, client [{clientID:D}] seems to be disconnected");

            var thread = new Thread(ThreadMethodClientDisconnect);
            thread.Start(clientID);
        }

        private void ThreadMethodNotifyClients(object obj)
        {
            var args = (EventArgs) obj;
            lock (_lockNotifyClients)
            {
                OnCallDelegate(ref NotifyClients, Guid.Empty, args);
            }
        }

        private void ThreadMethodNotifyOneClient(object obj)
        {
            var param = (KeyValuePair<Guid, EventArgs>) obj;
            lock (_lockNotifyClients)
            {
                OnCallDelegate(ref NotifyClients, param.Key, param.Value);
            }
        }

        private void ThreadMethodClientDisconnect(object obj)
        {
            var clientID = (Guid) obj;
            try
            {
                ClientDisconnect?.Invoke(this, clientID);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Calls the handler of one client, or of all clients when clientID is Guid.Empty. It takes
        /// the event by ref so that removals persist in NotifyClients. Each delegate is looked up
        /// by value in _clients; one with no owner yields a default pair whose Key is Guid.Empty.
        /// </summary>
        private void OnCallDelegate(ref EventHandler handler, Guid clientID, EventArgs e)
        {
            if (handler == null) return;
            // Iterates a snapshot of the invocation list, so removing delegates from handler
            // inside the loop leaves the iteration intact.
            var invocationList = handler.GetInvocationList();
            for (var i = 0; i < invocationList.Length; i++)
            {
                var del = invocationList[i];
                var client = _clients.FirstOrDefault(c => c.Value == del);
                // For example, after Disconnect removed the ID while its delegate was still
                // chained, the delegate is unchained here and skipped.
                if (client.Key == Guid.Empty)
                {
                    T.WriteLine($"Client removed {clientID:D}");
                    handler = (EventHandler) Delegate.Remove(handler, del);
                    continue;
                }

                // An empty target means broadcast; otherwise only the delegate stored for that
                // client is invoked, with the client ID as sender.
                if (clientID == client.Key || clientID == Guid.Empty)
                    try
                    {
                        ((EventHandler) del)(client.Key, e);
                    }
                    catch (SocketException ex)
                    {
                        // A transport failure unchains the delegate, nulls the entry, and then
                        // lets Disconnected remove the client and announce it.
                        handler = (EventHandler) Delegate.Remove(handler, del);
                        _clients[client.Key] = null;
                        Disconnected(client.Key, ex);

                    }
                    catch (RemotingException ex)
                    {
                        handler = (EventHandler)Delegate.Remove(handler, del);
                        _clients[client.Key] = null;
                        Disconnected(client.Key, ex);
                    }
                    catch (Exception ex)
                    {
                        // Any other exception is only logged; the delegate stays registered and
                        // the loop continues.
                        _logger.Error(ex);
                    }

                // A targeted call stops at that client's delegate.
                if (clientID == client.Key) break;
            }
        }

    }
}
