/*
 * Drives the main window, BTNetwork_FORM, whose remote list holds devices and whose local list
 * holds adapters, both filled from the setup chosen by Radio. Tests check the rows and icons
 * shown, background refreshes and the refusals made while one runs. They also cover sorting, view
 * cycling, the context menu and the chooser mode, where the form is a dialog that returns a
 * device. Refreshes finish off the UI thread, so tests call Idle or Pump before asserting. The
 * last test checks that settings are kept across a close and a new Start.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BlueDorvidor;
using Xunit;
using static BlueScan.Tests.Ui;

namespace BlueScan.Tests
{
	public unsafe class MainWindowTests
	{
		/// <summary>
		/// Returns one text per row in display order; the default column 0 holds the name.
		/// </summary>
		static string[] Texts(ListView list, int column = 0)
		{
			return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
		}

		/// <summary>
		/// The phone row has six fixed texts, with empty text for the three drawn flags, then the
		/// last-seen time formatted by DateTime.ToString in the current culture. The count label
		/// follows the selected tab: devices on the remote page, adapters on the local one.
		/// </summary>
		[Fact]
		public void OpensFilledWithRadiosAndRememberedDevices()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				ListView remote = Get<ListView>(form, "ListRemote"), local = Get<ListView>(form, "ListLocal");
				Assert.Equal(new[] { "Headset", "Nokia N95" }, Texts(remote));
				ListViewItem phone = remote.Items[1];
				Assert.Equal(new[] { "Nokia N95", "00:1E:3A:12:34:56", "Phone", "", "", "" }, phone.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(6).Select(s => s.Text));
				Assert.Equal(new DateTime(2027, 1, 5, 10, 0, 0).ToString(), phone.SubItems[6].Text);
				Assert.Equal(11, phone.ImageIndex);   // COD_PHONE_MINOR_SMART
				Assert.Equal(new[] { "Office PC", "00:1A:7D:DA:71:13", "Computer", "0x001C010C" }, local.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
				Assert.Equal(4, local.Items[0].ImageIndex);   // COD_COMPUTER_MINOR_LAPTOP
				Assert.Equal("2 devices", Get<ToolStripStatusLabel>(form, "StatusCount").Text);
				Assert.Equal("Ready", Get<ToolStripStatusLabel>(form, "StatusText").Text);
				Get<TabControl>(form, "Pages").SelectedTab = Get<TabPage>(form, "PageLocal");
				Assert.Equal("1 adapter", Get<ToolStripStatusLabel>(form, "StatusCount").Text);
			}
		}

		/// <summary>
		/// The flag cells have empty text and are drawn instead; DrawnOn asks
		/// ListRemote_DrawSubItem for row 1, columns 3 to 5.
		/// </summary>
		[Fact]
		public void RemoteRowsDrawConnectedRememberedAuthenticatedAsOnOff()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				ListView remote = Get<ListView>(form, "ListRemote");
				// Nokia N95: connected and remembered, not authenticated.
				Assert.Equal(new[] { true, true, false }, new[] { 3, 4, 5 }.Select(c => DrawnOn(form, remote, "ListRemote_DrawSubItem", 1, c)));
			}
		}

		/// <summary>
		/// A refresh without the cache runs an inquiry: the busy state shows first, then the list
		/// holds only the devices found. before is taken one second early, and the check allows one
		/// more second. That gives two seconds of slack, since the shown time has no fractions of a
		/// second.
		/// </summary>
		[Fact]
		public void RemoteRefreshRunsAnInquiryThenListsWhatItFound()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				DateTime before = DateTime.Now.AddSeconds(-1);
				Click(form, "RemoteRefresh");
				Assert.False(Get<ToolStripButton>(form, "RemoteRefresh").Enabled);
				Assert.Equal("Searching for devices...", Get<ToolStripStatusLabel>(form, "StatusText").Text);
				Assert.Equal(ProgressBarStyle.Marquee, Get<ToolStripProgressBar>(form, "StatusProgress").Style);
				Idle(form);
				ListView remote = Get<ListView>(form, "ListRemote");
				Assert.Equal(new[] { "(unnamed)", "Nokia N95" }, Texts(remote));   // the headset is away
				Assert.All(Texts(remote, 6), seen => Assert.True(DateTime.Parse(seen) >= before.AddSeconds(-1)));
				Assert.True(Get<ToolStripButton>(form, "RemoteRefresh").Enabled);
				Assert.Equal("Ready", Get<ToolStripStatusLabel>(form, "StatusText").Text);
			}
		}

		/// <summary>
		/// With RemoteCache on, the refresh starts no inquiry: IsInquiring is already false right
		/// after the click. The list keeps the remembered devices with their stored last-seen
		/// times.
		/// </summary>
		[Fact]
		public void RemoteRefreshWithCacheListsTheKnownDevicesAtOnce()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				Click(form, "RemoteCache");
				Click(form, "RemoteRefresh");
				Assert.False(Module1.BTNetwork_IsInquiring(Module1.BTNetwork_GetInstance()));
				Idle(form);
				ListView remote = Get<ListView>(form, "ListRemote");
				Assert.Equal(new[] { "Headset", "Nokia N95" }, Texts(remote));
				Assert.Equal(new DateTime(2027, 1, 5, 10, 0, 0).ToString(), remote.Items[1].SubItems[6].Text);
			}
		}

		/// <summary>
		/// Radio is switched after Start, so only LocalRefresh can bring in the second adapter. The
		/// status text is read before Idle, while the reading is still in progress.
		/// </summary>
		[Fact]
		public void LocalRefreshReadsTheRadiosAgain()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				Radio("two-radios.txt");
				Get<TabControl>(form, "Pages").SelectedTab = Get<TabPage>(form, "PageLocal");
				Click(form, "LocalRefresh");
				Assert.Equal("Reading the local adapters...", Get<ToolStripStatusLabel>(form, "StatusText").Text);
				Idle(form);
				Assert.Equal(new[] { "Office PC", "USB dongle" }, Texts(Get<ListView>(form, "ListLocal")));
				Assert.Equal("2 adapters", Get<ToolStripStatusLabel>(form, "StatusCount").Text);
			}
		}

		/// <summary>
		/// With no radio, the list starts empty and a refresh reports the stack's error. Pump waits
		/// for the message box because the error arrives from the background.
		/// </summary>
		[Fact]
		public void FailedRefreshShowsTheStacksError()
		{
			Radio("none.txt");
			using (BTNetwork_FORM form = Start()) {
				Assert.Empty(Get<ListView>(form, "ListRemote").Items);
				Func<string> said = Answer(DialogResult.OK);
				Click(form, "RemoteRefresh");
				Pump(() => said() != null);
				Assert.Equal("No Bluetooth radio was found.", said());
			}
		}

		/// <summary>
		/// Pump waits until the inquiry has really started, so that LocalRefresh and Close both
		/// meet a running search. Both are refused with a message and the form stays visible. Idle
		/// at the end lets the inquiry finish before the form is disposed.
		/// </summary>
		[Fact]
		public void WhileAnInquiryRunsRefreshAndClosingAreRefused()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				Click(form, "RemoteRefresh");
				Pump(() => Module1.BTNetwork_IsInquiring(Module1.BTNetwork_GetInstance()));
				Func<string> said = Answer(DialogResult.OK);
				Click(form, "LocalRefresh");
				Assert.Equal("A search for devices is running: try again when it ends.", said());
				said = Answer(DialogResult.OK);
				form.Close();
				Assert.Equal("Wait for the search to end before closing.", said());
				Assert.True(form.Visible);
				Idle(form);
			}
		}

		/// <summary>
		/// Selecting a row sets SelectedDevice, and the list's Leave event clears it back to null.
		/// </summary>
		[Fact]
		public void SelectingARowChoosesTheDeviceAndLeavingClearsIt()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				ListView remote = Get<ListView>(form, "ListRemote");
				remote.Items[1].Selected = true;
				Assert.Equal("00:1E:3A:12:34:56", Module1.BTAddress_ToString(Module1.BTDevice_GetAddress(form.SelectedDevice)));
				Raise(remote, "Leave", EventArgs.Empty);
				Assert.True(form.SelectedDevice == null);
			}
		}

		[Fact]
		public void DeviceWithoutNameShowsUnnamed()
		{
			Radio("unnamed.txt");
			using (BTNetwork_FORM form = Start())
				Assert.Equal(new[] { "(unnamed)" }, Texts(Get<ListView>(form, "ListRemote")));
		}

		/// <summary>
		/// Column 6 sorts by date and column 1 sorts addresses as text. A second click on the same
		/// column reverses the order, and a new column starts ascending.
		/// </summary>
		[Fact]
		public void ColumnClickSortsByThatColumnAndAgainReverses()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				ListView remote = Get<ListView>(form, "ListRemote");
				Raise(remote, "ColumnClick", new ColumnClickEventArgs(6));   // last seen, by its date
				Assert.Equal(new[] { "Headset", "Nokia N95" }, Texts(remote));
				Raise(remote, "ColumnClick", new ColumnClickEventArgs(6));
				Assert.Equal(new[] { "Nokia N95", "Headset" }, Texts(remote));
				Raise(remote, "ColumnClick", new ColumnClickEventArgs(1));   // address, as text
				Assert.Equal(new[] { "Headset", "Nokia N95" }, Texts(remote));
			}
		}

		/// <summary>
		/// The local list shows its header the first time its page is shown, and column 1 sorts by
		/// address text and then reverses.
		/// </summary>
		[Fact]
		public void LocalListFirstShownShowsItsHeaderAndSortsByAddress()
		{
			Radio("two-radios.txt");
			using (BTNetwork_FORM form = Start()) {
				ListView local = Get<ListView>(form, "ListLocal");
				Get<TabControl>(form, "Pages").SelectedTab = Get<TabPage>(form, "PageLocal");
				Assert.True(HeaderShown(local));
				Raise(local, "ColumnClick", new ColumnClickEventArgs(1));
				Assert.Equal(new[] { "00:1A:7D:DA:71:13", "00:1A:7D:DA:71:14" }, Texts(local, 1));
				Raise(local, "ColumnClick", new ColumnClickEventArgs(1));
				Assert.Equal(new[] { "00:1A:7D:DA:71:14", "00:1A:7D:DA:71:13" }, Texts(local, 1));
			}
		}

		/// <summary>
		/// Tile view removes LocalColumn4 from the columns, and another view puts it back. The
		/// remote list starts in Details, so five presses of the split button pass through List,
		/// Tile, LargeIcon and SmallIcon and return to Details.
		/// </summary>
		[Fact]
		public void ViewsCycleAndTileDropsTheLastColumn()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				ListView local = Get<ListView>(form, "ListLocal"), remote = Get<ListView>(form, "ListRemote");
				Click(form, "LocalViewItem5");
				Assert.Equal(View.Tile, local.View);
				Assert.DoesNotContain(Get<ColumnHeader>(form, "LocalColumn4"), local.Columns.Cast<ColumnHeader>());
				Click(form, "LocalViewItem3");
				Assert.Contains(Get<ColumnHeader>(form, "LocalColumn4"), local.Columns.Cast<ColumnHeader>());
				var cycle = new[] { View.List, View.Tile, View.LargeIcon, View.SmallIcon, View.Details };
				foreach (View next in cycle) {
					Get<ToolStripSplitButton>(form, "RemoteView").PerformButtonClick();
					Assert.Equal(next, remote.View);
				}
				Click(form, "RemoteViewItem4");
				// RemoteView_DropDownOpening is called directly to refresh the check marks: the
				// item for the current view is checked and ViewItem3 is not.
				Call(form, "RemoteView_DropDownOpening", null, EventArgs.Empty);
				Assert.True(Get<ToolStripMenuItem>(form, "RemoteViewItem4").Checked);
				Assert.False(Get<ToolStripMenuItem>(form, "RemoteViewItem3").Checked);
			}
		}

		/// <summary>
		/// With no row selected, every menu item is disabled on Opening; once a row is selected,
		/// all of them are enabled. The address is copied in three forms: colon text, the 48-bit
		/// value in decimal, and hex with 0x and twelve digits.
		/// </summary>
		[Fact]
		public void ContextMenuCopiesTheChosenAddressAndOpensDetails()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				ContextMenuStrip menu = Get<ContextMenuStrip>(form, "DeviceMenu");
				Raise(menu, "Opening", new CancelEventArgs());
				Assert.All(menu.Items.Cast<ToolStripItem>(), i => Assert.False(i.Enabled));
				Get<ListView>(form, "ListRemote").Items[1].Selected = true;
				Raise(menu, "Opening", new CancelEventArgs());
				Assert.All(menu.Items.Cast<ToolStripItem>(), i => Assert.True(i.Enabled));
				Click(form, "DeviceMenuCopyStr");
				Assert.Equal("00:1E:3A:12:34:56", Clipboard.GetText());
				Click(form, "DeviceMenuCopyInt");
				Assert.Equal(0x001E3A123456UL.ToString(), Clipboard.GetText());
				Click(form, "DeviceMenuCopyHex");
				Assert.Equal("0x001E3A123456", Clipboard.GetText());
				string title = null;
				// The handler keeps the title of the details dialog and closes it, so Click can
				// return.
				OnModal(f => f is BTDevice_FORM, f => { title = f.Text; f.Close(); });
				Click(form, "DeviceMenuDetails");
				Assert.Equal("Nokia N95", title);
			}
		}

		/// <summary>
		/// Built with true and EDeviceType.Remote, the form acts as a chooser: the user toolbar is
		/// visible and only one tab page is shown. Accept returns OK with the selected device.
		/// Cancel or closing the window leaves SelectedDevice null even after a row was selected.
		/// </summary>
		[Fact]
		public void ChooserReturnsTheAcceptedDeviceAndNoneOnCancel()
		{
			Radio("home.txt");
			using (BTNetwork_FORM chooser = new BTNetwork_FORM(true, EDeviceType.Remote, null)) {
				bool bar = false;
				int pages = 0;
				OnModal(f => f == chooser, f => {
					bar = Get<ToolStrip>(f, "ToolUser").Visible;
					pages = Get<TabControl>(f, "Pages").TabPages.Count;
					Get<ListView>(f, "ListRemote").Items[1].Selected = true;
					Click(f, "BtnAccept");
				});
				Assert.Equal(DialogResult.OK, chooser.ShowDialog());
				Assert.True(bar);
				Assert.Equal(1, pages);
				Assert.Equal("00:1E:3A:12:34:56", Module1.BTAddress_ToString(Module1.BTDevice_GetAddress(chooser.SelectedDevice)));
			}
			using (BTNetwork_FORM chooser = new BTNetwork_FORM(true, EDeviceType.Remote, null)) {
				OnModal(f => f == chooser, f => { Get<ListView>(f, "ListRemote").Items[1].Selected = true; Click(f, "BtnCancel"); });
				Assert.Equal(DialogResult.Cancel, chooser.ShowDialog());
				Assert.True(chooser.SelectedDevice == null);
			}
			using (BTNetwork_FORM chooser = new BTNetwork_FORM(true, EDeviceType.Remote, null)) {
				OnModal(f => f == chooser, f => { Get<ListView>(f, "ListRemote").Items[1].Selected = true; f.Close(); });
				chooser.ShowDialog();
				Assert.True(chooser.SelectedDevice == null);
			}
		}

		/// <summary>
		/// While a refresh runs, Accept and Cancel are both refused with the same message. After
		/// Idle, Cancel closes the dialog and ShowDialog returns Cancel.
		/// </summary>
		[Fact]
		public void ChooserRefusesAcceptAndCancelWhileARefreshRuns()
		{
			Radio("home.txt");
			using (BTNetwork_FORM chooser = new BTNetwork_FORM(true, EDeviceType.Remote, null)) {
				string[] said = new string[2];
				OnModal(f => f == chooser, f => {
					Click(f, "RemoteRefresh");
					Func<string> accept = Answer(DialogResult.OK);
					Click(f, "BtnAccept");
					Func<string> cancel = Answer(DialogResult.OK);
					Click(f, "BtnCancel");
					said = new[] { accept(), cancel() };
					Idle(f);
					Click(f, "BtnCancel");
				});
				Assert.Equal(DialogResult.Cancel, chooser.ShowDialog());
				Assert.Equal(new[] { "Wait for the search to end before closing.", "Wait for the search to end before closing." }, said);
			}
		}

		/// <summary>
		/// The service is allocated with Module1.@new and filled with only a service class.
		/// Module1.delete in finally frees it even when an assert fails.
		/// </summary>
		[Fact]
		public void ChooserWithAServiceMarksDevicesAndAcceptsOnlyOnesOfferingIt()
		{
			Radio("home.txt");
			BTService* push = (BTService*)Module1.@new(76u);
			*push = new BTService { ServiceClass = 0x1105 };
			try {
				using (BTNetwork_FORM chooser = new BTNetwork_FORM(true, EDeviceType.Remote, push)) {
					int[] states = null;
					bool openAfterHeadset = false;
					// Double-clicking the out-of-range headset leaves DialogResult at None, so the
					// chooser stays open. Double-clicking the phone, which offers the service,
					// accepts and closes it with OK.
					OnModal(f => f == chooser, f => {
						ListView remote = Get<ListView>(f, "ListRemote");
						states = remote.Items.Cast<ListViewItem>().Select(i => i.StateImageIndex).ToArray();
						remote.Items[0].Selected = true;   // the headset, out of range
						Raise(remote, "DoubleClick", EventArgs.Empty);
						openAfterHeadset = f.DialogResult == DialogResult.None;
						remote.Items[1].Selected = true;
						Raise(remote, "DoubleClick", EventArgs.Empty);
					});
					Assert.Equal(DialogResult.OK, chooser.ShowDialog());
					Assert.Equal(new[] { 0, 1 }, states);   // forbidden, check
					Assert.True(openAfterHeadset);
					Assert.Equal("00:1E:3A:12:34:56", Module1.BTAddress_ToString(Module1.BTDevice_GetAddress(chooser.SelectedDevice)));
				}
			}
			finally {
				Module1.delete(push);
			}
		}

		/// <summary>
		/// The size, both views and the remote sort are saved on close and applied by the next
		/// Start. Two clicks on column 6 leave the sort descending, which also reorders the
		/// restored list.
		/// </summary>
		[Fact]
		public void SettingsAreSavedOnCloseAndRestoredAtTheNextStart()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				form.Size = new System.Drawing.Size(700, 500);
				Click(form, "LocalViewItem4");
				Click(form, "RemoteViewItem1");
				Raise(Get<ListView>(form, "ListRemote"), "ColumnClick", new ColumnClickEventArgs(6));
				Raise(Get<ListView>(form, "ListRemote"), "ColumnClick", new ColumnClickEventArgs(6));
				form.Close();
			}
			using (BTNetwork_FORM form = Start()) {
				Assert.Equal(new System.Drawing.Size(700, 500), form.Size);
				Assert.Equal(View.List, Get<ListView>(form, "ListLocal").View);
				Assert.Equal(View.LargeIcon, Get<ListView>(form, "ListRemote").View);
				RemoteSorter sorter = Get<RemoteSorter>(form, "RSort");
				Assert.Equal(6, sorter.ColNo);
				Assert.False(sorter.IsAscending);
				Assert.Equal(new[] { "Nokia N95", "Headset" }, Texts(Get<ListView>(form, "ListRemote")));
			}
		}
	}
}
