/*
 * A server typed to TestSink that lets the host broadcast a text message to clients.
 */
using RALDATIA.Remoting;
using TestLibrary;

namespace TestServer
{
	public class TestServer : RemoteServer<TestSink>
	{
		public TestServer(IChannel channel) : base(channel)
		{
		}

		public void SendNotificationToAllClients(string message)
		{
			// When Sink is null, nothing is sent.
			if (Sink != null) {
				Sink.PerformNotifyClients(new TestMessageArgs(message));
			}
		}
	}
}
