/*
 * Checks that a /LANGUAGE start argument switches the window texts and that the letter case and
 * spaces around the code don't matter. An unknown code leaves the default language. The last test
 * checks the languages offered: a system-default entry first, then each supported language. The
 * Italian test puts the thread's UI culture back to invariant when it ends.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BlueDorvidor;
using Xunit;
using static BlueScan.Tests.Ui;

namespace BlueScan.Tests
{
	public unsafe class LanguageTests
	{
		[Fact]
		public void ItalianStartShowsItalianTexts()
		{
			Radio("home.txt");
			try {
				// The switch is written in upper case, with a capitalised code and a trailing
				// space, and is still taken as Italian.
				using (BTNetwork_FORM main = Start("/LANGUAGE: It "))
				using (BTDevice_FORM details = Details(main, 1))
				using (BTAuth_FORM wizard = new BTAuth_FORM(main.SelectedDevice, false)) {
					Assert.Equal("Dispositivi remoti", Get<TabPage>(main, "PageRemote").Text);
					Assert.Equal("Aggiorna", Get<ToolStripButton>(main, "RemoteRefresh").Text);
					Assert.Equal("Nome", Get<ColumnHeader>(main, "RemoteColumn1").Text);
					Assert.Equal("Telefono", Get<ListView>(main, "ListRemote").Items[1].SubItems[2].Text);
					Assert.Equal("2 dispositivi", Get<ToolStripStatusLabel>(main, "StatusCount").Text);
					Assert.Equal("Pronto", Get<ToolStripStatusLabel>(main, "StatusText").Text);
					Assert.Equal("Informazioni", Get<TabPage>(details, "PageInfo").Text);
					Assert.Equal("Rilevabile per poco", Get<ListView>(details, "ListCOD").Items[0].Text);
					Assert.Equal("Indirizzo", Get<ListView>(details, "ListInfo").Items[1].Text);
					Assert.Equal("Autentica dispositivo", wizard.Text);
					Assert.Equal("Avanti >", Get<Button>(wizard, "BtnNext").Text);
				}
			}
			finally {
				// Without this reset, the Italian UI culture could stay on the thread, and later
				// tests on it would read Italian texts.
				Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
			}
		}

		[Fact]
		public void EnglishIsKeptAndAnUnknownLanguageLeavesTheDefault()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start("/language:en")) {
				Assert.Equal("en", CCurrentLanguage.CurrentLanguage);
				Assert.Equal("en", Thread.CurrentThread.CurrentUICulture.Name);
				Assert.Equal("Remote devices", Get<TabPage>(main, "PageRemote").Text);
			}
			// An unknown code such as "xx" leaves the default language and the invariant UI
			// culture in place.
			using (BTNetwork_FORM main = Start("/language:xx")) {
				Assert.True(CCurrentLanguage.isDefaultLanguage());
				Assert.Equal(CultureInfo.InvariantCulture, Thread.CurrentThread.CurrentUICulture);
			}
		}

		[Fact]
		public void LanguagesListTheSystemDefaultThenEachSupportedOne()
		{
			Radio("home.txt");
			using (Start()) {
				CultureInfo system = CultureInfo.InstalledUICulture;
				// The default entry is named from the installed UI culture's two-letter language;
				// when that culture has no name, the invariant culture's native name is expected
				// instead.
				string name = new CultureInfo(system.Name.Length > 0 ? system.TwoLetterISOLanguageName : "").NativeName;
				Assert.Equal(new[] { "(default: " + name + ")", "English (en)", "italiano (it)" },
					CCurrentLanguage.DefaultAndSupportedLanguages.Select(l => l.ToString()));
				Assert.Equal("italiano", CCurrentLanguage.SupportedLanguages[1].LanguageName);
			}
		}
	}
}
