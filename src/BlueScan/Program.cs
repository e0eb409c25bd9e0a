using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using BlueDorvidor;

namespace BlueScan
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(Start(args));
		}

		/// <summary>
		/// The start: the language asked for with /language:xx, when supported, becomes the UI
		/// culture; then the main window with both pages.
		/// </summary>
		internal static unsafe BTNetwork_FORM Start(string[] args)
		{
			CCurrentLanguage.parseArgs(args);
			if (!CCurrentLanguage.isDefaultLanguage())
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(CCurrentLanguage.CurrentLanguage);
			CultureInfo system = CultureInfo.InstalledUICulture;
			CLanguage.initialize(system.Name.Length > 0 ? system.TwoLetterISOLanguageName : system.Name);
			return new BTNetwork_FORM(false, EDeviceType.Local | EDeviceType.Remote, null);
		}
	}
}
