/*
 * A Panel that paints all of itself during WM_PAINT with double buffering; Refresh only
 * invalidates, so the repaint waits for the next paint message.
 */
using System.Windows.Forms;

namespace melveTo
{
    public class GWPanel : Panel
    {
        public GWPanel()
            : base()
        {
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }
        public override void Refresh()
        {
            Invalidate();
        }
    }
}
