/*
 * User-scoped settings that hold one string for LogItemForm, saved when Program's message loop
 * ends.
 */
namespace LogViewer.Properties
{
    #region Using

    using System.Configuration;

    #endregion Using

    /// <summary>
    /// The user settings: the window states of LogItemForm.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reading and writing values from several threads
        /// is serialized.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// User scope lets each user keep a value of their own. An empty default means nothing has
        /// been stored yet.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LogItemForm
        {
            get { return (string)this[nameof(LogItemForm)]; }
            set { this[nameof(LogItemForm)] = value; }
        }
    }
}
