/*
 * Wraps MessageBox display behind a family of overloads that choose caption, buttons and icon, and
 * sends every dialog through ThreadMessageBox. ThreadMessageBox fills in a missing owner with a
 * top-level open form whose type name contains MainForm. It then either hands off to NoWait, which
 * shows the box from a BackgroundWorker thread and returns at once, or shows it synchronously,
 * moving onto the owner's thread when needed. Each display goes through the replaceable ShowDialog
 * delegate while a CenterWindow built from the owner handle and timeout is alive. The captions are
 * shared static defaults, and most overloads raise MessageDisplayed before showing anything.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using RALDATIA.WINAPI;

namespace RALDATIA.WinForm
{
    /// <summary>
    /// Provides a helper method to show a Message Box dialog, which can be centered inside it's owner.
    /// </summary>
    public static class MsgBox
    {
        #region Members

        /// <summary>
        /// Constant for a Null reference to use as owner
        /// </summary>
        private const IWin32Window NULL = null;
        /// <summary>
        /// Matches the parameter list of the MessageBox.Show overload that takes owner, text,
        /// caption, buttons, icon and default button, so that method can be assigned directly in
        /// the static constructor.
        /// </summary>
        public delegate DialogResult ShowEventHandler(IWin32Window owner, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);

        /// <summary>
        /// Every dialog shown by ThreadMessageBox goes through this delegate, so assigning another
        /// method with the same signature reroutes all displays. It is read at call time, so a
        /// change applies from the next dialog on.
        /// </summary>
        public static ShowEventHandler ShowDialog { get; set; }

        /// <summary>
        /// A public static delegate field rather than an event, so any code can overwrite or clear
        /// it. It is invoked with a null sender and empty arguments just before a dialog is shown,
        /// and the null-conditional calls make a handler optional.
        /// </summary>
        public static EventHandler MessageDisplayed;

        /// <summary>
        /// Sets the default English captions and routes displays to the standard MessageBox.Show;
        /// it runs once before the first use of any member.
        /// </summary>
        static MsgBox()
        {
            CaptionMessage = "Message";
            CaptionError = "Error";
            CaptionInfo = "Information";
            CaptionWarning = "Warning";
            CaptionConfirmation = "Confirmation";
            ShowDialog = MessageBox.Show;
        }
        #endregion

        #region Method

        /// <summary>
        /// Displays a message centered in the owner window.
        /// </summary>
        internal static DialogResult ThreadMessageBox(IWin32Window owner, bool wait, uint timeout, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            // Turns the two-character sequence backslash followed by n into a real line break; for
            // example, text holding the characters a, \, n, b shows as two lines, a and b. A null
            // text throws NullReferenceException here, before any dialog.
            text = text.Replace("\\n", "\n");
            // With no owner given, the first open form that has no parent control and whose type
            // name contains MainForm (e.g. MainForm or MyMainFormView) becomes the owner; if none
            // matches, owner stays null.
            if (owner == null && Application.OpenForms.Count > 0)
            {
                foreach (Form form in Application.OpenForms)
                {
                    if ((form.Parent == null) && (form.GetType().Name.Contains("MainForm")))
                    {
                        owner = form;
                        break;
                    }
                }
            }

            // Non-waiting calls return DialogResult.None immediately and the box appears later
            // from a background thread, so these paths never tell the caller which button was
            // pressed.
            if (!wait)
            {
                NoWait noWait = new NoWait();
                noWait.Show(owner, timeout, text, caption, buttons, icon, defaultButton);
                return DialogResult.None;
            }

            Control control;

            // The owner may be any IWin32Window; when it is not itself a Control, FromHandle looks
            // up a Windows Forms control by its handle and yields null for windows that are not
            // managed controls.
            control = owner as Control;

            if (control == null && owner != null)
                control = Control.FromHandle(owner.Handle);

            // When the owner control belongs to another thread, Invoke runs the display on that
            // thread and blocks the calling thread until the dialog closes, then hands back its
            // result.
            if (control != null && control.InvokeRequired)
                return (DialogResult)control.Invoke(new Func<DialogResult>(() =>
                {
                    // owner is non-null in this branch, because control can only be non-null when
                    // owner is; the CenterWindow is created on the owner's thread, inside the
                    // Invoke.
                    CenterWindow center = new CenterWindow(owner.Handle, timeout);
                    var result = ShowDialog(owner, text, caption, buttons, icon, defaultButton);
                    center.Dispose();
                    return result;
                }));

            // Reached on the owner's own thread, when no control resolves, or when there is no
            // owner at all; a null owner passes a zero handle.
            CenterWindow center = new CenterWindow(owner?.Handle ?? IntPtr.Zero, timeout);

            DialogResult dialogResult = ShowDialog(owner, text, caption, buttons, icon, defaultButton);

            // Disposed only after ShowDialog returns, that is after the modal dialog closes, so
            // the CenterWindow lives for the whole display.
            center.Dispose();

            return dialogResult;
        }
        #endregion

        #region Captions
        /// <summary>
        /// Default captions used by the overloads that take no caption; they are static and shared
        /// by all callers, so a change applies application-wide.
        /// </summary>
        public static String CaptionMessage { get; set; }
        public static String CaptionError { get; set; }
        public static String CaptionInfo { get; set; }
        public static String CaptionWarning { get; set; }
        public static String CaptionConfirmation { get; set; }

        /// <summary>
        /// Setting assigns one value to all five captions, while reading returns only
        /// CaptionMessage, even if the other captions were changed separately afterwards.
        /// </summary>
        public static String Captions
        {
            set
            {
                CaptionMessage = CaptionError = CaptionInfo = CaptionWarning = CaptionConfirmation = value;
            }
            get { return CaptionMessage; }
        }

        /// <summary>
        /// Appends the id to the caption; with the default captions, GetMessageCaption(42) returns
        /// "Message: 42", and GetErrorCaption(42) returns "Error: 42".
        /// </summary>
        public static String GetMessageCaption(int messageId)
        {
            return CaptionMessage + ": " + messageId;
        }

        public static String GetErrorCaption(int messageId)
        {
            return CaptionError + ": " + messageId;
        }

        public static String GetInfoCaption(int messageId)
        {
            return CaptionInfo + ": " + messageId;
        }
        public static String GetWarningCaption(int messageId)
        {
            return CaptionWarning + ": " + messageId;
        }
        public static String GetConfirmationCaption(int messageId)
        {
            return CaptionConfirmation + ": " + messageId;
        }
        #endregion

        #region Show
        /// <summary>
        /// The Show overloads all end in an OK box with the Asterisk icon. Without a caption they
        /// use CaptionMessage, and a null owner lets ThreadMessageBox search for a main form.
        /// </summary>
        public static void Show(String message, bool wait = true)
        {
            Show(NULL, message, wait);
        }

        public static void Show(String message, String caption, bool wait = true)
        {
            Show(NULL, message, caption, wait);
        }

        public static void Show(IWin32Window owner, String message, bool wait = true)
        {
            Show(owner, message, CaptionMessage, wait);
        }

        /// <summary>
        /// Void overloads discard the DialogResult, since a box with only an OK button offers no
        /// choice; the untimed variants pass a timeout of 0.
        /// </summary>
        public static void Show(IWin32Window owner, String message, String caption, bool wait = true)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            ThreadMessageBox(owner, wait, 0, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Timed variants pass the timeout to ThreadMessageBox, where it reaches the CenterWindow
        /// and, on non-waiting calls, the fields copied into NoWait.
        /// </summary>
        public static void Show(IWin32Window owner, String message, String caption, uint timeout, bool wait = true)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            ThreadMessageBox(owner, wait, timeout, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        /// <summary>
        /// Unlike the untimed overloads, the timed ones without a caption use CaptionInfo rather
        /// than CaptionMessage. This overload also wraps the call in its own CenterWindow created
        /// with a zero handle.
        /// </summary>
        public static void Show(String message, uint timeout, bool wait = true)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            CenterWindow center = new CenterWindow(IntPtr.Zero, timeout);
            ThreadMessageBox(null, wait, timeout, message, CaptionInfo, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            center.Dispose();
        }
        public static void Show(IWin32Window owner, String message, uint timeout, bool wait = true)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            ThreadMessageBox(owner, wait, timeout, message, CaptionInfo, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        #endregion

        #region Error
        /// <summary>
        /// The exception overloads show only ex.Message, not the exception type or stack trace; a
        /// null exception throws NullReferenceException before any dialog.
        /// </summary>
        public static void Error(Exception ex, bool wait = true)
        {
            Error(NULL, ex.Message, wait);
        }

        public static void Error(Exception ex, string caption, bool wait = true)
        {
            Error(NULL, ex.Message, caption, wait);
        }

        public static void Error(IWin32Window owner, Exception ex, bool wait = true)
        {
            Error(owner, ex.Message, CaptionError, wait);
        }

        public static void Error(IWin32Window owner, Exception ex, string caption, bool wait = true)
        {
            Error(owner, ex.Message, caption, wait);
        }

        public static void Error(string message, bool wait = true)
        {
            Error(NULL, message, wait);
        }

        public static void Error(string message, string caption, bool wait = true)
        {
            Error(NULL, message, caption, wait);
        }

        public static void Error(IWin32Window owner, string message, bool wait = true)
        {
            Error(owner, message, CaptionError, wait);
        }

        /// <summary>
        /// All Error paths meet here with an OK button, the Hand icon and timeout 0; wait is passed
        /// through, so a non-waiting error returns before the user has seen it.
        /// </summary>
        public static void Error(IWin32Window owner, string message, string caption, bool wait = true)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            ThreadMessageBox(owner, wait, 0, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// The OkCancel variants always wait, because the returned OK or Cancel result is the point
        /// of the call; their default caption is CaptionError.
        /// </summary>
        public static DialogResult ErrorOkCancel(String message)
        {
            return ErrorOkCancel(NULL, message);
        }

        public static DialogResult ErrorOkCancel(String message, String caption)
        {
            return ErrorOkCancel(NULL, message, caption);
        }

        public static DialogResult ErrorOkCancel(IWin32Window owner, String message)
        {
            return ErrorOkCancel(owner, message, CaptionError);
        }

        public static DialogResult ErrorOkCancel(IWin32Window owner, String message, String caption)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            return ThreadMessageBox(owner, true, 0, message, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Hand);
        }

        #endregion

        #region Warning
        /// <summary>
        /// The Warning overloads mirror Error, with the Exclamation icon and CaptionWarning as the
        /// default caption.
        /// </summary>
        public static void Warning(String message, bool wait = true)
        {
            Warning(NULL, message, wait);
        }

        public static void Warning(String message, String caption, bool wait = true)
        {
            Warning(NULL, message, caption, wait);
        }

        public static void Warning(IWin32Window owner, String message, bool wait = true)
        {
            Warning(owner, message, CaptionWarning, wait);
        }

        public static void Warning(IWin32Window owner, String message, String caption, bool wait = true)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            ThreadMessageBox(owner, wait, 0, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static DialogResult WarningOkCancel(String message)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            return WarningOkCancel(NULL, message, CaptionWarning);
        }

        public static DialogResult WarningOkCancel(String message, String caption)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            return WarningOkCancel(NULL, message, caption);
        }

        public static DialogResult WarningOkCancel(IWin32Window owner, String message, String caption)
        {
            return ThreadMessageBox(owner, true, 0, message, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
        }

        #endregion

        #region Confirmation

        /// <summary>
        /// The confirmation overloads always wait and return the pressed button, e.g.
        /// DialogResult.Yes or DialogResult.No for YesNo; they share the Question icon and
        /// CaptionConfirmation as default caption. defaultButton selects which button starts
        /// focused, with Button1 being the first.
        /// </summary>
        public static DialogResult YesNo(String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return YesNo(NULL, message, defaultButton);
        }

        public static DialogResult YesNo(String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return YesNo(NULL, message, caption, defaultButton);
        }

        public static DialogResult YesNo(IWin32Window owner, String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return YesNo(owner, message, CaptionConfirmation, defaultButton);
        }

        public static DialogResult YesNo(IWin32Window owner, String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            return ThreadMessageBox(owner, true, 0, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, defaultButton);
        }

        /// <summary>
        /// RetryCancel returns DialogResult.Retry or DialogResult.Cancel; the caller decides
        /// whether to repeat the failed step.
        /// </summary>
        public static DialogResult RetryCancel(String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return RetryCancel(NULL, message, defaultButton);
        }

        public static DialogResult RetryCancel(String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return RetryCancel(NULL, message, caption, defaultButton);
        }

        public static DialogResult RetryCancel(IWin32Window owner, String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return RetryCancel(owner, message, CaptionConfirmation, defaultButton);
        }

        public static DialogResult RetryCancel(IWin32Window owner, String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            return ThreadMessageBox(owner, true, 0, message, caption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Question, defaultButton);
        }

        /// <summary>
        /// A box with a Cancel button also reports Cancel when the user closes it, so callers
        /// should treat Cancel separately from No.
        /// </summary>
        public static DialogResult YesNoCancel(String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return YesNoCancel(NULL, message, defaultButton);
        }

        public static DialogResult YesNoCancel(String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return YesNoCancel(NULL, message, caption, defaultButton);
        }

        public static DialogResult YesNoCancel(IWin32Window owner, String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return YesNoCancel(owner, message, CaptionConfirmation, defaultButton);
        }

        public static DialogResult YesNoCancel(IWin32Window owner, String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            return ThreadMessageBox(owner, true, 0, message, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, defaultButton);
        }

        public static DialogResult AbortRetryIgnore(String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return AbortRetryIgnore(NULL, message, defaultButton);
        }

        public static DialogResult AbortRetryIgnore(String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return AbortRetryIgnore(NULL, message, caption, defaultButton);
        }

        public static DialogResult AbortRetryIgnore(IWin32Window owner, String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return AbortRetryIgnore(owner, message, CaptionConfirmation, defaultButton);
        }

        public static DialogResult AbortRetryIgnore(IWin32Window owner, String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            return ThreadMessageBox(owner, true, 0, message, caption, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question, defaultButton);
        }
        #endregion

        #region Info

        /// <summary>
        /// InfoOk shows the same OK and Asterisk box as Show but always waits, and its default
        /// caption is CaptionInfo.
        /// </summary>
        public static void InfoOk(String message)
        {
            InfoOk(NULL, message);
        }

        public static void InfoOk(String message, String caption)
        {
            InfoOk(NULL, message, caption);
        }

        public static void InfoOk(IWin32Window owner, String message)
        {
            InfoOk(owner, message, CaptionInfo);
        }

        public static void InfoOk(IWin32Window owner, String message, String caption)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            ThreadMessageBox(owner, true, 0, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// InfoOkCancel waits and returns OK or Cancel, with CaptionInfo as default caption.
        /// </summary>
        public static DialogResult InfoOkCancel(String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return InfoOkCancel(NULL, message, defaultButton);
        }

        /// <summary>
        /// Passes null as the owner directly, so it behaves like the NULL-owner overloads and falls
        /// back to the main-form search.
        /// </summary>
        public static DialogResult InfoOkCancel(String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            return ThreadMessageBox(null, true, 0, message, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, defaultButton);
        }

        public static DialogResult InfoOkCancel(IWin32Window owner, String message, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return InfoOkCancel(owner, message, CaptionInfo, defaultButton);
        }

        public static DialogResult InfoOkCancel(IWin32Window owner, String message, String caption, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            MessageDisplayed?.Invoke(null, EventArgs.Empty);
            return ThreadMessageBox(owner, true, 0, message, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, defaultButton);
        }

        /// <summary>
        /// Carries the arguments of one non-waiting display into a BackgroundWorker, because DoWork
        /// receives no call arguments. ThreadMessageBox creates a new instance per display, so the
        /// fields are not shared between dialogs.
        /// </summary>
        internal class NoWait
        {
            MessageBoxButtons _buttons;
            String _caption;
            MessageBoxDefaultButton _defaultButton;
            MessageBoxIcon _icon;
            IWin32Window _owner;
            string _text;
            uint _timeout;

            public void Show(IWin32Window owner, uint timeout, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
            {
                _owner = owner;
                _timeout = timeout;
                _text = text;
                _caption = caption;
                _buttons = buttons;
                _icon = icon;
                _defaultButton = defaultButton;
                // DoWork runs on a thread-pool thread, so Show returns right after RunWorkerAsync
                // without waiting for the dialog.
                var worker = new BackgroundWorker();
                worker.DoWork += WorkerOnDoWork;
                worker.RunWorkerAsync();
            }

            void WorkerOnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
            {
                MessageDisplayed?.Invoke(null, EventArgs.Empty);
                // Calls back into ThreadMessageBox with wait set to true, so the box blocks only
                // this worker thread. If the owner is a control on the UI thread, InvokeRequired
                // is true and the display is moved there through Invoke.
                ThreadMessageBox(_owner, true, _timeout, _text, _caption, _buttons, _icon, _defaultButton);
            }
        }
        #endregion
    }
}
