namespace SipGsmServiceLib.Activation.Controls
{
	partial class L08_AutoInetErr
	{
		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			this.lblInfo = new SipGsmServiceLib.Activation.Components.OLabelHtml();
			this.lblH1 = new SipGsmServiceLib.Activation.Components.OLabel();
			this.lblReason = new SipGsmServiceLib.Activation.Components.OLabel();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblInfo.AutoHeight = false;
			this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblInfo.LinkColor = System.Drawing.Color.DarkBlue;
			this.lblInfo.Location = new System.Drawing.Point(8, 136);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(496, 224);
			this.lblInfo.TabIndex = 9;
			this.lblInfo.TabStop = false;
			this.lblInfo.Text = "#Активация Lanvaria не произведена:";
			// 
			// lblH1
			// 
			this.lblH1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblH1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblH1.Location = new System.Drawing.Point(8, 24);
			this.lblH1.Name = "lblH1";
			this.lblH1.Size = new System.Drawing.Size(496, 23);
			this.lblH1.TabIndex = 7;
			this.lblH1.Text = "#Активация в ручном режиме";
			// 
			// lblReason
			// 
			this.lblReason.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblReason.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblReason.Location = new System.Drawing.Point(8, 56);
			this.lblReason.Name = "lblReason";
			this.lblReason.Size = new System.Drawing.Size(496, 48);
			this.lblReason.TabIndex = 7;
			this.lblReason.Text = "#Отсутствует доступ к интернету";
			// 
			// L08_AutoInetErr
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblH1);
			this.Controls.Add(this.lblReason);
			this.Name = "L08_AutoInetErr";
			this.Size = new System.Drawing.Size(528, 432);
			this.ResumeLayout(false);
		}

		private SipGsmServiceLib.Activation.Components.OLabelHtml lblInfo;
		private SipGsmServiceLib.Activation.Components.OLabel lblH1;
		private SipGsmServiceLib.Activation.Components.OLabel lblReason;
	}
}
