/*
 * Draws a self-painted radio button: an 11-pixel circle with an optional inner dot and a single
 * line of text, all rendered by PaintMethod. The brushes and pens it uses are kept in fields and
 * recoloured when the matching colour properties change. Mouse handlers track a pressed state that
 * greys the circle, and a click that both starts and ends inside the control sets Checked and
 * raises OnChecked. When DrawInvisible is set and the control is hidden, it draws itself onto its
 * parent through the parent's Paint event, and refreshes the parent whenever it moves or resizes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace melveTo
{
	internal class GWRadioButton : Control
	{
		StringFormat gSFCenter = new StringFormat();

		public GWRadioButton()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			// The disabled brushes and pen start from the colour fields' initial values, which are
			// set before the constructor body runs; the property setters later recolour these same
			// objects rather than replacing them.
			gBrushDisabled = new SolidBrush(m_DisabledColor);
			gBrushDisabledFore = new SolidBrush(m_DisabledForeColor);
			gPenDisabledFore = new Pen(m_DisabledForeColor, 1);

			gBrushFore= new SolidBrush(ForeColor);
			gBrushBack = new SolidBrush(BackColor);
			gPenFore = new Pen(ForeColor);
			// Label format: one line, centred vertically on the circle, and trimmed with an
			// ellipsis when the width runs out.
			gSFCenter.LineAlignment = StringAlignment.Center;
			gSFCenter.FormatFlags = StringFormatFlags.NoWrap;
			gSFCenter.Trimming = StringTrimming.EllipsisCharacter;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			if (gBrushFore != null) gBrushFore.Dispose();
			if (gBrushBack != null) gBrushBack.Dispose();
			if (gPenFore != null) gPenFore.Dispose();
			if (gSFCenter != null) gSFCenter.Dispose();
			if (gBrushDisabled != null) gBrushDisabled.Dispose();
			if (gBrushDisabledFore != null) gBrushDisabledFore.Dispose();
			if (gPenDisabledFore != null) gPenDisabledFore.Dispose();
		}

		public delegate void CheckedHandler(bool Checked);
        /// <summary>
        /// Backing delegate for OnChecked; it is null until a handler is added, so it is tested
        /// before being invoked.
        /// </summary>
        event CheckedHandler h;

		public event CheckedHandler OnChecked
		{
			add { h += value; }
			remove { h -= value; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintMethod(e.Graphics, new Rectangle(0, 0, Width, Height));
			base.OnPaint (e);
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			gPenFore.Color = gBrushFore.Color = ForeColor;
			base.OnForeColorChanged (e);
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			if (gBrushBack != null) gBrushBack.Color = BackColor;
			Invalidate();
			base.OnBackColorChanged (e);
		}

		/// <summary>
		/// (-1,-1) lies outside ClientRectangle, which starts at (0,0), so a mouse-up with no
		/// recorded press inside the control never checks it.
		/// </summary>
		Point downPos = new Point(-1, -1);
		protected override void OnMouseDown(MouseEventArgs e)
		{
			downPos = new Point(e.X, e.Y);
			if (!OverDown)
			{
				OverDown = true;
				Invalidate();
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Only an unchecked button reacts, so clicking a checked one leaves it checked. The
			// Checked setter raises no event, so OnChecked fires only for user clicks, and always
			// with true.
			if (!Checked)
			{
				Rectangle r = ClientRectangle;
				if (r.Contains(downPos.X, downPos.Y) && ClientRectangle.Contains (e.X, e.Y))
				{
			        Checked = true;
			        Invalidate();
			        if (h != null) h(Checked);
				}
			}
			downPos = new Point(-1, -1);
			if (OverDown)
			{
				OverDown = false;
				Invalidate();				
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// The pressed look follows the pointer: it turns off when the pointer is dragged
			// outside with the left button held, and back on when it returns.
			bool newOverDown = ClientRectangle.Contains (e.X, e.Y) && ( (MouseButtons & MouseButtons.Left) != 0);
			if (OverDown != newOverDown)
			{
				OverDown = newOverDown;
				Invalidate();
			}
			base.OnMouseMove (e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (OverDown)
			{
				OverDown = false;
				Invalidate();
			}
			base.OnMouseLeave (e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			Invalidate();
			base.OnTextChanged (e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			Invalidate();
			base.OnEnabledChanged (e);
		}

		bool EllipseContains(Rectangle rect, float x, float y)
		{
			float rx = rect.Width/2f;
			float ry = rect.Height/2f;
			
			float cx = rect.Left + rx;
			float cy = rect.Top + ry;

			return Math.Pow((x - cx)/rx, 2) + Math.Pow((y - cy)/ry, 2) <= 1;
		}
		bool m_Checked = false;
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool Checked
		{
			get { return m_Checked; }
			set
			{
				m_Checked = value;
				Invalidate();
			}
		}

		Color m_DisabledColor = Color.FromArgb(240,241,245);
		[Category("Appearance")]
		public Color DisabledColor
		{
			get { return m_DisabledColor; }
			set
			{
				gBrushDisabled.Color = m_DisabledColor = value;
				Invalidate();
			}
		}

		Color m_DisabledForeColor = Color.DimGray;
		[Category("Appearance")]
		public Color DisabledForeColor
		{
			get { return m_DisabledForeColor; }
			set
			{
				gPenDisabledFore.Color = gBrushDisabledFore.Color = m_DisabledForeColor = value;
				Invalidate();
			}
		}

		void PaintMethod(Graphics g, Rectangle client)
		{
			g.SmoothingMode = SmoothingMode.None;
			g.FillRectangle(gBrushBack, new Rectangle(client.Left, client.Top, client.Width, client.Height));

			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

			int rad = 11;
			// Centres the 11-pixel circle in the height below Padding.Top, then lifts it one
			// pixel; e.g. height 20 with no padding gives (20-11)/2 = 4, minus 1, so y0 = 3.
			int y0 = client.Top + Padding.Top + (client.Height - Padding.Top - rad)/2 - 1;
			Rectangle r = new Rectangle(client.Left + Padding.Left + 1, y0, rad, rad);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// A pressed or disabled button gets the disabled fill; otherwise the circle is filled
			// white.
			if (OverDown || !Enabled) g.FillEllipse(gBrushDisabled, r);
			else g.FillEllipse(Brushes.White, r);
			g.DrawEllipse(gPenFore, r);

			if (Checked)
			{
			    // Shrinks the circle by 3 pixels per side, so the dot is 5 by 5 inside the
			    // 11-pixel ring.
			    r.Inflate(-3, -3);
				if (OverDown || !Enabled)
				{
				    g.DrawEllipse(gPenDisabledFore, r);
				    g.FillEllipse(gBrushDisabledFore, r);
				}
				else
				{
				    g.DrawEllipse(gPenFore, r);
				    g.FillEllipse(gBrushFore, r);
				}
			}

			// The label starts 5 pixels right of the circle. The text rectangle starts at y0-50
			// and is 110 high, so its centre is y0+5, level with the circle's centre; the part
			// that extends past the control is clipped.
			int x0 = Padding.Left + 5 + rad;
			if (Enabled)	g.DrawString(Text, Font, gBrushFore, new Rectangle(client.Left + x0,  y0-50, client.Width - x0, 100+rad-1), gSFCenter);
			else g.DrawString(Text, Font, gBrushDisabledFore, new Rectangle(client.Left + x0, y0-50, client.Width - x0, 100+rad-1), gSFCenter);
		}

		private SolidBrush gBrushDisabled;
		private SolidBrush gBrushDisabledFore;
		private Pen gPenDisabledFore;

		private SolidBrush gBrushFore;
		private SolidBrush gBrushBack;
		private Pen gPenFore;

		bool OverDown  =false;

		private Control prevParent = null;
		PaintEventHandler m_ParentPaintDelegate = null;
		/// <summary>
		/// Created once and then reused, so the same delegate instance is subscribed to a parent
		/// and later unsubscribed from it.
		/// </summary>
		PaintEventHandler parentPaintDelegate
		{
			get 
			{
				if (m_ParentPaintDelegate == null)
					m_ParentPaintDelegate = new PaintEventHandler(ParentPaint);
				return m_ParentPaintDelegate;
			}
		}
		bool m_DrawInvisible = false;
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool DrawInvisible
		{
			get { return m_DrawInvisible; }
			set
			{
				m_DrawInvisible = value;
				Invalidate();
			}
		}
		protected override void OnParentChanged(EventArgs e)
		{
			if (prevParent != null)
				prevParent.Paint -= parentPaintDelegate;

			prevParent = Parent;
			if (prevParent != null)
				prevParent.Paint += parentPaintDelegate;
				
			base.OnParentChanged (e);
		}

		void ParentPaint(object sender, PaintEventArgs e)
		{
			// Left and Top are in the parent's coordinates, which match the Graphics of the
			// parent's Paint event; drawing is skipped when these bounds miss the clip rectangle.
			Rectangle r = new Rectangle(Left, Top, Width, Height);
			System.Drawing.Rectangle intersection = Rectangle.Intersect(e.ClipRectangle, r);
			bool isVisible = (intersection != Rectangle.Empty);

			if (DrawInvisible && !Visible)
			{
				if (isVisible)
					PaintMethod(e.Graphics, r);
			}
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			// While the parent draws the hidden control, its old image stays where it was, so the
			// whole parent is repainted after a move or resize.
			if (DrawInvisible && !Visible && prevParent != null)
				prevParent.Refresh();

			base.OnLocationChanged (e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			if (DrawInvisible && !Visible && prevParent != null)
				prevParent.Refresh();

			base.OnSizeChanged (e);
		}
	}
}
