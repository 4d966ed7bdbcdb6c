/*
 * Tracks one open log file, re-reads it when it changes on disk and raises LogFileModified with
 * the LogFile whenever the shown items or the filter change. A FileSystemWatcher Changed event
 * starts a one-shot timer, and when it fires the existing LogFile loads again from its stored
 * position, so only newly written events are appended to the same item list. Reload instead builds
 * a fresh LogFile from the start of the file, and Close raises the event with null. Views decide
 * per item with IsVisible, which combines the level flags in Filter with a text search.
 */
namespace LogViewer
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Timers;

    using RALDATIA.Common;

    public class LogFileController
    {
        #region Events

        /// <summary>
        /// When raised from the timer this runs on a thread-pool thread, so UI handlers must
        /// marshal back to their own thread.
        /// </summary>
        public event EventHandler<LogFile> LogFileModified;

        #endregion Events

        #region Variables

        private readonly FileSystemWatcher _fileWatcher;

        private readonly Timer _watcherTimer;

        private LogFile _logFile;

        #endregion Variables

        #region Properties

        public string LogFileName { get; private set; }

        /// <summary>
        /// Starts with all five level flags set, so every level is shown.
        /// </summary>
        public Filter Filter { get; set; } = Filter.Debug | Filter.Infos | Filter.Warning | Filter.Error | Filter.Fatal;

        #endregion Properties

        #region Constructors

        public LogFileController()
        {
            _fileWatcher = new FileSystemWatcher();
            _fileWatcher.Changed += OnLogFileChanged;
            // AutoReset false makes each Start yield a single Elapsed after 100 ms; an event still
            // being written is picked up by a later load, because LogFile stores its position
            // before incomplete output.
            _watcherTimer = new Timer { Interval = 100 };
            _watcherTimer.Elapsed += OnWatcherTimerElapsed;
            _watcherTimer.AutoReset = false;
        }

        #endregion Constructors

        #region Event Handlers

        private void OnWatcherTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Load continues from the stored Position and adds to LogItems without clearing, so
            // earlier items stay and only new events are appended.
            _logFile.Load(LogFileName);
            LogFileModified?.Invoke(this, _logFile);
        }

        private void OnLogFileChanged(object sender, FileSystemEventArgs e)
        {
            // Only content changes start a load; other change types are ignored.
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                _watcherTimer.Start();
            }
        }

        #endregion Event Handlers

        #region Methods

        #region Private

        private Filter GetFilter(string filter)
        {
            switch (filter)
            {
                case "DEBUG":
                    return Filter.Debug;

                case "INFO":
                    return Filter.Infos;

                case "WARN":
                    return Filter.Warning;

                case "ERROR":
                    return Filter.Error;

                case "FATAL":
                    return Filter.Fatal;

                // Levels outside the five known names, including null, count as Infos, so a TRACE
                // entry is shown only while the Infos flag is set.
                default:
                    return Filter.Infos;
            }
        }

        #endregion Private

        #region Public

        public void OpenLogFile(string logFileName)
        {
            // Watching is paused while the file switches and starts again only after Path and
            // Filter name the new file's folder and name.
            _fileWatcher.EnableRaisingEvents = false;
            LogFileName = logFileName;
            _logFile = LogFile.FromFile(logFileName);
            LogFileModified?.Invoke(this, _logFile);
            _fileWatcher.Path = Path.GetDirectoryName(logFileName);
            _fileWatcher.Filter = Path.GetFileName(logFileName);
            _fileWatcher.EnableRaisingEvents = true;
        }

        public void Close()
        {
            if (LogFileName == null)
            {
                throw new ApplicationException("Log file already closed");
            }

            _fileWatcher.EnableRaisingEvents = false;
            // A change seen just before closing loads nothing after it.
            _watcherTimer.Stop();
            LogFileName = null;
            LogFileModified?.Invoke(this, null);
        }

        public void Reload()
        {
            if (LogFileName == null)
            {
                throw new ApplicationException("Log file not defined");
            }

            // Unlike the timer load, this starts a new LogFile at position zero, so every event is
            // re-read and items dropped by Clear come back.
            _logFile = LogFile.FromFile(LogFileName);
            LogFileModified?.Invoke(this, _logFile);
        }

        public void Refresh()
        {
            if (LogFileName == null)
            {
                throw new ApplicationException("Log file not defined");
            }
            // Raises the event with the current items without reading the file, so listeners
            // redraw with what they already hold.
            LogFileModified?.Invoke(this, _logFile);
        }

        public void Clear()
        {
            // Only the items are dropped; the stored position stays, so later loads add just the
            // events written after this point.
            _logFile.LogItems.Clear();
            LogFileModified?.Invoke(this, _logFile);
        }

        #region Filter

        public bool IsFilter(Filter filter)
        {
            return EnumEx.Check(Filter, filter);
        }

        public void ToggleFilter(Filter filter)
        {
            Filter = EnumEx.Toggle(Filter, filter);
            LogFileModified?.Invoke(this, _logFile);
        }

        #endregion Filter

        #region Search

        public bool IsVisible(LogItem logItem, string searchString)
        {
            // The level decides first; a search can then only hide an item, never show one the
            // filter hides.
            bool visible = IsFilter(GetFilter(logItem.Level));
            if (!string.IsNullOrEmpty(searchString))
            {
                searchString = searchString.ToLower();
                // Both sides are lowercased, so the match ignores case: "err" finds Level "ERROR".
                // Only level, formatted date-time, logger and message are searched, and null
                // fields are skipped.
                string result = logItem.Array.FirstOrDefault(i => i != null && i.ToLower().Contains(searchString));
                if (result == null)
                {
                    visible = false;
                }
            }

            return visible;
        }

        #endregion Search

        #endregion Public

        #endregion Methods
    }
}
