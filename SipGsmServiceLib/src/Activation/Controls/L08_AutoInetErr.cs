/*
 * Shows why automatic activation failed, filling a header, a reason line and an HTML list of
 * possible causes from LangHash lookups. SetReason chooses between three cases: no result at all,
 * a failed check whose outcome is stored in resGoogle, or a failed activation-server check. Links
 * clicked in the HTML label are mapped in lblInfo_LinkClick and passed on through OnLinkClicked,
 * except the manual-activation link, which raises OnManualMode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SipGsmServiceLib.Activation.Classes;
using SipGsmServiceLib.Activation.Components;

using SipGsmServiceLib.Other;
using SipGsmServiceLib.Tcp;

namespace SipGsmServiceLib.Activation.Controls
{
	public partial class L08_AutoInetErr : UserControl
	{
		public L08_AutoInetErr()
		{
		    InitializeComponent();
            // Runs after InitializeComponent because the labels exist only then; it replaces the
            // designer's header text.
            SetLanguage();
		    // These fonts and colors override the values set in the designer file.
		    lblH1.Font = CGraphicA.GetFont("Tahoma", 9, FontStyle.Bold);
		    lblReason.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
            lblInfo.Font = CGraphicA.GetFont(CGraphicA.DefaultFontSize);
		    lblInfo.LinkClick += lblInfo_LinkClick;
		    lblInfo.LinkColor = Color.Blue;
		    lblH1.ForeColor = Color.Black;
		    lblReason.ForeColor = Color.Black;
		    lblInfo.ForeColor = Color.Black;
		}

	    protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

	    #region Language
	    /// <summary>
	    /// Prefix for every LangHash key used here, so "header" is looked up as
	    /// "activation.label.l08.header".
	    /// </summary>
	    private string m_LangPref = "activation.label.l08.";
	    void SetLanguage()
	    {
	        string s = "Активация в автоматическом режиме";
	        // LangHash.Get receives the built-in Russian text as its second argument.
	        lblH1.Text = LangHash.Get(m_LangPref + "header", s);
	    }
        #endregion

        /// <summary>
        /// Fills lblReason with a one-line cause and lblInfo with HTML hints joined by &lt;br&gt;;
        /// info only affects which proxy hints are listed, and may be null.
        /// </summary>
        public void SetReason(CAServerConnectInfo result, AInetConnection info)
        {
            string s = "";
            // A null result is reported the same way as lost internet access, but without a detail
            // string.
            if (result == null)
            {
                s = "Отсутствует доступ к интернету.";
                s = LangHash.Get(m_LangPref + "reasoninetsimple", s);
                lblReason.Text = s;
                string info2 = LangHash.Get(m_LangPref + "possiblereasons", "Возможные причины:");
                info2 += "<br>— " + LangHash.Get(m_LangPref + "iNoConnection", "Отсутствует соединение с интернетом.");
                info2 += "<br>— " + LangHash.Get(m_LangPref + "iFirewall", "Брандмауэр (firewall) закрывает доступ к интернету.");
                // With no proxy info, or ProxyMode None, one hint suggests a missing proxy;
                // otherwise four hints cover proxy address, port, credentials and reachability.
                if (info == null || info.ProxyMode == EAProxyMode.None)
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iNoProxy", "Не указан прокси-сервер в случае его использования.");
                else
                {
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iWrongProxyAddress", "Неверно указан адрес прокси-сервера.");
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iWrongProxyPort", "Неверно указан порт прокси-сервера.");
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iWrongProxyAuth", "Неверно указаны авторизационные данные прокси-сервера.");
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iProxyUnreach", "Прокси-сервер недоступен.");
                }
                // The closing text carries an <a href="manual"> link, which lblInfo_LinkClick
                // turns into OnManualMode.
                s = "<br><br><br>Пожалуйста, исправьте ошибки и повторите попытку. " +
                    "В случае невозможности устранения или идентификации проблемы воспользуйтесь " +
                    "<a href=\"manual\">ручным способом активации</a>.";
                s = LangHash.Get(m_LangPref + "action", s);
                info2 += s;
                lblInfo.Text = info2;
                return;
            }

            // Reached only with a non-null result; any resGoogle outcome other than Success is
            // treated as an internet failure and resGoogleStr goes into {0}.
            if (result.resGoogle != EHttpConnectionResult.Success)
            {
                s = "Отсутствует доступ к интернету.\nПодробно: {0}.";
                s = LangHash.Get(m_LangPref + "reasoninet", s);
                s = string.Format(s, result.resGoogleStr);
                lblReason.Text = s;
                string info2 = LangHash.Get(m_LangPref + "possiblereasons", "Возможные причины:");
                info2 += "<br>— " + LangHash.Get(m_LangPref + "iNoConnection", "Отсутствует соединение с интернетом.");
                info2 += "<br>— " + LangHash.Get(m_LangPref + "iFirewall", "Брандмауэр (firewall) закрывает доступ к интернету.");
                if (info == null || info.ProxyMode == EAProxyMode.None)
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iNoProxy", "Не указан прокси-сервер в случае его использования.");
                else
                    {
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iWrongProxyAddress", "Неверно указан адрес прокси-сервера.");
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iWrongProxyPort", "Неверно указан порт прокси-сервера.");
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iWrongProxyAuth", "Неверно указаны авторизационные данные прокси-сервера.");
                    info2 += "<br>— " + LangHash.Get(m_LangPref + "iProxyUnreach", "Прокси-сервер недоступен.");
                }
                s = "<br><br><br>Пожалуйста, исправьте ошибки и повторите попытку. " +
                    "В случае невозможности устранения или идентификации проблемы воспользуйтесь " +
                    "<a href=\"manual\">ручным способом активации</a>.";
                s = LangHash.Get(m_LangPref + "action", s);
                info2 += s;
                lblInfo.Text = info2;
                return;
            }

            // Same rule as "reasoninet": the translation needs {0} for resLanvariaStr.
            s = "Отсутствует доступ к серверу активаций.#\n#Подробно: {0}.";
            s = LangHash.Get(m_LangPref + "reasonsrv", s);
            s = string.Format(s, result.resLanvariaStr);
            lblReason.Text = s;
            // The server branch lists two hints and ignores the proxy info.
            string info3 = LangHash.Get(m_LangPref + "possiblereasons", "Возможные причины:");
            info3 += "<br>— " + LangHash.Get(m_LangPref + "sFirewall", "Брандмауэр (firewall) блокирует доступ к серверу vendor.example.");
            info3 += "<br>— " + LangHash.Get(m_LangPref + "sSrvTempUnavailable", "Сервер активаций временно недоступен, повторите позже.");
            s = "<br><br><br>Пожалуйста, исправьте ошибки и повторите попытку. " +
                    "В случае невозможности устранения или идентификации проблемы воспользуйтесь " +
                    "<a href=\"manual\">ручным способом активации</a>.";
            s = LangHash.Get(m_LangPref + "action", s);
            info3 += s;
            lblInfo.Text = info3;
        }

        /// <summary>
        /// Maps a clicked href to the address passed to OnLinkClicked. Each of the three groups
        /// accepts a digit, a bare host or its http form and sends the full http form, and an
        /// unknown href is passed on unchanged.
        /// </summary>
        private void lblInfo_LinkClick(object sender, OLabelHtml.LinkEventArgs e)
        {
            string link = "www.vendor.example";
            // Matching is on the lower-cased href, so "MANUAL" also selects the manual case.
            switch (e.Href.ToLower())
            {
                case "1":
                case "activate.vendor.example":
                case "http://activate.vendor.example":
                    link = "http://activate.vendor.example";
                    break;
                case "2":
                case "www.vendor.example":
                case "http://www.vendor.example":
                    link = "http://www.vendor.example";
                    break;
                case "3":
                case "r.vendor.example":
                case "http://r.vendor.example":
                    link = "http://r.vendor.example";
                    break;
                case "manual":
                case "4":
                    // The manual link returns here and never reaches OnLinkClicked.
                    if (OnManualMode != null) OnManualMode.Invoke();
                    return;
                default:
                    link = e.Href;
                    break;
            }
            // With no subscriber, a click on an ordinary link does nothing.
            if (OnLinkClicked != null) OnLinkClicked.Invoke(link);
        }
        //events
        public event LinkClickInvoker OnLinkClicked;
        public event MethodInvoker OnManualMode;

    }
}
