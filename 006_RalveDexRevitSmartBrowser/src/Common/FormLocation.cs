/*
 * Places a form so that it is centred on the mouse pointer, then shifts it so it stays inside the
 * working area of the screen under the cursor. Each axis is clamped against only one edge, left
 * before right and top before bottom. So a form larger than the working area ends up aligned to
 * the left or top edge.
 */
using System.Windows.Forms;
using System.Drawing;

namespace RalveDex.Revit.SmartBrowser.Common
{
    public class FormLocation
    {
        public static void SetFormLocationByMouse(Form form)
        {
            Point cursorPos = Cursor.Position;
            Point locationPoint = CalcUpperCornerFromCenterPoint(Control.MousePosition, form.Size);

            Screen screen = Screen.FromPoint(cursorPos);
            Rectangle workingArea = screen.WorkingArea;

            // Example: a 400×300 form with the mouse at (100, 500) gives a corner of (-100, 350);
            // with the working area starting at 0, it moves to x = 0.
            if(locationPoint.X < workingArea.Left)
            {
                locationPoint = new Point(workingArea.Left, locationPoint.Y);
            }
            else if((locationPoint.X + form.Width) > workingArea.Right)
            {
                locationPoint = new Point(workingArea.Right - form.Width, locationPoint.Y);
            }

            if (locationPoint.Y < workingArea.Top)
            {
                locationPoint = new Point(locationPoint.X, workingArea.Top);
            }
            else if ((locationPoint.Y + form.Height) > workingArea.Bottom)
            {
                locationPoint = new Point(locationPoint.X, workingArea.Bottom - form.Height);
            }

            form.Location = locationPoint;
        }

        public static Point CalcUpperCornerFromCenterPoint(Point center, Size size)
        {
            // Integer division rounds odd sizes down, so a 401-pixel width shifts the corner 200
            // pixels left.
            return new Point(center.X - size.Width / 2, center.Y - size.Height / 2);
        }

    }
}
