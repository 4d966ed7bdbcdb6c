using log4net.Appender;
using log4net.Core;
using System;
using System.Diagnostics;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Add a TraceLogAppender to append to the Trace
    /// </summary>
    public class TraceLogAppender : AppenderSkeleton
    {
        #region Methodes

        /// <summary>
        /// Writes each line of the message to the Trace
        /// </summary>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // The message rendered as text, whatever its object (a format call gives no string).
            string renderedMessage = loggingEvent.RenderedMessage;
            // An exception follows the message with its details and stack trace.
            if (loggingEvent.ExceptionObject != null)
            {
                renderedMessage += Environment.NewLine + loggingEvent.GetExceptionString();
            }
            if (renderedMessage != null)
            {
                // Blank lines vanish and "\r\n" yields no empty entry.
                string[] messages = renderedMessage.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var message in messages)
                {
                    // Level prefix is padded or cut to 7 chars: "INFO: " becomes "INFO:  ", "WARN:
                    // " stays 7.
                    Trace.WriteLine(AdjustLength(loggingEvent.Level + ": ", 7) + message);
                }
            }
        }
        /// <summary>
        /// Pads with spaces or truncates so the result is exactly length characters.
        /// </summary>
        private string AdjustLength(string message, int length)
        {
            //  Adjust the message with spaces to length
            if (message.Length > length)
            {
                return message.Substring(0, length);
            }

            if (message.Length < length)
            {
                return message + new string(' ', length - message.Length);
            }

            return message;
        }

        #endregion 
    }
}
