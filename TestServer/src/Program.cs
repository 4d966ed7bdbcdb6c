/*
 * Console host that creates a CHANNEL, runs a TestServer on it and prints each client connect and
 * disconnect. Logging is set up before the server exists. A key press makes the host broadcast a
 * farewell message, wait half a second, then stop and dispose the server.
 */
using System;
using System.Threading;

using RALDATIA.Remoting;
using RALDATIA.Diagnostics;

using TestLibrary;

namespace TestServer
{
	class Program
	{
		private static readonly Logger _logger = Logger.GetLogger();

		#region Main
		static void Main()
		{
			TraceLog.Init();
			Logger.Initialize("TestServer.xlog");

			_logger.Info("TestServer started, have fun!");

			// Any exception from setup or the run is printed, then the console waits for a key so
			// the output stays readable.
			try {
				Program p = new Program();
				p.Execute();
			}
			catch (Exception exc) {
				Console.WriteLine(exc);
				Console.Write("Press any key to close: ");
				Console.ReadKey();
			}
		}
		#endregion

		#region Event Handler
		private void OnClientConnect(object sender, Guid clientGuid)
		{
			// The "D" format prints the Guid as hyphenated 8-4-4-4-12 hex digit groups.
			Console.WriteLine("Client [{0}] connect", clientGuid.ToString("D"));
		}

		private void OnClientDisconnect(object sender, Guid clientGuid)
		{
			Console.WriteLine("Client [{0}] disconnect", clientGuid.ToString("D"));
		}
		#endregion

		private void Execute()
		{
			CHANNEL channel = new CHANNEL();

			// creation of server
			TestServer server = new TestServer(channel);
			server.ClientConnect += new EventHandler<Guid>(OnClientConnect);
			server.ClientDisconnect += new EventHandler<Guid>(OnClientDisconnect);

			try {
				Console.WriteLine("TestServer started, press any key to close");

				server.Start();

				// waiting for exit signal
				Console.ReadKey();

				// send bye message to all clients
				server.SendNotificationToAllClients("Bye bye all");

				// wait before we delete, just to make sure all messages send
				Thread.Sleep(500);

			} finally {
				// Stop comes before Dispose, and both run even if Start or the broadcast throws.
				server.Stop();
				server.Dispose();
			}
		}
	}
}
