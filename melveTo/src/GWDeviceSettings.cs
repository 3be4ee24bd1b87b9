using System;
using System.Drawing;
using System.Windows.Forms;
using SipGsmServiceLib;

namespace melveTo
{
	/// <summary>
	/// The modem settings editor: the gate mode, the SIP account, codecs and other settings of one
	/// modem's SipGsmConfig. EditValue fills the fields; SaveSettings writes them back into it.
	/// </summary>
	public class GWDeviceSettings : UserControl
	{
		public event ItemDeviceSettings.CheckPinHandler OnCheckPin;

		/// <summary>
		/// Parallel to CodecNames: combo index i stands for Codecs[i] in both UpdateEditValue and
		/// SaveSettings. Reordering one array without the other changes which codec gets saved.
		/// </summary>
		static readonly SipGsmConfig.SIP_CODEC[] Codecs = {
			SipGsmConfig.SIP_CODEC.SIP_CODEC_G711A, SipGsmConfig.SIP_CODEC.SIP_CODEC_G711U,
			SipGsmConfig.SIP_CODEC.SIP_CODEC_G729, SipGsmConfig.SIP_CODEC.SIP_CODEC_GSM };
		static readonly string[] CodecNames = { "G.711 A-law", "G.711 u-law", "G.729", "GSM 6.10" };
		/// <summary>
		/// The DTMF combo index is cast straight to SIP_DTMF_TYPE and back, so this order must
		/// follow that enum's numeric values.
		/// </summary>
		static readonly string[] DtmfNames = { "RFC 2833", "SIP INFO", "Inband" };

		PairGateConfig m_EditValue;

		GWRadioButton rbRouter, rbGate, rbReg, rbNoReg, rbProxySame, rbCidSrcCid, rbCidSrcSim, rbCidDstDisplay, rbCidDstFrom, rbKeepAlive, rbCommutate;
		GWTextBox tbDomain, tbDomainPort, tbUserName, tbLogin, tbPassword, tbLocalPort, tbProxy, tbProxyPort, tbSipNumber, tbGsmNumber, tbRegInterval, tbKeepAliveInterval;
		GWComboBox[] cbCodecs = new GWComboBox[4];
		GWComboBox cbDtmf;

		Font gFontTitle = new Font("Tahoma", 14, FontStyle.Bold, GraphicsUnit.Pixel);
		Font gFont = new Font("Tahoma", 11, FontStyle.Regular, GraphicsUnit.Pixel);
		Color gColorFore = Color.FromArgb(77, 85, 88);
		Color gColorHint = Color.FromArgb(140, 153, 161);

		GWPanel section;
		/// <summary>
		/// top is where the next section starts in this control. row is the y of the next control
		/// inside the current section.
		/// </summary>
		int top = 10, row;

		public GWDeviceSettings()
		{
			BackColor = Color.FromArgb(240, 241, 245);
			// The width must be set before the first Section call, because each section is Width -
			// 45 wide: 640 gives 595.
			Size = new Size(640, 100);

			Section(Lang.DevSet_Mode_Title);
			rbRouter = Radio(Lang.DevSet_Mode_Radio1, 15, 560);
			Hint(Lang.DevSet_Mode_Label1, 32, 30);
			rbGate = Radio(Lang.DevSet_Mode_Radio2, 15, 560);
			Hint(Lang.DevSet_Mode_Label2, 32, 30);
			Pair(rbRouter, rbGate);

			Section(Lang.DevSet_SIP_Title);
			tbDomain = Field(Lang.DevSet_SIP_Label1, Lang.DevSet_SIP_Label2);
			tbDomainPort = Field(Lang.DevSet_SIP_Label3, "");
			tbUserName = Field(Lang.DevSet_SIP_Label4, Lang.DevSet_SIP_Label5);
			Caption(Lang.DevSet_SIP_Label6);
			rbReg = Radio(Lang.DevSet_Reg, 200, 190);
			// Radio advanced row by 24. Stepping back puts the next button on the same line, to
			// the right.
			row -= 24;
			rbNoReg = Radio(Lang.DevSet_NoReg, 400, 180);
			Pair(rbReg, rbNoReg);
			tbLogin = Field(Lang.DevSet_SIP_Label7, Lang.DevSet_SIP_Label8);
			tbPassword = Field(Lang.DevSet_SIP_Label9, Lang.DevSet_SIP_Label10);
			tbLocalPort = Field(Lang.DevSet_SIP_Label11, "");
			tbProxy = Field(Lang.DevSet_SIP_Label12, "");
			rbProxySame = Toggle(Lang.DevSet_SIP_Label13, 200, 380);
			tbProxyPort = Field(Lang.DevSet_SIP_Label14, "");
			Caption(Lang.DevSet_SIP_Label15 + " " + Lang.DevSet_SIP_Label16);
			rbCidSrcCid = Radio(Lang.DevSet_SIP_Label17, 200, 400);
			rbCidSrcSim = Radio(Lang.DevSet_SIP_Label18, 200, 400);
			Pair(rbCidSrcCid, rbCidSrcSim);
			rbCidDstDisplay = Radio(Lang.DevSet_CidDstDisplay, 200, 400);
			rbCidDstFrom = Radio(Lang.DevSet_CidDstFrom, 200, 400);
			Pair(rbCidDstDisplay, rbCidDstFrom);
			tbSipNumber = Field(Lang.DevSet_SIP_Label19, "");
			Hint(Lang.DevSet_SIP_Label20, 15, 30);
			tbGsmNumber = Field(Lang.DevSet_SIP_Label21, "");
			Hint(Lang.DevSet_SIP_Label22, 15, 30);

			Section(Lang.DevSet_Codecs_Title);
			string[] codecCaptions = { Lang.DevSet_Codecs_Label1, Lang.DevSet_Codecs_Label2, Lang.DevSet_Codecs_Label3, Lang.DevSet_Codecs_Label4 };
			for (int i = 0; i < cbCodecs.Length; i++)
			{
				cbCodecs[i] = Combo(codecCaptions[i], CodecNames);
			}

			Section(Lang.DevSet_Other_Title);
			cbDtmf = Combo(Lang.DevSet_Other_Label1, DtmfNames);
			Hint(Lang.DevSet_Other_Label2, 200, 18);
			tbRegInterval = Field(Lang.DevSet_Other_Label3, Lang.DevSet_Other_Label4);
			Caption(Lang.DevSet_Other_Label5);
			rbKeepAlive = Toggle(Lang.DevSet_Other_Label6, 200, 120);
			// The same step back puts the interval box beside the toggle.
			row -= 24;
			tbKeepAliveInterval = Box(330, 60);
			Hint(Lang.DevSet_Other_Label7, 400, 24);
			Caption(Lang.DevSet_Other_Commut);
			rbCommutate = Toggle(Lang.DevSet_Other_Commut2, 200, 400);
			EndSection();
		}

		#region Layout

		void Section(string title)
		{
			// Closes the previous section first, so its height is final before the next one is
			// placed below it.
			EndSection();
			section = new GWPanel();
			section.BackColor = Color.White;
			section.Bounds = new Rectangle(15, top, Width - 45, 40);
			section.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			section.Parent = this;
			row = 8;
			Label label = Caption(title);
			label.Font = gFontTitle;
			label.Size = new Size(500, 20);
			// The title occupies rows 8 to 28, and controls start at 40.
			row = 40;
		}

		void EndSection()
		{
			// Before the first Section there is nothing to close.
			if (section == null) return;
			// Fits the section to its contents and grows the control to match. For example, a
			// section at top 10 with row 200 becomes 210 high and ends at 220, and the next
			// section starts at 232.
			section.Height = row + 10;
			top = section.Bottom + 12;
			Height = top;
		}

		Label Text(string text, Color color, Rectangle bounds)
		{
			Label label = new Label();
			label.Text = text;
			label.Font = gFont;
			label.ForeColor = color;
			label.Bounds = bounds;
			label.Parent = section;
			return label;
		}

		Label Caption(string text)
		{
			// Drawn 3 px lower to line up with a box on the same row. It does not advance row, so
			// the next control sits beside it.
			return Text(text, gColorFore, new Rectangle(15, row + 3, 180, 16));
		}

		/// <summary>
		/// A grey explanation from left to the section's right edge.
		/// </summary>
		void Hint(string text, int left, int top, int height)
		{
			// This overload leaves row unchanged. Field uses it to put the hint to the right of
			// its box.
			Text(text, gColorHint, new Rectangle(left, top, section.Width - left - 10, height)).Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
		}

		void Hint(string text, int left, int height)
		{
			Hint(text, left, row, height);
			row += height + 4;
		}

		GWTextBox Box(int left, int width)
		{
			GWTextBox box = new GWTextBox();
			box.BorderColor = gColorHint;
			box.Bounds = new Rectangle(left, row, width, 20);
			box.Parent = section;
			row += 26;
			return box;
		}

		GWTextBox Field(string caption, string hint)
		{
			Caption(caption);
			// The hint starts at 390, to the right of the box, which spans 200 to 380 on the same
			// row.
			if (hint.Length > 0) Hint(hint, 390, row + 3, 16);
			return Box(200, 180);
		}

		GWComboBox Combo(string caption, string[] names)
		{
			Caption(caption);
			GWComboBox combo = new GWComboBox();
			combo.BorderColor = gColorHint;
			combo.Items.AddRange(names);
			combo.Bounds = new Rectangle(200, row, 180, 22);
			combo.Parent = section;
			row += 28;
			return combo;
		}

		GWRadioButton Radio(string text, int left, int width)
		{
			GWRadioButton radio = new GWRadioButton();
			radio.Text = text;
			radio.Font = gFont;
			radio.ForeColor = gColorFore;
			radio.BackColor = Color.White;
			radio.Bounds = new Rectangle(left, row, width, 20);
			radio.Parent = section;
			row += 24;
			return radio;
		}

		/// <summary>
		/// Checking one of the two clears the other.
		/// </summary>
		static void Pair(GWRadioButton first, GWRadioButton second)
		{
			first.OnChecked += delegate { second.Checked = false; };
			second.OnChecked += delegate { first.Checked = false; };
		}

		/// <summary>
		/// A radio button that a second click clears again, for a yes/no setting.
		/// </summary>
		GWRadioButton Toggle(string text, int left, int width)
		{
			GWRadioButton radio = Radio(text, left, width);
			// Captured per button, so each toggle keeps its own state.
			bool wasChecked = false;
			// Records the state before the click can check the button. If it was already checked,
			// the release clears it.
			radio.MouseDown += delegate { wasChecked = radio.Checked; };
			radio.MouseUp += delegate { if (wasChecked) radio.Checked = false; };
			return radio;
		}

		#endregion

		public PairGateConfig EditValue
		{
			get { return m_EditValue; }
			set
			{
				// Setting the value refills every field. A null value, or one with a null Config,
				// leaves the fields showing the previous config.
				m_EditValue = value;
				UpdateEditValue();
			}
		}

		/// <summary>
		/// Shows the values of the edited config.
		/// </summary>
		public void UpdateEditValue()
		{
			if (m_EditValue == null || m_EditValue.Config == null) return;
			SipGsmConfig c = m_EditValue.Config;
			rbGate.Checked = c.GATE_WorkMode == SipGsmConfig.EGateMode.GATE;
			// Any mode other than GATE shows as router, and saving then writes ROUTER. The two CID
			// pairs below work the same way.
			rbRouter.Checked = !rbGate.Checked;
			tbDomain.Text = c.SIP_Domain;
			tbDomainPort.Text = c.SIP_DomainPort.ToString();
			tbUserName.Text = c.SIP_UserName;
			rbReg.Checked = c.SIP_Registration;
			rbNoReg.Checked = !c.SIP_Registration;
			tbLogin.Text = c.SIP_Login;
			tbPassword.Text = c.SIP_Password;
			tbLocalPort.Text = c.SIP_LocalPort.ToString();
			// An empty proxy checks the toggle. SaveSettings writes an empty proxy back whenever
			// the toggle is checked, whatever the box holds.
			rbProxySame.Checked = c.SIP_Proxy.Length == 0;
			tbProxy.Text = c.SIP_Proxy;
			tbProxyPort.Text = c.SIP_ProxyPort.ToString();
			rbCidSrcSim.Checked = c.GSM_CidFrom == SipGsmConfig.EGSM_CID_FROM.GSMCID_SIM;
			rbCidSrcCid.Checked = !rbCidSrcSim.Checked;
			rbCidDstDisplay.Checked = c.SIP_CidWhere == SipGsmConfig.ESIP_CID_WHERE.SIPCID_DISPLAYNAME;
			rbCidDstFrom.Checked = !rbCidDstDisplay.Checked;
			tbSipNumber.Text = c.GATE_SipDefaultNumber;
			tbGsmNumber.Text = c.GATE_GsmDefaultNumber;
			SipGsmConfig.SIP_CODEC[] codecs = { c.SIP_Codec1, c.SIP_Codec2, c.SIP_Codec3, c.SIP_Codec4 };
			for (int i = 0; i < cbCodecs.Length; i++)
			{
				// A codec that is not in Codecs gives -1, which leaves the combo without a
				// selection. SaveSettings then keeps the config's codec.
				cbCodecs[i].SelectedIndex = Array.IndexOf(Codecs, codecs[i]);
			}
			cbDtmf.SelectedIndex = (int)c.SIP_DtmfType;
			tbRegInterval.Text = c.SIP_RegistrationInterval.ToString();
			rbKeepAlive.Checked = c.SIP_KeepAlive;
			tbKeepAliveInterval.Text = c.SIP_KeepAliveInterval.ToString();
			rbCommutate.Checked = c.GATE_Sip2GsmCommutate;
		}

		/// <summary>
		/// Writes the fields into the edited config. A number field that does not hold a number
		/// keeps the config's value.
		/// </summary>
		public void SaveSettings()
		{
			if (m_EditValue == null || m_EditValue.Config == null) return;
			SipGsmConfig c = m_EditValue.Config;
			c.GATE_WorkMode = rbGate.Checked ? SipGsmConfig.EGateMode.GATE : SipGsmConfig.EGateMode.ROUTER;
			c.SIP_Domain = tbDomain.Text.Trim();
			ReadNumber(tbDomainPort, ref c.SIP_DomainPort);
			c.SIP_UserName = tbUserName.Text.Trim();
			c.SIP_Registration = rbReg.Checked;
			c.SIP_Login = tbLogin.Text.Trim();
			// The password is stored as typed, with leading and trailing spaces, unlike the
			// trimmed text fields.
			c.SIP_Password = tbPassword.Text;
			ReadNumber(tbLocalPort, ref c.SIP_LocalPort);
			c.SIP_Proxy = rbProxySame.Checked ? string.Empty : tbProxy.Text.Trim();
			ReadNumber(tbProxyPort, ref c.SIP_ProxyPort);
			c.GSM_CidFrom = rbCidSrcSim.Checked ? SipGsmConfig.EGSM_CID_FROM.GSMCID_SIM : SipGsmConfig.EGSM_CID_FROM.GSMCID_CID;
			c.SIP_CidWhere = rbCidDstDisplay.Checked ? SipGsmConfig.ESIP_CID_WHERE.SIPCID_DISPLAYNAME : SipGsmConfig.ESIP_CID_WHERE.SIPCID_FROM;
			c.GATE_SipDefaultNumber = tbSipNumber.Text.Trim();
			c.GATE_GsmDefaultNumber = tbGsmNumber.Text.Trim();
			// An empty selection is skipped, so the config keeps its codec instead of indexing
			// with -1.
			if (cbCodecs[0].SelectedIndex >= 0) c.SIP_Codec1 = Codecs[cbCodecs[0].SelectedIndex];
			if (cbCodecs[1].SelectedIndex >= 0) c.SIP_Codec2 = Codecs[cbCodecs[1].SelectedIndex];
			if (cbCodecs[2].SelectedIndex >= 0) c.SIP_Codec3 = Codecs[cbCodecs[2].SelectedIndex];
			if (cbCodecs[3].SelectedIndex >= 0) c.SIP_Codec4 = Codecs[cbCodecs[3].SelectedIndex];
			if (cbDtmf.SelectedIndex >= 0) c.SIP_DtmfType = (SipGsmConfig.SIP_DTMF_TYPE)cbDtmf.SelectedIndex;
			ReadNumber(tbRegInterval, ref c.SIP_RegistrationInterval);
			c.SIP_KeepAlive = rbKeepAlive.Checked;
			ReadNumber(tbKeepAliveInterval, ref c.SIP_KeepAliveInterval);
			c.GATE_Sip2GsmCommutate = rbCommutate.Checked;
		}

		/// <summary>
		/// Keeps value when the trimmed text is empty, is not an integer, or is beyond the int
		/// range. "5060 " gives 5060, and "abc" leaves the value unchanged. No range is checked, so
		/// "-1" is stored.
		/// </summary>
		static void ReadNumber(GWTextBox box, ref int value)
		{
			int number;
			if (int.TryParse(box.Text.Trim(), out number)) value = number;
		}

		public void ShowControls()
		{
			// Affects only direct children, the section panels. Their own controls follow the
			// panel's visibility.
			foreach (Control control in Controls) control.Visible = true;
		}

		public void HideControls()
		{
			foreach (Control control in Controls) control.Visible = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The labels and radio buttons were given these fonts, so the fonts are disposed
				// only together with the control.
				gFontTitle.Dispose();
				gFont.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
