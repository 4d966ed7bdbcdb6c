/*
 * xUnit tests for the shared helper library. They cover named worker threads, Delay timing, flag
 * enum helpers, XML serialization options, localized enum descriptions, string, version and
 * collection extensions, and address checks. Each test works only through the public calls and
 * asserts on returned values or exceptions. The thread tests use fixed names and stop their
 * threads before returning, so that a later test can reuse a name. The network test resolves real
 * names and so depends on the local resolver.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using RALDATIA.Common;
using RALDATIA.Common.Extensions;
using Xunit;

namespace RALDATIA.Tests
{
    /// <summary>
    /// A plain type with public properties and a parameterless constructor, so that XmlSerializer
    /// can round-trip it.
    /// </summary>
    public class SerializedItem
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public List<string> Tags { get; set; }
    }

    /// <summary>
    /// With no parameterless constructor, XmlSerializer refuses this type. The serialization test
    /// relies on that to get an error.
    /// </summary>
    public class WithoutParameterlessConstructor
    {
        public WithoutParameterlessConstructor(int value) { }
    }

    /// <summary>
    /// None is zero so that the test can check the empty flag set.
    /// </summary>
    [Flags]
    public enum Levels
    {
        None = 0,
        A = 1,
        B = 2,
        C = 4
    }

    public class CommonTests
    {
        [Fact]
        public void ActionThreadRunsUntilStoppedAndFreesItsName()
        {
            var runs = 0;
            // The action runs on the worker thread, so the counter is raised with Interlocked. The
            // last argument is the pause between runs.
            var thread = ThreadFactory.CreateActionThread("CommonTests.Action", w => Interlocked.Increment(ref runs), 10);
            thread.Start();
            Assert.True(Helpers.WaitUntil(() => runs >= 3));

            // Stopping by name returns only after the thread has ended, which is why IsAlive is
            // already false on the next line. The unchanged count after 100 ms shows that no
            // further runs happen.
            ThreadFactory.StopWorkingThread("CommonTests.Action");
            Assert.False(thread.IsAlive);
            var stoppedAt = runs;
            Thread.Sleep(100);
            Assert.Equal(stoppedAt, runs);

            // The stopped thread's name can be taken again at once.
            var again = ThreadFactory.CreateActionThread("CommonTests.Action", w => { }, 10);
            again.Start();
            ThreadFactory.StopAllThreads();
            Assert.False(again.IsAlive);

            // An action that itself waits on its thread still ends at the first Stop.
            var waiting = ThreadFactory.CreateActionThread("CommonTests.Waiting", w => w.WaitOne(1000), 1);
            waiting.Start();
            Thread.Sleep(100);
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            waiting.Stop();
            Assert.False(waiting.IsAlive);
            Assert.InRange(stopwatch.ElapsedMilliseconds, 0, 3000);
        }

        [Fact]
        public void ThreadNamesAreUniqueAndAnEmptyOneBecomesAGuid()
        {
            var started = new ManualResetEvent(false);
            // With a null name the thread is given a 32-digit lowercase hex name. The body blocks
            // on its own WorkingThread for up to 5 s, so the name stays in use while the duplicate
            // is tried.
            var thread = ThreadFactory.CreateThread(null, o => { started.Set(); ((WorkingThread)o).WaitOne(5000); });
            Assert.Matches("^[0-9a-f]{32}$", thread.Name);
            thread.Start();
            Assert.True(started.WaitOne(5000));

            // A name still in use is refused after about five seconds.
            var error = Assert.Throws<ApplicationException>(() => ThreadFactory.CreateThread(thread.Name, o => { }));
            Assert.Contains(thread.Name, error.Message);

            thread.Stop();
            Assert.False(thread.IsAlive);
        }

        [Fact]
        public void DelayCountsFromItsInitialValueUntilRestarted()
        {
            // Starting at 90,000 ms means that the elapsed time already counts 90 s before any
            // real time has passed.
            var delay = new Delay(90 * 1000);
            Assert.InRange(delay.TotalMilliseconds, 90000, 91000);
            // The totals round: 90 seconds are 2 minutes.
            Assert.Equal(2, delay.TotalMinutes);
            Assert.Equal(90, delay.TotalSeconds);

            // Duration is the time actually spent waiting. Because the start value is already
            // above 50, Wait returns at once.
            delay.Wait(50);
            Assert.True(delay.Duration < 50, "an initial value above the duration does not wait");

            // Restart drops the initial value, so the elapsed time starts again from about zero,
            // and the next Wait(50) really waits.
            delay.Restart();
            Assert.InRange(delay.TotalMilliseconds, 0, 1000);
            delay.Wait(50);
            Assert.True(delay.Duration >= 50);
        }

        [Fact]
        public void EnumExChecksAndTogglesFlags()
        {
            // Check is true only when every bit of the second argument is set in the first. A|B
            // contains B, but A does not contain A|B, and the empty set None is contained in
            // anything.
            Assert.True(EnumEx.Check(Levels.A | Levels.B, Levels.B));
            Assert.False(EnumEx.Check(Levels.A, Levels.A | Levels.B));
            Assert.True(EnumEx.Check(Levels.A, Levels.None));

            // Toggle clears the given bits when they are all set (A|C minus C gives A) and sets
            // them when they are not all set (A plus C gives A|C).
            Assert.Equal(Levels.A, EnumEx.Toggle(Levels.A | Levels.C, Levels.C));
            Assert.Equal(Levels.A | Levels.C, EnumEx.Toggle(Levels.A, Levels.C));
            // Partly set bits are all set.
            Assert.Equal(Levels.A | Levels.B, EnumEx.Toggle(Levels.A, Levels.A | Levels.B));
        }

        [Fact]
        public void SerializeExRoundTripsWithTheGivenOptions()
        {
            var item = new SerializedItem { Name = "Ä & <b>", Count = 3, Tags = new List<string> { "x", "y" } };
            // The info asks for indentation, UTF-8, the root name Item, a DOCTYPE with its DTD and
            // a stylesheet. The stylesheet path ends in a backslash.
            var info = new XmlSerialInfo(true, Encoding.UTF8, "Item") { DocTypeName = "Item", DtdFileName = "item.dtd", XslFileName = @"C:\styles\" };

            var xml = SerializeEx<SerializedItem>.Serialize(item, info);

            // The checks expect the declaration to name utf-8, the DOCTYPE and the stylesheet
            // processing instruction to be written with the trailing backslash doubled, child
            // elements to be indented by two spaces, and no xsi namespace declaration.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", xml);
            Assert.Contains("<!DOCTYPE Item SYSTEM \"item.dtd\">", xml);
            Assert.Contains("<?xml-stylesheet type=\"text/xsl\" href=\"C:\\styles\\\\\"?>", xml);
            Assert.Contains("\n  <Name>", xml);
            Assert.DoesNotContain("xmlns:xsi", xml);

            // Deserializing is given the same root name that was used when writing, and every
            // property comes back equal, including the list.
            var back = SerializeEx<SerializedItem>.Deserialize(xml, "Item");
            Assert.Equal(item.Name, back.Name);
            Assert.Equal(item.Count, back.Count);
            Assert.Equal(item.Tags, back.Tags);

            // Without indentation and without a declaration the output begins directly with the
            // root element, named after the type, and holds no line break. The special characters
            // in Name still round-trip.
            var plain = SerializeEx<SerializedItem>.Serialize(item, new XmlSerialInfo(false, omitXmlDeclaration: true));
            Assert.StartsWith("<SerializedItem>", plain);
            Assert.DoesNotContain("\n", plain);
            Assert.Equal("Ä & <b>", SerializeEx<SerializedItem>.Deserialize(plain).Name);

            // Encoding.Unicode is written as utf-16 in the declaration.
            Assert.Contains("encoding=\"utf-16\"", SerializeEx<SerializedItem>.Serialize(item, new XmlSerialInfo(false, Encoding.Unicode)));

            // A type that cannot be serialized gives the serializer's own error.
            var error = Assert.Throws<InvalidOperationException>(() => SerializeEx<WithoutParameterlessConstructor>.Serialize(new WithoutParameterlessConstructor(1)));
            Assert.Contains("parameterless constructor", error.Message);
        }

        [Fact]
        public void UiLanguageDescriptionsComeFromTheLocalizationResources()
        {
            // Reads the DescriptionAttribute on the enum field named by the value, so any
            // attribute derived from DescriptionAttribute also answers here.
            string Description(UiLanguage language) =>
                typeof(UiLanguage).GetField(language.ToString()).GetCustomAttribute<DescriptionAttribute>().Description;

            Assert.Equal("English", Description(UiLanguage.English));
            Assert.Equal("Deutsch", Description(UiLanguage.German));
        }

        [Fact]
        public void StringExtensionsFormatHashTruncateAndReplacePlaceholders()
        {
            // Placeholder names match regardless of case, and a replacement such as $1 is inserted
            // literally, not as a regex group.
            Assert.Equal("Hello Ann and $1", "Hello {name} and {Other}".ReplacePlaceholder("NAME", "Ann").ReplacePlaceholder("other", "$1"));
            Assert.Equal("a-1", "a-{0}".FormatWith(1));
            Assert.Throws<ArgumentNullException>(() => ((string)null).FormatWith());
            // The hash is given as 32 uppercase hex digits. An empty input throws
            // ArgumentNullException, just as null does for FormatWith.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", "abc".ToMd5());
            Assert.Throws<ArgumentNullException>(() => "".ToMd5());
            // Truncate cuts to at most the given length, leaves shorter text unchanged and passes
            // null through.
            Assert.Equal("ab", "abc".Truncate(2));
            Assert.Equal("abc", "abc".Truncate(5));
            Assert.Null(((string)null).Truncate(2));
            // With a double quote, a trailing backslash is doubled before the closing quote. With
            // a single quote it is kept as it is.
            Assert.Equal("\"C:\\dir\\\\\"", @"C:\dir\".Surround('"'));
            Assert.Equal("'a\\'", @"a\".Surround('\''));
        }

        [Fact]
        public void VersionExtensionsCompareByNumbers()
        {
            // Each part takes 16 bits. The second part, 10 against 9, decides the comparison
            // before the later parts count.
            Assert.True(VersionExtensions.VersionToInt64("1.10.0.0") > VersionExtensions.VersionToInt64("1.9.65534.1"));
            // Missing parts count as the highest value.
            Assert.True(VersionExtensions.VersionToInt64("1.2") > VersionExtensions.VersionToInt64("1.2.3.4"));
            Assert.Equal(0x0001000200030004L, VersionExtensions.VersionToInt64("1.2.3.4"));
            // A part that is not a number, or a number above 65535 such as 70000, is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => VersionExtensions.VersionToInt64("1.x"));
            Assert.Throws<ArgumentException>(() => VersionExtensions.VersionToInt64("70000"));

            Assert.False(VersionExtensions.ThreeFirstNumberDiffer("1.2.3.4", "1.2.3.9"));
            Assert.True(VersionExtensions.ThreeFirstNumberDiffer("1.2.3.4", "1.2.4.4"));
        }

        [Fact]
        public void CollectionAndValueExtensions()
        {
            // A Monday gives 0 and the Sunday before it gives 6, so the week counts from Monday.
            Assert.Equal(0, DateTimeExtensions.DayOfWeekFromMonday(new DateTime(2026, 12, 14)));
            Assert.Equal(6, DateTimeExtensions.DayOfWeekFromMonday(new DateTime(2026, 12, 13)));

            // The comparison has a tolerance: a difference of 0.004 counts as equal and one of
            // 0.006 does not. Two nulls are equal, and null against a value is not.
            Assert.True(1.0.IsEqual(1.004));
            Assert.False(1.0.IsEqual(1.006));
            Assert.True(((double?)null).IsEqual(null));
            Assert.False(((double?)1.0).IsEqual(null));
            Assert.False(((double?)null).IsEqual(1.0));

            // The comparison ignores order but not how often a value appears, so 1,2 differs from
            // 1,2,2.
            Assert.True(IEnumerableExtension.Equals(new[] { 1, 2, 3 }, new List<int> { 3, 2, 1 }));
            Assert.False(IEnumerableExtension.Equals(new[] { 1, 2 }, new[] { 1, 2, 2 }));
            Assert.Empty(((IEnumerable<int>)null).EmptyIfNull());

            var list = new List<string> { "a" };
            // The method returns false and adds nothing when an equal element is already present.
            Assert.False(list.AddIfEqualNotExists("a"));
            Assert.True(list.AddIfEqualNotExists("b"));
            Assert.Equal(new[] { "a", "b" }, list);

            Assert.True(2.In(1, 2, 3));
            Assert.False(4.In(1, 2, 3));
            // A null candidate list gives false rather than an exception.
            Assert.False("a".In(null));
            // The name is written as the full type name, a comma and the assembly name, and a null
            // type gives "Unknown type".
            Assert.Equal("RALDATIA.Common.Delay,RALDATIA.Common", TypeExtensions.GetTypeFullName(typeof(Delay)));
            Assert.Equal("Unknown type", TypeExtensions.GetTypeFullName(null));
        }

        [Fact]
        public void NetworkTellsAddressesFromNamesAndPingsThem()
        {
            // Only a literal IP address counts here. A host name or an empty string does not.
            Assert.True(Network.IsIpAddress("127.0.0.1"));
            Assert.False(Network.IsIpAddress("localhost"));
            Assert.False(Network.IsIpAddress(""));

            Assert.True(Network.IsValidAddress("127.0.0.1"));
            // The .invalid name is reserved and never resolves, so it must be reported as not
            // valid.
            Assert.False(Network.IsValidAddress("no-such-host.invalid"));
        }
    }
}
