/*
 * Relays a callback received from elsewhere to local Callback subscribers, passing the sender and
 * arguments unchanged.
 */
using System;

namespace RALDATIA.Remoting
{
    public class CallbackSink : MarshalByRefObject
    {
        public event EventHandler Callback;

        public void OnCallback(object sender, EventArgs e)
        {
            Callback?.Invoke(sender, e);
        }
    }
}
