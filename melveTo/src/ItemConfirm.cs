/*
 * A confirmation panel with four parts: a top bar with a painted caption, a content control that
 * may be taller than the space between the top and bottom bars, a custom scroll bar that moves
 * that content, and a bottom bar holding Continue and one right-hand button, either Close or
 * Cancel. Button clicks are passed on as parameterless events. ScrollBarUpdate runs at
 * construction, on panel resize and on content resize. It keeps the content's top, the scroll
 * bar's visibility and its page values in step, and scroll events then place the content using
 * PageTop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace melveTo
{
    class ItemConfirm : Control
    {
        /// <summary>
        /// Picks which of the two right-hand buttons RightButton shows, since both share one
        /// position.
        /// </summary>
        public enum ERightButton : int
        {
            Close = 0,
            Cancel = 1
        }

        #region delegates

        public delegate void CloseClickHandler();

        #endregion

        /// <summary>
        /// Each event is raised only when a handler is attached and carries no arguments.
        /// </summary>
        public event CloseClickHandler OnCloseClick;
        public event CloseClickHandler OnContinueClick;
        public event CloseClickHandler OnCancelClick;


        private GWButton gButtonContinue = new GWButton();
        private GWButton gButtonClose = new GWButton();
        private GWButton gButtonCancel = new GWButton();
        private GWTopBar gTopBar = new GWTopBar();
        private GWBottomBar gBtmBar = new GWBottomBar();
        private GWConfirmControl control = new GWConfirmControl();

        private GWScroll gScrollBar = new GWScroll();

        /// <summary>
        /// A pixel unit keeps the caption size in screen pixels rather than points.
        /// </summary>
        private Font gFontTitle = new Font("Tahoma", 20f, System.Drawing.FontStyle.Regular,
            System.Drawing.GraphicsUnit.Pixel);

        private SolidBrush gBrushTitleFore = new SolidBrush(Color.FromArgb(0x4d, 0x55, 0x58));
        /// <summary>
        /// The light brush draws the shadow copy of the caption, one pixel below the dark text.
        /// </summary>
        private SolidBrush gBrushTitleBack = new SolidBrush(Color.FromArgb(0xf3, 0xf6, 0xf4));

        public ItemConfirm()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(400, 300);
            BackColor = Color.FromArgb(0xf0, 0xf1, 0xf5);

            gTopBar.Parent = this;
            gTopBar.Paint += gTopBar_Paint;

            gBtmBar.Parent = this;

            gScrollBar.Visible = true;
            gScrollBar.Parent = this;
            // The scroll bar is 13 pixels wide on the right edge and fills the gap between the
            // bars. For the 400x300 size, x is 387 and the height is 300 minus both bar heights.
            Point gScrollPos = new Point(Width - 13, gTopBar.Height);
            Size gScrollSize = new Size(13, Height - gTopBar.Height - gBtmBar.Height);
            gScrollBar.Bounds = new Rectangle(gScrollPos, gScrollSize);
            gScrollBar.OnScroll += gScrollBar_OnScroll;

            // Content starts 1 pixel high just under the top bar. Its anchors make its width
            // follow the panel, while its own height changes raise Resize, which reruns
            // ScrollBarUpdate.
            control.Bounds = new Rectangle(0, gTopBar.Height, Width, 1);
            control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            control.Resize += control_Resize;
            control.MouseWheel += control_MouseWheel;
            control.Parent = this;

            // This first sync hides the scroll bar while the content still fits.
            ScrollBarUpdate();

            gButtonContinue.Text = Lang.ButtonContinue;
            gButtonContinue.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            gButtonContinue.Size = new Size(100, 26);
            // Sits 30 pixels from the left and 12 above the bar's bottom, and its anchors keep it
            // there when the bar resizes.
            gButtonContinue.Location = new Point(30, gBtmBar.Height - gButtonContinue.Height - 12);
            gButtonContinue.Parent = gBtmBar;
            gButtonContinue.Click += gButtonContinue_Click;

            gButtonClose.Text = Lang.ButtonClose;
            gButtonClose.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            gButtonClose.Size = new Size(100, 26);
            gButtonClose.Location = new Point(gBtmBar.Width - gButtonClose.Width - 15 - 15,
                gBtmBar.Height - gButtonClose.Height - 12);
            gButtonClose.Parent = gBtmBar;
            gButtonClose.Click += gButtonClose_Click;

            gButtonCancel.Text = Lang.ButtonCancel;
            gButtonCancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            gButtonCancel.Size = new Size(100, 26);
            // Cancel takes exactly Close's spot and starts hidden. This matches the default
            // RightButton value of Close (0).
            gButtonCancel.Location = new Point(gBtmBar.Width - gButtonClose.Width - 15 - 15,
                gBtmBar.Height - gButtonClose.Height - 12);
            gButtonCancel.Visible = false;
            gButtonCancel.Parent = gBtmBar;
            gButtonCancel.Click += gButtonCancel_Click;
        }

        void gButtonContinue_Click(object sender, EventArgs e)
        {
            if (OnContinueClick != null)
                OnContinueClick();
        }

        void gButtonClose_Click(object sender, EventArgs e)
        {
            if (OnCloseClick != null)
                OnCloseClick();
        }

        void gButtonCancel_Click(object sender, EventArgs e)
        {
            if (OnCancelClick != null)
                OnCancelClick();
        }

        /// <summary>
        /// Disposes the owned child controls and GDI font and brushes before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (gButtonContinue != null)
                gButtonContinue.Dispose();
            if (gButtonClose != null)
                gButtonClose.Dispose();
            if (gButtonCancel != null)
                gButtonCancel.Dispose();
            if (gTopBar != null)
                gTopBar.Dispose();
            if (gBtmBar != null)
                gBtmBar.Dispose();
            if (gScrollBar != null)
                gScrollBar.Dispose();
            if (gFontTitle != null)
                gFontTitle.Dispose();
            if (gBrushTitleFore != null)
                gBrushTitleFore.Dispose();
            if (gBrushTitleBack != null)
                gBrushTitleBack.Dispose();

            base.Dispose(disposing);
        }

        void control_Resize(object sender, EventArgs e)
        {
            ScrollBarUpdate();
        }

        void control_MouseWheel(object sender, MouseEventArgs e)
        {
            // Each wheel notch moves 15 pixels in the direction of Delta's sign, whatever its
            // size, and only while the content overflows.
            if (gScrollBar.Visible)
                gScrollBar.Scroll(Math.Sign(e.Delta)*15);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Focusing the content when shown lets it receive the MouseWheel events handled above.
            if (Visible)
                control.Focus();
            base.OnVisibleChanged(e);
        }

        void gTopBar_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // The light copy is drawn first, one pixel lower, and the dark copy over it, giving an
            // embossed caption.
            e.Graphics.DrawString(Lang.Confirm_Caption, gFontTitle, gBrushTitleBack, 30 + 0, 10 + 1);
            e.Graphics.DrawString(Lang.Confirm_Caption, gFontTitle, gBrushTitleFore, 30 + 0, 10 + 0);
        }

        protected override void OnResize(EventArgs e)
        {
            ScrollBarUpdate();

            base.OnResize(e);
        }

        private void ScrollBarUpdate()
        {
            int gPageHeight = control.Height;
            int gScreenHeight = Height - gTopBar.Height - gBtmBar.Height;

            if (gPageHeight > gScreenHeight)
            {
                gScrollBar.Visible = true;
                gScrollBar.ScreenHeight = gScreenHeight;
                gScrollBar.PageHeight = gPageHeight;
                // If the content's bottom has risen above the bottom bar, it is pulled down to
                // meet it, but its top never goes below the top bar. Example: bars 50 high, panel
                // 300, content top -100 and height 300. The bottom is 200, so the new top is
                // min(50, -100+250-200) = -50 and PageTop becomes -100.
                if (control.Bottom < Height - gBtmBar.Height)
                {
                    control.Top = Math.Min(gTopBar.Height,
                        control.Top + Height - gBtmBar.Height - control.Bottom);
                    gScrollBar.PageTop = control.Top - gTopBar.Height;
                }
            }
            else
            {
                // When the content fits, it is pinned under the top bar and the scroll offset
                // resets.
                control.Top = gTopBar.Height;
                gScrollBar.Visible = false;
                gScrollBar.PageTop = 0;
            }
        }

        private void gScrollBar_OnScroll()
        {
            // The inverse of the PageTop calculation above: PageTop 0 shows the content from its
            // start.
            control.Top = gTopBar.Height + gScrollBar.PageTop;
        }

        private ERightButton m_RightButton;

        public ERightButton RightButton
        {
            get { return m_RightButton; }
            // Any value other than Close, including an undefined cast value, shows Cancel and
            // hides Close.
            set
            {
                m_RightButton = value;
                if (m_RightButton == ERightButton.Close)
                {
                    gButtonClose.Visible = true;
                    gButtonCancel.Visible = false;
                }
                else
                {
                    gButtonCancel.Visible = true;
                    gButtonClose.Visible = false;
                }
            }
        }
    }
}
