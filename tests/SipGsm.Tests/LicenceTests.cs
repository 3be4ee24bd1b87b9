using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using IOFile = System.IO.File;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SipGsmServiceLib;
using SipGsmServiceLib.Activation.Classes;
using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Other;
using SipGsmServiceLib.Tcp;
using Xunit;

namespace SipGsm.Tests
{
	public class LicenceTests
	{
		/// <summary>
		/// The bytes are plain text, not a licence file.
		/// </summary>
		private static readonly byte[] Bogus = Encoding.UTF8.GetBytes("bm90IGEgbGljZW5jZSBhdCBhbGwsIGp1c3QgdGV4dA==");

		private static void RemoveLicenceFiles()
		{
			foreach (string path in new[] { CommonSettings.LicFilepath, CommonSettings.LicInfoFilepath })
			{
				if (IOFile.Exists(path))
				{
					// File.Delete throws on a read-only file, so its attributes are cleared first.
					IOFile.SetAttributes(path, FileAttributes.Normal);
					IOFile.Delete(path);
				}
			}
		}

		private static CFileData Data(byte[] bytes)
		{
			CFileData fd = new CFileData();
			fd.Bytes = bytes;
			fd.Name = "lic.code";
			// Size must match the length of Bytes.
			fd.Size = bytes.Length;
			fd.LastWrite = DateTime.Now;
			return fd;
		}

		[Fact]
		public void UnlicensedServiceAsksForActivationAndShutsTheManagerDown()
		{
			RemoveLicenceFiles();
			// a licence path holding something that is not a licence counts as no licence
			IOFile.WriteAllBytes(CommonSettings.LicFilepath, Bogus);
			Hashtable info = new Hashtable();
			info["HWARegistration"] = 7;
			DB.Settings_SaveSeveralDirect(info);
			using (RunningService service = new RunningService())
			{
				ManualResetEvent shutdown = new ManualResetEvent(false);
				// The out result has to be set before the handler returns; a set event tells the
				// test the shutdown came.
				service.Remote.OnShutdown += delegate(object[] param, out object[] result)
				{
					result = null;
					shutdown.Set();
					return true;
				};
				bool need;
				Assert.True(service.Remote.NeedShow(out need));
				Assert.True(need);

				// a refused licence leaves nothing behind and wakes the licence check at once
				IOFile.Delete(CommonSettings.LicFilepath);
				bool saved;
				Assert.True(service.Remote.System_SaveLicense(out saved, Data(Bogus)));
				Assert.False(saved);
				Assert.False(IOFile.Exists(CommonSettings.LicFilepath));
				Assert.True(shutdown.WaitOne(10000));
			}
			RemoveLicenceFiles();
		}

		[Fact]
		public void LicenceCallsAnswerFromTheService()
		{
			RemoveLicenceFiles();
			Hashtable info = new Hashtable();
			info["HWAProductCode"] = 104;
			info["HWAProductType"] = 1;
			info["HWARegistration"] = 1234;
			info["HWACompanyName"] = "Example Ltd";
			info["HWACompanyCity"] = "Tver";
			info["HWACompanyPhone"] = "+7 000";
			info["HWACompanyEmail"] = "it@example.test";
			DB.Settings_SaveSeveralDirect(info);
			using (RunningService service = new RunningService())
			{
				CProductInfo product;
				Assert.True(service.Remote.System_Product_GetInfo(out product));
				Assert.Equal(104, product.ProductCode);
				Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(product.SubProducts, p => p.ProductType));

				int dongle;
				Assert.True(service.Remote.System_CheckDongle(out dongle));
				Assert.Equal(0, dongle);

				LXmlFile licence;
				Assert.True(service.Remote.License_GetInfoFull(out licence));
				Assert.Null(licence);

				LRegInfo reg;
				Assert.True(service.Remote.License_GetInfoFromDB(out reg));
				Assert.Equal(1234, reg.Serial);
				Assert.Equal("Example Ltd", reg.CompanyName);
				Assert.Equal("it@example.test", reg.CompanyEmail);

				string full1, full2, trial;
				// Two requests with the same inputs must give the same code, and a different
				// product a different one; the code is six-digit hex groups joined by dashes, such
				// as A1B2C3-D4E5F6.
				Assert.True(service.Remote.System_GetActivation(out full1, 2, 0, new object[] { 104, 1 }));
				Assert.True(service.Remote.System_GetActivation(out full2, 2, 0, new object[] { 104, 1 }));
				Assert.True(service.Remote.System_GetActivation(out trial, 2, 0, new object[] { 105, 2 }));
				Assert.Matches("^[0-9A-F]{6}(-[0-9A-F]{6})+$", full1);
				Assert.Equal(full1, full2);
				Assert.NotEqual(full1, trial);

				string opened;
				Assert.True(service.Remote.System_OpenLicFile(out opened, Data(Bogus)));
				// A file that is not a licence opens to an empty string, not to an error.
				Assert.Equal("", opened);
			}
			RemoveLicenceFiles();
		}

		private static CAServerConnectInfo TryConnect(RunningService service, int port)
		{
			// Sets the static settings every time, so each call reaches the given port.
			CommonSettings.ActivationServerDomain = "127.0.0.1";
			CommonSettings.ActivationServerPort = port.ToString();
			CommonSettings.ActivationServerPage = "/gate";
			Hashtable query = new Hashtable();
			query["_operationmode"] = "1";
			query["_reg"] = "1234";
			CAServerConnectInfo result;
			Assert.True(service.Remote.System_TryConnectAServer(out result, query, new Hashtable()));
			return result;
		}

		[Fact]
		public void OnlineActivationCarriesTheServersRefusalOrTheConnectionError()
		{
			int port = Stubs.FreePort();
			Process server = Stubs.StartLicenceServer(port);
			try
			{
				using (RunningService service = new RunningService())
				{
					CAServerConnectInfo refused = TryConnect(service, port);
					Assert.Equal(EHttpConnectionResult.Success, refused.resLanvaria);
					Assert.Equal(EActivationServerError.NoRegistrationFound, refused.srvError);
					Assert.Equal(CConnectionErrorText.GetText(EActivationServerError.NoRegistrationFound), refused.srvErrorStr);
					Assert.False(refused.TotalSuccess);

					server.Kill();
					// Waiting for the exit makes sure the port is closed before the second
					// attempt, so the attempt cannot still reach the dying process.
					server.WaitForExit();
					CAServerConnectInfo unreachable = TryConnect(service, port);
					Assert.Equal(EHttpConnectionResult.SockConnectError, unreachable.resLanvaria);
					Assert.Equal(CConnectionErrorText.GetText(EHttpConnectionResult.SockConnectError), unreachable.resLanvariaStr);
					Assert.False(unreachable.TotalSuccess);
				}
			}
			finally
			{
				// Kill throws on a process that has already exited, as it has when the test got
				// past its own Kill.
				if (!server.HasExited)
				{
					server.Kill();
				}
			}
		}

		[Fact]
		public void ErrorTextsNameEachCode()
		{
			Assert.NotEqual("", CConnectionErrorText.GetText(EActivationServerError.WrongPassword));
			Assert.NotEqual(CConnectionErrorText.GetText(EActivationServerError.WrongPassword), CConnectionErrorText.GetText(EActivationServerError.NoRegistrationFound));
			// This text is a format string and still needs its argument filled in.
			Assert.Contains("{0}", CConnectionErrorText.GetText(EActivationServerError.GateError));
			Assert.NotEqual(CConnectionErrorText.GetText(EHttpConnectionResult.SockConnectError), CConnectionErrorText.GetText(EHttpConnectionResult.ResolveDomainError));
		}
	}

	public static class Stubs
	{
		public static string Folder
		{
			get
			{
				string dir = Path.GetDirectoryName(typeof(Stubs).Assembly.Location);
				// Walks up from the test assembly until it finds a stubs folder; if none exists,
				// dir ends up null and Path.Combine throws.
				while (!Directory.Exists(Path.Combine(dir, "stubs")))
				{
					dir = Path.GetDirectoryName(dir);
				}
				return Path.Combine(dir, "stubs");
			}
		}

		public static int FreePort()
		{
			// Port 0 lets the system pick a free port; it is released before returning, so another
			// process could take it in between.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// The licence server stand-in on 127.0.0.1, once it listens.
		/// </summary>
		public static Process StartLicenceServer(int port)
		{
			string stub = Path.Combine(Folder, "LicenceServer", "licence_server.py");
			Process server = Process.Start(new ProcessStartInfo("python3", "\"" + stub + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
			// Blocks until the server prints its first line, which means it is listening; if the
			// process exits without output, ReadLine returns null and the method returns anyway.
			server.StandardOutput.ReadLine();
			return server;
		}
	}
}
