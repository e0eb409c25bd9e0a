/*
 * Runs a three-page PIN pairing dialog for a native Bluetooth device. The constructor shows the
 * device name, address and class image, and opens on the PIN page. Next hands the PIN to a
 * BackgroundWorker that calls Module1.BTDevice_Authenticate, and its completion handler shows the
 * result page. Page1, Page2 and Page3 each toggle one group of controls, so every transition calls
 * all three. Only BtnSuccess returns OK, and it is enabled only after a successful pairing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;

using BlueDorvidor;

namespace BlueScan {
	public partial class BTAuth_FORM : System.Windows.Forms.Form {
		protected ResourceManager localizedStrings;
		/// <summary>
		/// Native device pointer supplied by the caller; it is read for display and passed to
		/// authentication, but never freed here.
		/// </summary>
		unsafe protected BTDevice * dev = null;
		/// <summary>
		/// When true, the result page keeps Back disabled even after a failure, so the user can
		/// only close the dialog.
		/// </summary>
		protected bool callback = false;

		private System.Windows.Forms.Label LblFinal;
		private System.Windows.Forms.Label LblInfo;
		private System.Windows.Forms.Button BtnSuccess;
		private System.Windows.Forms.ImageList ImagesStatus;
		private System.Windows.Forms.PictureBox ImgStatus;
		private System.Windows.Forms.Button BtnCancel;
		private System.Windows.Forms.Button BtnBack;
		private System.Windows.Forms.Button BtnNext;
		private System.Windows.Forms.Panel PanDevice;
		private System.Windows.Forms.PictureBox ImgDevice;
		private System.Windows.Forms.Label LblDevice;
		private System.Windows.Forms.Label LblPin;
		private System.Windows.Forms.Panel PanButtons;
		private System.Windows.Forms.TextBox TxtPin;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ProgressBar BarStatus;
		private System.Windows.Forms.Label LblStatus;
		private System.ComponentModel.BackgroundWorker PairWork;

		//-------------------------------------------------------
		unsafe public BTAuth_FORM(BTDevice * Device, bool Callback) {
			localizedStrings = new ResourceManager("BlueScan.BlueScan", typeof(BTAuth_FORM).Assembly);
			InitializeComponent();
			dev = Device;
			callback = Callback;

			// An empty name shows the localized "unnamed" text, and the address goes on a second
			// line of the label.
			BTDeviceName * name = Module1.GetDeviceName(dev);
			LblDevice.Text = (Module1.IsEmpty(name) ? localizedStrings.GetString("unnamed") : new string(Module1.GetChars(name)))
				+ "\n" + Module1.BTAddress_ToString(Module1.BTDevice_GetAddress(dev));
			ImgDevice.Image = CDeviceResx.resourceImage(CDeviceResx.CODImageName(Module1.BTDevice_GetClassOfDevice(dev)), false);

			// Every page is set explicitly, so only the PIN page is visible at the start.
			Page1(true);
			Page2(false);
			Page3(false, false);
		}

		//-------------------------------------------------------
		unsafe public static bool AuthenticateDevice(IWin32Window hwnd, BTDevice * Device) {
			// Disposed right after ShowDialog returns, because a modal form is not disposed when
			// it closes; only an OK result counts as success.
			BTAuth_FORM f = new BTAuth_FORM(Device, false);
			bool result = (f.ShowDialog(hwnd) == DialogResult.OK);
			if (f != null) f.Dispose();
			return result;
		}

		//-------------------------------------------------------
		unsafe public static bool AuthenticateDeviceCallback(IWin32Window hwnd, BTDevice * Device) {
			BTAuth_FORM f = new BTAuth_FORM(Device, true);
			bool result = (f.ShowDialog(hwnd) == DialogResult.OK);
			if (f != null) f.Dispose();
			return result;
		}

		//-------------------------------------------------------
		void Page1(bool Enable) {
			if (Enable) {
				BtnNext.Visible = true;
				BtnSuccess.Visible = false;
				BtnNext.Enabled = (TxtPin.Text != String.Empty);
				BtnBack.Enabled = false;
				BtnCancel.Enabled = true;
			}

			LblInfo.Visible = Enable;
			LblPin.Visible = Enable;
			TxtPin.Visible = Enable;
		}

		//-------------------------------------------------------
		void Page2(bool Enable) {
			if (Enable) {
				BtnNext.Visible = true;
				BtnSuccess.Visible = false;
				// All buttons are disabled while pairing runs, so the worker cannot be started
				// twice and the attempt cannot be cancelled partway.
				BtnNext.Enabled = false;
				BtnBack.Enabled = false;
				BtnCancel.Enabled = false;

				BarStatus.MarqueeAnimationSpeed = 100;
			}
			else {
				BarStatus.MarqueeAnimationSpeed = 0;
			}

			BarStatus.Visible = Enable;
			LblStatus.Visible = Enable;
		}

		//-------------------------------------------------------
		void Page3(bool Enable, bool Success) {
			if (Enable) {
				BtnNext.Visible = false;
				BtnSuccess.Visible = true;
				// On success only the finish button works; on failure Cancel is offered, and Back
				// is offered too unless callback mode is on.
				BtnSuccess.Enabled = Success;
				BtnCancel.Enabled = !Success;
                BtnBack.Enabled = callback ? false : !Success;
				// Image 0 is the OK icon and image 1 the cancel icon, matching the keys set in
				// InitializeComponent.
				ImgStatus.Image = ImagesStatus.Images[(Success) ? 0 : 1];
			}
			ImgStatus.Visible = Enable;
			LblFinal.Visible = Enable;
		}

		//-------------------------------------------------------
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BTAuth_FORM));
			this.PanDevice = new System.Windows.Forms.Panel();
			this.LblDevice = new System.Windows.Forms.Label();
			this.ImgDevice = new System.Windows.Forms.PictureBox();
			this.PanButtons = new System.Windows.Forms.Panel();
			this.BtnBack = new System.Windows.Forms.Button();
			this.BtnNext = new System.Windows.Forms.Button();
			this.BtnCancel = new System.Windows.Forms.Button();
			this.BtnSuccess = new System.Windows.Forms.Button();
			this.LblPin = new System.Windows.Forms.Label();
			this.TxtPin = new System.Windows.Forms.TextBox();
			this.BarStatus = new System.Windows.Forms.ProgressBar();
			this.LblStatus = new System.Windows.Forms.Label();
			this.PairWork = new System.ComponentModel.BackgroundWorker();
			this.ImagesStatus = new System.Windows.Forms.ImageList(this.components);
			this.ImgStatus = new System.Windows.Forms.PictureBox();
			this.LblInfo = new System.Windows.Forms.Label();
			this.LblFinal = new System.Windows.Forms.Label();
			this.PanDevice.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ImgDevice)).BeginInit();
			this.PanButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ImgStatus)).BeginInit();
			this.SuspendLayout();
			// 
			// PanDevice
			// 
			this.PanDevice.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.PanDevice, "PanDevice");
			this.PanDevice.Controls.Add(this.LblDevice);
			this.PanDevice.Controls.Add(this.ImgDevice);
			this.PanDevice.Name = "PanDevice";
			this.PanDevice.Paint += new System.Windows.Forms.PaintEventHandler(this.PanDevice_Paint);
			// 
			// LblDevice
			// 
			resources.ApplyResources(this.LblDevice, "LblDevice");
			this.LblDevice.Name = "LblDevice";
			// 
			// ImgDevice
			// 
			resources.ApplyResources(this.ImgDevice, "ImgDevice");
			this.ImgDevice.Name = "ImgDevice";
			this.ImgDevice.TabStop = false;
			// 
			// PanButtons
			// 
			this.PanButtons.Controls.Add(this.BtnBack);
			this.PanButtons.Controls.Add(this.BtnNext);
			this.PanButtons.Controls.Add(this.BtnCancel);
			this.PanButtons.Controls.Add(this.BtnSuccess);
			resources.ApplyResources(this.PanButtons, "PanButtons");
			this.PanButtons.Name = "PanButtons";
			this.PanButtons.Paint += new System.Windows.Forms.PaintEventHandler(this.PanButtons_Paint);
			// 
			// BtnBack
			// 
			resources.ApplyResources(this.BtnBack, "BtnBack");
			this.BtnBack.Name = "BtnBack";
			this.BtnBack.UseVisualStyleBackColor = true;
			this.BtnBack.Click += new System.EventHandler(this.BtnBack_Click);
			// 
			// BtnNext
			// 
			resources.ApplyResources(this.BtnNext, "BtnNext");
			this.BtnNext.Name = "BtnNext";
			this.BtnNext.UseVisualStyleBackColor = true;
			this.BtnNext.Click += new System.EventHandler(this.BtnNext_Click);
			// 
			// BtnCancel
			// 
			this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.BtnCancel, "BtnCancel");
			this.BtnCancel.Name = "BtnCancel";
			this.BtnCancel.UseVisualStyleBackColor = true;
			// 
			// BtnSuccess
			// 
			this.BtnSuccess.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.BtnSuccess, "BtnSuccess");
			this.BtnSuccess.Name = "BtnSuccess";
			this.BtnSuccess.UseVisualStyleBackColor = true;
			// 
			// LblPin
			// 
			resources.ApplyResources(this.LblPin, "LblPin");
			this.LblPin.Name = "LblPin";
			// 
			// TxtPin
			// 
			resources.ApplyResources(this.TxtPin, "TxtPin");
			this.TxtPin.Name = "TxtPin";
			this.TxtPin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtPin_KeyPress);
			this.TxtPin.TextChanged += new System.EventHandler(this.TxtPin_TextChanged);
			// 
			// BarStatus
			// 
			resources.ApplyResources(this.BarStatus, "BarStatus");
			this.BarStatus.MarqueeAnimationSpeed = 0;
			this.BarStatus.Name = "BarStatus";
			this.BarStatus.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			// 
			// LblStatus
			// 
			resources.ApplyResources(this.LblStatus, "LblStatus");
			this.LblStatus.Name = "LblStatus";
			// 
			// PairWork
			// 
			this.PairWork.DoWork += new System.ComponentModel.DoWorkEventHandler(this.PairWork_DoWork);
			this.PairWork.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.PairWork_RunWorkerCompleted);
			// 
			// ImagesStatus
			// 
			this.ImagesStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImagesStatus.ImageStream")));
			this.ImagesStatus.TransparentColor = System.Drawing.Color.Transparent;
			this.ImagesStatus.Images.SetKeyName(0, "button_ok.png");
			this.ImagesStatus.Images.SetKeyName(1, "button_cancel.png");
			// 
			// ImgStatus
			// 
			resources.ApplyResources(this.ImgStatus, "ImgStatus");
			this.ImgStatus.Name = "ImgStatus";
			this.ImgStatus.TabStop = false;
			// 
			// LblInfo
			// 
			resources.ApplyResources(this.LblInfo, "LblInfo");
			this.LblInfo.Name = "LblInfo";
			// 
			// LblFinal
			// 
			resources.ApplyResources(this.LblFinal, "LblFinal");
			this.LblFinal.Name = "LblFinal";
			// 
			// BTAuth_FORM
			// 
			this.AcceptButton = this.BtnNext;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.LblFinal);
			this.Controls.Add(this.LblInfo);
			this.Controls.Add(this.LblStatus);
			this.Controls.Add(this.TxtPin);
			this.Controls.Add(this.LblPin);
			this.Controls.Add(this.PanButtons);
			this.Controls.Add(this.PanDevice);
			this.Controls.Add(this.ImgStatus);
			this.Controls.Add(this.BarStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "BTAuth_FORM";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BTAuth_FORM_FormClosing);
			this.PanDevice.ResumeLayout(false);
			this.PanDevice.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ImgDevice)).EndInit();
			this.PanButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ImgStatus)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

		//-------------------------------------------------------
		private void BTAuth_FORM_FormClosing(object sender, FormClosingEventArgs e) {
			// Closing is refused while the worker runs, so the form and the device pointer outlive
			// the background call.
			e.Cancel = PairWork.IsBusy;
		}

		//-------------------------------------------------------
		private void PanDevice_Paint(object sender, PaintEventArgs e) {
			Rectangle r = e.ClipRectangle;
			e.Graphics.FillRectangle(SystemBrushes.Window, r);

			if (PanDevice.BackgroundImage != null) {
				Image img = PanDevice.BackgroundImage;

                // Example: a 200x100 image on a panel 60 pixels high gives proportion 2 and width
                // 120, drawn flush right at x = Width - 120.
                double proportion = (double)img.Width / img.Height;

				int height = PanDevice.Height;
				int width = (int) Math.Round(height * proportion);

				e.Graphics.DrawImage(img, PanDevice.Width - width, 0, width, height);
			}

			e.Graphics.DrawLine(SystemPens.ButtonShadow, 0, PanDevice.Height - 1, PanDevice.Width, PanDevice.Height - 1);
		}

		//-------------------------------------------------------
		private void PanButtons_Paint(object sender, PaintEventArgs e) {
			Rectangle r = e.ClipRectangle;
			e.Graphics.FillRectangle(SystemBrushes.Control, r);
			e.Graphics.DrawLine(SystemPens.ButtonShadow, 0, 0, PanButtons.Width, 0);
		}

		//-------------------------------------------------------
		private void TxtPin_TextChanged(object sender, EventArgs e) {
			BtnNext.Enabled = (TxtPin.Text != String.Empty);
		}

		private void TxtPin_KeyPress(object sender, KeyPressEventArgs e) {
			// Marking a key as handled drops it, so only digits and backspace reach the box.
			e.Handled = ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != '\b');
		}

		//-------------------------------------------------------
		private void BtnNext_Click(object sender, EventArgs e) {
			Page1(false);
			Page2(true);
			Page3(false, false);

			// The PIN text is passed as the argument because the worker thread must not read the
			// TextBox.
			PairWork.RunWorkerAsync(TxtPin.Text);
		}

		//-------------------------------------------------------
		private void BtnBack_Click(object sender, EventArgs e) {
			Page1(true);
			Page2(false);
			Page3(false, false);
			TxtPin.Focus();
			TxtPin.SelectAll();
		}

		//-------------------------------------------------------
		unsafe private void PairWork_DoWork(object sender, DoWorkEventArgs e) {
			// Runs on the worker thread; the result is stored in e.Result and read back as a bool
			// when the work completes.
			e.Result = Module1.BTDevice_Authenticate(dev, (string) e.Argument);
		}

		//-------------------------------------------------------
		private void PairWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			// Runs back on the UI thread, so the controls can be updated directly.
			bool Success = (bool) e.Result;

			Page1(false);
			Page2(false);
			Page3(true, Success);

			if (Success) {
				LblFinal.Text = localizedStrings.GetString("PairSucc");
				BtnSuccess.Focus();
			}
			else {
				LblFinal.Text = localizedStrings.GetString("PairFail");
				BtnBack.Focus();
			}
		}

		//-------------------------------------------------------
		// Managed half of Dispose: the designer's components and the device image.
		private void DisposeAll() {
			if (components != null) components.Dispose();
			if (ImgDevice.Image != null) ImgDevice.Image.Dispose();
		}

		// Unmanaged half: the device belongs to the caller, so nothing native is owned here.
		private void DisposeNative() {
		}

        //-------------------------------------------------------
		protected override void Dispose(bool disposing) {
			// disposing is true when Dispose is called explicitly, so managed resources are
			// released; base.Dispose runs in finally even if that step throws.
			if (disposing) {
				try {
					DisposeAll();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				try {
					DisposeNative();
				}
				finally {
					base.Dispose(false);
				}
			}
		}
	}
}
