/*
 * Checks the gate list the service builds from the modem list file, the saving of profiles, and
 * ApplyCurrent, first over the remote connection and then through GateManager created directly.
 * Each test writes modem lines and polls until the gate list reaches the expected shape. It then
 * asserts fields or counts marker lines in the gt_mngr log. GateManagerTests clean the Cfg folder
 * and write the modem file themselves, since no RunningService does it for them. They call Init
 * and dispose the manager on every path.
 */
using System;
using System.IO;
using System.Linq;
using SipGsmServiceLib;
using SipGsmServiceLib.Other;
using Xunit;

namespace SipGsm.Tests
{
	public class ModemTests
	{
		private static bool Filled(SipGsmGate[] gates, int count)
		{
			// True only when the count matches and each gate has a positive signal and a model.
			// Tests therefore wait for the gates' data, not just for the entries.
			return gates.Length == count && gates.All(g => g.Signal > 0 && g.Model.Length > 0);
		}

		[Fact]
		public void ServiceListsEveryModemWithItsData()
		{
			using (RunningService service = new RunningService(RunningService.Modem1, RunningService.Modem2))
			{
				SipGsmGate[] gates = service.WaitForGates(g => Filled(g, 2));
				// Single throws unless exactly one gate has this IMEI. The asserted fields are
				// Modem1's fields in order: hardware ID, IMEI, model, operator, number, signal and
				// SIM-ready flag.
				SipGsmGate first = gates.Single(g => g.Imei == "351234567890123");
				Assert.Equal("USB\\VID_12D1&PID_1001\\1", first.HardwareID);
				Assert.Equal("E173", first.Model);
				Assert.Equal("MTS", first.Operator);
				Assert.Equal("+79001234567", first.SimNumber);
				Assert.Equal(21, first.Signal);
				Assert.True(first.SimReady);
				SipGsmGate second = gates.Single(g => g.Imei == "351234567890124");
				// Modem2's empty number field reads back as "", and its trailing 0 gives SimReady
				// false.
				Assert.Equal("", second.SimNumber);
				Assert.False(second.SimReady);
				// With a clean Cfg and no profile saved, each gate is a modem gate but none is a
				// full gate.
				Assert.All(gates, g => Assert.True(g.ModemGate && !g.FullGate));
			}
		}

		[Fact]
		public void SavedProfileIsWrittenAndReadBack()
		{
			using (RunningService service = new RunningService(RunningService.Modem1))
			{
				SipGsmConfig config = new SipGsmConfig();
				config.Imei = "351234567890123";
				config.SIP_Domain = "sip.example.test";
				config.SIP_Login = "gate1";
				config.SIP_Codec1 = SipGsmConfig.SIP_CODEC.SIP_CODEC_G729;
				Assert.True(service.Remote.SaveConfig(config));
				// The profile is written to a file named by the IMEI alone, under BaseCfgDir, and
				// carries this version attribute.
				Assert.Contains("version=\"101029\"", File.ReadAllText(Path.Combine(CommonSettings.BaseCfgDir, config.Imei)));

				SipGsmConfig loaded = new SipGsmConfig();
				Assert.True(loaded.Load(config.Imei));
				Assert.Equal("sip.example.test", loaded.SIP_Domain);
				Assert.Equal("gate1", loaded.SIP_Login);
				Assert.Equal(SipGsmConfig.SIP_CODEC.SIP_CODEC_G729, loaded.SIP_Codec1);

				// A fresh config, with no IMEI set here, is refused.
				Assert.False(service.Remote.SaveConfig(new SipGsmConfig()));
			}
		}

		[Fact]
		public void ApplyCurrentRestartsEveryGateThroughTheEngine()
		{
			using (RunningService service = new RunningService(RunningService.Modem1, RunningService.Modem2))
			{
				// Waits for both gates before applying. It waits again afterwards because the
				// apply restarts the gates and the list fills anew.
				service.WaitForGates(g => Filled(g, 2));
				Assert.True(service.Remote.ApplyCurrent());
				SipGsmGate[] gates = service.WaitForGates(g => Filled(g, 2));
				Assert.All(gates, g => Assert.True(g.ModemGate));
			}
			// Read after the using block, once the service has been stopped.
			string log = File.ReadAllText(Directory.GetFiles(Path.Combine(CommonSettings.BaseLogDir, "Service"), "gt_mngr*").Max());
			// Taking the tail from the last apply marker leaves out earlier runs in the same log.
			// A missing marker gives -1, and Substring throws.
			string apply = log.Substring(log.LastIndexOf("ApplyCurrent -->"));
			// Two gates give exactly two closes and two starts after the apply.
			Assert.Equal(2, CountOf(apply, "StopGate -- closed."));
			Assert.Equal(2, CountOf(apply, "ApplyCurrent -- started."));
		}

		private static int CountOf(string text, string part)
		{
			return (text.Length - text.Replace(part, "").Length) / part.Length;
		}
	}

	/// <summary>
	/// GateManager on its own with the engine stand-in.
	/// </summary>
	public class GateManagerTests
	{
		private static SipGsmGate[] WaitForGates(GateManager manager, Func<SipGsmGate[], bool> condition)
		{
			SipGsmGate[] gates = null;
			// The array of the latest poll is captured and returned, so the caller sees the list
			// that satisfied the condition.
			Assert.True(Modems.WaitFor(() => condition(gates = manager.GetGates())));
			return gates;
		}

		[Fact]
		public void RemovedModemIsDroppedAndAddedOneAppearsAtTheNextCheck()
		{
			RunningService.CleanConfigs();
			Modems.Write(RunningService.Modem1, RunningService.Modem2);
			GateManager manager = new GateManager();
			manager.Init();
			try
			{
				WaitForGates(manager, g => g.Length == 2);
				Modems.Write(RunningService.Modem2);
				// Runs a device check now, so the rewritten list is read.
				GatewayHelper.CheckDevices();
				SipGsmGate[] gates = WaitForGates(manager, g => g.Length == 1);
				Assert.Equal("351234567890124", gates[0].Imei);

				Modems.Write(RunningService.Modem2, RunningService.Modem1);
				GatewayHelper.CheckDevices();
				// The re-added modem is expected at index 1, after Modem2, matching the order
				// written to the file.
				WaitForGates(manager, g => g.Length == 2 && g[1].Imei == "351234567890123");
			}
			finally
			{
				manager.Dispose();
			}
		}

		[Fact]
		public void OldConfigIsConvertedAtStart()
		{
			RunningService.CleanConfigs();
			// An empty list, so starting the manager only converts the old profile.
			Modems.Write();
			// The old profile is the IMEI with .xml. The converted one, checked below, has no
			// extension.
			File.WriteAllText(Path.Combine(CommonSettings.BaseCfgDir, "351234567890123.xml"),
				"<profile><sip><domain>old.example.test</domain><user_id>olduser</user_id></sip><modem /></profile>");
			GateManager manager = new GateManager();
			manager.Init();
			manager.Dispose();

			string converted = Path.Combine(CommonSettings.BaseCfgDir, "351234567890123");
			Assert.Contains("version=\"101029\"", File.ReadAllText(converted));
			SipGsmConfig config = new SipGsmConfig();
			Assert.True(config.Load_101029(converted));
			Assert.Equal("old.example.test", config.SIP_Domain);

			// the old file stays beside the new one, and a later start keeps what was changed since
			config.SIP_Domain = "new.example.test";
			Assert.True(config.Save_101029());
			// A second start must keep the edited converted file even though the old .xml is still
			// beside it.
			manager = new GateManager();
			manager.Init();
			manager.Dispose();
			Assert.True(config.Load_101029(converted));
			Assert.Equal("new.example.test", config.SIP_Domain);
		}

		[Fact]
		public void ChannelsGoToFullGatesInListOrderAndExtraOnesAreClosed()
		{
			RunningService.CleanConfigs();
			Modems.Write(RunningService.Modem1, RunningService.Modem2);
			// Empty profiles are saved for both IMEIs before Init, so either gate could become a
			// full gate.
			foreach (string imei in new[] { "351234567890123", "351234567890124" })
			{
				SipGsmConfig config = new SipGsmConfig();
				config.Imei = imei;
				Assert.True(config.Save_101029());
			}
			GateManager manager = new GateManager();
			manager.Init();
			try
			{
				WaitForGates(manager, g => Filled(g));
				// With one channel, the first gate in list order becomes full and registers, and
				// the second stays a modem gate only.
				manager.SetLimits_Channels(1);
				SipGsmGate[] gates = WaitForGates(manager, g => g[0].FullGate && g[0].SipState == SipGsmGate.ESipState.REGISTERED);
				Assert.False(gates[1].FullGate);
				Assert.True(gates[1].ModemGate);

				// With zero channels, no gate stays full.
				manager.SetLimits_Channels(0);
				gates = WaitForGates(manager, g => !g[0].FullGate);
				Assert.False(gates[1].FullGate);
			}
			finally
			{
				manager.Dispose();
			}
		}

		private static bool Filled(SipGsmGate[] gates)
		{
			// Unlike ModemTests.Filled, this asks only for two gates that both have IMEIs.
			return gates.Length == 2 && gates.All(g => g.Imei.Length > 0);
		}
	}
}
