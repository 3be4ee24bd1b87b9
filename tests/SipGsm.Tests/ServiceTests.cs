/*
 * Checks the service's lifecycle and some parts on their own. An in-process start answers the
 * remote calls and logs its start and stop. The service program, run under mono, ends on a
 * Terminate request. The licence loader refuses arbitrary bytes, a language file loads, and a TCP
 * listener frees its port after Stop. The port checks assume nothing else holds
 * CommonSettings.ServerPort, which the disabled parallelisation keeps true between tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SipGsmServiceLib;
using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Other;
using SipGsmServiceLib.Remoting;
using SipGsmServiceLib.Tcp;
using Xunit;

namespace SipGsm.Tests
{
	public class ServiceTests
	{
		[Fact]
		public void ServiceAnswersManagerAndClosesPortOnStop()
		{
			using (RunningService service = new RunningService())
			{
				SipGsmGate[] gates;
				Assert.True(service.Remote.GetGates(out gates));
				// No modem lines were written, so the list is empty.
				Assert.Empty(gates);

				bool need;
				Assert.True(service.Remote.NeedShow(out need));
				Assert.True(need);
			}
			// After Dispose the port must refuse connections.
			Assert.False(Modems.PortOpen(CommonSettings.ServerPort));
			string log = File.ReadAllText(Directory.GetFiles(Path.Combine(CommonSettings.BaseLogDir, "Service"), "Service*").Max());
			// The last stop line must come after the last start line. A missing stop line gives
			// -1, and the assertion fails.
			Assert.True(log.LastIndexOf("service stopped") > log.LastIndexOf("Service started"));
		}

		[Fact]
		public void ServiceProgramEndsWhenTheManagerAsksItTo()
		{
			// the client must reach the started program, not a service of this test host
			Assert.False(Modems.PortOpen(CommonSettings.ServerPort));
			Modems.Write(RunningService.Modem1);
			// The bin folder sits beside the folder that contains Stubs.Folder.
			string bin = Path.Combine(Path.GetDirectoryName(Stubs.Folder), "bin");
			ProcessStartInfo start = new ProcessStartInfo("mono", "SipGsmService.exe") { WorkingDirectory = bin, UseShellExecute = false, RedirectStandardInput = true };
			// a service runs with no display
			start.EnvironmentVariables.Remove("DISPLAY");
			Process service = Process.Start(start);
			try
			{
				Assert.True(Modems.WaitFor(() => Modems.PortOpen(CommonSettings.ServerPort), 30000));
				RemoteService remote = new RemoteService();
				Assert.True(remote.ConnectToService());
				// Terminate must be acknowledged, and the process must then exit within 10 s.
				Assert.True(remote.Terminate());
				Assert.True(service.WaitForExit(10000));
			}
			finally
			{
				// Killed only if still running, so a failed test does not leave the port held.
				if (!service.HasExited)
				{
					service.Kill();
				}
			}
		}

		[Fact]
		public void LicenceLoaderRefusesBytesThatAreNotALicence()
		{
			LXmlFile file = new LXmlFile();
			// Any non-zero result counts as a refusal.
			Assert.NotEqual(0, file.LoadFromArray(System.Text.Encoding.UTF8.GetBytes("not a licence"), Crypt.GetMD5("code")));
		}
	
		[Fact]
		public void LoadedLanguageIsReported()
		{
			Directory.CreateDirectory(CommonSettings.LangDirectory);
			string file = Path.Combine(CommonSettings.LangDirectory, "Eng.xml");
			// A minimal language file with no entries is enough for LoadLanguages to pick English.
			File.WriteAllText(file, "<languagefile version=\"1\" lang=\"eng\" language=\"English\"></languagefile>");
			try
			{
				Settings.LoadLanguages();
				// Compared in lower case, so the letter case of the reported code does not matter.
				Assert.Equal("eng", Settings.CurrentLanguage.ToLower());
				Assert.Equal(LangHash.ELanguage.Eng, LangHash.CurrentLanguage);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void StoppedListenerFreesItsPort()
		{
			int port = Stubs.FreePort();
			TcpSocketListener listener = new TcpSocketListener();
			listener.LocalPort = port;
			listener.Start();
			listener.Stop();
			// A second listener on the same port only succeeds once the first has let it go.
			System.Net.Sockets.TcpListener again = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, port);
			// The socket is released once the listener's thread has left its Accept.
			Assert.True(Modems.WaitFor(() =>
			{
				try { again.Start(); return true; }
				catch (System.Net.Sockets.SocketException) { return false; }
			}, 5000));
			// Stopped so the probe does not itself keep the port.
			again.Stop();
		}
	}
}
