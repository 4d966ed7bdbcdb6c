/*
 * Registers and unregisters named TCP remoting channels in the process-wide ChannelServices table,
 * with binary formatters on the client side and the server side.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace RALDATIA.Remoting
{
    public static class RemoteChannel
    {
        public static void RegisterTcpChannel(String channelName)
        {
            RegisterTcpChannel(channelName, 0);
        }
        public static void RegisterTcpChannel(String channelName, int port)
        {
            // A name that is already registered is left as it is, even if its port differs, so
            // repeated calls do nothing.
            if (ChannelServices.RegisteredChannels.Any(lChannel => lChannel.ChannelName.Equals(channelName))) return;

            var propTable = new Hashtable
            {
                ["name"] = channelName,
                ["port"] = port
            };

            IClientChannelSinkProvider clientSink
                = new BinaryClientFormatterSinkProvider();
            // Full filtering lets the server deserialize any type, including ObjRefs for
            // MarshalByRefObject arguments such as CallbackSink, which the Low level rejects.
            var serverSink = new BinaryServerFormatterSinkProvider
            {
                TypeFilterLevel = TypeFilterLevel.Full
            };

            // Create a channel with given properties
            var serverChannel
                = new TcpChannel(propTable, clientSink, serverSink);

            // Register TCP channel so that it can listen on configured port
            ChannelServices.RegisterChannel(serverChannel, false);
        }

        public static void UnregisterTcpChannel(String channelName)
        {
            // An unknown name is ignored.
            var registeredChannel = ChannelServices.GetChannel(channelName);
            if (registeredChannel != null)
                ChannelServices.UnregisterChannel(registeredChannel);
        }
    }
}
