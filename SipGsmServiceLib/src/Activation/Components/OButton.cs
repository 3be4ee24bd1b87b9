using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SipGsmServiceLib.Activation.Components
{
	/// <summary>
	/// Button with a vertical gradient face from Color1 to Color2 (HoverColor1 to HoverColor2
	/// under the mouse), a BorderColor frame, an optional image left of the text and a dotted
	/// focus frame when ShowFocusRect is set.
	/// </summary>
	public class OButton : Button
	{
		private Color m_BorderColor = Color.Gray;
		private Color m_Color1 = Color.White;
		private Color m_Color2 = Color.FromArgb(232, 236, 239);
		private Color m_HoverColor1 = Color.FromArgb(255, 255, 238);
		private Color m_HoverColor2 = Color.FromArgb(233, 237, 223);
		private bool m_ShowFocusRect = false;
		private bool m_Hover = false;

		public OButton()
		{
			// OnPaint draws the whole face itself, so none of the system button look is drawn.
			// Double buffering keeps the repaints on mouse enter and leave from flickering.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		[Category("Appearance")]
		public Color BorderColor { get { return m_BorderColor; } set { m_BorderColor = value; Invalidate(); } }
		[Category("Appearance")]
		public Color Color1 { get { return m_Color1; } set { m_Color1 = value; Invalidate(); } }
		[Category("Appearance")]
		public Color Color2 { get { return m_Color2; } set { m_Color2 = value; Invalidate(); } }
		[Category("Appearance")]
		public Color HoverColor1 { get { return m_HoverColor1; } set { m_HoverColor1 = value; Invalidate(); } }
		[Category("Appearance")]
		public Color HoverColor2 { get { return m_HoverColor2; } set { m_HoverColor2 = value; Invalidate(); } }
		[Category("Appearance")]
		public bool ShowFocusRect { get { return m_ShowFocusRect; } set { m_ShowFocusRect = value; Invalidate(); } }

		protected override void OnMouseEnter(EventArgs e)
		{
			m_Hover = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			m_Hover = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// One pixel short in each direction so DrawRectangle's right and bottom lines land
			// inside the control. A 75×23 button gets a 74×22 face.
			Rectangle face = new Rectangle(0, 0, Width - 1, Height - 1);
			g.Clear(Parent != null ? Parent.BackColor : BackColor);
			// A disabled button keeps the idle gradient even under the mouse.
			bool hover = m_Hover && Enabled;
			using (LinearGradientBrush back = new LinearGradientBrush(new Point(0, 0), new Point(0, Height),
				hover ? m_HoverColor1 : m_Color1, hover ? m_HoverColor2 : m_Color2))
			{
				g.FillRectangle(back, face);
			}
			using (Pen border = new Pen(Enabled ? m_BorderColor : Color.Silver))
			{
				g.DrawRectangle(border, face);
			}
			int left = 0;
			if (Image != null)
			{
				// The image sits 4 px from the left and is centred vertically. The text area then
				// starts at the image's right edge, so the text is centred in the remaining space.
				g.DrawImage(Image, 4, (Height - Image.Height) / 2, Image.Width, Image.Height);
				left = Image.Width + 4;
			}
			TextRenderer.DrawText(g, Text, Font, new Rectangle(left, 0, Width - left, Height), Enabled ? ForeColor : SystemColors.GrayText,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
			if (m_ShowFocusRect && Focused)
			{
				ControlPaint.DrawFocusRectangle(g, new Rectangle(3, 3, Width - 6, Height - 6));
			}
		}
	}
}
