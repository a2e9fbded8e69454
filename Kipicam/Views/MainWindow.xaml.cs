using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows.Navigation;
using Home.Common;
using Home.Properties;
using Home.Utils;
using Home.Utils.HotKey;
using Home.Views;

namespace Home.Views
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 建構式

        /// <summary>
        /// 主要視窗建構式。
        /// </summary>
        /// <param name="appName">應用程式名稱。</param>
        /// <param name="appVersionType">應用程式版本類型 (例：Alpha、Beta、RC、Final)。</param>
        /// <param name="appVersionNum">應用程式版本號。</param>
        /// <param name="copyrightText">著作權文字。</param>
        /// <param name="hideOnMinimizeWindow">當視窗縮小時，隱藏它。</param>
        /// <param name="hotKeyToDisplay">熱鍵以顯示這個視窗。</param>
        public MainWindow(string appName, AppVersionType appVersionType, Version appVersionNum, string copyrightText, bool hideOnMinimizeWindow, string hotKeyToDisplay)
        {
            InitializeComponent();

            _appName = appName;
            _copyrightText = copyrightText;

            #region Switch

            switch (appVersionType)
            {
                case AppVersionType.ALPHA:
                    _assemblyVersion = string.Format("{0} alpha", appVersionNum.ToString());
                    // The short form drops the Revision part and keeps only Major.Minor.Build.
                    _assemblyVersionShort = string.Format("{0} alpha", appVersionNum.Major.ToString() + "." + appVersionNum.Minor.ToString() + "." + appVersionNum.Build.ToString());
                    break;
                case AppVersionType.BETA:
                    _assemblyVersion = string.Format("{0} bêta", appVersionNum.ToString());
                    _assemblyVersionShort = string.Format("{0} bêta", appVersionNum.Major.ToString() + "." + appVersionNum.Minor.ToString() + "." + appVersionNum.Build.ToString());
                    break;
                case AppVersionType.RC:
                    _assemblyVersion = string.Format("{0} RC", appVersionNum.ToString());
                    _assemblyVersionShort = string.Format("{0} RC", appVersionNum.Major.ToString() + "." + appVersionNum.Minor.ToString() + "." + appVersionNum.Build.ToString());
                    break;
                case AppVersionType.FINAL:
                    _assemblyVersion = string.Format("{0}", appVersionNum.ToString());
                    _assemblyVersionShort = string.Format("{0}", appVersionNum.Major.ToString() + "." + appVersionNum.Minor.ToString() + "." + appVersionNum.Build.ToString());
                    break;
                default:
                    break;
            }

            #endregion

            // HotKeyToDisplay must hold text that KeyGestureConverter can parse, because the
            // Loaded handler below reads it.
            HideOnMinimizeWindow = hideOnMinimizeWindow;
            HotKeyToDisplay = hotKeyToDisplay;

            #region 視窗載入 (windowMain_Loaded事件)

            // The hot key is created when the window has loaded, not here in the constructor. It
            // is stored in _hotkey, which windowMain_Closed later unregisters.
            Loaded += (s, e) =>
                // 熱鍵招喚出 Home
                {
                    // Parses the text invariantly, so "Ctrl+Alt+H" gives Modifiers Control|Alt and
                    // Key H. Text that cannot be parsed throws here, because this handler has no
                    // try block.
                    KeyGesture hotKeyGesture = (KeyGesture)new KeyGestureConverter().ConvertFromInvariantString(HotKeyToDisplay);
                    // HotKey takes a Windows Forms Keys value, so the WPF Key is turned into its
                    // Win32 virtual-key code and cast to Keys.
                    _hotkey = new HotKey(hotKeyGesture.Modifiers, (Keys)KeyInterop.VirtualKeyFromKey(hotKeyGesture.Key), this);
                    _hotkey.HotKeyPressed += new System.Action<HotKey>(hotkey_HotKeyPressed);
                };

            #endregion
        }

        #endregion

        #region 屬性

        /// <summary>
        /// 當視窗縮小時，隱藏它。
        /// </summary>
        public bool HideOnMinimizeWindow { get; set; }

        /// <summary>
        /// 熱鍵以顯示這個視窗。
        /// </summary>
        public string HotKeyToDisplay { get; set; }

        #endregion

        #region 小工具

        /// <summary>
        /// 應用程式名稱。
        /// </summary>
        private string _appName;

        /// <summary>
        /// 著作權文字。
        /// </summary>
        private string _copyrightText;

        /// <summary>
        /// 根據程式版本。
        /// </summary>
        private string _assemblyVersion;

        /// <summary>
        /// 根據程式版本 (簡短版)。
        /// </summary>
        private string _assemblyVersionShort;

        /// <summary>
        /// HotKey 物件。
        /// </summary>
        private HotKey _hotkey;

        #endregion

        #region 事件

        #region 視窗載入 (windowMain_Loaded事件)

        /// <summary>
        /// 視窗載入 (windowMain_Loaded事件)。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void windowMain_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 產品版本切換顯示
                this.Title = string.Format("{0} - {1} {2}", _appName, "Version", _assemblyVersionShort);
                // txtVersion shows the full version, including Revision. The title above uses the
                // short form.
                txtVersion.Text = string.Format("{0} {1}", "Version", _assemblyVersion);
                txtUriLinkCopyright.Text = _copyrightText;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Erreur windowMain_Loaded.");
            }
        }

        #endregion

        #region 超連結連到網站 (Hyperlink_RequestNavigate事件)

        /// <summary>
        /// 超連結連到網站 (Hyperlink_RequestNavigate事件)。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Hands the link's absolute URI to Process.Start so that the system opens it
                // outside the window.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Marks the event as handled, so the hyperlink does not navigate on its own.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Erreur Hyperlink_RequestNavigate.");
            }
        }

        #endregion

        #region 當視窗縮小時，隱藏它 (windowMain_StateChanged事件)

        /// <summary>
        /// 當視窗縮小時，隱藏它 (windowMain_StateChanged事件)。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void windowMain_StateChanged(object sender, EventArgs e)
        {
            try
            {
                if (HideOnMinimizeWindow)
                {
                    // Minimized windows only. Restoring and other state changes pass through and
                    // keep the window visible.
                    if (WindowState == WindowState.Minimized)
                    {
                        // Returns the window to Normal before hiding it, so it comes back at
                        // normal size when the hot key shows it again. Setting this raises
                        // StateChanged again, but the Minimized check fails then, so the handler
                        // does not loop.
                        WindowState = WindowState.Normal;
                        this.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Erreur windowMain_StateChanged.");
            }
        }

        #endregion

        #region 使用 HotKey (hotkey_HotKeyPressed事件)

        /// <summary>
        /// Hotkey。
        /// </summary>
        private void hotkey_HotKeyPressed(HotKey obj)
        {
            try
            {
                // 判斷現在視窗是否可視 (和顯示)
                if (this.Visibility == Visibility.Hidden)
                {
                    // Only changes visibility. The window is not activated or brought to the
                    // front, and a window that is already visible is left as it is.
                    this.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Erreur hotkey_HotKeyPressed.");
            }
        }

        #endregion

        #region 關閉視窗並清除 Hotkey (windowMain_Closed事件)

        /// <summary>
        /// 關閉視窗並清除 Hotkey (windowMain_Closed事件)。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void windowMain_Closed(object sender, EventArgs e)
        {
            try
            {
                // Releases the hot key registered in the Loaded handler. If Loaded never ran,
                // _hotkey is null, and the resulting exception goes to ExceptionHandler.
                _hotkey.UnregisterHotKey();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Erreur windowMain_Closed.");
            }
        }
        #endregion
        #endregion
    }
}
