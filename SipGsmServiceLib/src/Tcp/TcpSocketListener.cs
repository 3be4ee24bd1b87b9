using System.Net;
using System.Net.Sockets;
using System.Threading;


namespace SipGsmServiceLib.Tcp
{
    public class TcpSocketListener
    {
        private string m_Name = "";
        private bool m_Running = false;
        private TcpListener m_TCPserver;
        private Socket m_ListenerSocket;
        private ManualResetEvent m_StartEvent;
        private int m_LocalPort;
        private HandleClientTcpConnectionInvoker m_HandleClientConnInvoker = null;

        public TcpSocketListener()
        {
            m_StartEvent = new ManualResetEvent(false);
        }
        
        // LocalPort
        public int LocalPort
        {
            get { return m_LocalPort; }
            set { m_LocalPort = value; }
        }

        // Name
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        // HandleClientConnInvoker
        public HandleClientTcpConnectionInvoker HandleClientConnInvoker
        {
            get { return m_HandleClientConnInvoker; }
            set { m_HandleClientConnInvoker = value; }
        }

        // Start Server
        public void Start()
        {
            m_Running = true;
            // Cleared before the thread starts so that Stop waits for this run's listening signal
            // rather than an earlier one.
            m_StartEvent.Reset();

            Thread t = new Thread(new ThreadStart(ListenerThreadFunc));
            t.Name = "TcpServerThread_" + m_LocalPort.ToString();
            // A background thread does not keep the process alive on exit.
            t.IsBackground = true;
            t.Start();
        }

        // Stop Server
        public void Stop()
        {
            m_Running = false;
            TcpLog.Write(string.Format("TCP {0}. Wait for can stop...", m_Name));
            // Waits up to 10 seconds for the listener to signal it is listening; if the wait times
            // out, only the log line and the cleared flag take effect. Closing the listening
            // socket ends the Accept that the thread is blocked in.
            if (m_StartEvent.WaitOne(10000, false) == true)
            {
                TcpLog.Write(string.Format("TCP {0}. Stopping...", m_Name));

                if (m_TCPserver != null)
                {
                    m_TCPserver.Stop();
                }
                if (m_ListenerSocket != null)
                {
                    m_ListenerSocket.Close();
                }
            }
        }

        // Thread to listen
        public void ListenerThreadFunc()
        {
            try
            {
                m_ListenerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Binds to every IPv4 interface on the configured port.
                IPEndPoint ipLocal = new IPEndPoint(IPAddress.Any, m_LocalPort);
                m_ListenerSocket.Bind(ipLocal);
                TcpLog.Write(string.Format("TCP {0}. Listener started!", m_Name));
                // Start listening...
                m_ListenerSocket.Listen(100);

                // Signal that listening has started
                m_StartEvent.Set();

                // The flag is read only after Accept returns; Stop closes the socket, which ends the
                // Accept.
                while (m_Running)
                {
                    // Accept a conenction
                    Socket clientSocket = m_ListenerSocket.Accept();
                    // The handler runs on this thread, so the next Accept waits until it returns
                    // and a slow handler holds up new clients.
                    TcpLog.Write(string.Format("TCP {0}. Connected {1}", m_Name, clientSocket.RemoteEndPoint.ToString()));
                    // Process the connection
                    HandleClientConnection(clientSocket);
                }
            }
            catch (SocketException se)
            {
                TcpLog.Write(string.Format("TCP {0}. SocketException: {1}", m_Name, se.ToString()));
            }
            if (m_ListenerSocket != null)
            {
                m_ListenerSocket.Close();
            }
            TcpLog.Write(string.Format("TCP {0}. Listener exited!", m_Name));
        }

        private void HandleClientConnection(Socket sockclient)
        {
            // With no handler set, the accepted socket is logged and then left to the caller.
            if (m_HandleClientConnInvoker != null)
            {
                m_HandleClientConnInvoker.Invoke(sockclient);
            }
        }
    }
}
