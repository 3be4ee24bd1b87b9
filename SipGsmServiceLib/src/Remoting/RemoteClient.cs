/*
 * Waits for one peer over TCP and then answers the commands it sends. StartWaitConnection runs
 * ListenProc on its own thread. That thread binds the first free port in a configured range, then
 * accepts connections until one passes the IsRightClient greeting exchange. It hands that socket
 * to BindSocket and raises OnConnected. m_StopListen is shared by the caller and that thread:
 * setting it cancels the bind retry, the accept wait or a handshake in progress. Incoming commands
 * reach ProcessRemoteRequest, which dispatches each one to an event and replies "ok" or "failed".
 */
using System;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Remoting
{
    public class RemoteClient : RemoteObject
    {
        /// <summary>
        /// Thread running ListenProc; it is null before StartWaitConnection and again after
        /// StopWaitConnection has joined it, which is how StopWaitConnection tells there is nothing
        /// to stop.
        /// </summary>
        Thread m_ListenThread = null;

        /// <summary>
        /// Raised on the listen thread once a peer passes the greeting exchange, with the connected
        /// socket as sender and null arguments; it is not raised when waiting is cancelled.
        /// </summary>
        public event EventHandler OnConnected = null;

        /// <summary>
        /// Each of these events is picked by one command string in ProcessRemoteRequest. Its
        /// boolean return chooses the "ok" or "failed" reply, and its out array becomes the
        /// serialized reply body. With several subscribers, the last one's return and out value are
        /// the ones used.
        /// </summary>
        public event SipGsmEventHandler OnGetModems = null;
        public event SipGsmEventHandler OnSaveProfile = null;
        public event SipGsmEventHandler OnApplyCurrent = null;
        public event SipGsmEventHandler OnNeedActivation = null;
        public event SipGsmEventHandler OnTerminate = null;
        public event SipGsmEventHandler OnLicenseGetInfoFromDB = null;
        public event SipGsmEventHandler OnSystemProductGetInfo = null;
        public event SipGsmEventHandler OnLicenseGetInfoFull = null;
        public event SipGsmEventHandler OnSystemCheckDongle = null;
        public event SipGsmEventHandler OnSystemGetActivation = null;
        public event SipGsmEventHandler OnSystemOpenLicFile = null;
        public event SipGsmEventHandler OnSystemSaveLicense = null;
        public event SipGsmEventHandler OnSystemTryConnectAServer = null;

        public RemoteClient()
        {
        }

        /// <summary>
        /// Stops and joins any running listen thread before closing the event that thread waits on.
        /// </summary>
        ~RemoteClient()
        {
            StopWaitConnection();
            m_StopListen.Close();
        }

        /// <summary>
        /// Returns at once; binding, accepting and the handshake all happen on the new thread, and
        /// success is reported through OnConnected.
        /// </summary>
        public void StartWaitConnection()
        {
            m_ListenThread = new Thread(new ThreadStart(ListenProc));
            m_ListenThread.Start();
        }

        /// <summary>
        /// Setting m_StopListen wakes whichever wait the listen thread is in, and Join then blocks
        /// until ListenProc has returned and closed its listen socket.
        /// </summary>
        public void StopWaitConnection()
        {
            if (m_ListenThread == null)
            {
                return;
            }

            m_StopListen.Set();
            m_ListenThread.Join();
            m_ListenThread = null;
        }


        /// <summary>
        /// Manual-reset, so one Set stays visible to every later wait until it is reset; the accept
        /// loop resets it after a cancel.
        /// </summary>
        ManualResetEvent m_StopListen = new ManualResetEvent(false);

        /// <summary>
        /// True only when Request succeeds and the peer's reply text is exactly "ok"; a "failed"
        /// reply or a failed Request both give false.
        /// </summary>
        public bool SendShutdown()
        {
            string strResult = null;
            if (Request("shutdown", out strResult))
            {
                if (strResult == "ok")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same exchange as SendShutdown, with the "lic_expire" command.
        /// </summary>
        public bool SendLicExpired()
        {
            string strResult = null;
            if (Request("lic_expire", out strResult))
            {
                if (strResult == "ok")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Answers on the same Message object by replacing its Text before calling Send.
        /// </summary>
        protected override void ProcessRemoteRequest(Message msg)
        {
            string strCommand = "";
            string strParam = "";

            // Command text is everything before the first CRLF, and parameter text is everything
            // after it. Example: "get_modems\r\nXYZ" has the CRLF at 10, and its length 14 exceeds
            // 12, so the parameter is "XYZ". "get_modems\r\n" has length 12, so it keeps the empty
            // default.
            int nCommandEnd = msg.Text.IndexOf("\r\n");
            if (nCommandEnd >= 0)
            {
                strCommand = msg.Text.Substring(0, nCommandEnd);
                if (msg.Text.Length > "\r\n".Length + nCommandEnd)
                {
                    strParam = msg.Text.Substring(nCommandEnd + "\r\n".Length);
                }
            }
            else
            {
                strCommand = msg.Text;
            }

            // "ok" and "failed" are the reply words this method sends, so a message starting with
            // one is a reply and is dropped unanswered; otherwise the two sides would answer each
            // other's replies.
            if (strCommand == "ok" || strCommand == "failed")
            {
                return;
            }

            // Parameters are deserialized before the command is looked up, so this runs for
            // unknown commands too.
            object[] objParams = 
                (object[])Serializer.Deserialize(strParam);
            object[] objResult = null;

            SipGsmEventHandler handler = null;

            // Matching is exact and case-sensitive; an unmatched command, or one whose event has
            // no subscriber, leaves handler null and gets "failed".
            switch (strCommand)
            {
                case "get_modems":
                    handler = OnGetModems;
                    break;

                case "save_profile":
                    handler = OnSaveProfile;
                    break;

                case "apply_current":
                    handler = OnApplyCurrent;
                    break;

                case "need_show":
                    handler = OnNeedActivation;
                    break;

                case "terminate_process":
                    handler = OnTerminate;
                    break;

                case "License_GetInfoFromDB":
                    handler = OnLicenseGetInfoFromDB;
                    break;

                case "System_Product_GetInfo":
                    handler = OnSystemProductGetInfo;
                    break;

                case "License_GetInfoFull":
                    handler = OnLicenseGetInfoFull;
                    break;

                case "System_CheckDongle":
                    handler = OnSystemCheckDongle;
                    break;

                case "System_GetActivation":
                    handler = OnSystemGetActivation;
                    break;

                case "System_OpenLicFile":
                    handler = OnSystemOpenLicFile;
                    break;

                case "System_SaveLicense":
                    handler = OnSystemSaveLicense;
                    break;

                case "System_TryConnectAServer":
                    handler = OnSystemTryConnectAServer;
                    break;
            }

            if (handler != null)
            {
                if (handler(objParams, out objResult))
                {
                    // The status and body are joined with the same CRLF split that is used when
                    // parsing above.
                    string strResult = Serializer.Serialize(objResult);
                    msg.Text = "ok\r\n" + strResult;
                }
                else
                {
                    msg.Text = "failed";
                }
            }
            else
            {
                msg.Text = "failed";
            }

            Send(msg);
        }

        /// <summary>
        /// Half-closing the send side tells the peer no more data follows. The one-byte Receive
        /// then blocks until the peer sends or closes, and Close lingers up to
        /// CommonSettings.ConnectionTimeout for unsent data. Each step has its own catch, so one
        /// failure still lets the later steps run.
        /// </summary>
        private void CloseSocket(Socket sock)
        {
            try
            {
                sock.Shutdown(SocketShutdown.Send);
            }
            catch
            {
            }

            try
            {
                byte[] tmpBuf = new byte[1];
                sock.Receive(tmpBuf, 0, tmpBuf.Length, SocketFlags.None);
            }
            catch
            {
            }

            try
            {
                sock.Close(CommonSettings.ConnectionTimeout);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on the listen thread in two phases: binding with retries, then accepting until a
        /// peer passes IsRightClient.
        /// </summary>
        private void ListenProc()
        {
            Socket listenSock = 
               new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // TryParse overwrites this value with null when it fails, which is why the fallback
            // below assigns loopback again.
            IPAddress listenAddress = IPAddress.Loopback;

            // A host that is not a literal address leaves the loopback address.
            if (!IPAddress.TryParse(CommonSettings.ServerHost, out listenAddress))
                listenAddress = IPAddress.Loopback;

            // Retries the whole port range every 60 seconds until one port binds or m_StopListen
            // is set.
            while (true)
            {
                bool bFound = false;
                int nCurPort = 0;
                // With ServerPort 5000 and ServerPortsRange 3, this tries 5000, 5001 and 5002 and
                // stops at the first that binds and listens. A range of zero or less tries nothing
                // and goes straight to the wait.
                for (nCurPort = 0; nCurPort < CommonSettings.ServerPortsRange; nCurPort++)
                {
                    try
                    {
                        int nServerPort = CommonSettings.ServerPort + nCurPort;

                        IPEndPoint localEndpoint = new IPEndPoint(listenAddress, nServerPort);

                        listenSock.Bind(localEndpoint);

                        listenSock.Listen(1);

                        bFound = true;

                        WriteLog("ListenProc -- binded to " + nServerPort);
                    }
                    catch
                    {
                        continue;
                    }

                    break;
                }

                if (bFound)
                {
                    break;
                }

                // A timeout means no stop was requested, so the range is tried again; a signal
                // closes the socket and ends the thread without OnConnected.
                if (m_StopListen.WaitOne(60 * 1000, false) == false)
                {
                    continue;
                }

                try
                {
                    listenSock.Close();
                }
                catch
                {
                }

                return;
            }

            IAsyncResult ar = null;
            Socket sockClient = null;
            for (; ; )
            {
                WriteLog("ListenProc -- start listening");
                // The accept is asynchronous so the wait can also end on m_StopListen; index 0
                // means a connection arrived, and any other index means stop.
                ar = listenSock.BeginAccept(null, null);

                WaitHandle[] waits = new WaitHandle[] { ar.AsyncWaitHandle, m_StopListen };
                int nResult = WaitHandle.WaitAny(waits);
                if (nResult != 0)
                {
                    WriteLog("ListenProc -- listening was canceled");
                    // Cleared here so a later StartWaitConnection starts unsignaled. A stop seen
                    // inside IsRightClient also ends up here: that call returns false, the client
                    // is closed, and this WaitAny sees the still-set event at once.
                    m_StopListen.Reset();
                    try
                    {
                        listenSock.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                    }
                    try
                    {
                        listenSock.Close();
                    }
                    catch
                    {
                    }
                    listenSock = null;
                    return;
                }

                sockClient = null;
                try
                {
                    sockClient = listenSock.EndAccept(ar);
                }
                catch
                {
                }
                if (sockClient == null)
                {
                    WriteLog("ListenProc -- ERROR NULL socket");
                    continue;
                }

                WriteLog("ListenProc -- accepted");
                if (IsRightClient(sockClient))
                {
                    WriteLog("ListenProc -- right client");
                    // After a good handshake the listener is closed, so no further connections are
                    // accepted until StartWaitConnection runs again.
                    BindSocket(sockClient);
                    try
                    {
                        listenSock.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                    }
                    try
                    {
                        listenSock.Close();
                    }
                    catch
                    {
                    }
                    listenSock = null;
                    break;
                }
                else
                {
                    // A failed handshake closes only this client; the listener stays open and the
                    // loop accepts the next connection.
                    WriteLog("ListenProc -- ERROR wrong client, closing socket");
                    try
                    {
                        sockClient.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                    }
                    try
                    {
                        sockClient.Close();
                    }
                    catch
                    {
                    }
                    sockClient = null;
                }
            }

            // Only the successful branch breaks out of the loop, so sockClient here is the
            // accepted socket that passed the handshake.
            if (OnConnected != null)
            {
                OnConnected(sockClient, null);
            }
        }

        /// <summary>
        /// The peer must speak first, then this side sends a fixed answer, and the peer is accepted
        /// only if its greeting equals that answer exactly.
        /// </summary>
        private bool IsRightClient(Socket sock)
        {
            byte[] buffer = new byte[1024];

            IAsyncResult receiveResult =
                sock.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, null, null);

            WaitHandle[] waits = new WaitHandle[] { receiveResult.AsyncWaitHandle, m_StopListen };

            // WaitAny returns 0 when the receive completes, 1 when m_StopListen is set and
            // WaitHandle.WaitTimeout when CommonSettings.ConnectionTimeout passes; anything but 0
            // rejects the client.
            int nResult = WaitHandle.WaitAny(waits, CommonSettings.ConnectionTimeout, false);

            if (nResult != 0)
            {
                return false;
            }

            int nReceived = -1;
            try
            {
                nReceived = sock.EndReceive(receiveResult);
            }
            catch
            {
            }

            // Zero means the peer closed, and -1 remains when EndReceive threw. The greeting must
            // arrive in this one read of at most 1024 bytes.
            if (nReceived <= 0)
            {
                return false;
            }

            string strRequest = Encoding.UTF8.GetString(buffer, 0, nReceived);
            // The prefix test only decides whether to answer; exact equality is checked after the
            // answer is sent. Example: a greeting "sip_gsm_gatewayX" passes here, receives the
            // answer, and is then rejected below.
            if (strRequest.StartsWith("sip_gsm_gateway") == false)
            {
                WriteLog("IsRightClient -- wrong greeting: '" + strRequest + "'");
                return false;
            }
            else
            {
                WriteLog("IsRightClient -- greeting: '" + strRequest + "'");
            }

            string strAnswer = "sip_gsm_gateway1.2.3.9";
            buffer = Encoding.UTF8.GetBytes(strAnswer);
            WriteLog("IsRightClient -- answer: '" + strAnswer + "'");

            // receiveResult now holds the send's result, which is guarded by the same completion,
            // stop or timeout wait as the receive.
            receiveResult =
                sock.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, null, null);

            waits = new WaitHandle[] { receiveResult.AsyncWaitHandle, m_StopListen };

            nResult = WaitHandle.WaitAny(waits, CommonSettings.ConnectionTimeout, false);

            if (nResult != 0)
            {
                return false;
            }

            int nSent = -1;
            try
            {
                nSent = sock.EndSend(receiveResult);
            }
            catch
            {
            }

            if (nSent <= 0)
            {
                return false;
            }

            if (strRequest != strAnswer)
            {
                return false;
            }

            return true;
        }
    }
}
