/*
 * Tests for the logger, trace routing and tracing helpers. The static constructor points the
 * logger at one XML log file in a fresh temp folder. Events reads that file back and cuts it at
 * each event start tag, so assertions can look at the last event that holds a given message. Trace
 * tests attach a CollectingListener and remove it in finally, and the level test resets the level
 * to all in finally, so that the other tests still see every event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using RALDATIA.Diagnostics;
using Xunit;

namespace RALDATIA.Tests
{
    /// <summary>Collects what reaches the Trace.</summary>
    internal sealed class CollectingListener : TraceListener
    {
        /// <summary>
        /// The Trace may write from other threads, so each write locks the list. The tests take the
        /// same lock before reading it.
        /// </summary>
        public readonly List<string> Lines = new List<string>();
        public override void Write(string message) { lock (Lines) Lines.Add(message); }
        public override void WriteLine(string message) { lock (Lines) Lines.Add(message); }
    }

    public class TracedItem
    {
        /// <summary>
        /// The defaults give every instance known values, which the expected lines of the tracing
        /// test depend on.
        /// </summary>
        public int Number { get; set; } = 7;
        public string Text { get; set; } = "t";
        public List<string> Names { get; set; } = new List<string> { "n1", "n2" };
        public TracedItem Inner { get; set; }
    }

    public class TracedNode
    {
        public string Name { get; set; }
        public TracedNode Parent { get; set; }
        /// <summary>
        /// An indexer and a write-only property, which the tracer must pass over. Parent lets the
        /// test build a cycle.
        /// </summary>
        public string this[int index] => Name;
        public string WriteOnly { set { } }
    }

    public class DiagnosticsTests
    {
        private static readonly Logger _logger = Logger.GetLogger();
        private static readonly string LogFolder = Helpers.NewTempFolder();
        private static readonly string LogFile = Path.Combine(LogFolder, "DiagnosticsTests.xlog");

        /// <summary>
        /// The logger is initialized once for the class, before any test in it runs, so every test
        /// writes to the same file.
        /// </summary>
        static DiagnosticsTests()
        {
            Logger.Initialize(LogFolder, "DiagnosticsTests.xlog");
        }

        private static string[] Events() =>
            File.ReadAllText(LogFile).Split(new[] { "<log4net:event " }, StringSplitOptions.None).Skip(1).ToArray();

        private static string LastEvent(string message) => Events().Last(l => l.Contains(message));

        [Fact]
        public void LoggerWritesTheXmlFileWithTheCallersLocation()
        {
            _logger.Info("Written by {0}", "the test");
            // The frame of this line minus one gives the line of the Info call above, which the
            // event must record as its lineNumber.
            var line = new StackTrace(true).GetFrame(0).GetFileLineNumber() - 1;

            // The BOM is trimmed because ReadLines may leave it at the start of the first line.
            Assert.StartsWith("[Header - Version:", File.ReadLines(LogFile).First().TrimStart('\uFEFF'));
            var written = LastEvent("Written by the test");
            // The logger is named after the assembly without "RALDATIA." and the class.
            Assert.StartsWith("logger=\"Tests.DiagnosticsTests\"", written);
            Assert.Contains("level=\"INFO\"", written);
            Assert.Contains("<log4net:data name=\"className\" value=\"RALDATIA.Tests.DiagnosticsTests\" />", written);
            Assert.Contains("<log4net:data name=\"methodName\" value=\"LoggerWritesTheXmlFileWithTheCallersLocation\" />", written);
            Assert.Contains("<log4net:data name=\"fileName\" value=\"DiagnosticsTests.cs\" />", written);
            Assert.Contains($"<log4net:data name=\"lineNumber\" value=\"{line}\" />", written);

            // The same file is not added twice.
            Logger.Initialize(LogFolder, "DiagnosticsTests.xlog");
            Assert.Contains("Appender already exists DiagnosticsTests", LastEvent("Appender already exists"));
        }

        [Fact]
        public void LoggerNamesFollowThePattern()
        {
            // An empty name throws ArgumentNullException. A leading digit or an empty segment
            // between dots throws FormatException, and the same valid name always returns the same
            // instance.
            Assert.Throws<ArgumentNullException>(() => Logger.GetLogger(""));
            Assert.Throws<FormatException>(() => Logger.GetLogger("9lives"));
            Assert.Throws<FormatException>(() => Logger.GetLogger("a..b"));
            Assert.Same(Logger.GetLogger("Tests.Named_1"), Logger.GetLogger("Tests.Named_1"));

            // GetLogger() called by the class Worker of an assembly whose name begins with a digit.
            var worker = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("1Tool"), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("1Tool").DefineType("Worker", TypeAttributes.Public);
            var il = worker.DefineMethod("GetLogger", MethodAttributes.Public | MethodAttributes.Static, typeof(Logger), Type.EmptyTypes).GetILGenerator();
            il.Emit(OpCodes.Call, typeof(Logger).GetMethod("GetLogger", Type.EmptyTypes));
            il.Emit(OpCodes.Ret);
            Assert.Same(Logger.GetLogger("Tool.Worker"), worker.CreateType().GetMethod("GetLogger").Invoke(null, null));
        }

        [Fact]
        public void LoggerMessagesAndLevels()
        {
            var logger = Logger.GetLogger("Tests.Levels");
            try
            {
                // An exception with an inner one is logged as the outer message, then the inner
                // message, each on its own line.
                logger.Error(new InvalidOperationException("outer", new ArgumentException("inner")));
                Assert.Contains("<log4net:message>outer\ninner\n", LastEvent("outer").Replace("\r", ""));
                // A format message with an exception becomes the formatted text, a colon and the
                // exception's message.
                logger.Warning(new InvalidOperationException("broken"), "While {0}", "saving");
                Assert.Contains("<log4net:message>While saving: broken</log4net:message>", LastEvent("While saving"));
                // The format names {1} but only one argument is given. Instead of throwing, the
                // logger writes an Invalid argument line that quotes the format. The apostrophes
                // are turned into &apos; so the check matches either escaping of the file.
                logger.Info("Bad {1}", "argument");
                Assert.Contains("<log4net:message>Invalid argument for : &apos;Bad {1}&apos;</log4net:message>", LastEvent("Bad {1}").Replace("'", "&apos;"));
                Assert.Throws<ArgumentNullException>(() => logger.Info((string)null));

                // At warning level, Info is dropped and Warning is kept.
                Logger.ChangeLogLevel("warning");
                logger.Info("Info under warning");
                logger.Warning("Warning under warning");
                // "warn" is no level name: it falls back to Error.
                Logger.ChangeLogLevel("warn");
                logger.Warning("Warning under error");
                logger.Fatal("Fatal under error");

                var events = Events();
                Assert.DoesNotContain(events, l => l.Contains("Info under warning"));
                Assert.Contains(events, l => l.Contains("Warning under warning") && l.Contains("level=\"WARN\""));
                Assert.DoesNotContain(events, l => l.Contains("Warning under error"));
                Assert.Contains(events, l => l.Contains("Fatal under error") && l.Contains("level=\"FATAL\""));
            }
            finally
            {
                // Resetting to all here keeps later tests from losing events if an assertion above
                // fails.
                Logger.ChangeLogLevel("all");
            }
        }

        [Fact]
        public void TraceLogSendsEachLineWithItsLevel()
        {
            var listener = new CollectingListener();
            Trace.Listeners.Add(listener);
            try
            {
                // TraceLog.Init routes log events to the Trace, where the listener collects them.
                TraceLog.Init();
                var logger = Logger.GetLogger("Tests.TraceLog");
                logger.Info("first line\r\n\r\nsecond line");
                logger.Error("failed");
                logger.Info("");
                log4net.LogManager.GetLogger("Tests.TraceLog").InfoFormat("formatted {0}", 42);
                logger.Error(new InvalidOperationException("broken"), "While saving");

                lock (listener.Lines)
                {
                    // Each line of a multi-line message is sent on its own with the level prefix.
                    // The prefix is padded so that INFO and ERROR have the same width, and blank
                    // lines are dropped.
                    Assert.Contains("INFO:  first line", listener.Lines);
                    Assert.Contains("INFO:  second line", listener.Lines);
                    Assert.Contains("ERROR: failed", listener.Lines);
                    // The empty message produces no line, not even a bare prefix.
                    Assert.DoesNotContain("INFO:  ", listener.Lines);
                    // A log4net call made directly, not through Logger, reaches the Trace as well.
                    Assert.Contains("INFO:  formatted 42", listener.Lines);
                    // An error with an exception gives the joined message and also the exception's
                    // own text line.
                    Assert.Contains("ERROR: While saving: broken", listener.Lines);
                    Assert.Contains("ERROR: System.InvalidOperationException: broken", listener.Lines);
                }
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void TracingDumpsObjectsValuesAndTables()
        {
            var item = new TracedItem { Inner = new TracedItem { Names = null } };
            var lines = Tracing.TraceString(item).Replace("\r", "").Split('\n');
            // The expected lines show the patterns: a property is written as Name=value, a list as
            // Name... with its elements indented, a nested object as a Name{ } line followed by
            // its properties, and a null as [null].
            Assert.Equal(new[] { "Number=7", "Text=t", "Names...", "  n1", "  n2", "Inner{ }", "Number=7", "Text=t", "Names...", "    [null]", "Inner{ }", "    [null]", "" }, lines);

            // An empty string, a blank string and DBNull each get a bracketed marker, so they can
            // be told apart in the output. A Hashtable entry is written as " - key:[value]".
            Assert.Equal("[string.Empty]" + Environment.NewLine, Tracing.TraceString(""));
            Assert.Equal("[  ]" + Environment.NewLine, Tracing.TraceString("  "));
            Assert.Equal("[DBNull]" + Environment.NewLine, Tracing.TraceString((object)DBNull.Value));
            Assert.Equal(" - key:[value]" + Environment.NewLine, Tracing.TraceString(new Hashtable { { "key", "value" } }));
            Assert.Equal(" - json:[{\"a\":1}]" + Environment.NewLine, Tracing.TraceString(new Hashtable { { "json", "{\"a\":1}" } }));

            // Numbers are written; an indexer and a write-only property are passed over, and so is
            // a back reference to an object already being traced.
            Assert.Equal("1" + Environment.NewLine + "2" + Environment.NewLine, Tracing.TraceString(new List<int> { 1, 2 }));
            var parent = new TracedNode { Name = "parent" };
            parent.Parent = new TracedNode { Name = "child", Parent = parent };
            Assert.Equal(new[] { "Name=parent", "Parent{ }", "Name=child", "Parent{ }", "" }, Tracing.TraceString(parent).Replace("\r", "").Split('\n'));

            // With a limit of 7, the ten-letter text keeps 4 letters plus three dots, which makes
            // 7. The spaced " ab " is trimmed and padded to 5 as "ab   ".
            Assert.Equal("abcd...", Tracing.TraceString("abcdefghij", 7));
            Assert.Equal("ab   ", Tracing.TraceString(" ab ", 5));

            // Without alignment, the bytes are written as two-digit hex values separated by
            // commas.
            Assert.Equal("41,42,00", Tracing.TraceString(new byte[] { 0x41, 0x42, 0 }, align: false));
            var dump = Tracing.TraceString(Enumerable.Range(0x41, 18).Select(i => (byte)i).ToArray(), align: true).Replace("\r", "").Split('\n');
            // An aligned dump puts 16 bytes on each line, with a dash between the 8th and 9th, and
            // then their characters.
            Assert.Equal(" 41 42 43 44 45 46 47 48-49 4A 4B 4C 4D 4E 4F 50 ABCDEFGHIJKLMNOP", dump[0]);
            // The second line holds the last 2 of the 18 bytes. 14 missing bytes of three
            // characters each are padded, so the text column lines up with the line above.
            Assert.Equal(" 51 52" + new string(' ', 14 * 3) + " QR", dump[1]);

            var table = Tracing.TraceString("Title", new List<string> { "Id", "Name" },
                new List<List<string>> { new List<string> { "1", "a rather long name that is cut" } }).Replace("\r", "").Split('\n');
            // Column widths come from the widest cell, capped at 20: Id is 2 wide and Name is 20.
            // With one bar after each column the rule is 2+1+20+1 = 24 characters long.
            Assert.Equal(new[] { "Title", new string('-', 24), "Id|Name                |", new string('=', 24) }, table.Take(4));
            // The long name is cut to 17 characters plus three dots, which fills the 20-character
            // column.
            Assert.Equal("1 |a rather long nam...|", table[4]);
            // A row with more cells than there are headers is reported as a column error instead
            // of being printed.
            Assert.Contains("Column error", Tracing.TraceString("T", new List<string> { "A" }, new List<List<string>> { new List<string> { "1", "2" } }));

            var dataTable = new DataTable("People");
            dataTable.Columns.Add("Name");
            dataTable.Rows.Add("Ann");
            var data = TracingData.TraceString(dataTable).Replace("\r", "").Split('\n');
            Assert.Equal("TABLE:People", data[0]);
            Assert.Equal("Name|", data[3]);
            Assert.Equal("Ann |", data[5]);

            // Well-formed XML is indented by two spaces. Broken XML gives no tags in the output.
            Assert.Contains("<b>1</b>", TracingXml.TraceXmlString("<a><b>1</b></a>"));
            Assert.Contains("\n  <b>", TracingXml.TraceXmlString("<a><b>1</b></a>"));
            Assert.DoesNotContain("<", TracingXml.TraceXmlString("<a><b>"));
        }

        [Fact]
        public void TracingStartAndEndNameTheCallingMethod()
        {
            var listener = new CollectingListener();
            Trace.Listeners.Add(listener);
            try
            {
                // Both calls name the method that called them in the form class::method.
                Tracing.StartMethod();
                Tracing.EndMethod();
                lock (listener.Lines)
                {
                    Assert.Contains("START: DiagnosticsTests::TracingStartAndEndNameTheCallingMethod", listener.Lines);
                    Assert.Contains("END: DiagnosticsTests::TracingStartAndEndNameTheCallingMethod", listener.Lines);
                }
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void DebugViewFindsNoViewerAndDropsTheTrace()
        {
            try
            {
                // Init reports success and puts its listener first among the Trace listeners.
                // IsStarted stays false when no viewer is running, and writing or clearing must
                // then still not throw.
                Assert.True(DebugView.Init());
                Assert.IsType<DebugViewListener>(Trace.Listeners[0]);
                Assert.False(DebugView.IsStarted);
                Trace.WriteLine("to no viewer");
                DebugView.ClearScreen();
            }
            finally
            {
                // Release runs even after a failed assertion, so that the listener installed by
                // Init does not stay in place for the other tests.
                BaseTrace.Release();
            }
        }
    }
}
