using System;
using System.Diagnostics;
using System.Threading;

namespace RALDATIA.Common
{
    /// <summary>
    ///     Class that measures elapsed time
    /// </summary>
    public class Delay
    {
        private readonly Stopwatch _stopwatch;
        private long _initialValue;

        /// <summary>
        ///     Gets the duration in milliseconds
        /// </summary>
        /// <value>The duration.</value>
        public long Duration
        {
            get { return _stopwatch.ElapsedMilliseconds; }
        }


        /// <summary>
        ///     Gets the elapsed time.
        /// </summary>
        /// <value>The elapsed.</value>
        public TimeSpan Elapsed
        {
            get { return _stopwatch.Elapsed; }
        }

        /// <summary>
        ///     Gets the total milliseconds.
        /// </summary>
        /// <value>The total milliseconds.</value>
        public long TotalMilliseconds
        {
            // _initialValue is an offset in milliseconds added to the measured time, so Delay(500)
            // reports 500 immediately.
            get { return Convert.ToInt64(_stopwatch.Elapsed.TotalMilliseconds + _initialValue); }
        }

        /// <summary>
        ///     Gets the total seconds.
        /// </summary>
        /// <value>The total seconds.</value>
        public long TotalSeconds
        {
            get
            {
                double secs = TimeSpan.FromMilliseconds(_initialValue).TotalMilliseconds / 1000;
                // Convert.ToInt64 rounds to even, so 4.5 s gives 4 and 5.5 s gives 6; callers that
                // compare whole seconds see rounded time, not truncated time.
                return Convert.ToInt64(_stopwatch.Elapsed.TotalMilliseconds / 1000 + secs);
            }
        }

        /// <summary>
        ///     Gets the total minutes.
        /// </summary>
        /// <value>The total minutes.</value>
        public long TotalMinutes
        {
            get
            {
                double mins = TimeSpan.FromMilliseconds(_initialValue).TotalMilliseconds / 1000 / 60;
                // The minute, hour and day totals also round, so 90 seconds reports 2 minutes.
                return Convert.ToInt64(_stopwatch.Elapsed.TotalMilliseconds / 1000 / 60 + mins);
            }
        }

        /// <summary>
        ///     Gets the total hours.
        /// </summary>
        /// <value>The total hours.</value>
        public long TotalHours
        {
            get
            {
                double hours = TimeSpan.FromMilliseconds(_initialValue).TotalMilliseconds / 1000 / 3600;
                return Convert.ToInt64(_stopwatch.Elapsed.TotalMilliseconds / 1000 / 3600 + hours);
            }
        }

        /// <summary>
        ///     Gets the total days.
        /// </summary>
        /// <value>The total days.</value>
        public long TotalDays
        {
            get
            {
                double days = TimeSpan.FromMilliseconds(_initialValue).TotalMilliseconds / 1000 / (3600 * 24);
                return Convert.ToInt64(_stopwatch.Elapsed.TotalMilliseconds / 1000 / (3600 * 24) + days);
            }
        }


        /// <summary>
        ///     Initializes a new instance of the <see cref="Delay" /> class.
        /// </summary>
        public Delay() : this(0)
        {
        }


        /// <summary>
        ///     Initializes a new instance of the <see cref="Delay" /> class.
        /// </summary>
        /// <param name="initialValue">The initial value.</param>
        public Delay(long initialValue)
        {
            _initialValue = initialValue;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }


        /// <summary>
        ///     Restarts this instance.
        /// </summary>
        public void Restart()
        {
            // Restart also drops the initial offset, so the counts afterwards start from zero.
            _initialValue = 0;
            _stopwatch.Restart();
        }

        /// <summary>
        ///     Wait for the specified duration.
        /// </summary>
        /// <param name="duration">The duration in milliseconds</param>
        public void Wait(long duration)
        {
            // Sleep(1) polls in steps of roughly one scheduler tick, so the real wait can exceed
            // the requested duration by a few milliseconds.
            while (_stopwatch.ElapsedMilliseconds + _initialValue < duration)
            {
                Thread.Sleep(1);
            }
        }
    }
}
