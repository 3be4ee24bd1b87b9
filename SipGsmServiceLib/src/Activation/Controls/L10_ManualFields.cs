using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using SipGsmServiceLib.Other;
using SipGsmServiceLib.Activation.Components;

namespace SipGsmServiceLib.Activation.Controls
{
	/// <summary>
	/// Manual activation: shows the activation code to enter on the activation site, and takes
	/// the licence file the site gives back. The file's bytes go to OnCheckFile, and OnFilled
	/// lets the wizard go on once a file has been read.
	/// </summary>
	public class L10_ManualFields : LFieldsPage
	{
		public event EventHandler OnFilled;
		public event LinkClickInvoker OnLinkClicked;
		public event CheckFileInvoker OnCheckFile;
		public event NotifyInvoker OnPopupNotify;

		private OLabelHtml lblInfo;
		private OLabel lblCode;
		private OTextBox txtCode;
		private OLabel lblFile;
		private OButtonEdit txtFile;

		private AProductInfo m_ActivatedProductInfo = null;
		private EARegType m_SelectedRegType = EARegType.None;
		private int m_SelectedDongleId9 = 0;
		private string m_CodeKey = null;
		private const string m_LangPref = "activation.label.l10.";

		/// <summary>
		/// The description is a label with a link, made here instead of the page's plain one.
		/// </summary>
		public L10_ManualFields()
			: base(LangHash.Get(m_LangPref + "header", "Активация в ручном режиме"), "", 0)
		{
			lblInfo = new OLabelHtml();
			lblInfo.AutoHeight = true;
			lblInfo.BackColor = Color.White;
			lblInfo.ForeColor = Color.Black;
			lblInfo.LinkColor = Color.Blue;
			lblInfo.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
			lblInfo.Bounds = new Rectangle(8, 48, 360, 64);
			lblInfo.Text = LangHash.Get(m_LangPref + "description", "Перейдите <a href=\"1\" title=\"Переход на страницу активации\">на сайт активации</a>, введите регистрационный номер и указанный ниже активационный код и сохраните полученный файл лицензии. Затем укажите этот файл.");
			lblInfo.LinkClick += new OLabelHtml.LinkClickHandler(lblInfo_LinkClick);
			lblInfo.Parent = this;

			lblCode = Label(8, 128, 16);
			lblCode.Text = LangHash.Get(m_LangPref + "acode", "Активационный код:");
			txtCode = new OTextBox();
			txtCode.ReadOnly = true;
			txtCode.BorderColor = CGraphicA.ColorBorder;
			txtCode.Font = CGraphicA.GetFont("Tahoma", 9.0F, FontStyle.Bold);
			txtCode.Bounds = new Rectangle(8, 148, 360, 20);
			txtCode.Parent = this;

			lblFile = Label(8, 184, 16);
			lblFile.Text = LangHash.Get(m_LangPref + "file", "Файл лицензии:");
			txtFile = new OButtonEdit();
			txtFile.ReadOnly = true;
			txtFile.BorderColor = CGraphicA.ColorBorder;
			txtFile.Bounds = new Rectangle(8, 204, 360, 20);
			txtFile.OnButtonPressed += new EventHandler(txtFile_OnButtonPressed);
			txtFile.Parent = this;
		}

		public AProductInfo ActivatedProductInfo
		{
			get { return m_ActivatedProductInfo; }
			set { m_ActivatedProductInfo = value; }
		}

		public EARegType SelectedRegType
		{
			get { return m_SelectedRegType; }
			set { m_SelectedRegType = value; }
		}

		public int SelectedDongleId9
		{
			get { return m_SelectedDongleId9; }
			set { m_SelectedDongleId9 = value; }
		}

		private string CodeKey
		{
			get
			{
				string product = m_ActivatedProductInfo == null ? "" : m_ActivatedProductInfo.Code + "/" + m_ActivatedProductInfo.Type;
				return product + "/" + m_SelectedRegType + "/" + m_SelectedDongleId9;
			}
		}

		/// <summary>
		/// True when no code is shown yet or the product, attach mode or key changed since.
		/// </summary>
		public bool CheckIfUpdateACode()
		{
			return txtCode.Text.Length == 0 || m_CodeKey != CodeKey;
		}

		public void SetActivationCode(string code)
		{
			m_CodeKey = CodeKey;
			txtCode.Text = code;
		}

		private void txtFile_OnButtonPressed(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Title = lblFile.Text;
				dialog.CheckFileExists = true;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					CheckFile(dialog.FileName);
				}
			}
		}

		/// <summary>
		/// Hands the file's bytes to OnCheckFile; the wizard then tells a licence from anything
		/// else when it goes on.
		/// </summary>
		private void CheckFile(string path)
		{
			byte[] bytes;
			try
			{
				bytes = File.ReadAllBytes(path);
			}
			catch (Exception ex)
			{
				if (OnPopupNotify != null) OnPopupNotify(ex.Message, 1);
				return;
			}
			txtFile.Text = path;
			if (OnCheckFile != null) OnCheckFile(bytes);
			if (OnFilled != null)
			{
				// GUI EVENT
				EventArgsCanProceed args = new EventArgsCanProceed();
				args.CanProceed = true;
				OnFilled(this, args);
			}
		}

		private void lblInfo_LinkClick(object sender, OLabelHtml.LinkEventArgs e)
		{
			string url = e.Href == "1" ? "http://activate.vendor.example" : e.Href;
			if (OnLinkClicked != null) OnLinkClicked(url);
		}
	}
}
