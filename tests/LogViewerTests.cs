/*
 * Drives LogViewer's MainForm in-process through its real menus, search box and list, and also
 * checks LogFile parsing on its own. Viewer copies the sample log into a fresh temporary folder
 * for each test, so appending to it never changes the file other tests read. It reaches the form's
 * private controller by reflection so tests can call OpenLogFile and IsVisible directly. Nearly
 * every test must call Open before reading rows, and the list is compared column by column: 0 is
 * the level, 1 the time, 2 the logger, 3 the message. No message loop runs, so
 * Application.DoEvents is pumped wherever an update arrives asynchronously.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LogViewer;
using Xunit;

namespace RALDATIA.Tests
{
    /// <summary>
    /// LogViewer's main window on a copy of tests/Data/sample.xlog (written by RALDATIA.Diagnostics' Logger):
    /// DEBUG, INFO, WARN, ERROR (with an exception) and FATAL from OrderService.Worker.
    /// </summary>
    internal sealed class Viewer : IDisposable
    {
        public readonly MainForm Form = new MainForm();
        /// <summary>
        /// Field initialisers run before the constructor body, so this temporary path already
        /// exists when the constructor copies the sample into it.
        /// </summary>
        public readonly string FileName = Path.Combine(Helpers.NewTempFolder(), "sample.xlog");

        public Viewer()
        {
            File.Copy(Path.Combine(Helpers.OutputFolder, "Data", "sample.xlog"), FileName);
            // Showing the form and then calling DoEvents lets the queued show messages run before
            // a test touches the controls.
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Looked up on every access; if the field were renamed, GetField would return null and the
        /// call would throw a NullReferenceException.
        /// </summary>
        public LogFileController Controller =>
            (LogFileController)typeof(MainForm).GetField("_controller", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);

        /// <summary>
        /// Only the form's direct children are searched, and Single throws if the form ever gets a
        /// second top-level ListView; the same holds for the TextBox below.
        /// </summary>
        public ListView List => Form.Controls.OfType<ListView>().Single();

        public TextBox Search => Form.Controls.OfType<TextBox>().Single();

        /// <summary>What File > Open... does once the file is chosen.</summary>
        public void Open() => Controller.OpenLogFile(FileName);

        /// <summary>
        /// Gives the text of one column for the rows now shown, in list order, so hidden rows never
        /// appear in it.
        /// </summary>
        public string[] Column(int index) => List.Items.Cast<ListViewItem>().Select(i => i.SubItems[index].Text).ToArray();

        /// <summary>
        /// Matches on the raw Text including the '&amp;' mnemonic, e.g. "&amp;Level" then
        /// "&amp;Warning"; Single throws when the item is missing or duplicated.
        /// </summary>
        public ToolStripMenuItem Menu(string menu, string item) =>
            ((ToolStripMenuItem)Form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == menu))
                .DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == item);

        public void Dispose()
        {
            Form.Dispose();
        }
    }

    public class LogViewerTests
    {
        /// <summary>
        /// Also the order of the sample's rows, so it doubles as the expected level column when
        /// nothing is filtered.
        /// </summary>
        private static readonly string[] AllLevels = { "DEBUG", "INFO", "WARN", "ERROR", "FATAL" };

        [Fact]
        public void TheOpenedFileIsListed()
        {
            using (var viewer = new Viewer())
            {
                viewer.Open();
                Assert.Equal(AllLevels, viewer.Column(0));
                var first = viewer.List.Items[0];
                Assert.Equal(new[] { "DEBUG", "OrderService.Worker", "Polling the queue" },
                    new[] { first.SubItems[0].Text, first.SubItems[2].Text, first.SubItems[3].Text });
                // Parsing the stamp gives local time, and the expected cell is built from the
                // current culture's short date and long time patterns, so the check holds under
                // any locale.
                var time = DateTime.Parse("2026-12-13T14:15:01.736809+00:00");
                Assert.Equal($"{time.ToShortDateString()} {time.ToLongTimeString()}", first.SubItems[1].Text);
            }
        }

        [Fact]
        public void ALevelToggledOffHidesItsRowsAndOnAgainShowsThem()
        {
            using (var viewer = new Viewer())
            {
                viewer.Open();
                var warning = viewer.Menu("&Level", "&Warning");
                Assert.True(warning.Checked);

                // PerformClick flips Checked and refilters at once, since the next assertion reads
                // the list without pumping messages.
                warning.PerformClick();
                Assert.False(warning.Checked);
                Assert.Equal(new[] { "DEBUG", "INFO", "ERROR", "FATAL" }, viewer.Column(0));
                viewer.Menu("&Level", "&Debug").PerformClick();
                Assert.Equal(new[] { "INFO", "ERROR", "FATAL" }, viewer.Column(0));
                // A level that is none of the five follows Info.
                var unknown = new LogItem { Level = "TRACE", Logger = "l", Message = "m" };
                // The sample has no TRACE row, so the item is checked directly: it is visible
                // while Info is on and hidden once Info is off.
                Assert.True(viewer.Controller.IsVisible(unknown, null));
                viewer.Menu("&Level", "&Info").PerformClick();
                Assert.False(viewer.Controller.IsVisible(unknown, null));

                // Turning the three levels back on restores all five rows in file order, so
                // filtering hides rows without dropping them.
                warning.PerformClick();
                viewer.Menu("&Level", "&Debug").PerformClick();
                viewer.Menu("&Level", "&Info").PerformClick();
                Assert.True(warning.Checked);
                Assert.Equal(AllLevels, viewer.Column(0));
            }
        }

        [Fact]
        public void TheSearchTextFiltersRows()
        {
            using (var viewer = new Viewer())
            {
                viewer.Open();
                // Setting Text refilters at once. The match ignores case ("DISK" finds "Disk") and
                // covers the level column too, because "fatal" finds the FATAL row; an empty text
                // shows every row again.
                viewer.Search.Text = "DISK";
                Assert.Equal(new[] { "Disk almost full", "Saving order 42: Disk full" }, viewer.Column(3));
                viewer.Search.Text = "fatal";
                Assert.Equal(new[] { "FATAL" }, viewer.Column(0));
                viewer.Search.Text = "2026";
                Assert.Equal(5, viewer.List.Items.Count);
                viewer.Search.Text = "no such text";
                Assert.Empty(viewer.List.Items);
                viewer.Search.Text = "";
                Assert.Equal(5, viewer.List.Items.Count);
            }
        }

        [Fact]
        public void LinesAppendedToTheFileArriveInTheList()
        {
            using (var viewer = new Viewer())
            {
                viewer.Open();
                // The FATAL event is the last line; changing its message gives a sixth event that
                // can be told apart, and the trailing "\n" completes the line.
                var fatal = File.ReadAllLines(viewer.FileName).Last();
                File.AppendAllText(viewer.FileName, fatal.Replace("Store stopped", "Store restarted") + "\n");

                // The new row arrives asynchronously, so each 50 ms poll pumps messages; WaitUntil
                // gives up after 20 s.
                Assert.True(Helpers.WaitUntil(() =>
                {
                    Application.DoEvents();
                    return viewer.List.Items.Count == 6;
                }));
                Assert.Equal("Store restarted", viewer.Column(3).Last());
            }
        }

        [Fact]
        public void ReloadClearAndClose()
        {
            using (var viewer = new Viewer())
            {
                var reload = viewer.Menu("&File", "&Reload");
                // With no file opened, Reload throws an ApplicationException with this message and
                // Refresh throws too; the exception comes back out of PerformClick.
                Assert.Equal("Log file not defined", Assert.Throws<ApplicationException>(() => reload.PerformClick()).Message);
                Assert.Throws<ApplicationException>(() => viewer.Menu("&View", "&Refresh").PerformClick());

                viewer.Open();
                // Clear empties the list and Refresh does not bring the rows back, while Reload
                // reads the file again and lists all five.
                viewer.Menu("&View", "&Clear").PerformClick();
                Assert.Empty(viewer.List.Items);
                viewer.Menu("&View", "&Refresh").PerformClick();
                Assert.Empty(viewer.List.Items);

                reload.PerformClick();
                Assert.Equal(5, viewer.List.Items.Count);

                var close = viewer.Menu("&File", "&Close");
                // Close empties the list and resets LogFileName to null; a second Close throws
                // instead of doing nothing.
                close.PerformClick();
                Assert.Empty(viewer.List.Items);
                Assert.Null(viewer.Controller.LogFileName);
                Assert.Equal("Log file already closed", Assert.Throws<ApplicationException>(() => close.PerformClick()).Message);
            }
        }

        [Fact]
        public void ADoubleClickOpensTheItemWithItsLevelColour()
        {
            using (var viewer = new Viewer())
            {
                viewer.Open();
                // Row 3 is the ERROR event, the one carrying an exception.
                viewer.List.Items[3].Selected = true;
                // OnDoubleClick is protected, so it is invoked by reflection to raise DoubleClick
                // as a user would; DoEvents then lets the opened form appear.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(viewer.List, new object[] { EventArgs.Empty });
                Application.DoEvents();

                // The item window is shown with the main form as owner, which is how it is found;
                // Single fails if more than one opened.
                var itemForm = Assert.IsType<LogItemForm>(Assert.Single(viewer.Form.OwnedForms));
                Assert.True(itemForm.Visible);
                var text = itemForm.Controls.OfType<TextBox>().Single();
                Assert.Equal(Color.Red, text.ForeColor);
                // Dropping '\r' before splitting makes the check hold for either line ending. Each
                // field reads "->Name:\tvalue", and a field with no value reads "null", as Domain
                // shows.
                var lines = text.Text.Replace("\r", "").Split('\n');
                Assert.Contains("->Level:\tERROR", lines);
                Assert.Contains("->Message:\tSaving order 42: Disk full", lines);
                Assert.Contains("->Exception:\tSystem.IO.IOException: Disk full", lines);
                Assert.Contains("->Class Name:\tOrderService.Worker", lines);
                Assert.Contains("->Line Number:\t21", lines);
                Assert.Contains("->Domain:\tnull", lines);
                itemForm.Close();
            }
        }

        [Fact]
        public void LogItemFormStatesGoThroughTheUserSettings()
        {
            // Default is the shared settings instance, so "LogItemForm" is emptied first to keep
            // state saved by earlier runs from setting the size.
            var settings = (ApplicationSettingsBase)typeof(MainForm).Assembly.GetType("LogViewer.Properties.Settings")
                .GetProperty("Default", BindingFlags.Static | BindingFlags.Public).GetValue(null);
            settings["LogItemForm"] = "";
            var item = new LogItem { Level = "WARN", Logger = "l", Message = "m" };
            using (var owner = new Form())
            {
                owner.Show();
                var first = new LogItemForm(item);
                first.Show(owner);
                Assert.Equal(Color.Orange, first.Controls.OfType<TextBox>().Single().ForeColor);
                // Closing the form writes its size into the setting as XML with Width and Height
                // elements, and the next form for the item is opened at that size.
                first.Size = new Size(321, 234);
                first.Close();
                Assert.Contains("<Width>321</Width><Height>234</Height>", (string)settings["LogItemForm"]);

                using (var second = new LogItemForm(item))
                {
                    second.Show(owner);
                    Assert.Equal(new Size(321, 234), second.Size);
                }
            }
        }

        [Fact]
        public void LogFileReadsEventsAndOnlyWhatWasAppended()
        {
            var fileName = Path.Combine(Helpers.NewTempFolder(), "sample.xlog");
            File.Copy(Path.Combine(Helpers.OutputFolder, "Data", "sample.xlog"), fileName);

            // Parses all five events; the exception text is compared with StartsWith because a
            // stack trace follows its first line.
            var logFile = LogFile.FromFile(fileName);
            Assert.Equal(5, logFile.LogItems.Count);
            var error = logFile.LogItems[3];
            Assert.Equal(new[] { "ERROR", "OrderService.Worker", "1", "Saving order 42: Disk full" },
                new[] { error.Level, error.Logger, error.Thread, error.Message });
            Assert.Equal(DateTime.Parse("2026-12-13T14:15:01.769618+00:00"), error.DateTime);
            Assert.StartsWith("System.IO.IOException: Disk full", error.Exception);
            Assert.Equal(new[] { "OrderService.Worker", "Run", "Worker.cs", "21" },
                new[] { error.ClassName, error.MethodName, error.FileName, error.LineNumber });
            // Read up to the end of the last event, before its line break.
            Assert.Equal(new FileInfo(fileName).Length - 1, logFile.Position);

            // A second load reads only what was appended since.
            var lines = File.ReadAllLines(fileName);
            // lines[1] holds the "Polling the queue" event, so the file's events begin on its
            // second line.
            File.AppendAllText(fileName, lines[1].Replace("Polling the queue", "Polling again") + "\n");
            // Load on the same instance resumes at Position and appends to LogItems rather than
            // reading the whole file again.
            logFile.Load(fileName);
            Assert.Equal(6, logFile.LogItems.Count);
            Assert.Equal("Polling again", logFile.LogItems[5].Message);

            // A broken tail keeps the events before it.
            File.AppendAllText(fileName, lines[2] + "\n" + lines[3].Substring(0, 80));
            // The whole event from lines[2] is kept (7 items) while the 80-character fragment of
            // lines[3] is not read yet, so the next Load starts at the fragment.
            logFile.Load(fileName);
            Assert.Equal(7, logFile.LogItems.Count);
            Assert.Equal("Worker started with 2 threads", logFile.LogItems[6].Message);

            // The event that was cut off is read once it is whole.
            File.AppendAllText(fileName, lines[3].Substring(80) + "\n");
            logFile.Load(fileName);
            Assert.Equal(8, logFile.LogItems.Count);
            Assert.Equal("Disk almost full", logFile.LogItems[7].Message);

            // A missing file yields an empty list rather than an exception.
            Assert.Empty(LogFile.FromFile(fileName + ".missing").LogItems);
        }
    }
}
