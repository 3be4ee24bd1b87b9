/*
 * Client side of a line-based TCP protocol with a service process. ConnectToService scans a port
 * range, checks each candidate with a greeting exchange and passes the first socket that echoes it
 * to BindSocket. Each request method sends a command name and CRLF, optionally followed by
 * serialized parameters, and treats a reply starting with "ok" as success. Replies that carry data
 * are "ok", CRLF and a serialized payload whose first element is the result. Requests from the
 * other side arrive in ProcessRemoteRequest and are answered in the same format.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

using SipGsmServiceLib;
using SipGsmServiceLib.Other;
using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Activation;
using SipGsmServiceLib.Activation.Classes;

namespace SipGsmServiceLib.Remoting {
    /// <summary>
    /// Each request method returns false when Request fails, when the reply does not start with
    /// "ok" or when a data reply lacks CRLF right after "ok"; out values then keep the defaults set
    /// at the top of the method.
    /// </summary>
    public class RemoteService : RemoteObject {
        ~RemoteService() {
        }

        public bool ConnectToService() {
            bool connected= false;

            // Probes ports ServerPort through ServerPort + ServerPortsRange - 1; e.g. port 5000
            // with range 3 tries 5000, 5001 and 5002. A range of 0 or less tries nothing and
            // returns false.
            for(int i= 0; i < CommonSettings.ServerPortsRange; i++) {
                WriteLog("ConnectToService -- try connect to " + (CommonSettings.ServerPort + i).ToString());
                connected= false;

                // A fresh socket for each port, because a failed one is closed below.
                Socket sockRemote= new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                IAsyncResult result= sockRemote.BeginConnect(CommonSettings.ServerHost, CommonSettings.ServerPort + i, null, null);
                // The connect attempt is bounded by ConnectionTimeout; on timeout connected stays
                // false and the socket is closed.
                if(result.AsyncWaitHandle.WaitOne(CommonSettings.ConnectionTimeout, false)) {
                    try {
                        sockRemote.EndConnect(result);
                        // A port counts only when its listener answers the greeting exchange, so
                        // an unrelated service on a port in the range is skipped.
                        connected= IsRightServer(sockRemote);
                    }
                    catch { /* NO-NOP */ }
                }

                if(connected) {
                    WriteLog("ConnectToService -- connected");
                    // The matching socket goes to BindSocket and is not closed, and the loop stops
                    // at this first match.
                    BindSocket(sockRemote);
                    break;
                }
                else {
                    WriteLog("ConnectToService -- failed");
                    CloseSocket(sockRemote);
                }
            }

            return connected;
        }

        public bool GetGates(out SipGsmGate[] gates) {
            gates= new SipGsmGate[] {};

            string text= null;
            string send= "get_modems" + "\r\n";

            // Unlike the other data replies, this payload is the gate array itself, not an
            // object[] wrapping it.
            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    // Requires CRLF directly after "ok": for "ok\r\nDATA" idx is 2 and removing 4
                    // characters leaves "DATA". "okay\r\n..." gives idx 4 and a reply without CRLF
                    // gives -1; both leave param null.
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    // If the payload is not a SipGsmGate[], this cast throws, and nothing in this
                    // method catches it.
                    gates= (SipGsmGate[])Serializer.Deserialize(param);
                    return true;
                }
            }
            return false;
        }

        public bool SaveConfig(SipGsmConfig config) {
            // A null config or an empty serialization returns false before anything is sent.
            if(config == null) {
                return false;
            }

            string sparam= Serializer.Serialize(new object[] { config });
            if(sparam == null || sparam.Length == 0) {
                return false;
            }
            string text= null;
            string send= "save_profile" + "\r\n" + sparam;

            if(Request(send, out text)) {
                // Success needs only the "ok" prefix; anything after it is ignored.
                if(text.StartsWith("ok")) {
                    return true;
                }
            }
            return false;
        }

        public bool ApplyCurrent() {
            string text= null;
            string send= "apply_current" + "\r\n";

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    return true;
                }
            }
            return false;
        }

        public bool NeedShow(out bool need) {
            need= false;

            string text= null;
            string send= "need_show" + "\r\n";

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    object[] result= (object[])Serializer.Deserialize(param);

                    // The first payload element must be a boxed bool; any other type makes this
                    // unboxing cast throw.
                    need= (bool)result[0];
                    return true;
                }
            }
            return false;
        }

        public bool Terminate() {
            string text= null;
            string send= "terminate_process" + "\r\n";

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    return true;
                }
            }
            return false;
        }

        #region License Info

        public bool License_GetInfoFromDB(out LRegInfo reginfo) {
            reginfo= null;

            string text= null;
            string send= "License_GetInfoFromDB" + "\r\n";

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    object[] result= (object[])Serializer.Deserialize(param);

                    reginfo= (LRegInfo)result[0];
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region License

        public bool System_Product_GetInfo(out CProductInfo pi) {
            pi= null;

            string text= null;
            string send= "System_Product_GetInfo" + "\r\n";

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    object[] result= (object[])Serializer.Deserialize(param);

                    pi= (CProductInfo)result[0];
                    return true;
                }
            }
            return false;
        }

        public bool License_GetInfoFull(out LXmlFile lxmlfile) {
            lxmlfile= null;

            string text= null;
            string send= "License_GetInfoFull" + "\r\n";

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    object[] result= (object[])Serializer.Deserialize(param);

                    lxmlfile= (LXmlFile)result[0];
                    return true;
                }
            }
            return false;
        }

        public bool System_CheckDongle(out int dongle) {
            dongle= 0;

            string text= null;
            string send= "System_CheckDongle" + "\r\n";

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    object[] result= (object[])Serializer.Deserialize(param);

                    dongle= (int)result[0];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The three arguments travel as one object[] in the order regtype, dongle, productinfo,
        /// and the reply's first element is the result code string.
        /// </summary>
        public bool System_GetActivation(out string rescode, int regtype, int dongle, object[] productinfo) {
            rescode= "";

            string sreq= Serializer.Serialize(new object[] { regtype, dongle, productinfo });

            string text= null;
            string send= "System_GetActivation" + "\r\n" + sreq;

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    object[] result= (object[])Serializer.Deserialize(param);

                    rescode= (string)result[0];
                    return true;
                }
            }
            return false;
        }

        public bool System_OpenLicFile(out string result, CFileData fd) {
            result= "";

            // The file data travels as a one-element object[], and the first reply element becomes
            // result.
            string sreq= Serializer.Serialize(new object[] { fd });

            string text= null;
            string send= "System_OpenLicFile" + "\r\n" + sreq;

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    object[] res= (object[])Serializer.Deserialize(param);

                    result= (string)res[0];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// result carries the service's answer, separate from the return value, which only reports
        /// that an "ok" reply with a payload arrived.
        /// </summary>
        public bool System_SaveLicense(out bool result, CFileData fd) {
            result= false;

            string sreq= Serializer.Serialize(new object[] { fd });

            string text= null;
            string send= "System_SaveLicense" + "\r\n" + sreq;

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    object[] res= (object[])Serializer.Deserialize(param);

                    result= (bool)res[0];
                    return true;
                }
            }
            return false;
        }

        public bool System_TryConnectAServer(out CAServerConnectInfo result, Hashtable hash, Hashtable conn) {
            result= null;

            // Both hashtables are serialized together in one object[], hash first and then conn.
            string sreq= Serializer.Serialize(new object[] { hash, conn });

            string text= null;
            string send= "System_TryConnectAServer" + "\r\n" + sreq;

            if(Request(send, out text)) {
                if(text.StartsWith("ok")) {
                    string param= null;
                    int idx= text.IndexOf("\r\n");
                    if(idx == "ok".Length) {
                        param= text.Remove(0, "ok".Length + "\r\n".Length);
                    }

                    if(param == null) {
                        return false;
                    }

                    object[] res= (object[])Serializer.Deserialize(param);

                    result= (CAServerConnectInfo)res[0];
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Confirms the peer is the expected service by sending a fixed greeting as UTF-8 and
        /// returning true only if the reply decodes to the same string. Send and receive are each
        /// bounded by ConnectionTimeout, and a timeout returns false at once.
        /// </summary>
        private bool IsRightServer(Socket sock) {
            if(!sock.Connected) {
                WriteLog("IsRightServer -- ERROR socket not connected!");
                return false;
            }
            string greeting= "sip_gsm_gateway1.2.3.9";
            string answer= null;

            WriteLog("IsRightServer -- greeting: '" + greeting + "'");

            byte[] parr= Encoding.UTF8.GetBytes(greeting);
            IAsyncResult result1= sock.BeginSend(parr, 0, parr.Length, SocketFlags.None, null, null);
            if(result1.AsyncWaitHandle.WaitOne(CommonSettings.ConnectionTimeout, false)) {
                try {
                    // An exception from EndSend is swallowed and the receive is still attempted; a
                    // broken link then shows up as a missing or wrong answer.
                    sock.EndSend(result1);
                }
                catch { /* NO-NOP */ }
            }
            else {
                WriteLog("IsRightServer -- ERROR sending timed out!");
                return false;
            }

            // One receive of up to 128 bytes covers the 22-byte greeting; an echo split across two
            // reads would not match and gives false.
            byte[] barr= new byte[128];
            int res= -1;

            IAsyncResult result2= sock.BeginReceive(barr, 0, barr.Length, SocketFlags.None, null, null);
            if(result2.AsyncWaitHandle.WaitOne(CommonSettings.ConnectionTimeout, false)) {
                try {
                    res= sock.EndReceive(result2);
                    // A zero-byte read, meaning the peer closed, or an exception leaves answer
                    // null, which never equals the greeting.
                    if(res > 0) {
                        answer= Encoding.UTF8.GetString(barr, 0, res);
                    }
                }
                catch { /* NO-NOP */ }
            }
            else {
                WriteLog("IsRightServer -- ERROR receiving timed out!");
                return false;
            }

            WriteLog("IsRightServer -- answer: '" + answer + "'");

            return answer == greeting;
        }

        /// <summary>
        /// Shuts down the send side, reads once, then closes with ConnectionTimeout. Each step has
        /// its own catch, so one failing, e.g. on a socket that never connected, does not skip the
        /// rest.
        /// </summary>
        private void CloseSocket(Socket sock) {
            try {
                sock.Shutdown(SocketShutdown.Send);
            }
            catch { /* NO-NOP */ }
            try {
                byte[] barr= new byte[1];
                sock.Receive(barr, 0, barr.Length, SocketFlags.None);
            }
            catch { /* NO-NOP */ }
            try {
                sock.Close(CommonSettings.ConnectionTimeout);
            }
            catch { /* NO-NOP */ }
        }

        #region Callback handlers

        /// <summary>
        /// Raised for an incoming "shutdown" request; its bool return and out result decide the
        /// reply.
        /// </summary>
        public event SipGsmEventHandler OnShutdown;

        /// <summary>
        /// Splits the incoming text at the first CRLF into command and parameters, deserializes the
        /// parameters as an object[] and dispatches by command.
        /// </summary>
        protected override void ProcessRemoteRequest(RemoteObject.Message msg) {
            string cmd= "";
            string prm= "";

            int idx= msg.Text.IndexOf("\r\n");
            if(idx >= 0) {
                cmd= msg.Text.Substring(0, idx);
                prm= msg.Text.Substring(idx + "\r\n".Length);
            }
            else {
                // With no CRLF, the whole text is the command and prm stays empty.
                cmd= msg.Text;
            }

            object[] param= (object[])Serializer.Deserialize(prm);

            object[] result= null;
            SipGsmEventHandler handler= null;

            // Only "shutdown" is recognised; any other command leaves handler null and is answered
            // "failed".
            switch(cmd) {
                case "shutdown":
                    handler= OnShutdown;
                    break;
            }

            // The reply is also "failed" when nothing is subscribed to OnShutdown or the handler
            // returns false. A true return sends "ok", CRLF and the serialized result, the same
            // shape the request methods parse.
            if(handler != null && handler(param, out result) == true) {
                string res= Serializer.Serialize(result);
                msg.Text= "ok" + "\r\n" + res;
            }
            else {
                msg.Text= "failed";
            }

            // The reply reuses the incoming message object with only its text replaced.
            Send(msg);
        }

        #endregion
    }

}
