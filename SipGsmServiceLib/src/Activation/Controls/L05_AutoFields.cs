using System;
using System.Drawing;
using System.Windows.Forms;

using SipGsmServiceLib.Other;
using SipGsmServiceLib.Activation.Components;

namespace SipGsmServiceLib.Activation.Controls
{
	/// <summary>
	/// Online activation: the registration number and password, and the company's name, city,
	/// phone and e-mail. OnFilled tells whether every field is filled, which the licence server
	/// needs to activate.
	/// </summary>
	public class L05_AutoFields : LFieldsPage
	{
		public event EventHandler OnFilled;

		private OTextBox txtRegNum, txtPassword, txtName, txtCity, txtPhone, txtEmail;
		private AProductInfo m_ActivatedProductInfo = null;
		private const string m_LangPref = "activation.label.l05.";
		private bool m_IsSelfChange = false;

		public L05_AutoFields()
			: base(LangHash.Get(m_LangPref + "header", "Регистрационные данные"),
				LangHash.Get(m_LangPref + "description", "Введите регистрационный номер и пароль из регистрационного сертификата и сведения об организации."), 28)
		{
			txtRegNum = Field(LangHash.Get(m_LangPref + "regnum", "Регистрационный номер:"));
			txtPassword = Field(LangHash.Get(m_LangPref + "password", "Пароль:"));
			txtPassword.PasswordChar = '*';
			// Adds 12 to m_Top between the password field and the organisation fields.
			m_Top += 12;
			txtName = Field(LangHash.Get(m_LangPref + "name", "Название организации:"));
			txtCity = Field(LangHash.Get(m_LangPref + "city", "Город:"));
			txtPhone = Field(LangHash.Get(m_LangPref + "phone", "Контактный телефон:"));
			txtEmail = Field(LangHash.Get(m_LangPref + "email", "Электронная почта:"));
		}

		/// <summary>
		/// Every field built through this overload re-runs the filled check on each text change.
		/// </summary>
		private OTextBox Field(string caption)
		{
			OTextBox box = Field(caption, 8);
			box.TextChanged += new EventHandler(txt_TextChanged);
			return box;
		}

		public AProductInfo ActivatedProductInfo
		{
			get { return m_ActivatedProductInfo; }
			set { m_ActivatedProductInfo = value; }
		}

		public ARegInfo SelectedRegInfo
		{
			get
			{
				ARegInfo info = new ARegInfo();
				info.RegNum = txtRegNum.Text.Trim();
				// The password is trimmed too, so leading or trailing spaces never reach ARegInfo.
				info.RegPassword = txtPassword.Text.Trim();
				info.Name = txtName.Text.Trim();
				info.City = txtCity.Text.Trim();
				info.Phone = txtPhone.Text.Trim();
				info.Email = txtEmail.Text.Trim();
				return info;
			}
			set
			{
				// The fields keep what the user typed when nothing is known yet.
				if (value == null) return;
				// Suppresses the six TextChanged checks. The single call below then raises
				// OnFilled once, with all fields already set.
				m_IsSelfChange = true;
				txtRegNum.Text = value.RegNum;
				txtPassword.Text = value.RegPassword;
				txtName.Text = value.Name;
				txtCity.Text = value.City;
				txtPhone.Text = value.Phone;
				txtEmail.Text = value.Email;
				m_IsSelfChange = false;
				txt_TextChanged(this, EventArgs.Empty);
			}
		}

		private void txt_TextChanged(object sender, EventArgs e)
		{
			if (m_IsSelfChange) return;
			if (OnFilled != null)
			{
				// GUI EVENT
				EventArgsCanProceed args = new EventArgsCanProceed();
				args.CanProceed = true;
				foreach (OTextBox box in new OTextBox[] { txtRegNum, txtPassword, txtName, txtCity, txtPhone, txtEmail })
				{
					// Whitespace-only text counts as empty, matching the Trim in SelectedRegInfo.
					if (box.Text.Trim().Length == 0) args.CanProceed = false;
				}
				OnFilled(this, args);
			}
		}
	}
}
