/*
 * Exercises RALDATIA.Remoting end to end and in parts. One test runs an in-process TestServer and
 * TestClient together with a TestClient.exe child in a pseudo-terminal, all on the default
 * CHANNEL. Console.Out is swapped for a synchronized StringWriter so the in-process client's lines
 * can be searched, while the child's come from ChildProgram.Output. Further tests cover the three
 * programs' start-up and error paths, Channel URL parsing, and NotifyClientSink on its own. Within
 * each test the order matters: handlers are attached before Start, and clients disconnect before
 * the server stops.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;
using RALDATIA.Remoting;
using TestLibrary;
using Xunit;

namespace RALDATIA.Tests
{
    public class RemotingTests
    {
        /// <summary>
        /// Regex.Escape keeps the text literal; without it the leading "**" of the exception line
        /// would be an invalid pattern.
        /// </summary>
        private static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        /// <summary>The series ends with the thrown exception, then the notified one.</summary>
        private static bool SeriesDone(string output)
        {
            // The notified exception is searched only after the thrown one's position, so the
            // series counts as done only when both appear in that order.
            var thrown = output.IndexOf("** Server exception: ExecuteException");
            return thrown >= 0 && output.IndexOf("Exception from Server: ExecuteNotifyException", thrown) > thrown;
        }

        private static void AssertCommandSeries(string output)
        {
            // Each of three rounds needs the broadcast, the directed "me" message and the
            // synchronous broadcast; "me #i" must appear exactly once, so a directed message is
            // never delivered twice.
            for (var i = 1; i <= 3; i++)
            {
                Assert.Contains("Message from Server: Hello TestServer all #" + i, output);
                Assert.Equal(1, Count(output, "Message from Server: Hello TestServer me #" + i));
                Assert.Contains("Message from Server: Hello TestServer Sync all #" + i, output);
            }
            Assert.Equal(1, Count(output, "** Server exception: ExecuteException"));
            Assert.Contains("Exception from Server: ExecuteNotifyException", output);
        }

        [Fact]
        public void ClientsConnectRunTheirCommandsGetTheGoodbyeAndDisconnect()
        {
            var connected = new ConcurrentQueue<Guid>();
            var disconnected = new ConcurrentQueue<Guid>();
            var console = new StringWriter();
            var consoleOut = Console.Out;
            // Client callbacks write from other threads, so the writer is synchronized; the
            // original Out is restored in finally.
            Console.SetOut(TextWriter.Synchronized(console));
            try
            {
                // The TestClient program starts first: it retries until the server is there.
                using (var program = new ChildProgram(Path.Combine(Helpers.OutputFolder, "TestClient.exe"), Helpers.OutputFolder))
                using (var server = new TestServer.TestServer(new CHANNEL()))
                {
                    // Seeing "[Disconnected]" shows the child is up and retrying before the server
                    // starts.
                    Assert.True(Helpers.WaitUntil(() => program.Output.Contains("RemoteState: [Disconnected]")), program.Output);
                    // Both handlers are attached before Start so that neither connection is
                    // missed.
                    server.ClientConnect += (s, id) => connected.Enqueue(id);
                    server.ClientDisconnect += (s, id) => disconnected.Enqueue(id);
                    server.Start();

                    var client = new TestClient.TestClient();
                    client.Initialize(new CHANNEL());
                    client.Start();
                    // Start returns with the client already Connected.
                    Assert.Equal(RemoteState.Connected, client.RemoteState);

                    // Two connections: this in-process client and the child program.
                    Assert.True(Helpers.WaitUntil(() => connected.Count == 2), program.Output);
                    Assert.True(Helpers.WaitUntil(() => SeriesDone(console.ToString()) && SeriesDone(program.Output)), console + program.Output);
                    // Each client reports the id that the server reported at connect.
                    Assert.All(connected, id => Assert.True(console.ToString().Contains($"Client [{id}]") || program.Output.Contains($"Client [{id}]")));
                    AssertCommandSeries(console.ToString());
                    AssertCommandSeries(program.Output);
                    Assert.Contains("Connected to the server!", program.Output);

                    // The goodbye broadcast must reach both clients before they are stopped.
                    server.SendNotificationToAllClients("Bye bye all");
                    Assert.True(Helpers.WaitUntil(() => console.ToString().Contains("Message from Server: Bye bye all")
                                                        && program.Output.Contains("Message from Server: Bye bye all")), console + "=====" + program.Output);

                    // A key press lets the child exit; after this client stops too, the
                    // disconnected ids must equal the connected ones, sorted so arrival order does
                    // not matter.
                    Assert.True(program.PressKey(), program.Output);
                    client.Stop();
                    client.Dispose();
                    Assert.True(Helpers.WaitUntil(() => disconnected.Count == 2));
                    Assert.Equal(connected.OrderBy(g => g), disconnected.OrderBy(g => g));
                    server.Stop();
                }
            }
            finally
            {
                Console.SetOut(consoleOut);
            }
        }

        [Fact]
        public void TestServerWithItsPortTakenPrintsTheErrorAndWaitsForAKey()
        {
            TcpListener blocker = null;
            try
            {
                // The port may already be held by this process's own channel (from the test above).
                try
                {
                    // Holding the default port makes the TestServer program fail to bind; if
                    // binding here fails, the port is already taken, so the child fails all the
                    // same.
                    blocker = new TcpListener(IPAddress.Any, new CHANNEL().Port);
                    blocker.Start();
                }
                catch (SocketException)
                {
                    blocker = null;
                }

                using (var program = new ChildProgram(Path.Combine(Helpers.OutputFolder, "TestServer.exe"), Helpers.OutputFolder))
                {
                    // The program prints the error and prompt and then blocks on the key;
                    // HasExited is false until PressKey, which returns true once it exits within
                    // the timeout.
                    Assert.True(Helpers.WaitUntil(() => program.Output.Contains("Press any key to close:")), program.Output);
                    Assert.Contains("SocketException", program.Output);
                    Assert.False(program.HasExited);
                    Assert.True(program.PressKey());
                }
            }
            finally
            {
                // Stopped only when this test bound the port itself.
                blocker?.Stop();
            }
        }

        [Fact]
        public void TestClientServerStartsTheServerAndThreeClientsFromItsFolder()
        {
            var folder = Helpers.NewTempFolder();
            // Stand-ins for the two programs: each start appends the program's name to a file.
            foreach (var name in new[] { "TestServer.exe", "TestClient.exe" })
            {
                var path = Path.Combine(folder, name);
                File.WriteAllText(path, "#!/bin/sh\necho " + name + " >> started.log\n");
                // chmod makes each script executable so that starting it by name runs the shell
                // script.
                System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            }

            using (var program = new ChildProgram(Path.Combine(Helpers.OutputFolder, "TestClientServer.exe"), folder))
            {
                var log = Path.Combine(folder, "started.log");
                // Four lines: the server first, then three clients; the program then exits without
                // a key press.
                Assert.True(Helpers.WaitUntil(() => File.Exists(log) && File.ReadAllLines(log).Length == 4), program.Output);
                var started = File.ReadAllLines(log);
                Assert.Equal("TestServer.exe", started[0]);
                Assert.Equal(3, started.Count(l => l == "TestClient.exe"));
                Assert.True(Helpers.WaitUntil(() => program.HasExited));
            }

            // Without the programs beside it, it prints the exception and waits for a key.
            using (var program = new ChildProgram(Path.Combine(Helpers.OutputFolder, "TestClientServer.exe"), Helpers.NewTempFolder()))
            {
                // Win32Exception is what Process.Start throws when the file cannot be started.
                Assert.True(Helpers.WaitUntil(() => program.Output.Contains("Win32Exception")), program.Output);
                Assert.False(program.HasExited);
                Assert.True(program.PressKey());
            }
        }

        [Fact]
        public void ChannelFromUrlReadsTheUrlItWrites()
        {
            // Parsing the default channel's URL gives back its name, address and port, and
            // ToString writes the same URL again.
            var channel = Channel.FromUrl(new CHANNEL().Url);
            Assert.Equal("TestServer", channel.Name);
            Assert.Equal("localhost", channel.Address);
            Assert.Equal(56789, channel.Port);
            Assert.Equal("tcp://localhost:56789/TestServer", channel.ToString());

            // The address is kept as written, both as a numeric address and as a host name.
            Assert.Equal("192.168.1.10", Channel.FromUrl(new Channel("S", "192.168.1.10", 9000).Url).Address);
            Assert.Equal("server.example.com", Channel.FromUrl("tcp://server.example.com:9000/S").Address);

            // Without the scheme, FromUrl returns null rather than throwing.
            Assert.Null(Channel.FromUrl("localhost:56789/TestServer"));
        }

        [Fact]
        public void NotifyClientSinkDeliversToOneClientOrAllAndDropsAClientThatIsGone()
        {
            using (var sink = new NotifyClientSink())
            {
                var connected = new ConcurrentQueue<Guid>();
                var disconnected = new ConcurrentQueue<Guid>();
                sink.ClientConnect += (s, id) => connected.Enqueue(id);
                sink.ClientDisconnect += (s, id) => disconnected.Enqueue(id);

                // Connect with Guid.Empty assigns a new id, while a given id is kept;
                // ClientConnect fires in call order.
                var first = sink.Connect(Guid.Empty);
                var second = Guid.NewGuid();
                Assert.Equal(second, sink.Connect(second));
                Assert.NotEqual(Guid.Empty, first);
                Assert.Equal(new[] { first, second }, connected);

                var received = new ConcurrentQueue<Tuple<Guid, string, object>>();
                // Calls with null args are ignored, and the sender is recorded so the test can
                // check that each handler is called with its own client id.
                EventHandler firstHandler = (s, e) => { if (e != null) received.Enqueue(Tuple.Create(first, ((NotifyStringArgs)e).Message, s)); };
                EventHandler secondHandler = (s, e) => { if (e != null) received.Enqueue(Tuple.Create(second, ((NotifyStringArgs)e).Message, s)); };
                sink.SetNotifyHandler(first, firstHandler);
                sink.SetNotifyHandler(second, secondHandler);

                // PerformNotifyClient completes asynchronously, so the test waits; the Sync
                // broadcast has delivered to both clients when it returns, so the count is checked
                // at once.
                sink.PerformNotifyClient(second, new NotifyStringArgs("n", "one"));
                Assert.True(Helpers.WaitUntil(() => received.Count == 1));
                sink.PerformNotifyClientsSync(new NotifyStringArgs("n", "all"));
                Assert.Equal(3, received.Count);
                var items = received.ToArray();
                Assert.Equal(Tuple.Create(second, "one", (object)second), items[0]);
                Assert.Contains(Tuple.Create(first, "all", (object)first), items);
                Assert.Contains(Tuple.Create(second, "all", (object)second), items);

                // A handler that is reset gets nothing more.
                sink.ResetNotifyHandler(first, firstHandler);
                // After the reset, only the second client's handler receives this broadcast.
                sink.PerformNotifyClients(new NotifyStringArgs("n", "after reset"));
                Assert.True(Helpers.WaitUntil(() => received.Count == 4));
                Assert.Equal(second, received.Last().Item1);

                // A client that cannot be reached is removed and reported disconnected.
                var third = sink.Connect(Guid.NewGuid());
                // This handler throws RemotingException, which makes the sink drop the client and
                // raise ClientDisconnect; the second client still gets the message, and the next
                // broadcast adds only one item.
                sink.SetNotifyHandler(third, (s, e) => { if (e != null) throw new RemotingException("gone"); });
                sink.PerformNotifyClientsSync(new NotifyStringArgs("n", "to the gone one"));
                Assert.True(Helpers.WaitUntil(() => disconnected.Contains(third)));
                Assert.Equal(5, received.Count);
                sink.PerformNotifyClientsSync(new NotifyStringArgs("n", "again"));
                Assert.Equal(6, received.Count);
                Assert.Single(disconnected);
            }
        }
    }
}
