using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BlueScan.Tests
{
	/// <summary>Drives the forms as a user would: their parts by name, clicks, the message loop,
	/// and an answer to the next modal window.</summary>
	static class Ui
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		public static T Get<T>(object form, string name)
		{
			return (T)form.GetType().GetField(name, Any).GetValue(form);
		}

		public static void Set(object form, string name, object value)
		{
			form.GetType().GetField(name, Any).SetValue(form, value);
		}

		public static object Call(object target, string name, params object[] args)
		{
			return target.GetType().GetMethod(name, Any).Invoke(target, args);
		}

		/// <summary>Points the stand-in stack at a fresh copy of a radio file kept with the tests,
		/// and forgets the settings that earlier windows saved.</summary>
		public static void Radio(string name)
		{
			string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-" + name);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "radio", name), copy);
			Environment.SetEnvironmentVariable("BLUESCAN_RADIO", copy);
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\ExampleVendor\BlueScan", false);
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\Medieval\BlueScan", false);
		}

		/// <summary>Starts the program as a new process would: no language chosen yet.</summary>
		public static BTNetwork_FORM Start(params string[] args)
		{
			typeof(CCurrentLanguage).GetField("lang", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
			BTNetwork_FORM form = Program.Start(args);
			form.Show();
			Pump(() => form.Visible);
			return form;
		}

		public static void Click(object form, string name)
		{
			object item = form.GetType().GetField(name, Any).GetValue(form);
			if (item is ToolStripItem)
				((ToolStripItem)item).PerformClick();
			else
				((Button)item).PerformClick();
		}

		/// <summary>Raises a control's event as the user's action would, such as "DoubleClick".</summary>
		public static void Raise(object control, string on, EventArgs e)
		{
			control.GetType().GetMethod("On" + on, Any).Invoke(control, new object[] { e });
		}

		public static void Pump(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!done()) {
				if (DateTime.Now > end)
					throw new TimeoutException();
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>Lets the list paint, then tells whether the screen shows a header above its rows.</summary>
		public static bool HeaderShown(ListView list)
		{
			DateTime end = DateTime.Now.AddMilliseconds(300);
			Pump(() => DateTime.Now >= end);
			using (Bitmap pixel = new Bitmap(1, 1)) {
				using (Graphics g = Graphics.FromImage(pixel))
					g.CopyFromScreen(list.PointToScreen(new Point(5, 5)), Point.Empty, new Size(1, 1));
				return pixel.GetPixel(0, 0).ToArgb() != list.BackColor.ToArgb();
			}
		}

		/// <summary>Waits for the form's refresh workers to end, their completion handled.</summary>
		public static void Idle(Form form)
		{
			string[] workers = form is BTDevice_FORM ? new[] { "ServWork" } : form is BTAuth_FORM ? new[] { "PairWork" } : new[] { "LocalWork", "RemoteWork" };
			Pump(() => workers.All(w => !Get<System.ComponentModel.BackgroundWorker>(form, w).IsBusy));
		}

		/// <summary>Opens the details of a row of the main window's remote list, as the program
		/// does, and shows them.</summary>
		public static unsafe BTDevice_FORM Details(BTNetwork_FORM main, int row, BlueDorvidor.EDeviceInfo pages = BlueDorvidor.EDeviceInfo.All)
		{
			Get<ListView>(main, "ListRemote").Items[row].Selected = true;
			BTDevice_FORM form = new BTDevice_FORM(main.SelectedDevice, pages);
			form.Show();
			return form;
		}

		/// <summary>Holds the stand-in stack busy, so a worker that asks it waits.</summary>
		public static IDisposable HoldStack()
		{
			object gate = typeof(Stubs.BluetoothStack).GetField("gate", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Monitor.Enter(gate);
			return new Release(() => Monitor.Exit(gate));
		}

		sealed class Release : IDisposable
		{
			readonly Action action;
			public Release(Action action) { this.action = action; }
			public void Dispose() { action(); }
		}

		/// <summary>When a modal window that `match` takes shows, runs `act` on it once.</summary>
		public static void OnModal(Func<Form, bool> match, Action<Form> act)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) => {
				Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
				if (f == null)
					return;
				timer.Stop();
				timer.Dispose();
				act(f);
			};
			timer.Start();
		}

		/// <summary>Answers the next message box and hands back its text.</summary>
		public static Func<string> Answer(DialogResult answer)
		{
			string text = null;
			OnModal(f => f.GetType().Name == "MessageBoxForm", f => {
				text = (string)f.GetType().GetField("msgbox_text", Any).GetValue(f);
				f.DialogResult = answer;
			});
			return () => text;
		}

		/// <summary>Draws one cell through the form's own handler, with ON painted green and OFF
		/// red, and tells which of the two it drew.</summary>
		public static bool DrawnOn(Form form, ListView list, string handler, int row, int column)
		{
			Bitmap on = Filled(Color.Lime), off = Filled(Color.Red);
			Image y = Get<Image>(form, "img_y"), n = Get<Image>(form, "img_n");
			Set(form, "img_y", on);
			Set(form, "img_n", off);
			using (Bitmap canvas = new Bitmap(200, 40))
			using (Graphics g = Graphics.FromImage(canvas)) {
				ListViewItem item = list.Items[row];
				var e = new DrawListViewSubItemEventArgs(g, new Rectangle(0, 0, 200, 40), item, item.SubItems[column], row, column, list.Columns[column], 0);
				Call(form, handler, list, e);
				Set(form, "img_y", y);
				Set(form, "img_n", n);
				Color c = canvas.GetPixel(10, 20);
				Assert(c.ToArgb() == Color.Lime.ToArgb() || c.ToArgb() == Color.Red.ToArgb());
				return c.ToArgb() == Color.Lime.ToArgb();
			}
		}

		static Bitmap Filled(Color color)
		{
			Bitmap b = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(b))
				g.Clear(color);
			return b;
		}

		static void Assert(bool condition)
		{
			Xunit.Assert.True(condition, "the handler drew neither the ON nor the OFF image");
		}
	}
}
