using System.Windows;

namespace Home.Views
{
    /// <summary>
    /// Logique d'interaction pour AppUpdateView.xaml
    /// </summary>
    public partial class AppUpdateView : Window
    {
        public AppUpdateView()
        {
            InitializeComponent();
        }

        // Le bouton lance l'installation (ou ne fait rien si le téléchargement a échoué) puis ferme la fenêtre
        private void btnCommand_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
