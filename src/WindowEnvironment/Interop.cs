using System;
using System.Runtime.InteropServices;

namespace WindowEnvironment
{
    public static class Interop
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Brings the window to the front, since RedMon starts the client behind the printing
        /// application.
        /// </summary>
        public static void SetWindowFocused(IntPtr hWnd)
        {
            SetForegroundWindow(hWnd);
        }
    }
}
