using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using melveTo;
using SipGsmServiceLib;
using SipGsmServiceLib.Other;
using Xunit;

namespace SipGsm.Tests
{
	/// <summary>
	/// The manager's window, joined as its Main joins it, against the service started in-process.
	/// </summary>
	public static class Ui
	{
		/// <summary>
		/// Raises an event of a control the way the control itself does when it is clicked.
		/// </summary>
		public static void Raise(object control, string eventField, params object[] args)
		{
			FieldInfo field = control.GetType().GetField(eventField, BindingFlags.Instance | BindingFlags.NonPublic);
			((Delegate)field.GetValue(control)).DynamicInvoke(args);
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		public static bool Pump(Func<bool> condition, int milliseconds = 10000)
		{
			return Modems.WaitFor(() => { Application.DoEvents(); return condition(); }, milliseconds);
		}

		public static Control Page(Form form)
		{
			return form.Controls.Cast<Control>().Single(c => c.Visible && !(c is GWMenu));
		}

		public static T Find<T>(Control root) where T : Control
		{
			foreach (Control child in root.Controls)
			{
				if (child is T) return (T)child;
				T found = Find<T>(child);
				if (found != null) return found;
			}
			return null;
		}

		public static void Click(Control page, string text)
		{
			GWButton button = All<GWButton>(page).First(b => b.Visible && b.Text == text);
			button.PerformClick();
			Application.DoEvents();
		}

		public static System.Collections.Generic.IEnumerable<T> All<T>(Control root) where T : Control
		{
			foreach (Control child in root.Controls)
			{
				if (child is T) yield return (T)child;
				foreach (T inner in All<T>(child)) yield return inner;
			}
		}
	}

	public class ManagerTests
	{
		[Fact]
		public void MainWindowShowsEachTabsPageAndCloses()
		{
			using (RunningService service = new RunningService())
			using (SipGsmForm form = new SipGsmForm(service.Remote))
			{
				form.Show();
				GWMenu menu = form.Controls.OfType<GWMenu>().Single();
				Assert.Equal(6, menu.Items.Length);
				Assert.NotNull(Ui.Find<GWDeviceList>(Ui.Page(form)));

				string[] texts = { null, Lang.HTML_Routing, Lang.HTML_Record, Lang.HTML_IVR, Lang.HTML_CallCenter, Lang.HTML_Stat };
				for (int tab = 1; tab < texts.Length; tab++)
				{
					menu.SelectedItem = tab;
					Ui.Raise(menu, "OnItemChange", tab);
					Assert.Equal(texts[tab], Ui.Find<GWHTMLLabel>(Ui.Page(form)).Text);
				}

				Ui.Click(Ui.Page(form), Lang.ButtonClose);
				Assert.True(form.IsDisposed || !form.Visible);
			}
		}

		[Fact]
		public void ManagerProgramConnectsToTheService()
		{
			string exe = Path.Combine(Path.GetDirectoryName(typeof(SipGsmForm).Assembly.Location), "melveTo.exe");
			using (RunningService service = new RunningService())
			{
				// the service serves one manager at a time
				service.Remote.Disconnect();
				string log = Directory.GetFiles(Path.Combine(CommonSettings.BaseLogDir, "Service"), "Service*").Max();
				int connected = CountOf(ReadShared(log), "OnConnected --");
				Assert.True(Modems.WaitFor(() => Modems.PortOpen(CommonSettings.ServerPort)));
				Process manager = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false });
				try
				{
					Assert.True(Modems.WaitFor(() => CountOf(ReadShared(log), "OnConnected --") > connected, 30000));
				}
				finally
				{
					manager.Kill();
					manager.WaitForExit();
				}
				// listening again once it has seen the manager go
				Assert.True(Modems.WaitFor(() => Modems.PortOpen(CommonSettings.ServerPort)));
			}
		}

		[Fact]
		public void MainWindowClosesWhenTheServiceShutsDown()
		{
			RunningService service = new RunningService();
			using (SipGsmForm form = new SipGsmForm(service.Remote))
			{
				form.Show();
				SipGsmServiceObject.StopService();
				Assert.True(Ui.Pump(() => form.IsDisposed));
			}
			service.Dispose();
		}

		[Fact]
		public void LongPageScrollsWithinItsLengthByWheelAndBar()
		{
			Control page = new Control();
			using (Form form = new Form())
			{
				ItemRecords panel = new ItemRecords("title", page);
				panel.Dock = DockStyle.Fill;
				panel.Parent = form;
				form.Show();
				// the page sets its own height, as the text pages do
				page.Height = 1000;
				GWScroll bar = Ui.All<GWScroll>(panel).Single();
				int top = page.Top;
				Assert.True(bar.Visible);
				typeof(Control).GetMethod("OnMouseWheel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120) });
				Assert.Equal(top - 15, page.Top);

				bar.Scroll(-5000);
				// the page's bottom stops at the bottom bar
				Assert.Equal(panel.Height - 50, page.Bottom);
				bar.Scroll(5000);
				Assert.Equal(top, page.Top);
			}
		}

		private static string ReadShared(string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		private static int CountOf(string text, string part)
		{
			return (text.Length - text.Replace(part, "").Length) / part.Length;
		}
	}
}
