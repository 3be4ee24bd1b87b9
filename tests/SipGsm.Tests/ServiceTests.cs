using System;
using System.IO;
using System.Linq;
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
			using (RunningService service = new RunningService())
			{
				SipGsmGate[] gates;
				Assert.True(service.Remote.GetGates(out gates));
				Assert.Empty(gates);

				bool need;
				Assert.True(service.Remote.NeedShow(out need));
				Assert.True(need);
			}
			Assert.False(Modems.PortOpen(CommonSettings.ServerPort));
			string log = File.ReadAllText(Directory.GetFiles(Path.Combine(CommonSettings.BaseLogDir, "Service"), "Service*").Max());
			Assert.True(log.LastIndexOf("service stopped") > log.LastIndexOf("Service started"));
		}

		[Fact]
		public void LicenceLoaderRefusesBytesThatAreNotALicence()
		{
			LXmlFile file = new LXmlFile();
			Assert.NotEqual(0, file.LoadFromArray(System.Text.Encoding.UTF8.GetBytes("not a licence"), Crypt.GetMD5("code")));
		}
	}
}
