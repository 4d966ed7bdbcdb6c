using System;
using System.Diagnostics;
using System.IO;
using RALDATIA.WINAPI;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Classe permettant d'afficher un ensemble de message dans l'application DebugView
    /// http://technet.microsoft.com/en-us/sysinternals/bb896647.aspx
    /// </summary>
    public sealed class DebugView : BaseTrace
    {
        #region Constantes

        /// <summary>
        /// DebugView's main window is located by this window class name, both to detect that the
        /// viewer runs and to find its handle again.
        /// </summary>
        internal const string DEBUGVIEW_CLASSNAME = "dbgviewClass";

        #endregion

        #region Accesseurs

        /// <summary>
        /// IsStarted
        /// </summary>
        /// <returns>Retourne true si l'application DebugView est démarrée</returns>
        public static bool IsStarted
        {
            get { return User32.FindWindow(DEBUGVIEW_CLASSNAME, null) != IntPtr.Zero; }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="log4net">si true, les logs Log4Net sont redirigés vers la sortie Trace</param>
        public static bool Init(bool log4net = false)
        {
            // Release tous les Listeners
            if (IsActive)
            {
                // Release restores a single default listener, so a second Init starts from a known
                // listener set instead of stacking listeners.
                Release();
            }

            // With log4net on, log events go to Trace, so they reach this viewer once the listener
            // below is installed.
            if (log4net)
            {
                // Redirect Trace du framewok sur Log4Net
                TraceLog.Init();
            }

            // Initalisation du stream d'envoie des chaines dans la fenêtre DebugView
            if (!Debugger.IsAttached)
            {
                // Initalisation du stream d'envoie des chaines dans la fenêtre DebugView
                var strWriter = new DebugViewWriter();

                // Test si le stream peut être initialisé
                if (strWriter.Stream != null)
                {
                    // On remplace le DefaultTraceListener par DebugViewDefaultTraceListener
                    Trace.Listeners.Clear();
                    // Only installed when no debugger is attached; under a debugger the default
                    // listener keeps sending output to the IDE.
                    Trace.Listeners.Add(new DebugViewListener(strWriter));

                    IsActive = true;
                }
            }

            // Stays false when a debugger is attached or the stream could not be built.
            return IsActive;
        }
        /// <summary>
        /// ClearScreen
        /// </summary>
        public static void ClearScreen()
        {
            if (IsActive)
            {
                // This text is sent as an ordinary message; DebugView treats it as a command to
                // clear its display.
                Trace.Write("DBGVIEWCLEAR");
            }
        }

        #endregion
    }
}
