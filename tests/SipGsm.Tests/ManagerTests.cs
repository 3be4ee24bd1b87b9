/*
 * Drives the manager's main window and its drawing controls against a service started in this
 * process. Reflection reaches private fields and fires private events. Ui finds a form's visible
 * page, searches the control tree depth-first, clicks buttons by their text and runs the message
 * loop while polling. The tests walk the menu tabs and their hit rectangles, launch the separate
 * manager program and count connection lines in the service log, stop the service under an open
 * window, scroll a long page, and compare the pixels of rendered markup.
 */
using System;
using System.Diagnostics;
using System.Drawing;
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
			// Looks up the event's private backing delegate by its exact name. If the name is
			// wrong or no handler is subscribed, the field or its value is null and the next line
			// throws, failing the test. DynamicInvoke passes args in order, so they must match the
			// delegate's parameters.
			FieldInfo field = control.GetType().GetField(eventField, BindingFlags.Instance | BindingFlags.NonPublic);
			((Delegate)field.GetValue(control)).DynamicInvoke(args);
		}

		public static T Field<T>(object owner, string name)
		{
			// GetType().GetField with NonPublic does not return private fields declared on a base
			// class, so the name must be declared on the concrete type.
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		public static bool Pump(Func<bool> condition, int milliseconds = 10000)
		{
			// Application.DoEvents runs before each check, so work posted to the form's message
			// loop gets done while the test waits on that same thread.
			return Modems.WaitFor(() => { Application.DoEvents(); return condition(); }, milliseconds);
		}

		public static Control Page(Form form)
		{
			// The form holds the menu and one visible page. Single throws if no other control, or
			// more than one, is visible, which fails a half-finished page switch.
			return form.Controls.Cast<Control>().Single(c => c.Visible && !(c is GWMenu));
		}

		public static T Find<T>(Control root) where T : Control
		{
			// Depth-first, with each child checked before its own children; returns the first
			// match in Controls order, or null when there is none.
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
			// First throws when no visible button has this text; hidden buttons with the same text
			// are skipped.
			GWButton button = All<GWButton>(page).First(b => b.Visible && b.Text == text);
			button.PerformClick();
			// Runs pending messages once so changes posted by the click are applied before the
			// caller inspects the page.
			Application.DoEvents();
		}

		public static System.Collections.Generic.IEnumerable<T> All<T>(Control root) where T : Control
		{
			// Lazy depth-first walk that also yields matches nested under a matched control,
			// unlike Find, which stops at the first.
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
				// Six tabs; index 0 is the device list page, checked on the next line, so texts[0]
				// is left null and the loop starts at 1.
				Assert.Equal(6, menu.Items.Length);
				Assert.NotNull(Ui.Find<GWDeviceList>(Ui.Page(form)));

				string[] texts = { null, Lang.HTML_Routing, Lang.HTML_Record, Lang.HTML_IVR, Lang.HTML_CallCenter, Lang.HTML_Stat };
				for (int tab = 1; tab < texts.Length; tab++)
				{
					menu.SelectedItem = tab;
					// The test sets the selection and then fires the private event with the same
					// index. The visible page's HTML label must then show that tab's text.
					Ui.Raise(menu, "OnItemChange", tab);
					Assert.Equal(texts[tab], Ui.Find<GWHTMLLabel>(Ui.Page(form)).Text);
				}
				// tabs given anew are hit where they are drawn, the last one ending at the row's end
				menu.Items = new[] { "Tab", "Other" };
				// menuCoors holds one hit rectangle per item and is rebuilt when Items is
				// assigned, so two items give two rectangles.
				Rectangle[] hits = Ui.Field<Rectangle[]>(menu, "menuCoors");
				Assert.Equal(2, hits.Length);
				// The last rectangle ends 20 px before the menu's right edge, with one pixel of
				// slack: for a width of 500, Right must be 479 to 481.
				Assert.InRange(hits[1].Right, menu.Width - 21, menu.Width - 19);

				Ui.Click(Ui.Page(form), Lang.ButtonClose);
				// Either outcome of Close passes: the form is disposed or only hidden.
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
				// Max over the file names picks the lexically last Service log. The count taken
				// before launch is the baseline, so only a new connection line counts.
				string log = Directory.GetFiles(Path.Combine(CommonSettings.BaseLogDir, "Service"), "Service*").Max();
				int connected = CountOf(ReadShared(log), "OnConnected --");
				Assert.True(Modems.WaitFor(() => Modems.PortOpen(CommonSettings.ServerPort)));
				// The path is quoted so that spaces survive. With UseShellExecute false, mono is
				// started directly.
				Process manager = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false });
				try
				{
					// Waits up to 30 s for the count to pass the baseline. ReadShared is needed
					// because the service still holds the log open for writing.
					Assert.True(Modems.WaitFor(() => CountOf(ReadShared(log), "OnConnected --") > connected, 30000));
				}
				finally
				{
					// Killed in finally so a failed wait does not leave the manager running.
					// WaitForExit ensures it is gone before the port is probed again.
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
			// Created outside a using block so it can be disposed after the form. Dispose then
			// disconnects the remote once the window is closed.
			RunningService service = new RunningService();
			using (SipGsmForm form = new SipGsmForm(service.Remote))
			{
				form.Show();
				SipGsmServiceObject.StopService();
				// Pump keeps the message loop running so the form can react to the shutdown and
				// dispose itself within the default 10 s.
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
				// The bare control is hosted by ItemRecords as its scrolled content, as the
				// assertions on page.Top show.
				ItemRecords panel = new ItemRecords("title", page);
				panel.Dock = DockStyle.Fill;
				panel.Parent = form;
				form.Show();
				// the page sets its own height, as the text pages do
				page.Height = 1000;
				GWScroll bar = Ui.All<GWScroll>(panel).Single();
				int top = page.Top;
				// The bar shows because 1000 px is more than the form's client height.
				Assert.True(bar.Visible);
				// OnMouseWheel is protected, so it is invoked by reflection on the page. A delta
				// of -120 is one notch down and moves the page up 15 px.
				typeof(Control).GetMethod("OnMouseWheel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120) });
				Assert.Equal(top - 15, page.Top);

				// -5000 overshoots, and the page is clamped so that its bottom rests 50 px above
				// the panel's bottom. +5000 brings it back exactly to its first top.
				bar.Scroll(-5000);
				// the page's bottom stops at the bottom bar
				Assert.Equal(panel.Height - 50, page.Bottom);
				bar.Scroll(5000);
				Assert.Equal(top, page.Top);
			}
		}

		[Fact]
		public void MarkupDrawsItsOwnTagsAndLinksInTheLinkColour()
		{
			// a tag that is not one of the label's own draws its text as plain
			using (Bitmap plain = Draw("<html>word</html>"), wrapped = Draw("<html><body>word</body></html>"))
			{
				// Every pixel of the two 300 by 40 bitmaps must match, so an unknown body tag must
				// change nothing in the drawing.
				Assert.True(Enumerable.Range(0, plain.Width).All(x => Enumerable.Range(0, plain.Height).All(y => plain.GetPixel(x, y) == wrapped.GetPixel(x, y))));
			}
			// the words of a link after a tag inside it keep the link colour
			using (Bitmap link = Draw("<html><a href=\"x\">one <b>two</b> three</a></html>"))
			{
				// No pixel may be reddish, that is in the default text colour. White fails both
				// colour tests because its red and blue are both 255.
				Assert.False(Enumerable.Range(0, link.Width).Any(x => Enumerable.Range(0, link.Height).Any(y => link.GetPixel(x, y).R > 150 && link.GetPixel(x, y).B < 100)));
				Assert.True(Enumerable.Range(0, link.Width).Any(x => Enumerable.Range(0, link.Height).Any(y => link.GetPixel(x, y).B > 150 && link.GetPixel(x, y).R < 100)));
			}
		}

		/// <summary>
		/// Text in red, links in blue, on white.
		/// </summary>
		private static Bitmap Draw(string text)
		{
			// Each call draws on a fresh white 300 by 40 bitmap, with the layout inset one pixel
			// on every side.
			Bitmap bitmap = new Bitmap(300, 40);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(Color.White);
				LinkText layout = new LinkText();
				layout.Graphics = graphics;
				layout.Font = new Font("Tahoma", 8.25f);
				layout.Rectangle = new Rectangle(1, 1, 298, 38);
				layout.ColorDefaultText = Color.Red;
				layout.ColorDefaultLink = Color.Blue;
				layout.Text = text;
				layout.Draw();
			}
			return bitmap;
		}

		private static string ReadShared(string path)
		{
			// FileShare.ReadWrite lets the file open while the running service still has it open
			// for writing. The default sharing would refuse that.
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		private static int CountOf(string text, string part)
		{
			// Counts non-overlapping occurrences by the length removed: "ab ab" with "ab" gives (5
			// - 1) / 2 = 2. The part must not be empty.
			return (text.Length - text.Replace(part, "").Length) / part.Length;
		}
	}
}
