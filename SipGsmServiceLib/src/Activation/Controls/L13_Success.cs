/*
 * Shows an activation-complete header above a scrolling panel that holds an HTML-style label with
 * licence details. The constructor builds the layout, loads the header text from the language
 * table, then sets fonts, link colour and the link handler. SetInfo fills the label and sizes it
 * to its content. Link clicks are mapped to full addresses and passed on through OnLinkClicked, or
 * they raise OnManualMode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SipGsmServiceLib.Activation.Components;

namespace SipGsmServiceLib.Activation.Controls
{
	/// <summary>
	/// Summary description for L13_Success.
	/// </summary>
	public class L13_Success : System.Windows.Forms.UserControl
	{

		/// <summary>
		/// Receives the resolved address string chosen in lblInfo_LinkClick.
		/// </summary>
		public event SipGsmServiceLib.Activation.Components.LinkClickInvoker OnLinkClicked = null;
		public event MethodInvoker OnManualMode = null;
		private SipGsmServiceLib.Activation.Components.OLabel lblH1;
		private SipGsmServiceLib.Activation.Components.OPanelScroll pnlScroll;
		private SipGsmServiceLib.Activation.Components.OLabelHtml lblInfo;
		private System.ComponentModel.Container components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lblH1 = new SipGsmServiceLib.Activation.Components.OLabel();
			this.pnlScroll = new SipGsmServiceLib.Activation.Components.OPanelScroll();
			this.lblInfo = new SipGsmServiceLib.Activation.Components.OLabelHtml();
			this.pnlScroll.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblH1
			// 
			this.lblH1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblH1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblH1.Location = new System.Drawing.Point(8, 24);
			this.lblH1.Name = "lblH1";
			this.lblH1.Size = new System.Drawing.Size(488, 23);
			this.lblH1.TabIndex = 7;
			this.lblH1.Text = "#Активация успешно завершена";
			// 
			// pnlScroll
			// 
			this.pnlScroll.Controls.Add(this.lblInfo);
			this.pnlScroll.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.pnlScroll.FillBackColor = true;
			this.pnlScroll.Font = new System.Drawing.Font("Tahoma", 17F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.pnlScroll.Location = new System.Drawing.Point(0, 48);
			this.pnlScroll.Name = "pnlScroll";
			this.pnlScroll.Size = new System.Drawing.Size(512, 376);
			this.pnlScroll.TabIndex = 10;
			// 
			// lblInfo
			// 
			this.lblInfo.AutoHeight = false;
			this.lblInfo.BackColor = System.Drawing.Color.White;
			this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblInfo.LinkColor = System.Drawing.Color.DarkBlue;
			this.lblInfo.Location = new System.Drawing.Point(8, 0);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(488, 184);
			this.lblInfo.TabIndex = 9;
			this.lblInfo.TabStop = false;
			this.lblInfo.Text = "#Ваша лицензия имеет следующие ограничения:";
			// 
			// L13_Success
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.pnlScroll);
			this.Controls.Add(this.lblH1);
			this.Name = "L13_Success";
			this.Size = new System.Drawing.Size(528, 432);
			this.SizeChanged += new System.EventHandler(this.L13_Success_SizeChanged);
			this.pnlScroll.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public L13_Success()
		{
			InitializeComponent();
			SetLanguage();

			lblH1.Font = CGraphicA.GetFont("Tahoma", 9f,FontStyle.Bold);
			lblInfo.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
			lblInfo.AutoHeight = false;
			lblInfo.LinkClick += new OLabelHtml.LinkClickHandler(lblInfo_LinkClick);
			lblInfo.LinkColor = Color.Blue;

			lblH1.ForeColor = Color.Black;
			lblInfo.ForeColor = Color.Black;

		}

		/// <summary>
		/// Prefix for language keys. The header text is read under this prefix plus "header".
		/// </summary>
		private string m_LangPref = "activation.label.l13.";

		private void SetLanguage()
		{
			string ifNull;
			ifNull = "Активация успешно завершена";
			// Looks up the header under the prefixed key, passing the built-in text as the second
			// argument.
			lblH1.Text = SipGsmServiceLib.Other.LangHash.Get(m_LangPref + "header", ifNull);
		}

		public void SetInfo(string license)
		{
			lblInfo.Text = license;
			// AutoHeight is off, so the height is set from the label's measured content each time
			// the text changes.
			lblInfo.Height = lblInfo.RealHeight;
		}


		private void L13_Success_SizeChanged(object sender, System.EventArgs e)
		{
			// Keeps the label 40 pixels narrower than the control.
			lblInfo.Width = this.Width - 40;
		}

		private void lblInfo_LinkClick(object sender, OLabelHtml.LinkEventArgs e)
		{
			string href = "www.syvovan.example";
			// Matches are made on the lower-cased value. Numeric codes and both bare and http
			// forms map to one http address. "manual" and "4" raise OnManualMode and return
			// without raising OnLinkClicked. Any other value passes the original Href through
			// unchanged.
			switch(e.Href.ToLower())
			{
				case "1": case "activate.syvovan.example": case "http://activate.syvovan.example":
					href = "http://activate.syvovan.example";
					break;
				case "2": case "www.syvovan.example": case "http://www.syvovan.example":
					href = "http://www.syvovan.example";
					break;
				case "3": case "r.syvovan.example": case "http://r.syvovan.example":
					href = "http://r.syvovan.example";
					break;
				case "manual":
					if( OnManualMode != null )
						OnManualMode();
					return;
				case "4":
					if( OnManualMode != null )
						OnManualMode();
					return;
				default:
					href = e.Href;
					break;
			}
			if( OnLinkClicked != null )OnLinkClicked(href);
		}
	}
}
