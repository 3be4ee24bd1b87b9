/*
 * Shared helpers for all tests. The modem list path is picked once per run in the temp folder and
 * published through SIPGSM_MODEMS when Modems is first used. Modems also offers a polling wait and
 * a port probe. RunningService wipes the Cfg folder, writes the modem lines, starts the service in
 * this process, waits for its port and connects. Disabled parallelisation stops tests from using
 * the port, Cfg folder and list file at the same time. Dispose stops the service before
 * disconnecting.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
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
		/// <summary>
		/// A new random name for each test run, so parallel runs do not share a list file.
		/// </summary>
		public static readonly string ListPath = Path.Combine(Path.GetTempPath(), "sipgsm-tests-" + Guid.NewGuid().ToString("N") + ".txt");

		static Modems()
		{
			// The static constructor runs on first use of Modems. RunningService writes the list
			// before StartService, so the variable is set before the service starts. Processes
			// launched later inherit it.
			Environment.SetEnvironmentVariable("SIPGSM_MODEMS", ListPath);
		}

		public static void Write(params string[] lines)
		{
			// With no lines, an empty file is written: the empty modem list.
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
			// One last check after the deadline, so a condition that became true during the final
			// 50 ms sleep still counts.
			return condition();
		}

		public static bool PortOpen(int port)
		{
			try
			{
				using (TcpClient client = new TcpClient())
				{
					// Success only means something accepts on the port. The probe connection is
					// closed at once by the using block.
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

namespace SipGsm.Tests
{
	using SipGsmServiceLib;
	using SipGsmServiceLib.Other;
	using SipGsmServiceLib.Remoting;

	/// <summary>
	/// The service started in-process, from a clean Cfg/, with a manager connection.
	/// </summary>
	public sealed class RunningService : IDisposable
	{
		public const string Modem1 = "USB\\VID_12D1&PID_1001\\1;351234567890123;E173;MTS;+79001234567;21;1";
		public const string Modem2 = "USB\\VID_12D1&PID_1001\\2;351234567890124;E1550;Beeline;;15;0";

		public readonly RemoteService Remote = new RemoteService();

		public RunningService(params string[] modems)
		{
			CleanConfigs();
			Modems.Write(modems);
			SipGsmServiceObject.StartService();
			// Waits for the port before connecting; ConnectToService must then succeed, or
			// construction fails the test.
			Assert.True(Modems.WaitFor(() => Modems.PortOpen(CommonSettings.ServerPort)));
			Assert.True(Remote.ConnectToService());
		}

		public static void CleanConfigs()
		{
			if (Directory.Exists(CommonSettings.BaseCfgDir))
			{
				// A recursive delete removes profiles left by earlier tests.
				Directory.Delete(CommonSettings.BaseCfgDir, true);
			}
			Directory.CreateDirectory(CommonSettings.BaseCfgDir);
		}

		public SipGsmGate[] WaitForGates(Func<SipGsmGate[], bool> condition)
		{
			SipGsmGate[] gates = null;
			// The && short-circuits, so the condition is only called after GetGates succeeded.
			Assert.True(Modems.WaitFor(() => Remote.GetGates(out gates) && condition(gates)));
			return gates;
		}

		public void Dispose()
		{
			// The service is stopped first, and the manager connection is then dropped.
			SipGsmServiceObject.StopService();
			Remote.Disconnect();
		}
	}
}
