using System;
using System.Linq;
using System.Windows.Forms;
using BlueDorvidor;
using Xunit;
using static BlueScan.Tests.Ui;

namespace BlueScan.Tests
{
	public class MainWindowTests
	{
		[Fact]
		public void OpensFilledWithRadiosAndRememberedDevices()
		{
			Radio("home.txt");
			using (BTNetwork_FORM form = Start()) {
				ListView remote = Get<ListView>(form, "ListRemote"), local = Get<ListView>(form, "ListLocal");
				Assert.Equal(new[] { "Headset", "Nokia N95" }, remote.Items.Cast<ListViewItem>().Select(i => i.Text));
				ListViewItem phone = remote.Items[1];
				Assert.Equal(new[] { "Nokia N95", "00:1E:3A:12:34:56", "Phone", "", "", "" }, phone.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(6).Select(s => s.Text));
				Assert.Equal(new DateTime(2027, 1, 5, 10, 0, 0).ToString(), phone.SubItems[6].Text);
				Assert.Equal(11, phone.ImageIndex);   // COD_PHONE_MINOR_SMART
				Assert.Equal(new[] { "Office PC", "00:1A:7D:DA:71:13", "Computer", "0x001C010C" }, local.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
				Assert.Equal("2 devices", Get<ToolStripStatusLabel>(form, "StatusCount").Text);
				Assert.Equal("Ready", Get<ToolStripStatusLabel>(form, "StatusText").Text);
				Get<TabControl>(form, "Pages").SelectedTab = Get<TabPage>(form, "PageLocal");
				Assert.Equal("1 adapter", Get<ToolStripStatusLabel>(form, "StatusCount").Text);
			}
		}
	}
}
