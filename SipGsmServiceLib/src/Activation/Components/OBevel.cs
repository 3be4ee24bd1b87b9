/*
 * Draws one line along a single edge of an otherwise empty control, with BevelType choosing the
 * edge and LineMargin insetting both ends. The control owns one Pen, and the colour and dash
 * properties change that pen in place. Each setter calls Invalidate so that the next OnPaint
 * redraws with the new values, and Dispose releases the pen.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SipGsmServiceLib;

namespace SipGsmServiceLib.Activation.Components
{
	/// <summary>
	/// Бевелишко для форм.
	/// </summary>
	public class OBevel : Control
	{
		#region Public constructors

		public OBevel()
		{
			// UserPaint with AllPaintingInWmPaint and DoubleBuffer makes all drawing happen in
			// OnPaint with no separate background erase. ResizeRedraw repaints the whole control
			// on resize, so the far end of the line follows the moving edge.
			SetStyle(  ControlStyles.UserPaint 
					 | ControlStyles.ResizeRedraw 
					 | ControlStyles.AllPaintingInWmPaint 
					 | ControlStyles.DoubleBuffer
					, true);

			Size = new Size(100,100);

			// The pen is created once and reused for every paint, and LineColor and LineDashStyle
			// change it in place.
			m_LinePen = new Pen( Color.Black );

		}

		#endregion
		private EBevelType      m_BevelType  = EBevelType.LineBottom;
		public   EBevelType      BevelType
		{ 
			get { return m_BevelType; } 
			set
			{
				m_BevelType = value;
				Invalidate();
			}
		}

		private Pen             m_LinePen;
		public   Color           LineColor
		{ 
			get { return m_LinePen.Color; } 
			set
			{
				m_LinePen.Color = value;
				Invalidate();
			}
		}
		public   DashStyle       LineDashStyle
		{ 
			get { return m_LinePen.DashStyle; } 
			set
			{
				// A Custom request is stored as Solid, so the getter then returns Solid rather
				// than Custom.
				if( value == DashStyle.Custom )
					m_LinePen.DashStyle = DashStyle.Solid;
				else
					m_LinePen.DashStyle = value;

				Invalidate();
			}
		}

		/// <summary>
		/// Расстояние линии от краев собственно контрола.
		/// </summary>
		private int m_LineMargin;
		public int LineMargin 
		{ 
			get{
				return m_LineMargin;
			}
			set{
				m_LineMargin = value;
				Invalidate();
			}
		}
	

		protected override void OnPaint( PaintEventArgs e)
		{
			base.OnPaint( e );
			switch( m_BevelType )
			{
				// Width-1 and Height-1 are the last pixel row and column inside the control. For
				// example, with Width 100, Height 20 and margin 5, the bottom line runs from
				// (5,19) to (94,19).
				case(EBevelType.LineBottom):
					e.Graphics.DrawLine(m_LinePen,   
						   this.m_LineMargin,
						   this.Height-1,
						   this.Width-1-this.m_LineMargin,
						   this.Height-1 );
					break;
				case(EBevelType.LineTop):
					e.Graphics.DrawLine(m_LinePen,   
						this.m_LineMargin,
						0,
						this.Width-1-this.m_LineMargin,
						0 );
					break;
				// The vertical cases apply the margin at the top and bottom ends instead of the
				// left and right.
				case(EBevelType.LineRight):
					e.Graphics.DrawLine(m_LinePen,   
						this.Width-1,
						this.m_LineMargin,
						this.Width-1,
						this.Height-1-this.m_LineMargin ); 
					break;
				case(EBevelType.LineLeft):
					e.Graphics.DrawLine(m_LinePen,   
						   0,
						   this.m_LineMargin,
						   0,
						   this.Height-1-this.m_LineMargin );
					break; 
				// Any other BevelType value draws nothing, which leaves the control blank.
				default:
					break;

			}
		}

		protected override void Dispose( bool disposing )
		{
			m_LinePen.Dispose();
			base.Dispose( disposing );
		}
	}
}
