/*
 * Lays out and paints a small HTML subset, or plain text with line breaks, inside a rectangle on a
 * Graphics device context, and reports which link lies under a point. Draw first rewrites Text
 * into a few one-letter tags. parseHtmlTag then strips each tag from the text and records where it
 * sat. A word loop builds one EasyText run per word or space, with its line, style, colour,
 * alignment and link. A final loop paints the runs with alignment offsets and records link
 * rectangles, which IsLink reads afterwards. TextHeight repeats the same layout without painting,
 * and both need Font set first because its derived metrics drive line height.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace melveTo
{
	/// <summary>
	/// Public fields are read at the start of each Draw or TextHeight call, so a change takes
	/// effect on the next call. Font must be assigned through the property so that the derived
	/// metrics are refreshed.
	/// </summary>
	public class LinkText : IDisposable
	{
		/// <summary>
		/// Draw needs this to be set. Draw takes a device context from it with GetHdc and releases
		/// it at the end. Dispose disposes it.
		/// </summary>
		public Graphics Graphics;
		/// <summary>
		/// Packed into a GDI colour value and set as the device context background colour before
		/// painting.
		/// </summary>
		public Color BackColor = Color.White;
		public Color ColorDefaultText = Color.Black;
		/// <summary>
		/// Used for an opening link that has no style colour of its own, and so for the text inside
		/// such a link.
		/// </summary>
		public Color ColorDefaultLink = Color.DarkBlue;
		public String Text = "";
		/// <summary>
		/// Words wrap when they would reach Right, and line n starts at Top plus n line heights.
		/// With the default value, lines run from x 20 to x 280.
		/// </summary>
		public Rectangle Rectangle = new Rectangle(20,20,260,400);
		/// <summary>
		/// When true, Text is parsed as HTML even if it is not wrapped in an html element.
		/// </summary>
		public bool HTMLOnly = false;
		/// <summary>
		/// This and the next two fields are derived from Font by SetFontVars and stay zero until
		/// Font is set.
		/// </summary>
		private float m_LineHeight = 0f;
		private float m_TopMargin = 0f;
		private float m_FontSizeInPixels = 0;
		/// <summary>
		/// Backing field for Font. Draw and TextHeight return early while it is null, and Dispose
		/// disposes it.
		/// </summary>
		private Font m_Font = null;

		[DllImport("gdi32.dll")]
		private static extern int SetBkMode(IntPtr hdc, int iBkMode);

		/// <summary>
		/// Takes a colour with red in the low byte; Draw builds that value from BackColor.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int SetBkColor(IntPtr hdc, int BackColor);

		/// <summary>
		/// One entry per opening a tag, created by parseHtmlTag in document order, so the n-th link
		/// opened in Text is Links[n - 1].
		/// </summary>
		private class Link
		{
			public String Href = "";
			public String Title = "";
			public Color Color = Color.FromArgb(50, 50, 50, 50);
			/// <summary>
			/// RectangleF boxes, one per painted run inside the link, added by the render loop of
			/// Draw and tested by IsLink.
			/// </summary>
			public ArrayList Rectangles = new ArrayList();
		}

		/// <summary>
		/// Parsed form of one tag. The opening tags pushed on Draw's open-tag stack are the same
		/// objects as those in the tag array. Renaming one to Noname on close therefore also hides
		/// it from the backward colour and alignment scans.
		/// </summary>
		private class HTMLTag
		{
			/// <summary>
			/// Inherit leaves a font style flag as the outer tags set it; Set and Unset force the
			/// flag on or off.
			/// </summary>
			public enum AttrValue { Inherit, Unset, Set }
			/// <summary>
			/// Noname is the default when parseHtmlTag meets an unhandled name. Draw also assigns
			/// it to an opening tag once its closing tag arrives.
			/// </summary>
			public enum TagName { Noname = 0, A, B, I, S, U, Span, P, Br, Center }
			public enum TextAlign { Inherit, Left, Right, Center, Justify }
			/// <summary>
			/// Offset of the tag in the text after every tag has been removed. The text between two
			/// consecutive indexes forms one segment of words.
			/// </summary>
			public int Index;
			public TagName Tagname;
			public TextAlign Align;
			public bool OpenTag = true;
			public bool ColorIsSet = false;
			public Color Color = Color.FromArgb(100, 100, 100, 100);
			public AttrValue Underline = AttrValue.Inherit;
			public AttrValue StrikeOut = AttrValue.Inherit;
			public AttrValue Italic = AttrValue.Inherit;
			public AttrValue Bold = AttrValue.Inherit;
		}

		/// <summary>
		/// One laid-out run, holding a single word or a single space, positioned before alignment
		/// is applied.
		/// </summary>
		private class EasyText
		{
			/// <summary>
			/// Unshifted x; the render loop adds the right, centre or justify offset to it.
			/// </summary>
			public float Left;
			public float Top;
			public float Width;
			/// <summary>
			/// Zero-based line number, also used as the index into the per-line spare-width and
			/// space-count lists.
			/// </summary>
			public int Line;
			/// <summary>
			/// Number of spaces on the line up to and including this run; justify shifts the run by
			/// that share of the spare width.
			/// </summary>
			public int SpaceCount;
			public String Text = "";
			public Color Color;
			public HTMLTag.TextAlign Align = HTMLTag.TextAlign.Left;
			public FontStyle FontStyle;
			public FontFamily FontFamily;
			public float FontSize = 0f;
			/// <summary>
			/// Index into Links, or -1 when the run is not inside a link.
			/// </summary>
			public int LinkPos = -1;
		}

		/// <summary>
		/// Rebuilt by every Draw: cleared, refilled by parseHtmlTag, then given rectangles while
		/// painting.
		/// </summary>
		private ArrayList Links = new ArrayList();
		/// <summary>
		/// Draw returns immediately when this is false.
		/// </summary>
		private bool m_AllowDraw = true;

		/// <summary>
		/// Returns the first link, in opening order, that has a rectangle from the latest Draw
		/// containing the point. href and title are emptied first, so they stay empty when the
		/// result is false. Before any Draw there are no rectangles, so the result is false.
		/// </summary>
		public bool IsLink(int x, int y, ref String href, ref String title)
		{
			href = "";
			title = "";
			for (int i = 0; i < Links.Count; i++)
			{
				Link link = Links[i] as Link;
				for (int j = 0; j < link.Rectangles.Count; j++)
				{
					if (((RectangleF)link.Rectangles[j]).Contains(x, y))
					{
						href = link.Href;
						title = link.Title;
						return true;
					}
				}
			}
			return false;
		}

		public Font Font
		{
			get { return m_Font; }
			// Assigning the same object returns early. Any other value refreshes the line metrics,
			// so the value must not be null.
			set
			{
				if (m_Font == value) return;
				m_Font = value;
				SetFontVars();
			}
		}

		private void SetFontVars()
		{
			// Worked numbers: a font of 8.25 points gives a size of 11, a line height of 14.3 and
			// a top margin of 1.43.
			m_FontSizeInPixels = m_Font.SizeInPoints * 11f / 8.25f;
			m_LineHeight = m_FontSizeInPixels * 1.3f;
			// Each run is painted this far above its line top.
			m_TopMargin = m_LineHeight / 10f;
		}

		/// <summary>
		/// Builds the tag list, lays out the runs, then paints them. Does nothing unless Text,
		/// Graphics and Font are all set.
		/// </summary>
		public void Draw()
		{
			if (!m_AllowDraw)
				return;

			if ((Text == null) || (Text == "") || (Graphics == null) || (m_Font == null)) return;

			// parseHtmlTag refills Links below, so no rectangles from an earlier draw remain.
			Links.Clear();

			String htmltext = Text;

			HTMLTag[] HTMLTags = new HTMLTag[0];

			MatchCollection matches;
			// HTML handling applies when HTMLOnly is set, or when the trimmed text starts with an
			// html tag and ends with a closing html tag. Otherwise the text is treated as plain
			// text with line breaks.
			if (HTMLOnly || Regex.IsMatch(htmltext.Trim(), @"^<html.*>.*</html.*>$", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				// Removes any n, c or f tags already present in the input, so the only tags with
				// these names are the ones produced by the next three rewrites.
				htmltext = Regex.Replace(htmltext, @"<[ncf](\s[^<]*>|>)", "", RegexOptions.IgnoreCase);
				// Every br tag, with or without attributes, becomes the one-letter break tag n.
				htmltext = Regex.Replace(htmltext, @"<br[^<]*>", "<n>", RegexOptions.IgnoreCase);
				// center becomes c, keeping any closing slash and any attributes.
				htmltext = Regex.Replace(htmltext, @"<(/?)center([^<]*)>", "<$1c$2>", RegexOptions.IgnoreCase);
				// span and font both become f, so the style attribute of a font tag is read the
				// same way as that of a span.
				htmltext = Regex.Replace(htmltext, @"<(/?)(?:span|font)([^<]*)>", "<$1f$2>", RegexOptions.IgnoreCase);
				// Drops every tag whose name is not one of the handled one-letter names, along with
				// closing tags outside that set, so only those names reach parseHtmlTag.
				htmltext = Regex.Replace(htmltext, @"<(?![abuincpsf][\s>]|/)[^<]*>", "", RegexOptions.IgnoreCase);
				htmltext = Regex.Replace(htmltext, @"</(?![abuicpsf][\s>])[^<]*>", "", RegexOptions.IgnoreCase);
				// Whitespace is collapsed before &nbsp; is replaced. The resulting U+00A0 is
				// therefore kept, and because Split uses only ' ' it joins the words on either
				// side.
				htmltext = Regex.Replace(htmltext, @"\s+", " ");
				htmltext = htmltext.Replace("&nbsp;", '\xa0'.ToString());
				// A tag with a space on both sides loses the space after it. For example, 'a <b>
				// c' becomes 'a <b>c', so the next segment does not start with a space.
				htmltext = Regex.Replace(htmltext, @" (</?[abuincpsf][^<]*>) ", " $1", RegexOptions.IgnoreCase);
				// Group 1 holds the tag name with an optional slash; group 2 holds the attribute
				// text that parseHtmlTag reads.
				matches = Regex.Matches(htmltext, @"<(/?[abuincpsf])([^<]*)>", RegexOptions.IgnoreCase);
			}
			else
			{
				// Plain text: each newline, with or without a carriage return before it, becomes a
				// break tag, and runs of spaces shrink to one. Only n tags are recognized, so any
				// other angle-bracket text is drawn as written.
				htmltext = Regex.Replace(htmltext, @"[\r]?\n", "<n>");
				htmltext = htmltext.Trim();
				htmltext = Regex.Replace(htmltext, @" +", " ");
				matches = Regex.Matches(htmltext, @"<(/?[n])([^<]*)>", RegexOptions.IgnoreCase);
			}
			// Tags must be parsed in match order, because parseHtmlTag finds each tag with IndexOf
			// in a text from which all earlier tags are already gone. For 'a<b>bc</b>d' the tags
			// get indexes 1 and 3, and the text becomes 'abcd'.
			HTMLTags = new HTMLTag[matches.Count];
            int i = 0;
            for (i = 0; i < matches.Count; i++)
                parseHtmlTag(ref htmltext, matches, HTMLTags, i);
			// The device context stays held until ReleaseHdc at the end of Draw, and all painting
			// in between goes through it.
			IntPtr hdc = Graphics.GetHdc();
			// GDI expects red in the lowest byte and blue in the third byte. For example, white
			// gives 255 + 65280 + 16711680 = 16777215.
			int _BackColor = BackColor.R + (BackColor.G << 8) + (BackColor.B << 16);
			SetBkColor(hdc, _BackColor);

			Color color = ColorDefaultText;

			// lines holds the text of each laid-out line; only its count and its last entry drive
			// the layout.
			StringCollection lines = new StringCollection();
			lines.Add(""); // 1-ая строка пустая

			// curpos is the offset in the tag-free text where the next segment starts; curleft is
			// the x where the next run goes.
			int curpos = 0;
			float curleft = Rectangle.Left;
			FontFamily fontfamily = m_Font.FontFamily;
			float fontsize = m_FontSizeInPixels;
			FontStyle fontstyle_default = m_Font.Style;
			FontStyle fontstyle = fontstyle_default;
			// sm measures each word in the current style and later paints the runs. SetFont is
			// called again whenever the style changes.
			StrMeasure sm = new StrMeasure();
			sm.SetFont(fontfamily, fontsize, fontstyle);

			// Align is the fallback used when no enclosing tag sets an alignment; curAlign is
			// stamped on each new run.
			HTMLTag.TextAlign Align = HTMLTag.TextAlign.Left;
			HTMLTag.TextAlign curAlign = Align;

			// The stack of open tags has a fixed size of 1024. More tags than that open at once
			// throw IndexOutOfRangeException, which Draw does not catch.
			HTMLTag[] HTMLTagsOpen = new HTMLTag[1024];
			int HTMLTagsOpenCount = 0;

			// Counts the opening links seen so far. A run's LinkPos is this count minus one, which
			// matches the order in which parseHtmlTag added to Links.
			int HTMLTagId = 0;

			bool thisIsLink = false;

			int HTMLTagsCount = HTMLTags.Length;
			// Easies holds every run. lineJWidths and JSpacesInLines get one entry per line, in
			// line order, holding that line's spare width and its space count.
			ArrayList Easies = new ArrayList();
			ArrayList lineJWidths = new ArrayList();
			ArrayList JSpacesInLines = new ArrayList();
			int spaceCount = 0;
			// Runs once more than there are tags. Each pass lays out the segment before tag i and
			// then applies tag i; the last pass lays out the text after the last tag.
			for (i = 0; i <= HTMLTagsCount; i++)
			{
				String s;
				Int32 HTMLTagIndex;
				if (i < HTMLTagsCount)
				{
					HTMLTag htmltag = HTMLTags[i];
					HTMLTagIndex = htmltag.Index;
					// Indexes never decrease, so the segment is empty when two tags sit at the
					// same offset.
					s = htmltext.Substring(curpos, HTMLTagIndex - curpos);
					if (HTMLTagIndex > curpos)
						curpos = HTMLTagIndex;
				}
				else
				{
					s = htmltext.Substring(curpos);
				}

				// Splitting on a single space turns a leading or trailing space into an empty
				// word: ' ab ' yields '', 'ab' and ''. The U+00A0 produced from &nbsp; is not a
				// separator.
				String[] words = s.Split(new [] { ' ' });
				for (int w = 0; w < words.Length; w++)
				{
					String word = words[w];
					if (word != "")
					{
						float wordwidth = sm.StrLen(word);
						// The first word on a line is always placed, even when it is wider than
						// the rectangle, so one long word overflows instead of wrapping forever.
						// Any other word wraps when it would end at or beyond Right.
						if ((lines[lines.Count - 1].Length == 0) || ((curleft + wordwidth) < Rectangle.Right))
						{
							lines[lines.Count - 1] = 
								lines[lines.Count - 1] + word;
							EasyText et = new EasyText();
							et.Color = color;
							et.Text = word;
                            et.Left = curleft;
                            et.Line = lines.Count - 1;
                            et.Top = m_LineHeight * et.Line + Rectangle.Top;
							et.Width = wordwidth;
							et.FontStyle = fontstyle;
							et.FontFamily = fontfamily;
							et.FontSize = fontsize;
							// The number of spaces before this word on its line fixes its justify
							// shift.
							et.SpaceCount = spaceCount;
							et.Align = curAlign;
							if (thisIsLink) et.LinkPos = HTMLTagId - 1;
							Easies.Add(et);
							curleft += (float)wordwidth;
						}
						else // new line
						{
							// Wrap: the trailing space runs of the finished line are dropped, and
							// its spare width and space count are stored. The word then starts the
							// new line at Rectangle.Left with a space count of zero.
							lines.Add("");

							// Убираем конечные пробелы 
							
							int cnt = Easies.Count - 1;
							// Walks back from the newest run and stops at the first non-space.
							// Each space removed also gives back its width and its count.
							while (cnt >= 0)
							{
								EasyText Easy = Easies[cnt] as EasyText;
								if (Easy.Text == " ")
								{
									spaceCount--;
									curleft -= Easy.Width;
									Easies.Remove(Easy);
									cnt--;
								}
								else
								{
									cnt = -1;
								}
							}

							// Формируем ширину и количество пробелов строки

							lineJWidths.Add(Rectangle.Right - curleft);
							JSpacesInLines.Add(spaceCount);

							// Формируем первые элементы-слова для новой строки

							spaceCount = 0;
							curleft = Rectangle.Left;
							lines[lines.Count - 1] = 
								lines[lines.Count - 1] + word;
							EasyText et = new EasyText();
							et.Color = color;
							et.Text = word;
                            et.Left = curleft;
                            et.Line = lines.Count - 1;
                            et.Top = m_LineHeight * et.Line + Rectangle.Top;
                            et.Width = wordwidth;
							et.FontStyle = fontstyle;
							et.FontFamily = fontfamily;
							et.FontSize = fontsize;
							et.SpaceCount = 0;
							et.Align = curAlign;
							if (thisIsLink) et.LinkPos = HTMLTagId - 1;
							Easies.Add(et);
							curleft += (float)wordwidth;
						}
					}
					// A space run follows every word except the last of the segment, because the
					// split consumed a space there.
					if (w < words.Length - 1)
					{
						// Skips a space that would otherwise start an empty line, such as the
						// leading empty word of a segment at the start of a line.
						if ((word != "") || (w != 0) || (lines[lines.Count - 1].Length != 0))
						{
							// Skips the space when the line already ends with one, so a space just
							// before a tag and a space right after it do not double up.
							if (lines[lines.Count - 1][lines[lines.Count - 1].Length - 1] != ' ')
							{
								float spacewidth = sm.CharLen(' ');
								lines[lines.Count - 1] += ' ';
								spaceCount += 1;
								EasyText et = new EasyText();
								et.Color = color;
								et.Text = " ";
								// The space run is placed one unit right of curleft, but curleft
								// still advances by the full space width.
								et.Left = curleft + 1f;
                                et.Line = lines.Count - 1;
                                et.Top = m_LineHeight * et.Line + Rectangle.Top;
                                et.Width = spacewidth;
								et.FontStyle = fontstyle;
								et.FontFamily = fontfamily;
								et.FontSize = fontsize;
								et.SpaceCount = spaceCount;
								et.Align = curAlign;
								if (thisIsLink) et.LinkPos = HTMLTagId - 1;
								Easies.Add(et);
								curleft += (float)spacewidth;
							}
						}
					}
				}


				// After the segment, tag i updates the line state, the open-tag stack, the style,
				// the colour and the alignment for the next segment.
				if (i < HTMLTagsCount)
				{
					HTMLTag htmltag = HTMLTags[i];

					if (htmltag.OpenTag)
					{
						switch (htmltag.Tagname)
						{
							// A break always starts a new line, even after an empty one, so
							// consecutive breaks leave blank lines. Under justify, the finished
							// line stores a spare width of 0, so it is painted at natural spacing;
							// only wrapped lines are stretched.
							case HTMLTag.TagName.Br:
								{
									lines.Add("");
									// Убираем конечные пробелы 
									int cnt = Easies.Count - 1;
									while (cnt >= 0)
									{
										EasyText Easy = Easies[cnt] as EasyText;
										if (Easy.Text == " ")
										{
											spaceCount--;

											curleft -= Easy.Width;
											Easies.Remove(Easy);
											cnt--;
										}
										else
										{
											cnt = -1;
										}
									}

									// Формируем ширину и количество пробелов строки

									if (curAlign == HTMLTag.TextAlign.Justify)
										lineJWidths.Add(0f);
									else
										lineJWidths.Add(Rectangle.Right - curleft);
									JSpacesInLines.Add(spaceCount);
									spaceCount = 0;
									curleft = Rectangle.Left;
									break;
								}
							// A link does not break the line. It pushes itself on the stack,
							// advances the link count and marks the following runs as link runs
							// until its closing tag.
							case HTMLTag.TagName.A:
								{
									HTMLTagsOpen[HTMLTagsOpenCount++] = htmltag;
									HTMLTagId++;
									thisIsLink = true;
									break;
								}
							case HTMLTag.TagName.Center:
								{
									// A new line is started only if the current line has visible
									// text, so a c or p at the start of a line adds no blank line.
									// Either way, the next run starts at Rectangle.Left.
									if (lines[lines.Count - 1].Trim() != "") // Было слово или пробел
									{
										lines.Add("");
										// Убираем конечные пробелы
										int cnt = Easies.Count - 1;
										while (cnt >= 0)
										{
											EasyText Easy = Easies[cnt] as EasyText;
											if (Easy.Text == " ")
											{
												spaceCount--;
												curleft -= Easy.Width;
												Easies.Remove(Easy);
												cnt--;
											}
											else
											{
												cnt = -1;
											}
										}
										// Формируем ширину и количество пробелов строки
										lineJWidths.Add(Rectangle.Right - curleft);
										JSpacesInLines.Add(spaceCount);
									}
									spaceCount = 0;
									curleft = Rectangle.Left;
									HTMLTagsOpen[HTMLTagsOpenCount++] = htmltag;
									break;
								}
							// Handles lines the same way as c; a paragraph's alignment comes from
							// its text-align style and is picked up by the alignment scan below.
							case HTMLTag.TagName.P:
								{
									if (lines[lines.Count - 1].Trim() != "") // Было слово или пробел
									{
										lines.Add("");
										// Убираем конечные пробелы
										int cnt = Easies.Count - 1;
										while (cnt >= 0)
										{
											EasyText Easy = Easies[cnt] as EasyText;
											if (Easy.Text == " ")
											{
												spaceCount--;
												curleft -= Easy.Width;
												Easies.Remove(Easy);
												cnt--;
											}
											else
											{
												cnt = -1;
											}
										}
										// Формируем ширину и количество пробелов строки
										lineJWidths.Add(Rectangle.Right - curleft);
										JSpacesInLines.Add(spaceCount);
									}
									spaceCount = 0;
									curleft = Rectangle.Left;
									HTMLTagsOpen[HTMLTagsOpenCount++] = htmltag;
									break;
								}
							// Inline style tags only go on the stack; the style loop below
							// computes their effect.
							case HTMLTag.TagName.B:
							case HTMLTag.TagName.I:
							case HTMLTag.TagName.S:
							case HTMLTag.TagName.U:
							case HTMLTag.TagName.Span:
								{
									HTMLTagsOpen[HTMLTagsOpenCount++] = htmltag;
									break;
								}
						}
					}
					else
					{
						// Closing a link ends link runs; the colour scan below restores the text
						// colour.
						if (htmltag.Tagname == HTMLTag.TagName.A)
						{
							thisIsLink = false;
						}
						// Closing c or p always ends the current line, even an empty one, and
						// under justify that line keeps natural spacing.
						if ((htmltag.Tagname == HTMLTag.TagName.Center) || (htmltag.Tagname == HTMLTag.TagName.P))
						{
							lines.Add("");
							
							// Убираем конечные пробелы 
							
							int cnt = Easies.Count - 1;
							while (cnt >= 0)
							{
								EasyText Easy = Easies[cnt] as EasyText;
								if (Easy.Text == " ")
								{
									spaceCount--;
									curleft -= Easy.Width;
									Easies.Remove(Easy);
									cnt--;
								}
								else
								{
									cnt = -1;
								}
							}

							// Формируем ширину и количество пробелов строки

							if (curAlign == HTMLTag.TextAlign.Justify)
								lineJWidths.Add(0f);
							else
								lineJWidths.Add(Rectangle.Right - curleft);
							JSpacesInLines.Add(spaceCount);
							spaceCount = 0;
							curleft = Rectangle.Left;
						}
						// Finds the nearest open tag of the same kind and renames it to Noname
						// instead of removing it. An out-of-order close such as <b><i></b>
						// therefore leaves the bold entry under the italic one until the italic
						// closes too. The entry is the same object as in HTMLTags, so the backward
						// scans below skip it from now on.
						for (int j = HTMLTagsOpenCount - 1; j >= 0; j--)
						{
							if (HTMLTagsOpen[j].Tagname == htmltag.Tagname)
							{
								HTMLTagsOpen[j].Tagname = HTMLTag.TagName.Noname;
								break;
							}
						}
						// Closed tags at the top of the stack are popped.
						while ((HTMLTagsOpenCount > 0) && (HTMLTagsOpen[HTMLTagsOpenCount - 1].Tagname == HTMLTag.TagName.Noname))
							HTMLTagsOpenCount--;
					}

					// Выставляем значения, относящиеся к цвету, шрифтам, выравнивания для следующего blocка текста-слов

					FontStyle newfontstyle = fontstyle_default;
					// The style is rebuilt from the font's own style by applying each still-open
					// tag from outermost to innermost, so inner tags win. For a regular font, <b>
					// followed by <f style='font-weight:normal'> sets bold and then clears it,
					// giving regular.
					for (int j = 0; j < HTMLTagsOpenCount; j++)
					{
						if (HTMLTagsOpen[j].Tagname != HTMLTag.TagName.Noname)
						{
							if (HTMLTagsOpen[j].Bold == HTMLTag.AttrValue.Set)
								newfontstyle |= FontStyle.Bold;
							else if (HTMLTagsOpen[j].Bold == HTMLTag.AttrValue.Unset)
								newfontstyle &= ~FontStyle.Bold;

							if (HTMLTagsOpen[j].Italic == HTMLTag.AttrValue.Set)
								newfontstyle |= FontStyle.Italic;
							else if (HTMLTagsOpen[j].Italic == HTMLTag.AttrValue.Unset)
								newfontstyle &= ~FontStyle.Italic;

							if (HTMLTagsOpen[j].Underline == HTMLTag.AttrValue.Set)
								newfontstyle |= FontStyle.Underline;
							else if (HTMLTagsOpen[j].Underline == HTMLTag.AttrValue.Unset)
								newfontstyle &= ~FontStyle.Underline;

							if (HTMLTagsOpen[j].StrikeOut == HTMLTag.AttrValue.Set)
								newfontstyle |= FontStyle.Strikeout;
							else if (HTMLTagsOpen[j].StrikeOut == HTMLTag.AttrValue.Unset)
								newfontstyle &= ~FontStyle.Strikeout;
						}
					}
					// sm is reset only when the style actually changes, since every later
					// measurement uses it.
					if (newfontstyle != fontstyle)
					{
						fontstyle = newfontstyle;
						sm.SetFont(fontfamily, fontsize, fontstyle);
					}

					int pos;
					// An opening link uses its own colour, or ColorDefaultLink when it has none.
					// Otherwise the colour comes from the nearest earlier tag that set a colour,
					// or is an open link, and is still open.
					if ((htmltag.Tagname == HTMLTag.TagName.A) && (htmltag.OpenTag))
					{
						if (htmltag.ColorIsSet) color = htmltag.Color;
						else color = ColorDefaultLink;
					}
					else
					{
						// Trace for '<f style="color:red">x<a href="h">y</a>z</f>'. At the </a>,
						// the opening a is already Noname and the closing tag sets no colour, so
						// the scan reaches the red span and z is drawn red.
						pos = i;
						while ((pos >= 0) && (((HTMLTags[pos].ColorIsSet == false) && !((HTMLTags[pos].Tagname == HTMLTag.TagName.A) && HTMLTags[pos].OpenTag)) || (HTMLTags[pos].Tagname == HTMLTag.TagName.Noname)))
							pos--;
						// With no coloured or link tag still open, the default text colour
						// applies. An open link without a colour of its own gets the default link
						// colour.
						if (pos < 0) color = ColorDefaultText;
						else if (!HTMLTags[pos].ColorIsSet) color = ColorDefaultLink;
						else color = HTMLTags[pos].Color;
					}

					// Alignment uses the same kind of backward scan: the nearest tag, not yet
					// closed, that set an alignment, or else Align. Only an opening c, or a p with
					// text-align, ever sets one.
					pos = i;
					while ((pos >= 0) && ((HTMLTags[pos].Align == HTMLTag.TextAlign.Inherit) || (HTMLTags[pos].Tagname == HTMLTag.TagName.Noname)))
						pos--;
					if (pos < 0) curAlign = Align;
					else curAlign = HTMLTags[pos].Align;
				}
			}

			// After the last segment, the final line's trailing spaces are dropped and its entry
			// is added, so both per-line lists end with one entry for every line.
			int spcnt = Easies.Count - 1;
			while (spcnt >= 0)
			{
				EasyText Easy = Easies[spcnt] as EasyText;
				if (Easy.Text == " ")
				{
					spaceCount--;

					curleft -= Easy.Width;
					Easies.Remove(Easy);
					spcnt--;
				}
				else
				{
					spcnt = -1;
				}
			}
			if (curAlign == HTMLTag.TextAlign.Justify)
				lineJWidths.Add(0f);
			else
				lineJWidths.Add(Rectangle.Right - curleft);
			JSpacesInLines.Add(spaceCount);

			// Painting: each run is drawn in its own font and shifted by its line's spare width
			// according to its alignment. Runs inside a link add their painted box to that Link.
			for (i = 0; i < Easies.Count; i++)
			{
				EasyText Easy = Easies[i] as EasyText;
				int curSpaceCount = (int)JSpacesInLines[Easy.Line];
				float lineSpace = (float)lineJWidths[Easy.Line];
				sm.SetFont(Easy.FontFamily, Easy.FontSize, Easy.FontStyle);
                float curtop = Easy.Top - m_TopMargin;
				switch (Easy.Align)
				{
					case HTMLTag.TextAlign.Left:
						{
							sm.DrawString(hdc, Easy.Text, Easy.Color, Easy.Left, curtop);
							if (Easy.LinkPos != -1)
							{
								Link link = Links[Easy.LinkPos] as Link;
                                link.Rectangles.Add(new RectangleF(Easy.Left,curtop,Easy.Width,m_LineHeight));
							}
							break;
						}
					// Right shifts every run by the line's spare width. With a rectangle from 20
					// to 280 and a line ending at 200, the spare width is 80.
					case HTMLTag.TextAlign.Right:
						{
							sm.DrawString(hdc, Easy.Text, Easy.Color, lineSpace + Easy.Left, curtop);
							if (Easy.LinkPos != -1)
							{
								Link link = Links[Easy.LinkPos] as Link;
                                link.Rectangles.Add(new RectangleF(lineSpace + Easy.Left, curtop, Easy.Width, m_LineHeight));
							}
							break;
						}
					// Justify spreads the spare width over the line's spaces: a run with
					// SpaceCount k moves by spare * k / n. With a spare of 30 and 3 spaces, the
					// word after the second space moves by 20. A line with no spaces, or whose
					// spare width was stored as 0, is drawn unshifted.
					case HTMLTag.TextAlign.Justify:
						{
							if (curSpaceCount == 0)
							{
								sm.DrawString(hdc, Easy.Text, Easy.Color, Easy.Left, curtop);
								if (Easy.LinkPos != -1)
								{
									Link link = Links[Easy.LinkPos] as Link;
                                    link.Rectangles.Add(new RectangleF(Easy.Left, curtop, Easy.Width, m_LineHeight));
								}
							}
							else
							{
								// A widened space is filled by repeating the space glyph from the
								// end of the previous run up to its own shifted x, so underline
								// and strike-out stay continuous. prevLeft is 0 when no earlier
								// run exists on the same line.
								if (Easy.Text == " ")
								{
									float prevLeft;
									if (i == 0)
										prevLeft = 0;
									else
									{
										EasyText prvEasy = Easies[i - 1] as EasyText;
										if (prvEasy.Line != Easy.Line)
											prevLeft = 0;
										else
											prevLeft = prvEasy.Left + 
												(lineSpace * prvEasy.SpaceCount / curSpaceCount) + 
												prvEasy.Width;
									}
									float curLeft = 
										Easy.Left + 
										(lineSpace * Easy.SpaceCount / curSpaceCount);
									float tt = prevLeft;
									while (tt < curLeft) // ресуем все пробелы
									{
										sm.DrawString(hdc, Easy.Text, Easy.Color, tt, curtop);
										tt += Easy.Width;
									}
									sm.DrawString(hdc, Easy.Text, Easy.Color, curLeft, curtop);

									// The link box for a space spans the whole filled gap.
									if (Easy.LinkPos != -1)
									{
										Link link = Links[Easy.LinkPos] as Link;
                                        link.Rectangles.Add(new RectangleF(prevLeft, curtop, Easy.Width + curLeft - prevLeft, m_LineHeight));
									}
								}
								else
								{
									sm.DrawString(
										hdc,
										Easy.Text,
										Easy.Color,
										Easy.Left + (lineSpace * Easy.SpaceCount / curSpaceCount),
                                        curtop);

									if (Easy.LinkPos != -1)
									{
										Link link = Links[Easy.LinkPos] as Link;
                                        link.Rectangles.Add(new RectangleF(Easy.Left + (lineSpace * Easy.SpaceCount / curSpaceCount), curtop, Easy.Width, m_LineHeight));
									}
								}
							}
							break;
						}
					// Center shifts each run by half the spare width, for example 40 for a spare
					// of 80.
					case HTMLTag.TextAlign.Center:
						{
							sm.DrawString(hdc, Easy.Text, Easy.Color, Easy.Left + lineSpace / 2, curtop);
							if (Easy.LinkPos != -1)
							{
								Link link = Links[Easy.LinkPos] as Link;
                                link.Rectangles.Add(new RectangleF(lineSpace / 2 + Easy.Left, curtop, Easy.Width, m_LineHeight));
							}
							break;
						}
				}
			}
			// sm is disposed before the device context is returned to Graphics.
			sm.Dispose();

			Graphics.ReleaseHdc(hdc);
		}

        /// <summary>
        /// Removes the first occurrence of match i from htmltext, which is this tag as long as all
        /// earlier matches were removed first, and stores an HTMLTag for it at position i. Opening
        /// a tags also add a Link, taking href and title from quoted attribute values.
        /// </summary>
        private void parseHtmlTag(ref string htmltext, MatchCollection matches, HTMLTag[] HTMLTags, int i)
        {
            int index = htmltext.IndexOf(matches[i].ToString());
            htmltext = htmltext.Remove(index, matches[i].Length);

            HTMLTag htmltag = new HTMLTag();
            htmltag.Index = index;
            switch (matches[i].Groups[1].ToString().ToLower())
            {
                case "n":
                    htmltag.Tagname = HTMLTag.TagName.Br;
                    break;
                case "a":
                    htmltag.Tagname = HTMLTag.TagName.A;
                    // Links are underlined by default; a text-decoration of none in their style
                    // clears this below.
                    htmltag.Underline = HTMLTag.AttrValue.Set;
                    Link link = new Link();
                    Match match =
                        Regex.Match(
                            matches[i].Groups[2].ToString(),
                            @"href\s*=\s*[""']([^""']*)[""']",
                            RegexOptions.IgnoreCase);
                    // href and title need single or double quotes; an unquoted value leaves the
                    // field empty.
                    if (match.Success) link.Href = match.Groups[1].ToString();
                    match =
                        Regex.Match(
                            matches[i].Groups[2].ToString(),
                            @"title\s*=\s*[""']([^""']*)[""']",
                            RegexOptions.IgnoreCase);
                    if (match.Success) link.Title = match.Groups[1].ToString();
                    Links.Add(link);
                    break;
                case "/a":
                    htmltag.Tagname = HTMLTag.TagName.A;
                    htmltag.OpenTag = false;
                    break;
                case "b":
                    htmltag.Tagname = HTMLTag.TagName.B;
                    htmltag.Bold = HTMLTag.AttrValue.Set;
                    break;
                case "/b":
                    htmltag.Tagname = HTMLTag.TagName.B;
                    htmltag.OpenTag = false;
                    break;
                case "u":
                    htmltag.Tagname = HTMLTag.TagName.U;
                    htmltag.Underline = HTMLTag.AttrValue.Set;
                    break;
                case "/u":
                    htmltag.Tagname = HTMLTag.TagName.U;
                    htmltag.OpenTag = false;
                    break;
                case "i":
                    htmltag.Tagname = HTMLTag.TagName.I;
                    htmltag.Italic = HTMLTag.AttrValue.Set;
                    break;
                case "/i":
                    htmltag.Tagname = HTMLTag.TagName.I;
                    htmltag.OpenTag = false;
                    break;
                case "c":
                    htmltag.Tagname = HTMLTag.TagName.Center;
                    htmltag.Align = HTMLTag.TextAlign.Center;
                    break;
                case "/c":
                    htmltag.Tagname = HTMLTag.TagName.Center;
                    htmltag.OpenTag = false;
                    break;
                case "s":
                    htmltag.Tagname = HTMLTag.TagName.S;
                    htmltag.StrikeOut = HTMLTag.AttrValue.Set;
                    break;
                case "p":
                    htmltag.Tagname = HTMLTag.TagName.P;
                    break;
                case "/p":
                    htmltag.Tagname = HTMLTag.TagName.P;
                    htmltag.OpenTag = false;
                    break;
                case "/s":
                    htmltag.Tagname = HTMLTag.TagName.S;
                    htmltag.OpenTag = false;
                    break;
                case "f":
                    htmltag.Tagname = HTMLTag.TagName.Span;
                    break;
                case "/f":
                    htmltag.Tagname = HTMLTag.TagName.Span;
                    htmltag.OpenTag = false;
                    break;
            }
            // Style rules are searched only when the attribute text contains 'style'. Each rule
            // must begin the style value or follow whitespace or a semicolon, and must end at
            // whitespace, a semicolon or the closing quote. So 'background-color' does not count
            // as color.
            if (matches[i].Groups[2].ToString().ToLower().IndexOf("style") != -1)
            {
                Match match =
                    Regex.Match(
                        matches[i].Groups[2].ToString(),
						@"style\s*=\s*[""'](?:[^\""']*\s+|[^\""']*;\s*|\s*)color\s*:\s*(#?[0-9a-f]{6}|red|green|blue|black|white|yellow|gray)(?:\s+[^\""']*|\s*;[^\""']*|\s*)[""']",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (match.Success)
                {
                    htmltag.ColorIsSet = true;
                    // Only the seven names in the pattern are recognized; any other name fails the
                    // match and leaves ColorIsSet false.
                    switch (match.Groups[1].ToString().ToLower())
                    {
                        case "red":
                            htmltag.Color = Color.Red;
                            break;
                        case "green":
                            htmltag.Color = Color.Green;
                            break;
                        case "blue":
                            htmltag.Color = Color.Blue;
                            break;
                        case "black":
                            htmltag.Color = Color.Black;
                            break;
                        case "white":
                            htmltag.Color = Color.White;
                            break;
                        case "yellow":
                            htmltag.Color = Color.Yellow;
                            break;
                        case "gray":
                            htmltag.Color = Color.Gray;
                            break;
                        default:
                            // A hex colour keeps its last six digits and gets an ff alpha prefix:
                            // '#1a2b3c' parses 'ff1a2b3c' into an opaque colour with red 26, green
                            // 43 and blue 60.
                            String colorcode = match.Groups[1].ToString().ToLower();
                            htmltag.Color =
                                Color.FromArgb(
                                    int.Parse(
                                        "ff" + colorcode.Substring(colorcode.Length - 6),
                                        System.Globalization.NumberStyles.HexNumber));
                            break;
                    }
                }
                match =
                    Regex.Match(
                        matches[i].Groups[2].ToString(),
						@"style\s*=\s*[""'](?:[^\""']*\s+|[^\""']*;\s*|\s*)text-decoration\s*:((?:\s*(?:underline|line-through|none))+)(?:\s+[^\""']*|\s*;[^\""']*|\s*)[""']",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (match.Success)
                {
                    String txtdec = match.Groups[1].ToString().ToLower();
                    // none is applied first, then underline and line-through, so 'none underline'
                    // ends with underline set. A u or s tag keeps its own decoration even when
                    // none is given.
                    if (txtdec.IndexOf("none") != -1)
                    {
                        if (htmltag.Tagname != HTMLTag.TagName.U) htmltag.Underline = HTMLTag.AttrValue.Unset;
                        if (htmltag.Tagname != HTMLTag.TagName.S) htmltag.StrikeOut = HTMLTag.AttrValue.Unset;
                    }
                    if (txtdec.IndexOf("underline") != -1)
                    {
                        htmltag.Underline = HTMLTag.AttrValue.Set;
                    }
                    if (txtdec.IndexOf("line-through") != -1)
                    {
                        htmltag.StrikeOut = HTMLTag.AttrValue.Set;
                    }
                }

                match =
                    Regex.Match(
                        matches[i].Groups[2].ToString(),
						@"style\s*=\s*[""'](?:[^\""']*\s+|[^\""']*;\s*|\s*)font-style\s*:((?:\s*(?:italic|none))+)(?:\s+[^\""']*|\s*;[^\""']*|\s*)[""']",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (match.Success)
                {
                    String fontstyle = match.Groups[1].ToString().ToLower();
                    // Same order as text-decoration: none clears italic except on an i tag, and
                    // italic then sets it.
                    if (fontstyle.IndexOf("none") != -1)
                    {
                        if (htmltag.Tagname != HTMLTag.TagName.I) htmltag.Italic = HTMLTag.AttrValue.Unset;
                    }
                    if (fontstyle.IndexOf("italic") != -1)
                    {
                        htmltag.Italic = HTMLTag.AttrValue.Set;
                    }
                }

                match =
                    Regex.Match(
                        matches[i].Groups[2].ToString(),
						@"style\s*=\s*[""'](?:[^\""']*\s+|[^\""']*;\s*|\s*)font-weight\s*:((?:\s*(?:bold|normal))+)(?:\s+[^\""']*|\s*;[^\""']*|\s*)[""']",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (match.Success)
                {
                    String fontweight = match.Groups[1].ToString().ToLower();
                    // normal clears bold except on a b tag, and bold then sets it.
                    if (fontweight.IndexOf("normal") != -1)
                    {
                        if (htmltag.Tagname != HTMLTag.TagName.B) htmltag.Bold = HTMLTag.AttrValue.Unset;
                    }
                    if (fontweight.IndexOf("bold") != -1)
                    {
                        htmltag.Bold = HTMLTag.AttrValue.Set;
                    }
                }

                // Alignment is read only for p tags, since c already carries Center.
                if (htmltag.Tagname == HTMLTag.TagName.P)
                {
                    match =
                        Regex.Match(
                            matches[i].Groups[2].ToString(),
							@"style\s*=\s*[""'](?:[^\""']*\s+|[^\""']*;\s*|\s*)text-align\s*:\s*(left|right|center|justify)(?:\s+[^\""']*|\s*;[^\""']*|\s*)[""']",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (match.Success)
                    {
                        String alignMode = match.Groups[1].ToString().ToLower();
                        switch (alignMode)
                        {
                            case "left":
                                htmltag.Align = HTMLTag.TextAlign.Left;
                                break;
                            case "right":
                                htmltag.Align = HTMLTag.TextAlign.Right;
                                break;
                            case "center":
                                htmltag.Align = HTMLTag.TextAlign.Center;
                                break;
                            case "justify":
                                htmltag.Align = HTMLTag.TextAlign.Justify;
                                break;
                            default:
                                htmltag.Align = HTMLTag.TextAlign.Inherit;
                                break;
                        }
                    }
                }
            }
            // Closing tags get no Link. The stored Index is where the tag sat in the tag-free
            // text.
            HTMLTags[i] = htmltag;
        }

		/// <summary>
		/// Repeats Draw's normalization, tag parsing and line layout without Graphics, links or
		/// colours, and returns the number of lines times the line height. Any exception during
		/// this returns 0.
		/// </summary>
		public float TextHeight()
		{
			try
			{
				// Blank text or a missing font gives 0.
				if ((Text == null) || (Text.Trim() == "") || (m_Font == null)) 
					return 0;

				String htmltext = Text;

				HTMLTag[] HTMLTags = new HTMLTag[0];

				MatchCollection matches;
				if (HTMLOnly || Regex.IsMatch(htmltext.Trim(), @"^<html.*>.*</html.*>$", RegexOptions.IgnoreCase | RegexOptions.Singleline))
				{
					htmltext = Regex.Replace(htmltext, @"<[ncf](\s[^<]*>|>)", "", RegexOptions.IgnoreCase);
					htmltext = Regex.Replace(htmltext, @"<br[^<]*>", "<n>", RegexOptions.IgnoreCase);
					htmltext = Regex.Replace(htmltext, @"<(/?)center([^<]*)>", "<$1c$2>", RegexOptions.IgnoreCase);
					htmltext = Regex.Replace(htmltext, @"<(/?)(?:span|font)([^<]*)>", "<$1f$2>", RegexOptions.IgnoreCase);
					htmltext = Regex.Replace(htmltext, @"<(?![abuincpsf][\s>]|/)[^<]*>", "", RegexOptions.IgnoreCase);
					htmltext = Regex.Replace(htmltext, @"</(?![abuicpsf][\s>])[^<]*>", "", RegexOptions.IgnoreCase);
					htmltext = Regex.Replace(htmltext, @"\s+", " ");
					htmltext = htmltext.Replace("&nbsp;", '\xa0'.ToString());
					htmltext = Regex.Replace(htmltext, @" (</?[abuincpsf][^<]*>) ", " $1", RegexOptions.IgnoreCase);
					matches = Regex.Matches(htmltext, @"<(/?[abuincpsf])([^<]*)>", RegexOptions.IgnoreCase);
				}
				else
				{
					htmltext = Regex.Replace(htmltext, @"[\r]?\n", "<n>");
					htmltext = htmltext.Trim();
					htmltext = Regex.Replace(htmltext, @" +", " ");
					matches = Regex.Matches(htmltext, @"<(/?[n])([^<]*)>", RegexOptions.IgnoreCase);
				}

				// Strips tags in order just as parseHtmlTag does, but creates no Link entries and
				// reads no colours.
				HTMLTags = new HTMLTag[matches.Count];
				for (int i = 0; i < matches.Count; i++)
				{
					int index = htmltext.IndexOf(matches[i].ToString());
					htmltext = htmltext.Remove(index, matches[i].Length);

					HTMLTag htmltag = new HTMLTag();
					htmltag.Index = index;
					switch (matches[i].Groups[1].ToString().ToLower())
					{
						case "n": 
							htmltag.Tagname = HTMLTag.TagName.Br; 
							break;
						case "a": 
							htmltag.Tagname = HTMLTag.TagName.A; 
							htmltag.Underline = HTMLTag.AttrValue.Set; 
							break;
						case "/a": 
							htmltag.Tagname = HTMLTag.TagName.A; 
							htmltag.OpenTag = false; 
							break;
						case "b": 
							htmltag.Tagname = HTMLTag.TagName.B; 
							htmltag.Bold = HTMLTag.AttrValue.Set; 
							break;
						case "/b": 
							htmltag.Tagname = HTMLTag.TagName.B; 
							htmltag.OpenTag = false; 
							break;
						case "u": 
							htmltag.Tagname = HTMLTag.TagName.U; 
							htmltag.Underline = HTMLTag.AttrValue.Set; 
							break;
						case "/u": 
							htmltag.Tagname = HTMLTag.TagName.U; 
							htmltag.OpenTag = false; 
							break;
						case "i": 
							htmltag.Tagname = HTMLTag.TagName.I; 
							htmltag.Italic = HTMLTag.AttrValue.Set; 
							break;
						case "/i": 
							htmltag.Tagname = HTMLTag.TagName.I; 
							htmltag.OpenTag = false; 
							break;
						case "c": 
							htmltag.Tagname = HTMLTag.TagName.Center; 
							htmltag.Align = HTMLTag.TextAlign.Center; 
							break;
						case "/c": 
							htmltag.Tagname = HTMLTag.TagName.Center; 
							htmltag.OpenTag = false; 
							break;
						case "s": 
							htmltag.Tagname = HTMLTag.TagName.S; 
							htmltag.StrikeOut = HTMLTag.AttrValue.Set; 
							break;
						case "p": 
							htmltag.Tagname = HTMLTag.TagName.P;
							break;
						case "/p": 
							htmltag.Tagname = HTMLTag.TagName.P; 
							htmltag.OpenTag = false; 
							break;
						case "/s": 
							htmltag.Tagname = HTMLTag.TagName.S; 
							htmltag.OpenTag = false; 
							break;
						case "f": 
							htmltag.Tagname = HTMLTag.TagName.Span; 
							break;
						case "/f": 
							htmltag.Tagname = HTMLTag.TagName.Span; 
							htmltag.OpenTag = false; 
							break;
					}
					if (matches[i].Groups[2].ToString().ToLower().IndexOf("style") != -1)
					{
						Match match = 
							Regex.Match(
								matches[i].Groups[2].ToString(), 
								@"style\s*=\s*[""'](?:[^\""']*\s+|[^\""']*;\s*|\s*)text-decoration\s*:((?:\s*(?:underline|line-through|none))+)(?:\s+[^\""']*|\s*;[^\""']*|\s*)[""']", 
								RegexOptions.IgnoreCase | RegexOptions.Singleline);
						if (match.Success)
						{
							String txtdec = match.Groups[1].ToString().ToLower();
							if (txtdec.IndexOf("none") != -1)
							{
								if (htmltag.Tagname != HTMLTag.TagName.U) htmltag.Underline = HTMLTag.AttrValue.Unset;
								if (htmltag.Tagname != HTMLTag.TagName.S) htmltag.StrikeOut = HTMLTag.AttrValue.Unset;
							}
							if (txtdec.IndexOf("underline") != -1)
							{
								htmltag.Underline = HTMLTag.AttrValue.Set;
							}
							if (txtdec.IndexOf("line-through") != -1)
							{
								htmltag.StrikeOut = HTMLTag.AttrValue.Set;
							}
						}

						match = 
							Regex.Match(
								matches[i].Groups[2].ToString(), 
								@"style\s*=\s*[""'](?:[^\""']*\s+|[^\""']*;\s*|\s*)font-style\s*:((?:\s*(?:italic|none))+)(?:\s+[^\""']*|\s*;[^\""']*|\s*)[""']", 
								RegexOptions.IgnoreCase | RegexOptions.Singleline);
						if (match.Success)
						{
							String fontstyleValue = match.Groups[1].ToString().ToLower();
							if (fontstyleValue.IndexOf("none") != -1)
							{
								if (htmltag.Tagname != HTMLTag.TagName.I) htmltag.Italic = HTMLTag.AttrValue.Unset;
							}
							if (fontstyleValue.IndexOf("italic") != -1)
							{
								htmltag.Italic = HTMLTag.AttrValue.Set;
							}
						}

						match = 
							Regex.Match(
								matches[i].Groups[2].ToString(), 
								@"style\s*=\s*[""'](?:[^\""']*\s+|[^\""']*;\s*|\s*)font-weight\s*:((?:\s*(?:bold|normal))+)(?:\s+[^\""']*|\s*;[^\""']*|\s*)[""']", 
								RegexOptions.IgnoreCase | RegexOptions.Singleline);
						if (match.Success)
						{
							String fontweight = match.Groups[1].ToString().ToLower();
							if (fontweight.IndexOf("normal") != -1)
							{
								if (htmltag.Tagname != HTMLTag.TagName.B) htmltag.Bold = HTMLTag.AttrValue.Unset;
							}
							if (fontweight.IndexOf("bold") != -1)
							{
								htmltag.Bold = HTMLTag.AttrValue.Set;
							}
						}

						if (htmltag.Tagname == HTMLTag.TagName.P)
						{
							match = 
								Regex.Match(
									matches[i].Groups[2].ToString(), 
									@"style\s*=\s*[""'](?:[^\""']*\s+|[^\""']*;\s*|\s*)text-align\s*:\s*(left|right|center|justify)(?:\s+[^\""']*|\s*;[^\""']*|\s*)[""']", 
									RegexOptions.IgnoreCase | RegexOptions.Singleline);
							if (match.Success)
							{
								String alignMode = match.Groups[1].ToString().ToLower();
								switch (alignMode)
								{
									case "left": 
										htmltag.Align = HTMLTag.TextAlign.Left; 
										break;
									case "right": 
										htmltag.Align = HTMLTag.TextAlign.Right;
										break;
									case "center": 
										htmltag.Align = HTMLTag.TextAlign.Center; 
										break;
									case "justify": 
										htmltag.Align = HTMLTag.TextAlign.Justify; 
										break;
									default: htmltag.Align = HTMLTag.TextAlign.Inherit; break;
								}
							}
						}
					}
					HTMLTags[i] = htmltag;
				}

				Color color = ColorDefaultText;
				StringCollection lines = new StringCollection();

				lines.Add(""); // 1-ая строка пустая

				int curpos = 0;
				float curleft = Rectangle.Left;
				FontFamily fontfamily = m_Font.FontFamily;
				float fontsize = m_FontSizeInPixels;
				FontStyle fontstyle_default = m_Font.Style;
				FontStyle fontstyle = fontstyle_default;
				// sm is used here only to measure widths, so line breaks match those of Draw for
				// the same Rectangle and Font.
				StrMeasure sm = new StrMeasure();
				sm.SetFont(fontfamily, fontsize, fontstyle);

				HTMLTag.TextAlign Align = HTMLTag.TextAlign.Left;
				HTMLTag.TextAlign curAlign = Align;

				HTMLTag[] HTMLTagsOpen = new HTMLTag[1024];
				int HTMLTagsOpenCount = 0;

				int HTMLTagsCount = HTMLTags.Length;
				ArrayList Easies = new ArrayList();
				ArrayList lineJWidths = new ArrayList();
				ArrayList JSpacesInLines = new ArrayList();
				int spaceCount = 0;
				for (int i = 0; i <= HTMLTagsCount; i++)
				{
					String s;
					Int32 HTMLTagIndex;
					if (i < HTMLTagsCount)
					{
						HTMLTag htmltag = HTMLTags[i];
						HTMLTagIndex = htmltag.Index;
						s = htmltext.Substring(curpos, HTMLTagIndex - curpos);
						// curpos is assigned without a check here; indexes never decrease, so the
						// result is the same as in Draw.
						curpos = HTMLTagIndex;
					}
					else
					{
						s = htmltext.Substring(curpos);
					}

					String[] words = s.Split(new [] { ' ' });
					for (int w = 0; w < words.Length; w++)
					{
						String word = words[w];
						if (word != "")
						{
							float wordwidth = sm.StrLen(word);
							if ((lines[lines.Count - 1].Length == 0) || ((curleft + wordwidth) < Rectangle.Right))
							{
								lines[lines.Count - 1] = 
									lines[lines.Count - 1] + word;
								EasyText et = new EasyText();
								et.Color = color;
								et.Text = word;
	                            et.Left = curleft;
	                            et.Line = lines.Count - 1;
	                            et.Top = m_LineHeight * et.Line + Rectangle.Top;
								et.Width = wordwidth;
								et.FontStyle = fontstyle;
								et.FontFamily = fontfamily;
								et.FontSize = fontsize;
								et.SpaceCount = spaceCount;
								et.Align = curAlign;
								Easies.Add(et);
								curleft += (float)wordwidth;
							}
							else // new line
							{
								lines.Add("");

								// Убираем конечные пробелы 

								int cnt = Easies.Count - 1;
								while (cnt >= 0)
								{
									EasyText Easy = Easies[cnt] as EasyText;
									if (Easy.Text == " ")
									{
										spaceCount--;

										curleft -= Easy.Width;
										Easies.Remove(Easy);
										cnt--;
									}
									else
									{
										cnt = -1;
									}
								}

								// Формируем ширину и количество пробелов строки

								lineJWidths.Add(Rectangle.Right - curleft);
								JSpacesInLines.Add(spaceCount);
	                            spaceCount = 0;
	                            curleft = Rectangle.Left;


								// Формируем первые элементы-слова для новой строки

								lines[lines.Count - 1] = 
									lines[lines.Count - 1] + word;
								EasyText et = new EasyText();
								et.Color = color;
								et.Text = word;
	                            et.Left = curleft;
	                            et.Line = lines.Count - 1;
	                            et.Top = m_LineHeight * et.Line + Rectangle.Top;
	                            et.Width = wordwidth;
								et.FontStyle = fontstyle;
								et.FontFamily = fontfamily;
								et.FontSize = fontsize;
								et.SpaceCount = 0;
								et.Align = curAlign;
								Easies.Add(et);
								curleft += (float)wordwidth;
							}
						}
						if (w < words.Length - 1)
						{
							if ((word != "") || (w != 0) || (lines[lines.Count - 1].Length != 0))
							{
								if (lines[lines.Count - 1][lines[lines.Count - 1].Length - 1] != ' ')
								{
									float spacewidth = sm.CharLen(' ');
									lines[lines.Count - 1] += ' ';
									spaceCount += 1;
									EasyText et = new EasyText();
									et.Color = color;
									et.Text = " ";
									// Here a space run starts at curleft; this affects positions
									// only, never widths or line breaks.
									et.Left = curleft;
	                                et.Line = lines.Count - 1;
	                                et.Top = m_LineHeight * et.Line + Rectangle.Top;
	                                et.Width = spacewidth;
									et.FontStyle = fontstyle;
									et.FontFamily = fontfamily;
									et.FontSize = fontsize;
									et.SpaceCount = spaceCount;
									et.Align = curAlign;
									Easies.Add(et);
									curleft += (float)spacewidth;
								}
							}
						}
					}


					if (i < HTMLTagsCount)
					{
						HTMLTag htmltag = HTMLTags[i];

						if (htmltag.OpenTag)
						{
							switch (htmltag.Tagname)
							{
								case HTMLTag.TagName.Br:
									{
										lines.Add("");
										// Убираем конечные пробелы 
										int cnt = Easies.Count - 1;
										while (cnt >= 0)
										{
											EasyText Easy = Easies[cnt] as EasyText;
											if (Easy.Text == " ")
											{
												spaceCount--;

												curleft -= Easy.Width;
												Easies.Remove(Easy);
												cnt--;
											}
											else
											{
												cnt = -1;
											}
										}

										// Формируем ширину и количество пробелов строки

										if (curAlign == HTMLTag.TextAlign.Justify)
											lineJWidths.Add(0f);
										else
											lineJWidths.Add(Rectangle.Right - curleft);
										JSpacesInLines.Add(spaceCount);
										spaceCount = 0;
										curleft = Rectangle.Left;
										break;
									}
								// Only the stack push matters here, since link state affects
								// colour and hit boxes, not height.
								case HTMLTag.TagName.A:
									{
										HTMLTagsOpen[HTMLTagsOpenCount++] = htmltag;
										break;
									}
								case HTMLTag.TagName.Center:
									{
										if (lines[lines.Count - 1].Trim() != "") // Было слово или пробел
										{
											lines.Add("");
											// Убираем конечные пробелы
											int cnt = Easies.Count - 1;
											while (cnt >= 0)
											{
												EasyText Easy = Easies[cnt] as EasyText;
												if (Easy.Text == " ")
												{
													spaceCount--;

													curleft -= Easy.Width;
													Easies.Remove(Easy);
													cnt--;
												}
												else
												{
													cnt = -1;
												}
											}
											// Формируем ширину и количество пробелов строки
											lineJWidths.Add(Rectangle.Right - curleft);
											JSpacesInLines.Add(spaceCount);
										}
										spaceCount = 0;
										curleft = Rectangle.Left;
										HTMLTagsOpen[HTMLTagsOpenCount++] = htmltag;
										break;
									}
								case HTMLTag.TagName.P:
									{
										if (lines[lines.Count - 1].Trim() != "") // Было слово или пробел
										{
											lines.Add("");
											// Убираем конечные пробелы
											int cnt = Easies.Count - 1;
											while (cnt >= 0)
											{
												EasyText Easy = Easies[cnt] as EasyText;
												if (Easy.Text == " ")
												{
													spaceCount--;

													curleft -= Easy.Width;
													Easies.Remove(Easy);
													cnt--;
												}
												else
												{
													cnt = -1;
												}
											}
											// Формируем ширину и количество пробелов строки
											lineJWidths.Add(Rectangle.Right - curleft);
											JSpacesInLines.Add(spaceCount);
										}
										spaceCount = 0;
										curleft = Rectangle.Left;
										HTMLTagsOpen[HTMLTagsOpenCount++] = htmltag;
										break;
									}
								case HTMLTag.TagName.B:
								case HTMLTag.TagName.I:
								case HTMLTag.TagName.S:
								case HTMLTag.TagName.U:
								case HTMLTag.TagName.Span:
									{
										HTMLTagsOpen[HTMLTagsOpenCount++] = htmltag;
										break;
									}
							}
						}
						else
						{
							if ((htmltag.Tagname == HTMLTag.TagName.Center) || (htmltag.Tagname == HTMLTag.TagName.P))
							{
								lines.Add("");
								// Убираем конечные пробелы 
								int cnt = Easies.Count - 1;
								while (cnt >= 0)
								{
									EasyText Easy = Easies[cnt] as EasyText;
									if (Easy.Text == " ")
									{
										spaceCount--;

										curleft -= Easy.Width;
										Easies.Remove(Easy);
										cnt--;
									}
									else
									{
										cnt = -1;
									}
								}

								// Формируем ширину и количество пробелов строки

								if (curAlign == HTMLTag.TextAlign.Justify)
									lineJWidths.Add(0f);
								else
									lineJWidths.Add(Rectangle.Right - curleft);
								JSpacesInLines.Add(spaceCount);
								spaceCount = 0;
								curleft = Rectangle.Left;
							}
							// Same rename-then-pop handling of closing tags as in Draw, so style
							// and alignment track Draw exactly.
							for (int j = HTMLTagsOpenCount - 1; j >= 0; j--)
							{
								if (HTMLTagsOpen[j].Tagname == htmltag.Tagname)
								{
									HTMLTagsOpen[j].Tagname = HTMLTag.TagName.Noname;
									break;
								}
							}
							while ((HTMLTagsOpenCount > 0) && (HTMLTagsOpen[HTMLTagsOpenCount - 1].Tagname == HTMLTag.TagName.Noname))
								HTMLTagsOpenCount--;
						}

						// Выставляем значения, относящиеся к шрифтам и выравниванию для следующего блока текста-слов

						FontStyle newfontstyle = fontstyle_default;
						for (int j = 0; j < HTMLTagsOpenCount; j++)
						{
							if (HTMLTagsOpen[j].Tagname != HTMLTag.TagName.Noname)
							{
								if (HTMLTagsOpen[j].Bold == HTMLTag.AttrValue.Set)
									newfontstyle |= FontStyle.Bold;
								else if (HTMLTagsOpen[j].Bold == HTMLTag.AttrValue.Unset)
									newfontstyle &= ~FontStyle.Bold;

								if (HTMLTagsOpen[j].Italic == HTMLTag.AttrValue.Set)
									newfontstyle |= FontStyle.Italic;
								else if (HTMLTagsOpen[j].Italic == HTMLTag.AttrValue.Unset)
									newfontstyle &= ~FontStyle.Italic;

								if (HTMLTagsOpen[j].Underline == HTMLTag.AttrValue.Set)
									newfontstyle |= FontStyle.Underline;
								else if (HTMLTagsOpen[j].Underline == HTMLTag.AttrValue.Unset)
									newfontstyle &= ~FontStyle.Underline;

								if (HTMLTagsOpen[j].StrikeOut == HTMLTag.AttrValue.Set)
									newfontstyle |= FontStyle.Strikeout;
								else if (HTMLTagsOpen[j].StrikeOut == HTMLTag.AttrValue.Unset)
									newfontstyle &= ~FontStyle.Strikeout;
							}
						}
						if (newfontstyle != fontstyle)
						{
							fontstyle = newfontstyle;
							sm.SetFont(fontfamily, fontsize, fontstyle);
						}

						int pos = i;
						while ((pos >= 0) && ((HTMLTags[pos].Align == HTMLTag.TextAlign.Inherit) || (HTMLTags[pos].Tagname == HTMLTag.TagName.Noname)))
							pos--;
						if (pos < 0) curAlign = Align;
						else curAlign = HTMLTags[pos].Align;
					}
				}

				int spcnt = Easies.Count - 1;
				while (spcnt >= 0)
				{
					EasyText Easy = Easies[spcnt] as EasyText;
					if (Easy.Text == " ")
					{
						spaceCount--;

						curleft -= Easy.Width;
						Easies.Remove(Easy);
						spcnt--;
					}
					else
					{
						spcnt = -1;
					}
				}

				// Формируем ширину и количество пробелов строки

				if (curAlign == HTMLTag.TextAlign.Justify)
					lineJWidths.Add(0f);
				else
					lineJWidths.Add(Rectangle.Right - curleft);
				JSpacesInLines.Add(spaceCount);

				sm.Dispose();

				// A trailing blank line is not counted unless the text ends with a break. For
				// '<p>x</p>' the lines are 'x' and '', and the result is one line height, 14.3 for
				// an 8.25-point font. Plain text 'x' followed by a newline counts both lines.
				if ((lines[lines.Count - 1].Trim() == "")
					&& (HTMLTagsCount > 0)
					&& (HTMLTags[HTMLTagsCount - 1].Tagname != HTMLTag.TagName.Br))
					return m_LineHeight * (lines.Count - 1);
				return m_LineHeight * (lines.Count);
			}
			catch
			{
				// Any exception, such as opening more tags than the stack holds, gives 0.
				return 0;
			}
		}

        /// <summary>
        /// Disposes the Graphics and Font assigned to this object and clears the fields; failures
        /// are ignored. A field is cleared only when its Dispose returns, so a second call skips
        /// whatever is already cleared.
        /// </summary>
        public void Dispose()
        {
            if (Graphics != null)
            {
                try
                {
                    Graphics.Dispose(); Graphics = null;
                }
                catch { }
            }
            
            if (m_Font != null)
            {
                try
                {
                    m_Font.Dispose(); m_Font = null;
                }
                catch { }
            }
        }
	}
}
