using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using SipGsmServiceLib.Other;

using SipGsmServiceLib.Activation;
using SipGsmServiceLib.Activation.Components;
using SipGsmServiceLib;

namespace SipGsmServiceLib.Activation.Controls
{
    public partial class L04_ActivationMode : UserControl
    {
        private SipGsmServiceLib.Activation.Components.OLabel lblH1;
        private SipGsmServiceLib.Activation.Components.ORadioButton rAuto;
        private SipGsmServiceLib.Activation.Components.ORadioButton rManual;
        private SipGsmServiceLib.Activation.Components.OLabel lblStageDescription1;
        private SipGsmServiceLib.Activation.Components.OLabel lblStageDescription2;
        private SipGsmServiceLib.Activation.Components.OLabel lblAction;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
			this.lblH1 = new SipGsmServiceLib.Activation.Components.OLabel();
			this.rAuto = new SipGsmServiceLib.Activation.Components.ORadioButton();
			this.rManual = new SipGsmServiceLib.Activation.Components.ORadioButton();
			this.lblStageDescription1 = new SipGsmServiceLib.Activation.Components.OLabel();
			this.lblStageDescription2 = new SipGsmServiceLib.Activation.Components.OLabel();
			this.lblAction = new SipGsmServiceLib.Activation.Components.OLabel();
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
			this.lblH1.Text = "#Выбор способа активации";
			// 
			// rAuto
			// 
			this.rAuto.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rAuto.AutoSize = true;
			this.rAuto.ButtonColor = System.Drawing.Color.FromArgb(((int)(((byte)(23)))), ((int)(((byte)(108)))), ((int)(((byte)(167)))));
			this.rAuto.DisabledColor = System.Drawing.Color.Gray;
			this.rAuto.DisabledForeColor = System.Drawing.Color.DimGray;
			this.rAuto.FillBackColor = true;
			this.rAuto.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rAuto.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(56)))), ((int)(((byte)(52)))), ((int)(((byte)(49)))));
			this.rAuto.HintText = "#необходимо подключение к интернет";
			this.rAuto.Location = new System.Drawing.Point(10, 152);
			this.rAuto.Name = "rAuto";
			this.rAuto.Size = new System.Drawing.Size(336, 24);
			this.rAuto.TabIndex = 111;
			this.rAuto.Text = "#Автоматический";
			this.rAuto.CheckedChanged += new System.EventHandler(this.r_CheckedChanged);
			// 
			// rManual
			// 
			this.rManual.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rManual.AutoSize = true;
			this.rManual.ButtonColor = System.Drawing.Color.FromArgb(((int)(((byte)(23)))), ((int)(((byte)(108)))), ((int)(((byte)(167)))));
			this.rManual.DisabledColor = System.Drawing.Color.Gray;
			this.rManual.DisabledForeColor = System.Drawing.Color.DimGray;
			this.rManual.FillBackColor = true;
			this.rManual.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rManual.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(56)))), ((int)(((byte)(52)))), ((int)(((byte)(49)))));
			this.rManual.HintText = "файл получается на сайте";
			this.rManual.Location = new System.Drawing.Point(10, 176);
			this.rManual.Name = "rManual";
			this.rManual.Size = new System.Drawing.Size(222, 24);
			this.rManual.TabIndex = 112;
			this.rManual.Text = "#Ручной";
			this.rManual.CheckedChanged += new System.EventHandler(this.r_CheckedChanged);
			// 
			// lblStageDescription1
			// 
			this.lblStageDescription1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblStageDescription1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblStageDescription1.Location = new System.Drawing.Point(8, 48);
			this.lblStageDescription1.Name = "lblStageDescription1";
			this.lblStageDescription1.Size = new System.Drawing.Size(360, 32);
			this.lblStageDescription1.TabIndex = 22;
			this.lblStageDescription1.Text = "#Для работы программы необходим файл лицензии бла бла бла...";
			// 
			// lblStageDescription2
			// 
			this.lblStageDescription2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblStageDescription2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblStageDescription2.Location = new System.Drawing.Point(8, 88);
			this.lblStageDescription2.Name = "lblStageDescription2";
			this.lblStageDescription2.Size = new System.Drawing.Size(360, 40);
			this.lblStageDescription2.TabIndex = 23;
			this.lblStageDescription2.Text = "#Он может быть получен в автоматическом режиме бла бла бла...";
			// 
			// lblAction
			// 
			this.lblAction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblAction.Location = new System.Drawing.Point(8, 128);
			this.lblAction.Name = "lblAction";
			this.lblAction.Size = new System.Drawing.Size(360, 16);
			this.lblAction.TabIndex = 24;
			this.lblAction.Text = "#Способ получения файла лицензии:";
			// 
			// L04_ActivationMode
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblH1);
			this.Controls.Add(this.rAuto);
			this.Controls.Add(this.rManual);
			this.Controls.Add(this.lblStageDescription1);
			this.Controls.Add(this.lblStageDescription2);
			this.Controls.Add(this.lblAction);
			this.Name = "L04_ActivationMode";
			this.Size = new System.Drawing.Size(384, 392);
			this.ResumeLayout(false);

		}
		#endregion
    }
}
