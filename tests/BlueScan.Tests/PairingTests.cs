/*
 * Drives the pairing wizard, BTAuth_FORM, on a device picked in the main window. Wizard selects a
 * remote row and shows the wizard on it. Pair types a PIN, presses Next, waits with Idle for the
 * background pairing and returns the final label. Results are checked on the wizard and, through
 * Stubs.BluetoothStack, on the device's own flags.
 */
using System;
using System.Windows.Forms;
using BlueDorvidor;
using Xunit;
using static BlueScan.Tests.Ui;

namespace BlueScan.Tests
{
	public unsafe class PairingTests
	{
		static BTAuth_FORM Wizard(BTNetwork_FORM main, int row, bool callback)
		{
			Get<ListView>(main, "ListRemote").Items[row].Selected = true;
			// The wizard is built on main.SelectedDevice, so the row must be selected first;
			// callback is passed on unchanged.
			BTAuth_FORM wizard = new BTAuth_FORM(main.SelectedDevice, callback);
			wizard.Show();
			return wizard;
		}

		static string Pair(BTAuth_FORM wizard, string pin)
		{
			Get<TextBox>(wizard, "TxtPin").Text = pin;
			Click(wizard, "BtnNext");
			Idle(wizard);
			return Get<Label>(wizard, "LblFinal").Text;
		}

		/// <summary>
		/// KeyPress marks a letter as handled, so it is dropped, and lets a digit through. Next
		/// stays disabled until the PIN box has text.
		/// </summary>
		[Fact]
		public void WizardShowsTheDeviceAndItsPinFieldTakesDigitsOnly()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start())
			using (BTAuth_FORM wizard = Wizard(main, 1, false)) {
				Assert.Equal("Nokia N95\n00:1E:3A:12:34:56", Get<Label>(wizard, "LblDevice").Text);
				Assert.NotNull(Get<PictureBox>(wizard, "ImgDevice").Image);
				TextBox pin = Get<TextBox>(wizard, "TxtPin");
				KeyPressEventArgs letter = new KeyPressEventArgs('a'), digit = new KeyPressEventArgs('7');
				Raise(pin, "KeyPress", letter);
				Raise(pin, "KeyPress", digit);
				Assert.True(letter.Handled);
				Assert.False(digit.Handled);
				Assert.False(Get<Button>(wizard, "BtnNext").Enabled);
				pin.Text = "7";
				Assert.True(Get<Button>(wizard, "BtnNext").Enabled);
			}
		}

		/// <summary>
		/// Within HoldStack the pairing is still running: the progress bar shows, Cancel is
		/// disabled and Close keeps the wizard open. After Idle the phone is both authenticated and
		/// remembered.
		/// </summary>
		[Fact]
		public void NextPairsInTheBackgroundAndClosingWaits()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start())
			using (BTAuth_FORM wizard = Wizard(main, 1, false)) {
				Get<TextBox>(wizard, "TxtPin").Text = "1234";
				using (HoldStack()) {
					Click(wizard, "BtnNext");
					Assert.True(Get<ProgressBar>(wizard, "BarStatus").Visible);
					Assert.False(Get<Button>(wizard, "BtnCancel").Enabled);
					wizard.Close();
					Assert.True(wizard.Visible);
				}
				Idle(wizard);
				Assert.Equal("The device is now paired.", Get<Label>(wizard, "LblFinal").Text);
				Assert.True(Get<Button>(wizard, "BtnSuccess").Enabled);
				Stubs.BluetoothStack.Device phone = Stubs.BluetoothStack.Find(0x001E3A123456);
				Assert.True(phone.Authenticated && phone.Remembered);
			}
		}

		/// <summary>
		/// A wrong PIN fails and leaves the device unauthenticated. Back returns to the PIN box
		/// with all four digits selected. The out-of-range headset fails even with its right PIN,
		/// and with callback true, Back stays disabled.
		/// </summary>
		[Fact]
		public void WrongPinOrAwayDeviceFailsAndBackReturnsToThePin()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start()) {
				using (BTAuth_FORM wizard = Wizard(main, 1, false)) {
					Assert.Equal("Pairing failed: check the PIN and that the device is in range.", Pair(wizard, "9999"));
					Assert.False(Stubs.BluetoothStack.Find(0x001E3A123456).Authenticated);
					Assert.True(Get<Button>(wizard, "BtnBack").Enabled);
					Click(wizard, "BtnBack");
					TextBox pin = Get<TextBox>(wizard, "TxtPin");
					Assert.True(pin.Visible);
					Assert.Equal(4, pin.SelectionLength);
				}
				using (BTAuth_FORM wizard = Wizard(main, 0, true)) {   // the headset, away, with its right PIN
					Assert.Equal("Pairing failed: check the PIN and that the device is in range.", Pair(wizard, "0000"));
					Assert.False(Get<Button>(wizard, "BtnBack").Enabled);
				}
			}
		}

		/// <summary>
		/// BtnAuthenticate opens the wizard modally. The handler pairs, waits for BtnSuccess and
		/// closes the wizard with it, after which the info page draws Remembered and Authenticated,
		/// rows 5 and 6, as on.
		/// </summary>
		[Fact]
		public void AuthenticateFromDetailsRefreshesTheInfoPage()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start())
			using (BTDevice_FORM details = Details(main, 1)) {
				OnModal(f => f is BTAuth_FORM, f => {
					Get<TextBox>(f, "TxtPin").Text = "1234";
					Click(f, "BtnNext");
					Pump(() => Get<Button>(f, "BtnSuccess").Visible);
					Click(f, "BtnSuccess");
				});
				Click(details, "BtnAuthenticate");
				ListView info = Get<ListView>(details, "ListInfo");
				Assert.True(DrawnOn(details, info, "ListInfo_DrawSubItem", 5, 1));
				Assert.True(DrawnOn(details, info, "ListInfo_DrawSubItem", 6, 1));
			}
		}

		/// <summary>
		/// Answering No keeps the pairing. Answering Yes removes it, so the drawn Remembered flag
		/// and the stack's Remembered both go off.
		/// </summary>
		[Fact]
		public void DeauthenticateAsksAndRemovesThePairingOnlyOnYes()
		{
			Radio("home.txt");
			using (BTNetwork_FORM main = Start())
			using (BTDevice_FORM details = Details(main, 1)) {
				ListView info = Get<ListView>(details, "ListInfo");
				Func<string> said = Answer(DialogResult.No);
				Click(details, "BtnDeauthenticate");
				Assert.Equal("Remove the pairing with this device?", said());
				Assert.True(DrawnOn(details, info, "ListInfo_DrawSubItem", 5, 1));
				Answer(DialogResult.Yes);
				Click(details, "BtnDeauthenticate");
				Assert.False(DrawnOn(details, info, "ListInfo_DrawSubItem", 5, 1));
				Assert.False(Stubs.BluetoothStack.Find(0x001E3A123456).Remembered);
			}
		}
	}
}
