/*
 * Draws a header strip: a gradient background, an optional logo image, two captions, a small close
 * "x" in the top-right corner and a row of menu items spread across the lower band. Item text
 * widths are measured first, then AfterResize derives the menu box and the gap between items, and
 * CalculateCoordinates turns those into hit rectangles; each step reads the results of the one
 * before, so they always run in that order. OnPaint walks the same layout again to draw the items.
 * A left press on an unselected item raises OnItemChange, and a press and release both inside the
 * close box raise OnCloseClick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace melveTo
{
    internal class GWMenu : Control
    {
        /// <summary>
        /// Layout constants in pixels: the menu band starts 75 px down and 20 px in from each side,
        /// each item gets 10 px of padding per side, and the close box is a 10 px square set 8 px
        /// from the top and right edges.
        /// </summary>
        int menuTop = 75, 
            menuLeft = 20,
            menuHeight,
            menuWidth,
            menuPadding = 10,
            xmargin = 8,
            xsize =10;
        /// <summary>
        /// Gap between neighbouring items, kept as a float so the spare width is shared out without
        /// rounding up front.
        /// </summary>
        float menuMargin;
        int m_SelectedItem;
        string[] m_Items = new string[] { 
            Lang.MenuSetting, 
            Lang.MenuRouting, 
            Lang.MenuRecording, 
            Lang.MenuIVR, 
            Lang.MenuCallCenter, 
            Lang.MenuStat };

        public Bitmap LogoImage;
      
        /// <summary>
        /// Measured text width of each entry in m_Items, by index, and their sum in
        /// m_ItemsFullSize.
        /// </summary>
        int[] m_ItemsSize;
        int m_ItemsFullSize;

        public delegate void CloseClickHandler();
        public delegate void ChangeItemHandler(int index);

        public event CloseClickHandler OnCloseClick;
        public event ChangeItemHandler OnItemChange;

        /// <summary>
        /// Hit rectangles for mouse presses, one per item, rebuilt whenever the size or the item
        /// list changes.
        /// </summary>
        Rectangle[] menuCoors;

        LinearGradientBrush gBrushBack,
            gBrushMenuBack;
        Font gFontLogo,
            gFontLogoSmall,
            gFontMenu;
        SolidBrush gBrushFontBack,
            gBrushFontFore,
            gBrushMenuFontBack,
            gBrushMenuFontFore,
            gBrushMenuSelect;

        StringFormat gSFCenter;

        /// <summary>
        /// xOver tracks the pointer hovering the close box for its highlight colour; xDown records
        /// that a press began inside it.
        /// </summary>
        bool xOver, xDown;

        public GWMenu()
            : base()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.TabStop = false;

            gFontLogo = new Font("Verdana", 32, FontStyle.Bold, GraphicsUnit.Pixel);
            gFontLogoSmall = new Font("Verdana", 11, FontStyle.Regular, GraphicsUnit.Pixel);
            gFontMenu = new Font("Verdana", 14, FontStyle.Regular, GraphicsUnit.Pixel);
            gBrushFontBack = new SolidBrush(Color.FromArgb(197, 206, 213));
            gBrushFontFore = new SolidBrush(Color.FromArgb(101, 111, 120));
            gBrushMenuFontBack = new SolidBrush(Color.FromArgb(99, 106, 112));
            gBrushMenuFontFore = new SolidBrush(Color.White);
            gBrushMenuSelect = new SolidBrush(Color.FromArgb(209, 216, 224));

            gSFCenter = new StringFormat();
            gSFCenter.Alignment = StringAlignment.Center;
            gSFCenter.LineAlignment = StringAlignment.Center;

            // Widths must exist before AfterResize computes the gap, and the gap before
            // CalculateCoordinates places the rectangles.
            CalculateItemsSize();
            AfterResize();
            CalculateCoordinates();
        }
        /// <summary>
        /// Releases the fonts, brushes and string format made in the constructor and in
        /// AfterResize.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (gBrushBack != null)
                gBrushBack.Dispose();

            if (gBrushMenuBack != null)
                gBrushMenuBack.Dispose();

            if (gFontLogo != null)
                gFontLogo.Dispose();
            if (gFontLogoSmall != null)
                gFontLogoSmall.Dispose();
            if (gFontMenu != null)
                gFontMenu.Dispose();

            if (gBrushFontBack != null)
                gBrushFontBack.Dispose();

            if (gBrushFontFore != null)
                gBrushFontFore.Dispose();

            if (gBrushMenuFontBack != null)
                gBrushMenuFontBack.Dispose();

            if (gBrushMenuFontFore != null)
                gBrushMenuFontFore.Dispose();

            if (gBrushMenuSelect != null)
                gBrushMenuSelect.Dispose();

            if (gSFCenter != null)
                gSFCenter.Dispose();

            base.Dispose(disposing);
        }
        private void CalculateItemsSize()
        {
            // A 1x1 bitmap supplies a Graphics for measuring without needing the control's own
            // handle; the same ClearType hint as OnPaint keeps measured widths matching drawn
            // ones.
            Bitmap tmpBitmap = new Bitmap(1, 1);
            Graphics tmpGraph = Graphics.FromImage(tmpBitmap);
            tmpGraph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            int f = 0;
            if (m_ItemsSize == null || m_ItemsSize.Length != m_Items.Length)
            {
                m_ItemsSize = new int[m_Items.Length];
            }
            for (int i = 0; i < m_Items.Length; i++)
            {
                SizeF size = tmpGraph.MeasureString(m_Items[i], gFontMenu);
                // Rounds up and keeps every width at least 1 px, so even an empty label still gets
                // a slot.
                m_ItemsSize[i] = Math.Max(1, (int)Math.Ceiling(size.Width));
                f += m_ItemsSize[i];
            }
            m_ItemsFullSize = f;
            tmpGraph.Dispose();
            tmpBitmap.Dispose();
        }

        private void AfterResize()
        {
            // With no size yet the layout is left alone and the gradient brushes stay null, which
            // is why OnPaint checks them before use.
            if (Width == 0 || Height == 0)
                return;

            menuHeight = Height - menuTop;
            menuWidth = Width - 2 * menuLeft;
            // Spare width is split over the gaps between items. Example: Width 640 gives menuWidth
            // 600; six items whose text totals 400 px plus 6 x 20 padding leave 80 px, and 80 / 5
            // = 16 px per gap. Wider text makes the value negative and the items overlap. With one
            // item the divisor is zero, but the result is only added after the last item, so no
            // rectangle uses it.
            menuMargin = (float)(menuWidth - (m_ItemsFullSize + m_Items.Length * 2 * menuPadding)) / (m_Items.Length - 1);
            if (gBrushBack != null)
                gBrushBack.Dispose();
            if (gBrushMenuBack != null)
                gBrushMenuBack.Dispose();
            gBrushBack = new LinearGradientBrush(new PointF(0, 0), new PointF(0, Height),
                Color.FromArgb(176, 183, 191), Color.FromArgb(151, 158, 166));
            gBrushMenuBack = new LinearGradientBrush(new PointF(0, menuTop - 1), new PointF(0, menuTop + menuHeight),
                Color.FromArgb(171, 178, 186), Color.FromArgb(165, 172, 180));

        }

        private void CalculateCoordinates()
        {
            if (menuCoors == null || menuCoors.Length != m_Items.Length)
            {
                menuCoors = new Rectangle[m_Items.Length];
            }

            float i = menuLeft;
            for (int k = 0; k < m_Items.Length; k++)
            {
                int currentSize = m_ItemsSize[k] + 2 * menuPadding;
                // The float position is truncated per item, so gaps can differ by one pixel while
                // the total width stays put.
                menuCoors[k] = new Rectangle((int)i, menuTop, currentSize, menuHeight);
                i += currentSize + menuMargin;
            }
        }
        public string[] Items
        {
            get { return m_Items; }
            set
            {
                if (m_Items != value)
                {
                    // A null or empty list is ignored and the old items stay; the same array
                    // reference is also skipped.
                    if (value != null && value.Length > 0)
                    {
                        m_Items = value;
                        CalculateItemsSize();
                        AfterResize();
                        CalculateCoordinates();
                        this.Invalidate();
                    }
                }
            }
        }

        public int SelectedItem
        {
            get { return m_SelectedItem; }
            set
            {
                // No range check: a value outside the item indexes simply leaves no item
                // highlighted. Setting it here does not raise OnItemChange.
                m_SelectedItem = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            if (gBrushBack != null)
                e.Graphics.FillRectangle(gBrushBack, ClientRectangle);

            if (LogoImage != null)
                e.Graphics.DrawImage(LogoImage, 20, 28, LogoImage.Width, LogoImage.Height);

            //x
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Pen p = new Pen(xOver ? Color.White : Color.Gainsboro, 2);
            // The close box sits at x = Width - 18, y = 8; the two diagonals run 9 px each way.
            // The mouse handlers rebuild the same rectangle, so all three places must change
            // together.
            int x1 = Width - xsize - xmargin, x2 = xmargin;
            e.Graphics.DrawLine(p, x1, x2, x1 + xsize - 1, x2 + xsize - 1);
            e.Graphics.DrawLine(p, x1 + xsize - 1, x2, x1, x2 + xsize - 1);
            p.Dispose();
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;


            //logo
           
            e.Graphics.DrawString(Lang.MainCaption, gFontLogo, gBrushFontBack, 45f, 20);
            // Each caption is drawn twice, one pixel apart, in a light and a dark colour to give a
            // raised look.
            e.Graphics.DrawString(Lang.MainCaption, gFontLogo, gBrushFontFore, 45f, 19);
            e.Graphics.DrawString(Lang.LocalCaption, gFontLogoSmall, gBrushFontBack, 50f, 53);
            e.Graphics.DrawString(Lang.LocalCaption, gFontLogoSmall, gBrushFontFore, 50f, 52f);

            //menu
            if (gBrushMenuBack != null)
            {
                e.Graphics.FillRectangle(gBrushMenuBack, menuLeft, menuTop, menuWidth, menuHeight);
            }
            // Repeats the positioning loop of CalculateCoordinates instead of reading menuCoors,
            // so both must keep the same formula.
            float i = menuLeft;
            for (int k = 0; k < m_Items.Length; k++)
            {
                int currentSize = m_ItemsSize[k] + 2 * menuPadding;
                // The selected item swaps the drawing order: white below and dark on top, where
                // other items put white on top one pixel lower.
                if (k == m_SelectedItem)
                {
                    e.Graphics.FillRectangle(gBrushMenuSelect, new Rectangle((int)i, menuTop, currentSize, menuHeight));
                    e.Graphics.DrawString(m_Items[k], gFontMenu, gBrushMenuFontFore, new Rectangle((int)i, menuTop + 1, currentSize, menuHeight), gSFCenter);
                    e.Graphics.DrawString(m_Items[k], gFontMenu, gBrushMenuFontBack, new Rectangle((int)i, menuTop, currentSize, menuHeight), gSFCenter);
                }
                else
                {
                    e.Graphics.DrawString(m_Items[k], gFontMenu, gBrushMenuFontBack, new Rectangle((int)i, menuTop, currentSize, menuHeight), gSFCenter);
                    e.Graphics.DrawString(m_Items[k], gFontMenu, gBrushMenuFontFore, new Rectangle((int)i, menuTop + 1, currentSize, menuHeight), gSFCenter);
                }
                i += currentSize + menuMargin;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            AfterResize();
            CalculateCoordinates();
            Invalidate();
            base.OnResize(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Reads the control's current button state rather than e.Button, and acts only while
            // the left button is down.
            if (menuCoors != null && (MouseButtons & MouseButtons.Left) != 0)
            {
                int x1 = Width - xsize - xmargin, x2 = xmargin;
                // A press in the close box only arms xDown; the event fires on release.
                if ((new Rectangle(x1, x2, xsize, xsize)).Contains(new Point(e.X, e.Y)))
                {
                    xDown = true;
                    return;
                }
                for (int i = 0; i < menuCoors.Length; i++)
                {
                    if (menuCoors[i].Contains(new Point(e.X, e.Y)))
                    {
                        // A new selection repaints, raises OnItemChange and returns without
                        // calling the base handler; a press on the already selected item breaks
                        // out and reaches base.OnMouseDown like any other press.
                        if (SelectedItem != i)
                        {
                            SelectedItem = i;
                            this.Invalidate();
                            if (OnItemChange != null)
                                OnItemChange(i);
                            return;
                        } break;
                    }
                }
            }

            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            int x1 = Width - xsize - xmargin, x2 = xmargin;
            // The close event needs both the press and the release inside the box; xDown is
            // cleared on every release so a later stray release does nothing.
            if (xDown)
            {
                if ((new Rectangle(x1, x2, xsize, xsize)).Contains(new Point(e.X, e.Y)))
                {
                    if (OnCloseClick != null)
                        OnCloseClick();
                }
            }
            xDown = false;
     
            base.OnMouseUp(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            int x1 = Width - xsize - xmargin, x2 = xmargin;
            if ((new Rectangle(x1, x2, xsize, xsize)).Contains(new Point(e.X, e.Y)))
            {
                // Repaints only when the hover state changes, not on every move.
                if (!xOver)
                {
                    xOver = true;
                    this.Invalidate();
                }
              
            }
            else
            {
                if (xOver)
                {
                    xOver = false;
                    this.Invalidate();
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control clears the hover highlight, since no further move arrives to do
            // it.
            if (xOver)
            {
                xOver = false;
                this.Invalidate();
            }
            base.OnMouseLeave(e);
        }
    }
}
