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
	public class L05_AutoFields : UserControl
	{
		public event EventHandler OnFilled;

		private OLabel lblH1;
		private OLabel lblStageDescription;
		private OTextBox txtRegNum, txtPassword, txtName, txtCity, txtPhone, txtEmail;
		private AProductInfo m_ActivatedProductInfo = null;
		private string m_LangPref = "activation.label.l05.";
		private bool m_IsSelfChange = false;
		private int m_Top = 84;

		public L05_AutoFields()
		{
			BackColor = Color.White;
			Size = new Size(384, 392);

			lblH1 = Label(8, 24, 16);
			lblH1.Font = CGraphicA.GetFont("Tahoma", 9.0F, FontStyle.Bold);
			lblH1.Text = LangHash.Get(m_LangPref + "header", "Регистрационные данные");
			lblStageDescription = Label(8, 44, 28);
			lblStageDescription.Text = LangHash.Get(m_LangPref + "description", "Введите регистрационный номер и пароль из регистрационного сертификата и сведения об организации.");

			txtRegNum = Field(LangHash.Get(m_LangPref + "regnum", "Регистрационный номер:"));
			txtPassword = Field(LangHash.Get(m_LangPref + "password", "Пароль:"));
			txtPassword.PasswordChar = '*';
			m_Top += 12;
			txtName = Field(LangHash.Get(m_LangPref + "name", "Название организации:"));
			txtCity = Field(LangHash.Get(m_LangPref + "city", "Город:"));
			txtPhone = Field(LangHash.Get(m_LangPref + "phone", "Контактный телефон:"));
			txtEmail = Field(LangHash.Get(m_LangPref + "email", "Электронная почта:"));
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

		private OTextBox Field(string caption)
		{
			OLabel label = Label(8, m_Top + 3, 16);
			label.Width = 150;
			label.Text = caption;
			OTextBox box = new OTextBox();
			box.BorderColor = CGraphicA.ColorBorder;
			box.Font = CGraphicA.GetFont(8.25f);
			box.Bounds = new Rectangle(160, m_Top, 208, 20);
			box.TextChanged += new EventHandler(txt_TextChanged);
			box.Parent = this;
			m_Top += 28;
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
					if (box.Text.Trim().Length == 0) args.CanProceed = false;
				}
				OnFilled(this, args);
			}
		}
	}
}
