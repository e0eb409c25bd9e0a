/*
 * STAND-IN for Windows' window messages, which Mono lacks. SendMessageW does on the Windows Forms
 * control behind the handle what the message asks; what Mono can't draw, the header's sort arrow,
 * it leaves undrawn.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Stubs
{
	public static class User32
	{
		public const uint LVM_SETCOLUMNWIDTH = 0x101E;
		public const uint LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1036;
		public const int LVS_EX_DOUBLEBUFFER = 0x10000;

		public static IntPtr SendMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
		{
			ListView list = Control.FromHandle(hWnd) as ListView;
			if (list == null)
				return IntPtr.Zero;   // no control behind it, such as a list header, which Mono doesn't have
			switch (msg) {
				case LVM_SETCOLUMNWIDTH:
					// In list mode every column takes the width asked for, whichever column is named.
					int column = list.View == View.List ? 0 : (int)wParam;
					if (column < list.Columns.Count)
						list.Columns[column].Width = (int)lParam;
					return (IntPtr)1;
				case LVM_SETEXTENDEDLISTVIEWSTYLE:
					if (((int)wParam & LVS_EX_DOUBLEBUFFER) != 0)
						typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic)
							.SetValue(list, ((int)lParam & LVS_EX_DOUBLEBUFFER) != 0, null);
					return IntPtr.Zero;
			}
			return IntPtr.Zero;
		}
	}
}
