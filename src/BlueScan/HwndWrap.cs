/*
 * Wraps a native window handle pointer as an IWin32Window whose Handle is that pointer's address.
 */
using System;
using System.Windows.Forms;

namespace BlueScan {
    internal class HwndWrap : IWin32Window {
        private unsafe NativeWindowHandle* h;
        public unsafe HwndWrap(NativeWindowHandle* hwnd) {
            h = hwnd;
        }
        public virtual unsafe IntPtr Handle {
            get {
                return new IntPtr(h);
            }
        }
    }
}
