/*
 * Runs a version check on a background worker and, when it completes, reports the outcome in a
 * message box using strings from the given resource helper. Check creates a new private instance
 * on each call and passes the suppress flag as the worker's argument.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BlueShared;

namespace BlueShared
{
	public partial class WebVersion
	{
		private ResourceManagerHelper rm;

		public static void Check( ResourceManagerHelper rmh, bool suppress) {
			WebVersion myself;
			BackgroundWorker worker;

			myself = new WebVersion( rmh);
			worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler( myself.WorkUpdate_DoWork);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( myself.WorkUpdate_RunWorkerCompleted);
			worker.RunWorkerAsync( suppress);
		}

		private WebVersion( ResourceManagerHelper rmh) {
			this.rm = rmh;
		}

		private void WorkUpdate_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e) {
			Version check;
			object[] pars;
			string name;

			if ( this.rm != null) {
				name = ExecutableInfo.FullName;
				// A Version result with a major number above zero offers to open the download
				// page. A result that is null or not a Version shows the no-new-version message. A
				// Version with major zero shows nothing.
				if ( ( check = e.Result as Version) != null) {
					if ( check.Major > 0) {
						pars = new object[] { name, check };
						// Literal backslash-n sequences in the resource text are turned into line
						// breaks here.
						if ( MessageBox.Show( this.rm.FormatMex( "NewVersionFound", pars).Replace( @"\n", "\r\n"), name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes) {
							System.Diagnostics.Process.Start( "https://www.vendor.example/apps/native/windows/bluescan/");
						}
					}
				} else { MessageBox.Show( this.rm.GetString( "NewVersionNone"), name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
				// Clearing the helper makes any later completion on this instance show nothing.
				rm = null;
			}
		}
	}
}
