using System;
using System.Drawing;
using System.Windows.Forms;

using SipGsmServiceLib.Other;
using SipGsmServiceLib.Activation.Components;

namespace SipGsmServiceLib.Activation.Controls
{
	/// <summary>
	/// How the service reaches the licence server: directly, through an HTTP proxy or through
	/// SOCKS5, with the proxy's address, port, login and password. A proxy with a login uses
	/// basic authentication.
	/// </summary>
	public class L06_AutoConnMode : UserControl
	{
		public event EventHandler OnTypeSelected;

		private OLabel lblH1;
		private OLabel lblStageDescription;
		private ORadioButton rDirect, rHttp, rSocks5;
		private OTextBox txtAddress, txtPort, txtLogin, txtPassword;
		private string m_LangPref = "activation.label.l06.";
		private bool m_IsSelfChange = false;
		private int m_Top = 80;

		public L06_AutoConnMode()
		{
			BackColor = Color.White;
			Size = new Size(384, 392);

			lblH1 = Label(8, 24, 16);
			lblH1.Font = CGraphicA.GetFont("Tahoma", 9.0F, FontStyle.Bold);
			lblH1.Text = LangHash.Get(m_LangPref + "header", "Подключение к интернет");
			lblStageDescription = Label(8, 44, 32);
			lblStageDescription.Text = LangHash.Get(m_LangPref + "description", "Не удалось подключиться к серверу активации. Укажите способ подключения компьютера с сервером к интернет.");

			rDirect = Radio(LangHash.Get(m_LangPref + "rdirect", "Прямое подключение"));
			rHttp = Radio(LangHash.Get(m_LangPref + "rhttp", "Через HTTP-прокси"));
			rSocks5 = Radio(LangHash.Get(m_LangPref + "rsocks5", "Через SOCKS5-прокси"));
			m_Top += 8;
			txtAddress = Field(LangHash.Get(m_LangPref + "address", "Адрес прокси:"));
			txtPort = Field(LangHash.Get(m_LangPref + "port", "Порт:"));
			txtPort.Text = "8080";
			txtLogin = Field(LangHash.Get(m_LangPref + "login", "Логин:"));
			txtPassword = Field(LangHash.Get(m_LangPref + "password", "Пароль:"));
			txtPassword.PasswordChar = '*';
			UpdateFields();
		}

		private OLabel Label(int left, int top, int height)
		{
			OLabel label = new OLabel();
			label.ForeColor = Color.Black;
			label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			label.Bounds = new Rectangle(left, top, 360, height);
			label.Parent = this;
			return label;
		}

		private ORadioButton Radio(string text)
		{
			ORadioButton radio = new ORadioButton();
			radio.Text = text;
			radio.Font = CGraphicA.GetFont(8.25f);
			radio.ButtonColor = CGraphicA.ColorBorder;
			radio.ForeColor = CGraphicA.ColorFore;
			radio.DisabledColor = Color.Gray;
			radio.Bounds = new Rectangle(10, m_Top, 336, 24);
			radio.CheckedChanged += new EventHandler(r_CheckedChanged);
			radio.Parent = this;
			m_Top += 24;
			return radio;
		}

		private OTextBox Field(string caption)
		{
			OLabel label = Label(28, m_Top + 3, 16);
			label.Width = 120;
			label.Text = caption;
			OTextBox box = new OTextBox();
			box.BorderColor = CGraphicA.ColorBorder;
			box.Font = CGraphicA.GetFont(8.25f);
			box.Bounds = new Rectangle(160, m_Top, 208, 20);
			box.Parent = this;
			m_Top += 28;
			return box;
		}

		private void UpdateFields()
		{
			bool proxy = rHttp.Checked || rSocks5.Checked;
			foreach (OTextBox box in new OTextBox[] { txtAddress, txtPort, txtLogin, txtPassword })
			{
				box.Enabled = proxy;
			}
		}

		public AInetConnection SelectedMode
		{
			get
			{
				AInetConnection info = new AInetConnection();
				bool auth = txtLogin.Text.Trim().Length > 0;
				if (rHttp.Checked) info.ProxyMode = auth ? EAProxyMode.UseHttpBaseAuth : EAProxyMode.UseHttp;
				else if (rSocks5.Checked) info.ProxyMode = auth ? EAProxyMode.UseSocks5BaseAuth : EAProxyMode.UseSocks5;
				else info.ProxyMode = EAProxyMode.None;
				if (info.ProxyMode == EAProxyMode.None) return info;
				info.ProxyAddress = txtAddress.Text.Trim();
				int port;
				if (int.TryParse(txtPort.Text.Trim(), out port)) info.ProxyPort = port;
				info.ProxyLogin = txtLogin.Text.Trim();
				info.ProxyPassword = txtPassword.Text;
				return info;
			}
		}

		private void r_CheckedChanged(object sender, EventArgs e)
		{
			if (m_IsSelfChange) return;
			m_IsSelfChange = true;
			ORadioButton src = (sender as ORadioButton);
			foreach (ORadioButton rb in new ORadioButton[] { rDirect, rHttp, rSocks5 })
			{
				if (rb != src) rb.Checked = false;
			}
			m_IsSelfChange = false;
			UpdateFields();

			if (OnTypeSelected != null)
			{
				// GUI EVENT
				EventArgsCanProceed args = new EventArgsCanProceed();
				args.CanProceed = src.Checked;
				OnTypeSelected(this, args);
			}
		}
	}
}
