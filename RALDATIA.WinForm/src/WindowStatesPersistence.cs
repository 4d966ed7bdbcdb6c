/*
 * Converts a form's bounds and window state to a string through SerializeEx, and applies such a
 * string back to a form. Minimized is stored and restored as Normal. RestoreStates clamps the
 * location into the combined working area and shows the form again even when parsing fails.
 */
using System;
using System.Windows.Forms;
using RALDATIA.Common;

namespace RALDATIA.WinForm
{
    public static class WindowStatesPersistence
    {
        public static String GetStates(Form form)
        {
            var state = new States(form);

            if (state.WindowState == FormWindowState.Minimized)
                state.WindowState = FormWindowState.Normal;

            return SerializeEx<States>.Serialize(state);
        }

        public static void RestoreStates(String states, Form form)
        {
            try
            {
                form.Hide();

                var state = SerializeEx<States>.Deserialize(states);

                if (state.WindowState == FormWindowState.Minimized)
                    state.WindowState = FormWindowState.Normal;

                form.WindowState = state.WindowState;

                // Fixed-border forms keep their current size, and a stored height under 30, such
                // as the 0x0 of a default States, is also ignored.
                if (form.FormBorderStyle == FormBorderStyle.FixedDialog ||
                    form.FormBorderStyle == FormBorderStyle.Fixed3D ||
                    form.FormBorderStyle == FormBorderStyle.FixedSingle ||
                    form.FormBorderStyle == FormBorderStyle.FixedToolWindow ||
                    state.Size.Height < 30)
                    state.Size = form.Size;

                form.Size = state.Size;

                state.Location = States.InsideWorkingArea(form, state.Location);

                form.Location = state.Location;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                form.Show();
            }
        }
    }
}
