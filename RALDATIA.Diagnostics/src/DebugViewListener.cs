/*
 * Sends Trace output to a DebugView stream: the listener keeps the stream typed as DebugViewStream
 * and passes each message straight to its string Write, not through the base text writer.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Listener Trace personnalisé pour l'envoi des logs dans DebugView
    /// </summary>
    public class DebugViewListener : TextWriterTraceListener
    {
        #region Champs privés

        private readonly DebugViewStream _stream;

        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur
        /// </summary>
        public DebugViewListener(Stream stream) : base(stream)
        {
            // The cast throws InvalidCastException for any other Stream, so only a DebugViewStream
            // can be passed in.
            _stream = (DebugViewStream)stream;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// TraceListener.Write.
        /// </summary>
        public override void Write(string message)
        {
            // Null and empty messages are dropped without reaching the stream.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            _stream.Write(message);
        }

        /// <summary>
        /// TraceListener.Write.
        /// </summary>
        public override void WriteLine(string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (Writer != null)
            {
                // The newline comes from the base writer, so each line reaches the stream as a
                // single Write call.
                Write(message + Writer.NewLine);
            }
        }

        #endregion
    }
}
