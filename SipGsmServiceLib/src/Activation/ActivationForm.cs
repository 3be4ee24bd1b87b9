/*
 * Runs a multi-step licence activation wizard in a borderless window. Each step is a user control
 * shown inside pnlControl. Proceed and Back go through ProceedViewMode and BackViewMode, and both
 * reach ChangeViewMode, which keeps a trail of visited steps, creates each step control on first
 * use, pushes the form's gathered state into it, and enables Proceed only once the step reports it
 * can continue. Product, registration and licence data come from the RemoteService given to
 * SetRemoteServer, which must be set before the first Activated event because that event starts
 * querying it. Automatic activation calls the service on a worker thread and marshals the result
 * back to the UI thread with BeginInvoke, dropping results whose operation Guid no longer matches.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Runtime.InteropServices;
using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Other;
using SipGsmServiceLib.Activation.Components;
using SipGsmServiceLib.Activation.Controls;
using SipGsmServiceLib.Activation.Classes;
using SipGsmServiceLib.Remoting;
using SipGsmServiceLib.Tcp;
namespace SipGsmServiceLib.Activation
{
  /// <summary>
  /// The form returns DialogResult.OK only from Proceed on the success step, and
  /// DialogResult.Cancel from Exit.
  /// </summary>
  public class ActivationForm : System.Windows.Forms.Form
  {
    #region Controls

    // Header
    private Components.PictureBoxMovingForm TabPB;
    // Left
    private PictureBox pImage;
    // Right
    private Panel pnlControl;
    // Bottom
    private Components.OBevel bvlBtm;
    private Components.OButton btnBack;
    private Components.OButton btnProceed;
    private Components.OButton btnExit;

    #endregion

    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Maps a resource Name to a Bitmap or Cursor read from the embedded pics XML; LoadPicsHash
    /// clears it and fills it again.
    /// </summary>
    private Hashtable m_Pics = null;
    private string m_LangPref = "activation."; 
    /// <summary>
    /// A 1x1 bitmap that GetImageByName returns for unknown names, so pImage is never assigned null
    /// from the table.
    /// </summary>
    private Image m_EmptyPic = new Bitmap(1, 1);
    private PrivateFontCollection pfc = new PrivateFontCollection();
    /// <summary>
    /// Holds the unmanaged blocks passed to AddMemoryFont, so Dispose can free them after pfc.
    /// </summary>
    private ArrayList m_FontData = new ArrayList();
    /// <summary>
    /// Product codes 101 and 102 make the header use the generic text, and 103 makes the L04 step
    /// jump straight to manual fields.
    /// </summary>
    private int m_LanvariaProductCode = 0;
    /// <summary>
    /// Chooses the first step in InitViewActivation: 0 is product choice, 1 is the dongle path, and
    /// 2 or 3 go to the activation-mode step; it is forced to 0 when sub-products exist.
    /// </summary>
    private int m_LanvariaProductType = 0;
    private string m_LanvariaProductName = "";
    private string m_LanvariaProductDescr = "";
    /// <summary>
    /// Built from the service's sub-product list and handed to L01 when that step is first created.
    /// </summary>
    private AProductInfo[] m_SubProductsInfo = null;
    /// <summary>
    /// Limits InitViewAtStartup to the first Activated event, since Activated fires each time the
    /// window gains focus.
    /// </summary>
    private bool m_Inited = false;
    /// <summary>
    /// Non-null after Srv_GetCurrentLicense means a licence already exists, which opens the wizard
    /// at L03 with operation mode 2.
    /// </summary>
    private LXmlFile m_PreviousLicense = null;

    #region ЗНАЧЕНИЯ ДАННЫХ

    /// <summary>
    /// Set to 2 when a previous licence is found and to 1 otherwise; m_SelectedOperationMode then
    /// follows the L03 choice and picks the header text and the L04 auto branch.
    /// </summary>
    private int m_OperationMode = 0;
    private int m_SelectedOperationMode = 0;
    /// <summary>
    /// Product code and type from the registration data stored in the DB; the mode 2 path copies
    /// them into m_ActivatedProductInfo.
    /// </summary>
    private AProductInfo m_ConfirmedProductInfo = null;
    /// <summary>
    /// The product being activated, pushed into L02, L04, L05 and L10 and read by
    /// Srv_GetActivationCode, so it must be non-null before those steps or calls.
    /// </summary>
    private AProductInfo m_ActivatedProductInfo = null;
    private EARegType m_ActivatedRegType = EARegType.Computer;
    private int m_ActivatedDongleId9 = 0;
    private EAActivationType m_ActivationType = EAActivationType.Auto;
    /// <summary>
    /// Registration number, password and company data, prefilled from the DB and replaced by L05's
    /// selection; TryConnect reads it on the worker thread.
    /// </summary>
    private ARegInfo m_ActivateRegInfo = null;
    /// <summary>
    /// Raw licence bytes that Srv_SaveLicense writes when the success step is entered.
    /// </summary>
    private byte[] m_ActivatedLicenseBytes = null;
    /// <summary>
    /// The activation code with dashes and spaces removed; TryConnect sends it as _acode.
    /// </summary>
    private string m_ActivationCode = "";
    /// <summary>
    /// Proxy settings chosen in L06; while null, TryConnect sends no proxy entries.
    /// </summary>
    private AInetConnection m_ConnectionParams = null;
    /// <summary>
    /// Outcome of the last automatic attempt; null means no usable result and routes to the
    /// internet error step.
    /// </summary>
    private CAServerConnectInfo m_ConnectionAttemptResult = null;
    /// <summary>
    /// Licence text; an empty string means no accepted licence, and L10's Proceed then goes to L11.
    /// </summary>
    private string m_ActivatedLicense = "";
    /// <summary>
    /// Ordered trail of visited EAMode values; revisiting a step cuts the trail back to it, and
    /// Back is visible only while it holds two or more entries.
    /// </summary>
    private ArrayList m_TraceList = new ArrayList();

    #endregion

    #region Состояние режима

    /// <summary>
    /// Selects the branch in both ProceedViewMode and BackViewMode, so it must match the step
    /// actually shown.
    /// </summary>
    private EAMode m_CurrentMode = EAMode.L01_Product;
    private Control m_CurrentControl = null;
    /// <summary>
    /// The control being set up inside ChangeViewMode before m_CurrentControl is updated; the
    /// selection handlers also accept events from it, so a control that raises during property
    /// assignment can still set Proceed.
    /// </summary>
    private Control m_PreparingControl = null;
    #endregion

    #region Контролы

    private L01_Product m_L01 = null;
    private L02_AttachMode m_L02 = null;
    private L03_OperationMode m_L03 = null;
    private L04_ActivationMode m_L04 = null;
    private L05_AutoFields m_L05 = null;
    private L06_AutoConnMode m_L06 = null;
    private L07_AutoWait m_L07 = null;
    private L08_AutoInetErr m_L08 = null;
    private L09_AutoSrvErr m_L09 = null;
    private L10_ManualFields m_L10 = null;
    private L11_ManualErr m_L11 = null;
    private L13_Success m_L13 = null;

    #endregion

    /// <summary>
    /// Identifies the pending automatic connection; a new Guid or Guid.Empty makes any earlier
    /// result mismatch and be ignored.
    /// </summary>
    private Guid m_CurrentWaitConnection = Guid.Empty;

		/// <summary>
		/// Every Srv_ method calls this directly, so it must be assigned through SetRemoteServer
		/// before the form is first activated.
		/// </summary>
		private RemoteService m_RemoteServer = null;

    #region Конструктор и Dispose

		public ActivationForm()
		{
			// Designer setup must come first because SetLanguage writes button text and the next
			// lines use pImage and bvlBtm.
			InitializeComponent();
      SetLanguage();
      // The pictures must be loaded before ICON_auth_key is read; if it is missing, pImage keeps
      // no image.
      LoadPicsHash();
      Image auth_key = m_Pics["ICON_auth_key"] as Image;
      if (auth_key != null) this.pImage.Image = auth_key;
			// Replaces the designer's black bottom line colour.
			this.bvlBtm.LineColor = Color.Gray;
      // Loads the embedded fonts that DrawAuthLogo prefers when painting the header.
      LoadFont();
		}

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
        // The font memory must outlive the collection that draws from it.
        pfc.Dispose();
        foreach (IntPtr data in m_FontData) Marshal.FreeCoTaskMem(data);
      }
      base.Dispose( disposing );
		}

    #endregion

    #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ActivationForm));
      this.TabPB = new SipGsmServiceLib.Activation.Components.PictureBoxMovingForm();
      this.pImage = new System.Windows.Forms.PictureBox();
      this.pnlControl = new System.Windows.Forms.Panel();
      this.bvlBtm = new SipGsmServiceLib.Activation.Components.OBevel();
      this.btnBack = new SipGsmServiceLib.Activation.Components.OButton();
      this.btnProceed = new SipGsmServiceLib.Activation.Components.OButton();
      this.btnExit = new SipGsmServiceLib.Activation.Components.OButton();
      this.SuspendLayout();
      // TabPB
      this.TabPB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
      this.TabPB.BackColor = Color.RoyalBlue;
      this.TabPB.CanDragForm = true;
      this.TabPB.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.TabPB.Location = new System.Drawing.Point(1, 1);
      this.TabPB.Name = "TabPB";
      this.TabPB.Size = new System.Drawing.Size(606, 57);
      this.TabPB.TabIndex = 10;
      this.TabPB.TabStop = false;
      this.TabPB.Paint += new System.Windows.Forms.PaintEventHandler(this.TabPB_Paint);
      // pImage
      this.pImage.Location = new System.Drawing.Point(24, 73);
      this.pImage.Name = "pImage";
      this.pImage.Size = new System.Drawing.Size(96, 96);
      this.pImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pImage.TabIndex = 18;
      this.pImage.TabStop = false;
      // pnlControl
      this.pnlControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlControl.Location = new System.Drawing.Point(135, 58);
      this.pnlControl.Name = "pnlControl";
      this.pnlControl.Size = new System.Drawing.Size(472, 416);
      this.pnlControl.TabIndex = 19;
      // bvlBtm
      this.bvlBtm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.bvlBtm.BevelType = SipGsmServiceLib.Activation.Components.EBevelType.LineBottom;
      this.bvlBtm.LineColor = Color.Black;
      this.bvlBtm.LineDashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
      this.bvlBtm.LineMargin = 0;
      this.bvlBtm.Location = new System.Drawing.Point(1, 474);
      this.bvlBtm.Name = "bvlBtm";
      this.bvlBtm.Size = new System.Drawing.Size(606, 1);
      this.bvlBtm.TabIndex = 1000;
      this.bvlBtm.Text = "bvlBottom";
      // btnBack
      this.btnBack.BorderColor = Color.Gray;
      this.btnBack.Color1 = Color.FromArgb(255, 255, 255);
      this.btnBack.Color2 = Color.FromArgb(232, 236, 239);
      this.btnBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.btnBack.ForeColor = Color.FromArgb(56, 52, 49);
      this.btnBack.HoverColor1 = Color.FromArgb(255, 255, 238);
      this.btnBack.HoverColor2 = Color.FromArgb(233, 237, 223);
      this.btnBack.Location = new System.Drawing.Point(398, 490);
      this.btnBack.Name = "btnBack";
      this.btnBack.ShowFocusRect = true;
      this.btnBack.Size = new System.Drawing.Size(88, 22);
      this.btnBack.TabIndex = 1002;
      this.btnBack.Text = "#Назад";
      this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
      // btnProceed
      this.btnProceed.BorderColor = Color.Gray;
      this.btnProceed.Color1 = Color.FromArgb(255, 255, 255);
      this.btnProceed.Color2 = Color.FromArgb(232, 236, 239);
      this.btnProceed.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.btnProceed.ForeColor = Color.FromArgb(56, 52, 49);
      this.btnProceed.HoverColor1 = Color.FromArgb(255, 255, 238);
      this.btnProceed.HoverColor2 = Color.FromArgb(233, 237, 223);
      this.btnProceed.Location = new System.Drawing.Point(496, 490);
      this.btnProceed.Name = "btnProceed";
      this.btnProceed.ShowFocusRect = true;
      this.btnProceed.Size = new System.Drawing.Size(88, 22);
      this.btnProceed.TabIndex = 1003;
      this.btnProceed.Text = "#Продолжить";
      this.btnProceed.Click += new System.EventHandler(this.btnProceed_Click);
      // btnExit
      this.btnExit.BorderColor = Color.Gray;
      this.btnExit.Color1 = Color.FromArgb(255, 255, 255);
      this.btnExit.Color2 = Color.FromArgb(232, 236, 239);
      this.btnExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.btnExit.ForeColor = Color.FromArgb(56, 52, 49);
      this.btnExit.HoverColor1 = Color.FromArgb(255, 255, 238);
      this.btnExit.HoverColor2 = Color.FromArgb(233, 237, 223);
      this.btnExit.Location = new System.Drawing.Point(24, 490);
      this.btnExit.Name = "btnExit";
      this.btnExit.ShowFocusRect = true;
      this.btnExit.Size = new System.Drawing.Size(88, 22);
      this.btnExit.TabIndex = 1001;
      this.btnExit.Text = "#Выйти";
      this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
      // ActivationForm
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.BackColor = Color.White;
      this.ClientSize = new System.Drawing.Size(608, 528);
      this.Controls.Add(this.btnProceed);
      this.Controls.Add(this.btnExit);
      this.Controls.Add(this.btnBack);
      this.Controls.Add(this.pnlControl);
      this.Controls.Add(this.bvlBtm);
      this.Controls.Add(this.pImage);
      this.Controls.Add(this.TabPB);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "ActivationForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Activated += new System.EventHandler(this.ActivationForm_Activated);
      this.ResumeLayout(false);

    }
		#endregion
    #region ВЫПОЛНЕНИЕ

    private void SetLanguage()
    {
      string txt;
      // The {0} placeholder is filled with an empty string, so the window title carries no product
      // name here.
      txt = "Активация {0}"; txt = LangHash.Get(m_LangPref + "label.formtitle", txt); txt = string.Format(txt, "");
      this.Text = txt;
      this.btnProceed.Text = LangHash.Get("cli.buttons.proceed", "Продолжить");
      this.btnExit.Text = LangHash.Get("cli.buttons.exit", "Выйти");
      this.btnBack.Text  = LangHash.Get("cli.buttons.back", "Назад");
    }

    /// <summary>
    /// Stores the directory in a static, so every user of Statics.WorkDir sees the change.
    /// </summary>
    public void SetWorkDir(string workdir)
    {
      Statics.WorkDir = workdir;
    }

    /// <summary>
    /// Reads the embedded pics XML, where each Bitmap or Cursor element has a Name attribute and
    /// base64 content, and stores the decoded object under that name. A later element with the same
    /// name replaces an earlier one. A missing resource leaves the table empty, and a parse or
    /// decode exception ends the loop but keeps the entries already added.
    /// </summary>
    public void LoadPicsHash()
    {
      if (m_Pics == null) m_Pics = new Hashtable();
      m_Pics.Clear();
      System.Reflection.Assembly asamb = System.Reflection.Assembly.GetExecutingAssembly();
      string summaryRes = "SipGsmServiceLib._EmbeddedResources.pics.xml";
      System.IO.Stream str = asamb.GetManifestResourceStream( summaryRes );
      if (str == null) return;
      System.Xml.XmlTextReader xmlr = null;
      try
      {
        xmlr = new System.Xml.XmlTextReader(str);
        xmlr.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
        while (xmlr.Read())
        {
          if (xmlr.NodeType == System.Xml.XmlNodeType.Element)
          {
            switch (xmlr.Name)
            {
              case "Bitmap":
              case "Cursor":
                {
                  string nRes = xmlr.Name;
                  string nName = "";
                  // An element without a Name attribute is stored under the empty key.
                  if (xmlr.AttributeCount > 0)
                  {
                    if (xmlr.MoveToAttribute("Name"))
                    {
                      nName = xmlr.Value;
                    }
                  }
                  // Moves off the element or its Name attribute onto the content node, so
                  // ReadString returns the base64 text.
                  xmlr.Read();
                  string nBase64 = xmlr.ReadString();
                  byte[] nBytes = System.Convert.FromBase64String(nBase64);
                  // The stream is left open: an Image created with FromStream needs its stream for
                  // the image's lifetime.
                  System.IO.MemoryStream memstr = new System.IO.MemoryStream(nBytes);
                  switch (nRes)
                  {
                    case "Bitmap":
                      Bitmap nBitmap = (Bitmap)Image.FromStream(memstr);
                      m_Pics[nName] = nBitmap;
                      break;
                    case "Cursor":
                      System.Windows.Forms.Cursor nCursor = new System.Windows.Forms.Cursor(memstr);
                      m_Pics[nName] = nCursor;
                      break;
                  }
                }
                break;
            }
          }
        }
        xmlr.Close();
      }
      catch {}
      finally
      {
        if (xmlr != null) xmlr.Close();
      }
    }
    private Image GetImageByName(string name)
    {
      Image img = m_Pics[name] as Image;
      if (img == null) return m_EmptyPic;
      else return img;
    }

    #endregion

    #region РИСОВАНИЕ

    /// <summary>
    /// Draws a one-pixel frame because FormBorderStyle is None; the base OnPaint is not called, so
    /// the form's own Paint event is not raised.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      e.Graphics.DrawRectangle(Pens.DimGray, 0, 0, this.Width - 1, this.Height - 1);
    }
    private void TabPB_Paint(object sender, PaintEventArgs e)
    {
      // Fills a 58-pixel band, which is the header height plus the one-pixel top offset, across
      // the full form width before drawing the title over it.
      int nHeight = 58;

      Brush brush_b = new SolidBrush(Color.FromArgb(23, 108, 167));
      e.Graphics.FillRectangle(brush_b, 0, 0, this.Width, nHeight);
      brush_b.Dispose();

      DrawAuthLogo(e.Graphics);
    }
    /// <summary>
    /// Each embedded font is copied into unmanaged memory for AddMemoryFont, which is kept until the
    /// form is disposed. A missing resource is skipped.
    /// </summary>
    private void LoadFont()
    {
      System.Reflection.Assembly asamb = this.GetType().Assembly;
      string stext;

      stext = "SipGsmServiceLib._EmbeddedResources.GOTHIC.TTF";
      System.IO.Stream str = asamb.GetManifestResourceStream(stext);
      if (str != null)
      {
        int fontLength = (int)str.Length;
        IntPtr data = Marshal.AllocCoTaskMem(fontLength);
        byte[] fontdata = new byte[str.Length];
        str.Read(fontdata, 0, fontLength);
        Marshal.Copy(fontdata, 0, data, fontLength);
        pfc.AddMemoryFont(data, fontLength);
        str.Close();
        // The pointer is kept so Dispose can free it after pfc no longer draws from it.
        m_FontData.Add(data);
      }

      // The second font goes into the same collection; DrawAuthLogo uses only Families[0] and
      // checks which styles it has.
      stext = "SipGsmServiceLib._EmbeddedResources.GOTHICB.TTF";
      str = asamb.GetManifestResourceStream(stext);
      if (str != null)
      {
        int fontLength = (int)str.Length;
        IntPtr data = Marshal.AllocCoTaskMem(fontLength);
        byte[] fontdata = new byte[str.Length];
        str.Read(fontdata, 0, fontLength);
        Marshal.Copy(fontdata, 0, data, fontLength);
        pfc.AddMemoryFont(data, fontLength);
        str.Close();
        m_FontData.Add(data);
      }
    }
    /// <summary>
    /// Picks the header strings and fonts, then draws them on one line in white with anti-aliasing.
    /// </summary>
    private void DrawAuthLogo(Graphics g)
    {
      int f_size = 18;
      int x = 19;
      int y = 18;

      Font f_bold = null;
      Font f_wide = null;

      StringFormat sFormat = new StringFormat(StringFormatFlags.NoWrap);

      // Regular and bold come from the first embedded family when it has those styles; a missing
      // style falls back to CGraphicA.GetFont with a named family.
      if (pfc.Families.Length > 0)
      {
        FontFamily ff = pfc.Families[0];
        if (ff.IsStyleAvailable(FontStyle.Regular))
          f_wide = new Font(ff, f_size, FontStyle.Regular);
        if (ff.IsStyleAvailable(FontStyle.Bold))
          f_bold = new Font(ff, f_size, FontStyle.Bold);
      }

      if (f_bold == null) f_bold = CGraphicA.GetFont("Century Gothic", f_size, FontStyle.Bold);
      if (f_wide == null) f_wide = CGraphicA.GetFont("Century Gothic", f_size, FontStyle.Regular);
      Brush f_brush = new SolidBrush(Color.White);

      g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

      // With product code 101 or 102, or an empty product name, the header is a bold prefix
      // followed by the generic text; otherwise only the text with the product name is drawn.
      bool bfixedname = m_LanvariaProductCode == 101 || m_LanvariaProductCode == 102;
      string st_1 = "lanvaria: ";
      string st_2 = "";
      string st_3 = "A";
      if (m_LanvariaProductName == "" || bfixedname)
      {
        // Operation mode 2 switches to the header2 language keys.
        if (m_SelectedOperationMode == 2)
        {
          st_2 = LangHash.Get(m_LangPref + "label.header2", "Обновление лицензии");
        }
        else
        {
          st_2 = LangHash.Get(m_LangPref + "label.header", "Активация");
        }
      }
      else
      {
        if (m_SelectedOperationMode == 2)
        {
          st_2 = LangHash.Get(m_LangPref + "label.header2name", "Обновление лицензии {0}");
        }
        else
        {
          st_2 = LangHash.Get(m_LangPref + "label.headername", "Активация {0}");
        }
        st_2 = string.Format(st_2, m_LanvariaProductName);
      }
      SizeF sz_1 = g.MeasureString(st_1, f_bold, TabPB.Width - 40, sFormat);
      SizeF sz_2 = g.MeasureString(st_2, f_wide, TabPB.Width - 40, sFormat);
      // Measures a single letter to get a line height used for vertical placement.
      SizeF sz_3 = g.MeasureString(st_3, f_wide, 200);
      int offs = 20;
      int a = 0;
      int rx = x + a;
      int ry = y;

      Rectangle rect;
      // The cast applies before the halving. With sz_3.Height 29.5: (int)(29.5 - 20) = 9, 9 / 2 =
      // 4, and 18 - 4 gives ty = 14.
      int ty = ry - (int)(sz_3.Height - offs) / 2;
      if (m_LanvariaProductName == "" || bfixedname)
      {
        rect = new Rectangle(rx, ty - 1, TabPB.Width - 40, (int)sz_1.Height);
        g.DrawString(st_1, f_bold, Brushes.White, rect);
        // The second string starts where the measured bold prefix ends, so both read as one line.
        rect = new Rectangle(rx + (int)sz_1.Width, ty, (int)sz_2.Width + 1, (int)sz_2.Height);
        g.DrawString(st_2, f_wide, Brushes.White, rect);
      }
      else
      {
        rect = new Rectangle(rx, ty, (int)sz_2.Width + 1, (int)sz_2.Height);
        g.DrawString(st_2, f_wide, Brushes.White, rect, sFormat);
      }
      // Disposes the fonts whichever source created them, since each draw call builds new ones.
      sFormat.Dispose();
      f_bold.Dispose();
      f_wide.Dispose();
      f_brush.Dispose();
    }

    #endregion
    #region ПРОЧЕЕ СОБЫТИЯ ДЕРЖАТЕЛЯ

    private void btnExit_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }
    private void btnProceed_Click(object sender, EventArgs e)
    {
      this.ProceedViewMode();
    }
    private void btnBack_Click(object sender, EventArgs e)
    {
      this.BackViewMode();
    }
    /// <summary>
    /// Startup work runs here, not in the constructor, so SetRemoteServer can be called between
    /// construction and showing.
    /// </summary>
    private void ActivationForm_Activated(object sender, EventArgs e)
    {
      if (!m_Inited) this.InitViewAtStartup();
    }

    #endregion

    #region СОБЫТИЯ ТАБА

    /// <summary>
    /// Order matters: DB registration data and product info are fetched before the title is built
    /// and before the current licence decides the first step.
    /// </summary>
    private void InitViewAtStartup()
    {
      m_Inited = true;
      this.Srv_GetRegDbInfo();
      this.Srv_GetProductInfo();

      string txt = "Активация {0}";
      // The product name is only the fallback when the key is missing; the {0} is then filled with
      // an empty string.
      txt = LangHash.Get("activation.label.formtitle", m_LanvariaProductName); 
      txt = string.Format(txt, "");
      this.Text = txt;

      // A found licence opens L03 with mode 2; otherwise mode 1 goes straight to the
      // product-specific start.
      this.Srv_GetCurrentLicense();
      if (m_PreviousLicense != null)
      {
        m_OperationMode = 2;
        m_SelectedOperationMode = m_OperationMode;
        this.ChangeViewMode_Forward(EAMode.L03_OperationMode);
      }
      else
      {
        m_OperationMode = 1;
        m_SelectedOperationMode = m_OperationMode;
        this.InitViewActivation();
      }
    }
    /// <summary>
    /// Product type 0 opens product choice, 1 takes the dongle path, and 2 or 3 copy the product
    /// info and open L04 with computer registration. Any other type changes no step.
    /// </summary>
    private void InitViewActivation()
    {
      switch (m_LanvariaProductType)
      {
        case 0:
          m_ActivatedProductInfo = null;
          this.ChangeViewMode_Forward(EAMode.L01_Product);
          break;
        case 1:
          if (m_ActivatedProductInfo == null) m_ActivatedProductInfo = new AProductInfo();
          m_ActivatedProductInfo.Code = m_LanvariaProductCode;
          m_ActivatedProductInfo.Type = m_LanvariaProductType;
          m_ActivatedProductInfo.Name = m_LanvariaProductName;
          m_ActivatedProductInfo.Descr = m_LanvariaProductDescr;
          this.CheckKeyForFullV();
          break;
        case 2:
        case 3:
          if (m_ActivatedProductInfo == null) m_ActivatedProductInfo = new AProductInfo();
          m_ActivatedProductInfo.Code = m_LanvariaProductCode;
          m_ActivatedProductInfo.Type = m_LanvariaProductType;
          m_ActivatedProductInfo.Name = m_LanvariaProductName;
          m_ActivatedProductInfo.Descr = m_LanvariaProductDescr;
          m_ActivatedRegType = EARegType.Computer;
          m_ActivatedDongleId9 = 0;
          this.ChangeViewMode_Forward(EAMode.L04_ActivationMode);
          break;
      }
    }
    /// <summary>
    /// Queries the dongle through the service, then leaves the state at reg type Dongle with dongle
    /// id 0. It clears L02's product so that L02 rebinds when next shown, then moves to L04 and
    /// returns that mode.
    /// </summary>
    private EAMode CheckKeyForFullV()
    {
      m_ActivatedDongleId9 = Srv_GetKeyId9();
      m_ActivatedRegType = EARegType.Computer;
      m_ActivatedDongleId9 = 0;
      if (m_L02 != null) m_L02.ActivatedProductInfo = null;
      m_ActivatedRegType = EARegType.Dongle;
      this.ChangeViewMode_Forward(EAMode.L04_ActivationMode);
      return EAMode.L04_ActivationMode;
    }
    /// <summary>
    /// Cuts the trail back to an earlier visit of newmode before appending it. For example, trail
    /// [L03, L04, L05, L07] and newmode L04 become [L03, L04]. It then creates or refreshes the
    /// step control, sets Proceed, Back and the side image, and swaps the shown control.
    /// </summary>
    private void ChangeViewMode(EAMode newmode, bool forward)
    {
      for (int i = 0; i < m_TraceList.Count; ++i)
      {
        EAMode eamode = (EAMode)m_TraceList[i];
        if (eamode == newmode)
        {
          while (m_TraceList.Count > i)
          {
            m_TraceList.RemoveAt(i);
          }
          break;
        }
      }
      m_TraceList.Add(newmode);

      // Stays null for modes without a case, and then no control is shown or hidden.
      Control activatedControl = null;
      switch (newmode)
      {
        case EAMode.L01_Product:
          this.btnProceed.Enabled = true;
          // Only the first creation disables Proceed until the control raises its selection event;
          // on later visits Proceed starts enabled.
          if (m_L01 == null)
          {
            m_L01 = new L01_Product();
            m_L01.SubProductsInfo = m_SubProductsInfo;
            m_L01.OnTypeSelected += new EventHandler(this.m_LXX_OnTypeSelected);
            this.btnProceed.Enabled = false;
          }
          activatedControl = m_L01;
          m_PreparingControl = activatedControl;
          this.pImage.Image = GetImageByName("ICON_auth_key");
          break;
        case EAMode.L02_AttachMode:
          this.btnProceed.Enabled = true;
          if (m_L02 == null)
          {
            m_L02 = new L02_AttachMode();
            m_L02.OnTypeSelected += new EventHandler(this.m_LXX_OnTypeSelected);
            m_L02.OnDongleRefresh += new CheckDongleInvoker(this.m_L02_OnDongleRefresh);
            m_L02.OnLinkClicked += new LinkClickInvoker(this.m_LXX_OnLinkClicked);
          }
          activatedControl = m_L02;
          m_PreparingControl = activatedControl;
          // L02 rebinds and disables Proceed only when the product's code or type differs from the
          // one it last showed.
          if (m_L02.ActivatedProductInfo == null ||
            m_L02.ActivatedProductInfo.Code != m_ActivatedProductInfo.Code ||
            m_L02.ActivatedProductInfo.Type != m_ActivatedProductInfo.Type)
          {
            m_L02.ActivatedProductInfo = m_ActivatedProductInfo;
            this.btnProceed.Enabled = false;
          }
          activatedControl = m_L02;
          this.pImage.Image = GetImageByName("ICON_auth_key");
          break;
        case EAMode.L03_OperationMode:
          this.btnProceed.Enabled = true;
          if (m_L03 == null)
          {
            m_L03 = new L03_OperationMode();
          }
          activatedControl = m_L03;
          m_PreparingControl = activatedControl;
          // Restores the previous choice when the step is revisited.
          m_L03.SelectedOperationMode = m_SelectedOperationMode;
          this.pImage.Image = GetImageByName("ICON_auth_key");
          break;
        case EAMode.L04_ActivationMode:
          // Code 103 never shows L04. It is recorded as current and in the trail, then forward
          // continues to L10 and backward keeps going back, so Back passes through it.
          if (m_LanvariaProductCode == 103)
          {
            m_CurrentMode = EAMode.L04_ActivationMode;
            if (forward) this.ChangeViewMode_Forward(EAMode.L10_ManualFields);
            else this.BackViewMode();
            return;
          }
          else
          {
            this.btnProceed.Enabled = true;
            if (m_L04 == null)
            {
              m_L04 = new L04_ActivationMode();
              m_L04.OnTypeSelected += new EventHandler(this.m_LXX_OnTypeSelected);
              this.btnProceed.Enabled = false;
            }
            activatedControl = m_L04;
            m_PreparingControl = activatedControl;
            m_L04.ActivatedProductInfo = m_ActivatedProductInfo;
            this.pImage.Image = GetImageByName("ICON_auth_key");
          }
          break;
        case EAMode.L05_AutoFields:
          this.btnProceed.Enabled = true;
          if (m_L05 == null)
          {
            m_L05 = new L05_AutoFields();
            m_L05.OnFilled += new EventHandler(this.m_LXX_OnFilled);
            this.btnProceed.Enabled = false;
          }
          activatedControl = m_L05;
          m_PreparingControl = activatedControl;
          m_L05.ActivatedProductInfo = m_ActivatedProductInfo;
          m_L05.SelectedRegInfo = m_ActivateRegInfo;
          this.pImage.Image = GetImageByName("ICON_auth_key");
          break;
        case EAMode.L06_AutoConnectionMode:
          this.btnProceed.Enabled = true;
          if (m_L06 == null)
          {
            m_L06 = new L06_AutoConnMode();
            m_L06.OnTypeSelected += new EventHandler(this.m_LXX_OnTypeSelected);
            this.btnProceed.Enabled = false;
          }
          activatedControl = m_L06;
          m_PreparingControl = activatedControl;
          this.pImage.Image = GetImageByName("ICON_auth_key");
          break;
        case EAMode.L07_AutoWait:
          this.btnProceed.Enabled = false;
          if (m_L07 == null)
          {
            m_L07 = new L07_AutoWait();
          }
          activatedControl = m_L07;
          m_PreparingControl = activatedControl;
          this.pImage.Image = GetImageByName("ICON_auth_clock");
          break;
        case EAMode.L08_AutoInetError:
          this.btnProceed.Enabled = false;

          if (m_L08 == null)
          {
            m_L08 = new L08_AutoInetErr();
            m_L08.OnManualMode += new MethodInvoker(this.m_LXX_OnManualMode);
            m_L08.OnLinkClicked += new LinkClickInvoker(this.m_LXX_OnLinkClicked);
          }
          activatedControl = m_L08;
          m_PreparingControl = activatedControl;
          // The error step is given the last attempt result and the proxy settings to explain the
          // failure.
          m_L08.SetReason(m_ConnectionAttemptResult, m_ConnectionParams);
          this.pImage.Image = GetImageByName("ICON_auth_stop");
          break;
        case EAMode.L09_AutoSrvError:
          this.btnProceed.Enabled = false;
          if (m_L09 == null)
          {
            m_L09 = new L09_AutoSrvErr();
            m_L09.OnManualMode += new MethodInvoker(this.m_LXX_OnManualMode);
            m_L09.OnLinkClicked += new LinkClickInvoker(this.m_LXX_OnLinkClicked);
          }
          activatedControl = m_L09;
          m_PreparingControl = activatedControl;
          m_L09.SetReason(m_ConnectionAttemptResult);
          this.pImage.Image = GetImageByName("ICON_auth_stop");
          break;
        case EAMode.L10_ManualFields:
          this.btnProceed.Enabled = false;
          if (m_L10 == null)
          {
            m_L10 = new L10_ManualFields();
            m_L10.OnFilled += new EventHandler(this.m_LXX_OnFilled);
            m_L10.OnLinkClicked += new LinkClickInvoker(this.m_LXX_OnLinkClicked);
            m_L10.OnCheckFile += new CheckFileInvoker(this.m_L10_OnCheckFile);
            m_L10.OnPopupNotify += new NotifyInvoker(this.m_LXX_OnPopupNotify);
          }
          activatedControl = m_L10;
          m_PreparingControl = activatedControl;
          m_L10.ActivatedProductInfo = m_ActivatedProductInfo;
          m_L10.SelectedRegType = m_ActivatedRegType;
          m_L10.SelectedDongleId9 = m_ActivatedDongleId9;
          // L10 decides whether its code needs refreshing; if so, a remote call computes it from
          // the current product, reg type and dongle id.
          if (m_L10.CheckIfUpdateACode()) m_L10.SetActivationCode(this.Srv_GetActivationCode());
          this.pImage.Image = GetImageByName("ICON_auth_key");
          break;
        case EAMode.L11_ManualError:
          this.btnProceed.Enabled = false;
          if (m_L11 == null)
          {
            m_L11 = new L11_ManualErr();
            m_L11.OnLinkClicked += new LinkClickInvoker(this.m_LXX_OnLinkClicked);
          }
          activatedControl = m_L11;
          m_PreparingControl = activatedControl;
          m_L11.SetReason(1, "");
          this.pImage.Image = GetImageByName("ICON_auth_stop");
          break;
        case EAMode.L13_Success:
          // The licence is saved as the success step is entered, and Back is disabled so this step
          // can only be left by Proceed or Exit.
          this.Srv_SaveLicense(m_ActivatedLicenseBytes);
          this.btnBack.Enabled = false;
          this.btnProceed.Enabled = true;
          if (m_L13 == null)
          {
            m_L13 = new L13_Success();
          }
          activatedControl = m_L13;
          m_PreparingControl = activatedControl;
          LXmlFile lxmlf = new LXmlFile();
          string st_lic = lxmlf.GetLicenseHtmlDescription(m_ActivatedLicense, false);
          m_L13.SetInfo(st_lic);
          this.pImage.Image = GetImageByName("ICON_auth_ok");
          break;
      }
      // Back shows only when the trail has a step before the current one.
      this.btnBack.Visible = m_TraceList.Count >= 2;
      if (activatedControl != null)
      {
        activatedControl.Visible = true;
        activatedControl.Dock = DockStyle.Fill;
        // The first show adds the control to the panel; hidden controls stay there and are reused
        // on later visits.
        activatedControl.Parent = this.pnlControl;
      }
      // Re-entering the same step leaves its control visible.
      if (m_CurrentControl != null && m_CurrentControl != activatedControl)
      {
        m_CurrentControl.Visible = false;
      }
      m_CurrentMode = newmode;
      m_CurrentControl = activatedControl;
    }
    private void ChangeViewMode_Forward(EAMode newmode)
    {
      this.ChangeViewMode(newmode, true);
    }
    private void ChangeViewMode_Backward(EAMode newmode)
    {
      this.ChangeViewMode(newmode, false);
    }

    /// <summary>
    /// Reads the current step's selection into form state and moves forward. L08, L09, L11 and L12
    /// have no forward move, and unknown modes do nothing.
    /// </summary>
    private void ProceedViewMode()
    {
      switch (m_CurrentMode)
      {
        default:
          return;
        case EAMode.L01_Product:
          m_ActivatedProductInfo = m_L01.SelectedProduct;
          // Type 1 products take the dongle path; every other type goes to L04.
          switch (m_ActivatedProductInfo.Type)
          {
            default:
              this.ChangeViewMode_Forward(EAMode.L04_ActivationMode);
              break;
            case 1:
              this.CheckKeyForFullV();
              break;
          }
          return;
        case EAMode.L02_AttachMode:
          m_ActivatedRegType = m_L02.SelectedRegType;
          m_ActivatedDongleId9 = m_L02.SelectedDongleId9;
          this.ChangeViewMode_Forward(EAMode.L04_ActivationMode);
          return;
        case EAMode.L03_OperationMode:
          m_SelectedOperationMode = m_L03.SelectedOperationMode;
          // Repaints the header, because its text depends on the selected operation mode.
          this.TabPB.Refresh();
          // The update path takes code and type from the DB-confirmed product, and reg type and
          // dongle id from the existing licence. HWType 11 means computer and any other value
          // means dongle. The dongle id is parsed as a double with the current culture and
          // truncated, so "1234567" gives 1234567 and unparsable text gives 0.
          if (m_SelectedOperationMode == 2)
          {
            if (m_ActivatedProductInfo == null) m_ActivatedProductInfo = new AProductInfo();
            m_ActivatedProductInfo.Code = m_ConfirmedProductInfo.Code;
            m_ActivatedProductInfo.Type = m_ConfirmedProductInfo.Type;
            m_ActivatedRegType = m_PreviousLicense.Registration.HWType == 11 ?
              EARegType.Computer : EARegType.Dongle;
            double dongleid9 = 0;
            double.TryParse(m_PreviousLicense.Registration.DongleId9, 
              NumberStyles.Any, null, out dongleid9);
            m_ActivatedDongleId9 = (int)dongleid9;
            this.ChangeViewMode_Forward(EAMode.L04_ActivationMode);
          }
          else
          {
            this.InitViewActivation();
          }
          return;
        case EAMode.L04_ActivationMode:
          m_ActivationType = m_L04.SelectedActivationType;
          switch (m_ActivationType)
          {
            default:
              break;
            case EAActivationType.Auto:
              // Mode 1 collects registration fields first; other modes go straight to waiting and
              // start the connection with the stored registration data.
              if (m_SelectedOperationMode == 1)
              {
                this.ChangeViewMode_Forward(EAMode.L05_AutoFields);
              }
              else
              {
                // L07 is shown before the attempt starts; the result handler only routes a result
                // while the current step is L07.
                this.ChangeViewMode_Forward(EAMode.L07_AutoWait);
                this.Srv_AsyncInetConnect();
              }
              break;
            case EAActivationType.Manual:
              this.ChangeViewMode_Forward(EAMode.L10_ManualFields);
              break;
          }
          return;
        case EAMode.L05_AutoFields:
          m_ActivateRegInfo = m_L05.SelectedRegInfo;
          this.ChangeViewMode_Forward(EAMode.L07_AutoWait);
          this.Srv_AsyncInetConnect();
          return;
        case EAMode.L06_AutoConnectionMode:
          m_ConnectionParams = m_L06.SelectedMode;
          this.ChangeViewMode_Forward(EAMode.L07_AutoWait);
          this.Srv_AsyncInetConnect();
          return;
        // Reached from ObserveConnectResult, since Proceed is disabled on L07. Null goes to L08
        // and total success goes to L13. If the activation server answered but failed, L09 is
        // shown. Otherwise the licence is cleared, and a failed second connectivity result goes to
        // L08 if L06 was already tried, or else to L06 so proxy settings can be entered.
        case EAMode.L07_AutoWait:
          if (m_ConnectionAttemptResult == null)
          {
            this.ChangeViewMode_Forward(EAMode.L08_AutoInetError);
            return;
          }
          if (m_ConnectionAttemptResult.TotalSuccess)
          {
            m_ActivatedLicense = m_ConnectionAttemptResult.License;
            m_ActivatedLicenseBytes = m_ConnectionAttemptResult.Content;
            this.ChangeViewMode_Forward(EAMode.L13_Success);
            return;
          }
          else
          {
            if (m_ConnectionAttemptResult.resLanvaria == EHttpConnectionResult.Success)
            {
              this.ChangeViewMode_Forward(EAMode.L09_AutoSrvError);
              return;
            }
            m_ActivatedLicense = "";
            m_ActivatedLicenseBytes = null;
            if (m_ConnectionAttemptResult.resGoogle != EHttpConnectionResult.Success)
            {
              if (m_TraceList.Contains(EAMode.L06_AutoConnectionMode))
              {
                this.ChangeViewMode_Forward(EAMode.L08_AutoInetError);
                return;
              }
              // Drops L07 from the trail, so the trail runs from the step before it straight to
              // L06.
              m_TraceList.Remove(EAMode.L07_AutoWait);
              this.ChangeViewMode_Forward(EAMode.L06_AutoConnectionMode);
              return;
            }
            if (m_ConnectionAttemptResult.resLanvaria != EHttpConnectionResult.Success)
            {
              this.ChangeViewMode_Forward(EAMode.L08_AutoInetError);
              return;
            }
            if (m_ConnectionAttemptResult.srvError != EActivationServerError.Success)
            {
              this.ChangeViewMode_Forward(EAMode.L09_AutoSrvError);
              return;
            }
          }
          return;
        case EAMode.L10_ManualFields:
          // Srv_OpenLicFile leaves the licence empty when the file was not accepted.
          if (m_ActivatedLicense == "")
          {
            this.ChangeViewMode_Forward(EAMode.L11_ManualError);
            return;
          }
          else
          {
            this.ChangeViewMode_Forward(EAMode.L13_Success);
          }
          return;
        case EAMode.L13_Success:
          this.DialogResult = DialogResult.OK;
          this.Close();
          return;

        case EAMode.L08_AutoInetError:
        case EAMode.L09_AutoSrvError:
        case EAMode.L11_ManualError:
        case EAMode.L12_Exception:
          return;
      }
    }
    /// <summary>
    /// Pops the current step, reads the one or two before it, and chooses a target from
    /// m_CurrentMode; ChangeViewMode then appends that target again. For example, trail [L04, L05,
    /// L06, L07, L08] pops L08, sees L06 two back and returns to L06; without L06 it returns to
    /// L05.
    /// </summary>
    private void BackViewMode()
    {
      EAMode currmode = (EAMode)m_TraceList[m_TraceList.Count - 1];
      m_TraceList.RemoveAt(m_TraceList.Count - 1);
      EAMode prevmode1 = EAMode.None;
      EAMode prevmode2 = EAMode.None;
      if (m_TraceList.Count > 0) prevmode1 = (EAMode)m_TraceList[m_TraceList.Count - 1];
      if (m_TraceList.Count > 1) prevmode2 = (EAMode)m_TraceList[m_TraceList.Count - 2];
      switch (m_CurrentMode)
      {
        default:
          return;
        case EAMode.L01_Product:
          this.ChangeViewMode_Backward(EAMode.L03_OperationMode);
          return;
        case EAMode.L02_AttachMode:
          this.ChangeViewMode_Backward(prevmode1);
          return;
        case EAMode.L04_ActivationMode:
          this.ChangeViewMode_Backward(prevmode1);
          return;
        case EAMode.L05_AutoFields:
          this.ChangeViewMode_Backward(EAMode.L04_ActivationMode);
          return;
        case EAMode.L06_AutoConnectionMode:
          this.ChangeViewMode_Backward(EAMode.L05_AutoFields);
          return;
        case EAMode.L07_AutoWait:
          // Clearing the Guid makes the pending connection result be ignored when it arrives.
          m_CurrentWaitConnection = Guid.Empty;
          this.ChangeViewMode_Backward(prevmode1);
          return;
        case EAMode.L08_AutoInetError:
          if (prevmode2 == EAMode.L06_AutoConnectionMode)
            this.ChangeViewMode_Backward(EAMode.L06_AutoConnectionMode);
          else
            this.ChangeViewMode_Backward(EAMode.L05_AutoFields);
          return;
        case EAMode.L09_AutoSrvError:
          if (prevmode2 == EAMode.L06_AutoConnectionMode)
            this.ChangeViewMode_Backward(EAMode.L06_AutoConnectionMode);
          else
            this.ChangeViewMode_Backward(EAMode.L05_AutoFields);
          return;
        case EAMode.L10_ManualFields:
          this.ChangeViewMode_Backward(EAMode.L04_ActivationMode);
          return;
        case EAMode.L11_ManualError:
          this.ChangeViewMode_Backward(EAMode.L10_ManualFields);
          return;
        case EAMode.L03_OperationMode:
        case EAMode.L12_Exception:
        case EAMode.L13_Success:
          return;
      }
    }

    /// <summary>
    /// Only events from the shown or preparing control count. Plain EventArgs enable Proceed, and
    /// EventArgsCanProceed sets it from its flag.
    /// </summary>
    private void m_LXX_OnTypeSelected(object sender, EventArgs e)
    {
      if (m_CurrentControl == sender || m_PreparingControl == sender)
      {
        EventArgsCanProceed cnd = e as EventArgsCanProceed;
        if (cnd == null) btnProceed.Enabled = true;
        else btnProceed.Enabled = cnd.CanProceed;
      }
    }
    private void m_LXX_OnFilled(object sender, EventArgs e)
    {
      if (m_CurrentControl == sender || m_PreparingControl == sender)
      {
        EventArgsCanProceed cnd = e as EventArgsCanProceed;
        if (cnd == null) btnProceed.Enabled = true;
        else btnProceed.Enabled = cnd.CanProceed;
      }
    }
    /// <summary>
    /// Returns 0 when the dongle query throws.
    /// </summary>
    private int m_L02_OnDongleRefresh()
    {
      return this.Srv_GetKeyId9();
    }
    private void m_LXX_OnLinkClicked(string url)
    {
      Statics.BrowseWeb(url);
    }
    /// <summary>
    /// Returns the licence text; an empty string means the file was rejected.
    /// </summary>
    private string m_L10_OnCheckFile(byte[] bytes)
    {
      return this.Srv_OpenLicFile(bytes);
    }
    private void m_LXX_OnPopupNotify(string text, int type)
    {
    }

    /// <summary>
    /// The error steps offer a switch to manual entry in L10.
    /// </summary>
    private void m_LXX_OnManualMode()
    {
      this.ChangeViewMode_Forward(EAMode.L10_ManualFields);
    }

    #endregion

    #region ВЗАИМОДЕЙСТВИЕ С СЕРВЕРОМ

    private void Srv_GetRegDbInfo()
    {
      LRegInfo regInfo = null;
      m_RemoteServer.License_GetInfoFromDB(out regInfo);
      if (regInfo == null)
        return;

      if (m_ActivateRegInfo == null) m_ActivateRegInfo = new ARegInfo();
      // Serial 0 becomes an empty registration number, and other values are turned into text, so
      // 1234 gives "1234".
      m_ActivateRegInfo.RegNum = regInfo.Serial == 0 ? "" : regInfo.Serial.ToString();
      m_ActivateRegInfo.Name = regInfo.CompanyName;
      m_ActivateRegInfo.City = regInfo.CompanyCity;
      m_ActivateRegInfo.Phone = regInfo.CompanyPhone;
      m_ActivateRegInfo.Email = regInfo.CompanyEmail;
      if (m_ConfirmedProductInfo == null) m_ConfirmedProductInfo = new AProductInfo();
      m_ConfirmedProductInfo.Code = regInfo.ProductCode;
      m_ConfirmedProductInfo.Type = regInfo.ProductType;
    }
    /// <summary>
    /// Copies the product identity from the service. When sub-products exist, the type is forced to
    /// 0 so that InitViewActivation shows the product choice. Each sub-product's ConceptName is the
    /// parent name, or its own name when the parent name is empty. Any exception leaves the fields
    /// as they were.
    /// </summary>
    private void Srv_GetProductInfo()
    {
      try
      {
        CProductInfo prod_info = null;
        m_RemoteServer.System_Product_GetInfo(out prod_info);
        if (prod_info == null) return;
        m_LanvariaProductName = prod_info.ProductName;
        m_LanvariaProductCode = prod_info.ProductCode;
        m_LanvariaProductType = prod_info.ProductType;
        m_LanvariaProductDescr = prod_info.ProductDescr;
        if (prod_info.SubProducts != null && prod_info.SubProducts.Length > 0)
        {
          m_LanvariaProductType = 0;
          m_SubProductsInfo = new AProductInfo[prod_info.SubProducts.Length];
          for (int i = 0; i < prod_info.SubProducts.Length; ++i)
          {
            CProductInfo subp = prod_info.SubProducts[i];
            AProductInfo subpi = new AProductInfo();
            subpi.Code = subp.ProductCode;
            subpi.Name = subp.ProductName;
            subpi.Hint = subp.ProductHint;
            subpi.Descr = subp.ProductDescr;
            subpi.Type = subp.ProductType;
            subpi.ConceptName = m_LanvariaProductName != "" ? m_LanvariaProductName : subp.ProductName;
            m_SubProductsInfo[i] = subpi;
          }
        }
      }
      catch { }
    }
    private void Srv_GetCurrentLicense()
    {
      try
      {
        // On failure m_PreviousLicense stays null, and startup then treats it as no existing
        // licence.
        m_RemoteServer.License_GetInfoFull(out m_PreviousLicense);
      }
      catch { }
    }
    private int Srv_GetKeyId9()
    {
      try
      {
        int key_id9 = 0;
        m_RemoteServer.System_CheckDongle(out key_id9);
        return key_id9;
      }
      catch { }
      return 0;
    }
    /// <summary>
    /// Asks the service for the activation code of the current product, reg type and dongle id. A
    /// null reply becomes "". The returned string keeps its separators, while m_ActivationCode
    /// stores the stripped form, so "AB-12 CD" is stored as "AB12CD".
    /// </summary>
    private string Srv_GetActivationCode()
    {
      object[] products = new object[] { m_ActivatedProductInfo.Code, m_ActivatedProductInfo.Type };
      string strActivationCode = null;
      m_RemoteServer.System_GetActivation(out strActivationCode,
        (int)m_ActivatedRegType, m_ActivatedDongleId9, products);
      if (strActivationCode == null) strActivationCode = "";
      m_ActivationCode = strActivationCode
        .Replace("-", "").Replace(" ", "").Replace("—", "");
      return strActivationCode;
    }
    private string Srv_OpenLicFile(byte[] bytes)
    {
      // The licence is reset first, so a failed check leaves it empty; the bytes are kept only
      // when text comes back.
      m_ActivatedLicense = "";
      m_ActivatedLicenseBytes = null;
      CFileData fileData = new CFileData();
      fileData.Bytes = bytes;
      fileData.Name = "lic.code";
      fileData.LastWrite = DateTime.Now;
      fileData.Size = bytes.Length;
      m_RemoteServer.System_OpenLicFile(out m_ActivatedLicense, fileData);
      if (m_ActivatedLicense != "")
      {
        m_ActivatedLicenseBytes = bytes;
      }
      return m_ActivatedLicense;
    }
    private bool Srv_SaveLicense(byte[] bytes)
    {
      // The file is always sent under the fixed name lic.code with the current time as last write.
      CFileData fileData = new CFileData();
      fileData.Bytes = bytes;
      fileData.Name = "lic.code";
      fileData.LastWrite = DateTime.Now;
      fileData.Size = bytes.Length;
      bool result = false;
      m_RemoteServer.System_SaveLicense(out result, fileData);
      return result;
    }

    /// <summary>
    /// Each attempt gets a new Guid, which the state object carries to both the worker and the
    /// callback, so results from older attempts no longer match and are dropped.
    /// </summary>
    private void Srv_AsyncInetConnect()
    {
      m_CurrentWaitConnection = Guid.NewGuid();
      AAsyncStateObject asObj = new AAsyncStateObject();
      asObj.IdOperation = m_CurrentWaitConnection;
      AsyncCallback callback = new AsyncCallback(this.TryConnectAsyncResult);
      ConnectAServerInvoker method = new ConnectAServerInvoker(this.TryConnect);
      method.BeginInvoke(asObj, callback, asObj);
    }
    /// <summary>
    /// Runs on a worker thread. Srv_GetActivationCode is called first because it sets
    /// m_ActivationCode, which is sent as _acode. The password is upper-cased, stripped of spaces
    /// and dashes, then hashed with Crypt.GetMD5, so "ab-cd 12" is hashed as "ABCD12".
    /// m_ActivateRegInfo must be non-null here.
    /// </summary>
    private void TryConnect(AAsyncStateObject asObj)
    {
      string strActivationCode = this.Srv_GetActivationCode();
      string strPassword = m_ActivateRegInfo.RegPassword.ToUpper();
      strPassword = strPassword.Replace(" ", "").Replace("-", "").Replace("—", "");
      strPassword = Crypt.GetMD5(strPassword);

      Hashtable htableData = new Hashtable();
      htableData["_operationmode"] = "1";
      htableData["_reg"] = m_ActivateRegInfo.RegNum;
      htableData["_pwd"] = strPassword;
      htableData["_acode"] = m_ActivationCode;
      htableData["_companyname"] = m_ActivateRegInfo.Name;
      htableData["_companycity"] = m_ActivateRegInfo.City;
      htableData["_companyphone"] = m_ActivateRegInfo.Phone;
      htableData["_companyemail"] = m_ActivateRegInfo.Email;
      Hashtable htableInetData = new Hashtable();
      // Proxy entries are sent only after L06 has supplied settings.
      if (m_ConnectionParams != null)
      {
        htableInetData["mode"] = (int)m_ConnectionParams.ProxyMode;
        htableInetData["proxyaddress"] = m_ConnectionParams.ProxyAddress;
        htableInetData["proxyport"] = m_ConnectionParams.ProxyPort;
        htableInetData["proxylogin"] = m_ConnectionParams.ProxyLogin;
        htableInetData["proxypass"] = m_ConnectionParams.ProxyPassword;
      }
      CAServerConnectInfo srvConnectInfo = null;
      m_RemoteServer.System_TryConnectAServer(out srvConnectInfo, htableData, htableInetData);
      // The result is stored on the state object, which the UI thread reads in
      // ObserveConnectResult.
      asObj.Result = srvConnectInfo;
    }
    /// <summary>
    /// Runs on the worker thread after TryConnect. Stale attempts are dropped here, and the rest
    /// are marshalled to the UI thread with BeginInvoke because ObserveConnectResult changes
    /// controls.
    /// </summary>
    private void TryConnectAsyncResult(IAsyncResult ar)
    {
      AAsyncStateObject asObj = ar.AsyncState as AAsyncStateObject;
      if (asObj == null)
        return;
      if (asObj.IdOperation != m_CurrentWaitConnection)
        return;
      ConnectAServerInvoker observe = new ConnectAServerInvoker(this.ObserveConnectResult);
      this.BeginInvoke(observe, new object[] { asObj });
    }
    private void ObserveConnectResult(AAsyncStateObject asObj)
    {
      // Checked again because Back may clear the Guid between the worker callback and this
      // UI-thread call.
      if (asObj.IdOperation != m_CurrentWaitConnection)
        return;
      CAServerConnectInfo scinfo = asObj.Result as CAServerConnectInfo;
      // A null result goes through ProceedViewMode, which routes it to L08 while L07 is current; a
      // real result is applied only while the wizard still waits on L07.
      if (scinfo == null)
      {
        m_ConnectionAttemptResult = null;
        this.ProceedViewMode();
        return;
      }

      if (m_CurrentMode == EAMode.L07_AutoWait)
      {
        m_ConnectionAttemptResult = scinfo;
        this.ProceedViewMode();
      }
    }

    #endregion

    /// <summary>
    /// Must be called before the form is first activated, because startup immediately queries this
    /// service.
    /// </summary>
    public void SetRemoteServer(RemoteService server)
    {
      m_RemoteServer = server;
    }
  }
}
