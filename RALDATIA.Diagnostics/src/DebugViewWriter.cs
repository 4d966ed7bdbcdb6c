using System.IO;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Classe d'initalisation du stream DebugViewStream
    /// </summary>
    internal class DebugViewWriter
    {
        #region Propriétés

        /// <summary>
        /// DebugViewWriter
        /// </summary>
        public Stream Stream { get; }

        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur.
        /// </summary>
        public DebugViewWriter()
        {
            // The stream never performs I/O at construction, so Stream is never null here.
            Stream = new DebugViewStream();
        }

        #endregion

        #region Accesseurs

        /// <summary>
        /// Cast DebugViewWriter
        /// </summary>
        public static implicit operator Stream(DebugViewWriter debugViewWriter)
        {
            // Lets a DebugViewWriter be passed where a Stream is expected, as in the
            // DebugViewListener constructor.
            return debugViewWriter.Stream;
        }

        #endregion
    }
}
