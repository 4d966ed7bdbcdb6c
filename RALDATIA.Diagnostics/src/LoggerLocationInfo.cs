/*
 * Reads back the caller location that Logger.AddLocationInfoAsProperties stores on a log4net event
 * under the keys className, methodName, fileName and lineNumber. RollingFileAppenderEx stores
 * these before appending, and this class exposes them as string properties.
 */
using log4net.Core;
using System;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// LoggerLocationInfo.
    /// </summary>
    public class LoggerLocationInfo
    {
        #region Propriétés

        /// <summary>
        /// ClassName.
        /// </summary>
        public string ClassName { get; } = string.Empty;

        /// <summary>
        /// MethodName.
        /// </summary>
        public string MethodName { get; } = string.Empty;

        /// <summary>
        /// FileName.
        /// </summary>
        public string FileName { get; } = string.Empty;

        /// <summary>
        /// LineNumber.
        /// </summary>
        public string LineNumber { get; } = string.Empty;

        #endregion

        #region Constructeurs

        /// <summary>
        /// CreateInfoLocation.
        /// </summary>
        public LoggerLocationInfo(LoggingEvent loggingEvent)
        {
            // Each key is optional; a missing key leaves its property as the empty string, for
            // example on an event that never went through RollingFileAppenderEx.
            if (loggingEvent.Properties.Contains("className"))
            {
                ClassName = loggingEvent.Properties["className"].ToString();
            }

            if (loggingEvent.Properties.Contains("methodName"))
            {
                MethodName = loggingEvent.Properties["methodName"].ToString();
            }

            if (loggingEvent.Properties.Contains("fileName"))
            {
                FileName = loggingEvent.Properties["fileName"].ToString();
            }

            if (loggingEvent.Properties.Contains("lineNumber"))
            {
                // The line number was already turned into text when it was stored, so it stays a
                // string here.
                LineNumber = loggingEvent.Properties["lineNumber"].ToString();
            }
        }

        #endregion
    }
}
