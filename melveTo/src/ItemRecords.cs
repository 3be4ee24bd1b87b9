/*
 * Lays out a fixed panel with three parts: a title bar showing the title text, a page control in
 * the middle that moves vertically under a custom scroll bar, and a bottom bar holding a Close
 * button that raises OnCloseClick. ScrollBarUpdate runs whenever the panel or the page resizes. It
 * decides whether the scroll bar is shown and keeps the page's Top in step with the scroll bar's
 * PageTop. Scrolling then moves the page by setting its Top from PageTop.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace melveTo
{
	internal class ItemRecords : Control
	{
		GWButton gButtonClose = new GWButton();
		GWTopBar gTopBar = new GWTopBar();
		GWBottomBar gBtmBar = new GWBottomBar();
		GWScroll gScrollBar = new GWScroll();
		Control control;
		string title;

		Font gFontTitle = new Font("Tahoma", 20, FontStyle.Regular, GraphicsUnit.Pixel);
		SolidBrush gBrushTitleFore = new SolidBrush(Color.FromArgb(77, 85, 88));
		SolidBrush gBrushTitleBack = new SolidBrush(Color.FromArgb(243, 246, 244));

		public ItemRecords() : this(Lang.MenuRecordingFull, new GWRecordControl())
		{
		}

		/// <summary>
		/// The same panel with another title and page.
		/// </summary>
		public ItemRecords(string title, Control page)
		{
			this.title = title;
			control = page;
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			Size = new Size(400,  300);
			BackColor = Color.FromArgb(240, 241, 245);

			gTopBar.Parent = this;
			gTopBar.Paint += new PaintEventHandler(gTopBar_Paint);

			gBtmBar.Parent = this;

			gScrollBar.Visible = true;
			gScrollBar.Parent = this;
			// The scroll bar is 13 pixels wide on the right edge and fills the height between the
			// two bars.
			Point pos0 = new Point(Width - 13, gTopBar.Height);
			Size sz0 = new Size(13, Height - gTopBar.Height - gBtmBar.Height);
			gScrollBar.Bounds = new Rectangle(pos0, sz0);
			gScrollBar.OnScroll += new GWScroll.ScrollHandler(gScrollBar_OnScroll);

			// The page starts 1 pixel high and sets its own height. It is anchored so that only
			// its width follows the panel, and its Resize event re-runs ScrollBarUpdate.
			control.Bounds = new Rectangle(0, gTopBar.Height, Width, 1);
			control.Anchor = AnchorStyles.Left |AnchorStyles.Top | AnchorStyles.Right;
			control.Resize += new EventHandler(control_Resize);
			control.MouseWheel += new MouseEventHandler(control_MouseWheel);
			control.Parent = this;

			ScrollBarUpdate();
			
			gButtonClose.Text = Lang.ButtonClose;
			gButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			gButtonClose.Size = new Size(100, 26);
			// Places the button 30 pixels from the bottom bar's right edge and 12 from its bottom,
			// anchored so it keeps that position.
			gButtonClose.Location = new Point(gBtmBar.Width - gButtonClose.Width - 15 - 15, gBtmBar.Height - gButtonClose.Height - 12);
			gButtonClose.Parent = gBtmBar;
			gButtonClose.Click += new EventHandler(gButtonClose_Click);
		}

		private void gButtonClose_Click(object sender, EventArgs e)
		{
			if (i != null) i();
		}

		protected override void Dispose( bool disposing )
		{
			if (gButtonClose != null) gButtonClose.Dispose();
			if (gTopBar != null) gTopBar.Dispose();
			if (gBtmBar != null) gBtmBar.Dispose();
			if (gScrollBar != null) gScrollBar.Dispose();
			if (gFontTitle != null) gFontTitle.Dispose();
			if (gBrushTitleFore != null) gBrushTitleFore.Dispose();
			if (gBrushTitleBack != null) gBrushTitleBack.Dispose();
			base.Dispose (disposing);
		}
		public delegate void CloseClickHandler();

		CloseClickHandler i;
		public event CloseClickHandler OnCloseClick
		{
			add{ i += value; }
			remove{ i -= value; }
		}

		private void control_Resize(object sender, EventArgs e)
		{
			ScrollBarUpdate();
		}

		private void control_MouseWheel(object sender, MouseEventArgs e)
		{
			if (gScrollBar.Visible)			
				gScrollBar.Scroll(15*(Math.Sign(e.Delta)));
		}	
	
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (Visible)
				control.Focus();
			base.OnVisibleChanged(e);
		}

		private void gTopBar_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			// The title is drawn twice, first in the light colour one pixel lower, then in the
			// dark colour on top, which gives a raised edge.
			e.Graphics.DrawString(title, gFontTitle, gBrushTitleBack, 30, 11);
			e.Graphics.DrawString(title, gFontTitle, gBrushTitleFore, 30, 10);
		}

		protected override void OnResize(EventArgs e)
		{
			ScrollBarUpdate();
			base.OnResize (e);
		}

		private void ScrollBarUpdate()
		{
			int pageH = control.Height;
			int screenH = Height - gTopBar.Height - gBtmBar.Height;
			// A page taller than the area between the bars needs scrolling.
			if (pageH > screenH)
			{
				gScrollBar.Visible = true;
				gScrollBar.ScreenHeight = screenH;
				gScrollBar.PageHeight = pageH;

				// If the page's bottom has risen above the bottom bar, the page is pulled down to
				// close the gap, but never below the top bar. Example: height 300, bars of 40 and
				// 50, and a page 400 high at top -200. Its bottom, 200, is above 250, so Top
				// becomes min(40, -200 + 50) = -150 and PageTop becomes -190.
				if (control.Bottom < Height - gBtmBar.Height)
				{
					control.Top = Math.Min(gTopBar.Height, control.Top - (control.Bottom - (Height - gBtmBar.Height)));
					gScrollBar.PageTop = control.Top - gTopBar.Height;
				}
			}
			else
			{
				control.Top = gTopBar.Height;
				gScrollBar.Visible = false;
				gScrollBar.PageTop = 0;
			}
		}

		private void gScrollBar_OnScroll()
		{
			// PageTop is the page's offset from the top bar, the same offset that ScrollBarUpdate
			// stores.
			control.Top = gTopBar.Height + gScrollBar.PageTop;
		}
	}
}
