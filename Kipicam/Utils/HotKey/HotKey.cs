/*
 * Registers a system-wide keyboard shortcut against a WPF window's Win32 handle and raises
 * HotKeyPressed when that window receives the matching hot-key message. The constructor installs a
 * message hook on the window's HwndSource before asking Windows to register the shortcut.
 * UnregisterHotKey removes both the hook and the registration. Each instance takes its own id from
 * a shared counter, which is how the hook tells its shortcut apart from others on the same window.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using BusinessLogicLayer.Utils;

namespace Home.Utils.HotKey
{
    /// <summary>
    /// Raccourci clavier global enregistré pour une fenêtre (user32 RegisterHotKey)
    /// </summary>
    public class HotKey
    {
        #region Fields

        /// <summary>
        /// Shared by all instances; Interlocked.Increment gives concurrent constructors distinct
        /// ids, the first being 1.
        /// </summary>
        private static int _lastId;

        private readonly int _id;
        private readonly HwndSource _source;

        #endregion

        #region Constructor

        /// <summary>
        /// Enregistre le raccourci pour la fenêtre (déjà chargée) ; s'il est déjà pris, il est journalisé et reste inactif
        /// </summary>
        public HotKey(ModifierKeys modifierKeys, Keys key, Window window)
        {
            this._id = Interlocked.Increment(ref _lastId);
            this._source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
            this._source.AddHook(this.hook);
            // A failed registration, for example a shortcut already taken, is only logged: the
            // hook stays installed but never receives a matching message.
            if (!HotKeyWinApi.RegisterHotKey(this._source.Handle, this._id, modifierKeys, key))
            {
                LoggerService.Log(LogModule.KERNEL, LogType.WARNING, string.Format("Hot key {0}+{1} not registered : {2}", modifierKeys, key, new Win32Exception(Marshal.GetLastWin32Error()).Message));
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raccourci pressé
        /// </summary>
        public event Action<HotKey> HotKeyPressed;

        #endregion

        #region Methods

        /// <summary>
        /// Libère le raccourci
        /// </summary>
        public void UnregisterHotKey()
        {
            this._source.RemoveHook(this.hook);
            HotKeyWinApi.UnregisterHotKey(this._source.Handle, this._id);
        }

        private IntPtr hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // wParam carries the id given to RegisterHotKey, so only this instance's shortcut is
            // handled; with no subscriber the message is left unhandled for other hooks.
            if (msg == HotKeyWinApi.WmHotKey && wParam.ToInt32() == this._id && this.HotKeyPressed != null)
            {
                this.HotKeyPressed(this);
                handled = true;
            }
            return IntPtr.Zero;
        }

        #endregion
    }
}
