/*
 * Connector states: stopped, running but disconnected, or connected.
 */
namespace RALDATIA.Remoting
{
    public enum RemoteState
    {
        Stopped,
        Disconnected,
        Connected
    }
}
