using System.Diagnostics;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Classe pour la gestion du TraceListener.
    /// </summary>
    public class BaseTrace
    {
        #region Propriétés

        /// <summary>
        /// Retourne True si la classe DebugView ou TraceLog a été initialisée
        /// </summary>
        public static bool IsActive
        {
            // Shared by DebugView and TraceLog because a static property belongs to BaseTrace
            // itself.
            get;
            protected set;
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Désinitalise le listener lié à DebugView et restaure le listener par défaut.
        /// </summary>
        public static void Release()
        {
            // The default listener is added even when the collection was already empty, so after
            // Release exactly one listener exists.
            if (Trace.Listeners.Count > 0)
            {
                // Efface tous les listeners
                Trace.Listeners.Clear();
            }
            // Ajoute le listener par défaut (pour l'envoi des logs dans VisualStudio)
            Trace.Listeners.Add(new DefaultTraceListener());
            // The viewer's listener is gone, so DebugView is no longer active.
            IsActive = false;
        }
        /// <summary>
        /// Efface tous les listeners
        /// </summary>
        public static void ClearAllListener()
        {
            // Unlike Release, nothing is re-added, so Trace output goes nowhere afterwards.
            if (Trace.Listeners.Count > 0)
            {
                // Efface tous les listeners
                Trace.Listeners.Clear();
            }
        }
        #endregion
    }
}
