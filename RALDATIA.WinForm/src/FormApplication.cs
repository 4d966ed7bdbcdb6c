using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RALDATIA.Diagnostics;

namespace RALDATIA.WinForm
{
    public static class FormApplication
    {
        private static readonly Logger _logger = Logger.GetLogger();

        /// <summary>
        ///   Enable or disable all message output to the user. In either case
        ///   errors are not suppressed, but resolved and - if messages are disabled
        ///   -  output to the Trace.WriteLine.
        /// </summary>
        public static bool DisplayMessages { get; set; } = true;

        private static bool Visible { get; set; }

        public static CultureInfo SystemCulture { get; set; }

        public static void Initialize(CultureInfo userCulture, bool visible = true)
        {
            Visible = visible;

            DebugView.Init(true);

            // GetEntryAssembly can return null when hosted from unmanaged code. The log file would
            // then be named ".xlog".
            var applicationName = Assembly.GetEntryAssembly()?.GetName().Name;

            Logger.Initialize($"{applicationName}.xlog");

            _logger.Info(applicationName + " started, have fun!");

            // The culture must be saved before it is replaced below. Otherwise SystemCulture would
            // end up holding the invariant culture.
            SystemCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Application.CurrentCulture = CultureInfo.InvariantCulture;

            // Only the UI culture follows the user. Number and date formatting stay invariant.
            Thread.CurrentThread.CurrentUICulture = userCulture;

            // catch unhandled UI threads!!!!! -->
            Application.ThreadException += OnUiUnhandledThreadException;

            // Application.SetUnhandledExceptionMode is normally called from the generated main procedure
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // Catches exceptions from non-UI threads. It fires for any object thrown, not only
            // Exception, and IsTerminating may be true.
            AppDomain.CurrentDomain.UnhandledException += OnUiUnhandledThreadException;
            // <-- catch unhandled UI threads!!!!!
        }

        #region Events

        private static void OnUiUnhandledThreadException(object sender, UnhandledExceptionEventArgs e)
        {
            var eMessage = "Unhandled UI Thread Exception";
            if (e.ExceptionObject is Exception exception)
            {
                if (e.IsTerminating)
                    _logger.Fatal(exception, eMessage);
                else
                    _logger.Error(exception, eMessage);

                eMessage = exception.Message;
            }
            else if (e.IsTerminating)
                _logger.Fatal(eMessage);
            else
            {
                _logger.Error(eMessage);
            }

            // A terminating error is never offered Cancel, because the process ends anyway. It
            // goes to the else branch and only shows the message. With messages disabled, no
            // dialog is shown.
            if (!e.IsTerminating && DisplayMessages && MsgBox.ErrorOkCancel(eMessage) == DialogResult.Cancel)
            {
                _logger.Fatal(eMessage + "\nUser cancel the application.");
                Application.Exit();
            }
            else
            {
                if (DisplayMessages && e.IsTerminating)
                    MsgBox.Error(eMessage, true);
            }
        }


        /// <summary>
        /// Handles exceptions on the Windows Forms UI thread, which CatchException routes here. If
        /// the application is not visible, it always exits without asking. If it is visible but
        /// messages are disabled, it only logs.
        /// </summary>
        private static void OnUiUnhandledThreadException(object sender, ThreadExceptionEventArgs e)
        {
            _logger.Fatal(e.Exception, "Unhandled UI Thread Exception");

            // && binds tighter than ||, so this reads as !Visible || (DisplayMessages && Cancel
            // chosen).
            if (!Visible || DisplayMessages && MsgBox.ErrorOkCancel(e.Exception.Message) == DialogResult.Cancel)
            {
                var eMessage = e.Exception.Message;
                _logger.Fatal(eMessage + "\nUser cancel the application.");
                Application.Exit();
            }
        }

        #endregion
    }
}
