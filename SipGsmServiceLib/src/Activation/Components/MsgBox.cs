/*
 * A fixed-size, always-on-top dialog form. The caller sets Style, IconStyle, Message, DefaultValue
 * and any AddButton captions before showing it, because layout happens once, when Load calls Draw.
 * Draw copies an icon image from hidden picture boxes, shows and centres the buttons for the
 * style, sizes the message label to its wrapped text, and then sets the form height. Each button
 * carries a DialogResult, so a click closes a modal dialog with that result. Enter and Escape map
 * to results per style, and Value reads the text box afterwards.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Activation.Components
{
	public class MsgBox : System.Windows.Forms.Form
	{
        private StyleType mbStyle;
		private IconStyleType mbIconStyle;
		private string mbMessage = "";
		private string mbDefaultValue = "";
		private string mbValue = "";
		/// <summary>
		/// Read only by the Closing handler, and only when Style is mbsNone.
		/// </summary>
		private bool mbCanClose;
		
		#region Private variables
		private System.Windows.Forms.PictureBox IconBox;
		/// <summary>
		/// These hidden picture boxes only hold the resource images. They sit below the 222-pixel
		/// client area, and Draw copies one Image into IconBox.
		/// </summary>
		private System.Windows.Forms.PictureBox pbError;
		private System.Windows.Forms.PictureBox pbInfo;
		private System.Windows.Forms.PictureBox pbQuestion;
		private System.Windows.Forms.PictureBox pbCoffee;
		private System.Windows.Forms.PictureBox pbAlert;
        private OLabel lblMessage;
        private OButton btnYes;
        private OButton btnNo;
        private OButton btnOk;
        private OButton btnCancel;
        private OButton btnSkip;
        private OButton btnRemove;
		private PictureBoxMovingForm HeaderBox;
		private System.Windows.Forms.TextBox txtInput;
		#endregion

		public MsgBox()
		{
			// Designer Support  
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			SetLanguage();
			this.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
			// The designer sets every DialogResult to None, so these assignments must come after
			// InitializeComponent. Clicking a button then closes a modal dialog with the result it
			// carries.
			btnOk.DialogResult = DialogResult.OK;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnYes.DialogResult = DialogResult.Yes;
			btnNo.DialogResult = DialogResult.No;
			btnSkip.DialogResult = DialogResult.Ignore;
			btnRemove.DialogResult = DialogResult.Abort;
			// The same colour is painted again in HeaderBox_Paint.
			HeaderBox.BackColor = Color.FromArgb(23, 108, 167);
		}

		#region ' Form Design '
		/// <summary>
		/// All buttons start hidden at y=184. Draw only moves them horizontally and shows the ones
		/// the style needs.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MsgBox));
			this.lblMessage = new OLabel();
			this.IconBox = new System.Windows.Forms.PictureBox();
			this.pbError = new System.Windows.Forms.PictureBox();
			this.pbInfo = new System.Windows.Forms.PictureBox();
			this.pbQuestion = new System.Windows.Forms.PictureBox();
			this.pbAlert = new System.Windows.Forms.PictureBox();
			this.pbCoffee = new System.Windows.Forms.PictureBox();
			this.txtInput = new System.Windows.Forms.TextBox();
			this.btnYes = new OButton();
			this.btnNo = new OButton();
			this.btnOk = new OButton();
			this.btnCancel = new OButton();
			this.btnSkip = new OButton();
			this.btnRemove = new OButton();
			this.HeaderBox = new PictureBoxMovingForm();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblMessage.BackColor = System.Drawing.Color.Transparent;
			this.lblMessage.Font = new Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblMessage.Location = new System.Drawing.Point(112, 80);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(360, 88);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.Text = "label1";
			// 
			// IconBox
			// 
			this.IconBox.Location = new System.Drawing.Point(24, 80);
			this.IconBox.Name = "IconBox";
			this.IconBox.Size = new System.Drawing.Size(64, 64);
			this.IconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.IconBox.TabIndex = 8;
			this.IconBox.TabStop = false;
			// 
			// pbError
			// 
			this.pbError.Image = ((System.Drawing.Image)(resources.GetObject("pbError.Image")));
			this.pbError.Location = new System.Drawing.Point(8, 328);
			this.pbError.Name = "pbError";
			this.pbError.Size = new System.Drawing.Size(96, 96);
			this.pbError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbError.TabIndex = 10;
			this.pbError.TabStop = false;
			this.pbError.Visible = false;
			// 
			// pbInfo
			// 
			this.pbInfo.Image = ((System.Drawing.Image)(resources.GetObject("pbInfo.Image")));
			this.pbInfo.Location = new System.Drawing.Point(120, 328);
			this.pbInfo.Name = "pbInfo";
			this.pbInfo.Size = new System.Drawing.Size(96, 96);
			this.pbInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbInfo.TabIndex = 11;
			this.pbInfo.TabStop = false;
			this.pbInfo.Visible = false;
			// 
			// pbQuestion
			// 
			this.pbQuestion.Image = ((System.Drawing.Image)(resources.GetObject("pbQuestion.Image")));
			this.pbQuestion.Location = new System.Drawing.Point(232, 328);
			this.pbQuestion.Name = "pbQuestion";
			this.pbQuestion.Size = new System.Drawing.Size(96, 96);
			this.pbQuestion.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbQuestion.TabIndex = 12;
			this.pbQuestion.TabStop = false;
			this.pbQuestion.Visible = false;
			// 
			// pbAlert
			// 
			this.pbAlert.Image = ((System.Drawing.Image)(resources.GetObject("pbAlert.Image")));
			this.pbAlert.Location = new System.Drawing.Point(344, 328);
			this.pbAlert.Name = "pbAlert";
			this.pbAlert.Size = new System.Drawing.Size(96, 96);
			this.pbAlert.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbAlert.TabIndex = 13;
			this.pbAlert.TabStop = false;
			this.pbAlert.Visible = false;
			// 
			// pbCoffee
			// 
			this.pbCoffee.Image = ((System.Drawing.Image)(resources.GetObject("pbCoffee.Image")));
			this.pbCoffee.Location = new System.Drawing.Point(448, 328);
			this.pbCoffee.Name = "pbCoffee";
			this.pbCoffee.Size = new System.Drawing.Size(96, 96);
			this.pbCoffee.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbCoffee.TabIndex = 14;
			this.pbCoffee.TabStop = false;
			this.pbCoffee.Visible = false;
			// 
			// txtInput
			// 
			this.txtInput.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.txtInput.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtInput.ForeColor = System.Drawing.SystemColors.MenuText;
			this.txtInput.Location = new System.Drawing.Point(112, 108);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(360, 20);
			this.txtInput.TabIndex = 1;
			this.txtInput.Text = "";
			this.txtInput.Visible = false;
			// 
			// btnYes
			// 
			this.btnYes.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnYes.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(226)), ((System.Byte)(233)));
			this.btnYes.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(72)), ((System.Byte)(93)), ((System.Byte)(110)));
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnYes.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.btnYes.Image = null;
			this.btnYes.Location = new System.Drawing.Point(0, 184);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(88, 24);
			this.btnYes.TabIndex = 2;
			this.btnYes.Text = "#Да";
			this.btnYes.Visible = false;
			// 
			// btnNo
			// 
			this.btnNo.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnNo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(226)), ((System.Byte)(233)));
			this.btnNo.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(72)), ((System.Byte)(93)), ((System.Byte)(110)));
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.btnNo.Image = null;
			this.btnNo.Location = new System.Drawing.Point(96, 184);
			this.btnNo.Name = "btnNo";
			this.btnNo.ShowFocusRect = true;
			this.btnNo.Size = new System.Drawing.Size(88, 24);
			this.btnNo.TabIndex = 3;
			this.btnNo.Text = "#Нет";
			this.btnNo.Visible = false;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnOk.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(226)), ((System.Byte)(233)));
			this.btnOk.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(72)), ((System.Byte)(93)), ((System.Byte)(110)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.btnOk.Image = null;
			this.btnOk.Location = new System.Drawing.Point(192, 184);
			this.btnOk.Name = "btnOk";
			this.btnOk.ShowFocusRect = true;
			this.btnOk.Size = new System.Drawing.Size(88, 24);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "OK";
			this.btnOk.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(226)), ((System.Byte)(233)));
			this.btnCancel.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(72)), ((System.Byte)(93)), ((System.Byte)(110)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.btnCancel.Image = null;
			this.btnCancel.Location = new System.Drawing.Point(288, 184);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ShowFocusRect = true;
			this.btnCancel.Size = new System.Drawing.Size(88, 24);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "#Отмена";
			this.btnCancel.Visible = false;
			// 
			// btnSkip
			// 
			this.btnSkip.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnSkip.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(226)), ((System.Byte)(233)));
			this.btnSkip.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(72)), ((System.Byte)(93)), ((System.Byte)(110)));
			this.btnSkip.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnSkip.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.btnSkip.Image = null;
			this.btnSkip.Location = new System.Drawing.Point(384, 184);
			this.btnSkip.Name = "btnSkip";
			this.btnSkip.ShowFocusRect = true;
			this.btnSkip.Size = new System.Drawing.Size(88, 24);
			this.btnSkip.TabIndex = 6;
			this.btnSkip.Text = "#Пропустить";
			this.btnSkip.Visible = false;
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnRemove.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(226)), ((System.Byte)(233)));
			this.btnRemove.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(72)), ((System.Byte)(93)), ((System.Byte)(110)));
			this.btnRemove.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.btnRemove.Image = null;
			this.btnRemove.Location = new System.Drawing.Point(480, 184);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.ShowFocusRect = true;
			this.btnRemove.Size = new System.Drawing.Size(88, 24);
			this.btnRemove.TabIndex = 7;
			this.btnRemove.Text = "#Удалить";
			this.btnRemove.Visible = false;
			// 
			// HeaderBox
			// 
			this.HeaderBox.BackColor = System.Drawing.Color.DarkSlateBlue;
			this.HeaderBox.CanDragForm = true;
			this.HeaderBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.HeaderBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.HeaderBox.Location = new System.Drawing.Point(0, 0);
			this.HeaderBox.Name = "HeaderBox";
			this.HeaderBox.Size = new System.Drawing.Size(494, 48);
			this.HeaderBox.TabIndex = 15;
			this.HeaderBox.TabStop = false;
			this.HeaderBox.Paint += new System.Windows.Forms.PaintEventHandler(this.HeaderBox_Paint);
			// 
			// MsgBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(494, 222);
			this.ControlBox = false;
			this.Controls.Add(this.HeaderBox);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnSkip);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.txtInput);
			this.Controls.Add(this.pbCoffee);
			this.Controls.Add(this.pbAlert);
			this.Controls.Add(this.pbQuestion);
			this.Controls.Add(this.pbInfo);
			this.Controls.Add(this.pbError);
			this.Controls.Add(this.IconBox);
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.Name = "MsgBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MsgBox_Closing);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MsgBox_KeyPress);
			this.Load += new System.EventHandler(this.MsgBox_Load);
			this.ResumeLayout(false);

		}
        #endregion

		#region ' Multilanguage '
		/// <summary>
		/// Replaces the '#'-prefixed designer captions with LangHash lookups, passing a built-in
		/// default. OK keeps its designer text.
		/// </summary>
		private void SetLanguage()
		{
			btnYes.Text = LangHash.Get("cli.buttons.yes", "Да");
			btnNo.Text = LangHash.Get("cli.buttons.no", "Нет");
			btnCancel.Text = LangHash.Get("cli.buttons.cancel", "Отмена");
			btnSkip.Text = LangHash.Get("cli.buttons.skip", "Пропустить");
			btnRemove.Text = LangHash.Get("cli.buttons.delete", "Удалить");
		}
		#endregion

		#region  ' Properties '
		/// <summary>
		/// MsgBox Style
		/// </summary>
		public StyleType Style
		{
			get { return mbStyle; }
			set { mbStyle = value; }
		}
		/// <summary>
		/// MsgBox Icon Style
		/// </summary>
		public IconStyleType IconStyle
		{
			get { return mbIconStyle; }
			set { mbIconStyle = value; }
		}
		/// <summary>
		/// MsgBox Message
		/// </summary>
		public string Message
		{
			get { return mbMessage; }
			set { mbMessage = value; }
		}
		/// <summary>
		/// Default Value for Input MsgBox
		/// </summary>
		public string DefaultValue
		{
			get { return mbDefaultValue; }
			set { mbDefaultValue = value; }
		}
		/// <summary>
		/// Returns user input value
		/// </summary>
		public string Value
		{
			// Returns the live text box contents, which Draw seeds from DefaultValue for the input
			// styles.
			get { return txtInput.Text; }
			set { mbValue = value; }
		}
		/// <summary>
		/// Indicate user can close form
		/// </summary>
		public bool CanClose
		{
			get { return mbCanClose; }
			set { mbCanClose = value; }
		}

		/// <summary>
		/// Maps a DialogResult to a caption. Adding the same result twice replaces the caption.
		/// </summary>
		private IDictionary spButton = new Hashtable();

		// Other Buttons
		public void AddButton(string Text, DialogResult Type)
		{
			spButton[Type] = Text;
		}
		#endregion

		#region  ' MsgBox Draw '
		/// <summary>
		/// MsgBox Draw
		/// </summary>
		public void Draw()
		{
			// Set style Icons
			switch (mbIconStyle)
			{
				// For mbisNone or any other value, IconBox keeps whatever image it already had.
				case IconStyleType.mbisError :
					IconBox.Image = pbError.Image;
					break;
				case IconStyleType.mbisQuestion :
					IconBox.Image = pbQuestion.Image;
					break;
				case IconStyleType.mbisInfo :
					IconBox.Image = pbInfo.Image;
					break;
				case IconStyleType.mbisAlert :
					IconBox.Image = pbAlert.Image;
					break;
				case IconStyleType.mbisCoffee :
					IconBox.Image = pbCoffee.Image;
					break;
			}

			// Set Count of Buttons
			int iCount = 0;
			// The count of button slots used for centring. The mbsOther styles use the number of
			// AddButton entries, and mbsNone leaves it at 0.
			switch (mbStyle)
			{
				case StyleType.mbsOk:
					iCount = 1;
					break;
				case StyleType.mbsOkCancel:
					iCount = 2;
					break;
				case StyleType.mbsYesNo:
					iCount = 2;
					break;
				case StyleType.mbsYesNoCancel:
					iCount = 3;
					break;
				case StyleType.mbsInput:
					iCount = 2;
					break;
				case StyleType.mbsAccept:
					iCount = 3;
					break;
				case StyleType.mbsOther:
					iCount = spButton.Count;
					break;
				case StyleType.mbsOtherInput:
					iCount = spButton.Count;
					break;
                case StyleType.mbsLocalServer:
                    iCount = 2;
                    break;
                case StyleType.mbsLocalServerCancel:
                    iCount = 3;
                    break;
			}

			// Set MsgBox Size
			if (mbStyle == StyleType.mbsNone)
			{ Height = 200; }

			// Draw Buttons
			if (mbStyle == StyleType.mbsOk | mbStyle == StyleType.mbsOkCancel)
			{
				// Each slot is a button width plus a 12-pixel gap. For example, with Width 500,
				// width 88 and 2 slots: 250 - 100*2/2 + 12 = 162 for the first slot, and the
				// second slot starts at 262.
				btnOk.Left = Width / 2 - (btnOk.Width + 12) * iCount / 2 + 12;
                btnOk.Visible = true;
			}
            if (mbStyle == StyleType.mbsYesNoCancel || mbStyle == StyleType.mbsOkCancel || mbStyle == StyleType.mbsLocalServerCancel)
			{
				// Cancel takes the last slot, shifted right by iCount - 1 slot widths.
				btnCancel.Left = Width / 2 - (btnOk.Width + 12) * iCount / 2 + 12 + (btnOk.Width + 12) * (iCount - 1);
				btnCancel.Visible = true;
			}
			// For mbsAccept the order is Yes, then Skip, then Remove, across three slots.
			if (mbStyle == StyleType.mbsYesNoCancel || mbStyle == StyleType.mbsYesNo || mbStyle == StyleType.mbsAccept)
			{
				btnYes.Text = LangHash.Get("cli.buttons.yes", "Да");
				btnYes.Left = Width / 2 - (btnOk.Width + 12) * iCount / 2 + 12;
				btnYes.Visible = true;
			}
			if (mbStyle == StyleType.mbsYesNoCancel || mbStyle == StyleType.mbsYesNo)
			{
				btnNo.Text = LangHash.Get("cli.buttons.no", "Нет");
				btnNo.Left = Width / 2 - (btnOk.Width + 12) * iCount / 2 + 12 + (btnOk.Width + 12);
				btnNo.Visible = true;
			}
            if (mbStyle == StyleType.mbsLocalServer || mbStyle == StyleType.mbsLocalServerCancel)
            {
                // The local-server styles reuse the Yes and No buttons with other captions, so
                // they still return Yes and No.
                btnYes.Text = LangHash.Get("cli.buttons.fromlocal", "Локальный");
                btnYes.Left = Width / 2 - (btnOk.Width + 12) * iCount / 2 + 12;
                btnYes.Visible = true;
            }
            if (mbStyle == StyleType.mbsLocalServer || mbStyle == StyleType.mbsLocalServerCancel)
            {
                btnNo.Text = LangHash.Get("cli.buttons.fromserver", "Серверный");
                btnNo.Left = Width / 2 - (btnOk.Width + 12) * iCount / 2 + 12 + (btnOk.Width + 12);
                btnNo.Visible = true;
            }
			if (mbStyle == StyleType.mbsAccept)
			{
				btnSkip.Left = Width / 2 - (btnOk.Width + 12) * iCount / 2 + 12 + (btnOk.Width + 12);
				btnSkip.Visible = true;
			}
			if (mbStyle == StyleType.mbsAccept)
			{
				btnRemove.Left = Width / 2 - (btnOk.Width + 12) * iCount / 2 + 12 + (btnOk.Width + 12) * (iCount - 1);
				btnRemove.Visible = true;
			}
			if (mbStyle == StyleType.mbsInput)
			{
				// Input style aligns right instead of centring. With Width 500 and width 88, OK
				// goes at 500 - 104*2 = 292 and Cancel at 396.
				btnOk.Left = Width - (btnOk.Width + 16) * iCount;
                btnOk.Visible = true;
				btnCancel.Left = Width - (btnOk.Width + 16);
				btnCancel.Visible = true;
			}
			if (mbStyle == StyleType.mbsOther || mbStyle == StyleType.mbsOtherInput)
			{
				int iIndex = 0;
                OButton btn;
				// Keys are matched by their DialogResult enum names. Hashtable enumeration order
				// is not insertion order, so the slot order may differ from the AddButton calls.
				foreach (DictionaryEntry oState in spButton)
				{
                    btn = new OButton();
					if (oState.Key.ToString() == "OK")
						btn = btnOk;
					else if (oState.Key.ToString() == "Cancel")
						btn = btnCancel;
					else if (oState.Key.ToString() == "Yes")
						btn = btnYes;
					else if (oState.Key.ToString() == "No")
						btn = btnNo;
					else if (oState.Key.ToString() == "Ignore")
						btn = btnSkip;
					else if (oState.Key.ToString() == "Abort")
						btn = btnRemove;

					btn.Text = oState.Value.ToString();
					btn.Left = Width / 2 - (btnOk.Width + 12) * iCount / 2 + 12 + (btnOk.Width + 12) * iIndex;
					btn.Visible = true;
					iIndex +=1;
				}
			}

			// Hide Icon
			if (mbIconStyle == IconStyleType.mbisNone)
			{
				// With no icon, the message and input span the form with 12-pixel margins.
				IconBox.Visible = false;
				lblMessage.Left = 12;
				lblMessage.Width = Width - 24;

				txtInput.Left = 12;
				txtInput.Width = Width - 24;
			}

			// Set Message
			lblMessage.Text = mbMessage;
			SizeF sf = new SizeF();
			Graphics g;
			g = lblMessage.CreateGraphics();
			// Measures the text wrapped at the label width, so a long message makes the label
			// taller. The input box then sits 12 pixels below it.
			sf = g.MeasureString(lblMessage.Text, lblMessage.Font, lblMessage.Width);
			lblMessage.Height = (int)sf.Height;
			txtInput.Top = lblMessage.Top + lblMessage.Height + 12;
			g.Dispose();

			// Input MsgBox
			if (mbStyle == StyleType.mbsInput || mbStyle == StyleType.mbsOtherInput)
			{
				txtInput.Text = mbDefaultValue;
				txtInput.Visible = true;
			}

			// Set Height
			int iHeight = 0;
			// Takes the lower of the label bottom (plus 26) and the icon bottom, then adds 56 for
			// the button row. For example, a label at 80 with height 30 gives 110, under the icon
			// bottom 144, so the height is 144 + 56 = 200.
			if (lblMessage.Top + lblMessage.Height > IconBox.Top + IconBox.Height)
			{ iHeight = lblMessage.Top + lblMessage.Height + 26; }
			else
			{ iHeight = IconBox.Top + IconBox.Height; }
			iHeight += 56;
			if (txtInput.Visible)
			{ iHeight += txtInput.Height; }

			// With no buttons, the button row space is partly removed again.
			if (mbStyle == StyleType.mbsNone)
			{ iHeight -= 48; }

			Height = iHeight;
		}
		#endregion

		#region ' Form Events '
		private void MsgBox_Load(object sender, System.EventArgs e)
		{
			// Draw runs once here and only ever shows buttons, never hides them. Properties
			// changed after loading need another Draw call and may leave earlier buttons visible.
			Draw();
		}

		private void HeaderBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Brush cBrush = new SolidBrush(Color.FromArgb(23, 108, 167));
			e.Graphics.FillRectangle(cBrush, 0, 0, HeaderBox.Width, HeaderBox.Height);
			cBrush.Dispose();
		}

		/// <summary>
		/// This empty override skips the base Form painting, including raising the form's Paint
		/// event.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			base.WndProc (ref m);
		}

        /// <summary>
        /// KeyPreview is set, so keys reach this handler before the focused control. Assigning
        /// DialogResult closes a modal dialog, and styles not listed here ignore Enter and Escape.
        /// </summary>
        private void MsgBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
			// Keys @ Return
			// Ok
            if (e.KeyChar == (char)Keys.Return)
            {
				if (this.Style == StyleType.mbsOkCancel || this.Style == StyleType.mbsOk || this.Style == StyleType.mbsInput)
				{ this.DialogResult = DialogResult.OK; }
				// Yes
				if (this.Style == StyleType.mbsYesNo || this.Style == StyleType.mbsYesNoCancel || this.Style == StyleType.mbsAccept)
				{ this.DialogResult = DialogResult.Yes; }
            }
            if (e.KeyChar == (char)Keys.Escape)
            {
				if (this.Style == StyleType.mbsOkCancel || this.Style == StyleType.mbsYesNoCancel || this.Style == StyleType.mbsInput)
				{ this.DialogResult = DialogResult.Cancel; }
				if (this.Style == StyleType.mbsYesNo)
				{ this.DialogResult = DialogResult.No; }
            }
        }

		private void MsgBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// For mbsNone, every close attempt is cancelled until CanClose is set to true.
			if (this.Style == StyleType.mbsNone && this.mbCanClose == false)
				e.Cancel = true;
		}
		#endregion
        #region 'Variables'
        public static string NewValue = "";
        #endregion
    }
}
