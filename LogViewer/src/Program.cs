namespace LogViewer
{
    #region Using

    using System;
    using System.Globalization;
    using System.Windows.Forms;

    using RALDATIA.WinForm;

    #endregion Using

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // Log file, trace routing and the handlers of unhandled exceptions, before any window.
            FormApplication.Initialize(CultureInfo.CurrentUICulture);

            Application.Run(new MainForm());

            Properties.Settings.Default.Save();
        }
    }
}
