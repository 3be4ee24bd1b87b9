/*
 * Implements a single-line text box with a small painted button on its right edge, built by
 * placing a borderless TextBox child inside a custom-painted control. Most text, font and behavior
 * properties pass straight through to the inner TextBox, and its text, focus-loss and key events
 * are re-raised as this control's own events. Mouse handlers track hover and press state over the
 * button rectangle and raise OnButtonPressed on release. When DrawInvisible is set and the control
 * is hidden, it hooks its parent's Paint event and draws its own image onto the parent.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;
using System.ComponentModel;

#endregion

namespace SipGsmServiceLib.Activation.Components
{
	public class OButtonEdit : System.Windows.Forms.Control
	{
		public event EventHandler OnButtonPressed;

		/// <summary>
		/// Inner editor that holds the actual text; it is sized to leave a 16-pixel strip on the
		/// right for the button.
		/// </summary>
		private TextBox txt;
		/// <summary>
		/// True only while a left press that began on the button is still held over it; OnMouseUp
		/// reads it to decide whether to raise OnButtonPressed.
		/// </summary>
		private bool m_IsMouseDown;
		/// <summary>
		/// Set on left mouse-down when the press lands inside the button rectangle, and cleared on
		/// mouse-up.
		/// </summary>
		private bool m_PressedOnButton;
		private bool m_IsHovered;

		/// <summary>
		/// Insets of the inner TextBox from the one-pixel border; used by both the constructor and
		/// OnResize.
		/// </summary>
		private int LeftMargin = 2;
		private int TopMargin = 2;
		private int RightMargin = 2;
		private int BottomMargin = 1;

		private Color m_BorderColor = Color.Black;
		private Color m_DisabledColor = Color.FromArgb(240, 241, 245);

		private Color m_Color1 = Color.FromArgb(255, 255, 255);
		private Color m_Color2 = Color.FromArgb(232, 236, 239);
		private Color m_HoverColor1 = Color.FromArgb(255, 255, 238);
		private Color m_HoverColor2 = Color.FromArgb(233, 237, 223);

		public OButtonEdit()
		{
			txt = new TextBox();
			// Double-buffered user painting avoids flicker when the button repaints on hover and
			// press changes.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			Size = new Size(100, 20);
			BackColor = Color.White;

			txt.Text = Text;
			txt.BorderStyle = BorderStyle.None;
			// For the default 100x20 size this gives x=3, y=3, width 100-2-2-2-16 = 78 and height
			// 20-2-2-1 = 15.
			txt.Bounds = new Rectangle(1 + LeftMargin,
									   1 + TopMargin,
									   Width - 2 - LeftMargin - RightMargin - 16,
									   Height - 2 - TopMargin - BottomMargin);
			txt.BackColor = BackColor;
			txt.Parent = this;
			txt.Visible = true;
			txt.TextChanged += new EventHandler(txt_TextChanged);
			txt.LostFocus += new EventHandler(txt_LostFocus);
			txt.KeyDown += new KeyEventHandler(txt_KeyDown);
			txt.TabStop = true;

			Font = new Font("Tahoma", 12, FontStyle.Regular, GraphicsUnit.Pixel);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintMethod(e.Graphics, ClientRectangle);
			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// The inner TextBox is disposed explicitly after the base control.
			txt.Dispose();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Same bounds formula as the constructor, so the editor follows the control's size and
			// the button strip stays 16 pixels wide.
			txt.Bounds = new Rectangle(1 + LeftMargin,
									   1 + TopMargin,
									   Width - 2 - LeftMargin - RightMargin - 16,
									   Height - 2 - TopMargin - BottomMargin);
			Invalidate();
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			// Keeps the editor's fill matching the painted background so the inner box does not
			// show as a separate rectangle.
			txt.BackColor = BackColor;
			Invalidate();
			base.OnBackColorChanged(e);
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			txt.ForeColor = ForeColor;
		}

		public override string Text
		{
			get
			{
				return txt.Text;
			}
			set
			{
				// Null is stored as an empty string, so the getter never returns null.
				if (value != null) txt.Text = value;
				else txt.Text = "";
			}
		}

		public Font UsedFont
		{
			get
			{
				return txt.Font;
			}
			set
			{
				// A null font falls back to the CGraphicA default-size font instead of being
				// passed to the TextBox.
				if (value != null) txt.Font = value;
				else txt.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Focus given to this control is handed on to the inner editor, which is where typing
			// happens.
			txt.Focus();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// Hiding the editor while disabled lets the DisabledColor fill painted by PaintMethod
			// show across the whole control.
			txt.Visible = Enabled;
			Invalidate();
			base.OnEnabledChanged(e);
		}

		[Category("Behavior")]
		public int MaxLengths
		{
			get
			{
				return txt.MaxLength;
			}
			set
			{
				txt.MaxLength = value;
			}
		}

		public void SelectAll()
		{
			txt.SelectAll();
		}

		public void Select(int start, int length)
		{
			txt.Select(start, length);
		}

		[Category("Behavior")]
		public bool ReadOnly
		{
			get
			{
				return txt.ReadOnly;
			}
			set
			{
				txt.ReadOnly = value;
			}
		}

		[Category("Appearance")]
		public Color BorderColor
		{
			get
			{
				return m_BorderColor;
			}
			set
			{
				m_BorderColor = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public Color DisabledColor
		{
			get
			{
				return m_DisabledColor;
			}
			set
			{
				m_DisabledColor = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public Color Color1
		{
			get
			{
				return m_Color1;
			}
			set
			{
				m_Color1 = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public Color Color2
		{
			get
			{
				return m_Color2;
			}
			set
			{
				m_Color2 = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public Color HoverColor1
		{
			get
			{
				return m_HoverColor1;
			}
			set
			{
				m_HoverColor1 = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public Color HoverColor2
		{
			get
			{
				return m_HoverColor2;
			}
			set
			{
				m_HoverColor2 = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public bool Multiline
		{
			get
			{
				return txt.Multiline;
			}
			set
			{
				txt.Multiline = value;
			}
		}

		[Category("Behavior")]
		public char PasswordChar
		{
			get
			{
				return txt.PasswordChar;
			}
			set
			{
				txt.PasswordChar = value;
			}
		}

		/// <summary>
		/// Paints the border, background and button into the given rectangle, which is
		/// ClientRectangle for normal painting or the control's bounds in parent coordinates when
		/// ParentPaint draws it onto the parent.
		/// </summary>
		private void PaintMethod(Graphics g, Rectangle client)
		{
			g.SmoothingMode = SmoothingMode.None;
			
			Brush bkBrush;
			Pen bkPen;
			
			if (Enabled)
			{
				bkBrush = new SolidBrush(BackColor);
				bkPen = new Pen(m_BorderColor);
				g.FillRectangle(bkBrush, new Rectangle(client.Left, client.Top, 
					                                   client.Width, client.Height));
				g.DrawRectangle(bkPen, client.Left, client.Top,
								client.Width - 1, client.Height - 1);
				bkPen.Dispose();
				bkBrush.Dispose();
			}
			else
			{
				bkBrush = new SolidBrush(DisabledColor);
				// The disabled border keeps the border color's RGB but takes DisabledColor's
				// alpha.
				bkPen = new Pen(Color.FromArgb(DisabledColor.A, m_BorderColor));
				g.FillRectangle(bkBrush, new Rectangle(client.Left, client.Top, 
					                                   client.Width, client.Height));
				g.DrawRectangle(bkPen, client.Left, client.Top,
								client.Width - 1, client.Height - 1);
				bkPen.Dispose();
				bkBrush.Dispose();
			}

			Rectangle rect = GetButtonRect();
			// client is in parent coordinates when the hidden control is drawn on its parent.
			rect.Offset(client.Location);

			Brush b1 = null;
			// A pressed button reverses the normal gradient (Color2 to Color1), hover uses the two
			// hover colors, and the idle state runs Color1 to Color2.
			if (m_IsMouseDown)
			{
				b1 = new LinearGradientBrush(
                    new Point(0, 0),
                    new Point(0, this.Height),
                    Color2,
					Color1);

				g.FillRectangle(b1, rect);
			}
			else if (m_IsHovered)
			{
				b1 = new LinearGradientBrush(
					new Point(0, 0),
					new Point(0, this.Height),
					HoverColor1,
					HoverColor2);

				g.FillRectangle(b1, rect);
			}
			else
			{
				b1 = new LinearGradientBrush(
					new Point(0, 0),
					new Point(0, this.Height),
					Color1,
					Color2);

				g.FillRectangle(b1, rect);
			}
			b1.Dispose();

			g.SmoothingMode = SmoothingMode.AntiAlias;
			Brush outsideBrush = new SolidBrush(m_BorderColor);
			// Draws three 3x3 dots; the x offset 2*(i+1)+2*i gives 2, 6 and 10 pixels from the
			// button's left edge, 6 pixels below its top.
			for (int index = 0; index < 3; index++)
			{
				g.FillEllipse(outsideBrush, rect.Left + 2 * (index + 1) + 2 * index, rect.Top + 6, 3, 3);
			}
			outsideBrush.Dispose();
			g.SmoothingMode = SmoothingMode.Default;
		}

		private Control prevParent;
		private PaintEventHandler m_ParentPaintDelegate;

		/// <summary>
		/// Created once and cached, so the same delegate instance is both added to and removed from
		/// a parent's Paint event.
		/// </summary>
		private PaintEventHandler parentPaintDelegate
		{
			get
			{
				if (m_ParentPaintDelegate == null)
				{
					m_ParentPaintDelegate = new PaintEventHandler(ParentPaint);
				}
				return m_ParentPaintDelegate;
			}
		}

		private bool m_DrawInvisible;

		[DefaultValue(false)]
		[Category("Appearance")]
		public bool DrawInvisible
		{
			get
			{
				return m_DrawInvisible;
			}
			set
			{
				m_DrawInvisible = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Moves the Paint subscription from the old parent to the new one, so ParentPaint only
		/// ever listens to the current parent.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			if (prevParent != null)
			{
				prevParent.Paint -= parentPaintDelegate;
			}

			prevParent = Parent;

			if (prevParent != null)
			{
				prevParent.Paint += parentPaintDelegate;
			}
			base.OnParentChanged(e);
		}

		/// <summary>
		/// Draws the control onto the parent only when DrawInvisible is on, the control is hidden,
		/// and the parent's clip rectangle overlaps the control's bounds.
		/// </summary>
		private void ParentPaint(object sender, PaintEventArgs e)
		{
			Rectangle ownRect = new Rectangle(Left, Top, Width, Height);
			bool sudo = Rectangle.Intersect(e.ClipRectangle, ownRect) != Rectangle.Empty;
			if (DrawInvisible && (!Visible))
			{
				if (sudo)
				{
					PaintMethod(e.Graphics, ownRect);
				}
			}
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			Invalidate();
			// A hidden control drawn through the parent leaves its old image behind when it moves,
			// so the parent is repainted in full.
			if (DrawInvisible && (!Visible) && (prevParent != null))
				prevParent.Refresh();
			base.OnLocationChanged(e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			if (DrawInvisible && (!Visible) && (prevParent != null))
				prevParent.Refresh();
			base.OnSizeChanged(e);
		}

		private void txt_TextChanged(object sender, EventArgs e)
		{
			// Re-raises the inner TextBox's event as this control's own, so subscribers on
			// OButtonEdit see edits, focus loss and key presses.
			OnTextChanged(e);
		}

		private void txt_LostFocus(object sender, EventArgs e)
		{
			OnLostFocus(e);
		}

		private void txt_KeyDown(object sender, KeyEventArgs e)
		{
			OnKeyDown(e);
		}


		/// <summary>
		/// The button strip is the right 16 pixels inside the border; at 100x20 it is (83, 1, 16,
		/// 18) in client coordinates.
		/// </summary>
		private Rectangle GetButtonRect()
		{
			Rectangle rect = ClientRectangle;
			return new Rectangle(rect.Width - 1 - 16, rect.Top + 1, 16, rect.Height - 2);
		}

		private void CheckMouseOnButton(Point pt)
		{
			Rectangle rect = GetButtonRect();
			bool mouseover = rect.Contains(pt);

			// Counts as pressed only while the left button, pressed on the button, is held over it.
			// It repaints only on a change, not on every move.
			bool mousedown = m_PressedOnButton && (MouseButtons & MouseButtons.Left) != 0 && mouseover;
			if (m_IsMouseDown != mousedown || m_IsHovered != mouseover)
			{
				m_IsMouseDown = mousedown;
				m_IsHovered = mouseover;
				Invalidate();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (Enabled)
			{
				if (e.Button == MouseButtons.Left)
				{
					Rectangle rect = GetButtonRect();
					Point pt = new Point(e.X, e.Y);
					// Only a press that starts on the button can later count as pressed; a press
					// on the text area leaves this false.
					m_PressedOnButton = rect.Contains(pt);
					if (rect.Contains(pt))
					{
						CheckMouseOnButton(new Point(e.X, e.Y));
					}
				}
				// Any mouse-down while enabled moves focus to the editor, whether or not it landed
				// on the button.
				Focus();
                txt.Focus();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			m_PressedOnButton = false;

			// Raises the event only if the release happens while the press is still over the
			// button; a press dragged off and released elsewhere raises nothing.
			if (m_IsMouseDown)
			{
				if (OnButtonPressed != null) OnButtonPressed(this, e);
				m_IsMouseDown = false;
				Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			CheckMouseOnButton(new Point(e.X, e.Y));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Leaving clears both states; if the press is still held, moving back over the button
			// makes CheckMouseOnButton set pressed again because m_PressedOnButton stays true.
			if (m_IsMouseDown || m_IsHovered)
			{
				m_IsMouseDown = false;
				m_IsHovered = false;
				Invalidate();
			}
		}
	}
}
