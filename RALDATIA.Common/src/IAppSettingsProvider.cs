using System;
using System.Xml.Serialization;

namespace RALDATIA.Common
{
    /// <summary>
    /// App settings from app.config, startup parameters, and end-user settings
    /// </summary>
    public interface IAppSettingsProvider
    {
        string this[string key] { get; }

        T GetValue<T>(string key);

        void SetValue(string key, string value);

        void RemoveValue(string key);

        /// <summary>
        /// Returns defaultValue when the key cannot be read as T.
        /// </summary>
        T GetValueOrDefault<T>(string key, T defaultValue = default);

        /// <summary>
        /// Attempts to get a value from the app settings, and return true on success, or false if the type isn't assignable, or ConvertTo the specified type.
        /// Strings are assigned directly.
        /// The app setting must exist for TryGetValue to return true
        /// </summary>
        bool TryGetValue<T>(string key, out T result);

        /// <summary>
        /// Raised when settings change, so dependents can reread values.
        /// </summary>
        event EventHandler<EventArgs> Changed;
    }
}
