using System;
using System.Drawing;
using System.Windows.Forms;

namespace RALDATIA.WinForm
{
    /// <summary>
    /// Form States serializable
    /// </summary>
    [Serializable]
    public class States
    {
        /// <summary>
        /// New instance
        /// </summary>
        public States()
        {
            // Defaults give a 0x0 size, which RestoreStates replaces with the form's current size.
            Location = new Point(0, 0);
            Size = new Size(0, 0);
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// New instance using a Form
        /// </summary>
        /// <param name="form"></param>
        public States(Form form)
        {
            // A maximized or minimized form keeps its normal bounds. The location is clamped
            // using the form's current size at capture.
            var bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            Location = InsideWorkingArea(form, bounds.Location);
            Size = bounds.Size;
            WindowState = form.WindowState;
        }

        /// <summary>
        /// Form Location
        /// </summary>
        public Point Location { get; set; }

        /// <summary>
        /// Form Size
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// Form WindowState
        /// </summary>
        public FormWindowState WindowState { get; set; }

        /// <summary>
        /// Gets the location moved so that the form lies inside the screens' working area
        /// </summary>
        /// <param name="form"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public static Point InsideWorkingArea(Form form, Point location)
        {
            // Starts as 0,0,0,0, and Union does not skip empty rectangles, so the combined area
            // always includes the origin.
            Rectangle working = new Rectangle();

            // This is a single bounding box. With screens of unequal size, a point inside it may
            // lie on no screen.
            foreach (var screen in Screen.AllScreens)
                working = Rectangle.Union(working, screen.WorkingArea);

            if (location.X < working.Left)
                location.X = working.Left;

            if (location.Y < working.Top)
                location.Y = working.Top;

            // Right and bottom are clamped after left and top, so they win for a form larger than
            // the area. Width 2000 in an area 0..1920 wide with X 100 gives X -80.
            if (location.X + form.Size.Width > working.Right)
                location.X = working.Right - form.Size.Width;

            if (location.Y + form.Size.Height > working.Bottom)
                location.Y = working.Bottom - form.Size.Height;

            return location;
        }
    }
}
