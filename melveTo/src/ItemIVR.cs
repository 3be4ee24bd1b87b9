/*
 * Lays out a page with a top bar that carries a title, a scrolling GWIVRControl in the middle, and
 * a bottom bar with a close button that raises OnCloseClick. The content control's height is set
 * by its own text, so each change to that height or to this control's size goes through
 * ScrollBarUpdate. ScrollBarUpdate decides whether the scrollbar is shown. The content sits at the
 * top bar's height plus the scrollbar's PageTop. PageTop is zero or negative, and it moves the
 * content upward.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace melveTo
{
	internal class ItemIVR : Control
	{
		private GWButton gButtonClose = new GWButton();
		public delegate void CloseClickHandler();
		public event CloseClickHandler OnCloseClick;

		private GWTopBar gTopBar = new GWTopBar();
		private GWBottomBar gBtmBar = new GWBottomBar();
		private GWScroll gScrollBar = new GWScroll();
		/// <summary>
		/// The content height comes from its text, not from this control's height.
		/// </summary>
		private GWIVRControl control = new GWIVRControl();

		private Font gFontTitle = new Font("Tahoma", 20, FontStyle.Regular, GraphicsUnit.Pixel);
		private SolidBrush gBrushTitleFore = new SolidBrush(Color.FromArgb(77,85,88));
		private SolidBrush gBrushTitleBack = new SolidBrush(Color.FromArgb(243,246,244));

		public ItemIVR()
		{
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.Size = new Size(400, 300);
			this.BackColor = Color.FromArgb(240, 241, 245);

			gTopBar.Parent = this;
			gTopBar.Paint+=new PaintEventHandler(gTopBar_Paint);
			gBtmBar.Parent = this;
			gScrollBar.Visible = true;
			gScrollBar.Parent = this;
			// A 13-pixel strip on the right edge that fills the space between the two bars.
			gScrollBar.Bounds = new Rectangle(new Point(this.Width-13,gTopBar.Height),new Size(13,this.Height-gTopBar.Height-gBtmBar.Height));

			gScrollBar.OnScroll+=new GWScroll.ScrollHandler(gScrollBar_OnScroll);

			// The starting height of 1 is replaced as soon as the width is set, because
			// GWRoutingControl sizes itself to its label. The Resize handler is attached after
			// this line, so ScrollBarUpdate is called directly below.
			control.Bounds = new Rectangle(0,gTopBar.Height,this.Width,1);
			// The control is not anchored at the bottom, so its height stays set by its content
			// while its width follows this control.
			control.Anchor = AnchorStyles.Left|AnchorStyles.Right|AnchorStyles.Top;
			control.Resize+=new EventHandler(control_Resize);
			control.MouseWheel+=new MouseEventHandler(control_MouseWheel);
			control.Parent = this;
			ScrollBarUpdate();

			gButtonClose.Text = Lang.ButtonClose;
			gButtonClose.Anchor = AnchorStyles.Bottom|AnchorStyles.Right;
			gButtonClose.Size = new Size(100,26);
			// Puts the button 30 pixels in from the right edge of the bottom bar and 12 pixels up
			// from its bottom.
			gButtonClose.Location = new Point(gBtmBar.Width-gButtonClose.Width-15-15,gBtmBar.Height-gButtonClose.Height-12);
			gButtonClose.Parent = gBtmBar;
			gButtonClose.Click+=new EventHandler(gButtonClose_Click);
			
		}

		private void gButtonClose_Click(object sender, EventArgs e)
		{
			if (OnCloseClick != null)
			{
				OnCloseClick();
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (gButtonClose != null) { gButtonClose.Dispose(); }
			if (gTopBar != null) { gTopBar.Dispose(); }
			if (gBtmBar != null) { gBtmBar.Dispose(); }
			if (gScrollBar != null) { gScrollBar.Dispose(); }
			if (gFontTitle != null) { gFontTitle.Dispose(); }
			if (gBrushTitleFore != null) { gBrushTitleFore.Dispose(); }
			if (gBrushTitleBack != null) { gBrushTitleBack.Dispose(); }

			base.Dispose (disposing);
		}

		private void control_Resize(object sender, EventArgs e)
		{
			ScrollBarUpdate();
		}

		private void control_MouseWheel(object sender, MouseEventArgs e)
		{
			if (gScrollBar.Visible)
			{
				// Each wheel event scrolls by a fixed step of 15 in the direction of the wheel
				// delta, however large the delta is.
				gScrollBar.Scroll(15*Math.Sign(e.Delta));
			}
		}
	
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (this.Visible)
			{
				// Focuses the content control each time the page is shown, which is what feeds
				// control_MouseWheel.
				control.Focus();
			}

			base.OnVisibleChanged (e);
		}

		private void gTopBar_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			// The title is drawn once in the light colour one pixel lower, then again in the dark
			// colour on top, which gives an embossed look.
			e.Graphics.DrawString(Lang.MenuIVRFull, gFontTitle, gBrushTitleBack, 30, 11);
			e.Graphics.DrawString(Lang.MenuIVRFull, gFontTitle, gBrushTitleFore, 30,  10);
		}

		protected override void OnResize(EventArgs e)
		{
			ScrollBarUpdate();
			base.OnResize (e);
		}

		private void ScrollBarUpdate()
		{
			int h = control.Height;
			// h1 is the visible height between the two bars, and h is the full height of the
			// content.
			int h1 = this.Height-gTopBar.Height-gBtmBar.Height;
			if (h>h1) 
			{
				gScrollBar.Visible = true;
				gScrollBar.ScreenHeight = h1;
				gScrollBar.PageHeight = h;
				// The content is taller than the visible area but leaves a gap above the bottom
				// bar, for example after this control was made taller. The content is moved down
				// by the size of the gap but never below the top bar. With Height 300, a bottom
				// bar of 50, Bottom at 230, Top at -100 and a top bar of 40, the result is Top =
				// min(40, -80) = -80 and PageTop = -120.
				if (control.Bottom < this.Height-gBtmBar.Height)
				{
					control.Top = Math.Min(gTopBar.Height, control.Top + this.Height-gBtmBar.Height-control.Bottom);
					gScrollBar.PageTop = control.Top - gTopBar.Height;
				}
			} 
			else 
			{
				// Everything fits, so the content is pinned under the top bar and the scroll
				// offset is cleared.
				control.Top = gTopBar.Height;
				gScrollBar.Visible = false;
				gScrollBar.PageTop = 0;
			}
		}

		private void gScrollBar_OnScroll()
		{
			control.Top = gTopBar.Height + gScrollBar.PageTop;
		}
	}
}
