/*
 * Tests the WinForm helpers: MsgBox with its dialog replaced by a recorder, window states carried
 * from one form to another, InvokeIfRequired from the UI thread and from another thread, and
 * FormApplication start-up and UI-thread error handling. MsgBox.ShowDialog is a static,
 * replaceable delegate, so each test that swaps it puts the old one back in Dispose or in a
 * finally block. MsgBox.MessageDisplayed is a static event as well, and the MsgBox tests count how
 * often it is raised. The FormApplication test runs on its own STA thread, because it changes that
 * thread's cultures and runs message loops there.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RALDATIA.WinForm;
using Xunit;

namespace RALDATIA.Tests
{
    /// <summary>A form named like the programs' main window.</summary>
    public class TestMainForm : Form
    {
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor installs the recorder and
    /// Dispose restores the real dialog around every test.
    /// </summary>
    public class MsgBoxTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the real dialog
        /// before it is replaced.
        /// </summary>
        private readonly MsgBox.ShowEventHandler _showDialog = MsgBox.ShowDialog;
        /// <summary>
        /// A concurrent queue, because the no-wait test fills it from a worker thread.
        /// </summary>
        private readonly ConcurrentQueue<object[]> _shown = new ConcurrentQueue<object[]>();
        /// <summary>
        /// Incremented with Interlocked, since the event can also be raised on a worker thread.
        /// </summary>
        private int _displayed;
        /// <summary>
        /// The answer the recorder gives; tests change it to check that MsgBox passes the dialog's
        /// result back.
        /// </summary>
        private DialogResult _result = DialogResult.OK;

        public MsgBoxTests()
        {
            MsgBox.ShowDialog = (owner, text, caption, buttons, icon, defaultButton) =>
            {
                _shown.Enqueue(new object[] { owner, text, caption, buttons, icon, defaultButton });
                return _result;
            };
            MsgBox.MessageDisplayed += OnDisplayed;
        }

        public void Dispose()
        {
            MsgBox.ShowDialog = _showDialog;
            MsgBox.MessageDisplayed -= OnDisplayed;
        }

        private void OnDisplayed(object sender, EventArgs e) => Interlocked.Increment(ref _displayed);

        /// <summary>
        /// Takes the single recorded dialog and fails if there was none or more than one, so each
        /// check covers exactly one call.
        /// </summary>
        private object[] Last()
        {
            Assert.True(_shown.TryDequeue(out var shown));
            Assert.Empty(_shown);
            return shown;
        }

        /// <summary>
        /// The owner is expected to be null because these tests open no main form, and the text is
        /// always "text".
        /// </summary>
        private void AssertShown(string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            var shown = Last();
            Assert.Equal(new object[] { null, "text", caption, buttons, icon, defaultButton }, shown);
        }

        [Fact]
        public void EachKindShowsItsCaptionButtonsAndIcon()
        {
            MsgBox.Show("text");
            AssertShown("Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // The overload with a uint shows the same dialog as InfoOk, with the Information
            // caption.
            MsgBox.Show("text", 1000u);
            AssertShown("Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // For an exception, the exception's message becomes the text.
            MsgBox.Error(new InvalidOperationException("text"));
            AssertShown("Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            MsgBox.Warning("text");
            AssertShown("Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            MsgBox.InfoOk("text");
            AssertShown("Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            // From here on the recorder answers Cancel, so each OkCancel helper must return that
            // answer unchanged.
            _result = DialogResult.Cancel;
            Assert.Equal(DialogResult.Cancel, MsgBox.ErrorOkCancel("text"));
            AssertShown("Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Hand);
            Assert.Equal(DialogResult.Cancel, MsgBox.WarningOkCancel("text"));
            AssertShown("Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            Assert.Equal(DialogResult.Cancel, MsgBox.InfoOkCancel("text", MessageBoxDefaultButton.Button2));
            AssertShown("Information", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);

            _result = DialogResult.No;
            Assert.Equal(DialogResult.No, MsgBox.YesNo("text", MessageBoxDefaultButton.Button2));
            AssertShown("Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            MsgBox.YesNoCancel("text");
            AssertShown("Confirmation", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            MsgBox.RetryCancel("text");
            AssertShown("Confirmation", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question);
            MsgBox.AbortRetryIgnore("text");
            AssertShown("Confirmation", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question);

            // Five plain calls, three OkCancel calls and four confirmation calls make twelve, each
            // raising MessageDisplayed once.
            Assert.Equal(12, _displayed);

            // A backslash-n written out in the text is a line break.
            MsgBox.Show(@"first\nsecond");
            Assert.Equal("first\nsecond", Last()[1]);
        }

        [Fact]
        public void AnOpenMainFormIsTheDefaultOwner()
        {
            // An open plain Form is not taken as the owner, while an open TestMainForm is.
            using (var other = new Form())
            using (var main = new TestMainForm())
            {
                other.Show();
                MsgBox.Show("text");
                Assert.Null(Last()[0]);

                main.Show();
                MsgBox.Show("text");
                Assert.Same(main, Last()[0]);
                // An owner passed explicitly takes precedence over the open main form.
                MsgBox.Error(other, "text");
                Assert.Same(other, Last()[0]);
            }
        }

        [Fact]
        public void WithoutWaitingTheCallReturnsAndTheDialogIsShownLater()
        {
            // The gate holds the recorder back, so the test can see that Warning returned before
            // anything was recorded.
            var gate = new ManualResetEvent(false);
            MsgBox.ShowDialog = (owner, text, caption, buttons, icon, defaultButton) =>
            {
                gate.WaitOne();
                _shown.Enqueue(new object[] { owner, text, caption, buttons, icon, defaultButton });
                return DialogResult.OK;
            };

            MsgBox.Warning("text", wait: false);
            // Nothing has been recorded yet, which shows that the call did not wait for the
            // dialog.
            Assert.Empty(_shown);

            gate.Set();
            // After the gate opens, the test waits for the worker to record the dialog before
            // checking it.
            Assert.True(Helpers.WaitUntil(() => !_shown.IsEmpty));
            AssertShown("Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            // Raised by the call and again by the worker that shows the dialog.
            Assert.Equal(2, _displayed);
        }
    }

    public class WinFormTests
    {
        /// <summary>
        /// A manual start position makes a shown form keep the Location set here; the 200x150 size
        /// is what the fixed-border form must still have after a restore.
        /// </summary>
        private static Form NewForm(FormBorderStyle border = FormBorderStyle.Sizable) =>
            new Form { StartPosition = FormStartPosition.Manual, FormBorderStyle = border, Location = new Point(10, 10), Size = new Size(200, 150) };

        [Fact]
        public void WindowStatesComeBackOnAnotherForm()
        {
            using (var saved = NewForm())
            using (var restored = NewForm())
            using (var fixedForm = NewForm(FormBorderStyle.FixedDialog))
            {
                saved.Show();
                saved.Location = new Point(120, 90);
                saved.Size = new Size(420, 310);
                // The saved states are text made of XML-like elements, which the checks below edit
                // with Replace.
                var states = WindowStatesPersistence.GetStates(saved);

                // Restoring also makes the target form visible.
                WindowStatesPersistence.RestoreStates(states, restored);
                Assert.True(restored.Visible);
                Assert.Equal(new Point(120, 90), restored.Location);
                Assert.Equal(new Size(420, 310), restored.Size);
                Assert.Equal(FormWindowState.Normal, restored.WindowState);

                // A fixed border keeps the form's own size.
                WindowStatesPersistence.RestoreStates(states, fixedForm);
                Assert.Equal(new Size(200, 150), fixedForm.Size);
                Assert.Equal(new Point(120, 90), fixedForm.Location);

                // So does a saved height under 30.
                WindowStatesPersistence.RestoreStates(states.Replace("<Height>310</Height>", "<Height>20</Height>"), restored);
                // The size stays at 420x310 from the earlier restore, because the 20-pixel height
                // is ignored.
                Assert.Equal(new Size(420, 310), restored.Size);

                // Minimized is kept as Normal.
                saved.WindowState = FormWindowState.Minimized;
                // GetStates writes Normal for a minimized form.
                Assert.Contains("<WindowState>Normal</WindowState>", WindowStatesPersistence.GetStates(saved));
                WindowStatesPersistence.RestoreStates(states.Replace("<WindowState>Normal</WindowState>", "<WindowState>Minimized</WindowState>"), restored);
                Assert.Equal(FormWindowState.Normal, restored.WindowState);

                // A string that is no state still shows the form.
                restored.Hide();
                WindowStatesPersistence.RestoreStates("no states", restored);
                Assert.True(restored.Visible);
            }
        }

        [Fact]
        public void InvokeIfRequiredRunsAtOnceOnTheUiThreadAndLaterFromAnother()
        {
            using (var form = NewForm())
            {
                form.Show();
                var uiThread = Thread.CurrentThread.ManagedThreadId;
                var ranOn = 0;
                // On the thread that created the form, the action runs before InvokeIfRequired
                // returns.
                form.InvokeIfRequired(() => ranOn = Thread.CurrentThread.ManagedThreadId);
                Assert.Equal(uiThread, ranOn);

                ranOn = 0;
                // From another thread the action is queued, not waited for. The worker ends within
                // the join while the UI thread is pumping no messages, ranOn is still 0
                // afterwards, and only DoEvents then runs the action on the UI thread.
                var other = new Thread(() => form.InvokeIfRequired(() => ranOn = Thread.CurrentThread.ManagedThreadId));
                other.Start();
                Assert.True(other.Join(5000));
                Assert.Equal(0, ranOn);
                Assert.True(Helpers.WaitUntil(() =>
                {
                    Application.DoEvents();
                    return ranOn == uiThread;
                }));
            }
        }

        [Fact]
        public void FormApplicationSetsCulturesAndLogAndHandlesUiThreadExceptions()
        {
            Exception failure = null;
            // Runs on a new STA thread, as Windows Forms requires. Any failure is carried back and
            // rethrown on the test thread, so xUnit reports it.
            var thread = new Thread(() =>
            {
                try
                {
                    InitializeAndFail();
                }
                catch (Exception error)
                {
                    failure = error;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The 60-second limit makes a hung message loop fail the test instead of blocking it.
            Assert.True(thread.Join(60000));
            if (failure != null) throw new Exception("On the UI thread", failure);
        }

        private static void InitializeAndFail()
        {
            // Saved and restored in finally, because ShowDialog is static and shared with other
            // tests.
            var showDialog = MsgBox.ShowDialog;
            var shown = new List<string>();
            MsgBox.ShowDialog = (owner, text, caption, buttons, icon, defaultButton) =>
            {
                shown.Add(caption + ": " + text);
                // Cancel is the answer that the first scenario below expects to end the
                // application.
                return DialogResult.Cancel;
            };
            var configFolder = Helpers.NewTempFolder();
            // Points the configuration folder at a fresh temp folder, under which the log is
            // expected in a subfolder named after the entry assembly.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configFolder);
            try
            {
                var culture = Thread.CurrentThread.CurrentCulture;
                // The culture in effect before this call is expected back as SystemCulture;
                // formatting then uses the invariant culture and the UI uses the culture passed
                // in.
                FormApplication.Initialize(new CultureInfo("de-DE"));

                Assert.Equal(culture, FormApplication.SystemCulture);
                Assert.Equal(CultureInfo.InvariantCulture, Thread.CurrentThread.CurrentCulture);
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);

                var name = Assembly.GetEntryAssembly().GetName().Name;
                var logFile = Path.Combine(configFolder, name, name + ".xlog");
                string Log()
                {
                    // FileShare.ReadWrite lets the test read the log while another handle may
                    // still have it open for writing.
                    using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        return reader.ReadToEnd();
                }
                Assert.Contains(name + " started, have fun!", Log());

                // Cancel in the error dialog ends the application.
                using (var form = new Form())
                {
                    // The exception is thrown on the UI thread during painting. Application.Run
                    // returns only because the Cancel answer to the resulting Error dialog ends
                    // the application.
                    form.Paint += (s, e) => throw new InvalidOperationException("Cancelled failure");
                    Application.Run(form);
                }
                Assert.Equal(new[] { "Error: Cancelled failure" }, shown);
                // Carriage returns are removed so the check works whatever line ending the log
                // uses.
                Assert.Contains("Cancelled failure\nUser cancel the application.", Log().Replace("\r", ""));

                // With messages off the error is only logged and the application goes on.
                FormApplication.DisplayMessages = false;
                using (var form = new Form())
                using (var timer = new System.Windows.Forms.Timer { Interval = 500 })
                {
                    form.Paint += (s, e) => throw new InvalidOperationException("Quiet failure");
                    timer.Tick += (s, e) => form.Close();
                    timer.Start();
                    Application.Run(form);
                }
                // Still a single entry, so the quiet failure added no dialog.
                Assert.Single(shown);
                Assert.Contains("Quiet failure", Log());
                Assert.DoesNotContain("Quiet failure\nUser cancel", Log().Replace("\r", ""));
            }
            finally
            {
                // Resets the static switch so that later tests show messages again.
                FormApplication.DisplayMessages = true;
                MsgBox.ShowDialog = showDialog;
            }
        }
    }
}
