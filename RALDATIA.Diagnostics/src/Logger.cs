using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Concrète Logger pour l'utilisation du framework Log4NET
    /// </summary>
    public class Logger : ILogger
    {
        #region Constantes

        /// <summary>
        /// LOGGER_NAME_PATTERN
        /// </summary>
        protected const string LOGGER_NAME_PATTERN = @"^[A-Za-z][A-Za-z0-9_]*(\.[A-Za-z][A-Za-z0-9_]*)*$";

        #endregion

        #region Propriétés

        /// <summary>
        /// DatePattern
        /// </summary>
        public static bool DatePattern { get; set; }

        #endregion

        #region Champs privés

        /// <summary>
        /// Dictionnaire des loggers
        /// </summary>
        protected static readonly Dictionary<string, ILogger> _loggers;

        /// <summary>
        /// Référence le flux de sortie pour le log
        /// </summary>
        protected readonly ILog _logger;

        #endregion

        #region Constructeurs

        /// <summary>
        /// Cache of wrappers by name, so GetLogger returns the same instance for the same name.
        /// </summary>
        static Logger()
        {
            _loggers = new Dictionary<string, ILogger>();
        }
        /// <summary>
        /// Internal so loggers are only created through GetLogger and land in the cache.
        /// </summary>
        internal Logger(ILog logger)
        {
            this._logger = logger;
        }

        #endregion

        #region Méthodes Log

        /// <summary>
        /// Méthode de Log
        /// </summary>
        protected virtual void _Log_(Level logLevel, Exception exception, string message, params object[] args)
        {
            // Si le niveau de log n'est pas actif on sort
            if (!_logger.Logger.IsEnabledFor(logLevel))
            {
                // Checking the level first skips formatting cost for disabled levels.
                return;
            }

            // Construction du message à logger
            message = GetMessage(exception, message, args);

            // Filtre le log et l'envoie aux appender correspondant
            _logger.Logger.Log(typeof(Logger), logLevel, message, exception);
        }
        /// <summary>
        /// Needs at least an exception or a message; both null throws.
        /// </summary>
        protected string GetMessage(Exception exception, string message, params object[] args)
        {
            if (exception == null && message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // Construction du message à logger
            if (args != null && args.Length > 0)
            {
                try
                {
                    // A bad placeholder such as "{2}" with two arguments would throw; the template
                    // is logged with a marker instead.
                    message = string.Format(message, args);
                }
                catch (FormatException)
                {
                    message = "Invalid argument for : '" + message + "'";
                }
            }

            if (exception != null)
            {
                // With no message, the full exception chain and stack trace become the text;
                // otherwise only the top exception's Message is appended.
                if (string.IsNullOrEmpty(message))
                {
                    message = Tracing.TraceString(exception, true);
                }
                else
                {
                    message = message + ": " + exception.Message;
                }
            }

            return message;
        }
        /// <summary>
        /// Méthode de Log.Debug
        /// </summary>
        public void Debug(Exception exception)
        {
            // A null args array skips formatting in GetMessage.
            _Log_(Level.Debug, exception, null, null);
        }
        /// <summary>
        /// Méthode de Log.Info
        /// </summary>
        public void Info(Exception exception)
        {
            _Log_(Level.Info, exception, null, null);
        }
        /// <summary>
        /// Méthode de Log.Warning
        /// </summary>
        public void Warning(Exception exception)
        {
            _Log_(Level.Warn, exception, null, null);
        }
        /// <summary>
        /// Méthode de Log.Error
        /// </summary>
        public void Error(Exception exception)
        {
            _Log_(Level.Error, exception, null, null);
        }
        /// <summary>
        /// Méthode de Log.Fatal
        /// </summary>
        public void Fatal(Exception exception)
        {
            _Log_(Level.Fatal, exception, null, null);
        }
        /// <summary>
        /// Méthode de Log.Trace
        /// </summary>
        public void Trace(Exception exception)
        {
            _Log_(Level.Trace, exception, null, null);
        }
        /// <summary>
        /// Méthode de Log.Debug
        /// </summary>
        public void Debug(Exception exception, string message, params object[] args)
        {
            _Log_(Level.Debug, exception, message, args);
        }
        /// <summary>
        /// Méthode de Log.Info
        /// </summary>
        public void Info(Exception exception, string message, params object[] args)
        {
            _Log_(Level.Info, exception, message, args);
        }
        /// <summary>
        /// Méthode de Log.Warning
        /// </summary>
        public void Warning(Exception exception, string message, params object[] args)
        {
            _Log_(Level.Warn, exception, message, args);
        }
        /// <summary>
        /// Méthode de Log.Error
        /// </summary>
        public void Error(Exception exception, string message, params object[] args)
        {
            _Log_(Level.Error, exception, message, args);
        }
        /// <summary>
        /// Méthode de Log.Fatal
        /// </summary>
        public void Fatal(Exception exception, string message, params object[] args)
        {
            _Log_(Level.Fatal, exception, message, args);
        }
        /// <summary>
        /// Méthode de Log.Trace
        /// </summary>
        public void Trace(Exception exception, string message, params object[] args)
        {
            _Log_(Level.Trace, exception, message, args);
        }
        /// <summary>
        /// Méthode de Log.Debug
        /// </summary>
        public void Debug(string message, params object[] args)
        {
            _Log_(Level.Debug, null, message, args);
        }
        /// <summary>
        /// Méthode de Log.Info
        /// </summary>
        public void Info(string message, params object[] args)
        {
            _Log_(Level.Info, null, message, args);
        }
        /// <summary>
        /// Méthode de Log.Warning
        /// </summary>
        public void Warning(string message, params object[] args)
        {
            _Log_(Level.Warn, null, message, args);
        }
        /// <summary>
        /// Méthode de Log.Error
        /// </summary>
        public void Error(string message, params object[] args)
        {
            _Log_(Level.Error, null, message, args);
        }
        /// <summary>
        /// Méthode de Log.Fatal
        /// </summary>
        public void Fatal(string message, params object[] args)
        {
            _Log_(Level.Fatal, null, message, args);
        }
        /// <summary>
        /// Méthode de Log.Trace
        /// </summary>
        public void Trace(string message, params object[] args)
        {
            _Log_(Level.Trace, null, message, args);
        }

        #endregion 

        #region Methodes

        /// <summary>
        /// Initialize logger filename
        /// </summary>
        public static void Initialize(string fileName)
        {
            // Test wether it is a windows or windows web appli
            string processName = Assembly.GetEntryAssembly()?.GetName().Name;

            // Add file appender
            AddFileAppender(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), processName, fileName), "All");
        }

        /// <summary>
        /// Initialize logger filename
        /// </summary>
        public static void Initialize(string folderName, string fileName, string level = "All")
        {
            // Add file appender
            AddFileAppender(Path.Combine(folderName, fileName), level);
        }

        /// <summary>
        /// Crée ou récupère le logger basé sur le type de la classe (namespace + classname)
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// Si l'exécutable à le même NameSpace que la classe, on n'a pas à rajouter le namespace
        /// la méthode Logger.GetLogger retourne directement : Namespace.ClassName
        /// Sinon, la méthode retourne : ExecutableName.Namespace.ClassName
        /// </remarks>
        public static Logger GetLogger()
        {
            // Get calling method => logger name
            string loggerName = new StackFrame(1).GetMethod()?.DeclaringType?.Name;

            // Frames without a declaring type yield "null", which still matches the name pattern.
            if (string.IsNullOrEmpty(loggerName))
            {
                loggerName = "null";
            }

            // Concat logger name with program name (exe name)
            string exeName = Assembly.GetCallingAssembly().FullName.Split(',')[0];
            // Strips the "RALDATIA." prefix, so "RALDATIA.Tools" becomes "Tools".
            if (exeName.StartsWith("RALDATIA."))
            {
                exeName = exeName.Substring("RALDATIA.".Length);
            }
            // Spaces would break LOGGER_NAME_PATTERN.
            exeName = exeName.Replace(" ", "");
            // Example: assembly "MyApp" and class "Worker" give "MyApp.Worker".
            loggerName = exeName + "." + loggerName;

            // The logger name must match LOGGER_NAME_PATTERN
            try
            {
                // GetLogger throws FormatException on a bad name; the catch rebuilds the name.
                return GetLogger(loggerName);
            }
            catch
            {
                // Remove all not alphanumeric character except the dot (namespace sepator)
                string newLoggerName = string.Empty;
                foreach (char c in loggerName)
                {
                    // Underscores are removed too, though the pattern allows them.
                    if (char.IsLetterOrDigit(c) || (c == '.'))
                    {
                        newLoggerName += c;
                    }
                }
                loggerName = newLoggerName;

                // Replace invalid char by _
                if (!Regex.IsMatch(loggerName, LOGGER_NAME_PATTERN))
                {
                    // A letter outside A-Z becomes "_"; then what begins a name part without a
                    // letter (a digit, "_" or a dot) is removed, so "1Tool.Worker" becomes "Tool.Worker".
                    loggerName = Regex.Replace(loggerName, "[^A-Za-z0-9_.]", "_");
                    loggerName = Regex.Replace(loggerName, "(?<=^|\\.)[^A-Za-z]+", "");
                }
            }

            // May still throw if the cleaned name is empty or ends with a dot.
            return GetLogger(loggerName);
        }

        /// <summary>
        /// Crée ou récupère le logger basé sur le type de la classe (namespace + classname)
        /// </summary>
        /// <param name="loggerName">Nom du logger</param>
        /// <returns></returns>
        public static Logger GetLogger(string loggerName)
        {
            // Names are checked before locking so bad input never reaches the cache.
            if (string.IsNullOrEmpty(loggerName))
            {
                throw new ArgumentNullException(nameof(loggerName), "The logger name is null or an empty string.");
            }

            // The logger name must match LOGGER_NAME_PATTERN
            if (!Regex.IsMatch(loggerName, LOGGER_NAME_PATTERN))
            {
                throw new System.FormatException("The logger name [" + loggerName + "] hasn't the right format.");
            }

            // Lock keeps check-then-add atomic across threads, so each name is added once.
            lock (_loggers)
            {
                if (!_loggers.ContainsKey(loggerName))
                {
                    ILog ilogger = LogManager.GetLogger(loggerName);
                    _loggers.Add(loggerName, new Logger(ilogger));
                }
                // Cast holds because only Logger instances are ever added.
                return (Logger)_loggers[loggerName];
            }
        }

        #endregion

        #region Trace

        /// <summary>
        /// AddTraceLogAppender
        /// </summary>
        internal static void AddTraceLogAppender()
        {
            // Add trace appender
            BasicConfigurator.Configure(new TraceLogAppender());
        }

        #endregion

        #region Service

        /// <summary>
        /// ChangeLogLevel
        /// </summary>
        public static void ChangeLogLevel(string newLevel)
        {
            // Unknown strings fall back to Error; see String2Level.
            ChangeLevel(String2Level(newLevel));
        }

        /// <summary>
        /// ChangeLogLevel
        /// </summary>
        /// <param name="newLevel"></param>
        public static void ChangeLevel(Level newLevel)
        {
            var hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
            var currentLevel = hierarchy.Root.Level;
            // Repository listeners are notified only on an actual change.
            if (currentLevel != newLevel)
            {
                hierarchy.Root.Level = newLevel;
                // Signals the repository's configuration-changed listeners that the root level
                // moved.
                hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// String2Level
        /// </summary>
        /// <param name="levelString"></param>
        /// <returns></returns>
        internal static Level String2Level(string levelString)
        {
            // Default for unrecognized input; a null string throws on ToLower.
            Level level = Level.Error;
            switch (levelString.ToLower())
            {
                case "all":
                    level = Level.All;
                    break;
                case "debug":
                    level = Level.Debug;
                    break;
                case "info":
                    level = Level.Info;
                    break;
                // Only "warning" maps to Warn; "warn" falls through to Error.
                case "warning":
                    level = Level.Warn;
                    break;
                case "error":
                    level = Level.Error;
                    break;
                case "fatal":
                    level = Level.Fatal;
                    break;
                case "off":
                    level = Level.Off;
                    break;
            }
            return level;
        }

        #endregion

        #region Private

        /// <summary>
        /// Add file appender
        /// </summary>
        /// <param name="fileName"></param>
        private static void AddFileAppender(string fileName, string level)
        {
            // Appender name is the bare file name, so two paths with the same file name count as
            // duplicates.
            string appenderName = Path.GetFileNameWithoutExtension(fileName);

            // Test wether it is a windows or windows web appli
            Assembly entryAssembly = Assembly.GetEntryAssembly();

            // Get default hierarchy
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            // Test wether the appender is already added or not
            if (hierarchy.Root.GetAppender(appenderName) != null)
            {
                // Duplicate registration is logged and skipped, leaving the earlier appender and
                // level unchanged.
                GetLogger("Logger").Warning("Appender already exists " + appenderName);
                return;
            }

            // String to log4net level
            Level newLevel = String2Level(level);

            // GetEntryAssembly can be null in hosted code, in which case Location below throws.
            System.Diagnostics.Trace.Assert(!string.IsNullOrEmpty(entryAssembly.Location));
            // The file version is written into each file header.
            string productVersion = FileVersionInfo.GetVersionInfo(entryAssembly.Location).FileVersion;
            DateTime pStartTimeUtc = DateTime.UtcNow;
            // Define pattern log file
            var cXmlLayout = new XmlLayout(false)
            {
                Header = string.Format("[Header - Version:{0} - Local Start Time:{1} - UTC Start Time:{2}]\r\n", productVersion, pStartTimeUtc.ToLocalTime(), pStartTimeUtc)
            };
            // Activate pattern
            cXmlLayout.ActivateOptions();

            // Prepare rolling file appender
            var appender = new RollingFileAppenderEx
            {
                Name = appenderName,
                File = fileName,
                AppendToFile = true,
                MaxSizeRollBackups = 7,
                MaximumFileSize = "10MB",
                RollingStyle = DatePattern ? log4net.Appender.RollingFileAppender.RollingMode.Composite : log4net.Appender.RollingFileAppender.RollingMode.Size,
                DatePattern = "_yyyyMMdd",
                PreserveLogFileNameExtension = true,
                StaticLogFileName = false,
                LockingModel = new log4net.Appender.FileAppender.MinimalLock(),
                ImmediateFlush = true,
                Layout = cXmlLayout
            };
            // Activate pattern
            appender.ActivateOptions();

            // BasicConfigurator already attaches the appender to root; the next call adds it to
            // root again.
            BasicConfigurator.Configure(appender);
            // Attacches to root
            hierarchy.Root.AddAppender(appender);

            // Set new level
            hierarchy.Root.Level = newLevel;

            // Set repository as configured
            hierarchy.Configured = true;
        }

        /// <summary>
        /// Surcharge log4net.Appender.RollingFileAppender de log4net.
        /// AddLocationInfoAsProperties externalise le calcul de localisation du message log.
        /// </summary>
        /// <param name="loggingEvent"></param>
        internal static void AddLocationInfoAsProperties(LoggingEvent loggingEvent)
        {
            // Stack walk finds the caller that logged, so file output carries its location.
            StackFrame stackFrame;
            int i = 1;
            // Jump all log entries
            StackTrace stackTrace = new StackTrace(true);
            // Frame 0 is this method itself, so the search starts at 1.
            while ((stackFrame = stackTrace.GetFrame(i)) != null)
            {
                // Attention : les methodes suivantes sont très sensibles au refactoring
                if (stackFrame.GetMethod().Name == "_Log_")
                {
                    // Relies on the method name "_Log_"; renaming it silently loses location info.
                    break;
                }
                i++;
            }

            // Null here means no "_Log_" frame was found, so no properties are set.
            if (stackFrame != null)
            {
                // Jump _Log_ in Logger
                stackFrame = stackTrace.GetFrame(i + 2);

                if (stackFrame != null)
                {
                    string className = stackFrame.GetMethod()?.DeclaringType?.FullName;
                    // File and line need PDB symbols; without them the name is null and the line
                    // is 0.
                    string fileName = Path.GetFileName(stackFrame.GetFileName());
                    string lineNumber = stackFrame.GetFileLineNumber().ToString();
                    string methodName = stackFrame.GetMethod().Name;

                    // Remove in class name '`' and all after ('`') (generics)
                    var backQuoteIndex = className?.IndexOf('`') ?? 0;
                    // Example: "List`1" becomes "List"; a result of 0 or -1 leaves the name alone.
                    if (backQuoteIndex > 0)
                    {
                        className = className?.Substring(0, backQuoteIndex);
                    }

                    // Append properties with log4netEx
                    loggingEvent.Properties["className"] = className;
                    // These keys are read back by LoggerLocationInfo and must stay spelled the
                    // same.
                    loggingEvent.Properties["methodName"] = methodName;
                    loggingEvent.Properties["fileName"] = fileName;
                    loggingEvent.Properties["lineNumber"] = lineNumber;
                }
            }
        }

        #endregion
    }
}
