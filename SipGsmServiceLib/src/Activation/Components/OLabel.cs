/*
 * A Label that paints itself and can force single-line output. With NoWrap off, it only applies
 * its text-rendering hint and lets the base Label paint. With NoWrap on, it draws Text itself into
 * the client rectangle in ForeColor, using a StringFormat taken from CGraphicA.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

using SipGsmServiceLib;

namespace SipGsmServiceLib.Activation.Components
{
	/// <summary>
	/// Замена стандартной метки с контролем интерфейса
	/// </summary>
	public class OLabel : Label
	{
		#region Public constructors

		public OLabel()
		{
			this.SetStyle(  ControlStyles.UserPaint
						  | ControlStyles.Selectable
						  | ControlStyles.UserMouse
						  | ControlStyles.AllPaintingInWmPaint
						  | ControlStyles.DoubleBuffer
						  , true);

			// The font comes from CGraphicA at its default size when the label is built, and a
			// Font set later in the designer replaces it.
			this.Font = CGraphicA.GetFont( CGraphicA.DefaultFontSize );
		}

		#endregion
		#region Properties / GUI

		private TextRenderingHint   m_TextRendering = CGraphicA.CurrentTextRendering;
		[Category("Appearance")]
		[DefaultValue(TextRenderingHint.ClearTypeGridFit)]
		public   TextRenderingHint  TextRendering    { get{return m_TextRendering;} set{m_TextRendering = value;} }

		private bool                m_NoWrap = false;
		[Category("Appearance"), DefaultValue(false)]
		public   bool               NoWrap           { get{return m_NoWrap;} set{m_NoWrap=value;} }

		#endregion

		#region Events

		protected override void OnPaint( PaintEventArgs e )
		{
			// The hint is set on the Graphics before either branch draws, so it applies to both
			// the custom and the base painting.
			e.Graphics.TextRenderingHint = m_TextRendering;

			if( m_NoWrap ) // Если надо выводим на одну строку, если нет, то даем это выполнить дефолтному обработчику
			{
				StringFormat sf = CGraphicA.SF_NearNear_dots;
				Brush txtFgBrush = 
					new SolidBrush( this.ForeColor );

				e.Graphics.DrawString( this.Text, this.Font, txtFgBrush, this.ClientRectangle, sf );
				// The brush is created for each paint and disposed as soon as the text is drawn.
				txtFgBrush.Dispose();
			}
			else
				base.OnPaint( e );
		}

		#endregion
	}
}
