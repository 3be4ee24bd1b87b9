using System;
using System.Drawing;
using System.Windows.Forms;

namespace melveTo
{
	/// <summary>
	/// Vertical scroll bar for a page taller than the screen. PageTop is the page's offset from
	/// the top of the screen, 0 down to ScreenHeight - PageHeight. Setting it moves only the
	/// thumb; the wheel, a drag of the thumb or a click on the track move it and raise OnScroll.
	/// </summary>
	public class GWScroll : Control
	{
		public delegate void ScrollHandler();
		public event ScrollHandler OnScroll;

		int m_PageTop, m_PageHeight = 1, m_ScreenHeight = 1;
		int dragOffset = -1;

		SolidBrush gBrushTrack = new SolidBrush(Color.FromArgb(225, 228, 234));
		SolidBrush gBrushThumb = new SolidBrush(Color.FromArgb(165, 172, 180));

		public GWScroll()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			TabStop = false;
			Width = 13;
			Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
		}

		public int PageTop
		{
			get { return m_PageTop; }
			set { m_PageTop = Math.Min(0, Math.Max(value, MinTop)); Invalidate(); }
		}

		public int PageHeight
		{
			get { return m_PageHeight; }
			set { m_PageHeight = Math.Max(1, value); Invalidate(); }
		}

		public int ScreenHeight
		{
			get { return m_ScreenHeight; }
			set { m_ScreenHeight = Math.Max(1, value); Invalidate(); }
		}

		int MinTop
		{
			get { return Math.Min(0, m_ScreenHeight - m_PageHeight); }
		}

		/// <summary>
		/// Moves the page by delta pixels, positive towards its top.
		/// </summary>
		public void Scroll(int delta)
		{
			SetTop(m_PageTop + delta);
		}

		void SetTop(int top)
		{
			int old = m_PageTop;
			PageTop = top;
			if (m_PageTop != old && OnScroll != null) OnScroll();
		}

		Rectangle Thumb
		{
			get
			{
				int height = Math.Max(20, Height * Math.Min(m_ScreenHeight, m_PageHeight) / m_PageHeight);
				int top = MinTop == 0 ? 0 : (Height - height) * m_PageTop / MinTop;
				return new Rectangle(2, top, Width - 4, height);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(gBrushTrack, ClientRectangle);
			e.Graphics.FillRectangle(gBrushThumb, Thumb);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Rectangle thumb = Thumb;
			if (thumb.Contains(e.Location)) dragOffset = e.Y - thumb.Top;
			else Scroll(e.Y < thumb.Top ? m_ScreenHeight : -m_ScreenHeight);
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			int track = Height - Thumb.Height;
			if (dragOffset >= 0 && track > 0) SetTop(MinTop * (e.Y - dragOffset) / track);
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			dragOffset = -1;
			base.OnMouseUp(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			Scroll(15 * Math.Sign(e.Delta));
			base.OnMouseWheel(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				gBrushTrack.Dispose();
				gBrushThumb.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
