/*
 * Holds the settings for one HTTP connection: target host, port and page, optional host basic
 * authentication, outbound proxy mode with its credentials, a timeout, and the socket and
 * endpoints in use. GetClone copies only the settings, so a copy can be used for a new connection
 * without sharing the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SipGsmServiceLib.Tcp
{
    public class CHttpConnectionInfo
    {
        /// <summary>
        /// The values pair with the names: the tens digit is 1 for HTTP and 2 for SOCKS5, and a
        /// units digit of 2 marks the variant with basic authentication.
        /// </summary>
        public enum EProxyMode
        {
            None = 0,
            UseHttp = 11,
            UseHttpBaseAuth = 12,
            UseSocks5 = 21,
            UseSocks5BaseAuth = 22,
        };


        // active socket
        public Socket sockActive = null;

        // local(bind) IP and port (if you want to use them)
        public EndPoint epLocal = null;

        // remote EndPoint
        public EndPoint epRemote = null;

        // timeout for connecting and any latin send/recv commands
        public int Timeout = 10000;


        // host params
        public string HostDomain = "";
        public UInt16 HostPort = 80;
        public string HostPage = "";

        // host authentication
        public bool HostUseBaseAuth = false;
        public string HostLogin = "";
        public string HostPass = "";
       
        // outbound proxy params
        public EProxyMode ProxyMode = EProxyMode.None;
        public string ProxyDomain = "";
        public UInt16 ProxyPort = 80;

        // proxy authentication
        public string ProxyLogin = "";
        public string ProxyPass = "";


        /// <summary>
        /// The copy leaves sockActive, epLocal and epRemote null, so it starts with no socket and
        /// no endpoints.
        /// </summary>
        public CHttpConnectionInfo GetClone()
        {
            CHttpConnectionInfo inf = new CHttpConnectionInfo();

            inf.Timeout = this.Timeout;

            inf.HostDomain = this.HostDomain;
            inf.HostPort = this.HostPort;
            inf.HostPage = this.HostPage;
            inf.HostUseBaseAuth = this.HostUseBaseAuth;
            inf.HostLogin = this.HostLogin;
            inf.HostPass = this.HostPass;

            inf.ProxyMode = this.ProxyMode;
            inf.ProxyDomain = this.ProxyDomain;
            inf.ProxyPort = this.ProxyPort;
            inf.ProxyLogin = this.ProxyLogin;
            inf.ProxyPass = this.ProxyPass;

            return inf;
        }
    }
};
