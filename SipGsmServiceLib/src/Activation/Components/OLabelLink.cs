/*
 * Gives a LinkLabel the same paint scheme as OLabel, with a configurable text-rendering hint and a
 * NoWrap switch. When NoWrap is set, the text is drawn as plain ForeColor text through DrawString
 * and base LinkLabel painting is skipped for that paint. Otherwise the base control draws as
 * usual.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using SipGsmServiceLib;

namespace SipGsmServiceLib.Activation.Components
{
	/// <summary>
	/// Метка c гиперлинком
	/// </summary>
	public class OLabelLink : LinkLabel
	{
		#region Public constructors

		public OLabelLink()
		{
			this.SetStyle(  ControlStyles.UserPaint
						  | ControlStyles.Selectable
						  | ControlStyles.UserMouse
						  | ControlStyles.AllPaintingInWmPaint
						  | ControlStyles.DoubleBuffer
						  , true);

			// The font is taken from CGraphicA at its default size during construction.
			this.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
		}

		#endregion

		private TextRenderingHint m_TextRendering = CGraphicA.CurrentTextRendering;
		[Category("Appearance")]
        [DefaultValue(TextRenderingHint.ClearTypeGridFit)]
		public  TextRenderingHint TextRendering
		{ get{return m_TextRendering;}set{m_TextRendering = value;} }

        private bool m_NoWrap = false;
		[Category("Appearance"), DefaultValue(false)]
		public   bool NoWrap            { get{return m_NoWrap;} set{m_NoWrap=value;} }

		protected override void OnPaint( PaintEventArgs e )
		{
			// The hint is set before the branch, so base.OnPaint receives a Graphics that already
			// carries it.
			e.Graphics.TextRenderingHint = m_TextRendering;

			if( m_NoWrap ) // Если надо выводим на одну строку, если нет, то даем это выполнить дефолтному обработчику
			{
				StringFormat sf =         CGraphicA.SF_NearNear_dots;
				Brush txtFgBrush = 
					new SolidBrush( this.ForeColor );

				e.Graphics.DrawString( this.Text, this.Font, txtFgBrush, this.ClientRectangle, sf );
				// The brush exists only for this paint and is disposed right after the text is
				// drawn.
				txtFgBrush.Dispose();
			}
			else
				base.OnPaint( e );

		}
	}
}
