/*
 * Console program that connects a TestClient to a remote ITestInterface object through a
 * RemoteConnector over a CHANNEL, then waits for a key before stopping. TestClient needs
 * Initialize before Start. Each time the state changes to Connected, it prints the client ID and
 * the Delay value and sends a fixed series of calls to the server. Server messages arrive through
 * the Callback event and are printed only when their sender matches this client's ID.
 */
using RALDATIA.Common;
using RALDATIA.Diagnostics;
using RALDATIA.Remoting;
using System;
using System.Threading;
using TestLibrary;

namespace TestClient
{
	class Program
	{
		private static readonly Logger _logger = Logger.GetLogger();

		private static void Main()
		{
			TraceLog.Init();
			Logger.Initialize("TestClient.xlog");
			_logger.Info("TestClient started, have fun!");

			// Any exception from Execute is printed, and the program waits for a key so the
			// console stays open to read it.
			try
			{
				Program program = new Program();
				program.Execute();
			}
			catch (Exception error)
			{
				Console.WriteLine(error);
				Console.Write("Press any key to close: ");
				Console.ReadKey();
			}
		}

		private void Execute()
		{
			using (TestClient testClient = new TestClient())
			{
				try
				{
					Console.WriteLine("Test client started, press any key to close");

					testClient.Initialize(new CHANNEL());
					testClient.Start();

					Console.WriteLine(testClient.RemoteState == RemoteState.Connected ? "Connected to the server!" : "Unable to connect immediately to the server!");

					Console.ReadKey();
				}
				finally
				{
					// Stop runs before the using block disposes the connector, even when an
					// exception is thrown while waiting.
					testClient.Stop();
				}
			}
		}
	}


	public class TestClient : IDisposable
	{
		private Delay _delay;
		private RemoteConnector<ITestInterface> _remoteConnector;

		private Guid ClientID
		{
			get { return _remoteConnector.ClientID; }
		}


		private ITestInterface TestProvider
		{
			get { return _remoteConnector.RemoteObject; }
		}


		public RemoteState RemoteState
		{
			get { return _remoteConnector.RemoteState; }
		}


		public void Dispose()
		{
			_remoteConnector?.Dispose();
		}


		public void Initialize(IChannel channel)
		{
			_remoteConnector = new RemoteConnector<ITestInterface>(channel ?? new CHANNEL());
			_remoteConnector.Callback += OnRemoteCallback;
			_remoteConnector.RemoteStateChanged += OnRemoteStateChanged;
		}


		private void OnRemoteCallback(object sender, EventArgs e)
		{
			// Callbacks whose sender GUID is not this client's ID are ignored.
			if ((Guid)sender != ClientID)
				return;

			if (e is TestMessageArgs testMessage)
			{
				Console.WriteLine("Message from Server: " + testMessage.Message);
				return;
			}

			if (e is NotifyExceptionArgs notifyException)
				Console.WriteLine("Exception from Server: " + notifyException.Exception.Message);
		}


		private void OnRemoteStateChanged(object sender, RemoteState remoteState)
		{
			if (remoteState == RemoteState.Connected)
			{
				Console.WriteLine("RemoteState: [" + RemoteState.ToString() + "] Client [" + ClientID.ToString()
					+ "] Delay [" + _delay.TotalMilliseconds.ToString() + "] ms");

				// Runs inside the state-change handler, so the nine 500 ms sleeps hold that
				// handler for about 4.5 seconds.
				ExecuteCommandsOnServer();
			}
			else
				Console.WriteLine("RemoteState: [" + RemoteState.ToString() + "]");
		}


		public void Start()
		{
			// Every property dereferences _remoteConnector, so Initialize has to come first.
			if (_remoteConnector == null)
				throw new ApplicationException("Please call Initialize before Start");

			_delay = new Delay();
			_remoteConnector.Start(10);
		}


		public void Stop()
		{
			_remoteConnector?.Stop();
		}


		private void ExecuteCommandsOnServer()
		{
			for (int i = 1; i <= 3; i++)
			{
				TestProvider.Execute("Hello TestServer all #" + i.ToString());

				Thread.Sleep(500);
			}

			for (int i = 1; i <= 3; i++)
			{
				TestProvider.Execute(ClientID, "Hello TestServer me #" + i.ToString());

				Thread.Sleep(500);
			}

			for (int i = 1; i <= 3; i++)
			{
				TestProvider.ExecuteSync("Hello TestServer Sync all #" + i.ToString());

				Thread.Sleep(500);
			}

			// Only ExecuteException is wrapped; an exception from ExecuteNotifyException is not
			// caught here.
			try
			{
				TestProvider.ExecuteException();
			}
			catch (Exception error)
			{
				Console.WriteLine("** Server exception: " + error.Message);
			}

			TestProvider.ExecuteNotifyException();
		}
	}
}
