// http://www.codeproject.com/KB/cs/SaveFormState.aspx

using System;
using System.Drawing;
using System.Windows.Forms;
using BlueDorvidorGUI;

namespace BlueShared
{
	/// <summary>
	/// Classe responsabile della memorizzazione delle dimensioni originali della
	/// Form e della sua posizione rispetto allo schermo. I valori vengono rilevati
	/// dinamicamente e salvati su di un registry quando la Form viene chiusa.
	/// </summary>
	public class FormSizeTracker
	{
		private CRegKeyBT regx;
		private Point ws;	// window size
		private Point wp;	// window position

		/// <summary>
		/// Costruttore della Classe.
		/// </summary>
		/// <param Name="Form">La Form da gestire</param>
		/// <param Name="Registry">Il registry nel quale salvare i dati</param>
		/// <param Name="LoadFromRegistry">load the saved values from registry</param>
		public FormSizeTracker( Form form, CRegKeyBT registry, bool loadFromRegistry) {
			// attach all our events to the passed Form
			// in order to track its state and update the
			// registry when it changes.

			if ( form != null) {
				form.Shown			+= new EventHandler( this.FORM_Shown);
				form.SizeChanged	+= new EventHandler( this.FORM_SizeChanged);
				form.LocationChanged	+= new EventHandler( this.FORM_LocationChanged);
				form.FormClosed		+= new FormClosedEventHandler( this.FORM_FormClosed);
			}
			if ( registry != null) {
				this.regx = new CRegKeyBT( registry, new string[0]);
			}
			if ( loadFromRegistry) { if ( form != null) { if ( this.regx != null) { this.LoadFromRegx( form); } } }
		}

		private void FORM_Shown( object sender, EventArgs e) { this.FORM_SizeChanged( sender, e); this.FORM_LocationChanged( sender, e); }
		private void FORM_SizeChanged( object sender, EventArgs e) {
			Form l_form;

			if ( ( l_form = sender as Form) != null) { if ( l_form.WindowState == FormWindowState.Normal) { this.ws.X = l_form.Width; this.ws.Y = l_form.Height; } }
		}
		private void FORM_LocationChanged( object sender, EventArgs e) {
			Form l_form;

			if ( ( l_form = sender as Form) != null) { if ( l_form.WindowState == FormWindowState.Normal) { this.wp.X = l_form.Left; this.wp.Y = l_form.Top; } }
		}
		private void FORM_FormClosed( object sender, FormClosedEventArgs e) {
			Form l_form;

			if ( this.regx != null) {
				if ( ( l_form = sender as Form) != null) { this.SaveIntoRegx( l_form); }
			}
		}

		private bool LoadFromRegx( Form form) {
			this.ws.X = this.regx.getDWord( @"ww", -1);
			if ( this.ws.X != -1) { form.Width = this.ws.X; }
			this.ws.Y = this.regx.getDWord( @"wh", -1);
			if ( this.ws.Y != -1) { form.Height = this.ws.Y; }
			this.wp.X = this.regx.getDWord( @"wl", -1);
			if ( this.wp.X != -1) { form.Left = this.wp.X; }
			this.wp.Y = this.regx.getDWord( @"wt", -1);
			if ( this.wp.Y != -1) { form.Top = this.wp.Y; }
			int ws = this.regx.getDWord( @"ws", -1);
			if ( ws != -1) {
				if ( ws == (int)FormWindowState.Normal || ws == (int)FormWindowState.Maximized) { form.WindowState = (FormWindowState)ws; }
			}

			bool setLocation	= ( ( this.wp.X == -1) && ( this.wp.Y == -1)) ? ( false) : ( true);
			bool setSize		= ( ( this.ws.X == -1) && ( this.ws.Y == -1)) ? ( false) : ( true);
			if ( setLocation)
				form.StartPosition = FormStartPosition.Manual;
			return ( setLocation || setSize);
		}

		private void SaveIntoRegx( Form form) {
			this.regx.setDWord( @"ww", this.ws.X);
			this.regx.setDWord( @"wh", this.ws.Y);
			this.regx.setDWord( @"wl", this.wp.X);
			this.regx.setDWord( @"wt", this.wp.Y);
			this.regx.setDWord( @"ws", (int)form.WindowState);
		}
	}
}
