/*
 * Exercises message framing of RemoteObject over a real loopback TCP pair. A message runs from
 * "msg_begin" with a GUID and CRLF, through its text, to "msg_end". The tests split it across two
 * sends with a pause between them, so the receiver gets it in more than one read. One test checks
 * that a shutdown request is answered with its GUID and "ok" even when the end marker is cut. The
 * other checks that a two-byte UTF-8 character cut at a 4096-byte boundary decodes whole.
 */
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
		private static Socket Connected(out Socket peer)
		{
			// Port 0 takes a free ephemeral port. The listener is stopped after one accept, while
			// the accepted socket stays open and is returned as the service's end.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			peer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			peer.Connect((IPEndPoint)listener.LocalEndpoint);
			Socket own = listener.AcceptSocket();
			listener.Stop();
			return own;
		}

		/// <summary>
		/// Keeps the text of the last request that reached it.
		/// </summary>
		private class Receiver : RemoteObject
		{
			public string Text;
			public readonly ManualResetEvent Received = new ManualResetEvent(false);

			protected override void ProcessRemoteRequest(Message msg)
			{
				// Overrides the request hook to keep the text and signal the waiting test.
				Text = msg.Text;
				Received.Set();
			}
		}

		[Fact]
		public void MessageSplitAcrossReadsIsJoinedAndAnswered()
		{
			Socket peer;
			Socket own = Connected(out peer);

			RemoteService remote = new RemoteService();
			ManualResetEvent shutdown = new ManualResetEvent(false);
			remote.OnShutdown += delegate(object[] param, out object[] result)
			{
				// Returning true with a null result makes the reply carry "ok", as asserted below.
				result = null;
				shutdown.Set();
				return true;
			};
			remote.BindSocket(own);
			try
			{
				Guid id = Guid.NewGuid();
				string message = "msg_begin" + id + "\r\nshutdown\r\nmsg_end";
				// The first 20 characters are "msg_begin" (9) plus 11 of the GUID's 36, so the cut
				// falls inside the GUID. The text is ASCII, so characters equal bytes.
				peer.Send(Encoding.UTF8.GetBytes(message.Substring(0, 20)));
				Thread.Sleep(200);
				peer.Send(Encoding.UTF8.GetBytes(message.Substring(20)));

				Assert.True(shutdown.WaitOne(5000));
				byte[] buffer = new byte[4096];
				peer.ReceiveTimeout = 5000;
				string reply = Encoding.UTF8.GetString(buffer, 0, peer.Receive(buffer));
				Assert.StartsWith("msg_begin" + id + "\r\nok", reply);

				// the end marker itself split between two reads
				shutdown.Reset();
				id = Guid.NewGuid();
				message = "msg_begin" + id + "\r\nshutdown\r\nmsg_end";
				// The last three characters, "end", are held back, so the first read ends in
				// "msg_".
				peer.Send(Encoding.UTF8.GetBytes(message.Substring(0, message.Length - 3)));
				Thread.Sleep(200);
				peer.Send(Encoding.UTF8.GetBytes(message.Substring(message.Length - 3)));
				Assert.True(shutdown.WaitOne(5000));
				reply = Encoding.UTF8.GetString(buffer, 0, peer.Receive(buffer));
				Assert.StartsWith("msg_begin" + id + "\r\nok", reply);
			}
			finally
			{
				remote.Disconnect();
				peer.Close();
			}
		}
	
		[Fact]
		public void CharacterSplitBetweenReadsKeepsItsText()
		{
			Socket peer;
			Receiver receiver = new Receiver();
			receiver.BindSocket(Connected(out peer));
			try
			{
				string text = new string('a', 4048) + "Ж";
				// The header is 9 + 36 + 2 = 47 bytes, and 47 + 4048 = 4095. The character
				// therefore occupies bytes 4095 and 4096, and the first send of 4096 bytes carries
				// only its first byte.
				byte[] message = Encoding.UTF8.GetBytes("msg_begin" + Guid.NewGuid() + "\r\n" + text + "msg_end");
				// the first read ends after the first of the character's two bytes
				peer.Send(message, 0, 4096, SocketFlags.None);
				Thread.Sleep(200);
				peer.Send(message, 4096, message.Length - 4096, SocketFlags.None);

				Assert.True(receiver.Received.WaitOne(5000));
				Assert.Equal(text, receiver.Text);
			}
			finally
			{
				receiver.Disconnect();
				peer.Close();
			}
		}
	}
}
