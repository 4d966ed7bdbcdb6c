using System;
using System.Security.AccessControl;


namespace RALDATIA.WINAPI
{
    /// <summary>
    /// Registry access masks for native calls; the composite values reuse RegistryRights so they
    /// match the .NET definitions.
    /// </summary>
    [Flags]
    public enum RegKeySecurity : uint
    {
        /// <summary>
        /// Permission to query subkey data.
        /// </summary>
        KEY_QUERY_VALUE = 0x00000001,

        /// <summary>
        /// Permission to set subkey data.
        /// </summary>
        KEY_SET_VALUE = 0x00000002,

        /// <summary>
        /// Permission to create subkeys.
        /// </summary>
        KEY_CREATE_SUB_KEY = 0x00000004,

        /// <summary>
        /// Permission to enumerate subkeys.
        /// </summary>
        KEY_ENUMERATE_SUB_KEYS = 0x0008,

        /// <summary>
        /// Permission for change notification.
        /// </summary>
        KEY_NOTIFY = 0x0010,

        /// <summary>
        /// Permission to create symbolic links.
        /// </summary>
        KEY_CREATE_LINK = 0x00000020,

        /// <summary>
        /// Selects the 32-bit or the 64-bit registry view.
        /// </summary>
        KEY_WOW64_32KEY = 0x00000200, //WOW
        KEY_WOW64_64KEY = 0x00000100, //WOW

        /// <summary>
        /// Combines the STANDARD_RIGHTS_WRITE, KEY_SET_VALUE, and KEY_CREATE_SUB_KEY
        /// access rights.
        /// </summary>
        KEY_WRITE = (uint)RegistryRights.WriteKey,

        /// <summary>
        /// Combines the STANDARD_RIGHTS_READ, KEY_QUERY_VALUE, KEY_ENUMERATE_SUB_KEYS,
        /// and KEY_NOTIFY values.
        /// </summary>
        KEY_READ = (uint)RegistryRights.ReadKey,

        /// <summary>
        /// Combines the STANDARD_RIGHTS_EXECUTE and KEY_READ access rights.
        /// </summary>
        KEY_EXECUTE = (uint)RegistryRights.ExecuteKey,

        /// <summary>
        /// Combines the STANDARD_RIGHTS_ALL, KEY_QUERY_VALUE, KEY_SET_VALUE,
        /// KEY_CREATE_SUB_KEY, KEY_ENUMERATE_SUB_KEYS, KEY_NOTIFY, and KEY_CREATE_LINK
        /// access rights.
        /// </summary>
        KEY_ALL_ACCESS = (uint)RegistryRights.FullControl
    }
}
