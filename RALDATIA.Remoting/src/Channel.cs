using System;
using System.Text.RegularExpressions;

namespace RALDATIA.Remoting
{
    public class Channel : IChannel
    {
        public Channel(string name, string address, int port)
        {
            Name = name;
            Address = address;
            Port = port;
        }

        public string Name { get; }
        public string Address { get; }
        public int Port { get; }
        public string Url => $"tcp://{Address}:{Port}/{Name}";

        public static Channel FromUrl(string url)
        {
            // Any protocol word matches but is dropped, so Url always rebuilds with tcp, and any
            // text after the name is ignored.
            var regex = new Regex(@"^(?<protocol>\w+)://(?<address>[\w.-]+):(?<port>\w+)/(?<name>\w+)");
            var match = regex.Match(url);
            // A string that doesn't match returns null rather than throwing.
            if (!match.Success) return null;

            var address = match.Groups["address"].Value;
            // The port group accepts any word characters, so a port such as "ab" makes
            // Convert.ToInt32 throw FormatException.
            var port = Convert.ToInt32(match.Groups["port"].Value);
            var name = match.Groups["name"].Value;

            return new Channel(address: address, port: port, name: name);
        }

        public override string ToString()
        {
            return Url;
        }
    }
}
