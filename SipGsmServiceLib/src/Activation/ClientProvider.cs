/*
 * Handles this machine's license: it builds a registration request code from hardware data,
 * fetches a license from the activation server over HTTP, decrypts and checks license bytes, and
 * stores the license file plus a summary in database settings. License bytes only open with a key
 * derived from this machine's hardware code, so a license taken to another machine fails to load.
 * Server access goes through internal_TryConnectAServer, which tries up to three proxy setups,
 * each running a reachability probe and a POST to the activation gate through
 * internal_HttpExchange on one shared TcpConnection. The product code and type given to
 * System_GetActivation are kept in static fields and reused by System_SaveLicense as fallbacks, so
 * those two calls share state and are expected in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Text;
using System.Management;
using System.Globalization;
using System.IO;
using System.Web;
using SipGsmServiceLib.Activation.Classes;
using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Tcp;
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Activation
{
    /// <summary>
    /// Provider of operation with activated clients
    /// </summary>
    public static class ClientProvider
    {
        /// <summary>
        /// Product code and type from the last System_GetActivation call; System_SaveLicense stores
        /// them when the license it saves cannot be loaded. They start at code 104, type 1, the
        /// values of the full variant in System_Product_GetInfo.
        /// </summary>
        private static int m_ActivateTime_ProductCode = 104;
        private static int m_ActivateTime_ProductType = 1;

        #region System methods
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static int System_CheckLicFile()
        {
            // Returns 0 when the file exists and 1 when it is missing, so callers compare with 0
            // rather than treating the result as a bool; License_GetInfo and License_GetInfoFull
            // rely on this.
            return ((File.Exists(CommonSettings.LicInfoFilepath)) ? (0) : (1));
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static CProductInfo System_Product_GetInfo()
        {
            // Builds a parent product with two variants: the parent and the full variant share
            // code 104 and differ by type (0 and 1), while the trial variant has its own code 105
            // with type 2.
            CProductInfo pinfo_sip = new CProductInfo();
            pinfo_sip.ProductCode = 104;
            pinfo_sip.ProductName = "Lanvaria SIP-GSM";
            pinfo_sip.ProductDescr = "";
            pinfo_sip.ProductType = 0;

            CProductInfo pinfo_full = new CProductInfo();
            pinfo_full.ProductCode = 104;
            pinfo_full.ProductType = 1;
            pinfo_full.ProductName = "Lanvaria SIP-GSM Full";
            // LangHash.Get is given a key and a fallback text for each hint and description.
            pinfo_full.ProductHint = LangHash.Get("activation.mode.oktellfull_hint", "с регистрационным кодом");
            pinfo_full.ProductDescr = LangHash.Get("activation.mode.oktellfull_descr", "Полная версия поставляется с регистрационным сертификатом пользователя системы. Состав лицензии определяется сертификатом и подгружается с интернет-сервера в момент проведения активации. Осуществляется привязка к компьютеру.");

            CProductInfo pinfo_trial = new CProductInfo();
            pinfo_trial.ProductCode = 105;
            pinfo_trial.ProductType = 2;
            pinfo_trial.ProductName = "Lanvaria SIP-GSM Trial";
            pinfo_trial.ProductHint = LangHash.Get("activation.mode.oktelltrial_hint", "14-дневная версия");
            pinfo_trial.ProductDescr = LangHash.Get("activation.mode.oktelltrial_descr", "Тестовая версия является полнофункциональной рабочей версией с ограничением по времени эксплуатации в 14 дней с момента активации. Поддерживает работу 1 канала. Предоставляет возможность полноценно использовать все имеющиеся функции.");

            // The full and trial variants are attached only when the parent has no sub-product
            // list yet.
            if (pinfo_sip.SubProducts == null)
            {
                pinfo_sip.SubProducts = new CProductInfo[]
				{
					pinfo_full, pinfo_trial
				};
            }

            return pinfo_sip;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static int System_CheckDongle()
        {
            // Fixed result of 0; no dongle is queried here.
            return 0;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static string System_GetHWCode()
        {
            int cresult = 0;
            // The extra value returned through cresult is ignored. Only the first 24 characters
            // are returned, the same cut internal_OpenLicFile makes before hashing, so both derive
            // the same MD5 key from this string.
            string strres = WMI.GetHWCodeSimple_A(ref cresult);
            return strres.Substring(0, 24);
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static string System_GetActivation(int hwmode, int dongle, object[] productinfo)
        {
            // hwmode and dongle are not read. productinfo must hold at least two boxed ints,
            // product code then product type; with fewer elements an empty string comes back, and
            // an element that is not a boxed int makes the cast throw.
            ActivationCode acode = new ActivationCode();
            if (productinfo == null || productinfo.Length < 2)
            {
                return "";
            }
            int product_code = (int)productinfo[0];
            int product_type = (int)productinfo[1];

            // Kept for System_SaveLicense, which falls back to these values when the license it
            // saves does not load.
            m_ActivateTime_ProductCode = product_code;
            m_ActivateTime_ProductType = product_type;

            int cc = 0;
            string hwinfo = "";
            hwinfo = WMI.GetHWCodeSimple_A(ref cc);
            // Unlike System_GetHWCode, the whole hardware string goes in here, together with the
            // count from the WMI call. product_type is cast straight to ActivationCode.ERegMode,
            // so type 2 selects the enum member whose value is 2.
            return acode.GenerateRegCode((ActivationCode.ERegMode)product_type, hwinfo, product_code, cc, true);
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static bool System_CheckLicFile(CFileData fd)
        {
            // Validity means the bytes decrypt on this machine and pass the xml check in
            // internal_OpenLicFile; the decrypted text is discarded.
            string result = "";
            return internal_OpenLicFile(fd, ref result);
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static string System_OpenLicFile(CFileData fd)
        {
            // Empty string stands for any failure, so callers cannot tell a bad file from an
            // exception.
            string result = "";
            if (internal_OpenLicFile(fd, ref result))
            {
                return result;
            }
            return "";
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static bool System_SaveLicense(CFileData fd)
        {
            // Nothing is written unless the bytes decrypt on this machine; only then is the file
            // stored and its summary copied to settings.
            if (!System_CheckLicFile(fd))
            {
                return false;
            }
            if (!internal_SaveGoodLicense(fd))
            {
                return false;
            }

            //------------------------
            int ccode = m_ActivateTime_ProductCode;
            int ctype = m_ActivateTime_ProductType;

            LXmlFile license = new LXmlFile();
            string s_hw_code = ClientProvider.System_GetHWCode();
            // Same key as in internal_OpenLicFile: the MD5 of the 24-character hardware code.
            string s_hw_md5 = Crypt.GetMD5(s_hw_code);
            // A load result of 0 means success; only then do the license's own product code and
            // type replace the values remembered from System_GetActivation.
            if (license.LoadFromArray(fd.Bytes, s_hw_md5) == 0)
            {
                ccode = license.Registration.GeneralProductCode;
                ctype = license.Registration.GeneralProductType;
            }
            //------------------------
            Hashtable dbsvalues_hwa = new Hashtable();
            dbsvalues_hwa["HWAProductCode"] = ccode;
            dbsvalues_hwa["HWAProductType"] = ctype;
            dbsvalues_hwa["HWARegistration"] = license.Registration.Serial;
            dbsvalues_hwa["HWACompanyName"] = license.Registration.CompanyName;
            dbsvalues_hwa["HWACompanyCity"] = license.Registration.CompanyCity;
            dbsvalues_hwa["HWACompanyPhone"] = license.Registration.CompanyPhone;
            dbsvalues_hwa["HWACompanyEmail"] = license.Registration.CompanyEmail;
            DB.Settings_SaveSeveralDirect(dbsvalues_hwa);
            //------------------------

            return true;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static bool System_DeleteLicFile()
        {
            // A missing file counts as success; false comes only from an exception while deleting.
            return internal_DeleteLicFile();
        }
        #endregion System methods

        #region Connect to A-Server

        #region Base
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static CAServerConnectInfo System_TryConnectAServer(Hashtable query, Hashtable conninfo)
        {
            // Fixed hardware mode 2 and dongle 0 for a manual request; System_TryAutoConfirmForce
            // passes values derived from the installed license instead.
            Hashtable codes = new Hashtable();
            codes["hwmode"] = (int)2;
            codes["dongle"] = (int)0;

            return internal_TryConnectAServer(query, conninfo, codes);
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static CAServerConnectInfo internal_TryConnectAServer(Hashtable query, Hashtable conninfo, Hashtable codes)
        {
            // Tries connection setups in this order: the caller's proxy settings, a direct
            // connection, then a default CHttpConnectionInfo, skipping any whose hash key was
            // already tried. It returns at the first setup where either the probe or the gate
            // exchange succeeded, so a reachable probe site alone is enough to stop the search
            // even if the gate failed.
            CAServerConnectInfo result = new CAServerConnectInfo();
            // Holds the result of the caller's proxy attempt, so when every setup fails the report
            // describes that attempt rather than a later fallback.
            CAServerConnectInfo somegood = null;
            CHttpConnectionInfo conn = null;
            // One TcpConnection serves every attempt and is disposed in finally whatever the
            // outcome.
            TcpConnection tcp = new TcpConnection();
            // Maps connection hash keys to true so that an identical setup is not tried twice.
            Hashtable tested = new Hashtable();
            try
            {
                string s_content = "";
                // The body is key=value pairs joined by &, each value passed through
                // Crypt.ToUrlB64: first the local time formatted dd.MM.yyyy HH:mm:ss, then a fixed
                // version value, then every entry of query in Hashtable enumeration order. A null
                // query or a null value throws, which the general catch turns into ReceiveError.
                s_content += "_dt=" + Crypt.ToUrlB64(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                s_content += "&_version=" + Crypt.ToUrlB64("100525");
                foreach (DictionaryEntry esd in query)
                {
                    s_content += $"&{esd.Key}={Crypt.ToUrlB64(esd.Value.ToString())}";
                }
                byte[] content = Encoding.UTF8.GetBytes(s_content);

                // The caller's proxy is used only when conninfo has entries. Each setting falls
                // back to a default when missing or of another type: no proxy, empty address, port
                // 80, empty login and password; for example a port given as the string "3128" is
                // ignored and 80 is used.
                if (conninfo != null && conninfo.Count > 0)
                {
                    conn = new CHttpConnectionInfo();

                    object o_proxymode = conninfo["mode"];
                    conn.ProxyMode = CHttpConnectionInfo.EProxyMode.None;
                    if (o_proxymode is int)
                    {
                        conn.ProxyMode = (CHttpConnectionInfo.EProxyMode)((int)o_proxymode);
                    }

                    object o_proxyaddr = conninfo["proxyaddress"];
                    conn.ProxyDomain = "";
                    if (o_proxyaddr is string)
                    {
                        conn.ProxyDomain = (string)o_proxyaddr;
                    }

                    object o_proxyport = conninfo["proxyport"];
                    conn.ProxyPort = 80;
                    if (o_proxyport is int)
                    {
                        // The cast to ushort wraps an int above 65535, e.g. 65616 becomes 80.
                        conn.ProxyPort = (ushort)((int)o_proxyport);
                    }

                    object o_proxylogin = conninfo["proxylogin"];
                    conn.ProxyLogin = "";
                    if (o_proxylogin is string)
                    {
                        conn.ProxyLogin = (string)o_proxylogin;
                    }

                    object o_proxypass = conninfo["proxypass"];
                    conn.ProxyPass = "";
                    if (o_proxypass is string)
                    {
                        conn.ProxyPass = (string)o_proxypass;
                    }

                    // On this first attempt the result is kept in somegood whether or not it
                    // succeeded.
                    result = internal_TryGetLicense(tcp, conn, codes, content);
                    somegood = result;
                    if (result.resGoogle == EHttpConnectionResult.Success || result.resLanvaria == EHttpConnectionResult.Success)
                    {
                        return result;
                    }
                    // Marked as tried so the next steps skip an identical setup; a conninfo with
                    // mode None yields the same key as the direct attempt below, which is then
                    // skipped.
                    tested[internal_GetConnHashkey(conn)] = true;
                }

                conn = new CHttpConnectionInfo();
                conn.ProxyMode = CHttpConnectionInfo.EProxyMode.None;
                if (!tested.Contains(internal_GetConnHashkey(conn)))
                {
                    result = internal_TryGetLicense(tcp, conn, codes, content);
                    if (result.resGoogle == EHttpConnectionResult.Success || result.resLanvaria == EHttpConnectionResult.Success)
                    {
                        return result;
                    }
                    tested[internal_GetConnHashkey(conn)] = true;
                }

                // A fresh CHttpConnectionInfo keeps its default proxy mode; when that default is
                // None its key equals the direct attempt's and this step is skipped.
                conn = new CHttpConnectionInfo();
                if (!tested.Contains(internal_GetConnHashkey(conn)))
                {
                    result = internal_TryGetLicense(tcp, conn, codes, content);
                    if (result.resGoogle == EHttpConnectionResult.Success || result.resLanvaria == EHttpConnectionResult.Success)
                    {
                        return result;
                    }
                    tested[internal_GetConnHashkey(conn)] = true;
                }

                // With no success anywhere, the caller-proxy result is preferred over the last
                // fallback result.
                if (somegood != null)
                {
                    return somegood;
                }

                return result;
            }
            catch (SocketException)
            {
                // Socket errors mark both the probe and the gate as ReceiveError with matching
                // text; result may still hold other fields from an earlier attempt.
                result.resGoogle = EHttpConnectionResult.ReceiveError;
                result.resGoogleStr = CConnectionErrorText.GetText(result.resGoogle);

                result.resLanvaria = EHttpConnectionResult.ReceiveError;
                result.resLanvariaStr = CConnectionErrorText.GetText(result.resLanvaria);
                return result;
            }
            catch
            {
                // Any other exception is reported the same way as a socket error.
                result.resGoogle = EHttpConnectionResult.ReceiveError;
                result.resGoogleStr = CConnectionErrorText.GetText(result.resGoogle);

                result.resLanvaria = EHttpConnectionResult.ReceiveError;
                result.resLanvariaStr = CConnectionErrorText.GetText(result.resLanvaria);
                return result;
            }
            finally
            {
                tcp.Dispose();
            }
        }
        #endregion

        #region File
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static string internal_GetConnHashkey(CHttpConnectionInfo conn)
        {
            // Identifies a connection setup as text: the numeric proxy mode alone for no proxy,
            // plus address and port joined by ### for a proxy, plus login and password after %%%
            // for the two base-auth modes. Example: an HTTP proxy with base auth at address h,
            // port 3128, login u, password p gives <mode>###h###3128%%%u###p.
            string data = ((int)conn.ProxyMode).ToString();
            if (conn.ProxyMode != CHttpConnectionInfo.EProxyMode.None)
            {
                data += "###" + conn.ProxyDomain + "###" + conn.ProxyPort;
                switch (conn.ProxyMode)
                {
                    case CHttpConnectionInfo.EProxyMode.UseHttpBaseAuth:
                    case CHttpConnectionInfo.EProxyMode.UseSocks5BaseAuth:
                        data += "%%%" + conn.ProxyLogin + "###" + conn.ProxyPass;
                        break;
                }
            }
            return data;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static CAServerConnectInfo internal_TryGetLicense
            (TcpConnection tcp, CHttpConnectionInfo conn, Hashtable codes, byte[] content)
        {
            // Runs one connection setup: a reachability probe against google.ru, with ya.ru tried
            // if it fails, then the POST to the activation gate. The gate is contacted whatever
            // the probe's outcome, and both outcomes are stored with their texts.
            CAServerConnectInfo result = new CAServerConnectInfo();
            result.TotalSuccess = false;

            EHttpConnectionResult conngoogle = EHttpConnectionResult.Aborted;
            EHttpConnectionResult connphp = EHttpConnectionResult.Aborted;

            conngoogle = internal_CheckHttpGoogle(tcp, conn);
            if (conngoogle != EHttpConnectionResult.Success)
            {
                conngoogle = internal_CheckHttpYandex(tcp, conn);
            }

            // content goes in as the request body and comes back holding the response body.
            connphp = internal_CheckHttpActTS(tcp, conn, ref content);

            result.resGoogle = conngoogle;
            result.resGoogleStr = CConnectionErrorText.GetText(conngoogle);

            result.resLanvaria = connphp;
            result.resLanvariaStr = CConnectionErrorText.GetText(connphp);

            // Only a gate exchange that succeeded with HTTP 200 is parsed. The body is classified
            // by its prefix: _error carries a coded server error, ERROR a plain-text gate error,
            // anything else is treated as license bytes.
            if (connphp == EHttpConnectionResult.Success)
            {
                string mess = Encoding.UTF8.GetString(content);
                result.Content = content;
                if (mess.StartsWith("_error"))
                {
                    // The code is the URL-base64 value between _errorcode= and the next &_; for
                    // ...&_errorcode=X&_more it takes X, decodes it, parses it as a number and
                    // casts it to EActivationServerError. Text that does not parse yields 0, since
                    // TryParse overwrites the -1 start value.
                    string key_errorcode = "_errorcode=";
                    int ipos = mess.IndexOf(key_errorcode);
                    string mess2 = mess.Remove(0, ipos + key_errorcode.Length);
                    ipos = mess2.IndexOf("&_");
                    mess2 = mess2.Substring(0, ipos);
                    string deconvert2 = Crypt.FromUrlB64(mess2);
                    double _double = -1;
                    Double.TryParse(deconvert2, NumberStyles.Any, null, out _double);
                    int errnum = (int)_double;
                    result.srvError = (EActivationServerError)errnum;
                    result.srvErrorStr = CConnectionErrorText.GetText((EActivationServerError)errnum);
                }
                else if (mess.StartsWith("ERROR"))
                {
                    // Long replies are shortened for display: above 100 characters the first 50
                    // are kept plus the total length, e.g. a 240-character reply becomes its first
                    // 50 characters followed by ... [240].
                    string tshort = mess;
                    if (mess.Length > 100)
                    {
                        tshort = mess.Substring(0, 50) + $"... [{mess.Length}]";
                    }
                    result.srvError = EActivationServerError.GateError;
                    string trtext = CConnectionErrorText.GetText(EActivationServerError.GateError);
                    // The GateError text is used as a format string with the shortened reply as
                    // argument 0.
                    result.srvErrorStr = String.Format(trtext, tshort);
                }
                else
                {
                    // A non-error body counts as success only if it decrypts on this machine;
                    // otherwise it is downgraded to ResultError. result.License receives the
                    // decrypted text filled in by internal_OpenLicFile.
                    result.srvError = EActivationServerError.Success;
                    result.TotalSuccess = true;
                    string unpackerr = "";
                    CFileData fd = new CFileData();
                    fd.Bytes = content;
                    // This wrapper exists only in memory to feed internal_OpenLicFile; nothing is
                    // written to disk here.
                    fd.Name = "lic.code";
                    fd.Size = content.Length;
                    fd.LastWrite = DateTime.Now;
                    result.IsUnpacked = internal_OpenLicFile(fd, ref unpackerr);
                    result.License = unpackerr;
                    if (!result.IsUnpacked)
                    {
                        result.TotalSuccess = false;
                        result.srvError = EActivationServerError.ResultError;
                        result.srvErrorStr = CConnectionErrorText.GetText(EActivationServerError.ResultError);
                    }
                }
            }

            return result;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static EHttpConnectionResult internal_CheckHttpGoogle(TcpConnection tcp, CHttpConnectionInfo baseconn)
        {
            // Host fields are set on the object returned by GetClone rather than on baseconn,
            // which the gate request also starts from.
            CHttpConnectionInfo conn = baseconn.GetClone();
            conn.HostDomain = "google.ru";
            conn.HostPage = "http://www.google.ru";
            conn.HostPort = 80;
            conn.HostUseBaseAuth = false;

            StringCollection headers = new StringCollection();
            byte[] content = null;
            // A bare HTTP/1.0 GET with Host and User-Agent lines and no body. Success needs both a
            // successful exchange and a 200 status in the returned headers, otherwise
            // HostResponseError.
            headers.Add($"GET {conn.HostPage} HTTP/1.0");
            headers.Add($"Host: {conn.HostDomain}");
            headers.Add($"User-Agent: {"Lanvaria"}");

            // headers goes in as the request lines and comes back as the response headers, which
            // CheckResult then inspects.
            var hresult = internal_HttpExchange(tcp, conn, ref headers, ref content);

            if (hresult != EHttpConnectionResult.Success)
            {
                return hresult;
            }
            else
            {
                if (!tcp.CheckResult(headers, TcpConnection.http_200OK))
                {
                    return EHttpConnectionResult.HostResponseError;
                }
            }
            return hresult;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static EHttpConnectionResult internal_CheckHttpYandex(TcpConnection tcp, CHttpConnectionInfo baseconn)
        {
            // Same probe as internal_CheckHttpGoogle, aimed at a second public site and run only
            // when the first probe failed.
            CHttpConnectionInfo conn = baseconn.GetClone();
            conn.HostDomain = "ya.ru";
            conn.HostPage = "http://www.yandex.ru";
            conn.HostPort = 80;
            conn.HostUseBaseAuth = false;

            StringCollection headers = new StringCollection();
            byte[] content = null;
            headers.Add($"GET {conn.HostPage} HTTP/1.0");
            headers.Add($"Host: {conn.HostDomain}");
            headers.Add($"User-Agent: {"Lanvaria"}");

            var hresult = internal_HttpExchange(tcp, conn, ref headers, ref content);

            if (hresult != EHttpConnectionResult.Success)
            {
                return hresult;
            }
            else
            {
                if (!tcp.CheckResult(headers, TcpConnection.http_200OK))
                {
                    return EHttpConnectionResult.HostResponseError;
                }
            }
            return hresult;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static EHttpConnectionResult internal_CheckHttpSyvovan(TcpConnection tcp, CHttpConnectionInfo baseconn)
        {
            // Same probe shape as the other two, aimed at a third host.
            CHttpConnectionInfo conn = baseconn.GetClone();
            conn.HostDomain = "vendor.example";
            conn.HostPage = "http://www.vendor.example";
            conn.HostPort = 80;
            conn.HostUseBaseAuth = false;

            StringCollection headers = new StringCollection();
            byte[] content = null;
            headers.Add($"GET {conn.HostPage} HTTP/1.0");
            headers.Add($"Host: {conn.HostDomain}");
            headers.Add($"User-Agent: {"Lanvaria"}");

            var hresult = internal_HttpExchange(tcp, conn, ref headers, ref content);

            if (hresult != EHttpConnectionResult.Success)
            {
                return hresult;
            }
            else
            {
                if (!tcp.CheckResult(headers, TcpConnection.http_200OK))
                {
                    return EHttpConnectionResult.HostResponseError;
                }
            }
            return hresult;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static EHttpConnectionResult internal_CheckHttpActTS(TcpConnection tcp, CHttpConnectionInfo baseconn, ref byte[] content)
        {
            // Each activation-server setting falls back to a built-in default when null or empty.
            // The port text is parsed as a double and cast to ushort, so "8080" gives 8080, while
            // text that does not parse leaves dport at 0 because TryParse overwrites it.
            string sdomain = CommonSettings.ActivationServerDomain;
            if (sdomain == null || sdomain == "")
            {
                sdomain = "activate.vendor.example";
            }
            double dport = 80;
            string sport = CommonSettings.ActivationServerPort;
            if (sport == null || sport == "")
            {
                sport = "80";
            }
            Double.TryParse(sport, NumberStyles.Any, null, out dport);

            string sgate = CommonSettings.ActivationServerPage;
            if (sgate == null || sgate == "")
            {
                sgate = "http://activate.vendor.example/gate";
            }

            CHttpConnectionInfo conn = baseconn.GetClone();
            conn.HostDomain = sdomain;
            conn.HostPage = sgate;
            conn.HostPort = (ushort)dport;
            conn.HostUseBaseAuth = false;

            StringCollection headers = new StringCollection();
            // POST request line with the full gate URL; the body is the content passed by ref, and
            // on return content holds the server's reply.
            headers.Add($"POST {conn.HostPage} HTTP/1.0");
            headers.Add($"Host: {conn.HostDomain}");
            headers.Add($"User-Agent: {"Lanvaria"}");

            var hresult = internal_HttpExchange(tcp, conn, ref headers, ref content);

            if (hresult != EHttpConnectionResult.Success)
            {
                return hresult;
            }
            else
            {
                if (!tcp.CheckResult(headers, TcpConnection.http_200OK))
                {
                    return EHttpConnectionResult.HostResponseError;
                }
            }
            return hresult;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static EHttpConnectionResult internal_HttpExchange(TcpConnection tcp, CHttpConnectionInfo conn, ref StringCollection headers, ref byte[] content)
        {
            // Prepares the connection (including any proxy), sends headers and body with timeout
            // value 10000, reads the reply into headers and content, then drains the socket. After
            // success the socket is closed gracefully; after any failure it is closed outright.
            TcpLog.Write("---------- Preparing http query ----------");
            EHttpConnectionResult pfresult = tcp.PrepareConnection(conn);
            if (pfresult == EHttpConnectionResult.Success)
            {
                tcp.Sock_WriteHttpDataAsync(conn.sockActive, headers, content, 10000);
                if (pfresult == EHttpConnectionResult.Success)
                {
                    pfresult = tcp.Sock_ReadHttpDataAsync
                        (conn.sockActive, 10000, ref headers, ref content);
                    if (pfresult == EHttpConnectionResult.Success)
                    {
                        // Reads out the remainder of the stream before the graceful close below.
                        tcp.Sock_ReadToEnd(conn.sockActive);
                    }
                }
            }

            if (pfresult == EHttpConnectionResult.Success)
            {
                tcp.SocketGracefulClosing1(conn.sockActive);
            }
            else
            {
                tcp.SocketClosing(conn.sockActive);
            }

            TcpLog.Write("---------- Operation complete ----------");

            return pfresult;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static bool System_TryAutoConfirmForce(Hashtable conn)
        {
            // Renews the installed license: sends its serial and activation code with operation
            // mode 2 and replaces the license file only if the reply loads on this machine and its
            // StopPeriod is not earlier than the current one. false covers a missing or unloadable
            // license, a failed server exchange and a shorter term alike.
            LXmlFile oLic = License_GetInfoFull();
            if (oLic == null)
            {
                return false;
            }

            string sActCode = oLic.Registration.ActivationCode;
            string sRegNum = oLic.Registration.Serial.ToString();
            // HWType 11 maps to hardware mode 1, any other value to 2; the dongle id text is
            // parsed as a number, 0 when it does not parse.
            int xHwCode = 2;
            if (oLic.Registration.HWType == 11)
            {
                xHwCode = 1;
            }

            double d_dongleid = 0;
            Double.TryParse(oLic.Registration.DongleId9, NumberStyles.Any, null, out d_dongleid);

            // These values are encoded by internal_TryConnectAServer together with the timestamp
            // and version pairs.
            Hashtable hash_query = new Hashtable
			{
				["_operationmode"] = "2",
				["_reg"] = sRegNum,
				["_acode"] = sActCode,
			};

            Hashtable codes = new Hashtable
			{
				["hwmode"] = xHwCode,
				["dongle"] = (int)d_dongleid
			};

            CAServerConnectInfo except = internal_TryConnectAServer(hash_query, conn, codes);
            if (except.TotalSuccess)
            {
                string s_hw_code = ClientProvider.System_GetHWCode();
                string s_hw_md5 = Crypt.GetMD5(s_hw_code);
                LXmlFile license = new LXmlFile();
                // Loaded with the same MD5 hardware key as the installed file; a nonzero result
                // means the reply is not valid for this machine.
                int conloadres = license.LoadFromArray(except.Content, s_hw_md5);
                if (conloadres != 0)
                {
                    return false;
                }

                // Equal periods are accepted, so receiving the same term again still rewrites the
                // file.
                if (license.Registration.StopPeriod < oLic.Registration.StopPeriod)
                {
                    return false;
                }

                CFileData fd = new CFileData();
                fd.Bytes = except.Content;
                fd.Size = except.Content.Length;
                fd.LastWrite = DateTime.Now;
                fd.Name = "lanvaria.code";
                if (!internal_SaveGoodLicense(fd))
                {
                    return false;
                }

                Hashtable dbsvalues_hwa = new Hashtable
				{
					["HWAProductCode"] = null, 
                    ["HWAProductType"] = null
				};
                // Product code and type are read from settings and then replaced by the values
                // from the old license before saving; serial and company details come from the new
                // license.
                DB.Settings_LoadSeveralDirect(dbsvalues_hwa);
                object o_ccode = dbsvalues_hwa["HWAProductCode"];
                object o_ctype = dbsvalues_hwa["HWAProductType"];
                int ccode = 0;
                if (o_ccode is int)
                {
                    ccode = (int)o_ccode;
                }
                int ctype = 0;
                if (o_ctype is int)
                {
                    ctype = (int)o_ctype;
                }

                ccode = oLic.Registration.GeneralProductCode;
                ctype = oLic.Registration.GeneralProductType;

                dbsvalues_hwa["HWAProductCode"] = ccode;
                dbsvalues_hwa["HWAProductType"] = ctype;
                dbsvalues_hwa["HWARegistration"] = license.Registration.Serial;
                dbsvalues_hwa["HWACompanyName"] = license.Registration.CompanyName;
                dbsvalues_hwa["HWACompanyCity"] = license.Registration.CompanyCity;
                dbsvalues_hwa["HWACompanyPhone"] = license.Registration.CompanyPhone;
                dbsvalues_hwa["HWACompanyEmail"] = license.Registration.CompanyEmail;
                // Same seven keys that System_SaveLicense writes and License_GetInfoFromDB reads.
                DB.Settings_SaveSeveralDirect(dbsvalues_hwa);

                return true;
            }
            else
            {
                return false;
            }
        }
        //-----------------------------------------------------------------------
        #endregion File

        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static string License_GetInfo()
        {
            // Returns the decrypted license XML text, or a marker string: EMPTY when the file is
            // absent, ERROR1 when it does not load with this machine's key, ERROR2 when an
            // exception is thrown.
            if (System_CheckLicFile() == 0)
            {
                try
                {
                    string s_data_filepath = CommonSettings.LicFilepath;
                    string s_hw_code = ClientProvider.System_GetHWCode();
                    string s_hw_md5 = Crypt.GetMD5(s_hw_code);
                    LXmlFile license = new LXmlFile();
                    if (license.LoadFromFile(s_data_filepath, s_hw_md5) == 0)
                    {
                        return license.XmlText;
                    }
                    else return "ERROR1";
                }
                catch
                {
                    return "ERROR2";
                }
            }
            else return "EMPTY";
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static LXmlFile License_GetInfoFull()
        {
            // Same load as License_GetInfo, but returns the LXmlFile object; null covers an absent
            // file, a failed load and an exception alike.
            if (System_CheckLicFile() == 0)
            {
                try
                {
                    string s_data_filepath = CommonSettings.LicFilepath;
                    string s_hw_code = ClientProvider.System_GetHWCode();
                    string s_hw_md5 = Crypt.GetMD5(s_hw_code);
                    LXmlFile license = new LXmlFile();
                    if (license.LoadFromFile(s_data_filepath, s_hw_md5) == 0)
                    {
                        return license;
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
            else return null;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static LRegInfo License_GetInfoFromDB()
        {
            // Each key starts as null; after the load a value is used only if it has the expected
            // type (int or string), otherwise the LRegInfo default stays.
            Hashtable dbsvalues_hwa = new Hashtable
			{
				["HWAProductCode"] = null, 
                ["HWAProductType"] = null, 
                ["HWARegistration"] = null,
				["HWACompanyName"] = null, 
                ["HWACompanyCity"] = null, 
                ["HWACompanyPhone"] = null, 
                ["HWACompanyEmail"] = null
			};

            DB.Settings_LoadSeveralDirect(dbsvalues_hwa);

            object o_ccode = dbsvalues_hwa["HWAProductCode"];
            object o_ctype = dbsvalues_hwa["HWAProductType"];
            object o_reg = dbsvalues_hwa["HWARegistration"];
            object o_name = dbsvalues_hwa["HWACompanyName"];
            object o_city = dbsvalues_hwa["HWACompanyCity"];
            object o_phone = dbsvalues_hwa["HWACompanyPhone"];
            object o_email = dbsvalues_hwa["HWACompanyEmail"];

            LRegInfo result = new LRegInfo();
            try
            {
                if (o_reg is int)
                {
                    result.Serial = (int)o_reg;
                }
                // HWMode and Dongle are fixed at 2 and 0, the same values System_TryConnectAServer
                // sends, rather than read from settings.
                result.HWMode = 2;
                result.Dongle = 0;
                if (o_ccode is int)
                {
                    result.ProductCode = (int)o_ccode;
                }
                if (o_ctype is int)
                {
                    result.ProductType = (int)o_ctype;
                }
                if (o_name is string)
                {
                    result.CompanyName = (string)o_name;
                }
                if (o_city is string)
                {
                    result.CompanyCity = (string)o_city;
                }
                if (o_phone is string)
                {
                    result.CompanyPhone = (string)o_phone;
                }
                if (o_email is string)
                {
                    result.CompanyEmail = (string)o_email;
                }
            }
            catch
            {
            }
            return result;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public static int License_GetDongleHW()
        {
            // Fixed result of 0.
            return 0;
        }
        #region Other

        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static bool internal_SaveGoodLicense(CFileData fd)
        {
            try
            {
                // The file is made writable first because a previous save left it read-only; after
                // writing it is marked read-only, hidden and archive again. Any exception,
                // including one from the write, gives false.
                string path = CommonSettings.LicFilepath;
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                }
                FileOperator.PutFileToPath(path, fd);
                File.SetAttributes(path, FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.Archive);
                return true;
            }
            catch
            {
            }
            return false;
        }
        #endregion Other
        #endregion Connect to A-Server

        #region Read from file
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static bool internal_OpenLicFile(CFileData fd, ref string result)
        {
            try
            {
                // The key is the MD5 of the first 24 characters of the WMI hardware code, matching
                // System_GetHWCode. The bytes are read as UTF-8 text, and success needs
                // DecryptInfo to return true and IndexOf("xml") on the result to be below 10; any
                // exception gives false.
                int cinfo = 0;
                string codes = WMI.GetHWCodeSimple_A(ref cinfo);
                string scode = codes.Substring(0, 24);
                string smd5 = Crypt.GetMD5(scode);

                LXmlFile file = new LXmlFile();

                if (file.DecryptInfo(Encoding.UTF8.GetString(fd.Bytes), smd5, ref result))
                {
                    if (result.IndexOf("xml") < 10)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
            }
            return false;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        private static bool internal_DeleteLicFile()
        {
            try
            {
                // Attributes are cleared first because the saved file is read-only and hidden; a
                // missing file counts as success and only an exception returns false.
                if (File.Exists(CommonSettings.LicFilepath))
                {
                    File.SetAttributes(CommonSettings.LicFilepath, FileAttributes.Normal);
                    File.Delete(CommonSettings.LicFilepath);
                }

                return true;
            }
            catch
            {
            }
            return false;
        }
        #endregion Read from file
    }
}
