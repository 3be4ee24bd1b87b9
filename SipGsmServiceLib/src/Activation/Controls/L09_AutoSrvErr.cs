/*
 * User control that reports an activation server error and shows HTML help text with links. A
 * caller passes the server result to SetReason, which fills the reason and help labels; link
 * clicks from the help label go through lblInfo_LinkClick, which either raises OnManualMode or
 * raises OnLinkClicked with a normalised address. Both events keep their handler chains in private
 * fields that are updated without locks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SipGsmServiceLib.Activation.Components;
using SipGsmServiceLib.Activation.Classes;
using SipGsmServiceLib.Other;
using SipGsmServiceLib.Tcp;


namespace SipGsmServiceLib.Activation.Controls
{
	public class L09_AutoSrvErr : UserControl
	{
		LinkClickInvoker m_OnLinkClicked = null;
		public event LinkClickInvoker OnLinkClicked
		{
			// Lock-free add: take a snapshot of the chain, build a combined delegate, and publish
			// it only if the field still equals the snapshot; otherwise CompareExchange returns
			// the newer chain and the loop retries on it, so handlers added at the same time from
			// other threads are not lost.
			add
			{
				LinkClickInvoker EventChain = m_OnLinkClicked;
				LinkClickInvoker NewEvent;
				do
				{
					NewEvent = EventChain;
					LinkClickInvoker NewEventChain;
					NewEventChain = (LinkClickInvoker) Delegate.Combine(NewEvent, value);
					EventChain = System.Threading.Interlocked.CompareExchange(ref m_OnLinkClicked, NewEventChain, NewEvent);
				} while (EventChain != NewEvent);
			}
			remove
			{
				LinkClickInvoker EventChain = m_OnLinkClicked;
				LinkClickInvoker NewEvent;
				do
				{
					NewEvent = EventChain;
					LinkClickInvoker NewEventChain;
					// Delegate.Remove returns the chain unchanged when value is not in it, so
					// removing an unknown handler changes nothing.
					NewEventChain = (LinkClickInvoker) Delegate.Remove(NewEvent, value);
					EventChain = System.Threading.Interlocked.CompareExchange(ref m_OnLinkClicked, NewEventChain, NewEvent);
				} while (EventChain != NewEvent);
			}
		}

		MethodInvoker m_OnManualMode = null;
		public event MethodInvoker OnManualMode
		{
			// Same compare-exchange pattern as OnLinkClicked.
			add
			{
				MethodInvoker EventChain = m_OnManualMode;
				MethodInvoker NewEvent;
				do
				{
					NewEvent = EventChain;
					MethodInvoker NewEventChain;
					NewEventChain = (MethodInvoker) Delegate.Combine(NewEvent, value);
					EventChain = System.Threading.Interlocked.CompareExchange(ref m_OnManualMode, NewEventChain, NewEvent);
				} while (EventChain != NewEvent);
			}
			remove
			{
				MethodInvoker EventChain = m_OnManualMode;
				MethodInvoker NewEvent;
				do
				{
					NewEvent = EventChain;
					MethodInvoker NewEventChain;
					NewEventChain = (MethodInvoker) Delegate.Remove(NewEvent, value);
					EventChain = System.Threading.Interlocked.CompareExchange(ref m_OnManualMode, NewEventChain, NewEvent);
				} while (EventChain != NewEvent);
			}
		}

		private OLabelHtml lblInfo;
		private OLabel lblH1;
		private OLabel lblReason;

		private string m_LangPref = "activation.label.l09.";


		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;






		public L09_AutoSrvErr()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Sets only the header; the reason and help labels keep their designer texts until
			// SetReason is called.
			SetLanguage();
			lblH1.Font = CGraphicA.GetFont("Tahoma", 9F, FontStyle.Bold);
			lblReason.Font = CGraphicA.GetFont(8.25F);
			lblInfo.Font = CGraphicA.GetFont(8.25F);
			lblInfo.LinkClick+=new OLabelHtml.LinkClickHandler(lblInfo_LinkClick);
			// Overrides the DarkBlue link colour set by the designer.
			lblInfo.LinkColor = Color.Blue;

			lblH1.ForeColor = Color.Black;
			lblReason.ForeColor = Color.Black;
			lblInfo.ForeColor = Color.Black;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.lblInfo = new SipGsmServiceLib.Activation.Components.OLabelHtml();
			this.lblH1 = new SipGsmServiceLib.Activation.Components.OLabel();
			this.lblReason = new SipGsmServiceLib.Activation.Components.OLabel();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblInfo.AutoHeight = false;
			this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblInfo.LinkColor = System.Drawing.Color.DarkBlue;
			this.lblInfo.Location = new System.Drawing.Point(8, 104);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(496, 256);
			this.lblInfo.TabIndex = 9;
			this.lblInfo.TabStop = false;
			this.lblInfo.Text = "#Активация Lanvaria не произведена:";
			// 
			// lblH1
			// 
			this.lblH1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblH1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblH1.Location = new System.Drawing.Point(8, 24);
			this.lblH1.Name = "lblH1";
			this.lblH1.Size = new System.Drawing.Size(496, 23);
			this.lblH1.TabIndex = 7;
			this.lblH1.Text = "#Активация в ручном режиме";
			// 
			// lblReason
			// 
			this.lblReason.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblReason.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblReason.Location = new System.Drawing.Point(8, 56);
			this.lblReason.Name = "lblReason";
			this.lblReason.Size = new System.Drawing.Size(496, 48);
			this.lblReason.TabIndex = 7;
			this.lblReason.Text = "#Отсутствует доступ к интернету";
			// 
			// L09_AutoSrvErr
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblH1);
			this.Controls.Add(this.lblReason);
			this.Name = "L09_AutoSrvErr";
			this.Size = new System.Drawing.Size(528, 432);
			this.ResumeLayout(false);

		}
		#endregion
		
		// ------------------------------------------------------------------------
		// Установка языковых параметров
		// ------------------------------------------------------------------------
		private void SetLanguage()
		{
			string text = "Активация в автоматическом режиме";
			this.lblH1.Text = LangHash.Get(this.m_LangPref + "header", text);
		}

		// ------------------------------------------------------------------------
		public void SetReason(CAServerConnectInfo result)
		{
			string msg = "";
			
			msg = "{0}.";
			// The "{0}." template can be replaced through the srverror key; srvErrorStr then fills
			// {0}, e.g. with the default template "Key not found" becomes "Key not found." and a
			// null string gives just ".".
			msg = Other.LangHash.Get(m_LangPref + "srverror", msg);
			msg = string.Format(msg, result.srvErrorStr);
			lblReason.Text = msg;

			msg = "Если вы уверены в правильности своих действий, обратитесь в службу технической поддержки по реквизитам, указанным на сайте компании «Вендор Пример» (<a href=\"http://www.vendor.example\" title=\"Переход на страницу http://www.vendor.example\">www.vendor.example</a>) или воспользуйтесь веб-сервисом <a href=\"http://r.vendor.example\" title=\"Переход на страницу http://r.vendor.example\">Reception</a>.";
			msg = Other.LangHash.Get(m_LangPref + "action", msg);
			// The help text carries HTML anchors; lblInfo is an OLabelHtml, whose LinkClick events
			// are handled in lblInfo_LinkClick.
			lblInfo.Text = msg;
		}

		// ------------------------------------------------------------------------
		private void lblInfo_LinkClick(Object sender, OLabelHtml.LinkEventArgs e)
		{
			string href = "www.vendor.example";

			// Matching is case-insensitive, yet the default branch forwards e.Href in its original
			// case. Digit codes and bare or http host forms map to one http address, e.g. "2" and
			// its bare host both give the same href.
			switch (e.Href.ToLower())
			{
				case "1":
				case "activate.vendor.example":
				case "http://activate.vendor.example":
					href = "http://activate.vendor.example";
					break;
				case "2":
				case "www.vendor.example":
				case "http://www.vendor.example":
					href = "http://www.vendor.example";
					break;
				case "3":
				case "r.vendor.example":
				case "http://r.vendor.example":
					href = "http://r.vendor.example";
					break;
				// Manual mode raises OnManualMode instead and returns, so OnLinkClicked is not
				// raised for it; with no subscriber the click is ignored.
				case "manual":
				case "4":
					if (m_OnManualMode != null)
						m_OnManualMode();
					return;
				default:
					href = e.Href;
					break;
			}

			// Any other href is forwarded as received; with no subscriber nothing happens.
			if (m_OnLinkClicked != null)
				m_OnLinkClicked(href);
		}
	}
}
