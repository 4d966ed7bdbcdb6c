/*
 * Runs an action on the control's UI thread: queued via BeginInvoke when called off-thread,
 * otherwise invoked immediately.
 */
using System;
using System.Windows.Forms;

namespace RALDATIA.WinForm
{
    public static class ControlEx
    {
        public static void InvokeIfRequired(this Control control, Action worker)
        {
            if (control.InvokeRequired)
            {
                control.BeginInvoke(worker);
            }
            else
            {
                worker();
            }
        }
    }
}
