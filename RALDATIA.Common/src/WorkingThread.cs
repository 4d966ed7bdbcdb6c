using System;
using System.Threading;
using RALDATIA.Diagnostics;

namespace RALDATIA.Common
{
    /// <summary>
    /// Wraps one named thread with an exit event, and raises WorkingThreadStopped both when Stop is
    /// called and when the thread method finishes.
    /// </summary>
    public class WorkingThread
    {
        private readonly Action<WorkingThread> _actionMethod;
        private readonly ManualResetEvent _exitEvent;
        private readonly Thread _thread;
        private readonly ParameterizedThreadStart _threadMethod;

        private readonly int _timeout;

        //--------------------------------------------------
        //---------- Member Data ---------------------------
        //--------------------------------------------------
        #region MemberData

        private static readonly Logger _logger = Logger.GetLogger();

        //--------------------------------------------------
        //---------- Events --------------------------------
        //--------------------------------------------------
        #region Events

        public event EventHandler WorkingThreadStopped;

        #endregion

        #endregion


        //--------------------------------------------------
        //---------- Constructor(s) ------------------------
        //--------------------------------------------------

        /// <summary>
        ///     Class contructor
        /// </summary>
        /// <param name="name">The thread name</param>
        /// <param name="threadMethod">The thread method to run</param>
        /// <param name="timeout">The thread method timeout in milliseconds</param>
        internal WorkingThread(string name, ParameterizedThreadStart threadMethod, int timeout)
        {
            _timeout = timeout;
            _exitEvent = new ManualResetEvent(false);
            _threadMethod = threadMethod;
            // The thread is created but not started; callers must call Start.
            _thread = new Thread(ExecuteThread)
            {
                Name = name
            };
        }

        /// <summary>
        ///     Class contructor
        /// </summary>
        /// <param name="name">The thread name</param>
        /// <param name="actionMethod">The action method to run</param>
        /// <param name="timeout">The thread method timeout in milliseconds</param>
        internal WorkingThread(string name, Action<WorkingThread> actionMethod, int timeout)
        {
            _timeout = timeout;
            _exitEvent = new ManualResetEvent(false);
            // Action threads call the action repeatedly until the exit event is set, with a pause
            // of _timeout between calls.
            _thread = new Thread(ExecuteActionThread)
            {
                Name = name
            };
            _actionMethod = actionMethod;
        }

        //--------------------------------------------------
        //---------- Properties ----------------------------
        //--------------------------------------------------
        #region Properties

        /// <summary>
        ///     Gets the thread name
        /// </summary>
        /// <value>The thread name</value>
        public string Name
        {
            get { return _thread.Name; }
        }

        /// <summary>
        ///     Gets the IsAlive status
        /// </summary>
        /// <value><c>true</c> if working thread is still running; otherwise, <c>false</c>.</value>
        public bool IsAlive
        {
            get { return _thread.IsAlive; }
        }

        /// <summary>
        ///     Gets or sets the tag.
        /// </summary>
        /// <value>The tag.</value>
        public object Tag { get; set; }

        #endregion

        //--------------------------------------------------
        //---------- Public methods ------------------------
        //--------------------------------------------------
        #region Public methods

        /// <summary>
        ///     Waits for the exit signal
        /// </summary>
        public bool WaitOne(int timeout = 0)
        {
            // Zero means use the timeout given at creation, so WaitOne cannot be used for a
            // non-blocking poll.
            if (timeout == 0)
            {
                timeout = _timeout;
            }

            return _exitEvent.WaitOne(timeout);
        }

        /// <summary>
        ///     Waits for the exit signal or the given handle
        /// </summary>
        public int WaitAny(WaitHandle handle)
        {
            // The exit event is placed at index 0, so a return of 0 means a stop was requested,
            // and WaitTimeout means no handle was signalled.
            var handles = new[] {_exitEvent, handle};
            return WaitHandle.WaitAny(handles, _timeout);
        }

        /// <summary>
        ///     Waits for the exit signal or any of the given handles
        /// </summary>
        public int WaitAny(params WaitHandle[] handles)
        {
            // For example, two caller handles become an array of three: exit event, handle 1,
            // handle 2, and each returned index is shifted by one.
            var allHandles = new WaitHandle[handles.Length + 1];
            allHandles[0] = _exitEvent;

            for (var i = 0; i < handles.Length; i++)
            {
                allHandles[i + 1] = handles[i];
            }

            return WaitHandle.WaitAny(allHandles, _timeout);
        }

        /// <summary>
        ///     Starts the thread
        /// </summary>
        public void Start()
        {
            // The wrapper passes itself, so a parameterized thread method receives this
            // WorkingThread as its argument.
            _thread.Start(this);
        }

        public void Start(object param)
        {
            _thread.Start(param);
        }

        /// <summary>
        ///     Stops the thread
        /// </summary>
        public void Stop()
        {
            try
            {
                // A handler that throws is logged so the thread is still shut down afterwards.
                WorkingThreadStopped?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            StopWorkingThread();
        }

        #endregion


        //--------------------------------------------------
        //---------- Private methods -----------------------
        //--------------------------------------------------
        #region Private methods

        /// <summary>
        ///     Executes the thread method.
        /// </summary>
        private void ExecuteThread(object obj)
        {
            _threadMethod(obj);

            // This runs only if the method returns normally; an exception skips it, and the entry
            // then stays registered.
            WorkingThreadStopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Executes the action thread method.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteActionThread(object param)
        {
            try
            {
                // WaitOne returning false means the timeout elapsed without a stop request, so the
                // action runs once per timeout period until Set.
                while (!WaitOne())
                {
                    _actionMethod(this);
                }
            }
            catch (ThreadInterruptedException ex)
            {
                _logger.Warning(ex);
            }
            catch (ThreadAbortException ex)
            {
                _logger.Warning(ex);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            // The stop event is raised after any caught exception too, so the factory always
            // removes an action thread's entry.
            WorkingThreadStopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Stops the working thread.
        /// </summary>
        private void StopWorkingThread()
        {
            // The event stays set once signalled, so the loop sees the signal even if the action
            // itself waited on it.
            _exitEvent.Set();

            var delay = new Delay();

            // The thread gets about five seconds to exit on its own, then Join, then Interrupt,
            // and finally Abort.
            while (delay.TotalSeconds < 5 && _thread.IsAlive)
            {
                Thread.Sleep(50);
            }

            // TotalSeconds rounds, so the loop can end at about 4.5 s, and this warning fires only
            // if the wait overran 5000 ms.
            if (delay.TotalMilliseconds > 5000)
            {
                _logger.Warning($"Waiting on WorkingThread [{Name}] {delay.TotalMilliseconds}ms");
            }

            if (_thread.IsAlive)
            {
                _thread.Join(1000);
            }

            if (_thread.IsAlive)
            {
                _thread.Interrupt();

                _thread.Join(1000);

                if (_thread.IsAlive)
                {
                    _logger.Error("WorkingThread abort [" + _thread.Name + "]");
                    Thread.Sleep(1000);
                    _thread.Abort();
                }
            }
        }
        #endregion
    }
}
