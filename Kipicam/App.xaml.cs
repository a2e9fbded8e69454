using System;
using System.Net;
using System.Reflection;
using System.Windows;
using BusinessEntities.TransverseEntities;
using BusinessLogicLayer.TransverseBLL;
using BusinessLogicLayer.Utils;
using Home.Common;
using Home.Properties;
using Home.Utils;
using Home.ViewModels;
using Home.Views;
using log4net.Config;

namespace Home
{
    /// <summary>
    /// Démarrage de Kipicam : utilisateur (inscription s'il est nouveau), langue, fenêtre principale, activation,
    /// liste noire et recherche d'une mise à jour
    /// </summary>
    public partial class App : Application
    {
        #region Fields

        /// <summary>
        /// Created at startup before registerNewUser or loadCultureResourceDictionary is called,
        /// since both use it.
        /// </summary>
        private ITransverseLogic _transverseLogic;

        #endregion

        #region Startup

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                XmlConfigurator.Configure();
                LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Application starting.");

                Assembly assembly = Assembly.GetExecutingAssembly();
                Version appVersionNum = assembly.GetName().Version;
                string copyrightText = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute))).Copyright;
                // Enum.Parse throws on a setting that is not a member name; only BETA switches to
                // the beta tester profile.
                AppVersionType appVersionType = (AppVersionType)Enum.Parse(typeof(AppVersionType), Settings.Default.ApplicationVersionType);
                bool isBetaTestMode = appVersionType == AppVersionType.BETA;

                this._transverseLogic = new TransverseLogic(Settings.Default.AppDataFolderName, Settings.Default.DataFolderName);
                // Both getters are cast to the common UserInfosEntity so the conditional has one
                // type; registerNewUser casts back to the matching entity when saving.
                UserInfosEntity currentUser = isBetaTestMode ? (UserInfosEntity)this._transverseLogic.GetBetaTesterInfos() : this._transverseLogic.GetUserInfos();
                // An empty Id marks a user not yet registered; the short-circuit runs registration
                // only then, and cancelling it closes the application before any window exists.
                if (currentUser.Id == Guid.Empty && !this.registerNewUser(currentUser, isBetaTestMode))
                {
                    this.Shutdown();
                    return;
                }
                // Loaded before the windows are built so their resource lookups find the user's
                // language.
                this.loadCultureResourceDictionary(currentUser.CultureId);

                MainViewModel mainViewModel = new MainViewModel(currentUser, isBetaTestMode, Settings.Default.ReportBugUri, Settings.Default.AppSurveyUri, appVersionType, appVersionNum, copyrightText);
                MainWindow mainWindow = new MainWindow(Settings.Default.ApplicationName, appVersionType, appVersionNum, copyrightText, currentUser.SpyModeActivated, currentUser.HotKeySpyModeExit) { DataContext = mainViewModel };
                mainViewModel.CloseApplicationAsked += (s, args) => mainWindow.Close();
                mainViewModel.CultureChanged += (s, args) => this.loadCultureResourceDictionary(mainViewModel.CurrentUser.CultureId);
                mainViewModel.SpyModeChanged += (s, args) =>
                {
                    mainWindow.HideOnMinimizeWindow = args.SpyModeActivated;
                    mainWindow.HotKeyToDisplay = args.HotKeySpyModeExit;
                };
                // Closing the main window stops the view model's threads and then ends the
                // application.
                mainWindow.Closed += (s, args) =>
                {
                    mainViewModel.StopAllThreads();
                    LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Application closed.");
                    this.Shutdown();
                };
                this.MainWindow = mainWindow;
                mainWindow.Show();

                mainViewModel.CheckActivationKey();
                UserBlackListedServiceUtils.LoadBlackListOfCurrentUser(currentUser);
                mainViewModel.CheckFunctionnalitiesInCurrentUserBlackList(new[] { BlackListFunctionality.WEBCAM_USE_DEFAULT_SMTP });
                // Called last, so its downloads run on this thread after every other startup step.
                this.checkApplicationUpdate(mainViewModel, appVersionNum);
            }
            catch (Exception ex)
            {
                // Any failure above, such as a bad setting or a failed save, is reported and the
                // application stops.
                ExceptionHandler.HandleException(ex, "Erreur de démarrage de l'application (1).");
                this.Shutdown();
            }
        }

        #endregion

        #region Private methods

        // Inscription d'un nouvel utilisateur : il est enregistré une fois son code de vérification validé
        private bool registerNewUser(UserInfosEntity newUser, bool isBetaTestMode)
        {
            // The Id and default exit hot key are set before the dialog, but they are saved only
            // once the code is valid.
            newUser.Id = Guid.NewGuid();
            newUser.HotKeySpyModeExit = "Ctrl + Shift + K";
            UserRegistrationViewModel registrationViewModel = new UserRegistrationViewModel(newUser);
            this.loadCultureResourceDictionary(newUser.CultureId);
            // The handler reads the culture from newUser, the same object given to the view model.
            registrationViewModel.CultureChanged += (s, args) => this.loadCultureResourceDictionary(newUser.CultureId);
            new UserRegistrationView { DataContext = registrationViewModel }.ShowDialog();

            // Closing the dialog without a valid code returns false and saves nothing.
            if (!registrationViewModel.IsCheckingCodeValid)
            {
                LoggerService.Log(LogModule.USER, LogType.INFORMATION, "Registration canceled.");
                return false;
            }
            if (isBetaTestMode)
            {
                this._transverseLogic.SaveBetaTesterInfos((BetaTesterInfosDataEntity)newUser);
            }
            else
            {
                this._transverseLogic.SaveUserInfos((AppUserInfosEntity)newUser);
            }
            LoggerService.Log(LogModule.USER, LogType.INFORMATION, "New user registered.");
            return true;
        }

        // Charge le dictionnaire de langue de la culture (français par défaut)
        private void loadCultureResourceDictionary(int cultureId)
        {
            // An unknown culture Id falls back to French (France).
            CultureEntity culture = this._transverseLogic.GetCultureById(cultureId) ?? this._transverseLogic.GetCultureByLanguageCodeAndCountryCode("fr", "FR");
            // Clearing first keeps a single language dictionary merged; for example, language en
            // and country US load Resources/Languages/en-US.xaml.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri(string.Format("/Kipicam;component/Resources/Languages/{0}-{1}.xaml", culture.Language.Code, culture.Country.Code2), UriKind.Relative)
            });
        }

        // Version publiée dans le répertoire de mise à jour principal, sinon le secondaire : installation si elle est plus récente
        private void checkApplicationUpdate(MainViewModel mainViewModel, Version appVersionNum)
        {
            string[] updateFolderUris = { Settings.Default.ApplicationUpdateFolderPrimaryUri, Settings.Default.ApplicationUpdateFolderSecondaryUri };
            // Folders are tried in order. The first one that returns a parseable version ends the
            // loop, whether that version is newer or not. Its index (0 primary, 1 secondary) goes
            // to the installer.
            for (int folderIndex = 0; folderIndex < updateFolderUris.Length; folderIndex++)
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        Version publishedVersion = new Version(client.DownloadString(updateFolderUris[folderIndex] + "/" + Settings.Default.ApplicationUpdateVersionFileName).Trim());
                        if (publishedVersion > appVersionNum)
                        {
                            mainViewModel.LaunchAppUpdateInstaller(publishedVersion.ToString(), folderIndex);
                        }
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // A download or parse failure only logs and moves on; if both folders fail, no
                    // update is offered.
                    LoggerService.Log(LogModule.KERNEL, LogType.WARNING, string.Format("Update folder {0} unavailable : {1}", folderIndex, ex.Message));
                }
            }
        }

        #endregion
    }
}
