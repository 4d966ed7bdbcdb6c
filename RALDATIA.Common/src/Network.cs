using System.Net.NetworkInformation;
using System.Linq.Expressions;
using System.Net;


namespace RALDATIA.Common
{
    /// <summary>
    ///     Class that contains methods to interact with the network
    /// </summary>
    public static class Network
    {
        /// <summary>
        ///     Gets a value indicating whether given string in an IP Address including by name or ipaddress number
        /// </summary>
        /// <value>
        ///     <c>true</c> if the networkAddress is a ip is valid; otherwise, <c>false</c>.
        /// </value>
        public static bool IsIpAddress(string networkAddress)
        {
            try
            {
                // TryParse accepts only literal addresses; host names return false.
                return !string.IsNullOrEmpty(networkAddress) && IPAddress.TryParse(networkAddress, out _);
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        ///     Gets a value indicating whether the networkAddress is alive and responds using the ping command.
        /// </summary>
        public static bool IsValidAddress(string networkAddress, int timeout = 1000)
        {
            try
            {
                using var ping = new Ping();
                var data = new byte[32];
                // The ping uses TTL 3 and the don't-fragment flag, so hosts more than three hops
                // away do not answer.
                var options = new PingOptions(3, true);
                PingReply reply = ping.Send(networkAddress, timeout, data, options);

                // Any exception, including an unresolvable host name, results in false rather than
                // an error.
                return reply?.Status == IPStatus.Success;
            }
            catch
            {
            }

            return false;
        }
    }
}
