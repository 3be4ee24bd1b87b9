/*
 * A wizard page where the user picks between a new registration (mode 1) and renewing the current
 * license (mode 2). The constructor builds the designer layout and then replaces the designer
 * texts with LangHash lookups under the prefix "activation.label.l03.". After that it overrides
 * fonts and colors with values from CGraphicA. Both radio buttons share one CheckedChanged
 * handler. That handler unchecks the other button itself, records the chosen mode in
 * m_SelectedOperationMode and swaps the description label between the activation text and the
 * renewal text. A host can preselect a mode through SelectedOperationMode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using SipGsmServiceLib.Other;
using SipGsmServiceLib.Activation.Components;
using SipGsmServiceLib.Objects;

namespace SipGsmServiceLib.Activation.Controls
{
    /// <summary>
    /// Выбор режима операции (активация/подтверждение).
    /// </summary>
    public class L03_OperationMode : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private Components.OLabel lblH1;
        private Components.ORadioButton rConfirm;
        private Components.ORadioButton rActivation;
        private Components.OLabel lblDescr;
        private Components.OBevel bvl1;

        /// <summary>
        /// Holds 1 for activation or 2 for confirmation; it stays 0 until the setter is used or a
        /// button raises CheckedChanged.
        /// </summary>
        private int m_SelectedOperationMode;//1-активация/2-подтверждение

        /// <summary>
        /// Set while r_CheckedChanged unchecks the other buttons, so that the CheckedChanged events
        /// raised by those assignments return at once.
        /// </summary>
        private bool m_IsSelfChange = false;

        /// <summary>
        /// Prefix for every LangHash key on this page; for example "header" becomes
        /// "activation.label.l03.header", and LangHash.Get lowercases it before the lookup.
        /// </summary>
        private string m_LangPref = "activation.label.l03.";

        /// <summary>
        /// Конструктор.
        /// </summary>
        public L03_OperationMode()
        {
            // Требуется для поддержки конструктора формы Windows Form
            InitializeComponent();
            // Must run after InitializeComponent, because it overwrites the '#'-prefixed
            // placeholder texts that the designer assigns.
            this.SetLanguage();


            // These fonts and colors replace the values set in InitializeComponent, so changing
            // them in the designer has no visible effect.
            lblH1.Font = CGraphicA.GetFont("Tahoma", 9.0f, FontStyle.Bold);
            rActivation.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
            rConfirm.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);

            lblH1.ForeColor = Color.Black;
            lblDescr.ForeColor = Color.Gray;

            this.rActivation.ButtonColor = CGraphicA.ColorBorder;
            this.rActivation.ForeColor = CGraphicA.ColorFore;
            this.rActivation.DisabledColor = Color.Gray;

            this.rConfirm.ButtonColor = CGraphicA.ColorBorder;
            this.rConfirm.ForeColor = CGraphicA.ColorFore;
            this.rConfirm.DisabledColor = Color.Gray;
        }

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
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
        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Требуемый метод для поддержки конструктора - не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblH1 = new SipGsmServiceLib.Activation.Components.OLabel();
            this.rConfirm = new SipGsmServiceLib.Activation.Components.ORadioButton();
            this.rActivation = new SipGsmServiceLib.Activation.Components.ORadioButton();
            this.lblDescr = new SipGsmServiceLib.Activation.Components.OLabel();
            this.bvl1 = new SipGsmServiceLib.Activation.Components.OBevel();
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
            this.lblH1.Text = "#Выбор операции";
            // 
            // rConfirm
            // 
            this.rConfirm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rConfirm.AutoSize = true;
            this.rConfirm.ButtonColor = System.Drawing.Color.FromArgb(((System.Byte)(23)), ((System.Byte)(108)), ((System.Byte)(167)));
            this.rConfirm.DisabledColor = System.Drawing.Color.Gray;
            this.rConfirm.DisabledForeColor = System.Drawing.Color.DimGray;
            this.rConfirm.FillBackColor = true;
            this.rConfirm.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.rConfirm.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(56)), ((System.Byte)(52)), ((System.Byte)(49)));
            this.rConfirm.HintText = "";
            this.rConfirm.Location = new System.Drawing.Point(10, 48);
            this.rConfirm.Name = "rConfirm";
            this.rConfirm.Size = new System.Drawing.Size(150, 24);
            this.rConfirm.TabIndex = 111;
            this.rConfirm.Text = "#Обновление лицензии";
            this.rConfirm.CheckedChanged += new System.EventHandler(this.r_CheckedChanged);
            // 
            // rActivation
            // 
            this.rActivation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rActivation.AutoSize = true;
            this.rActivation.ButtonColor = System.Drawing.Color.FromArgb(((System.Byte)(23)), ((System.Byte)(108)), ((System.Byte)(167)));
            this.rActivation.DisabledColor = System.Drawing.Color.Gray;
            this.rActivation.DisabledForeColor = System.Drawing.Color.DimGray;
            this.rActivation.FillBackColor = true;
            this.rActivation.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.rActivation.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(56)), ((System.Byte)(52)), ((System.Byte)(49)));
            this.rActivation.HintText = "#необходимо пройти все этапы активации";
            this.rActivation.Location = new System.Drawing.Point(10, 72);
            this.rActivation.Name = "rActivation";
            this.rActivation.Size = new System.Drawing.Size(369, 24);
            this.rActivation.TabIndex = 112;
            this.rActivation.Text = "#Новая регистрация";
            this.rActivation.CheckedChanged += new System.EventHandler(this.r_CheckedChanged);
            // 
            // lblDescr
            // 
            this.lblDescr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblDescr.Location = new System.Drawing.Point(8, 128);
            this.lblDescr.Name = "lblDescr";
            this.lblDescr.Size = new System.Drawing.Size(352, 256);
            this.lblDescr.TabIndex = 22;
            this.lblDescr.Text = "#Для обновления действующей лицензии достаточно бла бла бла";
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
            this.bvl1.Location = new System.Drawing.Point(8, 104);
            this.bvl1.Name = "bvl1";
            this.bvl1.Size = new System.Drawing.Size(352, 8);
            this.bvl1.TabIndex = 113;
            // 
            // L03_OperationMode
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.bvl1);
            this.Controls.Add(this.lblH1);
            this.Controls.Add(this.rConfirm);
            this.Controls.Add(this.rActivation);
            this.Controls.Add(this.lblDescr);
            this.Name = "L03_OperationMode";
            this.Size = new System.Drawing.Size(384, 392);
            this.ResumeLayout(false);
        }
        #endregion


        /// <summary>
        /// Each text is looked up under m_LangPref plus a suffix; the Russian literal is returned
        /// when the loaded language file has no such key.
        /// </summary>
        private void SetLanguage()
        {
            this.lblH1.Text = LangHash.Get(m_LangPref + "header", "Выбор операции");

            // Until a button is picked, the description shows the renewal text under the same
            // "confirm_description" key that r_CheckedChanged uses for mode 2.
            string curText = "Обновление подразумевает соединение с сервером активаций и получение " +
                "нового сертификата (файла-лицензии) для текущей действующей регистрации. Пароль для проведения этой операции не " +
                "требуется. Эта периодическая обязательная процедура может производиться системой автоматически (если " +
                "настроен доступ сервера в интернет).\n\nНесмотря на то, что лицензия может быть бессрочной, каждый сертификат имеет " +
                "ограниченный период действия (от одного месяца до одного года в зависимости от типа лицензии и способа " +
                "привязки программного комплекса), и его обновление необходимо для продолжения работы системы по истечению " +
                "срока его действия. Ограничение текущего сертификата вы можете посмотреть в разделе «Информации о " +
                "лицензии».";
            this.lblDescr.Text = LangHash.Get(m_LangPref + "confirm_description", curText);
            this.rActivation.Text = LangHash.Get(m_LangPref + "ractivation", "Новая регистрация");
            this.rActivation.HintText = LangHash.Get(m_LangPref + "ractivation_hint", "необходимо пройти все этапы активации");
            this.rConfirm.Text = LangHash.Get(m_LangPref + "rconfirm", "Обновление существующей лицензии");
            this.rConfirm.HintText = LangHash.Get(m_LangPref + "rconfirm_hint", "");

        }

        /// <summary>
        /// Выбранный пользователем тип операции (активация/подтверждение).
        /// </summary>
        public int SelectedOperationMode
        {
            get { return m_SelectedOperationMode; }
            // Stores the value and then checks the matching button; if that raises CheckedChanged,
            // r_CheckedChanged unchecks the other button and sets the mode and description again.
            // Values other than 1 and 2 are stored but leave the buttons as they are.
            set
            {
                m_SelectedOperationMode = value;
                switch (value)
                {
                    case 1: rActivation.Checked = true; break;
                    case 2: rConfirm.Checked = true; break;
                }
            }
        }
        /// <summary>
        /// Обработчик смены значения переключателя типа операции.
        /// </summary>
        private void r_CheckedChanged(object sender, System.EventArgs e)
        {
            // Without this guard, setting rConfirm.Checked = false below would run this handler
            // again with rConfirm as sender. That call would uncheck the rActivation button just
            // picked and store mode 2.
            if (m_IsSelfChange) return;

            m_IsSelfChange = true;
            Components.ORadioButton r = sender as Components.ORadioButton;
            // Unchecks every ORadioButton child other than the sender, which here means the other
            // of rActivation and rConfirm; this is what keeps the two buttons exclusive.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                Components.ORadioButton rr = this.Controls[i] as Components.ORadioButton;
                if (rr != null)
                {
                    if (rr != r)
                    {
                        rr.Checked = false;
                    }
                }
            }
            m_IsSelfChange = false;

            // Any sender other than rActivation falls into the else branch and gives mode 2,
            // including a null r when the sender is not an ORadioButton.
            if (r == rActivation)
            {
                m_SelectedOperationMode = 1;
                string curText = "Повторная активация при текущей действующей лицензии дает возможность " +
                    "сменить регистрационный номер и привязать программный комплекс к другому объекту " +
                    "(серверу или ключу защиты). Требует повторного введения регистрационных данных и пароля. " +
                    "Процедура активации в любом случае производит обновление лицензионного сертификата.";
                this.lblDescr.Text = LangHash.Get(m_LangPref + "activation_description", curText);
            }
            else
            {
                m_SelectedOperationMode = 2;
                string curText = "Обновление подразумевает соединение с сервером активаций и получения " +
                    "нового сертификата (файла-лицензии) для текущей действующей регистрации. Пароль для проведения этой операции не " +
                    "требуется. Эта периодическая обязательная процедура может производиться системой автоматически (если " +
                    "настроен доступ сервера в интернет).\n\nНесмотря на то, что лицензия может быть бессрочной, каждый сертификат имеет " +
                    "ограниченный период действия (от одного месяца до одного года в зависимости от типа лицензии и способа " +
                    "привязки программного комплекса), и его обновление необходимо для продолжения работы системы по истечению " +
                    "срока его действия. Ограничение текущего сертификата вы можете посмотреть в разделе «Информации о " +
                    "лицензии».";
                this.lblDescr.Text = LangHash.Get(m_LangPref + "confirm_description", curText);
            }

        }

    }
}
