/*
 * Sends an HTTP POST to the fixed WebServer address on a background thread and reports the outcome
 * through the OnResult event. AsyncStart stores proxy settings, resets session state and queues
 * PrepareAndStart, which builds the request and starts it asynchronously. RespCallback saves
 * Set-Cookie values per domain and follows a Location header by calling PrepareAndStart again;
 * otherwise it starts a chunked read that ReadCallBack repeats until the stream ends. AfterRead
 * joins the chunks, decodes them and passes the text to PrepareResponse. All state is static and
 * shared by these callbacks: m_CR and its Guid mark the exchange in progress, and a timer started
 * with the first request ends the chain with ErrorServer if it elapses first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Other
{
    public static class VersionHelper
    {
        /// <summary>
        /// В этом месте прописать текущую версию программы исходя из своей системы
        /// обозначений версий
        /// </summary>
        public const string AssemblyVersion = "1.1.5.1";
        /// <summary>
        /// В этом месте прописать текущую дату обновления программы в формате ДД.ММ.ГГ
        /// </summary>
        public const string VersionDate = "10.06.23";
        /// <summary>
        /// В этом месте прописать адрес своего туннеля
        /// </summary>
        public const string WebServer = "http://www.mail.ru";

        public enum EConnectResult
        {
            None = 0, Success = 1, Abort = 2, Repeat = 3, 
            ErrorException = 101, ErrorEmptyAddress = 102,
            ErrorServer = 200, ErrorCodeResult = 201, ErrorLeaseDate = 202,
            ErrorInet = 300
        };

        /// <summary>
        /// Raised through Finish on a pool thread once an outcome is set; handlers read Result,
        /// ResultInfo and NewVersion, which already hold that outcome.
        /// </summary>
        public static event MethodInvoker OnResult;

        /// <summary>
        /// Opened in the static constructor only when Settings.LogEnable is set.
        /// </summary>
        static LogFile m_Log = new LogFile();

        /// <summary>
        /// The proxy fields are written by AsyncStart and copied into locals at the start of each
        /// PrepareAndStart, so every request in a redirect chain uses the same proxy.
        /// </summary>
        static bool m_proxyUse = false;
        static string m_proxyAddress = "";
        static int m_proxyPort = 0;
        static bool m_proxyUseAuth = false;
        static string m_proxyLogin = "";
        static string m_proxyPass = "";

        /// <summary>
        /// m_RedirectIteration counts PrepareAndStart calls in the current session, with 1 for the
        /// first request. m_RedirectAddress holds the last requested address without its query and
        /// is the base for relative Location values.
        /// </summary>
        static int m_RedirectIteration = 0;
        static string m_RedirectAddress = "";

        /// <summary>
        /// Scheme plus host (and port) of the current address; it is the key for the cookie table
        /// and the Uri that saved cookies are attached to.
        /// </summary>
        static string m_DomainURL = "";
        /// <summary>
        /// Created on the first request of a session and shared by every redirect in it; AsyncStart
        /// sets it back to null.
        /// </summary>
        static CookieContainer m_CookieContainer = null;
        static bool m_SaveUseCookies = true;
        /// <summary>
        /// Maps m_DomainURL to an ArrayList of object[] { cookie name, raw Set-Cookie text };
        /// RespCallback fills it and PrepareAndStart replays it on the next request to the same
        /// domain.
        /// </summary>
        static Hashtable m_WebHeaders = null;

        /// <summary>
        /// State of one HTTP exchange passed as AsyncState to every callback. The id lets a
        /// callback tell whether its exchange is still the current one, and buffers collects the
        /// received chunks as byte[] entries of exact length.
        /// </summary>
        public class CombinedRequest
        {
            public HttpWebRequest request = null;
            public HttpWebResponse response = null;
            public Stream stream = null;
            public byte[] buffer = null;
            public Guid id = Guid.Empty;
            public ArrayList buffers = new ArrayList();
        }

        /// <summary>
        /// The exchange in progress; set to null when a redirect replaces it, when the timer aborts
        /// it, and after AfterRead has read it.
        /// </summary>
        static CombinedRequest m_CR = null;

        static System.Timers.Timer m_Timer = null;

        /// <summary>
        /// Set only by the timer handler; callbacks that see it return without reporting, because
        /// the timer has already called Finish.
        /// </summary>
        static bool m_IsAlreadyExited = false;
        static bool m_IsTimeout = false;
        /// <summary>
        /// Size of each read chunk in ReadCallBack, and the length that marks a chunk as completely
        /// filled.
        /// </summary>
        static int m_BufferSize = 10000;

        static object[] m_InputParamData = null;

        static EConnectResult m_Result = EConnectResult.None;
        static string m_ResultInfo = "";

        /// <summary>
        /// Installed process-wide in PrepareAndStart; the check returns true only when the reported
        /// problem code is 0.
        /// </summary>
        public class CertPolicyAllTrust : ICertificatePolicy
        {
            public bool CheckValidationResult(ServicePoint sp, X509Certificate cert, WebRequest request, int problem)
            {
                return problem == 0;
            }
        }

        /// <summary>
        /// The log goes to the "Service" folder under Settings.BaseLogDir, under the name
        /// "version".
        /// </summary>
        static VersionHelper()
        {
            if (Settings.LogEnable)
            {
                m_Log.Create(Path.Combine(Settings.BaseLogDir, "Service"), "version");
            }
        }

        static string Name()
        {
            return "VHELPER";
        }

        /// <summary>
        /// Expects up to six positional values: [0] bool use proxy, [1] string address, [2] int
        /// port, [3] bool use proxy authentication, [4] string login, [5] string password. A value
        /// that is missing, null or of another type leaves the field as the previous call set it.
        /// Returns true once the request is queued, with the outcome arriving later through
        /// OnResult; a null array throws inside the try, reports ErrorException and returns false.
        /// </summary>
        public static bool AsyncStart(object[] proxyParams)
        {
            try
            {
                string inform = "";
                if (proxyParams.Length > 0 && proxyParams[0] != null && (proxyParams[0] is bool))
                {
                    m_proxyUse = (bool)proxyParams[0];
                }
                if (proxyParams.Length > 1 && proxyParams[1] != null && (proxyParams[1] is string))
                {
                    m_proxyAddress = (string)proxyParams[1];
                    inform += String.Format("proxy: '{0}' ", m_proxyAddress);
                }
                if (proxyParams.Length > 2 && proxyParams[2] != null && (proxyParams[2] is int))
                {
                    m_proxyPort = (int)proxyParams[2];
                    inform += String.Format("port: {0} ", m_proxyPort.ToString());
                }
                if (proxyParams.Length > 3 && proxyParams[3] != null && (proxyParams[3] is bool))
                {
                    m_proxyUseAuth = (bool)proxyParams[3];
                }
                if (proxyParams.Length > 4 && proxyParams[4] != null && (proxyParams[4] is string))
                {
                    m_proxyLogin = (string)proxyParams[4];
                    inform += String.Format("login: '{0}' ", m_proxyLogin.ToString());
                }
                if (proxyParams.Length > 5 && proxyParams[5] != null && (proxyParams[5] is string))
                {
                    m_proxyPass = (string)proxyParams[5];
                    inform += String.Format("pass: '{0}' ", m_proxyPass.ToString());
                }
                {
                    // Resets the per-session state so redirect counting, cookies and the domain
                    // start fresh; m_Result and m_ResultInfo are not reset and keep the previous
                    // run's values until Finish.
                    m_IsAlreadyExited = false;
                    m_IsTimeout = false;
                    // очистим внутренние массивы
                    m_WebHeaders = new Hashtable();
                    // очистим статистику текущей сессии
                    m_RedirectIteration = 0;
                    m_RedirectAddress = "";
                    // очистим данные сервера
                    m_DomainURL = "";
                    m_CookieContainer = null;

                    // PrepareAndStart runs on a thread-pool thread, so the caller returns at once.
                    MethodInvoker mi = new MethodInvoker(PrepareAndStart);
                    mi.BeginInvoke(null, null);
                }
            }
            catch (Exception e)
            {
                m_Log.Write(Name(), String.Format("EXCEPTION on start connect:\n{0}", e.ToString()));
                m_Result = EConnectResult.ErrorException;
                m_ResultInfo = e.Message;
                Finish();
                return false;
            }
            return true;
        }

        static void Finish()
        {
            // Raises OnResult through a delegate BeginInvoke, so handlers run on a pool thread
            // instead of inside the timer, I/O callback or caller that reported the outcome.
            MethodInvoker mi = new MethodInvoker(FinishSelf);
            mi.BeginInvoke(null, null);
        }

        static void FinishSelf()
        {
            if (OnResult != null)
            {
                OnResult();
            }
        }

        /// <summary>
        /// Called by AsyncStart for the first request and by RespCallback for each redirect, always
        /// after the previous exchange has been closed and m_CR cleared.
        /// </summary>
        private static void PrepareAndStart()
        {
            bool proxyUse = m_proxyUse;
            string proxyAddress = m_proxyAddress;
            int proxyPort = m_proxyPort;
            bool proxyUseAuth = m_proxyUseAuth;
            string proxyLogin = m_proxyLogin;
            string proxyPass = m_proxyPass;

            // создадим данные для запроса
            bool useAuthAbonent = false;
            string authAbonentUser = "";
            string authAbonentPass = "";
            // собираем запрос с кодом передаем в запросе данные в POST или в GET
            m_RedirectIteration++;
            string fullAddress = "";
            // The first call targets WebServer; later calls target the address RespCallback built
            // from the Location header.
            if (m_RedirectIteration <= 1)
            {
                fullAddress = WebServer;
            }
            else
            {
                fullAddress = m_RedirectAddress;
            }
            // m_RedirectAddress keeps the address without its query (cut below), which gives
            // relative redirects the right base.
            m_RedirectAddress = fullAddress;
            // Each query value is URL-encoded with Encoding.Default, and the name and '=' are kept
            // as they are. For "a=b c" the result is "a=b+c". A parameter without '=' gives posE
            // -1, so its whole text is encoded as a value.
            int posL = fullAddress.IndexOf("?");
            if (posL >= 0)
            {
                m_RedirectAddress = fullAddress.Substring(0, posL);
                string sParam = fullAddress.Remove(0, posL + 1);
                fullAddress = fullAddress.Substring(0, posL + 1);
                string[] arParams = sParam.Split('&');
                for (int i = 0; i < arParams.Length; i++)
                {
                    string param = arParams[i];
                    if (i > 0)
                        fullAddress += "&";
                    int posE = param.IndexOf("=");
                    {
                        fullAddress += param.Substring(0, posE + 1);
                        string val = param.Remove(0, posE + 1);
                        fullAddress += System.Web.HttpUtility.UrlEncode(val, Encoding.Default);
                    }
                }
            }
            // Only a later iteration can reach this, when the redirect address is empty.
            if (fullAddress.Equals(String.Empty))
            {
                m_Result = EConnectResult.ErrorEmptyAddress;
                Finish();
                return;
            }

            // определяем домен сервера в любом случае (если прописали адрес без домена, то восстанавливаем его
            // из старого значения, при этом переадресации постоянно проверяем на совпадение с адресом сервера,
            // чтобы не посылать ему куки от других доменов
            // определяем адрес сервера (сайта) (host:port)
            {
                int stPos = fullAddress.IndexOf("/", 8);
                int stPos2 = fullAddress.IndexOf("?", 8);
                if (stPos2 == -1)
                {
                    stPos2 = stPos;
                }
                if (stPos == -1)
                {
                    stPos = stPos2;
                }
                int arpos = Math.Min(stPos, stPos2);
                if (arpos < 0)
                {
                    m_DomainURL = fullAddress;
                }
                else
                {
                    m_DomainURL = fullAddress.Substring(0, arpos);
                }
            }

            // все параметры собраны
            try
            {
                HttpWebRequest req = WebRequest.Create(fullAddress) as HttpWebRequest;

                // выставляются:
                // атрибуты
                req.UserAgent =
                    "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
                // AllowAutoRedirect is off so each Location is followed here, which lets cookies
                // be stored and replayed per domain at every step. With KeepAlive off, each
                // request uses its own connection.
                req.KeepAlive = false;
                req.AllowAutoRedirect = false;
                // The POST body is empty, since sSendParam stays "", so ContentLength is 0.
                req.Method = "POST";
                req.Timeout = 16000;
                if (useAuthAbonent)
                {
                    if ((authAbonentUser != null) && (authAbonentPass != null))
                    {
                        NetworkCredential credentials = new NetworkCredential(authAbonentUser, authAbonentPass);
                        CredentialCache cache = new CredentialCache();
                        Uri serverU = new Uri(m_DomainURL);
                        cache.Add(serverU, "Basic", credentials);
                        req.Credentials = cache;
                    }
                }
                if (proxyUse)
                {
                    WebProxy proxy = new WebProxy(proxyAddress, proxyPort);
                    if (proxyUseAuth)
                    {
                        proxy.Credentials = new NetworkCredential(proxyLogin, proxyPass);
                    }
                    else
                    {
                        proxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    req.Proxy = proxy;
                }
                else
                {
                    // Without a configured proxy the request connects directly instead of using
                    // the system default proxy.
                    req.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                }
                if (m_CookieContainer == null)
                {
                    m_CookieContainer = new CookieContainer();
                }
                req.CookieContainer = m_CookieContainer;
                // Cookies saved for this domain are rebuilt from their raw Set-Cookie text and
                // added to the shared container before the request goes out.
                if (m_SaveUseCookies)
                {
                    // выставим все необходимые cookies (устаревшие заменим их на новые, если они есть)
                    ArrayList savedCookies = m_WebHeaders[m_DomainURL] as ArrayList;
                    if (savedCookies != null)
                    {
                        CookieCollection preCookies = new CookieCollection();
                        for (int idx = 0; idx < savedCookies.Count; idx++)
                        {
                            // Each saved entry is {name, raw Set-Cookie text}. Only the first
                            // three attributes after name=value are parsed, those without a value
                            // are skipped, and only "path" among them is used.
                            object[] data = savedCookies[idx] as object[];
                            string headerS = data[1] as string;
                            string[] cookiesValue = headerS.Split(new char[] { ';' });
                            // For "sid=abc; path=/x" the name is "sid", the value "abc" and
                            // curPath "/x". Split('=')[1] keeps only the text between the first
                            // and second '='. A first part without '=' throws here, and the
                            // request ends in the catch below with ErrorException.
                            string cookieName = cookiesValue[0].Split(new char[] { '=' })[0];
                            string cookieValue = cookiesValue[0].Split(new char[] { '=' })[1];
                            // определим доп. атрибуты
                            string[,] attributes = new string[3, 2];
                            // Attributes are read positionally from parts 1 to 3; the key keeps
                            // its leading space, which the Trim in the switch removes.
                            if (cookiesValue.Length > 1 && cookiesValue[1].Contains("="))
                            {
                                attributes[0, 0] = cookiesValue[1].Split(new char[] { '=' })[0];
                                attributes[0, 1] = cookiesValue[1].Split(new char[] { '=' })[1];
                            }
                            if (cookiesValue.Length > 2 && cookiesValue[2].Contains("="))
                            {
                                attributes[1, 0] = cookiesValue[2].Split(new char[] { '=' })[0];
                                attributes[1, 1] = cookiesValue[2].Split(new char[] { '=' })[1];
                            }
                            if (cookiesValue.Length > 3 && cookiesValue[3].Contains("="))
                            {
                                attributes[2, 0] = cookiesValue[3].Split(new char[] { '=' })[0];
                                attributes[2, 1] = cookiesValue[3].Split(new char[] { '=' })[1];
                            }
                            string curPath = "";
                            for (int i = 0; i < 3; i++)
                            {
                                string k = attributes[i, 0];
                                string v = attributes[i, 1];
                                if (k != null && v != null)
                                {
                                    switch (k.ToLower().Trim())
                                    {
                                        case "path":
                                            curPath = v;
                                            break;
                                    }
                                }
                            }
                            Cookie ck = new Cookie(cookieName, cookieValue, curPath);
                            preCookies.Add(ck);
                        }
                        req.CookieContainer.Add(new Uri(m_DomainURL), preCookies);
                    }
                }
                // ServicePointManager.CertificatePolicy is static, so this policy applies to every
                // later HTTPS request in the process, not only to this one.
                ServicePointManager.CertificatePolicy = new CertPolicyAllTrust();

                string mimeType = "application/x-www-form-urlencoded";

                req.ContentType = mimeType;
                string sSendParam = "";
                // With nContentEcoding fixed at 3 the body would be encoded as Windows-1251; since
                // it is empty, nothing is sent either way.
                int nContentEcoding = 3;
                byte[] dataPost = null;
                Encoding enc = Encoding.UTF8;
                switch (nContentEcoding)
                {
                    case 0:
                        enc = Encoding.Unicode;
                        break;
                    case 1:
                        enc = Encoding.UTF8;
                        break;
                    case 2:
                        enc = Encoding.UTF7;
                        break;
                    case 3:
                        enc = Encoding.GetEncoding(1251);
                        break;
                    case 4:
                        enc = Encoding.GetEncoding(1252);
                        break;
                    case 5:
                        enc = Encoding.Default;
                        break;
                    default:
                        break;
                }
                dataPost = enc.GetBytes(sSendParam);
                req.ContentLength = dataPost.Length;
                // For a POST the request stream has to be written and closed before
                // BeginGetResponse is called.
                Stream requestStream = req.GetRequestStream();
                if (dataPost.Length > 0)
                {
                    requestStream.Write(dataPost, 0, dataPost.Length);
                }
                requestStream.Close();

                // A new Guid per exchange: callbacks of an exchange replaced by a redirect carry
                // the old id and are ignored.
                m_CR = new CombinedRequest();
                m_CR.id = Guid.NewGuid();
                m_CR.request = req;
                // HttpWebRequest.Timeout does not apply to BeginGetResponse, so this 15000 ms
                // timer bounds the wait. It is started only on the first request and not restarted
                // on redirects, so it covers the whole chain, including the body read.
                if (m_RedirectIteration <= 1)
                {
                    double nPeriodTimeout = 15000;
                    m_CR.request.BeginGetResponse(new AsyncCallback(RespCallback), m_CR);
                    if (nPeriodTimeout > 0)
                    {
                        m_Timer = new System.Timers.Timer(nPeriodTimeout);
                        m_Timer.Elapsed += new ElapsedEventHandler(requestAbortTimer_Elapsed);
                        m_Timer.Start();
                    }
                }
                else
                {
                    m_CR.request.BeginGetResponse(new AsyncCallback(RespCallback), m_CR);
                }
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                // Rethrown so the general catch below does not turn a thread abort into an
                // ErrorException result.
                throw ex;
            }
            catch (Exception ex)
            {
                m_Log.Write(Name(), String.Format("EXCEPTION on start request:\n{0}", ex.ToString()));
                m_Result = EConnectResult.ErrorException;
                m_ResultInfo = ex.Message;
                Finish();
            }
        }

        /// <summary>
        /// Runs on a pool thread. m_IsAlreadyExited is set before Abort, so the callback that the
        /// abort completes returns early and Finish is called only once, with ErrorServer.
        /// </summary>
        static void requestAbortTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_IsTimeout = true;
            m_Timer.Stop();
            m_Timer = null;
            try
            {
                m_IsAlreadyExited = true;
                if (m_CR != null && m_CR.request != null)
                {
                    m_CR.request.Abort();
                    m_CR = null;
                }
                m_Result = EConnectResult.ErrorServer;
                m_ResultInfo = "Сервер недоступен";
                Finish();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called on every path that reports an outcome, so the timer cannot elapse afterwards and
        /// report a second result.
        /// </summary>
        static void StopTimer()
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
                m_Timer = null;
            }
        }

        static void RespCallback(IAsyncResult asyncResult)
        {
            // The timer has already reported the timeout of a request it aborted.
            if (m_IsAlreadyExited)
                return;
            // This branch is reached when m_CR has been cleared.
            if (m_CR == null)
            {
                // Reports ErrorException for a response that arrives while m_CR is null.
                StopTimer();
                m_Log.Write(Name(), "Already exited web reques");
                m_Result = EConnectResult.ErrorException;
                m_ResultInfo = "Request has already been aborted or exited";
                Finish();
                return;
            }
            try
            {
                // AsyncState is the CombinedRequest passed to BeginGetResponse.
                CombinedRequest tekList = asyncResult.AsyncState as CombinedRequest;
                if (tekList == null)
                {
                    StopTimer();
                    m_Log.Write(Name(), "CombinedRequest is null in asyncstate");
                    m_Result = EConnectResult.ErrorException;
                    m_ResultInfo = "Undefined response";
                    Finish();
                    return;
                }
                // An exchange that has been replaced ends silently; the current exchange reports
                // the result.
                if ((m_CR == null) || (tekList.id != m_CR.id))
                {
                    return;
                }
                HttpWebRequest req = tekList.request;
                if (req == null)
                {
                    StopTimer();                 
                    m_Log.Write(Name(), "req is null in CombinedRequest");
                    m_Result = EConnectResult.ErrorException;
                    m_ResultInfo = "Undefined response";
                    Finish();
                    return;
                }
                // With AllowAutoRedirect off, 3xx responses are returned here together with their
                // Location; error statuses throw WebException and end in the catch with
                // ErrorException.
                HttpWebResponse resp = req.EndGetResponse(asyncResult) as HttpWebResponse;
                m_CR.response = resp;
                if (req.HaveResponse)
                {
                    // выставим кукисы ответа для домена
                    if (m_SaveUseCookies && resp.Headers.HasKeys())
                    {
                        // Multiple Set-Cookie headers arrive joined by commas, and attribute
                        // values can contain commas too, so the text is split on ',' and pieces
                        // without '=' in their first part are glued back onto the previous cookie.
                        string setCookie = resp.Headers["Set-Cookie"];
                        if (setCookie != null)
                        {
                            // setted is seeded with the cookies already stored for this domain, so
                            // a cookie name that comes again replaces its stored text instead of
                            // adding a second entry.
                            Hashtable setted = new Hashtable();
                            ArrayList allCookies = m_WebHeaders[m_DomainURL] as ArrayList;
                            if (allCookies == null)
                            {
                                allCookies = new ArrayList();
                            }
                            else
                            {
                                for (int i = 0; i < allCookies.Count; i++)
                                {
                                    object[] cookie = allCookies[i] as object[];
                                    string cookieN = cookie[0] as string;
                                    setted[cookieN] = cookie;
                                }
                            }
                            string curName = "";
                            // For "a=1; x=p, q, b=2" the pieces are "a=1; x=p", " q" and " b=2". "
                            // q" has no '=', so it is appended to cookie a, giving "a=1; x=p, q",
                            // and b is stored as " b=2".
                            foreach (string headerv in setCookie.Split(','))
                            {
                                string header = headerv;
                                // cut the attributes
                                int stripAttrPos = header.IndexOf(";");
                                if (stripAttrPos >= 0)
                                {
                                    header = header.Substring(0, stripAttrPos);
                                }
                                int atrPos = header.IndexOf("=");
                                if (atrPos < 0)
                                {
                                    // A piece without '=' goes to the last named cookie; if none
                                    // is named yet, to the last stored entry. With no stored
                                    // entry, the index -1 throws and the catch reports
                                    // ErrorException.
                                    object[] cookieData = setted[curName] as object[];
                                    if (cookieData == null)
                                    {
                                        cookieData = allCookies[allCookies.Count - 1] as object[];
                                    }
                                    string cValue = cookieData[1] as string;
                                    cValue = cValue + "," + headerv;
                                    cookieData[1] = cValue;
                                    continue;
                                }
                                string name = header.Substring(0, atrPos).Trim();
                                curName = name;
                                object[] curCookieD = setted[name] as object[];
                                if (curCookieD != null)
                                {
                                    curCookieD[1] = headerv;
                                }
                                else
                                {
                                    object[] data = new object[] { name, headerv };
                                    allCookies.Add(data);
                                    setted[name] = data;
                                }
                            }
                            // Stored back under the domain, so the next PrepareAndStart for the
                            // same domain sends these cookies.
                            m_WebHeaders[m_DomainURL] = allCookies;
                        }
                    }
                    string location = resp.Headers["Location"];
                    int maxRedirect = 30;
                    // Up to 30 requests follow Location; when m_RedirectIteration reaches 30, the
                    // response body is read instead.
                    if (location != null && (location != "") && (m_RedirectIteration < maxRedirect))
                    {
                        string relPath = m_RedirectAddress;
                        string domAdr = m_DomainURL;

                        location = location.Trim();
                        // если строка начинается с http:// HTTPS или FTP - то это самостоятельная строка - переадресовываем на нее не обрабатывая дальше
                        int preLoc = location.IndexOf("://");
                        if (preLoc > -1 && preLoc < 8)
                        {
                            m_RedirectAddress = location;
                        }
                        else if (location.StartsWith("/"))
                        {
                            // A root-relative location is joined to the scheme and host, so "/a/b"
                            // becomes m_DomainURL + "/a/b".
                            location = location.TrimStart(new char[] { '/' });
                            m_RedirectAddress = domAdr + @"/" + location;
                        }
                        else
                        {
                            int upDir = 0;
                            while (location.StartsWith("../"))
                            {
                                location = location.Remove(0, 3);
                                upDir++;
                            }
                            // Leading "./" segments are dropped, since they point at the current
                            // directory.
                            for (; location.StartsWith(@"./"); location = location.Remove(0, 2)) ;
                            location = location.TrimStart(new char[] { '/' });
                            {
                                // An address without a path gets its root, so the host is kept.
                                if (relPath.IndexOf('/', relPath.IndexOf("://") + 3) < 0) relPath += "/";
                                // отрезаем последний путь
                                string[] arp = relPath.Split('/');
                                relPath = "";
                                for (int i = 0; i < arp.Length - upDir - 1; i++)
                                {
                                    relPath += arp[i] + @"/";
                                }
                            }
                            m_RedirectAddress = relPath + location;
                        }

                        // The old exchange is closed and m_CR cleared before the next request
                        // starts on this same callback thread; PrepareAndStart installs the new
                        // m_CR.
                        CloseObjects(m_CR);
                        ClearBuffers(m_CR);
                        m_CR = null;
                        PrepareAndStart();
                        return;
                    }
                    // Starts the chunked read of the body; ReadCallBack continues it with the same
                    // CombinedRequest.
                    m_CR.stream = m_CR.response.GetResponseStream();
                    m_CR.buffer = new byte[m_BufferSize];
                    m_CR.stream.BeginRead(m_CR.buffer, 0, m_BufferSize, new AsyncCallback(ReadCallBack), m_CR);
                }
            }
            catch (Exception ex)
            {
                StopTimer();
                m_Log.Write(Name(), String.Format("EXCEPTION on response:\n{0}", ex.ToString()));
                m_Result = EConnectResult.ErrorException;
                m_ResultInfo = ex.Message;
                Finish();
            }
        }

        static void ReadCallBack(IAsyncResult asyncResult)
        {
            // The timer has already reported an outcome for this exchange.
            if (m_IsAlreadyExited)
                return;
            try
            {
                CombinedRequest tekList = asyncResult.AsyncState as CombinedRequest;
                if (tekList == null)
                {
                    StopTimer();
                    m_Log.Write(Name(), "CombinedRequest is null in asyncstate (on read)");
                    m_Result = EConnectResult.ErrorException;
                    m_ResultInfo = "Undefined stream response";
                    Finish();
                    return;
                }
                // Reads of a replaced exchange stop without reporting anything.
                if ((m_CR == null) || (tekList.id != m_CR.id))
                {
                    return;
                }
                if (m_CR.request == null || m_CR.response == null || m_CR.stream == null)
                {
                    StopTimer();
                    m_Log.Write(Name(), "Null values in CombinedRequest (on read)");
                    m_Result = EConnectResult.ErrorException;
                    m_ResultInfo = "Undefined stream response";
                    Finish();
                    return;
                }
                int currentReadLength = m_CR.stream.EndRead(asyncResult);
                // Checked again because the timer can elapse while EndRead is waiting.
                if (m_IsAlreadyExited)
                {
                    return;
                }
                if (currentReadLength > 0)
                {
                    // Each chunk is stored at its exact length so AfterRead can add up the
                    // lengths. Reads of 10000 and then 3500 bytes store a 10000-byte buffer and a
                    // 3500-byte copy, 13500 bytes in total.
                    if (currentReadLength == m_BufferSize)
                    {
                        m_CR.buffers.Add(m_CR.buffer);
                    }
                    else
                    {
                        byte[] newBuffer = new byte[currentReadLength];
                        Array.Copy(m_CR.buffer, 0, newBuffer, 0, currentReadLength);
                        m_CR.buffers.Add(newBuffer);
                    }
                    m_CR.buffer = new byte[m_BufferSize];
                    m_CR.stream.BeginRead(m_CR.buffer, 0, m_BufferSize, new AsyncCallback(ReadCallBack), m_CR);
                }
                else
                {
                    // A read of 0 bytes marks the end of the stream.
                    AfterRead();
                }
            }
            catch (Exception ex)
            {
                StopTimer();
                // The exchange is closed on a read error; m_CR itself is left set.
                CloseObjects(m_CR);
                m_Log.Write(Name(), String.Format("EXCEPTION on read:\n{0}", ex.ToString()));
                m_Result = EConnectResult.ErrorException;
                Finish(); 
            }
        }

        static void AfterRead()
        {
            // Guards against the timer having reported a result just before the read finished.
            if (m_IsAlreadyExited)
                return;
            try
            {
                int result = (int)m_CR.response.ContentLength;
                if (result <= 0)
                {
                    result = 1000000;
                }

                // Two passes: the first adds up the chunk lengths and the second copies the chunks
                // into one array of that size.
                int resultLen = 0;
                for (int i = 0; i < m_CR.buffers.Count; i++)
                {
                    byte[] buffer1 = m_CR.buffers[i] as byte[];
                    resultLen += buffer1.Length;
                }
                byte[] tmpBuffer = new byte[resultLen];
                int offset = 0;
                for (int i = 0; i < m_CR.buffers.Count; i++)
                {
                    byte[] buffer1 = m_CR.buffers[i] as byte[];
                    Array.Copy(buffer1, 0, tmpBuffer, offset, buffer1.Length);
                    offset += buffer1.Length;
                }

                Encoding defaul = Encoding.UTF8;
                // The index of "charset" in Content-Type restricts DefineCharset to names after
                // it; BigEndianUnicode is passed as the value that means "no charset found", so
                // the UTF-8 fallback stays in that case.
                int pos = m_CR.response.ContentType.ToLower().IndexOf("charset");
                Encoding enc = DefineCharset(m_CR.response.ContentType, pos, Encoding.BigEndianUnicode);
                if (enc != Encoding.BigEndianUnicode)
                {
                    defaul = enc;
                }

                Encoding enc1 = Encoding.UTF8;
                // With encC fixed at 3 the body is decoded as Windows-1251; defaul and the
                // meta-tag search apply only to cases 6 and 7.
                int encC = 3;
                string resultData = "";
                switch (encC)
                {
                    case 0: // Unicode
                        enc1 = Encoding.Unicode;
                        break;
                    case 1: // UTF 8
                        enc1 = Encoding.UTF8;
                        break;
                    case 2: // UTF 7
                        enc1 = Encoding.UTF7;
                        break;
                    case 3: // Windows-1251
                        enc1 = Encoding.GetEncoding(1251);
                        break;
                    case 4: // Windows-1252
                        enc1 = Encoding.GetEncoding(1252);
                        break;
                    case 5: // Default
                        enc1 = Encoding.Default;
                        break;
                    case 6: // тот, что определен в ответе http-заголовка
                        enc1 = defaul;
                        break;
                    case 7: // соответствующий ответу, имеющий в своём составе метатег, указывающий кодировку
                        string uresData = Encoding.UTF8.GetString(tmpBuffer, 0, tmpBuffer.Length);
                        enc = GetCharset(uresData, Encoding.BigEndianUnicode);
                        if (enc != Encoding.BigEndianUnicode)
                        {
                            enc1 = enc;
                        }
                        else
                        {
                            enc1 = defaul;
                        }
                        break;
                    default:
                        break;
                }

                MemoryStream dstream = new MemoryStream(tmpBuffer);
                // StreamReader checks for a byte order mark by default, so a BOM in the body
                // overrides enc1.
                StreamReader rdr = new StreamReader(dstream, enc1);
                string respT = rdr.ReadToEnd();

                // Network objects are closed and m_CR cleared before the result is reported, so no
                // later callback sees this exchange.
                CloseObjects(m_CR);
                ClearBuffers(m_CR);
                m_CR = null;
                rdr.Close();
                dstream.Close();

                // The timer is stopped before PrepareResponse so it cannot report ErrorServer
                // after the body has arrived.
                StopTimer();
                PrepareResponse(respT);
            }
            catch (Exception e)
            {
                StopTimer();
                m_Log.Write(Name(), String.Format("EXCEPTION on afterread:\n{0}", e.ToString()));
                m_Result = EConnectResult.ErrorException;
                m_ResultInfo = e.Message;
                Finish();
            }
        }

        /// <summary>
        /// Known names are matched only after startpos, the index of "charset" in the header. A
        /// startpos of -1 allows a match anywhere. Other names are read after '=' up to a
        /// delimiter; an unknown name keeps defenc.
        /// </summary>
        static Encoding DefineCharset(string name, int startpos, Encoding defenc)
        {
            Encoding resenc = defenc;
            // по факту типа данных (исходит из http заголовка)
            int stp = startpos;
            // The branch order is the priority order: 1251 before 1252, and UTF-16 before UTF-8.
            // For "text/html; charset=windows-1251", "charset" is at 11 and "1251" at 27, which is
            // greater than 11, so code page 1251 is chosen.
            if (name.ToLower().IndexOf("1251") > stp)
            // Windows-1251 кириллица
            {
                resenc = Encoding.GetEncoding(1251);
            }
            else if (name.ToLower().IndexOf("1252") > stp)
            // Windows-1252
            {
                resenc = Encoding.GetEncoding(1252);
            }
            else if (name.ToLower().IndexOf("utf16") > stp || name.ToLower().IndexOf("utf-16") > stp)
            // UTF-16
            {
                resenc = Encoding.Unicode;
            }
            else if (name.ToLower().IndexOf("utf8") > stp || name.ToLower().IndexOf("utf-8") > stp)
            // UTF-8
            {
                resenc = Encoding.UTF8;
            }
            else if (name.ToLower().IndexOf("utf7") > stp || name.ToLower().IndexOf("utf-7") > stp)
            // UTF-7
            {
                resenc = Encoding.UTF7;
            }
            else if (name.ToLower().IndexOf("ansi") > stp)
            // Ansi
            {
                resenc = Encoding.Default;
            }
            else
            {
                // Reached for names none of the branches above know, such as "charset=koi8-r". The
                // value between '=' and the next ',', ';', space or quote, or the end of the text,
                // is trimmed of quotes and looked up; GetEncoding throws ArgumentException for an
                // unknown name, and defenc is kept.
                int sposc = name.ToLower().IndexOf("charset", Math.Max(startpos, 0));
                if (sposc < 0)
                {
                    sposc = name.ToLower().IndexOf("encoding", Math.Max(startpos, 0));
                }
                if (sposc >= 0)
                {
                    int spose = name.IndexOf("=", sposc);
                    int sposed = name.IndexOfAny(new char[] { ',', ';', ' ', '"', '\'' }, spose);
                    if (sposed < 0)
                    {
                        sposed = name.Length;
                    }
                    int spos = sposed - spose - 1;
                    // spos is the value's length: with '=' at 7 and the end at 14, 14 - 7 - 1 = 6
                    // characters are taken from index 8.
                    string code = name.Substring(spose + 1, spos);
                    code = code.Trim(new char[] { '"', '\'', ' ' });
                    try { resenc = Encoding.GetEncoding(code); } catch (ArgumentException) { }
                }
            }

            return resenc;
        }

        static Encoding GetCharset(string text, Encoding defenc)
        {
            string CharSet = "";
            {
                // search <meta http-equiv="Content-Type" content="text/html; charset=cp1251" />
                Match res1 = Regex.Match(text, "<meta(?:\\s+|\\s+.*['\\;\\s\"])content\\s*=\\s*['\"].*charset\\s*=\\s*['\"]?([^'\"]+)['\"]?['\"].*>", RegexOptions.IgnoreCase);
                // Group 1 is the charset value inside a meta content attribute.
                string enc1 = res1.Groups[1].Value;

                // search <?xml version="1.0" encoding="cp1251"?>
                Match res2 = Regex.Match(text, "<\\?xml(?:\\s+|\\s+.*['\\;\\s\"])encoding\\s*=\\s*\"([^\"]+)\".*\\?>", RegexOptions.IgnoreCase);
                // Group 1 is the encoding value of an XML declaration.
                string enc2 = res2.Groups[1].Value;

                // When both are present, the value whose text first appears earlier in the
                // document wins.
                if (res1.Success && res2.Success)
                {
                    if (text.IndexOf(enc1) < text.IndexOf(enc2))
                    {
                        CharSet = enc1.ToUpper();
                    }
                    else
                    {
                        CharSet = enc2.ToUpper();
                    }
                }
                else if (res1.Success)
                {
                    CharSet = enc1.ToUpper();
                }
                else if (res2.Success)
                {
                    CharSet = enc2.ToUpper();
                }
            }

            // startpos -1 lets a known name match anywhere in the value; when neither pattern
            // matched, no name is found and defenc is returned.
            Encoding resenc = DefineCharset(CharSet, -1, defenc);

            return resenc;
        }

        /// <summary>
        /// The reply text is only logged. NewVersion becomes an empty string, and Result is
        /// Success.
        /// </summary>
        static void PrepareResponse(string response)
        {
            m_Log.Write(Name(), "response: " + response);
            string newState = "";
            // NewVersion changes from AssemblyVersion to this value only on success.
            m_newVersion = newState;
            m_Result = EConnectResult.Success;
            m_ResultInfo = "";
            // Result is set before Finish, so OnResult handlers see Success.
            Finish();
        }

        /// <summary>
        /// Each close has its own try, so a failing Abort does not keep the stream and response
        /// from being closed; a field is set to null only when its close succeeded.
        /// </summary>
        static void CloseObjects(CombinedRequest cr)
        {
            if (cr != null)
            {
                if (cr.request != null)
                {
                    try
                    {
                        cr.request.Abort();
                        cr.request = null;
                    }
                    catch { }
                }
                if (cr.stream != null)
                {
                    try
                    {
                        cr.stream.Close();
                        cr.stream = null;
                    }
                    catch { }
                }
                if (cr.response != null)
                {
                    try
                    {
                        cr.response.Close();
                        cr.response = null;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Sets buffers to null, so the CombinedRequest cannot collect data afterwards; callers
        /// clear m_CR right after this.
        /// </summary>
        static void ClearBuffers(CombinedRequest cr)
        {
            if (cr != null)
            {
                if (cr.buffers != null)
                {
                    cr.buffers.Clear();
                    cr.buffers = null;
                }
                cr.buffer = null;
            }
        }

        /// <summary>
        /// Holds AssemblyVersion until a successful reply sets it in PrepareResponse.
        /// </summary>
        static string m_newVersion = AssemblyVersion;
        public static string NewVersion
        {
            get { return m_newVersion; }
        }

        /// <summary>
        /// Meaningful after OnResult; before that, and during a run, it holds the previous run's
        /// value or None.
        /// </summary>
        public static EConnectResult Result
        {
            get { return m_Result; }
        }

        public static string ResultInfo
        {
            get { return m_ResultInfo; }
        }
    }
}
