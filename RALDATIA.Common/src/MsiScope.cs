namespace RALDATIA.Common
{
    /// <summary>
    /// Scope, in which we are running the client, installing, updating, etc.
    /// </summary>
    public enum MsiScope
    {
        /// <summary>
        /// Install and run for all users of the machine, versus only the current user.
        /// </summary>
        PerMachine,
        PerUser
    }
}
