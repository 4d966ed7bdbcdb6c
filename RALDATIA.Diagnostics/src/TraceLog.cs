using System.Diagnostics;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Classe d'intialisation du listener de Trace.
    /// </summary>
    /// <remarks>
    /// <example>TraceLog.Init();</example>
    /// <example>Trace.WriteLine("a message");</example>
    /// <example>Log4Net : Trace.WriteLine("DEBUG: " + message + "\r\n");</example>
    /// <example>Log4Net : Trace.WriteLine("INFO: " + message + "\r\n");</example>
    /// <example>Log4Net : Trace.WriteLine("WARN: " + message + "\r\n");</example>
    /// <example>Log4Net : Trace.WriteLine("ERROR: " + message + "\r\n");</example>
    /// <example>Log4Net : Trace.WriteLine("FATAL: " + message + "\r\n");</example>
    /// <example>the Trace message will go to the Visual Studio Output window</example>
    /// </remarks>
    public sealed class TraceLog : BaseTrace
    {
        #region Methodes

        /// <summary>
        /// Init
        /// </summary>
        public static void Init()
        {
            // Each call adds another TraceLogAppender, so calling twice duplicates Trace output.
            Logger.AddTraceLogAppender();
        }

        #endregion
    }
}
