using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SipGsmServiceLib.Remoting;
using Xunit;

namespace SipGsm.Tests
{
	public class RemotingTests
	{
		[Fact]
		public void MessageSplitAcrossReadsIsJoinedAndAnswered()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Socket peer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			peer.Connect((IPEndPoint)listener.LocalEndpoint);
			Socket own = listener.AcceptSocket();
			listener.Stop();

			RemoteService remote = new RemoteService();
			ManualResetEvent shutdown = new ManualResetEvent(false);
			remote.OnShutdown += delegate(object[] param, out object[] result)
			{
				result = null;
				shutdown.Set();
				return true;
			};
			remote.BindSocket(own);
			try
			{
				Guid id = Guid.NewGuid();
				string message = "msg_begin" + id + "\r\nshutdown\r\nmsg_end";
				peer.Send(Encoding.UTF8.GetBytes(message.Substring(0, 20)));
				Thread.Sleep(200);
				peer.Send(Encoding.UTF8.GetBytes(message.Substring(20)));

				Assert.True(shutdown.WaitOne(5000));
				byte[] buffer = new byte[4096];
				peer.ReceiveTimeout = 5000;
				string reply = Encoding.UTF8.GetString(buffer, 0, peer.Receive(buffer));
				Assert.StartsWith("msg_begin" + id + "\r\nok", reply);
			}
			finally
			{
				remote.Disconnect();
				peer.Close();
			}
		}
	}
}
