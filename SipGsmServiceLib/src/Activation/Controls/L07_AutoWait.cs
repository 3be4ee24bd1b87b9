/*
 * User control that shows three status labels while automatic activation is running. The
 * constructor builds the designer layout, then SetLanguage replaces the placeholder texts marked
 * with '#' by texts looked up by key, and finally it swaps the header font and sets black text on
 * all labels.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SipGsmServiceLib.Activation.Components;
using SipGsmServiceLib.Other;


namespace SipGsmServiceLib.Activation.Controls
{
	public class L07_AutoWait : UserControl
	{
		private OLabel lblH1;
		private OLabel lblStageDescription;
		private OLabel lblWait;

		/// <summary>
		/// Key prefix for LangHash lookups; e.g. the wait label uses the key
		/// activation.label.l07.wait.
		/// </summary>
		private string m_LangPref = "activation.label.l07.";


		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;






		public L07_AutoWait()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Must run after InitializeComponent, which creates the labels this writes to.
			SetLanguage();
			lblH1.Font = CGraphicA.GetFont("Tahoma", 9F, FontStyle.Bold);

			lblH1.ForeColor = Color.Black;
			lblStageDescription.ForeColor = Color.Black;
			lblWait.ForeColor = Color.Black;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the explicit Dispose path frees the container; during finalisation other
			// managed objects may already be gone.
			if( disposing )
			{
				if(components != null)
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
			this.lblH1 = new SipGsmServiceLib.Activation.Components.OLabel();
			this.lblStageDescription = new SipGsmServiceLib.Activation.Components.OLabel();
			this.lblWait = new SipGsmServiceLib.Activation.Components.OLabel();
			this.SuspendLayout();
			// 
			// lblH1
			// 
			this.lblH1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblH1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblH1.Location = new System.Drawing.Point(8, 24);
			this.lblH1.Name = "lblH1";
			this.lblH1.Size = new System.Drawing.Size(360, 16);
			this.lblH1.TabIndex = 19;
			this.lblH1.Text = "#Активация в автоматическом режиме";
			// 
			// lblStageDescription
			// 
			this.lblStageDescription.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblStageDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblStageDescription.Location = new System.Drawing.Point(8, 56);
			this.lblStageDescription.Name = "lblStageDescription";
			this.lblStageDescription.Size = new System.Drawing.Size(360, 16);
			this.lblStageDescription.TabIndex = 201;
			this.lblStageDescription.Text = "#Идет процесс получения файла лицензии...";
			// 
			// lblWait
			// 
			this.lblWait.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblWait.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblWait.Location = new System.Drawing.Point(8, 88);
			this.lblWait.Name = "lblWait";
			this.lblWait.Size = new System.Drawing.Size(360, 16);
			this.lblWait.TabIndex = 202;
			this.lblWait.Text = "#Пожалуйста, подождите.";
			// 
			// L07_AutoWait
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblH1);
			this.Controls.Add(this.lblStageDescription);
			this.Controls.Add(this.lblWait);
			this.Name = "L07_AutoWait";
			this.Size = new System.Drawing.Size(384, 392);
			this.ResumeLayout(false);

		}
		#endregion
		
		// ------------------------------------------------------------------------
		// Установка языковых параметров
		// ------------------------------------------------------------------------
		private void SetLanguage()
		{
			this.lblH1.Text = LangHash.Get(this.m_LangPref + "header", "Активация в автоматическом режиме");
			string text = "Идет процесс получения файла лицензии...";
			this.lblStageDescription.Text = LangHash.Get(this.m_LangPref + "processing", text);
			this.lblWait.Text = LangHash.Get(this.m_LangPref + "wait", "Пожалуйста, подождите.");
		}
	}
}
