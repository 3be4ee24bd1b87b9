/*
 * Wraps a borderless TextBox inside a container that paints its own background and one-pixel
 * border. The inner box sits inside the border plus fixed margins, is refitted on every resize and
 * follows the container's back and fore colours. Text, font, length, password and read-only
 * members pass straight through to it, and its TextChanged, LostFocus and KeyDown events are
 * re-raised as the container's own. When disabled, the inner box is hidden so only the
 * DisabledColor surface shows. While DrawInvisible is set and the control is hidden, a handler on
 * the parent's Paint event draws that same surface at the control's position.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

using SipGsmServiceLib;

namespace SipGsmServiceLib.Activation.Components
{
	/// <summary>
	/// Заменяет стандартный TextBox.
	/// Это контейнер, а внутри находится textbox без рамки, отображающий только текст.
	/// </summary>
	public class OTextBox : Control
	{
		/// <summary>
		/// Created in the constructor and parented to this control; every text-related member below
		/// reads or writes it.
		/// </summary>
		private TextBox             txt = null;

		#region Public constructors

		public OTextBox()
		{
			txt = new TextBox();

			SetStyle(  ControlStyles.UserPaint 
					 | ControlStyles.AllPaintingInWmPaint 
					 | ControlStyles.DoubleBuffer
					, true);

			Size      = new Size(100, 20);
			BackColor = Color.White;

			// this.Text goes through the override below, which already returns txt.Text.
			txt.Text           = this.Text;
			txt.BorderStyle    = BorderStyle.None;
			// One pixel for the border plus each margin. With the default 100x20 size and margins
			// 2, 2, 2, 1, this gives x=3, y=3, width 94 and height 15.
			txt.Bounds         = new Rectangle(1+LeftMargin, 1+TopMargin, Width-2-LeftMargin-RightMargin, Height- 2-TopMargin-BottomMargin );
			txt.BackColor      = BackColor;
			txt.Parent         = this;
			txt.Visible        = true;

			txt.TextChanged   += new EventHandler(txt_TextChanged);
			txt.LostFocus     += new EventHandler(txt_LostFocus);
			txt.KeyDown       += new KeyEventHandler(txt_KeyDown);

            // The inner box has no font of its own set, so it takes this as an ambient font from
            // its parent; UsedFont sets the inner box's font directly.
            Font = new Font("Tahoma", 12, FontStyle.Regular, GraphicsUnit.Pixel);
		}

		#endregion
		#region Properties / GUI

		/// <summary>
		/// Gaps between the painted border and the inner text box, used by both the constructor and
		/// OnResize.
		/// </summary>
		private int             LeftMargin   = 2;
		private int             TopMargin    = 2;
		private int             RightMargin  = 2;
		private int             BottomMargin = 1;
		
		private Color           m_BorderColor = Color.Black;
		[ System.ComponentModel.Category("Appearance") ]
		public   Color          BorderColor
		{ 
			get { return m_BorderColor; } 
			set
			{
				m_BorderColor = value;
				Invalidate();
			}
		}

        /// <summary>
        /// Background used while Enabled is false.
        /// </summary>
        private Color           m_DisabledColor = Color.FromArgb(240, 241, 245);
        [System.ComponentModel.Category("Appearance")]
        public Color DisabledColor
        {
            get { return m_DisabledColor; }
            set
            {
                m_DisabledColor = value;
                Invalidate();
            }
        }

        [System.ComponentModel.Category("Appearance")]
		public bool Multiline
		{
			get { return txt.Multiline; }
			set { txt.Multiline = value; }
		}

		[System.ComponentModel.Category("Behavior")]
		public char PasswordChar
		{
			get { return txt.PasswordChar; }
			set { txt.PasswordChar = value; }
		}

		/// <summary>
		/// Рисование контрола и его бордера.
		/// </summary>
		private void PaintMethod(Graphics g, Rectangle client)
		{
			g.SmoothingMode = SmoothingMode.None;

			if( Enabled )
			{
				// Подложка.
				Brush bckgr = new SolidBrush( this.BackColor );
				Pen border  = new Pen       ( m_BorderColor  );

				g.FillRectangle( bckgr,
					new Rectangle(client.Left, client.Top, client.Width, client.Height) );

				// Width-1 and Height-1 keep the right and bottom edges of the outline inside the
				// client area, because DrawRectangle covers one pixel beyond the given size.
				g.DrawRectangle( border, client.Left, client.Top, 
					client.Width-1, client.Height-1 );

				border.Dispose();
				bckgr.Dispose();
			}
			else
			{
				// Подложка меняет свой цвет на DisabledColor.
				Brush bckgr = new SolidBrush( DisabledColor );
                // Keeps BorderColor's RGB but takes DisabledColor's alpha, so with the default
                // opaque DisabledColor the border looks the same as when enabled.
                Pen border = new Pen(Color.FromArgb(DisabledColor.A, m_BorderColor));

				g.FillRectangle( bckgr,
					new Rectangle(client.Left, client.Top, client.Width, client.Height) );

				g.DrawRectangle( border, client.Left, client.Top,
					client.Width-1, client.Height-1 );

				border.Dispose();
				bckgr.Dispose();
			}
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			// The surface is painted before base.OnPaint so that Paint event handlers draw on top
			// of it.
			PaintMethod(e.Graphics, ClientRectangle);
			base.OnPaint (e);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
			txt.Dispose();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Same formula as in the constructor, so the margins stay fixed while the inner box
			// stretches with the container.
			txt.Bounds = new Rectangle(1+LeftMargin, 1+TopMargin, Width-2-LeftMargin-RightMargin, Height- 2-TopMargin-BottomMargin );
			Invalidate();
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			txt.BackColor = BackColor;
			Invalidate();
			base.OnBackColorChanged (e);
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged (e);
			txt.ForeColor = this.ForeColor;
		}

		public override string Text
		{
			get { return txt.Text; }
			set 
			{
				// Null is stored as an empty string.
				if( value != null )
					txt.Text = value;
				else
					txt.Text = "";
			}
		}


		public Font UsedFont
		{
			get { return txt.Font; }
			set 
			{
				// Null falls back to a CGraphicA font of size 8.25.
				if( value != null )
					txt.Font = value;
				else
					txt.Font = CGraphicA.GetFont(8.25F); 
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			txt.Focus();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// Hiding the inner box leaves only the painted DisabledColor surface visible.
			txt.Visible = Enabled;
			Invalidate();
			base.OnEnabledChanged(e);
		}

		[System.ComponentModel.Category("Behavior")]
		public int MaxLengths
		{
			get { return txt.MaxLength; }
			set { txt.MaxLength = value; }
		}

		public void SelectAll()
		{
			txt.SelectAll();
		}

		public void Select(int start, int length)
		{
			txt.Select(start, length);
		}

		[System.ComponentModel.Category("Behavior")]
		public bool ReadOnly
		{
			get { return txt.ReadOnly; }
			set { txt.ReadOnly = value; }
		}
		#endregion

		#region Events

		/// <summary>
		/// Built on first use by parentPaintDelegate and reused for each subscribe and unsubscribe
		/// on the parent's Paint event.
		/// </summary>
		private PaintEventHandler m_ParentPaintDelegate = null;
	
		#region Properties
		private bool m_DrawInvisible;
		/// <summary>
		/// Включает или отключает режим отображения невидимого контрола.
		/// </summary>
		[ System.ComponentModel.Category("Appearance")
		, System.ComponentModel.DefaultValue(false)
		]
		public bool DrawInvisible
		{
			get { return m_DrawInvisible; }
			set
			{
				m_DrawInvisible = value;
				Invalidate();
			}
		}
		#endregion

		#region OnParentChanged
		private Control prevParent = null; 
		/// <summary>
		/// Moves the Paint subscription from the previous parent to the new one, and prevParent
		/// remembers which parent to detach next time.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			if( prevParent != null )
				prevParent.Paint -= parentPaintDelegate;
			prevParent = this.Parent;
			if( prevParent != null )
				prevParent.Paint += parentPaintDelegate;
			base.OnParentChanged (e);
		}
		#endregion
		#region parentPaint
		private void ParentPaint(object sender, PaintEventArgs e)
		{
			// The control's bounds in the parent's coordinates, the space that the parent's
			// Graphics and ClipRectangle use.
			Rectangle rThis = new Rectangle( this.Left
				, this.Top
				, this.Width
				, this.Height
				);

			bool intersects = 
				Rectangle.Intersect(e.ClipRectangle, rThis) != Rectangle.Empty;

			// Draws only when DrawInvisible is on, the control is hidden and the repainted area
			// overlaps the control. For example, a clip of (0,0,50,50) skips a control at (60,10).
			if(this.DrawInvisible && ! this.Visible)
				if( intersects )
					PaintMethod( e.Graphics, rThis );

		}
		private PaintEventHandler parentPaintDelegate
		{
			get
			{
				if(m_ParentPaintDelegate == null)
					m_ParentPaintDelegate = new PaintEventHandler(ParentPaint);
				return m_ParentPaintDelegate;
			}
		}
		#endregion

		#region OnLocationChanged

		protected override void OnLocationChanged(EventArgs e)
		{
			this.Invalidate();
			// A hidden control's surface is drawn by the parent, so the parent must repaint for
			// the surface to move with the control.
			if(this.DrawInvisible && ! this.Visible && prevParent != null)
				prevParent.Refresh();
			base.OnLocationChanged (e);
		}

		#endregion
		#region OnSizeChanged

		protected override void OnSizeChanged(EventArgs e)
		{
			// As with a move, a resized hidden surface can only be redrawn through the parent.
			if(this.DrawInvisible && ! this.Visible && prevParent != null)
				prevParent.Refresh();
			base.OnSizeChanged (e);
		}

		#endregion

		#endregion

		#region Events connectors

		/// <summary>
		/// Re-raises the inner box's events as this control's own, so subscribers to the container
		/// see typing, focus loss and key presses.
		/// </summary>
		private void txt_TextChanged(object sender, EventArgs e)
		{
			this.OnTextChanged(e);
		}

		private void txt_LostFocus(object sender, EventArgs e)
		{
			this.OnLostFocus(e);
		}

		private void txt_KeyDown(object sender, KeyEventArgs e)
		{
			this.OnKeyDown(e);
		}

		#endregion
	}
}
