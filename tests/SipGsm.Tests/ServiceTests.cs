using System;
using System.IO;
using SipGsmServiceLib;
using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Other;
using SipGsmServiceLib.Remoting;
using Xunit;

namespace SipGsm.Tests
{
	public class ServiceTests
	{
		[Fact]
		public void ServiceAnswersManagerAndClosesPortOnStop()
		{
			Modems.Write();
			SipGsmServiceObject.StartService();
			RemoteService remote = new RemoteService();
			try
			{
				Assert.True(Modems.WaitFor(() => Modems.PortOpen(CommonSettings.ServerPort)));
				Assert.True(remote.ConnectToService());

				SipGsmGate[] gates;
				Assert.True(remote.GetGates(out gates));
				Assert.Empty(gates);

				bool need;
				Assert.True(remote.NeedShow(out need));
				Assert.True(need);
			}
			finally
			{
				SipGsmServiceObject.StopService();
				remote.Disconnect();
			}
			Assert.False(Modems.PortOpen(CommonSettings.ServerPort));
			string log = File.ReadAllText(Directory.GetFiles(Path.Combine(CommonSettings.BaseLogDir, "Service"), "Service*")[0]);
			Assert.Contains("Service started", log);
			Assert.Contains("service stopped", log);
		}

		[Fact]
		public void LicenceLoaderRefusesBytesThatAreNotALicence()
		{
			LXmlFile file = new LXmlFile();
			Assert.NotEqual(0, file.LoadFromArray(System.Text.Encoding.UTF8.GetBytes("not a licence"), Crypt.GetMD5("code")));
		}
	}
}
