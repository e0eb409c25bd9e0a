// Opens BlueScan's chooser for remote devices, as another program would, and prints the address of
// the device chosen with Accept.
using System;
using System.Windows.Forms;
using BlueDorvidor;
using BlueScan;

static class Chooser
{
	[STAThread]
	static unsafe int Main()
	{
		using (BTNetwork_FORM chooser = new BTNetwork_FORM(true, EDeviceType.Remote, null)) {
			if (chooser.ShowDialog() != DialogResult.OK || chooser.SelectedDevice == null)
				return 1;
			Console.WriteLine(Module1.BTAddress_ToString(Module1.BTDevice_GetAddress(chooser.SelectedDevice)));
			return 0;
		}
	}
}
