using System.Drawing;
using System.Windows.Forms;

using SipGsmServiceLib.Activation.Components;

namespace SipGsmServiceLib.Activation.Controls
{
	/// <summary>
	/// A wizard page of captioned fields under a header and a description, laid out from the top.
	/// </summary>
	public class LFieldsPage : UserControl
	{
		protected int m_Top;

		protected LFieldsPage(string header, string description, int descriptionHeight)
		{
			BackColor = Color.White;
			Size = new Size(384, 392);

			OLabel lblH1 = Label(8, 24, 16);
			lblH1.Font = CGraphicA.GetFont("Tahoma", 9.0F, FontStyle.Bold);
			lblH1.Text = header;
			Label(8, 44, descriptionHeight).Text = description;
			m_Top = 52 + descriptionHeight;
		}

		protected OLabel Label(int left, int top, int height)
		{
			OLabel label = new OLabel();
			label.ForeColor = Color.Black;
			label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			label.Bounds = new Rectangle(left, top, 360, height);
			label.Parent = this;
			return label;
		}

		/// <summary>
		/// A caption from captionLeft and a text box beside it, on the next row.
		/// </summary>
		protected OTextBox Field(string caption, int captionLeft)
		{
			OLabel label = Label(captionLeft, m_Top + 3, 16);
			// the caption keeps its width when the page is wider, so it stays clear of the box
			label.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			label.Width = 158 - captionLeft;
			label.Text = caption;
			OTextBox box = new OTextBox();
			box.BorderColor = CGraphicA.ColorBorder;
			box.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
			box.Bounds = new Rectangle(160, m_Top, 208, 20);
			box.Parent = this;
			m_Top += 28;
			return box;
		}
	}
}
