using System.Windows;

namespace Home
{
    /// <summary>
    /// Démarrage de Kipicam
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.Shutdown();
        }
    }
}
