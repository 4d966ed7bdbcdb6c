/*
 * Name, port, address and URL that identify one remoting endpoint.
 */
namespace RALDATIA.Remoting
{
    public interface IChannel
    {
        string Name { get; }
        int Port { get; }
        string Url { get; }
        string Address { get; }
    }
}
