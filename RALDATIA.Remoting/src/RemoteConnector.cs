/*
 * Client side of the remoting link: keeps a proxy to a server object of type T connected and
 * relays its callbacks. Start creates a RemoteConnectionState that watches the channel's host and
 * port, and a worker thread that, while no proxy is held, the endpoint is reachable and the Delay
 * exceeds RECONNECT_TIMEOUT, obtains a proxy. It then calls Connect with the saved ClientID and
 * registers the CallbackSink as notify handler. A reported drop clears RemoteObject so the thread
 * reconnects, and ending the thread disconnects if the server still answers.
 */
using System;
using System.Threading;
using RALDATIA.Common;
using RALDATIA.Diagnostics;

namespace RALDATIA.Remoting
{
    public class RemoteConnector<T>: IDisposable where T: IConnect
    {
        private const int RECONNECT_TIMEOUT = 1;
        /// <summary>
        /// A MarshalByRefObject handed to the server, so the server's notifications come back
        /// through a proxy into this process.
        /// </summary>
        private readonly CallbackSink _remoteCallback;
        private IChannel _channel;
        private RemoteConnectionState _remoteConnectionState;
        private WorkingThread _workingThread;
        private static readonly Logger _logger = Logger.GetLogger();

        public T RemoteObject { get; private set; }

        /// <summary>
        /// Stopped when no live worker thread exists; otherwise Connected only while a proxy is
        /// held.
        /// </summary>
        public RemoteState RemoteState
        {
            get
            {
                if (_workingThread != null && _workingThread.IsAlive)
                {
                    if (RemoteObject != null) return RemoteState.Connected;
                    return RemoteState.Disconnected;
                }
                return RemoteState.Stopped;
            }
        }

        /// <summary>
        /// Empty at first, so the server issues an ID on the first Connect; kept afterwards, so
        /// reconnects reuse that ID.
        /// </summary>
        public Guid ClientID { get; private set; } = Guid.Empty;

        public RemoteConnector(IChannel channel)
        {
            SetChannel(channel);
            RemoteObject = default(T);
            _remoteCallback = new CallbackSink();
            _remoteCallback.Callback += OnRemoteCallback;
        }

        public void Dispose()
        {
            if (_workingThread != null && _workingThread.IsAlive)
            {
                _workingThread.Stop();
            }
            (RemoteObject as IDisposable)?.Dispose();
            _remoteConnectionState?.Dispose();
        }

        public event EventHandler<RemoteState> RemoteStateChanged;
        public event EventHandler Callback;

        public void SetChannel(IChannel channel)
        {
            // On a channel switch, the running thread is stopped and the old channel unregistered
            // before the new one is registered.
            if (_channel != null)
            {
                if (_workingThread != null && _workingThread.IsAlive) Stop();
                RemoteChannel.UnregisterTcpChannel(_channel.Name);
                if (_remoteConnectionState != null)
                    _remoteConnectionState.RemoteConnectionStateChanged -= OnRemoteStateChanged;
            }

            _channel = channel;

            // The one-argument overload registers the channel with port 0; a name that is already
            // registered is skipped.
            RemoteChannel.RegisterTcpChannel(_channel.Name);
        }

        public void Start(int timeout = 0)
        {
            if (_workingThread == null || !_workingThread.IsAlive)
            {
                // Raised before the thread exists, so subscribers first see Stopped.
                NotifyRemoteStateChanged();

                // A new watcher on each start, because Stop disposes the previous one.
                _remoteConnectionState = new RemoteConnectionState(_channel.Address, _channel.Port);
                _remoteConnectionState.RemoteConnectionStateChanged += OnRemoteStateChanged;

                _workingThread = ThreadFactory.CreateThread(_channel.Url, RemoteConnectorThread, 100);
                _workingThread.Start();

                // With a positive timeout, Start blocks in 100 ms steps until a proxy exists or
                // the timeout in seconds passes; on failure it only logs and never throws.
                if (timeout > 0)
                {
                    var delay = new Delay();
                    while (RemoteObject == null && delay.TotalSeconds < timeout)
                    {
                        Thread.Sleep(100);
                    }
                    if (RemoteObject == null)
                        _logger.Warning($"RemoteConnector [{_channel.Url}] Unable to connect in ({timeout} s)");
                }
            }
            else
            {
                _logger.Warning("RemoteConnector [" + _channel.Url + "] already connected");
            }
        }

        public void Stop()
        {
            if (_workingThread != null && _workingThread.IsAlive)
            {
                // Once the worker loop ends, its finally block unregisters the handler and
                // disconnects from the server.
                _workingThread.Stop();
                _remoteConnectionState?.Dispose();
            }
            else
            {
                _logger.Warning("RemoteConnector  [" + _channel.Url + "] already disconnected");
            }
        }

        private void OnRemoteCallback(object sender, EventArgs e)
        {
            // Null arguments, as sent by NotifyClientSink's watchdog, are dropped rather than
            // forwarded.
            if (e == null) return;
            Callback?.Invoke(sender, e);
        }

        private void OnRemoteStateChanged(object sender, bool state)
        {
            // Losing reachability discards the proxy so the worker reconnects when the endpoint
            // returns; a true state keeps the existing proxy.
            if (!state) RemoteObject = default(T);
            NotifyRemoteStateChanged();
        }

        private void NotifyRemoteStateChanged()
        {
            try
            {
                // Subscriber exceptions are logged so they can't break the worker thread or the
                // state watcher's thread.
                RemoteStateChanged?.Invoke(this, RemoteState);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, _channel.Url + " " + ClientID.ToString("D"));
            }
        }

        private void RemoteConnectorThread(object workingThread)
        {
            try
            {
                var isExceptionReported = false;
                // Compared in seconds against RECONNECT_TIMEOUT (1); the constructor receives that
                // value times 1000.
                var delay = new Delay(RECONNECT_TIMEOUT * 1000);

                while (!_workingThread.WaitOne(0))
                {
                    // All three must hold: no proxy yet, the back-off elapsed, and the last probe
                    // by RemoteConnectionState found the endpoint open.
                    if (RemoteObject == null && delay.TotalSeconds > RECONNECT_TIMEOUT && _remoteConnectionState.State)
                    {
                        try
                        {
                            // Activator.GetObject builds a proxy without contacting the server, so
                            // Connect is the first call that can fail.
                            var remoteObject = (T)Activator.GetObject(typeof(T), _channel.Url);
                            ClientID = remoteObject.Connect(ClientID);
                            // The handler is set before RemoteObject is published, so Connected is
                            // reported only after callbacks are wired.
                            remoteObject.SetNotifyHandler(ClientID, _remoteCallback.OnCallback);
                            RemoteObject = remoteObject;
                            NotifyRemoteStateChanged();

                            _logger.Info($"RemoteObject  [{_channel.Url}] connected");
                        }
                        catch (Exception ex)
                        {
                            // Only the first failure is logged, so a long outage doesn't flood the
                            // log; the flag is never reset within one run.
                            if (!isExceptionReported)
                            {
                                _logger.Warning(ex, $"Unable to connect the RemoteObject  [{_channel.Url}]");
                                isExceptionReported = true;
                            }
                            // Restarting the delay enforces the back-off before the next attempt.
                            delay.Restart();
                        }
                    }
                }
            }
            catch (ThreadInterruptedException ex)
            {
                _logger.Error(ex, _channel.Url + " " + ClientID.ToString("D"));
            }
            catch (ThreadAbortException ex)
            {
                _logger.Error(ex, _channel.Url + " " + ClientID.ToString("D"));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, _channel.Url + " " + ClientID.ToString("D"));
            }
            finally
            {
                if (RemoteObject != null)
                {
                    // Unregisters and disconnects only if the server still answers; otherwise the
                    // proxy is just dropped.
                    if (_remoteConnectionState.IsAvailable())
                    {
                        RemoteObject.ResetNotifyHandler(ClientID, _remoteCallback.OnCallback);
                        RemoteObject.Disconnect(ClientID);
                    }
                    RemoteObject = default(T);
                }
                _logger.Info($"RemoteObject [{_channel.Url}] disconnected");
            }
            // Cleared before the final notification so that RemoteState reads Stopped.
            _workingThread = null;
            NotifyRemoteStateChanged();
        }
    }
}
