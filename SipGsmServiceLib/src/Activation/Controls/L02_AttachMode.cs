/*
 * A wizard page where the user chooses to bind the product to the computer or to a protection
 * dongle. Picking a radio button shows or hides the dongle panel and raises OnTypeSelected, whose
 * EventArgsCanProceed tells the host whether the wizard may move on. In dongle mode the host's
 * OnDongleRefresh handler is called to read a dongle number, and the result is shown in the panel.
 * A zero number counts as "no dongle". Setting ActivatedProductInfo resets the page.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SipGsmServiceLib.Activation.Components;
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Activation.Controls
{
	/// <summary>
	/// Этап выбора 
	/// </summary>
	public class L02_AttachMode : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Raised with an EventArgsCanProceed whose CanProceed flag reports whether the current
		/// choice is enough to continue.
		/// </summary>
		public event EventHandler OnTypeSelected;
		/// <summary>
		/// Called synchronously on the check button; the returned int is stored as the dongle
		/// number, with 0 treated as not found.
		/// </summary>
		public event CheckDongleInvoker OnDongleRefresh;
		/// <summary>
		/// Receives the help URL built when the link in the dongle error text is clicked.
		/// </summary>
		public event SipGsmServiceLib.Activation.Components.LinkClickInvoker OnLinkClicked;

        OLabel lblH1;
        ORadioButton rComp;
        OBevel bvl1;
        ORadioButton rDongle;
        Panel pnlDongle;
        OLabel lblStageDescription;
        OLabel lblAction;
        OLabel lblInsertDongle;
        OButton btnCheckDongle;
        OLabel lblDongleResult;
        OLabel lblCheckDongle;
        OLabel lblDongleResDescr;
        OLabelHtml lblDongleErrorDescr;
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// Prefix for every LangHash key on this page, e.g. "activation.label.l02.header".
		/// </summary>
		string m_LangPref = "activation.label.l02.";
		EARegType m_SelectedRegType;
		/// <summary>
		/// Zero means no dongle has been found yet; dongle mode is reported as unable to proceed
		/// while it stays zero.
		/// </summary>
		int m_SelectedDongleId9;
        SipGsmServiceLib.Activation.Components.AProductInfo m_ActivatedProductInfo;
		/// <summary>
		/// Re-entrancy guard: unchecking the other radio button raises CheckedChanged again, and
		/// this flag makes that nested call return at once.
		/// </summary>
		bool m_IsSelfChange;


		public L02_AttachMode()
		{
			// SetLanguage must run after InitializeComponent, because it writes into the controls
			// created there.
			InitializeComponent();
			SetLanguage();

			lblH1.Font = CGraphicA.GetFont("Tahoma", 9, FontStyle.Bold);
			rComp.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
			rDongle.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
			
			// The dongle panel and its result labels stay hidden until dongle mode is chosen and a
			// check is run.
			pnlDongle.Visible = false;
			lblDongleResult.Visible = false;
			lblDongleResDescr.Visible = false;
			lblDongleErrorDescr.Visible = false;
			lblDongleErrorDescr.LinkClick += new OLabelHtml.LinkClickHandler(lblDongleErrorDescr_LinkClick);
			lblDongleErrorDescr.LinkColor = Color.Blue;

			lblH1.ForeColor = Color.Black;
			lblStageDescription.ForeColor = Color.Black;
			lblAction.ForeColor = Color.Black;
			lblInsertDongle.ForeColor = Color.Black;
			lblCheckDongle.ForeColor = Color.Black;
			lblDongleErrorDescr.ForeColor = Color.Black;

            bvl1.LineColor = Color.LightGray;

			rComp.ButtonColor = CGraphicA.ColorBorder;
			rComp.ForeColor = CGraphicA.ColorFore;
			rComp.DisabledColor = Color.Gray;
			rDongle.ButtonColor = CGraphicA.ColorBorder;
			rDongle.ForeColor = CGraphicA.ColorFore;
			rDongle.DisabledColor = Color.Gray;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
            this.lblH1 = new SipGsmServiceLib.Activation.Components.OLabel();
            this.rComp = new SipGsmServiceLib.Activation.Components.ORadioButton();
            this.bvl1 = new SipGsmServiceLib.Activation.Components.OBevel();
            this.rDongle = new SipGsmServiceLib.Activation.Components.ORadioButton();
            this.pnlDongle = new System.Windows.Forms.Panel();
            this.lblInsertDongle = new SipGsmServiceLib.Activation.Components.OLabel();
            this.lblCheckDongle = new SipGsmServiceLib.Activation.Components.OLabel();
            this.btnCheckDongle = new SipGsmServiceLib.Activation.Components.OButton();
            this.lblDongleResult = new SipGsmServiceLib.Activation.Components.OLabel();
            this.lblDongleResDescr = new SipGsmServiceLib.Activation.Components.OLabel();
            this.lblDongleErrorDescr = new SipGsmServiceLib.Activation.Components.OLabelHtml();
            this.lblStageDescription = new SipGsmServiceLib.Activation.Components.OLabel();
            this.lblAction = new SipGsmServiceLib.Activation.Components.OLabel();
            this.pnlDongle.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblH1
            // 
            this.lblH1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblH1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblH1.Location = new System.Drawing.Point(8, 24);
            this.lblH1.Name = "lblH1";
            this.lblH1.Size = new System.Drawing.Size(360, 16);
            this.lblH1.TabIndex = 21;
            this.lblH1.Text = "#Выбор способа привязки продукта";
            // 
            // rComp
            // 
            this.rComp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rComp.AutoSize = true;
            this.rComp.ButtonColor = System.Drawing.Color.FromArgb(((System.Byte)(23)), ((System.Byte)(108)), ((System.Byte)(167)));
            this.rComp.DisabledColor = System.Drawing.Color.Gray;
            this.rComp.DisabledForeColor = System.Drawing.Color.DimGray;
            this.rComp.FillBackColor = true;
            this.rComp.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.rComp.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(56)), ((System.Byte)(52)), ((System.Byte)(49)));
            this.rComp.HintText = "";
            this.rComp.Location = new System.Drawing.Point(10, 120);
            this.rComp.Name = "rComp";
            this.rComp.Size = new System.Drawing.Size(92, 24);
            this.rComp.TabIndex = 111;
            this.rComp.Text = "#Компьютер";
            this.rComp.CheckedChanged += new System.EventHandler(this.r_CheckedChanged);
            // 
            // bvl1
            // 
            this.bvl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bvl1.BevelType = SipGsmServiceLib.Activation.Components.EBevelType.LineBottom;
            this.bvl1.ForeColor = System.Drawing.Color.Gray;
            this.bvl1.LineColor = System.Drawing.Color.DarkGray;
            this.bvl1.LineDashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.bvl1.LineMargin = 0;
            this.bvl1.Location = new System.Drawing.Point(8, 0);
            this.bvl1.Name = "bvl1";
            this.bvl1.Size = new System.Drawing.Size(352, 8);
            this.bvl1.TabIndex = 211;
            // 
            // rDongle
            // 
            this.rDongle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rDongle.AutoSize = true;
            this.rDongle.ButtonColor = System.Drawing.Color.FromArgb(((System.Byte)(23)), ((System.Byte)(108)), ((System.Byte)(167)));
            this.rDongle.DisabledColor = System.Drawing.Color.Gray;
            this.rDongle.DisabledForeColor = System.Drawing.Color.DimGray;
            this.rDongle.FillBackColor = true;
            this.rDongle.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.rDongle.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(56)), ((System.Byte)(52)), ((System.Byte)(49)));
            this.rDongle.HintText = "поставляется опционально";
            this.rDongle.Location = new System.Drawing.Point(10, 144);
            this.rDongle.Name = "rDongle";
            this.rDongle.Size = new System.Drawing.Size(260, 24);
            this.rDongle.TabIndex = 112;
            this.rDongle.Text = "#Ключ защиты";
            this.rDongle.CheckedChanged += new System.EventHandler(this.r_CheckedChanged);
            // 
            // pnlDongle
            // 
            this.pnlDongle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDongle.Controls.Add(this.bvl1);
            this.pnlDongle.Controls.Add(this.lblInsertDongle);
            this.pnlDongle.Controls.Add(this.lblCheckDongle);
            this.pnlDongle.Controls.Add(this.btnCheckDongle);
            this.pnlDongle.Controls.Add(this.lblDongleResult);
            this.pnlDongle.Controls.Add(this.lblDongleResDescr);
            this.pnlDongle.Controls.Add(this.lblDongleErrorDescr);
            this.pnlDongle.Location = new System.Drawing.Point(0, 176);
            this.pnlDongle.Name = "pnlDongle";
            this.pnlDongle.Size = new System.Drawing.Size(384, 216);
            this.pnlDongle.TabIndex = 201;
            // 
            // lblInsertDongle
            // 
            this.lblInsertDongle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInsertDongle.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblInsertDongle.Location = new System.Drawing.Point(8, 24);
            this.lblInsertDongle.Name = "lblInsertDongle";
            this.lblInsertDongle.Size = new System.Drawing.Size(360, 40);
            this.lblInsertDongle.TabIndex = 212;
            this.lblInsertDongle.Text = "#Вставьте ключ защиты в USB-порт";
            // 
            // lblCheckDongle
            // 
            this.lblCheckDongle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCheckDongle.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblCheckDongle.Location = new System.Drawing.Point(8, 64);
            this.lblCheckDongle.Name = "lblCheckDongle";
            this.lblCheckDongle.Size = new System.Drawing.Size(360, 24);
            this.lblCheckDongle.TabIndex = 213;
            this.lblCheckDongle.Text = "#Опросите ключ, нажав кнопку «Проверить ключ»";
            // 
            // btnCheckDongle
            // 
            this.btnCheckDongle.BorderColor = System.Drawing.Color.Gray;
            this.btnCheckDongle.Color1 = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.btnCheckDongle.Color2 = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(236)), ((System.Byte)(239)));
            this.btnCheckDongle.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnCheckDongle.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(56)), ((System.Byte)(52)), ((System.Byte)(49)));
            this.btnCheckDongle.HoverColor1 = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(238)));
            this.btnCheckDongle.HoverColor2 = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(237)), ((System.Byte)(223)));
            this.btnCheckDongle.Location = new System.Drawing.Point(10, 88);
            this.btnCheckDongle.Name = "btnCheckDongle";
            this.btnCheckDongle.ShowFocusRect = true;
            this.btnCheckDongle.Size = new System.Drawing.Size(112, 22);
            this.btnCheckDongle.TabIndex = 221;
            this.btnCheckDongle.Text = "#Проверить ключ";
            this.btnCheckDongle.Click += new System.EventHandler(this.btnCheckDongle_Click);
            // 
            // lblDongleResult
            // 
            this.lblDongleResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDongleResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblDongleResult.Location = new System.Drawing.Point(8, 120);
            this.lblDongleResult.Name = "lblDongleResult";
            this.lblDongleResult.Size = new System.Drawing.Size(360, 16);
            this.lblDongleResult.TabIndex = 231;
            this.lblDongleResult.Text = "#Ключ не обнаружен";
            // 
            // lblDongleResDescr
            // 
            this.lblDongleResDescr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDongleResDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblDongleResDescr.Location = new System.Drawing.Point(8, 136);
            this.lblDongleResDescr.Name = "lblDongleResDescr";
            this.lblDongleResDescr.Size = new System.Drawing.Size(360, 16);
            this.lblDongleResDescr.TabIndex = 232;
            this.lblDongleResDescr.Text = "#Номер ключа";
            // 
            // lblDongleErrorDescr
            // 
            this.lblDongleErrorDescr.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDongleErrorDescr.AutoHeight = false;
            this.lblDongleErrorDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblDongleErrorDescr.LinkColor = System.Drawing.Color.DarkBlue;
            this.lblDongleErrorDescr.Location = new System.Drawing.Point(8, 136);
            this.lblDongleErrorDescr.Name = "lblDongleErrorDescr";
            this.lblDongleErrorDescr.Size = new System.Drawing.Size(360, 72);
            this.lblDongleErrorDescr.TabIndex = 233;
            this.lblDongleErrorDescr.TabStop = false;
            this.lblDongleErrorDescr.Text = "#Причина неудачи и рекомендации";
            // 
            // lblStageDescription
            // 
            this.lblStageDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStageDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblStageDescription.Location = new System.Drawing.Point(8, 48);
            this.lblStageDescription.Name = "lblStageDescription";
            this.lblStageDescription.Size = new System.Drawing.Size(360, 40);
            this.lblStageDescription.TabIndex = 22;
            this.lblStageDescription.Text = "#Данный продукт использует активацию бла бла бла";
            // 
            // lblAction
            // 
            this.lblAction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblAction.Location = new System.Drawing.Point(8, 96);
            this.lblAction.Name = "lblAction";
            this.lblAction.Size = new System.Drawing.Size(360, 16);
            this.lblAction.TabIndex = 23;
            this.lblAction.Text = "#Выберите устройство, к которому будет произведена привязка";
            // 
            // L02_AttachMode
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlDongle);
            this.Controls.Add(this.lblH1);
            this.Controls.Add(this.rComp);
            this.Controls.Add(this.rDongle);
            this.Controls.Add(this.lblStageDescription);
            this.Controls.Add(this.lblAction);
            this.Name = "L02_AttachMode";
            this.Size = new System.Drawing.Size(384, 392);
            this.pnlDongle.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Replaces the designer placeholder texts by asking LangHash for each key under
		/// m_LangPref, passing the Russian text as the second argument.
		/// </summary>
		private void SetLanguage()
		{
			lblH1.Text = LangHash.Get(m_LangPref + "header", "Выбор способа привязки продукта");
			string Descr = "Данный продукт использует активацию как способ защиты. Активация - это способ привязки программы к компьютеру или специальному электронному ключу защиты (USB).";
			lblStageDescription.Text = LangHash.Get(m_LangPref + "description", Descr);
			lblAction.Text = LangHash.Get(m_LangPref + "action", "Выберите устройство, к которому будет произведена привязка:");
			rComp.Text = LangHash.Get(m_LangPref + "rcomp", "Компьютер");
			rDongle.Text = LangHash.Get(m_LangPref + "rdongle", "Ключ защиты");
			rDongle.HintText = LangHash.Get(m_LangPref + "rdongle_hint", "поставляется опционально");

			lblInsertDongle.Text = LangHash.Get(m_LangPref + "insertdongle", "Вставьте ключ защиты в USB-порт компьютера с установленной серверной программной частью.");
			lblCheckDongle.Text = LangHash.Get(m_LangPref + "checkdongle", "Опросите ключ, нажав на кнопку «Проверить ключ».");
			btnCheckDongle.Text = LangHash.Get(m_LangPref + "btncheckdongle", "Проверить ключ");
		}


		#region Accessors

		public EARegType SelectedRegType
		{
			get { return m_SelectedRegType; }
		}

		public int SelectedDongleId9
		{
			get { return m_SelectedDongleId9; }
			set { m_SelectedDongleId9 = value;}
		}

		public AProductInfo ActivatedProductInfo
		{
			get { return m_ActivatedProductInfo; }
			set 
			{
				m_ActivatedProductInfo = value; 

				pnlDongle.Visible = false;
				lblDongleResult.Visible = false;
				lblDongleResDescr.Visible = false;
				lblDongleErrorDescr.Visible = false;
				// Resets the selection, so the host must choose a mode and check the dongle again
				// for the new product.
				m_SelectedRegType = EARegType.None;
				m_SelectedDongleId9 = 0;
				rComp.Checked = false;

				// Re-runs the selection logic for a checked dongle button. With the number now 0,
				// this reports CanProceed = false and shows the panel again.
				if(rDongle.Checked == true)
					r_CheckedChanged(rDongle, null);
			}
		}


		#endregion


		/// <summary>
		/// Shared CheckedChanged handler for both radio buttons; the sender decides the mode.
		/// </summary>
		private void r_CheckedChanged(object sender, System.EventArgs e)
		{
			if(m_IsSelfChange)
				return;
			m_IsSelfChange = true;

			ORadioButton rSender = sender as ORadioButton;
			// Only direct children of this control are scanned, which covers rComp and rDongle;
			// this gives them radio-group behaviour.
			for ( int i = 0; i < this.Controls.Count; i ++ )
			{
				ORadioButton r = this.Controls[i] as ORadioButton;
				if ( r == null )
					continue;
				if ( r == rSender ) continue;
				r.Checked = false;
			}

			m_IsSelfChange = false;

			if(rSender == rDongle)
				m_SelectedRegType = EARegType.Dongle;
			else
                m_SelectedRegType = EARegType.Computer;

            // Example: choosing rDongle with no number read yet shows the panel and sends
            // CanProceed = false. Choosing rComp hides the panel and sends CanProceed = true.
            pnlDongle.Visible = (m_SelectedRegType == EARegType.Dongle);
            if (OnTypeSelected != null)
            {
                if (m_SelectedRegType == EARegType.Dongle && m_SelectedDongleId9 == 0)
                {
                    EventArgsCanProceed e1 = new EventArgsCanProceed();
                    e1.CanProceed = false;
                    OnTypeSelected(this, e1);
                    return;
                }

                EventArgsCanProceed e2 = new EventArgsCanProceed();
                e2.CanProceed = true;
                OnTypeSelected(this, e2);
            }
		}

		/// <summary>
		/// Blocks progress and clears the old result first, so a failed check cannot leave an
		/// earlier success on screen.
		/// </summary>
		private void btnCheckDongle_Click(object sender, System.EventArgs e)
		{
			lblDongleResult.Visible = false;
			lblDongleResDescr.Visible = false;
			lblDongleErrorDescr.Visible = false;
			if(OnTypeSelected != null)
			{
				EventArgsCanProceed e1 = new EventArgsCanProceed();
				e1.CanProceed = false;
				OnTypeSelected(this, e1);
			}
			// The button stays disabled while the host's dongle query runs, so it cannot be
			// pressed again during the call.
			btnCheckDongle.Enabled = false;
			if(OnDongleRefresh != null)
			{
				int DongleId9 = OnDongleRefresh();
				// Stored even when zero, so a failed check also clears any number found before.
				m_SelectedDongleId9 = DongleId9;
				if((DongleId9) != 0)
				{
					lblDongleResult.Text = LangHash.Get(m_LangPref + "donglefound", "Ключ найден.");
					lblDongleResult.ForeColor = Color.Green;
					lblDongleResult.Visible = true;
					string sDongleIdDescription = LangHash.Get(m_LangPref + "dongleid", "Номер ключа: {0}");
					// The localized template fills {0} with the number, e.g. "Номер ключа:
					// 123456789".
					sDongleIdDescription = string.Format(sDongleIdDescription, DongleId9);
					lblDongleResDescr.Text = sDongleIdDescription;
					lblDongleResDescr.ForeColor = Color.Green;
					lblDongleResDescr.Visible = true;

					if(OnTypeSelected != null)
					{
						EventArgsCanProceed e1 = new EventArgsCanProceed();
						e1.CanProceed = true;
						OnTypeSelected(this, e1);
					}
				}
				else
				{
					lblDongleResult.Text = LangHash.Get(m_LangPref + "donglenotfound", "Ключ не обнаружен.");
					lblDongleResult.ForeColor = Color.Red;
					lblDongleResult.Visible = true;
					string scaption = LangHash.Get(m_LangPref + "dongleinmanual", "Ключ защиты");
					// Wraps the caption in an anchor tag so OLabelHtml shows it as a link;
					// clicking it goes to lblDongleErrorDescr_LinkClick.
					scaption = string.Format("<a href=''>{0}</a>", scaption);
					string sLinkDescription = "Проверьте правильность установки ключа и его драйверов. Для более полной информации обратитесь в раздел справки «{0}».";
					sLinkDescription = LangHash.Get(m_LangPref + "donglerror", sLinkDescription);
					sLinkDescription = string.Format(sLinkDescription, scaption);
					lblDongleErrorDescr.Text = sLinkDescription;
					lblDongleErrorDescr.ForeColor = Color.Black;
					lblDongleErrorDescr.Visible = true;
				}
			}
			btnCheckDongle.Enabled = true;
		}

		private void lblDongleErrorDescr_LinkClick(object sender, OLabelHtml.LinkEventArgs e)
		{
			string ahelpDirectory = System.Windows.Forms.Application.StartupPath + @"\" + "manual.chm";
			string url = @"mk:@MSITStore:" + ahelpDirectory + @"::/";

			string slinkname = "Extra_Dongle";
			if(slinkname != string.Empty)
			{
				url = url  +  slinkname ;
				// Adds the .htm page extension only when the URL does not already contain it.
				if(url.IndexOf(".htm") < 0)
				{
					url = url + ".htm";
				}
			}

			if(OnLinkClicked != null)
				OnLinkClicked(url);
		}

	}
}
