using System.Windows;

namespace Home.Views
{
    /// <summary>
    /// Logique d'interaction pour UserRegistrationView.xaml : l'inscription est faite quand le code est validé
    /// </summary>
    public partial class UserRegistrationView : Window
    {
        public UserRegistrationView()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
