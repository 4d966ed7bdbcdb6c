namespace LogViewer
{
    #region Using

    using System;

    #endregion Using

    /// <summary>
    /// The levels shown, one bit each.
    /// </summary>
    [Flags]
    public enum Filter
    {
        Debug = 0x01,
        Infos = 0x02,
        Warning = 0x04,
        Error = 0x08,
        Fatal = 0x10
    }
}
