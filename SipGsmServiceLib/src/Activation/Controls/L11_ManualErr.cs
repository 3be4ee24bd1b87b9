/*
 * Shows a white user control with a bold header and an HTML-formatted error text for a failed
 * manual activation. Both texts come through LangHash, with built-in Russian fallbacks. Clicks on
 * links inside the text are turned into full web addresses and passed on through the OnLinkClicked
 * event. A host can call SetReason to put the error text back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SipGsmServiceLib.Activation.Components;

namespace SipGsmServiceLib.Activation.Controls
{
	/// <summary>
	/// Summary description for L11_ManualErr.
	/// </summary>
	public class L11_ManualErr : System.Windows.Forms.UserControl
	{
		private OLabelHtml lblInfo;
		private OLabel lblH1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Raised from lblInfo_LinkClick with the resolved address; nothing is raised while there
		/// are no subscribers.
		/// </summary>
		public event LinkClickInvoker OnLinkClicked;

		/// <summary>
		/// Prefix for LangHash keys; "header" and "error" are appended to it, so both texts share
		/// one key family.
		/// </summary>
		private string m_LangPref = "activation.label.l11.";

		public L11_ManualErr()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Runs after InitializeComponent because it writes into the labels that method
			// creates, replacing the designer placeholder texts.
			SetLanguage();

			// Fonts and colours set here override the designer values, e.g. the link colour
			// becomes Blue instead of DarkBlue.
			lblH1.Font = CGraphicA.GetFont("Tahoma", 9, FontStyle.Bold);
			lblInfo.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
			// Without this subscription, link clicks in the text would never reach OnLinkClicked.
			lblInfo.LinkClick += new OLabelHtml.LinkClickHandler(lblInfo_LinkClick);
			lblInfo.LinkColor = Color.Blue;

			lblH1.ForeColor = Color.Black;
			lblInfo.ForeColor = Color.Black;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblInfo = new SipGsmServiceLib.Activation.Components.OLabelHtml();
			this.lblH1 = new SipGsmServiceLib.Activation.Components.OLabel();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblInfo.AutoHeight = false;
			this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblInfo.LinkColor = System.Drawing.Color.DarkBlue;
			this.lblInfo.Location = new System.Drawing.Point(8, 56);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(472, 304);
			this.lblInfo.TabIndex = 9;
			this.lblInfo.TabStop = false;
			this.lblInfo.Text = "#Активация Lanvaria не произведена:";
			// 
			// lblH1
			// 
			this.lblH1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblH1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblH1.Location = new System.Drawing.Point(8, 24);
			this.lblH1.Name = "lblH1";
			this.lblH1.Size = new System.Drawing.Size(472, 23);
			this.lblH1.TabIndex = 7;
			this.lblH1.Text = "#Активация в ручном режиме";
			// 
			// L11_ManualErr
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblH1);
			this.Name = "L11_ManualErr";
			this.Size = new System.Drawing.Size(504, 432);
			this.ResumeLayout(false);
		}
		#endregion

		private void SetLanguage()
		{
			string loc = "";

			loc = "Активация в ручном режиме";
			lblH1.Text = SipGsmServiceLib.Other.LangHash.Get(m_LangPref+"header", loc);

			// The fallback holds <br> and <a> markup that OLabelHtml renders; the href values 1
			// and 2 are short codes that lblInfo_LinkClick expands, while the third link carries a
			// full address.
			loc = "Активация не произведена. Возможно вы ошиблись при вводе регистрационного номера на сайте или указали неверный файл лицензии.<br><br><br>";
			loc += "Попробуйте выбрать файл еще раз.<br>";
			loc += "В случае повторения ошибки попробуйте повторно сгенерировать файл лицензии <a href=\"1\" title=\"Переход на страницу активации\">на сайте</a>. Обратите внимание на правильность ввода регистрационного номера.<br><br><br>";
			loc += "Если вы уверены в правильности своих действий, обратитесь в службу технической поддержки по реквизитам, указанным на сайте компании «Компания-пример» (<a href=\"2\" title=\"Переход на страницу http://www.vendor.example\">www.vendor.example</a>)";				
			loc += " или воспользуйтесь веб-сервисом <a href=\"http://r.vendor.example\" title=\"Переход на страницу http://r.vendor.example\">Reception</a>.";
			lblInfo.Text = SipGsmServiceLib.Other.LangHash.Get(m_LangPref+"error", loc);
		}

		/// <summary>
		/// Rebuilds an error text of the same shape and sends it through LangHash under the same
		/// error key as SetLanguage, so a stored translation for that key wins over this fallback.
		/// </summary>
		public void SetReason(int result, string info)
		{
			string loc = "";
			loc = "Активация не произведена. Возможно вы ошиблись при вводе регистрационного номера на сайте или указали неверный файл активации.<br><br><br>";
			loc += "Попробуйте выбрать файл еще раз.<br>";
			loc += "В случае повторения ошибки попробуйте повторно сгенерировать файл лицензии <a href=\"1\" title=\"Переход на страницу активации\">на сайте</a>. Обратите внимание на правильность ввода регистрационного ноиера.<br><br><br>";
			loc += "Если вы уверены в правильности своих действий, обратитесь в службу технической поддержки по реквизитам, указанным на сайте компании «Компания-пример» (<a href=\"2\" title=\"Переход на страницу http://www.vendor.example\">www.vendor.example</a>)";				
			loc += " или воспользуйтесь веб-сервисом <a href=\"http://r.vendor.example\" title=\"Переход на страницу http://r.vendor.example\">Reception</a>.";
			lblInfo.Text = SipGsmServiceLib.Other.LangHash.Get(m_LangPref+"error", loc);
		}
		private void lblInfo_LinkClick(object sender, OLabelHtml.LinkEventArgs e)
		{
			string url = "www.vendor.example";
			// Matching uses the lowercased href, so the short code, bare host and full address
			// forms of one site all give the same full address; an unknown href falls to default
			// and is passed on with its original casing.
			switch(e.Href.ToLower())
			{
				case "1":
				case "activate.vendor.example":
				case "http://activate.vendor.example":
					url = "http://activate.vendor.example";
					break;
				case "2":
				case "www.vendor.example":
				case "http://www.vendor.example":
					url = "http://www.vendor.example";
					break;
				case "3":
				case "r.vendor.example":
				case "http://r.vendor.example":
					url = "http://r.vendor.example";
					break;
				default:
					url = e.Href;
					break;
			}
			// The null check avoids a NullReferenceException when no handler is attached.
			if(OnLinkClicked != null)
			{
				OnLinkClicked(url);
			}
		}
	}
}
