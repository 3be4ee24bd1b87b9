/*
 * Draws a custom radio button: a circle that gets an inner dot when checked, the label text after
 * it, and an optional hint in parentheses drawn in gray. Mouse down, move and leave keep a
 * pressed-over flag that shades the circle while the left button is held over the control.
 * Releasing inside the control, after a press that also started inside, checks the button and
 * raises CheckedChanged. Setting Checked to true unchecks every other ORadioButton in the same
 * parent, so siblings behave as one group. Pens and brushes are built in the constructor,
 * recoloured in place when colour properties change, and released in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace SipGsmServiceLib.Activation.Components
{
	public class ORadioButton : System.Windows.Forms.Control
	{
		/// <summary>
		/// Backing delegate for CheckedChanged. It is invoked only from OnMouseUp, so assigning
		/// Checked in code raises no event.
		/// </summary>
		private EventHandler OnCheckedChanged = null;
		private Font m_DefaultFont = new Font("Tahoma", 12.0f, FontStyle.Regular, GraphicsUnit.Pixel);

		public ORadioButton()
		{
			// All drawing happens in OnPaint into a double buffer, and ResizeRedraw repaints the
			// whole control whenever its size changes.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,true);

			this.ForeColor = CGraphicA.ColorFore;
			this.Font = m_DefaultFont;

			// The colour fields used here have initializers, and those run before the constructor
			// body, so the colours are already set even though the fields are declared further
			// down.
			if(gBrushDisabled == null)
				gBrushDisabled = new SolidBrush(m_DisabledColor);
			if(gBrushDisabledFore == null)
				gBrushDisabledFore = new SolidBrush(m_DisabledForeColor);
			if(gPenDisabledFore == null)
				gPenDisabledFore = new Pen(m_DisabledForeColor,1.0f);

			if (gPenFore == null)
				gPenFore = new Pen(ForeColor);
			if (gBrushFore == null)
				gBrushFore = new SolidBrush(ForeColor);
			if (gPenButton == null)
				gPenButton = new Pen(m_ButtonColor);
			if (gBrushButton == null)
				gBrushButton = new SolidBrush(m_ButtonColor);
			if (gBrushBack == null)
				gBrushBack = new SolidBrush(BackColor);

			// The one format is shared by the label and the hint: centred vertically, a single
			// line, and an ellipsis where the text is cut off.
			gSFCenter.LineAlignment = StringAlignment.Center;
			gSFCenter.FormatFlags = StringFormatFlags.NoWrap;
			gSFCenter.Trimming = StringTrimming.EllipsisCharacter;
		}



		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
			if (m_DefaultFont != null)
				m_DefaultFont.Dispose();
			if (gPenFore != null)
				gPenFore.Dispose();
			if (gBrushFore != null)
				gBrushFore.Dispose();
			if (gPenButton != null)
				gPenButton.Dispose();
			if (gBrushButton != null)
				gBrushButton.Dispose();
			if (gBrushBack != null)
				gBrushBack.Dispose();
			if (gSFCenter != null) 
				gSFCenter.Dispose();
			if (gBrushDisabled != null)
				gBrushDisabled.Dispose();
			if (gBrushDisabledFore != null)
				gBrushDisabledFore.Dispose();
			if (gPenDisabledFore != null)
				gPenDisabledFore.Dispose();
		}

		public event EventHandler CheckedChanged
		{
			add
			{
				OnCheckedChanged += value;
			}
			remove
			{
				OnCheckedChanged -= value;
			}
		}

		#region Draw functions

		private SolidBrush gBrushDisabled = null;
		private SolidBrush gBrushDisabledFore = null;

		private Pen gPenDisabledFore = null;

		private Pen gPenFore = null;
		private SolidBrush gBrushFore = null;
		private Pen gPenButton = null;
		private SolidBrush gBrushButton = null;
		private SolidBrush gBrushBack = null;



		protected override void OnPaint( PaintEventArgs e )
		{
			PaintMethod(e.Graphics, new Rectangle(0,0,this.Width,this.Height));
			base.OnPaint(e);
		}



		/// <summary>
		/// Recolours the existing pen and brush instead of allocating new ones, then repaints.
		/// </summary>
		protected override void OnForeColorChanged( EventArgs e )
		{
			if (gPenFore == null)
				gPenFore = new Pen(ForeColor);
			else
				gPenFore.Color = ForeColor;
			if (gBrushFore == null)
				gBrushFore = new SolidBrush(ForeColor);
			else
				gBrushFore.Color = ForeColor;
			Invalidate();
			base.OnForeColorChanged (e);
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			if ( gBrushBack == null )
				gBrushBack = new SolidBrush(BackColor);
			else
				gBrushBack.Color = BackColor;
			this.Invalidate();
			base.OnBackColorChanged (e);
		}

		#endregion

		/// <summary>
		/// (-1,-1) means no press is pending. The client rectangle starts at 0,0, so this point is
		/// never inside it, and a release without a press inside cannot check the button.
		/// </summary>
		private Point downPos = new Point(-1,-1);
		/// <summary>
		/// True while the left button is held over the control. PaintMethod reads it to draw the
		/// circle and dot in the disabled colours.
		/// </summary>
		private bool OverDown = false;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			downPos = new Point(e.X, e.Y);
			if(!OverDown) 
			{
				OverDown = true;
				Invalidate();
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Clicking an already checked button never unchecks it. Checking requires both the
			// press and the release to fall inside the client area.
			if( !this.Checked )
			{
				Rectangle r = this.ClientRectangle;
				if( r.Contains(downPos.X, downPos.Y) )
				{
					if (ClientRectangle.Contains(e.X, e.Y))
					{
						this.Checked = true;
						this.Invalidate();
						if( OnCheckedChanged != null ) OnCheckedChanged(this,e);
					}
				}
			}
			downPos = new Point(-1,-1);
			if(OverDown) 
			{
				OverDown = false;
				Invalidate();
			}
			base.OnMouseUp (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Control.MouseButtons reads the live button state. Dragging out while pressed
			// therefore clears the shading, and dragging back in restores it.
			bool over = ClientRectangle.Contains(e.X,e.Y) && (Control.MouseButtons & MouseButtons.Left) != 0;
			if(OverDown != over) 
			{
				OverDown = over;
				Invalidate();
			}
			base.OnMouseMove (e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if(OverDown) 
			{
				OverDown = false;
				Invalidate();
			}
			base.OnMouseLeave (e);
		}
		protected override void OnTextChanged(EventArgs e)
		{
			AutoResize();
			Invalidate();
			base.OnTextChanged (e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			Invalidate();
			base.OnEnabledChanged (e);
		}

		protected override  void OnParentChanged( EventArgs e )
		{
			// When the control joins a parent while checked and another checked ORadioButton is
			// already there, this one drops its own check and the existing one keeps its check.
			if( m_Checked && this.Parent != null )
			{
				Control.ControlCollection list = Parent.Controls;
				for(int index=list.Count-1;index>=0;index--)
				{
					ORadioButton obj = list[index] as ORadioButton;
					if( obj != this && obj != null && obj.Checked )
					{
						this.Checked = false;
						break;
					}
				}
			}
			base.OnParentChanged (e);
		}

		private bool m_AutoSize = true;
		private Color m_ButtonColor = CGraphicA.ColorMain;
		private Color m_DisabledColor = Color.FromArgb(240,241,245);
		private Color m_DisabledForeColor = Color.DimGray;
		private bool m_FillBackColor = true;
		private string m_HintText = "";
		/// <summary>
		/// Side length in pixels of the radio circle's layout box. The text starts 5 pixels after
		/// it.
		/// </summary>
		private int size = 14;

		private bool m_Checked = false;


		private bool EllipseContains( Rectangle rect, float x, float y )
		{
			float r = rect.Width/2.0f;
			float r2 = rect.Height/2.0f;
			float xe = rect.Left + r;
			float ye = rect.Top + r2;
			double xp = (x-xe) / r;
			double yp = (y-ye) / r;
			return Math.Pow(xp,2) + Math.Pow(yp,2) <= 1;
		}

		private StringFormat gSFCenter = new StringFormat();

		protected override void OnFontChanged( EventArgs e )
		{
			this.AutoResize();
			base.OnFontChanged (e);
		}

		protected override void OnResize( EventArgs e )
		{
			this.AutoResize();
			base.OnResize (e);
		}


		/// <summary>
		/// Measures the text and hint on the Graphics of a throwaway 1x1 bitmap, using the same
		/// hint as PaintMethod. Example: a text width of 60.2 gives 62 and a hint width of 30.5
		/// gives 32, so the new width is 5+14+62+32 = 113. Setting Width fires OnResize, which
		/// calls this method again; the second call finds the width equal and stops.
		/// </summary>
		private void AutoResize()
		{
			if( this.m_AutoSize )
			{
				Rectangle rect = new Rectangle(0,0,0,0);
				int left = rect.Left + 5 + size;
				Bitmap bmpMem = new Bitmap(1,1);
				Graphics gr = Graphics.FromImage(bmpMem);
				gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				string text = this.Text;
				string hintText = this.GetHintText();
				int width1, width2;
				SizeF sze = gr.MeasureString(text, Font);
				width1 = (int)Math.Ceiling(sze.Width)+1;
				width2 = (int)Math.Ceiling(gr.MeasureString(hintText,Font).Width)+1;
				gr.Dispose();
				bmpMem.Dispose();
				int newWidth = left + width1 + width2;
				if( Width != newWidth )
					Width = newWidth;
			}
		}


		public bool AutoSize
		{
			get
			{
				return this.m_AutoSize;
			}
			set
			{
				// Turning the flag on resizes at once. Turning it off leaves the current width as
				// it is.
				if( m_AutoSize != value )
				{
					m_AutoSize = value;
					this.AutoResize();
				}
			}
		}

		[Category("Appearance")]
		public Color ButtonColor
		{
			get
			{
				return this.m_ButtonColor;
			}
			set
			{
				m_ButtonColor = value;
				if( gPenButton == null )
					gPenButton = new Pen(m_ButtonColor);
				else
					gPenButton.Color = m_ButtonColor;
				if( gBrushButton == null )
					gBrushButton = new SolidBrush(m_ButtonColor);
				else
					gBrushButton.Color = m_ButtonColor;
				Invalidate();
			}
		}

		[Category("Appearance"), DefaultValue(false)]
		public bool Checked 
		{
			get
			{
				return this.m_Checked;
			}
			set
			{
				// Stores the value before clearing siblings. Each sibling is cleared through its
				// own setter with false, which skips this loop. Setting false leaves the siblings
				// unchanged.
				m_Checked = value;
				if( m_Checked && this.Parent != null )
				{
					Control.ControlCollection list = Parent.Controls;
					for(int index=list.Count-1;index>=0;index--)
					{
						ORadioButton obj = list[index] as ORadioButton;
						if( obj != this && obj != null && obj.Checked )
						{
							obj.Checked = false;
						}
					}
				}
				Invalidate();
			}
		}

		[Category("Appearance")]
		public Color DisabledColor
		{
			get
			{
				return this.m_DisabledColor;
			}
			set
			{
				// The chained assignment updates the field and the existing brush together.
				gBrushDisabled.Color = m_DisabledColor = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public Color DisabledForeColor
		{
			get
			{
				return this.m_DisabledForeColor;
			}
			set
			{
				gPenDisabledFore.Color = gBrushDisabledFore.Color = m_DisabledForeColor = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public bool FillBackColor
		{
			get
			{
				return this.m_FillBackColor;
			}
			set
			{
				if( m_FillBackColor != value )
				{
					m_FillBackColor = value;
					Invalidate();
				}
			}
		}

		[Category("Appearance")]
		public string HintText
		{
			get
			{
				return this.m_HintText;
			}
			set
			{
				if( m_HintText != value )
				{
					m_HintText = value;
					this.AutoResize();
					Invalidate();
				}
			}
		}

		private string GetHintText()
		{
			// A null, empty or whitespace-only hint yields an empty string, so no "()" is measured
			// or drawn.
			if( m_HintText == null || m_HintText.Trim() == "" )
				return "";
			return "("+m_HintText+")";
		}

		private void PaintMethod(Graphics g, Rectangle client )
		{
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			g.FillRectangle(gBrushBack,client);

			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

			Rectangle indent = new Rectangle(0,0,0,0);

			// Centres the circle vertically using integer division. Example: a height of 20 gives
			// (20-0-14-1)/2 = 2, then minus 1, so the top is at 1.
			float top = client.Top + indent.Top + ((client.Height - indent.Top - size - 1)/2)-1;

			// The circle is 13x13, one pixel smaller than size, so its outline fits inside the
			// layout box.
			RectangleF rect = new RectangleF(client.Left + indent.Left,top,size-1,size-1);

			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			if(OverDown || !Enabled)
			{
				g.FillEllipse(gBrushDisabled,rect);
			}
			else
			{
				g.FillEllipse(Brushes.White,rect);
			}

			if(Enabled)
			{
				g.DrawEllipse(this.gPenButton,rect);
			}
			else
			{
				g.DrawEllipse(gPenDisabledFore,rect);
			}
			if( Checked )
			{
				// Shrinks the box by 4 pixels on each side for the dot: 13 becomes 5.
				rect.Inflate(-4,-4);
				if(OverDown || !Enabled)
				{
					g.DrawEllipse(this.gPenDisabledFore,rect);
					g.FillEllipse(this.gBrushDisabledFore,rect);
				}
				else
				{
					g.DrawEllipse(this.gPenButton,rect);
					g.FillEllipse(this.gBrushButton,rect);
				}
			}

			int left = indent.Left + 5 + size;
			string text = this.Text;
			string hintText = this.GetHintText();
			// The text box starts after the circle and is shifted up one pixel.
			Rectangle rectText = new Rectangle(client.Left + left, client.Top-1, client.Width - left, client.Height);
			int width1, width2;
			SizeF sze = g.MeasureString(text, Font);
			width1 = (int)Math.Ceiling(sze.Width)+1;
			width2 = (int)Math.Ceiling(g.MeasureString(hintText,Font).Width)+1;
			if( Enabled )
				g.DrawString(text,Font,gBrushFore,rectText,gSFCenter);
			else
				g.DrawString(text,Font,gBrushDisabledFore,rectText,gSFCenter);

			// The hint is drawn only if the space left after the text is at least the smaller of
			// 30 and the hint's width. Example: width 150, text left 19 and text width 62 leave 69
			// pixels. A 90-pixel hint needs only 30, so it is drawn and cut with an ellipsis.
			if( client.Width - rectText.Left - width1 >= Math.Min(30,width2) )
			{
				rectText = new Rectangle(rectText.Left + width1, rectText.Top, client.Width - rectText.Left - width1, rectText.Height);
				g.DrawString(hintText,Font,Brushes.Gray,rectText,gSFCenter);
			}
		}
	}
}
