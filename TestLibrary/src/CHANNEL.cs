/*
 * Supplies fixed endpoint settings for the remoting channel.
 */
using RALDATIA.Remoting;

namespace TestLibrary
{
    public class CHANNEL : IChannel
    {
        public string Name => "TestServer";
        public int Port => 56789;
        public string Address => "localhost";
        public string Url => $"tcp://{Address}:{Port}/{Name}";
    }
}
