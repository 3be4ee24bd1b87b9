/*
 * Drives the device list and settings pages of the manager's window against RunningService with
 * two modems. The tests wait for the list to fill, then open a modem's settings by firing the
 * list's private OnSetClick event. They edit private text boxes and combo boxes and click buttons
 * by their localised text. Each saved profile is read back from Cfg. Other tests count
 * ApplyCurrent markers in the gt_mngr log to check that Update confirms first, and call the static
 * helpers that map signal values and gate states to what the list shows.
 */
using System.IO;
using System.Linq;
using melveTo;
using SipGsmServiceLib;
using SipGsmServiceLib.Other;
using Xunit;

namespace SipGsm.Tests
{
	public class SettingTabTests
	{
		private static GWDeviceList ListOf(SipGsmForm form)
		{
			// Takes the first top-level control that contains a device list, visible or not, so
			// the list is found while another page is shown.
			return Ui.Find<GWDeviceList>(form.Controls.Cast<System.Windows.Forms.Control>().First(c => Ui.Find<GWDeviceList>(c) != null));
		}

		private static GWDeviceList ShowFilledList(SipGsmForm form)
		{
			form.Show();
			GWDeviceList list = ListOf(form);
			// Waits until both entries carry an IMEI and a positive signal. Pump is used because
			// the list updates through the form's message loop.
			Assert.True(Ui.Pump(() => list.Items.Length == 2 && list.Items.All(p => p.Gate.Imei.Length > 0 && p.Gate.Signal > 0)));
			return list;
		}

		private static GWDeviceSettings OpenSettings(SipGsmForm form, GWDeviceList list, int index)
		{
			// Fires the row's set event with its index. The visible page must then be the settings
			// page, and its editor is returned.
			Ui.Raise(list, "OnSetClick", index);
			Assert.IsType<ItemDeviceSettings>(Ui.Page(form));
			return Ui.Find<GWDeviceSettings>(Ui.Page(form));
		}

		[Fact]
		public void ListShowsEveryModemOfTheService()
		{
			// The modems are written in reverse order, so the IMEI order checked below comes from
			// the list's sorting.
			using (RunningService service = new RunningService(RunningService.Modem2, RunningService.Modem1))
			using (SipGsmForm form = new SipGsmForm(service.Remote))
			{
				GWDeviceList list = ShowFilledList(form);
				// sorted by IMEI
				Assert.Equal(new[] { "351234567890123", "351234567890124" }, list.Items.Select(p => p.Gate.Imei));
				Assert.Equal("MTS", list.Items[0].Gate.Operator);
				Assert.Equal(21, list.Items[0].Gate.Signal);
				// No profiles exist yet, so no entry has a config.
				Assert.All(list.Items, p => Assert.Null(p.Config));
				Assert.Equal(2, Ui.All<GWButton>(list).Count(b => b.Visible && b.Enabled && b.Text == Lang.DevList_BtnSet));
				form.Close();
			}
		}

		[Fact]
		public void EditedSettingsAreSavedAndShownAgainAndCopiedToAnotherModem()
		{
			using (RunningService service = new RunningService(RunningService.Modem1, RunningService.Modem2))
			using (SipGsmForm form = new SipGsmForm(service.Remote))
			{
				GWDeviceList list = ShowFilledList(form);
				GWDeviceSettings editor = OpenSettings(form, list, 0);
				Ui.Field<GWTextBox>(editor, "tbDomain").Text = "sip.example.test";
				Ui.Field<GWTextBox>(editor, "tbLogin").Text = "gate1";
				// Text that is not a port; the saved profile ends up with 5060, as asserted below.
				Ui.Field<GWTextBox>(editor, "tbDomainPort").Text = "not a port";
				// Codec index 2 is saved as G729, as asserted below.
				Ui.Field<GWComboBox[]>(editor, "cbCodecs")[0].SelectedIndex = 2;
				Ui.Click(Ui.Page(form), Lang.ButtonSave);

				// After saving, the page shown is the same list instance that ListOf finds.
				Assert.Same(ListOf(form), Ui.Find<GWDeviceList>(Ui.Page(form)));
				SipGsmConfig saved = new SipGsmConfig();
				Assert.True(saved.Load("351234567890123"));
				Assert.Equal("sip.example.test", saved.SIP_Domain);
				Assert.Equal("gate1", saved.SIP_Login);
				Assert.Equal(5060, saved.SIP_DomainPort);
				Assert.Equal(SipGsmConfig.SIP_CODEC.SIP_CODEC_G729, saved.SIP_Codec1);
				// The list picks up the saved profile later, so the test pumps until the first
				// entry has a config.
				Assert.True(Ui.Pump(() => list.Items[0].Config != null));

				editor = OpenSettings(form, list, 0);
				Assert.Equal("sip.example.test", Ui.Field<GWTextBox>(editor, "tbDomain").Text);
				Ui.Field<GWTextBox>(editor, "tbLogin").Text = "dropped";
				// Cancel discards the edit, and the saved login stays "gate1".
				Ui.Click(Ui.Page(form), Lang.ButtonCancel);
				saved.Load("351234567890123");
				Assert.Equal("gate1", saved.SIP_Login);

				editor = OpenSettings(form, list, 1);
				ItemDeviceSettings page = (ItemDeviceSettings)Ui.Page(form);
				// For the second modem a combo box is shown. Index 0 loads the first modem's saved
				// profile into the editor.
				Assert.True(page.ComboVisible);
				page.Combobox.SelectedIndex = 0;
				Assert.Equal("sip.example.test", Ui.Field<GWTextBox>(editor, "tbDomain").Text);
				Ui.Click(page, Lang.ButtonSave);
				SipGsmConfig copied = new SipGsmConfig();
				Assert.True(copied.Load("351234567890124"));
				Assert.Equal("sip.example.test", copied.SIP_Domain);
				// The copied profile keeps the second modem's own IMEI, not the source's.
				Assert.Equal("351234567890124", copied.Imei);
				form.Close();
			}
		}

		[Fact]
		public void UpdateAsksFirstThenAppliesTheCurrentSettings()
		{
			using (RunningService service = new RunningService(RunningService.Modem1, RunningService.Modem2))
			using (SipGsmForm form = new SipGsmForm(service.Remote))
			{
				GWDeviceList list = ShowFilledList(form);
				Ui.Click(Ui.Page(form), Lang.ButtonUpdateDevices);
				// The first Update only asks for confirmation, and Cancel returns to the same
				// list.
				Assert.IsType<ItemConfirm>(Ui.Page(form));
				Ui.Click(Ui.Page(form), Lang.ButtonCancel);
				Assert.Same(list, Ui.Find<GWDeviceList>(Ui.Page(form)));

				string log = Directory.GetFiles(Path.Combine(CommonSettings.BaseLogDir, "Service"), "gt_mngr*").Max();
				// The count before confirming is the baseline, so the confirmed Update must add
				// exactly one marker.
				int applied = CountApplies(log);
				Ui.Click(Ui.Page(form), Lang.ButtonUpdateDevices);
				Ui.Click(Ui.Page(form), Lang.ButtonContinue);
				Assert.Same(list, Ui.Find<GWDeviceList>(Ui.Page(form)));
				Assert.Equal(applied + 1, CountApplies(log));
				form.Close();
			}
		}

		private static int CountApplies(string log)
		{
			using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				string text = reader.ReadToEnd();
				// Counts the markers by the length removed, as CountOf does in the other test
				// classes; the log is opened shared because the service is still writing it.
				return (text.Length - text.Replace("ApplyCurrent -->", "").Length) / "ApplyCurrent -->".Length;
			}
		}

		[Fact]
		public void SignalLevelsCoverTheCsqRange()
		{
			// Worked values: 0 gives 0, 1 gives 1, 6 gives 2, 24 and 31 give 5, and 99 gives 0.
			Assert.Equal(0, GWDeviceList.ConvertSignalToByte(0));
			Assert.Equal(1, GWDeviceList.ConvertSignalToByte(1));
			Assert.Equal(2, GWDeviceList.ConvertSignalToByte(6));
			Assert.Equal(5, GWDeviceList.ConvertSignalToByte(24));
			Assert.Equal(5, GWDeviceList.ConvertSignalToByte(31));
			Assert.Equal(0, GWDeviceList.ConvertSignalToByte(99));
		}

		[Fact]
		public void StateFollowsTheGateCondition()
		{
			SipGsmGate gate = new SipGsmGate();
			// A new gate is Gray, a modem gate is Yellow and a full gate is Green. Down gives Red
			// even while the gate is full.
			Assert.Equal(GWDeviceList.EModemState.Gray, GWDeviceList.GetModemState(gate));
			gate.ModemGate = true;
			Assert.Equal(GWDeviceList.EModemState.Yellow, GWDeviceList.GetModemState(gate));
			gate.FullGate = true;
			Assert.Equal(GWDeviceList.EModemState.Green, GWDeviceList.GetModemState(gate));
			gate.Down = true;
			Assert.Equal(GWDeviceList.EModemState.Red, GWDeviceList.GetModemState(gate));

			gate.SipState = SipGsmGate.ESipState.REGISTERED;
			// With the gate REGISTERED, no config gives SIPError1 and a config gives SIPError2
			// while the gate is full. A gate that is not full gives unregistered, and turning
			// registration off gives the no-need-to-register text.
			Assert.Equal(Lang.DevList_SIPError1, GWDeviceList.GetSipStateText(new PairGateConfig(gate, null)));
			SipGsmConfig config = new SipGsmConfig();
			Assert.Equal(Lang.DevList_SIPError2, GWDeviceList.GetSipStateText(new PairGateConfig(gate, config)));
			gate.FullGate = false;
			Assert.Equal(Lang.SipError_SipUnregistered, GWDeviceList.GetSipStateText(new PairGateConfig(gate, config)));
			config.SIP_Registration = false;
			Assert.Equal(Lang.SipError_SipNoNeedReg, GWDeviceList.GetSipStateText(new PairGateConfig(gate, config)));
		}
	}
}
