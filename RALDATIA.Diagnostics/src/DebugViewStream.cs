using System;
using RALDATIA.WINAPI;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Class d'implémentation du stream de lecture sur la fenêtre DebugView
    /// Utilise l'API OutputDebugString
    /// </summary>
    internal class DebugViewStream : BaseStream
    {
        #region Champs privés

        /// <summary>
        /// Zero until a DebugView window is found; re-resolved on every CanWrite check.
        /// </summary>
        private IntPtr _hDebugView = IntPtr.Zero;

        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur.
        /// </summary>
        public DebugViewStream() { }

        #endregion

        #region Accesseurs

        /// <summary>
        /// Est-ce que la fenetre existe bien ?
        /// </summary>
        public override bool CanWrite
        {
            // Always true; the getter is used for its side effect of refreshing the handle when
            // the window was closed or restarted.
            get
            {
                // Si la fenêtre DebugView n'existe plus ...
                if (User32.IsWindow(_hDebugView) == 0)
                {
                    // On la cherche à nouveau !
                    _hDebugView = User32.FindWindow(DebugView.DEBUGVIEW_CLASSNAME, null);
                }
                return true;
            }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Méthode d'écriture sur DebugView
        /// </summary>
        /// <param name="message">message à écrire</param>
        public void Write(string message)
        {
            // Messages are dropped, not queued, while no DebugView window exists.
            if (!CanWrite || _hDebugView == IntPtr.Zero)
                return;

            Kernel32.OutputDebugString(message);
        }

        #endregion
    }
}
