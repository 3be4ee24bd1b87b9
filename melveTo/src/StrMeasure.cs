/*
 * Measures and draws text with GDI through P/Invoke. It holds a device context from a 1x1 bitmap
 * for measuring, plus a selected font handle. SetFont builds a LOGFONT, creates the font or reuses
 * it from a static cache, and selects it into the measuring context. StrLen and CharLen then add
 * up ABC glyph widths in that context. DrawString selects the same font into a context passed in
 * by the caller and draws with ExtTextOut. DrawStringDots uses StrLen to shorten text to a width
 * and add an ellipsis.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections;

namespace melveTo
{
	public class StrMeasure:IDisposable
	{
		//ExtTextOutOptions
		private const Int32 ETO_OPAQUE   = 0x0002;
		private const Int32 ETO_CLIPPED   = 0x0004;
		private const Int32 ETO_GLYPH_INDEX   = 0x0010;
		private const Int32 ETO_RTLREADING   = 0x0080;
		private const Int32 ETO_NUMERICSLOCAL   = 0x0400;
		private const Int32 ETO_NUMERICSLATIN   = 0x0800;
		private const Int32 ETO_IGNORELANGUAGE   = 0x1000;
		private const Int32 ETO_PDY   = 0x2000;

		//Font Quality.
		private const byte DEFAULT_QUALITY         =  0;
		private const byte DRAFT_QUALITY           =  1;
		private const byte PROOF_QUALITY           =  2;
		private const byte NONANTIALIASED_QUALITY  =  3;
		private const byte ANTIALIASED_QUALITY     =  4;
		private const byte CLEARTYPE_QUALITY	   =  5;
		private const byte CLEARTYPE_NATURAL_QUALITY = 6;

		//Font Weights
		private const Int32 FW_DONTCARE        =  0;
		private const Int32 FW_THIN            =  100;
		private const Int32 FW_EXTRALIGHT      =  200;
		private const Int32 FW_LIGHT           =  300;
		private const Int32 FW_NORMAL          =  400;
		private const Int32 FW_MEDIUM          =  500;
		private const Int32 FW_SEMIBOLD        =  600;
		private const Int32 FW_BOLD            =  700;
		private const Int32 FW_EXTRABOLD       =  800;
		private const Int32 FW_HEAVY           =  900;

		/// <summary>
		/// The bitmap and Graphics exist only to supply hdc, which stays checked out from gr until
		/// Dispose releases it.
		/// </summary>
		private Bitmap bmp;
		private Graphics gr;
		IntPtr hdc;
		[DllImport("gdi32.dll")]
		public static extern int SetBkMode(IntPtr hdc, int iBkMode);

		[DllImport("gdi32.dll", EntryPoint="SelectObject")]
		private static extern IntPtr SelectFont(IntPtr hdc, IntPtr hfont);


		struct ABCFLOAT
		{
			public float abcfA;
			public float abcfB;
			public float abcfC;
		}

		[DllImport("gdi32.dll")]
		private static extern bool GetCharABCWidthsFloatW(IntPtr hdc,
			uint iFirstChar, uint iLastChar, ref ABCFLOAT lpABCF);

		/// <summary>
		/// One buffer is used for every width query, and it is read straight after each call.
		/// </summary>
		ABCFLOAT	lpABCF;
		
		IntPtr		hfont = IntPtr.Zero;

		[DllImport("gdi32.dll")]
		private static extern IntPtr SetTextColor(IntPtr hdc, int crColor);
		
		[DllImport("gdi32.dll", EntryPoint="ExtTextOutW", CharSet=CharSet.Unicode)]
		private static extern bool ExtTextOut(IntPtr hdc, int nXStart, int nYStart, uint fuOptions,
			ref RECT lprc, string lpszString, int cbString, [In] int[] lpDx);

		[DllImport("gdi32.dll")]
		private static extern void DeleteObject(IntPtr obj);
		
		
		/// <summary>
		/// The cache is static, so all instances share font handles. A font made by one instance is
		/// reused by the others.
		/// </summary>
		private static Hashtable hashFont = new Hashtable ();

		public void SetFont (System.Drawing.FontFamily fontFamily, float fontSize, System.Drawing.FontStyle fontStyle) 
		{
			// The key joins the family name, size and numeric style. Any change to one of these
			// creates a new handle.
			string sfont = fontFamily.Name+"_51067_"+fontSize+"_43704_"+(int)fontStyle;
			if (hashFont.Contains(sfont)) 
			{
				hfont = (IntPtr)hashFont[sfont];
			} 
			else 
			{
				lplf.lfFaceName = fontFamily.Name;
				// A negative lfHeight asks GDI for a font by character height, so a size of 11
				// becomes -11.
				lplf.lfHeight = -(int)(fontSize);
				// Each test is true only when that style bit is set. For example, Bold|Italic
				// gives weight 700 and italic 1.
				lplf.lfWeight = (fontStyle | System.Drawing.FontStyle.Bold) == fontStyle ? FW_BOLD : FW_NORMAL;
				lplf.lfItalic = ((fontStyle | System.Drawing.FontStyle.Italic) == fontStyle) ? (byte)1 : (byte)0;
				lplf.lfUnderline = ((fontStyle | System.Drawing.FontStyle.Underline) == fontStyle) ? (byte)1 : (byte)0;
				lplf.lfStrikeOut = ((fontStyle | System.Drawing.FontStyle.Strikeout) == fontStyle) ? (byte)1 : (byte)0;
				hfont = CreateFontIndirectW(ref lplf);
				hashFont[sfont] = hfont;
			}

			// Selecting the font into the measuring context is what makes later StrLen and CharLen
			// calls measure with this font.
			SelectFont(hdc, hfont);
		}
		
		private LOGFONT lplf = new LOGFONT();

		//      typedef struct tagLOGFONT { // lf 
		//              LONG lfHeight; 
		//              LONG lfWidth; 
		//              LONG lfEscapement; 
		//              LONG lfOrientation; 
		//              LONG lfWeight; 
		//              BYTE lfItalic; 
		//              BYTE lfUnderline; 
		//              BYTE lfStrikeOut; 
		//              BYTE lfCharSet; 
		//              BYTE lfOutPrecision; 
		//              BYTE lfClipPrecision; 
		//              BYTE lfQuality; 
		//              BYTE lfPitchAndFamily; 
		//              CHAR lfFaceName[LF_FACESIZE]; 
		//      } LOGFONT; 
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)] 
		private struct LOGFONT
		{ 
			public Int32 lfHeight; 
			public Int32 lfWidth; 
			public Int32 lfEscapement; 
			public Int32 lfOrientation; 
			public Int32 lfWeight; 
			public byte lfItalic; 
			public byte lfUnderline; 
			public byte lfStrikeOut; 
			public byte lfCharSet; 
			public byte lfOutPrecision; 
			public byte lfClipPrecision; 
		    public byte lfQuality; 
			public byte lfPitchAndFamily; 

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)] 
			public string lfFaceName;
		};
 
		[DllImport("gdi32.dll",CharSet=CharSet.Unicode)] 
		private static extern IntPtr CreateFontIndirectW(ref LOGFONT lplf);

		/// <summary>
		/// init
		/// </summary>
		public StrMeasure()
		{
			// The quality is set before the first SetFont so that fonts created by this instance
			// use it.
			lplf.lfQuality = CLEARTYPE_NATURAL_QUALITY;
			bmp = new Bitmap(1,1);
			gr = Graphics.FromImage(bmp);
			hdc = gr.GetHdc();
			SetFont (new FontFamily("Microsoft Sans Serif"), 11, FontStyle.Regular);
		}

		struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		private RECT r = new RECT();

		/// <summary>
		/// Return length of symbol
		/// </summary>
		/// <param name="c">symbol</param>
		/// <returns>length</returns>
		public float CharLen(char c)
		{
			uint uc = c;
			GetCharABCWidthsFloatW(hdc, uc,uc, ref lpABCF);
			// The A, B and C widths add up to the character's advance width.
			return (lpABCF.abcfA+lpABCF.abcfB+lpABCF.abcfC);
		}

		/// <summary>
		/// Return length of symbol
		/// </summary>
		/// <param name="Unicode">symbol</param>
		/// <returns>length</returns>
		public float CharLen(uint Unicode)
		{
			GetCharABCWidthsFloatW(hdc, Unicode,Unicode, ref lpABCF);
			return (lpABCF.abcfA+lpABCF.abcfB+lpABCF.abcfC);
		}

		/// <summary>
		/// Return length of string
		/// </summary>
		public float StrLen(string s)
		{
			float len = 0;
			// Each UTF-16 code unit is measured on its own and the widths are added, so no kerning
			// is applied.
			for (int i=0; i<s.Length; ++i)
			{
				uint c  = s[i];
				GetCharABCWidthsFloatW(hdc, c,c, ref lpABCF);
				len+=(lpABCF.abcfA+lpABCF.abcfB+lpABCF.abcfC);
			}
			return len;
		}


		

		/// <summary>
		/// Рисует строку s
		/// x,y поправки
		/// </summary>
		public void DrawString(IntPtr hdc, string s, Color color, float x, float y)
		{
			// The caller's context may have another font selected, so this one is selected again
			// before drawing.
			SelectFont(hdc, hfont);

			// Packs the colour as a GDI COLORREF with red in the low byte. For example,
			// RGB(77,85,88) becomes 77 + 85*256 + 88*65536 = 5789005.
			SetTextColor(hdc, color.R + (color.G<<8) + (color.B<<16));
			// An options value of 0 means the rectangle argument is not used.
			ExtTextOut(hdc, (int)x, (int)y, 0, ref r, s, s.Length, null);
		}

		/// <summary>
		/// Рисует строку s, заканчив ее троеточием если она не вмещается в допустимые рамки width
		/// Если отрисовалось в полном виде - вернет true
		/// Если не уместилась - вернет false
		/// </summary>
		public bool DrawStringDots(IntPtr hdc, string s, Color color, float x, float y, float width)
		{
			// Nothing is drawn when the width cannot hold even the ellipsis.
			if (width<0) return false;
			float dotslen = StrLen("...");
			if (width < dotslen) return false;
			
			if (StrLen(s)+dotslen>width)
			{
				do 
				{
					// Characters are dropped from the end one at a time, measuring again after
					// each, until the text plus "..." fits.
					s = s.Remove(s.Length-1,1);
				} while (StrLen(s) + dotslen > width);
				// Passing an empty array to TrimEnd removes trailing whitespace, so the ellipsis
				// follows the last visible character.
				DrawString(hdc, s.TrimEnd(new char[]{})+"...", color, x, y);
				return false;
			} 
			else 
			{
				DrawString(hdc,s,color,x,y);
				return true;
			}
		}



		public bool IsDisposed 
		{
			get { return m_IsDisposed;}
		}

		public void Dispose()
		{
			try
			{
				// Any exception from releasing the context is swallowed, so the Graphics and
				// bitmap are still disposed.
				gr.ReleaseHdc(hdc);
			}
			catch {}
			gr.Dispose();
			bmp.Dispose();
			m_IsDisposed = true;
		}
		public bool m_IsDisposed = false;
	}
}
