using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using SipGsmServiceLib.Activation;
using SipGsmServiceLib.Activation.Components;
using SipGsmServiceLib.Activation.Controls;
using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Other;
using Xunit;

namespace SipGsm.Tests
{
	/// <summary>
	/// The activation wizard as the manager opens it: its RemoteService set, shown, and started by
	/// the window system's activation.
	/// </summary>
	public sealed class Wizard : IDisposable
	{
		public readonly ActivationForm Form = new ActivationForm();

		public Wizard(RunningService service)
		{
			Form.SetRemoteServer(service.Remote);
			Form.Show();
			// Show alone does not make the form the active window in a test run, so the activation
			// handler is called directly; the wizard sets up its first page there.
			typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, new object[] { EventArgs.Empty });
			// Lets the queued window messages run so the first page is in place before anything is
			// asserted.
			Application.DoEvents();
		}

		public EAMode Mode
		{
			get { return Ui.Field<EAMode>(Form, "m_CurrentMode"); }
		}

		public Control Page
		{
			get { return Ui.Field<Control>(Form, "m_CurrentControl"); }
		}

		public OButton Button(string name)
		{
			return Ui.Field<OButton>(Form, name);
		}

		public void Choose(string text)
		{
			// The first button whose text begins with the given words is taken, so a caption may
			// go on past them.
			ORadioButton radio = Ui.All<ORadioButton>(Page).FirstOrDefault(r => r.Text.StartsWith(text));
			Assert.NotNull(radio);
			radio.Checked = true;
			// The page listens to the control's own OnCheckedChanged delegate, so it is raised by
			// hand once Checked is set.
			Ui.Raise(radio, "OnCheckedChanged", radio, EventArgs.Empty);
			Application.DoEvents();
		}

		public void Proceed()
		{
			// A click on a disabled button does nothing, so without this check a test would stay
			// on the same page without failing.
			Assert.True(Button("btnProceed").Enabled);
			Button("btnProceed").PerformClick();
			Application.DoEvents();
		}

		public void Back()
		{
			Button("btnBack").PerformClick();
			Application.DoEvents();
		}

		public ArrayList Trace
		{
			get { return Ui.Field<ArrayList>(Form, "m_TraceList"); }
		}

		public void Dispose()
		{
			// Close throws on a disposed form, so it is only called while the form still exists.
			if (!Form.IsDisposed) Form.Close();
		}
	}

	public class ActivationTests
	{
		/// <summary>
		/// Full product, online, through the registration fields to the wait page.
		/// </summary>
		private static void GoOnline(Wizard wizard)
		{
			Assert.Equal(EAMode.L01_Product, wizard.Mode);
			Assert.False(wizard.Button("btnProceed").Enabled);
			wizard.Choose("Lanvaria SIP-GSM Full");
			wizard.Proceed();
			Assert.Equal(EAMode.L04_ActivationMode, wizard.Mode);
			wizard.Choose("Автоматический");
			wizard.Proceed();
			Assert.Equal(EAMode.L05_AutoFields, wizard.Mode);

			// Boxes come in control order and must line up with the values; a seventh box would
			// run past the six values.
			OTextBox[] fields = Ui.All<OTextBox>(wizard.Page).ToArray();
			string[] values = { "1234", "secret", "Example Ltd", "Tver", "+7 000", "it@example.test" };
			for (int i = 0; i < fields.Length; i++) fields[i].Text = values[i];
			// Blanking any one box must disable Proceed; it is filled again before going on.
			fields[3].Text = "";
			Assert.False(wizard.Button("btnProceed").Enabled);
			fields[3].Text = values[3];
			wizard.Proceed();
			Assert.Equal(EAMode.L07_AutoWait, wizard.Mode);
		}

		/// <summary>
		/// Trial product, manual activation.
		/// </summary>
		private static void GoManual(Wizard wizard)
		{
			wizard.Choose("Lanvaria SIP-GSM Trial");
			wizard.Proceed();
			wizard.Choose("Ручной");
			wizard.Proceed();
		}

		[Fact]
		public void OnlineAttemptShowsTheServersRefusal()
		{
			int port = Stubs.FreePort();
			Process server = Stubs.StartLicenceServer(port);
			try
			{
				using (RunningService service = new RunningService())
				using (Wizard wizard = new Wizard(service))
				{
					// CommonSettings are static, so these values carry over into any later test in
					// the same process.
					CommonSettings.ActivationServerDomain = "127.0.0.1";
					CommonSettings.ActivationServerPort = port.ToString();
					GoOnline(wizard);
					// The attempt finishes while messages are pumped, so the test polls for up to
					// 30 seconds instead of asserting at once.
					Assert.True(Ui.Pump(() => wizard.Mode == EAMode.L09_AutoSrvError, 30000));
					string refusal = CConnectionErrorText.GetText(EActivationServerError.NoRegistrationFound);
					Assert.Contains(Ui.All<Label>(wizard.Page), l => l.Text.Contains(refusal));

					wizard.Back();
					Assert.Equal(EAMode.L05_AutoFields, wizard.Mode);
					// at the wizard's size no caption lies over a box and hides what is typed
					Assert.DoesNotContain(Ui.All<Label>(wizard.Page), l => Ui.All<OTextBox>(wizard.Page).Any(t => l.Bounds.IntersectsWith(t.Bounds)));
					wizard.Button("btnExit").PerformClick();
					Assert.Equal(DialogResult.Cancel, wizard.Form.DialogResult);
				}
			}
			finally
			{
				server.Kill();
			}
		}

		[Fact]
		public void OnlineAttemptWithoutTheServerAsksHowToConnectThenShowsTheInternetError()
		{
			using (RunningService service = new RunningService())
			using (Wizard wizard = new Wizard(service))
			{
				CommonSettings.ActivationServerDomain = "127.0.0.1";
				// No process listens on this port, so the connection attempt fails.
				CommonSettings.ActivationServerPort = Stubs.FreePort().ToString();
				GoOnline(wizard);
				Assert.True(Ui.Pump(() => wizard.Mode == EAMode.L06_AutoConnectionMode, 30000));
				Assert.False(wizard.Button("btnProceed").Enabled);
				wizard.Choose("Прямое");
				wizard.Proceed();
				Assert.True(Ui.Pump(() => wizard.Mode == EAMode.L08_AutoInetError, 30000));
			}
		}

		[Fact]
		public void ManualActivationShowsTheCodeAndRefusesAFileThatIsNotALicence()
		{
			string bogus = Path.GetTempFileName();
			File.WriteAllText(bogus, "not a licence");
			using (RunningService service = new RunningService())
			using (Wizard wizard = new Wizard(service))
			{
				GoManual(wizard);
				Assert.Equal(EAMode.L10_ManualFields, wizard.Mode);
				string code;
				// These are the same product values GoManual picks for the trial, so the code the
				// service gives must be the one shown on the page.
				Assert.True(service.Remote.System_GetActivation(out code, (int)EARegType.Computer, 0, new object[] { 105, 2 }));
				Assert.Contains(Ui.All<OTextBox>(wizard.Page), t => t.Text == code);
				// the code is kept without its separators for sending
				Assert.Equal(code.Replace("-", ""), Ui.Field<string>(wizard.Form, "m_ActivationCode"));

				Assert.False(wizard.Button("btnProceed").Enabled);
				// Called directly to skip the file dialog; the file's content is what must be
				// refused.
				typeof(L10_ManualFields).GetMethod("CheckFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(wizard.Page, new object[] { bogus });
				wizard.Proceed();
				Assert.Equal(EAMode.L11_ManualError, wizard.Mode);

				wizard.Back();
				Assert.Equal(EAMode.L10_ManualFields, wizard.Mode);
				wizard.Back();
				Assert.Equal(EAMode.L04_ActivationMode, wizard.Mode);
			}
			File.Delete(bogus);
		}

		[Fact]
		public void GoingForwardToAVisitedPageCutsTheTraceBackToIt()
		{
			using (RunningService service = new RunningService())
			using (Wizard wizard = new Wizard(service))
			{
				GoManual(wizard);
				// The trace lists each page visited, in order, ending with the current page.
				Assert.Equal(new object[] { EAMode.L01_Product, EAMode.L04_ActivationMode, EAMode.L10_ManualFields }, wizard.Trace.ToArray());
				Assert.True(wizard.Button("btnBack").Visible);

				wizard.Back();
				Assert.Equal(new object[] { EAMode.L01_Product, EAMode.L04_ActivationMode }, wizard.Trace.ToArray());
				wizard.Back();
				Assert.Equal(EAMode.L01_Product, wizard.Mode);
				// The first page has nowhere to go back to, so Back is hidden there.
				Assert.False(wizard.Button("btnBack").Visible);
			}
		}
	
		[Fact]
		public void ChoicePagesFollowTheProductGiven()
		{
			using (L01_Product l01 = new L01_Product())
			{
				AProductInfo[] products = { new AProductInfo { Name = "One" }, new AProductInfo { Name = "Two" } };
				l01.SubProductsInfo = products;
				// null keeps the buttons, so a click on one still picks its product
				l01.SubProductsInfo = null;
				ORadioButton second = l01.Controls.OfType<ORadioButton>().Single(r => r.Text == "Two");
				second.Checked = true;
				Ui.Raise(second, "OnCheckedChanged", second, EventArgs.Empty);
				// The page hands back the very object it was given, not a copy.
				Assert.Same(products[1], l01.SelectedProduct);
			}
			using (L02_AttachMode l02 = new L02_AttachMode())
			{
				ORadioButton computer = Ui.Field<ORadioButton>(l02, "rComp");
				computer.Checked = true;
				Ui.Raise(computer, "OnCheckedChanged", computer, EventArgs.Empty);
				Assert.Equal(EARegType.Computer, l02.SelectedRegType);
				// a new product asks for the choice again, and shows none made
				l02.ActivatedProductInfo = new AProductInfo();
				Assert.Equal(EARegType.None, l02.SelectedRegType);
				Assert.False(computer.Checked);
			}
		}

		[Fact]
		public void HiddenButtonBoxDrawsOnItsParentWhereItStands()
		{
			using (Form form = new Form())
			{
				Panel parent = new Panel { Size = new Size(300, 100), BackColor = Color.White, Parent = form };
				OButtonEdit edit = new OButtonEdit { Bounds = new Rectangle(100, 40, 100, 20), DrawInvisible = true, Parent = parent };
				edit.Visible = false;
				form.Show();
				using (Bitmap bitmap = new Bitmap(300, 100))
				{
					parent.DrawToBitmap(bitmap, new Rectangle(0, 0, 300, 100));
					// The box covers x 100 to 200 and y 40 to 60; the area to its left and above
					// it must stay white.
					Assert.Equal(0, Dark(bitmap, new Rectangle(0, 0, 100, 40)));
					// A strip at the box's right end, x 183 to 198 and y 41 to 58, must show dark
					// pixels although the box is hidden.
					Assert.NotEqual(0, Dark(bitmap, new Rectangle(183, 41, 16, 18)));
				}
			}
		}

		/// <summary>
		/// Counts pixels with brightness below 0.5 inside the area; a plain white area gives 0.
		/// </summary>
		private static int Dark(Bitmap bitmap, Rectangle area)
		{
			int count = 0;
			for (int x = area.Left; x < area.Right; x++)
				for (int y = area.Top; y < area.Bottom; y++)
					if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f) count++;
			return count;
		}
	}
}
