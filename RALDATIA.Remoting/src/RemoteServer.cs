/*
 * Hosts a server object of type T over a TCP channel. The constructor registers the channel on its
 * port and subscribes to ClientSink.SinkCreated; when remoting creates the singleton, it becomes
 * Sink and its connect and disconnect events are re-raised by this server. Start runs a worker
 * thread that registers T as a well-known singleton under the channel name, then raises Waiting
 * until a handler cancels or the worker's WaitOne(0) returns true. Stop raises Stopping, stops the
 * thread and disposes Sink if it is disposable.
 */
using System;
using System.ComponentModel;
using System.Runtime.Remoting;
using System.Threading;
using RALDATIA.Common;
using RALDATIA.Diagnostics;

namespace RALDATIA.Remoting
{
    public class RemoteServer<T> : IDisposable where T: IConnect
    {
        private readonly IChannel _channel;
        private WorkingThread _workingThread;

        protected T Sink { get; private set; }

        private static readonly Logger _logger = Logger.GetLogger();

        public bool IsRunning => _workingThread != null && _workingThread.IsAlive;

        public RemoteServer(IChannel channel)
        {
            _channel = channel;

            // Channel Registration and sink created
            try
            {
                RemoteChannel.RegisterTcpChannel(_channel.Name, _channel.Port);
                // A static event: every ClientSink built in the process reaches this handler, and
                // OnSinkCreated filters them by type T.
                ClientSink.SinkCreated += OnSinkCreated;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, _channel.ToString());
                // Logged with the channel, then rethrown so construction fails.
                throw;
            }
        }

        public void Dispose()
        {
            if (IsRunning)
            {
                _workingThread?.Stop();
            }
            // Removes this server from the static event's invocation list, which would otherwise
            // keep it referenced.
            ClientSink.SinkCreated -= OnSinkCreated;
        }

        private void OnSinkCreated(object sender, EventArgs e)
        {
            // A sink that isn't a T is ignored.
            if (sender is T remoteConnect)
            {
                Sink = remoteConnect;
                Sink.ClientConnect += OnClientConnect;
                remoteConnect.ClientDisconnect += OnClientDisconnect;
            }
        }

        public event EventHandler<Guid> ClientConnect;

        private void OnClientConnect(object sender, Guid e)
        {
            ClientConnect?.Invoke(this, e);
        }

        public event EventHandler<Guid> ClientDisconnect;

        private void OnClientDisconnect(object sender, Guid e)
        {
            ClientDisconnect?.Invoke(this, e);
        }

        public event EventHandler Starting;
        public event CancelEventHandler Waiting;
        public event EventHandler Stopping;
        public event EventHandler Stopped;

        public void Start()
        {
            if (!IsRunning)
            {
                _workingThread = ThreadFactory.CreateThread(_channel.Name, RemoteServerThread, 100);
                _workingThread.Start();
            }
            else
            {
                _logger.Warning("RemoteServer [" + _channel.Url + "] already started");
            }
        }

        public void Stop()
        {
            if (IsRunning)
            {
                Stopping?.Invoke(this, EventArgs.Empty);
                _workingThread?.Stop();
                (Sink as IDisposable)?.Dispose();
            }
            else
            {
                _logger.Warning("RemoteServer [" + _channel.Url + "] already stopped");
            }
        }

        private void RemoteServerThread(object workingThread)
        {
            try
            {
                Starting?.Invoke(this, EventArgs.Empty);
                _logger.Info($"RemoteServer [{_channel.Url}] started");

                // In Singleton mode remoting creates the one T on the first client call, which
                // raises SinkCreated, so Sink stays unset until a client calls in.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(T), _channel.Name, WellKnownObjectMode.Singleton);

                while (!_workingThread.WaitOne(0))
                {
                    var cancelEventArgs = new CancelEventArgs();
                    // Each pass gives handlers a fresh CancelEventArgs; setting Cancel ends the
                    // loop, and Stopped is raised only when the loop ends without an exception.
                    Waiting?.Invoke(this, cancelEventArgs);
                    if (cancelEventArgs.Cancel) break;
                }

                Stopped?.Invoke(this, EventArgs.Empty);
            }
            catch (ThreadInterruptedException ex)
            {
                _logger.Error(ex, _channel.Url);
            }
            catch (ThreadAbortException ex)
            {
                _logger.Error(ex, _channel.Url);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, _channel.Url);
            }
            finally
            {
                _logger.Info("RemoteServer [" + _channel.Url + "] stopped");
            }
        }
    }
}
