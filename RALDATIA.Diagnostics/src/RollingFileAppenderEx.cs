using log4net.Appender;
using log4net.Core;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Surcharge log4net.Appender.RollingFileAppender de log4net.
    /// AddLocationInfoAsProperties externalise le calcul de localisation du message log.
    /// </summary>
    internal class RollingFileAppenderEx : RollingFileAppender
    {
        /// <summary>
        /// Append.
        /// </summary>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // Properties must be set before base.Append so layouts can read them.
            Logger.AddLocationInfoAsProperties(loggingEvent);
            base.Append(loggingEvent);
        }
    }
}
