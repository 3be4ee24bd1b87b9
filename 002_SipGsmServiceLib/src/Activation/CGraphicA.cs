using System.Collections;
using System.Drawing;
using System.Drawing.Text;

namespace SipGsmServiceLib.Activation
{
	/// <summary>
	/// Shared fonts, colours and text settings of the activation wizard's controls.
	/// </summary>
	public static class CGraphicA
	{
		public const float DefaultFontSize = 8.25f;

		public static readonly Color ColorBorder = Color.FromArgb(72, 93, 110);
		public static readonly Color ColorFore = Color.FromArgb(56, 52, 49);
		public static readonly Color ColorMain = Color.FromArgb(23, 107, 167);

		public static TextRenderingHint CurrentTextRendering = TextRenderingHint.ClearTypeGridFit;

		private static Hashtable m_Fonts = new Hashtable();

		/// <summary>
		/// Near-aligned both ways, cut with an ellipsis where the text does not fit.
		/// </summary>
		public static StringFormat SF_NearNear_dots
		{
			get
			{
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Near;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				return sf;
			}
		}

		public static Font GetFont(float size)
		{
			return GetFont("Tahoma", size, FontStyle.Regular);
		}

		/// <summary>
		/// Fonts are made once for each name, size and style, and shared.
		/// </summary>
		public static Font GetFont(string name, float size, FontStyle style)
		{
			string key = name + "#" + size + "#" + style;
			lock (m_Fonts)
			{
				Font font = m_Fonts[key] as Font;
				if (font == null)
				{
					font = new Font(name, size, style);
					m_Fonts[key] = font;
				}
				return font;
			}
		}
	}
}
