/*
 * Dialog window that reports how it was closed: ShowDialog blocks until the window closes, then
 * returns OK only if the validate button closed it, and Cancel for any other close.
 */
using System.Windows;

namespace Home.Views
{
    /// <summary>
    /// Logique d'interaction pour CameraProfileConfigView.xaml
    /// </summary>
    public partial class CameraProfileConfigView : Window
    {
        #region Private properties

        /// <summary>
        /// Starts as Cancel, so a close that skips btnValid_Click, such as the title bar close box,
        /// reports Cancel.
        /// </summary>
        private MessageBoxResult returnResult = MessageBoxResult.Cancel;

        #endregion

        #region Constructor

        public CameraProfileConfigView()
        {
            InitializeComponent();
        }

        #endregion

        #region Show

        /// <summary>
        /// Hides Window.ShowDialog, so callers must hold a CameraProfileConfigView reference to get
        /// this result; through a Window reference the base method runs and returns bool?.
        /// </summary>
        public new MessageBoxResult ShowDialog()
        {
            base.ShowDialog();
            return this.returnResult;
        }

        #endregion

        #region window events

        private void btnValid_Click(object sender, RoutedEventArgs e)
        {
            this.returnResult = MessageBoxResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
