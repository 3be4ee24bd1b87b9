using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SipGsm.Tests
{
	/// <summary>
	/// The engine stand-in reads its modems from the file named by SIPGSM_MODEMS; every test
	/// starts from an empty list.
	/// </summary>
	public static class Modems
	{
		public static readonly string ListPath = Path.Combine(Path.GetTempPath(), "sipgsm-tests-" + Guid.NewGuid().ToString("N") + ".txt");

		static Modems()
		{
			Environment.SetEnvironmentVariable("SIPGSM_MODEMS", ListPath);
		}

		public static void Write(params string[] lines)
		{
			File.WriteAllLines(ListPath, lines);
		}

		public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				if (condition())
				{
					return true;
				}
				Thread.Sleep(50);
			}
			return condition();
		}

		public static bool PortOpen(int port)
		{
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect("127.0.0.1", port);
					return true;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}
	}
}
