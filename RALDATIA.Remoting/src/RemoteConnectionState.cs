/*
 * Tracks whether a TCP endpoint accepts connections. The constructor resolves the host to one IP
 * address and starts a worker thread through ThreadFactory that runs RemoteConnectionThread. That
 * method compares IsAvailable with the last result and raises RemoteConnectionStateChanged on
 * every change. _remoteAddressAccess guards the address and port, so SetRemoteAddress can switch
 * the target while probes run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using RALDATIA.Common;

namespace RALDATIA.Remoting
{
    public class RemoteConnectionState : IDisposable
    {
        private const int WATCHDOG_TIMEOUT = 5000;
        private readonly WorkingThread _workingThread;
        private readonly object _remoteAddressAccess = new object();

        private IPAddress _ipAddress;
        private int _port;
        /// <summary>
        /// Nullable, so the first probe always counts as a change: null differs from both true and
        /// false, and subscribers get an initial state.
        /// </summary>
        private bool? _state;
        /// <summary>
        /// An unknown state (null) reads as false.
        /// </summary>
        public bool State => _state == true;

        public RemoteConnectionState(string hostName, int port)
        {
            SetRemoteAddress(hostName, port);

            _workingThread = ThreadFactory.CreateActionThread($"{_ipAddress}:{_port}", RemoteConnectionThread, WATCHDOG_TIMEOUT);
            _workingThread.Start();
        }

        public void Dispose()
        {
            _workingThread.Stop();
        }

        public void SetRemoteAddress(string hostName, int port)
        {
            lock (_remoteAddressAccess)
            {
                // Literal addresses are used directly; names are resolved through DNS.
                if (Network.IsIpAddress(hostName))
                {
                    _ipAddress = IPAddress.Parse(hostName);
                }
                else
                {
                    using var ping = new Ping();
                    var iPAddresses = new List<IPAddress>(Dns.GetHostAddresses(hostName));
                    try
                    {
                        // Picks the first resolved address whose ping reply carries Options. First
                        // throws when none does, or Send throws, and the catch falls back; with no
                        // resolved address at all, that fallback throws InvalidOperationException
                        // to the caller.
                        _ipAddress = iPAddresses.First(i => ping.Send(i)?.Options != null);

                    }
                    catch
                    {
                        // No address answers the ping: the first one the name resolves to.
                        _ipAddress = iPAddresses.First();
                    }
                }
                _port = port;
            }
        }

        public event EventHandler<bool> RemoteConnectionStateChanged;

        private void RemoteConnectionThread(WorkingThread workingThread)
        {
            // IsAvailable takes the address lock, so this may wait while SetRemoteAddress resolves
            // a name.
            var state = IsAvailable();
            if (_state != state)
            {
                _state = state;
                RemoteConnectionStateChanged?.Invoke(this, State);
            }
        }

        public bool IsAvailable()
        {
            try
            {
                lock (_remoteAddressAccess)
                {
                    // If Network.IsValidAddress fails, no TCP connect is attempted.
                    if (!Network.IsValidAddress(_ipAddress.ToString(), 100)) return false;
                    // Opening and immediately closing a TcpClient shows the port accepts
                    // connections; a refused or failed connect throws SocketException, reported as
                    // false.
                    using (new TcpClient
                        (_ipAddress.ToString(), _port))
                        return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
