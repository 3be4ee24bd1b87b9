/*
 * Wraps a borderless WinForms TextBox in a control that paints its own background and one-pixel
 * border. Text, focus, selection, the length limit, read-only and password settings are forwarded
 * to the inner box. Resizing keeps the inner box inset by the border plus the margin fields, and
 * disabling hides the inner box so only the disabled fill shows. DrawInvisible lets a hidden
 * instance paint its frame onto the parent through the parent's Paint event.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace melveTo
{
	public class GWTextBox : Control
	{
		private SolidBrush gBrushBack;
		private SolidBrush gBrushBackDisabled;
		private Pen m_BorderPen;

		/// <summary>
		/// Space between the border and the inner TextBox, added on top of the one-pixel border in
		/// OnResize.
		/// </summary>
		private int LeftMargin = 2;
		private int TopMargin = 1;
		private int RightMargin = 2;
		private int BottomMargin = 1;
		TextBox txt = new TextBox();

		public GWTextBox()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			// The brushes and pen are created before BackColor is assigned, because that
			// assignment runs OnBackColorChanged, which recolours gBrushBack and the inner box.
			gBrushBack = new SolidBrush(BackColor);
			gBrushBackDisabled = new SolidBrush(m_DisabledColor);
			m_BorderPen = new Pen(m_BorderColor, 1);

			BackColor = Color.White;
			
			txt.Text = Text;
			txt.BorderStyle = BorderStyle.None;
			txt.Bounds = new Rectangle(1 , 1, Width-2, Height-2);
			txt.BackColor = BackColor;
			txt.Parent = this;
			txt.Visible = true;
			
			Font = new Font(Font.FontFamily, 11, GraphicsUnit.Pixel);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintMethod(e.Graphics, ClientRectangle);
			base.OnPaint (e);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (gBrushBack != null) gBrushBack.Dispose();
			if (gBrushBackDisabled != null) gBrushBackDisabled.Dispose();
			if (m_BorderPen != null) m_BorderPen.Dispose();
			txt.Dispose();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// For a 100 by 20 control the inner box gets (3, 2, 94, 16): one pixel of border plus
			// the margins on each side.
			txt.Bounds = new Rectangle(1+LeftMargin , 1+TopMargin, Width-2-LeftMargin-RightMargin, Height-2-TopMargin-BottomMargin);
			Invalidate();
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			txt.BackColor = BackColor;
			if (gBrushBack != null) gBrushBack.Color = BackColor;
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
			// The text is stored only in the inner box. A null value is stored as an empty string,
			// so the getter never returns null.
			get	
			{
				return txt.Text;
			}
			set 
			{
				if (value != null) 
					txt.Text = value;
				else 
					txt.Text = "";
			}
		}
		
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			// Focus given to the wrapper is passed on to the inner box, which receives the
			// keystrokes.
			txt.Focus();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// A disabled control shows no text at all, only the DisabledColor background and the
			// border.
			txt.Visible = Enabled;
			Invalidate();
			base.OnEnabledChanged (e);
		}

		[Category("Behavior")]
		public int MaxLengths
		{
			get {return txt.MaxLength;}
			set {txt.MaxLength = value;}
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
			get {return txt.ReadOnly;}
			set {txt.ReadOnly = value;}
		}

		Color m_BorderColor = Color.Black;
		[Category("Appearance")]
		public Color BorderColor
		{
			get { return m_BorderColor; }
			set
			{
				// The pen is recoloured in place, so the border follows the new colour without the
				// pen being recreated.
				m_BorderPen.Color = m_BorderColor = value;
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
				m_DisabledColor = value;
				if (gBrushBackDisabled != null) gBrushBackDisabled.Color = m_DisabledColor;
				Invalidate();
			}
		}

		[Category("Behavior")]
		public bool UseSystemPasswordChar
		{
			get { return txt.UseSystemPasswordChar; }
			set { txt.UseSystemPasswordChar = value;}
		}

		private void PaintMethod(Graphics g, Rectangle client)
		{
			g.SmoothingMode = SmoothingMode.None;
			Brush b;
			if (Enabled) b = gBrushBack;
			else b = gBrushBackDisabled;

			g.FillRectangle(b, new Rectangle(client.Left, client.Top, client.Width, client.Height));
			// One pixel is taken off the width and height because a one-pixel pen draws on the
			// right and bottom edge; e.g. a 100 by 20 client gives a frame from 0 to 99 and 0 to
			// 19.
			g.DrawRectangle(m_BorderPen, client.Left, client.Top, client.Width-1, client.Height-1);
		}

		private Control prevParent = null;
		PaintEventHandler m_ParentPaintDelegate = null;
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
			// Paints only the background and border onto the parent; the inner TextBox is a
			// separate child and is not drawn here.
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
