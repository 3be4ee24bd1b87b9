/*
 * Shows product variants as a stack of radio buttons and reports which one the user picks.
 * Assigning SubProductsInfo builds one button per variant, 24 pixels apart from y = 48, then moves
 * the divider line and the description label below them. Checking a button unchecks the others,
 * finds its variant from the two-digit index in the button's name, shows that variant's
 * description and raises OnTypeSelected. SubProductsInfo has to be assigned before any button can
 * be checked, because the selection is looked up in that array.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using SipGsmServiceLib.Activation.Components;
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Activation.Controls
{
    public class L01_Product : System.Windows.Forms.UserControl
    {
        
        #region events

        /// <summary>
        /// Провоцируется когда выбран был 
        /// подходящий тип регистрации клиента
        /// </summary>
        public event EventHandler OnTypeSelected;

        #endregion

        #region fields

        private SipGsmServiceLib.Activation.Components.OLabel lblH1;
        private SipGsmServiceLib.Activation.Components.OBevel bvl1;
        private SipGsmServiceLib.Activation.Components.OLabel lblDescr;
        private System.ComponentModel.Container components = null;

        private AProductInfo[] m_SubProductsInfo;
        private AProductInfo m_SelectedProduct;

        /// <summary>
        /// маркер, который указывает было ли изменено значение 
        /// открытым юезром интерфейса либо программно
        /// </summary>
        private bool m_IsSelfChange;


        /// <summary>
        /// Prefix for language keys; for example, SetLanguage looks up
        /// "activation.label.l01.header".
        /// </summary>
        private string m_LangPref = "activation.";

        #endregion

        #region ctor

        public L01_Product()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Has to run after InitializeComponent, which creates lblH1; it replaces the
            // designer's placeholder header text.
            SetLanguage();


            // Replaces the pixel-sized font that InitializeComponent set on the header.
            lblH1.Font = CGraphicA.GetFont("Tahoma", 9f, FontStyle.Bold);
            lblH1.ForeColor = Color.Black;

            lblDescr.ForeColor = Color.Gray;

            bvl1.LineColor = Color.LightGray;

        } 

        #endregion

        #region component

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblH1 = new SipGsmServiceLib.Activation.Components.OLabel();
            this.bvl1 = new SipGsmServiceLib.Activation.Components.OBevel();
            this.lblDescr = new SipGsmServiceLib.Activation.Components.OLabel();
            this.SuspendLayout();
            // 
            // lblH1
            // 
            this.lblH1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.lblH1.Location = new System.Drawing.Point(8, 24);
            this.lblH1.Name = "lblH1";
            this.lblH1.Size = new System.Drawing.Size(304, 16);
            this.lblH1.TabIndex = 19;
            this.lblH1.Text = "#Тип лицензии:";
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
            this.bvl1.Location = new System.Drawing.Point(8, 128);
            this.bvl1.Name = "bvl1";
            this.bvl1.Size = new System.Drawing.Size(304, 8);
            this.bvl1.TabIndex = 20;
            // 
            // lblDescr
            // 
            this.lblDescr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblDescr.ForeColor = System.Drawing.Color.Gray;
            this.lblDescr.Location = new System.Drawing.Point(8, 160);
            this.lblDescr.Name = "lblDescr";
            this.lblDescr.Size = new System.Drawing.Size(304, 192);
            this.lblDescr.TabIndex = 19;
            // 
            // L01_Product
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.bvl1);
            this.Controls.Add(this.lblH1);
            this.Controls.Add(this.lblDescr);
            this.Name = "L01_Product";
            this.Size = new System.Drawing.Size(336, 368);
            this.ResumeLayout(false);
        } 

        #endregion

        #region language

        private void SetLanguage()
        {
            lblH1.Text = LangHash.Get(m_LangPref + "label.l01.header", "Выбор варианта лицензирования");
        }

        #endregion

        #region public fields

        /// <summary>
        /// возможные под варианты продукта
        /// типы лицензий
        /// </summary>
        public AProductInfo[] SubProductsInfo
        {
            get
            {
                return m_SubProductsInfo;
            }
            // Assigning null keeps the existing radio buttons and their array; any other array
            // rebuilds them.
            set
            {
                if (value == null)
                    return;
                m_SubProductsInfo = value;

                // Removes the buttons from the previous assignment; i-- rechecks the same index,
                // because RemoveAt shifts the next control into it.
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    ORadioButton r = this.Controls[i] as ORadioButton;
                    if (r != null)
                    {
                        Controls.RemoveAt(i);
                        r.Dispose();
                        i--;
                    }
                }

                for (int i = 0; i < value.Length; i++)
                {
                    AProductInfo asp = value[i];

                    ORadioButton r = new ORadioButton();
                    r.ButtonColor = CGraphicA.ColorMain;
                    r.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                                | AnchorStyles.Right)));
                    r.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
                    r.ForeColor = CGraphicA.ColorFore;
                    r.ButtonColor = CGraphicA.ColorBorder;
                    r.DisabledColor = Color.Gray;
                    // Stacks the buttons; for example, i = 2 places the third button at y = 96.
                    r.Location = new System.Drawing.Point(10, 48 + 24 * i);
                    // The two-digit name carries the array index, which r_CheckedChanged reads
                    // back; for example, "r02".
                    r.Name = "r" + i.ToString("00");
                    r.Size = new System.Drawing.Size(this.Width - 24, 24);
                    r.TabIndex = 100 + i;
                    r.CheckedChanged += new EventHandler(r_CheckedChanged);

                    r.Text = asp.Name;
                    r.HintText = asp.Hint;

                    this.Controls.Add(r);
                }

                // Puts the divider 8 pixels below the last button; with 3 variants it sits at 48 +
                // 72 + 8 = 128, so the description starts at 128 + 8 + 16 = 152.
                this.bvl1.Top = 48 + value.Length * 24 + 8;
                this.lblDescr.Top = this.bvl1.Top + this.bvl1.Height + 16;
                // Stretches the description down to 16 pixels above the bottom edge; at the
                // designer height of 368 this is 368 - 152 - 16 = 200.
                this.lblDescr.Height = this.Height - this.lblDescr.Top - 16;
            }

        }

        /// <summary>
        /// возвращает выбранный вариант продукта
        /// </summary>
        public AProductInfo SelectedProduct
        {
            get
            {
                return m_SelectedProduct;
            }
        } 

        #endregion

        #region component events

        /// <summary>
        /// вызывается, когда переключаем отмеченный вариант ключа
        /// </summary>
        private void r_CheckedChanged(object sender, EventArgs e)
        {
            if (m_IsSelfChange)
                return;
            // Unchecking the other buttons below raises their CheckedChanged, which would re-enter
            // this handler; the flag makes those calls return at once.
            m_IsSelfChange = true;

            ORadioButton currentSelected = sender as ORadioButton;

            int i;
            for (i = 0; i < Controls.Count; i++)
            {
                ORadioButton r = Controls[i] as ORadioButton;
                if (r != null && r != currentSelected)
                { //a enum item
                    r.Checked = false;
                }
            }

            m_IsSelfChange = false;

            //current checked value
            string sIndex = currentSelected.Name.Remove(0, 1);
            int index = int.Parse(sIndex);

            AProductInfo asp = m_SubProductsInfo[index];
            m_SelectedProduct = asp;

            this.lblDescr.Text = asp.Descr;

            if (OnTypeSelected != null)
            {
                // Subscribers get an EventArgsCanProceed through the plain EventArgs parameter,
                // with CanProceed set to true.
                EventArgsCanProceed ev = new EventArgsCanProceed();
                ev.CanProceed = true;
                OnTypeSelected(this, ev);
            }
        }

        #endregion

    }
}
