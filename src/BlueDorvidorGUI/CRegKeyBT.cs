using System;
using Microsoft.Win32;

namespace BlueDorvidorGUI
{
	/// <summary>
	/// A key of the current user's registry: the parent's path (none for a key right under the
	/// current user) followed by the subkeys. The key is created when a value is first written.
	/// </summary>
	public class CRegKeyBT
	{
		private string path;

		public CRegKeyBT(CRegKeyBT parent, string[] subkeys)
		{
			this.path = (parent != null) ? parent.path : string.Empty;
			foreach (string s in subkeys)
				this.path = (this.path.Length == 0) ? s : this.path + "\\" + s;
		}

		public int getDWord(string name, int defaultValue)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(this.path)) {
				object value = (key != null) ? key.GetValue(name) : null;
				return (value is int) ? (int)value : defaultValue;
			}
		}

		public void setDWord(string name, int value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(this.path)) {
				key.SetValue(name, value, RegistryValueKind.DWord);
			}
		}
	}
}
