/*
 * Logging contract with six levels, each offered in three overloads. One takes an exception alone,
 * one an exception plus a format message, and one a format message alone.
 */
using System;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Logger interface (Debug, Info, Warning, Error, Fatal, Trace).
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// These overloads take only the exception and have no message text.
        /// </summary>
        void Debug(Exception exception);
        void Info(Exception exception);
        void Warning(Exception exception);
        void Error(Exception exception);
        void Fatal(Exception exception);
        void Trace(Exception exception);

        /// <summary>
        /// The message and its args are a format string with its values, written together with the
        /// exception.
        /// </summary>
        void Debug(Exception exception, string message, params object[] args);
        void Info(Exception exception, string message, params object[] args);
        void Warning(Exception exception, string message, params object[] args);
        void Error(Exception exception, string message, params object[] args);
        void Fatal(Exception exception, string message, params object[] args);
        void Trace(Exception exception, string message, params object[] args);

        /// <summary>
        /// These overloads log text only, without an exception.
        /// </summary>
        void Debug(string message, params object[] args);
        void Info(string message, params object[] args);
        void Warning(string message, params object[] args);
        void Error(string message, params object[] args);
        void Fatal(string message, params object[] args);
        void Trace(string message, params object[] args);
    }
}
