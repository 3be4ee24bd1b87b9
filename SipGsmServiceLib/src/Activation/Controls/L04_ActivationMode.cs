/*
 * Wizard page where the user picks automatic or manual activation with two radio buttons and the
 * choice is reported. Texts come from LangHash with built-in Russian fallbacks. The second
 * description is formatted with the product's ConceptName, so setting ActivatedProductInfo
 * rebuilds all texts. The radio handler itself unchecks every other ORadioButton on the page,
 * records the chosen type and raises OnTypeSelected with CanProceed set to true.
 */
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
        public event EventHandler OnTypeSelected;

        /// <summary>
        /// Keeps the enum's default value until a radio button changes; only r_CheckedChanged
        /// assigns it.
        /// </summary>
        private EAActivationType m_SelectedActivationType;
        private AProductInfo m_ActivatedProductInfo = null;
        /// <summary>
        /// Prefix for every LangHash key that SetLanguage uses, e.g. "activation.label.l04." +
        /// "header".
        /// </summary>
        private string m_LangPref = "activation.label.l04.";
        /// <summary>
        /// Blocks re-entry into r_CheckedChanged while it unchecks the other buttons, since each
        /// uncheck raises CheckedChanged again.
        /// </summary>
        private bool m_IsSelfChange = false;

        public L04_ActivationMode()
        {
            InitializeComponent();
            SetLanguage();

            lblH1.Font = CGraphicA.GetFont("Tahoma", 9.0F, FontStyle.Bold);
            rAuto.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
            rManual.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);

            lblH1.ForeColor = Color.Black;
            lblStageDescription1.ForeColor = Color.Black;
            lblStageDescription2.ForeColor = Color.Black;
            lblAction.ForeColor = Color.Black;

            rAuto.ButtonColor = CGraphicA.ColorBorder;
            rAuto.ForeColor = CGraphicA.ColorFore;
            rAuto.DisabledColor = Color.Gray;

            rManual.ButtonColor = CGraphicA.ColorBorder;
            rManual.ForeColor = CGraphicA.ColorFore;
            rManual.DisabledColor = Color.Gray;
        }
        
        private void SetLanguage()
        {
            lblH1.Text = LangHash.Get(m_LangPref + "header", "Выбор способа активации");

            string s = "Для работы программы необходим файл лицензионного сертификата, получаемый через интернет.";
            lblStageDescription1.Text = LangHash.Get(m_LangPref + "description1", s);

            // {0} receives ConceptName, or an empty string while no product is set.
            s = "Он может быть получен системой в автоматическом режиме или вручную, если на компьютере с установленным сервером {0} отсутствует подключение к интернет.";
            s = LangHash.Get(m_LangPref + "description2", s);
            lblStageDescription2.Text = string.Format(s, (m_ActivatedProductInfo != null) ? m_ActivatedProductInfo.ConceptName : "");

            lblAction.Text = LangHash.Get(m_LangPref + "action", "Способ получения файла лицензии:");

            rAuto.Text = LangHash.Get(m_LangPref + "rauto", "Автоматический");
            rAuto.HintText = LangHash.Get(m_LangPref + "rauto_hint", "необходимо подключение к интернет");

            rManual.Text = LangHash.Get(m_LangPref + "rmanual", "Ручной");
            rManual.HintText = LangHash.Get(m_LangPref + "rmanual_hint", "файл получается на сайте");
        }        

        public EAActivationType SelectedActivationType
        {
            get { return m_SelectedActivationType; }
        }

        public AProductInfo ActivatedProductInfo
        {
            get { return m_ActivatedProductInfo; }
            // The setter runs SetLanguage again so description2 shows the new ConceptName.
            set { m_ActivatedProductInfo = value; SetLanguage(); }
        }

        private void r_CheckedChanged(object sender, EventArgs e)
        {
            if (m_IsSelfChange) return;
            m_IsSelfChange = true; 

            ORadioButton src = (sender as ORadioButton);
            for (int i = 0; i < Controls.Count; i++)
            {
                ORadioButton rb = (Controls[i] as ORadioButton);
                if (rb != null && rb != src)
                {
                    rb.Checked = false;
                }
            }

            m_IsSelfChange = false;

            // Any sender other than rAuto counts as Manual.
            if (src == rAuto)
            {
                m_SelectedActivationType = EAActivationType.Auto;
            }
            else
            {
                m_SelectedActivationType = EAActivationType.Manual;
            }

            // The event is raised after the guard is cleared and the type is stored, so handlers
            // read the new SelectedActivationType.
            if (OnTypeSelected != null)
            {
                // GUI EVENT
                EventArgsCanProceed args = new EventArgsCanProceed();
                args.CanProceed = true;
                OnTypeSelected(this, args);
            }
        }
    }
}
