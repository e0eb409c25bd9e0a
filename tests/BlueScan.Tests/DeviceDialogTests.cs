/*
 * Drives the device details dialog, BTDevice_FORM, through the shared Ui helpers. Each test picks
 * a radio setup with Radio and opens the main window with Start. It then opens the dialog on a
 * remote or local row and checks what the info, capabilities and services pages show. Service
 * searches finish in the background, so tests click a refresh button and call Idle or Pump before
 * reading the lists. Within HoldStack a search is still running, which lets a test see the busy
 * state. The last test checks that size, view and sort are restored after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BlueDorvidor;
using Xunit;
using static BlueScan.Tests.Ui;

namespace BlueScan.Tests
{
	public unsafe class DeviceDialogTests
	{
		/// <summary>
		/// Reads one column's texts in the list's current display order, so a sort shows up as a
		/// reordered array; every item needs at least column+1 subitems, or the indexer throws.
		/// </summary>
		static string[] Column(ListView list, int column)
		{
			return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
		}

		/// <summary>Each row's texts joined by "|".</summary>
		static IEnumerable<string> Rows(ListView list)
		{
			// An empty subitem leaves two bars side by side, as in "Serial Port||RFCOMM|10", so a
			// missing description still shows in the expected string.
			return list.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
		}

		/// <summary>
		/// Each capture records the dialog title plus its page count. All three openings show two
		/// pages: a double-click and the details button on the remote list, then the details button
		/// on the local list. A dialog built with EDeviceInfo.Details keeps only PageInfo.
		/// </summary>
		[Fact]
		public void OpensFromDoubleClickAndDetailsButtonsForDevicesAndAdapters()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start()) {
				var opened = new List<string>();
				// capture is armed anew before each action that should open a dialog; the handler
				// records the text and closes the dialog so the test can go on.
				Action capture = () => OnModal(f => f is BTDevice_FORM, f => { opened.Add(f.Text + " " + Get<TabControl>(f, "Pages").TabPages.Count); f.Close(); });
				ListView remote = Get<ListView>(main, "ListRemote");
				// Row 1 is the phone; the double-click and RemoteDetails both act on whichever row
				// is selected.
				remote.Items[1].Selected = true;
				capture();
				Raise(remote, "DoubleClick", EventArgs.Empty);
				capture();
				Click(main, "RemoteDetails");
				// Switching to the local tab and selecting its first row makes the adapter the
				// selected device for LocalDetails.
				Get<TabControl>(main, "Pages").SelectedTab = Get<TabPage>(main, "PageLocal");
				Get<ListView>(main, "ListLocal").Items[0].Selected = true;
				capture();
				Click(main, "LocalDetails");
				Assert.Equal(new[] { "Nokia N95 2", "Nokia N95 2", "Office PC 2" }, opened);
				// main.SelectedDevice still holds the adapter chosen above, so this dialog is
				// built directly on it rather than through a button.
				using (BTDevice_FORM info = new BTDevice_FORM(main.SelectedDevice, EDeviceInfo.Details))
					Assert.Equal(new[] { Get<TabPage>(info, "PageInfo") }, Get<TabControl>(info, "Pages").TabPages.Cast<TabPage>());
			}
			// A device with no name gets "(unnamed)" as its dialog title, the same text the main
			// list uses.
			Radio("unnamed.txt");
			using (BTNetwork_FORM main = Start())
			using (BTDevice_FORM form = Details(main, 0))
				Assert.Equal("(unnamed)", form.Text);
		}

		/// <summary>
		/// The info list pairs a fixed label column with values. For the phone, the Connected,
		/// Remembered and Authenticated values have empty text because they are drawn rather than
		/// written.
		/// </summary>
		[Fact]
		public void InfoPageShowsTheFactsAndCapabilities()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start())
			using (BTDevice_FORM form = Details(main, 1)) {
				ListView info = Get<ListView>(form, "ListInfo");
				Assert.Equal(new[] { "Name", "Address", "Class of device", "Major class", "Connected", "Remembered", "Authenticated", "Last seen", "Last used" }, Column(info, 0));
				Assert.Equal(new[] { "Nokia N95", "00:1E:3A:12:34:56", "0x005A020C", "Phone", "", "", "",
					new DateTime(2027, 1, 5, 10, 0, 0).ToString(), new DateTime(2026, 12, 1, 10, 5, 0).ToString() }, Column(info, 1));
				// DrawnOn asks the owner-draw handler for column 1 of rows 4 to 6, the three
				// flags: the phone is connected and remembered but not authenticated.
				Assert.Equal(new[] { true, true, false }, new[] { 4, 5, 6 }.Select(r => DrawnOn(form, info, "ListInfo_DrawSubItem", r, 1)));
				// 0x5A020C: networking, capturing, object transfer and telephony.
				Assert.Equal(new[] { 1, 1, 0, 1, 0, 0, 1, 0, 1 }, Get<ListView>(form, "ListCOD").Items.Cast<ListViewItem>().Select(i => i.ImageIndex));
				// For an adapter opened with EDeviceInfo.All, the whole value column is exactly
				// four entries: name, address, class and major class, with no flags or dates.
				Get<TabControl>(main, "Pages").SelectedTab = Get<TabPage>(main, "PageLocal");
				Get<ListView>(main, "ListLocal").Items[0].Selected = true;
				using (BTDevice_FORM radio = new BTDevice_FORM(main.SelectedDevice, EDeviceInfo.All))
					Assert.Equal(new[] { "Office PC", "00:1A:7D:DA:71:13", "0x001C010C", "Computer" }, Column(Get<ListView>(radio, "ListInfo"), 1));
			}
		}

		/// <summary>
		/// Authenticating in the stack after the dialog opened leaves the drawn flag off until
		/// InfoRefresh reads the device again.
		/// </summary>
		[Fact]
		public void InfoRefreshReadsTheDeviceFromTheStackAgain()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start())
			using (BTDevice_FORM form = Details(main, 1)) {
				// The stack is changed behind the dialog's back, with the phone's address given as
				// a plain number together with a PIN.
				Stubs.BluetoothStack.Authenticate(0x001E3A123456, "1234");
				Assert.False(DrawnOn(form, Get<ListView>(form, "ListInfo"), "ListInfo_DrawSubItem", 6, 1));
				Click(form, "InfoRefresh");
				Assert.True(DrawnOn(form, Get<ListView>(form, "ListInfo"), "ListInfo_DrawSubItem", 6, 1));
			}
		}

		/// <summary>
		/// A service search first shows its busy state: the refresh button is disabled, the status
		/// says it is searching and the progress bar is a marquee. Closing during the search shows
		/// a message and keeps the form open.
		/// </summary>
		[Fact]
		public void ServicesRefreshDiscoversThemInTheBackground()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start())
			using (BTDevice_FORM form = Details(main, 1)) {
				Assert.Equal("0 services", Get<ToolStripStatusLabel>(form, "StatusCount").Text);
				Get<TabControl>(form, "Pages").SelectedTab = Get<TabPage>(form, "PageServ");
				// Within HoldStack the search is still running when the busy state is read; after
				// the using ends, Idle waits for the results.
				using (HoldStack()) {
					Click(form, "ServRefresh");
					Assert.False(Get<ToolStripButton>(form, "ServRefresh").Enabled);
					Assert.Equal("Searching for services...", Get<ToolStripStatusLabel>(form, "StatusText").Text);
					Assert.Equal(ProgressBarStyle.Marquee, Get<ToolStripProgressBar>(form, "StatusProgress").Style);
					// Answer is set up before Close because the refusal comes as a message box;
					// said() then returns its text.
					Func<string> said = Answer(DialogResult.OK);
					form.Close();
					Assert.Equal("Wait for the search to end before closing.", said());
					Assert.True(form.Visible);
				}
				Idle(form);
				ListView services = Get<ListView>(form, "ListServ");
				// Each row is name, description, protocol and port, in the order the search
				// returned them.
				Assert.Equal(new[] { "Dial-up Networking|Modem|RFCOMM|12", "OBEX Object Push|Push vCards|RFCOMM|9", "Serial Port||RFCOMM|10" },
					Rows(services));
				Assert.Equal(new[] { 3, 6, 7 }, services.Items.Cast<ListViewItem>().Select(i => i.ImageIndex));   // modem, exchange, plug
				// The count label uses the plural form for three services, and the refresh button
				// is enabled again once the search is over.
				Assert.Equal("3 services", Get<ToolStripStatusLabel>(form, "StatusCount").Text);
				Assert.True(Get<ToolStripButton>(form, "ServRefresh").Enabled);
			}
		}

		/// <summary>
		/// For a local adapter, the services listed are the ones its own radio offers. The second
		/// radio of the two-radio setup offers one service, so the count uses the singular "1
		/// service".
		/// </summary>
		[Fact]
		public void AdapterServicesAreTheOnesItsRadioOffers()
		{
			Radio("two-radios.txt");
			using (BTNetwork_FORM main = Start()) {
				Get<TabControl>(main, "Pages").SelectedTab = Get<TabPage>(main, "PageLocal");
				Get<ListView>(main, "ListLocal").Items[1].Selected = true;
				using (BTDevice_FORM form = new BTDevice_FORM(main.SelectedDevice, EDeviceInfo.All)) {
					form.Show();
					Click(form, "ServRefresh");
					Idle(form);
					Assert.Equal(new[] { "Headset Audio Gateway|Voice|RFCOMM|3" }, Rows(Get<ListView>(form, "ListServ")));
					Assert.Equal("1 service", Get<ToolStripStatusLabel>(form, "StatusCount").Text);
				}
			}
		}

		/// <summary>
		/// Refreshing the out-of-range headset reports the stack's error. With the cache on, the
		/// headset then lists zero services because nothing was found for it before. The phone's
		/// services found once are still shown after the phone is removed from the stack.
		/// </summary>
		[Fact]
		public void UnreachableDeviceShowsTheErrorAndCacheKeepsWhatWasFoundBefore()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start()) {
				using (BTDevice_FORM headset = Details(main, 0)) {
					Func<string> said = Answer(DialogResult.OK);
					Click(headset, "ServRefresh");
					// The error comes from the background search, so Pump waits until the message
					// box has appeared rather than reading said() at once.
					Pump(() => said() != null);
					Assert.Equal("The Bluetooth device can't be reached.", said());
					// With ServCache clicked, the next refresh for the headset ends without an
					// error and lists nothing.
					Click(headset, "ServCache");
					Click(headset, "ServRefresh");
					Idle(headset);
					Assert.Equal("0 services", Get<ToolStripStatusLabel>(headset, "StatusCount").Text);
				}
				using (BTDevice_FORM phone = Details(main, 1)) {
					Click(phone, "ServRefresh");
					Idle(phone);
				}
				// From here on, only results found earlier can fill the phone's list.
				Stubs.BluetoothStack.Remove(0x001E3A123456);
				using (BTDevice_FORM phone = Details(main, 1)) {
					// The reopened dialog lists three services before any refresh is made.
					Assert.Equal(3, Get<ListView>(phone, "ListServ").Items.Count);
					Click(phone, "ServCache");
					Click(phone, "ServRefresh");
					Idle(phone);
					Assert.Equal("3 services", Get<ToolStripStatusLabel>(phone, "StatusCount").Text);
				}
			}
		}

		/// <summary>
		/// The port column is compared as numbers, so the order is 9, 10, 12, whereas text order
		/// would put 10 and 12 first. A second click on the same column reverses the order, and a
		/// click on another column starts ascending again.
		/// </summary>
		[Fact]
		public void ServicesPageShowsItsHeaderAndSortsByPortAsANumberAndViewsCycle()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start())
			using (BTDevice_FORM form = Details(main, 1)) {
				ListView services = Get<ListView>(form, "ListServ");
				Get<TabControl>(form, "Pages").SelectedTab = Get<TabPage>(form, "PageServ");
				Assert.True(HeaderShown(services));
				Click(form, "ServRefresh");
				Idle(form);
				Raise(services, "ColumnClick", new ColumnClickEventArgs(3));
				Assert.Equal(new[] { "9", "10", "12" }, Column(services, 3));
				Raise(services, "ColumnClick", new ColumnClickEventArgs(3));
				Assert.Equal(new[] { "12", "10", "9" }, Column(services, 3));
				Raise(services, "ColumnClick", new ColumnClickEventArgs(2));
				Assert.True(Get<ServiceSorter>(form, "SSort").IsAscending);
				// ServViewItem5 picks tile view, which drops ServColumn4 from the columns. The
				// split button then steps on to large icons, and the column comes back.
				Click(form, "ServViewItem5");
				Assert.Equal(View.Tile, services.View);
				Assert.DoesNotContain(Get<ColumnHeader>(form, "ServColumn4"), services.Columns.Cast<ColumnHeader>());
				Get<ToolStripSplitButton>(form, "ServView").PerformButtonClick();
				Assert.Equal(View.LargeIcon, services.View);
				Assert.Contains(Get<ColumnHeader>(form, "ServColumn4"), services.Columns.Cast<ColumnHeader>());
			}
		}

		/// <summary>
		/// Info items 1 to 3 copy the selected row, its label or its value. Items A to C copy all
		/// rows in the same three ways, one row per line with CR LF. The capability item joins the
		/// set capabilities with commas.
		/// </summary>
		[Fact]
		public void CopyMenusPutRowsNamesValuesCapabilitiesAndServicesOnTheClipboard()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start())
			using (BTDevice_FORM form = Details(main, 1)) {
				Func<string, string> copy = item => { Click(form, item); return Clipboard.GetText(); };
				Get<ListView>(form, "ListInfo").Items[1].Selected = true;
				Assert.Equal("Address 00:1E:3A:12:34:56", copy("InfoMenuItem1"));
				Assert.Equal("Address", copy("InfoMenuItem2"));
				Assert.Equal("00:1E:3A:12:34:56", copy("InfoMenuItem3"));
				Assert.StartsWith("Name Nokia N95\r\nAddress 00:1E:3A:12:34:56\r\nClass of device 0x005A020C\r\n", copy("InfoMenuItemA"));
				Assert.StartsWith("Name\r\nAddress\r\nClass of device\r\n", copy("InfoMenuItemB"));
				Assert.StartsWith("Nokia N95\r\n00:1E:3A:12:34:56\r\n", copy("InfoMenuItemC"));
				Assert.Equal("Networking, Capturing, Object transfer, Telephony", copy("CapMenuItem1"));
				Get<TabControl>(form, "Pages").SelectedTab = Get<TabPage>(form, "PageServ");
				Click(form, "ServRefresh");
				Idle(form);
				Get<ListView>(form, "ListServ").Items[1].Selected = true;
				// ServMenuItem0 writes the name, the description in brackets and protocol:port;
				// items 1 to 4 each copy one field in column order.
				Assert.Equal("OBEX Object Push (Push vCards) RFCOMM:9", copy("ServMenuItem0"));
				Assert.Equal(new[] { "OBEX Object Push", "Push vCards", "RFCOMM", "9" }, new[] { 1, 2, 3, 4 }.Select(i => copy("ServMenuItem" + i)));
			}
		}

		/// <summary>
		/// Closing saves the size, the services view and the sort, and the next dialog gets them
		/// back. Two clicks on column 3 leave the sort descending, so IsAscending is false after
		/// the restore.
		/// </summary>
		[Fact]
		public void SizeViewAndSortAreSavedOnCloseAndRestored()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start()) {
				using (BTDevice_FORM form = Details(main, 1)) {
					form.Size = new System.Drawing.Size(600, 450);
					// ServViewItem4 selects list view, as the restored View.List confirms.
					Click(form, "ServViewItem4");
					Raise(Get<ListView>(form, "ListServ"), "ColumnClick", new ColumnClickEventArgs(3));
					Raise(Get<ListView>(form, "ListServ"), "ColumnClick", new ColumnClickEventArgs(3));
					form.Close();
				}
				using (BTDevice_FORM form = Details(main, 1)) {
					Assert.Equal(new System.Drawing.Size(600, 450), form.Size);
					Assert.Equal(View.List, Get<ListView>(form, "ListServ").View);
					Assert.Equal(3, Get<ServiceSorter>(form, "SSort").ColNo);
					Assert.False(Get<ServiceSorter>(form, "SSort").IsAscending);
				}
			}
		}
	}
}
