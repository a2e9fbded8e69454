using System.Windows.Controls;

namespace Home.Views
{
    /// <summary>
    /// Logique d'interaction pour WebcamView.xaml
    /// </summary>
    public partial class WebcamView : UserControl
    {
        public WebcamView()
        {
            InitializeComponent();
        }
    }
}
