/*
 * Serializable proxy settings: a mode plus the address, port (8080 by default), login and
 * password, with the strings starting empty.
 */
using System;

namespace SipGsmServiceLib.Activation.Components
{
    [Serializable]
    public class AInetConnection
    {
        public EAProxyMode ProxyMode;

        public string ProxyAddress = "";
        public int ProxyPort = 8080;
        public string ProxyLogin = "";
        public string ProxyPassword = "";
    }
}
