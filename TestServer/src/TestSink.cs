/*
 * The server-side object behind ITestInterface. Each call wraps a text in TestMessageArgs and
 * passes it to an inherited notify method: to all clients, to one client by ID, or synchronously.
 * Two methods test error paths. One throws straight back to the caller. The other broadcasts a
 * caught exception as NotifyExceptionArgs.
 */
using System;
using RALDATIA.Remoting;
using TestLibrary;

namespace TestServer
{
	public class TestSink : NotifyClientSink, ITestInterface, IConnect
	{
		#region ITestInterface Members

		public void Execute(string message)
		{
			PerformNotifyClients(new TestMessageArgs(message));
		}

		public void Execute(Guid clientID, string message)
		{
			PerformNotifyClient(clientID, new TestMessageArgs(message));
		}

		public void ExecuteSync(string message)
		{
			PerformNotifyClientsSync(new TestMessageArgs(message));
		}

		public void ExecuteException()
		{
			throw new NotImplementedException("ExecuteException");
		}

		public void ExecuteNotifyException()
		{
			try {
				// The exception is thrown and then caught, so it has a stack trace before it is
				// sent as a notification.
				throw new ApplicationException("ExecuteNotifyException");
			} catch (Exception exc) {
				PerformNotifyClients(new NotifyExceptionArgs(exc));
			}
		}

		#endregion

		#region IConnect Members
		/// <summary>
		/// This explicit IConnect member is reachable only through the interface. Its accessors
		/// subscribe to the base class's event and unsubscribe from it.
		/// </summary>
		event EventHandler<Guid> IConnect.ClientConnect
		{
			add { base.ClientConnect += value;    }
			remove { base.ClientConnect -= value; }
		}

		event EventHandler<Guid> IConnect.ClientDisconnect
		{
			add { base.ClientDisconnect += value;    }
			remove { base.ClientDisconnect -= value; }
		}

		/// <summary>
		/// The remaining IConnect members pass their arguments unchanged to the base methods of the
		/// same name. Connect returns the base result as it is.
		/// </summary>
		void IConnect.SetNotifyHandler(Guid clientID, EventHandler notifyClient)
		{
			base.SetNotifyHandler(clientID, notifyClient);
		}

		void IConnect.ResetNotifyHandler(Guid clientID, EventHandler notifyClient)
		{
			base.ResetNotifyHandler(clientID, notifyClient);
		}

		Guid IConnect.Connect(Guid clientID)
		{
			return base.Connect(clientID);
		}

		void IConnect.Disconnect(Guid clientID)
		{
			base.Disconnect(clientID);
		}
		#endregion
	}
}
