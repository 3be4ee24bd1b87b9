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
	public class L06_AutoConnMode : LFieldsPage
	{
		public event EventHandler OnTypeSelected;

		private ORadioButton rDirect, rHttp, rSocks5;
		private OTextBox txtAddress, txtPort, txtLogin, txtPassword;
		private const string m_LangPref = "activation.label.l06.";
		private bool m_IsSelfChange = false;

		public L06_AutoConnMode()
			: base(LangHash.Get(m_LangPref + "header", "Подключение к интернет"),
				LangHash.Get(m_LangPref + "description", "Не удалось подключиться к серверу активации. Укажите способ подключения компьютера с сервером к интернет."), 32)
		{
			rDirect = Radio(LangHash.Get(m_LangPref + "rdirect", "Прямое подключение"));
			rHttp = Radio(LangHash.Get(m_LangPref + "rhttp", "Через HTTP-прокси"));
			rSocks5 = Radio(LangHash.Get(m_LangPref + "rsocks5", "Через SOCKS5-прокси"));
			// With a description height of 32, the radios sit at 84, 108 and 132, and the first
			// field starts at 164.
			m_Top += 8;
			txtAddress = Field(LangHash.Get(m_LangPref + "address", "Адрес прокси:"), 28);
			txtPort = Field(LangHash.Get(m_LangPref + "port", "Порт:"), 28);
			txtPort.Text = "8080";
			txtLogin = Field(LangHash.Get(m_LangPref + "login", "Логин:"), 28);
			txtPassword = Field(LangHash.Get(m_LangPref + "password", "Пароль:"), 28);
			txtPassword.PasswordChar = '*';
			// No radio is checked yet at this point, so all four boxes start disabled.
			UpdateFields();
		}

		private ORadioButton Radio(string text)
		{
			ORadioButton radio = new ORadioButton();
			radio.Text = text;
			radio.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
			radio.ButtonColor = CGraphicA.ColorBorder;
			radio.ForeColor = CGraphicA.ColorFore;
			radio.DisabledColor = Color.Gray;
			radio.Bounds = new Rectangle(10, m_Top, 336, 24);
			radio.CheckedChanged += new EventHandler(r_CheckedChanged);
			radio.Parent = this;
			m_Top += 24;
			return radio;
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
				// Basic authentication depends only on a non-blank login. A password with no login
				// is still sent, but the mode stays without authentication.
				bool auth = txtLogin.Text.Trim().Length > 0;
				if (rHttp.Checked) info.ProxyMode = auth ? EAProxyMode.UseHttpBaseAuth : EAProxyMode.UseHttp;
				else if (rSocks5.Checked) info.ProxyMode = auth ? EAProxyMode.UseSocks5BaseAuth : EAProxyMode.UseSocks5;
				else info.ProxyMode = EAProxyMode.None;
				// Direct mode returns before reading the fields, so text left in the disabled
				// proxy boxes is not passed on.
				if (info.ProxyMode == EAProxyMode.None) return info;
				info.ProxyAddress = txtAddress.Text.Trim();
				int port;
				// A port that is not a whole number is skipped, and ProxyPort keeps the value
				// AInetConnection gives it.
				if (int.TryParse(txtPort.Text.Trim(), out port)) info.ProxyPort = port;
				info.ProxyLogin = txtLogin.Text.Trim();
				info.ProxyPassword = txtPassword.Text;
				return info;
			}
		}

		private void r_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecking the other radios raises CheckedChanged again. The flag makes those nested
			// calls return at once, so the exclusion loop and OnTypeSelected run only once per
			// change.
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
				// CanProceed is the sender's own state, so a radio that is being unchecked reports
				// false.
				args.CanProceed = src.Checked;
				OnTypeSelected(this, args);
			}
		}
	}
}
