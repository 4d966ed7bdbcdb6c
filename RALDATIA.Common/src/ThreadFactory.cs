using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RALDATIA.Diagnostics;

namespace RALDATIA.Common
{
    /// <summary>
    ///     Static methods for the RALDATIA.Common library
    /// </summary>
    public static class ThreadFactory
    {
        //--------------------------------------------------
        //---------- Member Data ---------------------------
        //--------------------------------------------------
        #region MemberData

        /// <summary>
        ///     The internal working thread list
        /// </summary>
        private static readonly Dictionary<string, WorkingThread> _workingThreads = new Dictionary<string, WorkingThread>();

        #endregion


        /// <summary>
        ///     Creates the specified thread name
        /// </summary>
        /// <param name="name">The thread name.</param>
        /// <param name="threadMethod">The thread method.</param>
        /// <param name="timeout">The thread method timeout in milliseconds.</param>
        /// <returns>The reference to the <see cref="WorkingThread"/> object</returns>
        public static WorkingThread CreateThread(string name, ParameterizedThreadStart threadMethod, int timeout = 100)
        {
            // A null or empty name is replaced by a fresh GUID; a taken name is retried for about
            // five seconds, then an ApplicationException is thrown.
            name = VerifyWorkingThreadExists(name);

            // The name is checked and added under separate locks, so two callers with the same
            // name can both pass the check, and the second Add then throws ArgumentException.
            lock (_workingThreads)
            {
                var workingThread = new WorkingThread(name, threadMethod, timeout);
                // The factory hooks WorkingThreadStopped so the entry is removed from the registry
                // once the thread ends or is stopped.
                workingThread.WorkingThreadStopped += OnWorkingThreadStopped;
                _workingThreads.Add(name, workingThread);

                return workingThread;
            }
        }

        /// <summary>
        ///     Creates the specified thread name
        /// </summary>
        /// <param name="name">The thread name.</param>
        /// <param name="actionMethod">The thread method.</param>
        /// <param name="timeout">The thread method timeout in milliseconds.</param>
        /// <returns>The reference to the <see cref="WorkingThread"/> object</returns>
        public static WorkingThread CreateActionThread(string name, Action<WorkingThread> actionMethod, int timeout = 100)
        {
            // The rules for the name are the same as in CreateThread: empty becomes a GUID, and a
            // duplicate waits up to five seconds before throwing.
            name = VerifyWorkingThreadExists(name);
            lock (_workingThreads)
            {
                var workingThread = new WorkingThread(name, actionMethod, timeout);
                workingThread.WorkingThreadStopped += OnWorkingThreadStopped;
                _workingThreads.Add(name, workingThread);

                return workingThread;
            }
        }

        /// <summary>
        ///     Stops the working thread.
        /// </summary>
        /// <param name="name">The thread name.</param>
        public static void StopWorkingThread(string name)
        {
            WorkingThread workingThread;
            lock (_workingThreads)
            {
                // The search matches on Name rather than the key, and the two are always equal
                // because entries are added under the thread's own name.
                workingThread = _workingThreads.Values.FirstOrDefault(w => w.Name == name);
            }

            // An unknown or already-removed name is ignored rather than treated as an error.
            if (workingThread == null)
            {
                return;
            }

            // Stop is called outside the lock because Stop raises WorkingThreadStopped, which
            // takes the same lock to remove the entry, and Stop can then block for several
            // seconds.
            workingThread.Stop();
        }

        /// <summary>
        ///     Stops all threads.
        /// </summary>
        public static void StopAllThreads()
        {
            // A snapshot is taken first because each Stop removes its entry from _workingThreads,
            // and changing the dictionary while it is being enumerated would throw.
            var tempThreads = new Dictionary<string, WorkingThread>();

            lock (_workingThreads)
            {
                foreach (KeyValuePair<string, WorkingThread> pair in _workingThreads)
                {
                    tempThreads.Add(pair.Key, pair.Value);
                }
            }

            foreach (WorkingThread workingThread in tempThreads.Values)
            {
                workingThread.Stop();
            }
        }

        /// <summary>
        ///     Verifies if the working thread exists.
        /// </summary>
        /// <param name="name">The working thread name.</param>
        /// <returns>The new verified name</returns>
        private static string VerifyWorkingThreadExists(string name)
        {
            // For example, a null name becomes a 32-character hex GUID without dashes, which
            // cannot clash with existing entries in practice.
            if (string.IsNullOrEmpty(name))
            {
                name = Guid.NewGuid().ToString("N");
            }

            // The existence check is polled every 100 ms, so a thread that is stopping has time to
            // remove itself before the name is reused.
            var delay = new Delay();
            do
            {
                lock (_workingThreads)
                {
                    if (!_workingThreads.ContainsKey(name))
                    {
                        return name;
                    }
                }

                Thread.Sleep(100);
            } while (delay.TotalSeconds < 5);

            throw new ApplicationException("WorkingThread [" + name + "] already exists");
        }

        /// <summary>
        ///     Handles the WorkingThreadStopped event of the WorkingThread object.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
        private static void OnWorkingThreadStopped(object sender, EventArgs eventArgs)
        {
            lock (_workingThreads)
            {
                var workingThread = (WorkingThread) sender;
                // The check keeps removal idempotent, because the event can fire twice: once from
                // Stop and once when the thread method returns.
                if (_workingThreads.ContainsKey(workingThread.Name))
                {
                    _workingThreads.Remove(workingThread.Name);
                }
            }
        }
    }
}
