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
		/// A new font each call: the caller owns it and may dispose it.
		/// </summary>
		public static Font GetFont(string name, float size, FontStyle style)
		{
			return new Font(name, size, style);
		}
	}
}
