/*
 * Builds the manager's main window and the panels it switches between. Main connects to the
 * service through RemoteService, may show the activation dialog, then runs SipGsmForm and
 * disconnects once the form closes. The form docks a GWMenu header above full-size pages and shows
 * one at a time; tab 0 shows whichever settings page is current: the modem list,
 * ItemDeviceSettings or the update confirmation. A timer polls the service for gates, pairs each
 * with the config loaded by its IMEI and feeds the list, and saving in ItemDeviceSettings sends
 * the edited config back to the service. ItemStat and ItemDeviceSettings share one layout: a top
 * bar, a bottom bar holding buttons, and an inner control that a GWScroll moves by its PageTop
 * offset below the top bar.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using SipGsmServiceLib;
using System.Diagnostics;
using SipGsmServiceLib.Activation;
using SipGsmServiceLib.Other;
using SipGsmServiceLib.Remoting;

namespace melveTo {
	/// <summary>
	/// Statistics panel: a GWStatControl scrolls vertically in the band between the top and bottom
	/// bars, and the close button only raises OnCloseClick, leaving the response to the owner.
	/// </summary>
	class ItemStat : Control {

		public delegate void CloseClickHandler();
		/// <summary>
		/// Backing delegate for OnCloseClick; it stays null until a handler subscribes.
		/// </summary>
		CloseClickHandler OnCloseClickHandler;


		#region Controls

		GWButton gButtonClose = new GWButton();
		GWTopBar gTopBar = new GWTopBar();
		GWBottomBar gBtmBar = new GWBottomBar();
		GWScroll gScrollBar = new GWScroll();
		GWStatControl control = new GWStatControl();



		#endregion


		#region Colors and fonts

		Font gFontTitle = new Font("Tahoma", 20, FontStyle.Regular, GraphicsUnit.Pixel);

		SolidBrush gBrushTitleFore = new SolidBrush(Color.FromArgb(77, 85, 88));
		SolidBrush gBrushTitleBack = new SolidBrush(Color.FromArgb(243, 246, 244));


		#endregion


		#region Constructor

		public ItemStat() {
			SetStyle(
				ControlStyles.OptimizedDoubleBuffer,
				true
			);
			Size = new Size(400, 300);
			BackColor = Color.FromArgb(240, 241, 245);

			gTopBar.Parent = this;
			gTopBar.Paint += gTopBar_Paint;
			gBtmBar.Parent = this;
			gScrollBar.Visible = true;
			gScrollBar.Parent = this;
			// A 13 px scroll bar on the right edge spans the band between the bars; at the initial
			// 400 px width it starts at x = 387.
			gScrollBar.Bounds = new Rectangle(new Point(Width - 13, gTopBar.Height), new Size(13, Height - gTopBar.Height - gBtmBar.Height));
			gScrollBar.OnScroll += gScrollBar_OnScroll;
			// The control starts 1 px high under the top bar; its Resize handler calls
			// ScrollBarUpdate, so the scroll bar follows whatever height it grows to.
			control.Bounds = new Rectangle(0, gTopBar.Height, Width, 1);
			control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			control.Resize += control_Resize;
			control.MouseWheel += control_MouseWheel;
			control.Parent = this;
			// Syncs the scroll bar once so it is hidden or sized before the panel is first shown.
			ScrollBarUpdate();

			// Кнопка закрыть
			gButtonClose.Text = Lang.ButtonClose;
			gButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			gButtonClose.Size = new Size(100, 26);
			// Places the button 30 px from the bottom bar's right edge and 12 px above its bottom;
			// for a 400 px bar that is x = 400 - 100 - 30 = 270.
			gButtonClose.Location = new Point(gBtmBar.Width - gButtonClose.Width - 15 - 15, gBtmBar.Height - gButtonClose.Height - 12);
			gButtonClose.Parent = gBtmBar;
			gButtonClose.Click += gButtonClose_Click;

		}

		#endregion


		#region Events translated

		void gButtonClose_Click(object sender, EventArgs e) {
			// Does nothing when no handler is subscribed.
			if (OnCloseClickHandler != null) OnCloseClickHandler();
		}

		protected override void Dispose(bool disposing) {
			if (gButtonClose!=null) gButtonClose.Dispose();
			if (gTopBar!=null) gTopBar.Dispose();
			if (gBtmBar!=null) gBtmBar.Dispose();
			if (gScrollBar!=null) gScrollBar.Dispose();
			if (gFontTitle!=null) gFontTitle.Dispose();
			if (gBrushTitleFore!=null) gBrushTitleFore.Dispose();
			if (gBrushTitleBack!=null) gBrushTitleBack.Dispose();
			base.Dispose(disposing);
		}

		public event CloseClickHandler OnCloseClick {
			add { OnCloseClickHandler += value; }
			remove { OnCloseClickHandler -= value; }
		}

		void control_Resize(object sender, EventArgs e) {
			ScrollBarUpdate();
		}

		void control_MouseWheel(object sender, MouseEventArgs e) {
			// Math.Sign reduces any wheel delta to +1 or -1, so a delta of 120 or 240 scrolls by
			// the same 15 px. Wheel input is ignored while the content fits and the bar is hidden.
			if (gScrollBar.Visible) 
				gScrollBar.Scroll(15 * System.Math.Sign(e.Delta));
		}

		protected override void OnVisibleChanged(EventArgs e) {
			// Moves focus to the inner control on show so that it receives the mouse wheel
			// messages handled above.
			if (Visible) control.Focus();
			base.OnVisibleChanged(e);
		}

		void gTopBar_Paint(object sender, PaintEventArgs e) {
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			// The title is drawn twice, first in the light colour one pixel lower and then in the
			// dark colour on top, which gives a raised look.
			e.Graphics.DrawString(Lang.MenuStatFull, gFontTitle, gBrushTitleBack, 30, 11);
			e.Graphics.DrawString(Lang.MenuStatFull, gFontTitle, gBrushTitleFore, 30, 10);
		}

		protected override void OnResize(EventArgs e) {
			ScrollBarUpdate();
			base.OnResize(e);
		}

		#endregion


		#region ScrollBar

		/// <summary>
		/// Compares the content height with the band between the bars. Example: Height 300, top bar
		/// 50, bottom bar 60 gives a 190 px band; content 400 px high at Top -200 has Bottom 200,
		/// above the 240 limit, so Top becomes min(50, -200 + 240 - 200) = -160 and PageTop becomes
		/// -210, bottom-aligning the content.
		/// </summary>
		void ScrollBarUpdate() {
			int pageHeight = control.Height;
			int screenHeight = Height - gTopBar.Height - gBtmBar.Height;
			if (pageHeight > screenHeight) {
				gScrollBar.Visible = true;
				gScrollBar.ScreenHeight = screenHeight;
				gScrollBar.PageHeight = pageHeight;
				if (control.Bottom < (Height - gBtmBar.Height)) {
					control.Top = Math.Min(gTopBar.Height, control.Top + (Height - gBtmBar.Height) - control.Bottom);
					gScrollBar.PageTop = control.Top - gTopBar.Height;
				}
			} else {
				// The content fits, so it is pinned under the top bar and the scroll offset is
				// reset.
				control.Top = gTopBar.Height;
				gScrollBar.Visible = false;
				gScrollBar.PageTop = 0;
			}
		}

		void gScrollBar_OnScroll() {
			// PageTop is the offset of the content relative to the top bar, zero or negative as
			// set in ScrollBarUpdate.
			control.Top = gTopBar.Height + gScrollBar.PageTop;
		}
		#endregion
	}

	/// <summary>
	/// Editor for one modem's PairGateConfig, shown through a GWDeviceSettings, with Cancel and
	/// Save in the bottom bar and a combo box in the top bar for copying another modem's settings.
	/// The owner supplies EditValue, the combo items and ComboVisible.
	/// </summary>
	public class ItemDeviceSettings : Control {

		#region Events

		/// <summary>
		/// Save is true only when raised by the Save button, after the inner control's SaveSettings
		/// has run.
		/// </summary>
		public delegate void CloseHandler(bool Save);
		public delegate void CheckPinHandler(int index, string pin);
		CloseHandler OnCloseHandler;
		CheckPinHandler OnCheckPinHandler;

		#endregion

		/// <summary>
		/// Passed to OnCheckPin in place of the index the inner control reports; it starts at -1.
		/// </summary>
		public int EditIndex = -1;

		#region Controls

		GWComboBox gComboBox = new GWComboBox();
		GWButton gButtonCancel = new GWButton();
		GWButton gButtonSave = new GWButton();
		GWTopBar gTopBar = new GWTopBar();
		GWBottomBar gBtmBar = new GWBottomBar();
		GWScroll gScrollBar = new GWScroll();
		GWDeviceSettings control = new GWDeviceSettings();

		#endregion



		#region Colors and fonts

		Font gFont1 = new Font("Tahoma", 10, FontStyle.Bold, GraphicsUnit.Pixel);
		Font gFont2 = new Font("Tahoma", 11, FontStyle.Regular, GraphicsUnit.Pixel);
		SolidBrush gBrush1 = new SolidBrush(Color.FromArgb(140, 153, 161));
		SolidBrush gBrush4 = new SolidBrush(Color.FromArgb(178, 44, 43));

		Font gFontTitle = new Font("Tahoma", 17, FontStyle.Regular, GraphicsUnit.Pixel);

		SolidBrush gBrushTitleFore = new SolidBrush(Color.FromArgb(77, 85, 88));
		SolidBrush gBrushTitleBack = new SolidBrush(Color.FromArgb(243, 246, 244));

		#endregion

		#region Constructor

		public ItemDeviceSettings() {
			SetStyle(
				ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer,
				true
			);
			Size = new Size(400, 300);
			BackColor = Color.FromArgb(240, 241, 245);

			gTopBar.Parent = this;
			gTopBar.Paint += gTopBar_Paint;
			gBtmBar.Parent = this;
			gScrollBar.Visible = true;
			gScrollBar.Parent = this;
			gScrollBar.Bounds = new Rectangle(new Point(Width - 13, gTopBar.Height), new Size(13, Height - gTopBar.Height - gBtmBar.Height));
			gScrollBar.OnScroll += gScrollBar_OnScroll;
			// Unlike ItemStat, the control keeps its own current height here instead of starting 1
			// px high.
			control.Bounds = new Rectangle(0, gTopBar.Height, Width, control.Height);
			control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			control.MouseWheel += control_MouseWheel;
			control.Resize += control_Resize;
			control.OnCheckPin += control_OnCheckPin;
			control.Parent = this;
			ScrollBarUpdate();

			// Кнопга отмена
			gButtonCancel.Text = Lang.ButtonCancel;
			gButtonCancel.Anchor = AnchorStyles.Left;
			gButtonCancel.Size = new Size(100, 26);
			gButtonCancel.Location = new Point(15, gBtmBar.Height - gButtonCancel.Height - 12);
			gButtonCancel.Parent = gBtmBar;
			gButtonCancel.Click += gButtonCancel_Click;

			// Кнопка сохранить
			gButtonSave.Text = Lang.ButtonSave;
			gButtonSave.Anchor = AnchorStyles.Right;
			gButtonSave.Size = new Size(100, 26);
			gButtonSave.Location = new Point(gBtmBar.Width - gButtonSave.Width - 15 - 15, gBtmBar.Height - gButtonSave.Height - 12);
			gButtonSave.Parent = gBtmBar;
			gButtonSave.Click += gButtonSave_Click;

			// Комбобокс
			gComboBox.Size = new Size(200, 18);
			// Keeps the combo 30 px from the top bar's right edge and 6 px below its vertical
			// centre, leaving room for the caption drawn 15 px above it; for a 60 px bar, y = (60
			// - 18 + 12) / 2 = 27.
			gComboBox.Location = new Point(gTopBar.Width - gComboBox.Width - 30, (gTopBar.Height - gComboBox.Height + 12) / 2);
			gComboBox.Anchor = AnchorStyles.Right;
			gComboBox.BorderColor = Color.FromArgb(77, 85, 88);
			gComboBox.Parent = gTopBar;

		}

		#endregion

		#region Events translate

		protected override void Dispose(bool disposing) {
			if (gButtonCancel!=null) gButtonCancel.Dispose();
			if (gButtonSave!=null) gButtonSave.Dispose();
			if (gTopBar!=null) gTopBar.Dispose();
			if (gBtmBar!=null) gBtmBar.Dispose();
			if (gScrollBar!=null) gScrollBar.Dispose();
			if (gFont1!=null) gFont1.Dispose();
			if (gFont2!=null) gFont2.Dispose();
			if (gBrush1!=null) gBrush1.Dispose();
			if (gBrush4!=null) gBrush4.Dispose();
			if (gFontTitle!=null) gFontTitle.Dispose();
			if (gBrushTitleFore!=null) gBrushTitleFore.Dispose();
			if (gBrushTitleBack!=null) gBrushTitleBack.Dispose();
			base.Dispose(disposing);
		}


		public event CloseHandler OnClose {
			add { OnCloseHandler += value; }
			remove { OnCloseHandler -= value; }
		}

		public event CheckPinHandler OnCheckPin {
			add { OnCheckPinHandler += value; }
			remove { OnCheckPinHandler -= value; }
		}

		void gButtonCancel_Click(object sender, EventArgs e) {
			if (OnCloseHandler != null) OnCloseHandler(false);
		}

		void gButtonSave_Click(object sender, EventArgs e) {
			// SaveSettings runs before the close is reported, because the form's handler then
			// sends EditValue.Config to the service.
			control.SaveSettings();
			if (OnCloseHandler != null) OnCloseHandler(true);
		}

		protected override void OnVisibleChanged(EventArgs e) {
			if (Visible) control.Focus();
			base.OnVisibleChanged(e);
		}

		void control_Resize(object sender, EventArgs e) {
			ScrollBarUpdate();
		}

		void control_MouseWheel(object sender, MouseEventArgs e) {
			if (gScrollBar.Visible) gScrollBar.Scroll(15 * System.Math.Sign(e.Delta));
		}

		void control_OnCheckPin(int index, string pin) {
			// The index argument is dropped and EditIndex is forwarded instead.
			if (OnCheckPinHandler != null) OnCheckPinHandler(EditIndex, pin);
		}

		void gTopBar_Paint(object sender, PaintEventArgs e) {
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			SipGsmGate gate = EditValue.Gate;

			string str;
			if (gate != null) {
				// Рисуем модель шлюза
				e.Graphics.DrawString(gate.Model, gFont1, gBrush1, 32, 7);

				// Рисуем IMEI/SIM
				bool isSim = gate.SimReady && !gate.Down;
				if (isSim) {
					str = gate.Operator + ", ";
					// Shows the operator plus the SIM number, or the IMEI when the SIM number is
					// empty.
					if (gate.SimNumber.Length > 0) str += gate.SimNumber;
					else str += gate.Imei;
					// As with the title, a light pass one pixel lower sits under the coloured
					// pass.
					GWDeviceList.DrawSignalIcon(e.Graphics, 13, 22, gBrushTitleBack, gBrushTitleBack, GWDeviceList.ConvertSignalToByte(gate.Signal));
					GWDeviceList.DrawSignalIcon(e.Graphics, 13, 21, gBrush1, gBrushTitleFore, GWDeviceList.ConvertSignalToByte(gate.Signal));
					e.Graphics.DrawString(str, gFontTitle, gBrushTitleBack, 30, 18);
					e.Graphics.DrawString(str, gFontTitle, gBrushTitleFore, 30, 17);
				} else {
					// A gate that is down reports no response, even if its SIM is also not ready.
					if (gate.Down) str = Lang.ModemError_NoResponse;
					else str = Lang.ModemError_SimInvalidOrPin;
					GWDeviceList.DrawErrorIcon(e.Graphics, 13, 22, gBrushTitleBack);
					GWDeviceList.DrawErrorIcon(e.Graphics, 13, 21, gBrush4);
					e.Graphics.DrawString(str, gFontTitle, gBrushTitleBack, 30, 18);
					e.Graphics.DrawString(str, gFontTitle, gBrush4, 30, 17);
				}
			}

			// Рисуем надпись комбобокса
			if (ComboVisible) {
				e.Graphics.DrawString(Lang.DevSet_CopySettings, gFont2, gBrush1, gComboBox.Left - 2, gComboBox.Top - 15);
			}
		}


		protected override void OnResize(EventArgs e) {
			ScrollBarUpdate();
			base.OnResize(e);
		}

		#endregion

		#region ScrollBar

		/// <summary>
		/// Same rule as ItemStat's version, except that PageTop is resent every time the bar is
		/// shown and is left unchanged when it is hidden.
		/// </summary>
		void ScrollBarUpdate() {
			int pageHeight = control.Height;
			int screenHeight = Height - gTopBar.Height - gBtmBar.Height;
			if (pageHeight > screenHeight) {
				gScrollBar.Visible = true;
				gScrollBar.ScreenHeight = screenHeight;
				gScrollBar.PageHeight = pageHeight;
				if (control.Bottom < (Height - gBtmBar.Height)) {
					control.Top = Math.Min(gTopBar.Height, control.Top + (Height - gBtmBar.Height) - control.Bottom);
				}
				gScrollBar.PageTop = control.Top - gTopBar.Height;
			} else {
				control.Top = gTopBar.Height;
				gScrollBar.Visible = false;
			}
		}

		void gScrollBar_OnScroll() {
			control.Top = gTopBar.Height + gScrollBar.PageTop;
		}
		#endregion

		#region Properties


		public bool ComboVisible {
			get {
				return gComboBox.Visible;
			}
			set {
				gComboBox.Visible = value;
				Invalidate();
			}
		}

		public void UpdateEditValue() {
			control.UpdateEditValue();
		}

		public GWComboBox Combobox {
			get {
				return gComboBox;
			}
		}

		/// <summary>
		/// Setting a new value scrolls back to the top, re-syncs the scroll bar and invalidates the
		/// panel.
		/// </summary>
		public PairGateConfig EditValue {
			get {
				return control.EditValue;
			}
			set {
				control.EditValue = value;
				control.Top = gTopBar.Height;
				ScrollBarUpdate();
				Invalidate();
			}
		}

		/// <summary>
		/// Recomputes the scroll bar before the inner controls are shown; HideControls hides the
		/// bar directly.
		/// </summary>
		public void ShowControls() {
			ScrollBarUpdate();
			control.ShowControls();
		}

		public void HideControls() {
			gScrollBar.Visible = false;
			control.HideControls();
		}

		#endregion
	}

	/// <summary>
	/// Shows Lang.HTML_Record in an auto-height HTML label, makes its own height follow the
	/// label's, and starts a process for any link that is clicked.
	/// </summary>
	public class GWRecordControl : UserControl {

		private IContainer components;
		private GWHTMLLabel lbl;

		public GWRecordControl() {
			InitializeComponent();
			lbl.Text = Lang.HTML_Record;
			this.Resize += GWRecordControl_Resize;
			lbl.Resize += lbl_Resize;
			// Keeps equal left and right margins; at the designer width of 640 and Left 33 this
			// gives 640 - 66 = 574, the designer's label width.
			lbl.Width = this.Width - 2 * lbl.Left;
			lbl.LinkClick += lbl_LinkClick;
		}

		void lbl_LinkClick(object sender, GWHTMLLabel.LinkEventArgs e) {
			// The link target becomes the process file name. The Process object is disposed right
			// after Start, which does not end the started program.
			Process proc = new Process();
			proc.StartInfo = new ProcessStartInfo(e.Href);
			proc.Start();
			proc.Dispose();
		}

		void GWRecordControl_Resize(object sender, EventArgs e) {
			lbl.Width = this.Width - 2 * lbl.Left;
		}

		void lbl_Resize(object sender, EventArgs e) {
			// Adds the top margin twice; for a label 219 px high at Top 20 this gives 259.
			this.Height = lbl.Height + lbl.Top * 2;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.lbl = new GWHTMLLabel();
			this.SuspendLayout();
			// 
			// lbl
			// 
			this.lbl.AutoHeight = true;
			this.lbl.BackColor = Color.FromArgb(240, 241, 245);
			this.lbl.Font = new Font("Tahoma", 13F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(204)));
			this.lbl.ForeColor = Color.FromArgb(77, 85, 88);
			this.lbl.LinkColor = Color.DarkBlue;
			this.lbl.Location = new Point(33, 20);
			this.lbl.Name = "lbl";
			this.lbl.Size = new Size(574, 219);
			this.lbl.TabIndex = 2;
			this.lbl.TabStop = false;
			this.lbl.Text = "text";
			// 
			// GWRecordControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(240, 241, 245);
			this.Controls.Add(this.lbl);
			this.Name = "GWRecordControl";
			this.Size = new Size(640, 800);
			this.ResumeLayout(false);
		}

	}

	/// <summary>
	/// The manager's main window: the GWMenu header and one panel per tab. The Setting tab shows
	/// the modem list, a modem's settings or the update question; the list is refreshed from the
	/// service every ClientRefreshModemPeriod ms.
	/// </summary>
	public class SipGsmForm : Form {

		/// <summary>
		/// Windows Forms needs the UI thread in a single-threaded apartment.
		/// </summary>
		[STAThread]
		public static void Main() {
			Application.EnableVisualStyles();
			// Settings are loaded first because the form's timer interval is read from
			// CommonSettings.
			CommonSettings.LoadSettings();
			RemoteService remote = new RemoteService();
			// Without a service connection the error is shown and no window opens.
			if (!remote.ConnectToService()) {
				MessageBox.Show(Lang.ServiceNotRunning, Lang.MainCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			bool needShow;
			// The modal activation dialog appears only when the NeedShow call succeeds and reports
			// true, and it closes before the main window opens.
			if (remote.NeedShow(out needShow) && needShow) {
				ActivationForm activation = new ActivationForm();
				activation.SetRemoteServer(remote);
				activation.ShowDialog();
			}
			Application.Run(new SipGsmForm(remote));
			// Runs once Application.Run returns, that is, after the main form has closed.
			remote.Disconnect();
		}

		RemoteService m_Remote;
		/// <summary>
		/// The sorted pairs shown in deviceList; the index from deviceList_OnSetClick is a position
		/// in this array. In m_CopySources, item i matches combo entry i.
		/// </summary>
		PairGateConfig[] m_Gates = new PairGateConfig[0];
		PairGateConfig[] m_CopySources = new PairGateConfig[0];

		GWMenu gMenu = new GWMenu();
		GWDeviceList deviceList = new GWDeviceList();
		ItemDeviceSettings itemDeviceSettings = new ItemDeviceSettings();
		ItemConfirm itemConfirm = new ItemConfirm();
		/// <summary>
		/// Maps menu indices to pages; ShowItem uses settingPage in place of entry 0.
		/// </summary>
		Control[] items;
		Control settingPage;
		Timer tmrRefresh = new Timer();

		public SipGsmForm(RemoteService remote) {
			m_Remote = remote;
			Text = Lang.MainCaption;
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			Size = new Size(780, 640);
			BackColor = Color.FromArgb(240, 241, 245);

			ItemRecords itemSetting = new ItemRecords(Lang.MenuSettingFull, deviceList);
			ItemRecords itemRouting = new ItemRecords(Lang.MenuRoutingFull, new GWRoutingControl());
			ItemRecords itemRecords = new ItemRecords();
			ItemIVR itemIVR = new ItemIVR();
			ItemRecords itemCallCenter = new ItemRecords(Lang.MenuCallCenterFull, new GWRoutingControl(Lang.HTML_CallCenter));
			ItemStat itemStat = new ItemStat();
			items = new Control[] { itemSetting, itemRouting, itemRecords, itemIVR, itemCallCenter, itemStat };
			settingPage = itemSetting;

			itemSetting.OnCloseClick += Close;
			itemRouting.OnCloseClick += Close;
			itemRecords.OnCloseClick += Close;
			itemIVR.OnCloseClick += Close;
			itemCallCenter.OnCloseClick += Close;
			itemStat.OnCloseClick += Close;
			deviceList.OnSetClick += deviceList_OnSetClick;
			deviceList.OnUpdateClick += deviceList_OnUpdateClick;
			itemDeviceSettings.OnClose += itemDeviceSettings_OnClose;
			itemDeviceSettings.Combobox.SelectedIndexChanged += Combobox_SelectedIndexChanged;
			itemConfirm.RightButton = ItemConfirm.ERightButton.Cancel;
			itemConfirm.OnContinueClick += itemConfirm_OnContinueClick;
			itemConfirm.OnCancelClick += ShowList;
			itemConfirm.OnCloseClick += ShowList;

			// The pages fill what the header, docked after them, leaves.
			foreach (Control page in new Control[] { itemSetting, itemDeviceSettings, itemConfirm, itemRouting, itemRecords, itemIVR, itemCallCenter, itemStat }) {
				page.Dock = DockStyle.Fill;
				// Every page starts hidden; ShowItem(0) at the end of the constructor reveals one.
				page.Visible = false;
				page.Parent = this;
			}
			gMenu.Dock = DockStyle.Top;
			gMenu.Height = 110;
			gMenu.Parent = this;
			gMenu.OnItemChange += ShowItem;
			gMenu.OnCloseClick += Close;

			m_Remote.OnShutdown += m_Remote_OnShutdown;
			tmrRefresh.Interval = CommonSettings.ClientRefreshModemPeriod;
			tmrRefresh.Tick += delegate { RefreshGates(); };
			// The list is filled once before the timer starts, so the first view is not empty.
			RefreshGates();
			tmrRefresh.Start();
			ShowItem(0);
		}

		protected override void OnFormClosed(FormClosedEventArgs e) {
			// Stops polling and unsubscribes so that neither the timer nor the service calls into
			// the closed form.
			tmrRefresh.Stop();
			m_Remote.OnShutdown -= m_Remote_OnShutdown;
			base.OnFormClosed(e);
		}

		/// <summary>
		/// The service is going down or has no licence: the manager closes.
		/// </summary>
		bool m_Remote_OnShutdown(object[] param, out object[] result) {
			result = null;
			// BeginInvoke queues Close on the form's UI thread and returns at once, so the handler
			// does not wait for the form to close.
			BeginInvoke(new MethodInvoker(Close));
			return true;
		}

		void ShowItem(int index) {
			gMenu.SelectedItem = index;
			// Loops over every child except the header, including the device settings and
			// confirmation pages that are not in items, and shows only the chosen page.
			Control shown = index == 0 ? settingPage : items[index];
			foreach (Control page in Controls) {
				if (page != gMenu) page.Visible = page == shown;
			}
		}

		/// <summary>
		/// Changes which page tab 0 shows, then selects tab 0.
		/// </summary>
		void ShowSettingPage(Control page) {
			settingPage = page;
			ShowItem(0);
		}

		void ShowList() {
			ShowSettingPage(items[0]);
		}

		/// <summary>
		/// Each gate with the config the service keeps for it in Cfg/, sorted by IMEI.
		/// </summary>
		void RefreshGates() {
			SipGsmGate[] gates;
			// When the call fails, the previous list stays on screen.
			if (!m_Remote.GetGates(out gates)) return;
			PairGateConfig[] pairs = new PairGateConfig[gates.Length];
			for (int i = 0; i < gates.Length; i++) {
				SipGsmConfig config = new SipGsmConfig();
				// A gate whose config does not load is paired with a null config.
				pairs[i] = new PairGateConfig(gates[i], config.Load(gates[i].Imei) ? config : null);
			}
			Array.Sort(pairs, new PairGateConfig.Comparer());
			m_Gates = pairs;
			deviceList.Items = pairs;
		}

		void deviceList_OnSetClick(int index) {
			SipGsmGate gate = m_Gates[index].Gate;
			SipGsmConfig config = new SipGsmConfig();
			// Without a stored config, a new one carrying only the gate's IMEI is edited, so
			// saving creates it.
			if (!config.Load(gate.Imei)) config.Imei = gate.Imei;

			// Candidates are every other gate with a non-empty IMEI, each added as a "Model IMEI"
			// combo entry in the same order.
			m_CopySources = Array.FindAll(m_Gates, pair => pair.Gate.Imei.Length > 0 && pair.Gate.Imei != gate.Imei);
			itemDeviceSettings.Combobox.Items.Clear();
			foreach (PairGateConfig pair in m_CopySources) {
				itemDeviceSettings.Combobox.Items.Add(pair.Gate.Model + " " + pair.Gate.Imei);
			}
			itemDeviceSettings.ComboVisible = m_CopySources.Length > 0;
			// Set before the page is shown, so the editor opens scrolled to the top.
			itemDeviceSettings.EditValue = new PairGateConfig(gate, config);
			ShowSettingPage(itemDeviceSettings);
			itemDeviceSettings.ShowControls();
		}

		/// <summary>
		/// Copies every setting of the chosen modem into the edited config; its IMEI stays.
		/// </summary>
		void Combobox_SelectedIndexChanged(object sender, EventArgs e) {
			int index = itemDeviceSettings.Combobox.SelectedIndex;
			// An index of -1 means nothing is selected.
			if (index < 0) return;
			SipGsmConfig from = new SipGsmConfig();
			from.Load(m_CopySources[index].Gate.Imei);
			SipGsmConfig.Copy(from, itemDeviceSettings.EditValue.Config);
			itemDeviceSettings.UpdateEditValue();
		}

		void itemDeviceSettings_OnClose(bool save) {
			// Only Save reaches the service; Cancel drops the edited object, which was loaded
			// separately in deviceList_OnSetClick.
			if (save) m_Remote.SaveConfig(itemDeviceSettings.EditValue.Config);
			itemDeviceSettings.HideControls();
			ShowList();
			// Refreshes the list at once instead of waiting for the next timer tick.
			RefreshGates();
		}

		void deviceList_OnUpdateClick(object sender, EventArgs e) {
			ShowSettingPage(itemConfirm);
		}

		void itemConfirm_OnContinueClick() {
			// Continue applies the current configuration through the service and returns to the
			// list; Cancel and Close only return to the list.
			m_Remote.ApplyCurrent();
			ShowList();
			RefreshGates();
		}
	}
}
