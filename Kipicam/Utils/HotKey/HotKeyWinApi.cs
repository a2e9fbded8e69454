/*
 * P/Invoke declarations for registering and unregistering system-wide hotkeys with a window
 * handle; WmHotKey is the window message value delivered when a registered hotkey is pressed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Forms;

namespace Home.Utils.HotKey
{
    class HotKeyWinApi
    {
        public const int WmHotKey = 0x0312;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, ModifierKeys fsModifiers, Keys vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
