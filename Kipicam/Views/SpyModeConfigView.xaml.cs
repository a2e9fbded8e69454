/*
 * Modal confirmation window whose ShowDialog returns a MessageBoxResult instead of a nullable
 * bool: OK when the validate button closed it, and Cancel when the cancel button or any other
 * means closed it.
 */
using System.Windows;

namespace Home.Views
{
    /// <summary>
    /// Interaction logic for SpyModeConfigView.xaml
    /// </summary>
    public partial class SpyModeConfigView : Window
    {

        #region Private properties

        /// <summary>
        /// Starts as Cancel, so only btnValid_Click can change the outcome.
        /// </summary>
        private MessageBoxResult returnResult = MessageBoxResult.Cancel;

        #endregion

        #region Constructor

        public SpyModeConfigView()
            : base()
        {
            InitializeComponent();
        }

        #endregion

        #region Show

        /// <summary>
        /// The new modifier hides Window.ShowDialog, so this version runs only when the call is
        /// made through a SpyModeConfigView reference.
        /// </summary>
        public new MessageBoxResult ShowDialog()
        {
            base.ShowDialog();
            return this.returnResult;
        }

        #endregion

        #region window events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnCancel.Focus();
        }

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
