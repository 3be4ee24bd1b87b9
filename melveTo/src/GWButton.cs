/*
 * Draws a button with a vertical two-color gradient fill, a gray rounded outline and centered
 * text, and reverses the gradient while it is pressed. AfterResize rebuilds all size-dependent
 * state on each resize. It first sets the clipping Region from a polygon with cut corners, then
 * reuses the same GraphicsPath for the rounded outline that OnPaint fills and strokes. The mouse
 * overrides share one pressed flag, mouseDown, and repaint only when its value changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace melveTo
{
    class GWButton: Button
    {
        LinearGradientBrush gBrushBack;
        LinearGradientBrush gBrushBackDown;
        StringFormat gSFCenter;
        SolidBrush gBrushFore;

        /// <summary>
        /// Created with the field rather than in the constructor, so AfterResize can reset it
        /// whenever a resize arrives.
        /// </summary>
        GraphicsPath gPath=new GraphicsPath();
        
        public GWButton()
        {
            this.BackColor = Color.FromArgb(151, 158, 166);
            this.ForeColor = Color.FromArgb(56, 52, 49);

            this.Size = new Size(120, 25);
            this.Font = new Font("Verdana", 12, FontStyle.Regular, GraphicsUnit.Pixel);

            // ForeColor was set above while this brush was still null, and OnForeColorChanged
            // skips that case, so the brush is built here from the final color.
            gBrushFore = new SolidBrush(ForeColor);
            gSFCenter = new StringFormat();
            gSFCenter.Alignment = StringAlignment.Center;
            gSFCenter.LineAlignment = StringAlignment.Center;

            AfterResize();
        }

        protected override void Dispose(bool disposing)
        {
            if (gPath != null)
                gPath.Dispose();

            if (gBrushBack != null)
                gBrushBack.Dispose();
            if (gBrushBackDown != null)
                gBrushBackDown.Dispose();

            if (gBrushFore != null)
                gBrushFore.Dispose();

            if (gSFCenter != null)
                gSFCenter.Dispose();

            base.Dispose(disposing);
        }

        void AfterResize()
        {
            if (gBrushBack!=null)
                gBrushBack.Dispose();
            if (gBrushBackDown != null)
                gBrushBackDown.Dispose();

            // Both gradients span y=0 to y=Height, so they must be rebuilt after every resize; the
            // pressed brush uses the same two colors in reverse order.
            gBrushBack = new LinearGradientBrush(new Point(0, 0), new Point(0, Height), Color.FromArgb(255, 255, 255), Color.FromArgb(232, 236, 239));
            gBrushBackDown = new LinearGradientBrush(new Point(0, 0), new Point(0, Height), Color.FromArgb(232, 236, 239), Color.FromArgb(255, 255, 255));

            int cx = this.Width;
            int cy = this.Height;

            // At the default 120x25 size this gives (1,0), (119,0), (120,1), (120,23), (118,25),
            // (2,25), (0,23), (0,1): a rectangle with its corners cut off.
            Point[] pts= new Point[] { 
                new Point(1, 0),
                new Point(cx - 1, 0),
                new Point(cx, 1),
                new Point(cx, cy - 2),
                new Point(cx - 2, cy),
                new Point(2, cy),
                new Point(0, cy - 2),
                new Point(0, 1)
            };

            // The polygon must become the Region before the path is reset, because the same path
            // object is then reused for the outline.
            gPath.Reset();
            gPath.AddLines(pts);
            gPath.CloseFigure();
            Region = new Region(gPath);

            int r = 3;

            // With r=3 at 120x25 the arcs sit at (0,0,6,6), (113,0,6,6), (112,17,7,7) and
            // (0,17,7,7), giving the rounded outline inside the clipped region.
            gPath.Reset();
            gPath.AddArc(0,0,2*r,2*r,180,90);
            gPath.AddArc(cx - 2 * r-1, 0, 2 * r, 2 * r, 270, 90);
            gPath.AddArc(cx - 2 * r-2, cy - 2 * r-2, 2 * r+1, 2 * r+1, 0, 90);
            gPath.AddArc(0, cy - 2 * r-2, 2 * r+1, 2 * r+1, 90, 90); 
            gPath.CloseFigure();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The fill is drawn without anti-aliasing, and only the outline below is anti-aliased.
            e.Graphics.SmoothingMode = SmoothingMode.None;
            e.Graphics.Clear(BackColor);
            if (mouseDown)
                e.Graphics.FillPath(gBrushBackDown, gPath);
            else
                e.Graphics.FillPath(gBrushBack, gPath);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.DrawPath(Pens.Gray , gPath);

            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // The text box is shifted down one pixel, and gSFCenter centers the text both
            // horizontally and vertically.
            e.Graphics.DrawString(Text, Font, gBrushFore, new Rectangle(0, 1, Width, Height), gSFCenter);
        }

        protected override void OnResize(EventArgs e)
        {
            AfterResize();
            Invalidate();
            base.OnResize(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            // Reuses OnMouseMove's test, so a press only counts inside the client area with the
            // left button held.
            OnMouseMove(mevent);
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            if (mouseDown)
            {
                mouseDown = false;
                this.Invalidate();
            }
            base.OnMouseUp(mevent);
        }

        protected override void OnMouseMove(MouseEventArgs mevent)
        {
            // Dragging out while holding the button clears the flag, and dragging back in sets it
            // again.
            bool nMouseDown = (this.ClientRectangle.Contains(mevent.X, mevent.Y) &&
                (Control.MouseButtons & MouseButtons.Left) != MouseButtons.None);

            if (mouseDown != nMouseDown)
            {
                mouseDown = nMouseDown;
                Invalidate();
            }
            base.OnMouseMove(mevent);
        }

        bool mouseDown;
        protected override void OnMouseLeave(EventArgs e)
        {
            if (mouseDown)
            {
                mouseDown = false;
                Invalidate();
            }
            base.OnMouseLeave(e);
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            // The constructor sets ForeColor before this brush exists, so the null check covers
            // that first call.
            if (gBrushFore!=null)
            {
                gBrushFore.Color = ForeColor;
                Invalidate();
            }
            base.OnForeColorChanged(e);
        }
    }
}
