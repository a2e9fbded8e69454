using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BusinessEntities.TransverseEntities;
using BusinessLogicLayer.TransverseBLL;
using BusinessLogicLayer.Utils;
using Home.Common;
using Home.Common.AboutBox;
using Home.Common.ActivationBox;
using Home.DialogBox;
using Home.Properties;
using Home.Utils;
using Home.Views;

namespace Home.ViewModels
{
    internal class MainViewModel : BaseViewModel
    {
        #region Fields

        // Services
        private ITransverseLogic _transverseLogic = null;

        // Objet qui peremt de gérer l'execution de tâches asynchrones
        private BackgroundWorker _waitingAsyncWorker = null;

        // Indique que la récupération la liste des cultures a été faite, au moins une fois
        private static bool _firstLoadingCultureDone = false;

        // Flag indiquant un appel de vérification d'activation key terminé
        private bool _checkActivationKeyInProgress = false;

        // Utilisateur courant
        private UserInfosEntity _currentUser = null;

        // Liste des cultures disponibles
        private List<CultureEntity> _culturesAvailable = null;

        // Hauteur de la fenétre principale fermée
        private double _heightWindowClosed = 0;

        // Largeur de la fenétre principale fermée
        private double _widthWindowClosed = 0;

        // Top de la fenétre principale fermée
        private double _topWindowClosed = 0;

        // Left de la fenétre principale fermée
        private double _leftWindowClosed = 0;

        // Hauteur de la fenétre principale ouverte
        private double _heightWindowOpened = 0;

        // Largeur de la fenétre principale ouverte
        private double _widthWindowOpened = 0;

        // Top de la fenétre principale ouverte
        private double _topWindowOpened = 0;

        // Left de la fenétre principale ouverte
        private double _leftWindowOpened = 0;

        // Application en mode beta test
        private bool _isBetaTestMode = false;

        // La version full de l'application n'a pas été activée
        private bool _isFullVersionNotActivated = false;

        // Type de la version de l'application
        private AppVersionType _appVersionType = AppVersionType.FREE;

        // Numéro de la version de l'application
        private Version _appVersionNum = null;

        // Texte du copyright de l'application
        private string _copyrightText = string.Empty;

        // Uri vers la page web de signalement de bug
        private string _reportBugURI = string.Empty;

        // Uri vers la page web de la documentation de l'application
        private string _documentationURI = string.Empty;

        // Uri vers la page web d'évaluation de l'application
        private string _appSurveyURI = string.Empty;

        // Uri vers le site web de l'éditeur de l'application
        private string _editorURI = string.Empty;

        // Uri vers la page web de facebook
        private string _facebookURI = string.Empty;

        // Indique la visibilité  du voile gris
        private bool _isGrayVeilVisible = false;

        // Vue model courante
        private BaseViewModel _currentViewModel = null;

        // View courante
        private System.Windows.Controls.UserControl _currentView = null;

        // Commande d'execution pour l'ouverture du menu reduit
        private ICommand _goMenuReducedCommand = null;

        // Commande d'execution pour l'ouverture du module de surveillance webcam
        private ICommand _goWebcamCaseCommand = null;

        // Commande d'execution pour la navigation vers l'uri de la page web de la documentation de l'application
        private ICommand _navigateToDocumentationUriCommand = null;

        // Commande d'execution pour la navigation vers l'uri de la page web de signalement de bug
        private ICommand _navigateToReportBugUriCommand = null;

        // Commande d'execution pour la navigation vers l'uri de la page web d'évaluation de l'application
        private ICommand _navigateToAppSurveyUriCommand = null;

        // Commande d'éxecution pour la navigation vers l'uri du site web de l'éditeur
        private ICommand _navigateToEditorWebsiteUriCommand = null;

        // Commande d'éxecution pour la fermeture de l'application
        private ICommand _closeApplicationCommand = null;

        // Commande d'éxecution pour l'affichage de la boite d'information de l'application
        private ICommand _showAboutBoxCommand = null;

        // Commande d'éxecution pour la configuration du mode Spy
        private ICommand _configSpyModeCommand = null;

        // Shortourci d'execution pour l'ajout d'un profil de paramétrage dans la vue du module webcam
        private ICommand _addProfileShortcutWebcamVMCommand = null;

        // Raccourci d'execution pour l'ouverture du repertoire de stockage temporaire des captures d'image de la vue du module webcam
        private ICommand _openTempImagesFolderShortcutWebcamVMCommand = null;

        // Raccourci d'execution pour la configuration des paramètres "Généraux" du module webcam
        private ICommand _setParametersGeneralShortcutWebcamVMCommand = null;

        // Raccourci d'execution pour la configuration des paramètres "Ftp" du module webcam
        private ICommand _setParametersFtpShortcutWebcamVMCommand = null;

        // Raccourci d'execution pour la configuration des paramètres "Smtp" du module webcam
        private ICommand _setParametersSmtpShortcutWebcamVMCommand = null;

        // Raccourci d'execution pour la configuration des paramètres "Lan" du module webcam
        private ICommand _setParametersLanShortcutWebcamVMCommand = null;

        // Flag indicate if user can go to webcamcase, used by blacklist service
        private bool _canGoToWebcamCase = true;

        #endregion

        #region .Ctor
        /// <summary>
        /// Constructeur
        /// </summary>
        public MainViewModel(UserInfosEntity currentUser, bool isBetaTestMode,
            string reportBugURI, string appSurveyURI,
            AppVersionType appVersionType, Version appVersionNum, string copyrightText)
        {
            try
            {
                // Initialisation des services
                this._transverseLogic = new TransverseLogic(Settings.Default.AppDataFolderName, Settings.Default.DataFolderName);

                // Utilisateur
                if (currentUser == null)
                {
                    throw new NullReferenceException("UserInfosEntity user = null");
                }

                // Utilisateur courant
                this._currentUser = currentUser;

                // Chargement des cultures disponibles
                this._culturesAvailable = this._transverseLogic.GetAllCultures();

                // Si pas de culture d'enregistrée, on applique uen culture par défaut
                if (this._currentUser.CultureId == 0)
                {
                    CultureEntity culture = this._transverseLogic.GetCultureByLanguageCodeAndCountryCode("fr", "FR");
                    if (culture != null)
                    {
                        this._currentUser.CultureId = culture.Id;
                        // Sauvegarde des informations de l'utilisateur
                        this.saveCurrentUserInfos(this._currentUser, isBetaTestMode);
                    }
                }

                double desktopArea_h = System.Windows.SystemParameters.WorkArea.Height;
                double desktopArea_w = System.Windows.SystemParameters.WorkArea.Width;

                this.HeightWindowClosed = 0;
                this.WidthWindowClosed = 0;
                this.HeightWindowOpened = (int)(desktopArea_h * 0.9);
                this.WidthWindowOpened = (int)(desktopArea_w * 0.8);

                this.TopWindowClosed = (desktopArea_h - this.HeightWindowClosed) / 2;
                this.LeftWindowClosed = (desktopArea_w - this.WidthWindowClosed) / 2;
                this.TopWindowOpened = (desktopArea_h - this.HeightWindowOpened) / 2;
                this.LeftWindowOpened = (desktopArea_w - this.WidthWindowOpened) / 2;

                this.IsBetaTestMode = isBetaTestMode;
                this.AppVersionType = appVersionType;
                this.AppVersionNum = appVersionNum;
                this.CopyrightText = copyrightText;
                this.ReportBugURI = reportBugURI;
                this.AppSurveyURI = appSurveyURI;
                this.DocumentationURI = Settings.Default.UserGuideAndDocumentationUri;
                this.EditorURI = Settings.Default.EditorUri;
                this.FacebookURI = Settings.Default.FacebookUri;

                // Par défaut, le voile gris n'est pas visible
                this.IsGrayVeilVisible = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Erreur de démarrage de l'application (2).");
            }
        }

        #endregion

        #region Properties


        /// <summary>
        /// Utilisateur courant
        /// </summary>
        public UserInfosEntity CurrentUser
        {
            get
            {
                return this._currentUser;
            }
        }

        /// <summary>
        /// Culture sélectionnée
        /// </summary>
        public int CultureIdSelected
        {
            get
            {
                if (!MainViewModel._firstLoadingCultureDone && this._cultureChanged != null)
                {
                    MainViewModel._firstLoadingCultureDone = true;
                    this._cultureChanged(this, new EventArgs());
                }
                return this._currentUser.CultureId;
            }
            set
            {
                this._currentUser.CultureId = value;
                this.saveCurrentUserInfos(this._currentUser, this._isBetaTestMode);
                if (this._cultureChanged != null)
                {
                    this._cultureChanged(this, new EventArgs());
                }
                this.OnPropertyChanged("CultureIdSelected");
                this.OnPropertyChanged("CultureSelectedImageSource");
                this.OnPropertyChanged("CurrentUser");
            }
        }

        /// <summary>
        /// Image du drapeau de la culture sélectionnée
        /// </summary>
        public BitmapImage CultureSelectedImageSource
        {
            get
            {
                CultureEntity culture = this._transverseLogic.GetCultureById(this.CultureIdSelected);
                if (culture != null && culture.Country != null && !string.IsNullOrEmpty(culture.Country.Code2))
                {
                    return new BitmapImage(new Uri("/Kipicam;component/Resources/Images/Flags/" + culture.Country.Code2 + ".jpg", UriKind.Relative));
                }
                return new BitmapImage(new Uri("/Kipicam;component/Resources/Images/Flags/unknow.jpg", UriKind.Relative));
            }
        }

        /// <summary>
        /// Liste des cultures disponibles
        /// </summary>
        public List<CultureEntity> CulturesAvailable
        {
            get
            {
                return this._culturesAvailable;
            }
            set
            {
                this._culturesAvailable = value;

                this.OnPropertyChanged("CulturesAvailable");
            }
        }

        /// <summary>
        /// Hauteur de la fenétre principale fermée
        /// </summary>
        public double HeightWindowClosed
        {
            get
            {
                return this._heightWindowClosed;
            }
            set
            {
                this._heightWindowClosed = value;

                this.OnPropertyChanged("HeightWindowClosed");
            }
        }

        /// <summary>
        /// Largeur de la fenétre principale fermée
        /// </summary>
        public double WidthWindowClosed
        {
            get
            {
                return this._widthWindowClosed;
            }
            set
            {
                this._widthWindowClosed = value;

                this.OnPropertyChanged("WidthWindowClosed");
            }
        }

        /// <summary>
        /// Top de la fenétre principale fermée
        /// </summary>
        public double TopWindowClosed
        {
            get
            {
                return this._topWindowClosed;
            }
            set
            {
                this._topWindowClosed = value;

                this.OnPropertyChanged("TopWindowClosed");
            }
        }

        /// <summary>
        /// Left de la fenétre principale fermée
        /// </summary>
        public double LeftWindowClosed
        {
            get
            {
                return this._leftWindowClosed;
            }
            set
            {
                this._leftWindowClosed = value;

                this.OnPropertyChanged("LeftWindowClosed");
            }
        }

        /// <summary>
        /// Hauteur de la fenétre principale ouverte
        /// </summary>
        public double HeightWindowOpened
        {
            get
            {
                return this._heightWindowOpened;
            }
            set
            {
                this._heightWindowOpened = value;

                this.OnPropertyChanged("HeightWindowOpened");
            }
        }

        /// <summary>
        /// Largeur de la fenétre principale ouverte
        /// </summary>
        public double WidthWindowOpened
        {
            get
            {
                return this._widthWindowOpened;
            }
            set
            {
                this._widthWindowOpened = value;

                this.OnPropertyChanged("WidthWindowOpened");
            }
        }

        /// <summary>
        /// Top de la fenétre principale ouverte
        /// </summary>
        public double TopWindowOpened
        {
            get
            {
                return this._topWindowOpened;
            }
            set
            {
                this._topWindowOpened = value;

                this.OnPropertyChanged("TopWindowOpened");
            }
        }

        /// <summary>
        /// Left de la fenétre principale ouverte
        /// </summary>
        public double LeftWindowOpened
        {
            get
            {
                return this._leftWindowOpened;
            }
            set
            {
                this._leftWindowOpened = value;

                this.OnPropertyChanged("LeftWindowOpened");
            }
        }

        /// <summary>
        /// Application en mode beta test
        /// </summary>
        public bool IsBetaTestMode
        {
            get
            {
                return this._isBetaTestMode;
            }
            set
            {
                this._isBetaTestMode = value;

                this.OnPropertyChanged("IsBetaTestMode");
            }
        }

        /// <summary>
        /// La version full de l'application n'a pas été activée
        /// </summary>
        public bool IsFullVersionNotActivated
        {
            get
            {
                return this._isFullVersionNotActivated;
            }
            set
            {
                this._isFullVersionNotActivated = value;

                // Si la webcam view est affichée, mise à jour de la property
                if (this._currentViewModel != null && this._currentViewModel.GetType().FullName == typeof(WebcamViewModel).FullName)
                {
                    WebcamViewModel vm = this._currentViewModel as WebcamViewModel;
                    vm.IsFullVersionNotActivated = this._isFullVersionNotActivated;
                }

                this.OnPropertyChanged("IsFullVersionNotActivated");
            }
        }

        /// <summary>
        /// Type de la version de l'application
        /// </summary>
        public AppVersionType AppVersionType
        {
            get
            {
                return this._appVersionType;
            }
            set
            {
                this._appVersionType = value;

                this.OnPropertyChanged("AppVersionType");
            }
        }

        /// <summary>
        /// Numéro de la version de l'application
        /// </summary>
        public Version AppVersionNum
        {
            get
            {
                return this._appVersionNum;
            }
            set
            {
                this._appVersionNum = value;

                this.OnPropertyChanged("AppVersionNum");
            }
        }

        /// <summary>
        /// Texte du copyright de l'application
        /// </summary>
        public string CopyrightText
        {
            get
            {
                return this._copyrightText;
            }
            set
            {
                this._copyrightText = value;

                this.OnPropertyChanged("CopyrightText");
            }
        }

        /// <summary>
        /// Uri vers la page web de signalement de bug
        /// </summary>
        public string ReportBugURI
        {
            get
            {
                return this._reportBugURI;
            }
            set
            {
                this._reportBugURI = value;
                this.OnPropertyChanged("ReportBugURI");
            }
        }

        /// <summary>
        /// Uri vers la page web de la documentation de l'application
        /// </summary>
        public string DocumentationURI
        {
            get
            {
                return this._documentationURI;
            }
            set
            {
                this._documentationURI = value;
                this.OnPropertyChanged("DocumentationURI");
            }
        }


        /// <summary>
        /// Uri vers la page web d'évaluation de l'application
        /// </summary>
        public string AppSurveyURI
        {
            get
            {
                return this._appSurveyURI;
            }
            set
            {
                this._appSurveyURI = value;
                this.OnPropertyChanged("AppSurveyURI");
            }
        }

        /// <summary>
        /// Uri vers le site web de l'éditeur de l'application
        /// </summary>
        public string EditorURI
        {
            get
            {
                return this._editorURI;
            }
            set
            {
                this._editorURI = value;
                this.OnPropertyChanged("EditorURI");
            }
        }

        /// <summary>
        /// Uri vers la page web de facebook
        /// </summary>
        public string FacebookURI
        {
            get
            {
                return this._facebookURI;
            }
            set
            {
                this._facebookURI = value;
                this.OnPropertyChanged("FacebookURI");
            }
        }

        /// <summary>
        /// Indique la visibilité  du voile gris
        /// </summary>
        public bool IsGrayVeilVisible
        {
            get
            {
                return this._isGrayVeilVisible;
            }
            set
            {
                this._isGrayVeilVisible = value;
                this.OnPropertyChanged("IsGrayVeilVisible");
            }
        }

        /// <summary>
        /// Vue model courante
        /// </summary>
        public BaseViewModel CurrentViewModel
        {
            get
            {
                return this._currentViewModel;
            }
            set
            {
                try
                {
                    this.checkAndStopAllWebcamThreads();

                    this._currentViewModel = value;

                    this._currentViewModel.PropertyChanged += this.CurrentViewModel_PropertyChanged;
                    this._currentViewModel.GrayVeilVisibleAsked += this.grayVeilVisible;
                    this._currentViewModel.GrayVeilHiddenAsked += this.grayVeilHidden;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// View courante
        /// </summary>
        public System.Windows.Controls.UserControl CurrentView
        {
            get
            {
                return this._currentView;
            }
            set
            {
                try
                {
                    this._currentView = value;
                    this._currentView.DataContext = this._currentViewModel;

                    this.OnPropertyChanged("CurrentView");
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
        }

        /// <summary>
        /// Commande d'execution pour l'ouverture du menu reduit
        /// </summary>
        public ICommand GoMenuReducedCommand
        {
            get
            {
                if (this._goMenuReducedCommand == null)
                {
                    this._goMenuReducedCommand = new Command(() =>
                        this.goToMenuReduced(),
                        () => this.canGoToMenuReduced()
                    );
                }
                return this._goMenuReducedCommand;
            }
        }

        /// <summary>
        /// Commande d'execution pour l'ouverture du module webcam
        /// </summary>
        public ICommand GoWebcamCaseCommand
        {
            get
            {
                if (this._goWebcamCaseCommand == null)
                {
                    this._goWebcamCaseCommand = new Command(() =>
                        this.goToWebcamCase(),
                        () => this.canGoToWebcamCase()
                    );
                }
                return this._goWebcamCaseCommand;
            }
        }

        /// <summary>
        /// Commande d'execution pour la navigation vers l'uri de la page web de la documentation de l'application
        /// </summary>
        public ICommand NavigateToDocumentationUriCommand
        {
            get
            {
                if (this._navigateToDocumentationUriCommand == null)
                {
                    this._navigateToDocumentationUriCommand = new Command(() =>
                        this.navigateToDocumentationUri(),
                        () => this.canNavigateToDocumentationUri()
                    );
                }
                return this._navigateToDocumentationUriCommand;
            }
        }


        /// <summary>
        /// Commande d'execution pour la navigation vers l'uri de la page web de signalement de bug
        /// </summary>
        public ICommand NavigateToReportBugUriCommand
        {
            get
            {
                if (this._navigateToReportBugUriCommand == null)
                {
                    this._navigateToReportBugUriCommand = new Command(() =>
                        this.navigateToReportBugUri(),
                        () => this.canNavigateToReportBugUri()
                    );
                }
                return this._navigateToReportBugUriCommand;
            }
        }

        /// <summary>
        /// Commande d'execution pour la navigation vers l'uri de la page web d'évaluation de l'application
        /// </summary>
        public ICommand NavigateToAppSurveyUriCommand
        {
            get
            {
                if (this._navigateToAppSurveyUriCommand == null)
                {
                    this._navigateToAppSurveyUriCommand = new Command(() =>
                        this.navigateToAppSurveyUri(),
                        () => this.canNavigateToAppSurveyUri()
                    );
                }
                return this._navigateToAppSurveyUriCommand;
            }
        }

        /// <summary>
        /// Commande d'éxecution pour la navigation vers l'uri du site web de l'éditeur
        /// </summary>
        public ICommand NavigateToEditorWebsiteUriCommand
        {
            get
            {
                if (this._navigateToEditorWebsiteUriCommand == null)
                {
                    this._navigateToEditorWebsiteUriCommand = new Command(() =>
                        this.navigateToEditorWebsiteUri(),
                        () => this.canNavigateToEditorWebsiteUri()
                    );
                }
                return this._navigateToEditorWebsiteUriCommand;
            }
        }

        /// <summary>
        /// Commande d'éxecution pour la fermeture de l'application
        /// </summary>
        public ICommand CloseApplicationCommand
        {
            get
            {
                if (this._closeApplicationCommand == null)
                {
                    this._closeApplicationCommand = new Command(() =>
                        this.closeApplication(),
                        () => this.canCloseApplication()
                    );
                }
                return this._closeApplicationCommand;
            }
        }

        /// <summary>
        /// Commande d'éxecution pour l'affichage de la boite d'information de l'application
        /// </summary>
        public ICommand ShowAboutBoxCommand
        {
            get
            {
                if (this._showAboutBoxCommand == null)
                {
                    this._showAboutBoxCommand = new Command(() =>
                        this.showAboutBox(),
                        () => this.canShowAboutBox()
                    );
                }
                return this._showAboutBoxCommand;
            }
        }

        /// <summary>
        /// Commande d'éxecution pour la configuration du mode Spy
        /// </summary>
        public ICommand ConfigSpyModeCommand
        {
            get
            {
                if (this._configSpyModeCommand == null)
                {
                    this._configSpyModeCommand = new Command(() =>
                        this.configSpyMode(),
                        () => this.canConfigSpyMode()
                    );
                }
                return this._configSpyModeCommand;
            }
        }

        /// <summary>
        /// Shortourci d'execution pour l'ajout d'un profil de paramétrage dans la vue du module webcam
        /// </summary>
        public ICommand AddProfileShortcutWebcamVMCommand
        {
            get
            {
                if (this._addProfileShortcutWebcamVMCommand == null)
                {
                    this._addProfileShortcutWebcamVMCommand = new Command(() =>
                        this.addProfileShortcutWebcamVM(),
                        () => this.canAddProfileShortcutWebcamVM()
                    );
                }
                return this._addProfileShortcutWebcamVMCommand;
            }
        }

        /// <summary>
        /// Raccourci d'execution pour l'ouverture du repertoire de stockage temporaire des captures d'image de la vue du module webcam
        /// </summary>
        public ICommand OpenTempImagesFolderShortcutWebcamVMCommand
        {
            get
            {
                if (this._openTempImagesFolderShortcutWebcamVMCommand == null)
                {
                    this._openTempImagesFolderShortcutWebcamVMCommand = new Command(() =>
                        this.openTempImagesFolderShortcutWebcamVM(),
                        () => this.canOpenTempImagesFolderShortcutWebcamVM()
                    );
                }
                return this._openTempImagesFolderShortcutWebcamVMCommand;
            }
        }

        /// <summary>
        /// Raccourci d'execution pour la configuration des paramètres "Généraux" du module webcam
        /// </summary>
        public ICommand SetParametersGeneralShortcutWebcamVMCommand
        {
            get
            {
                if (this._setParametersGeneralShortcutWebcamVMCommand == null)
                {
                    this._setParametersGeneralShortcutWebcamVMCommand = new Command(() =>
                        this.setParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType.GENERAL),
                        () => this.canSetParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType.GENERAL)
                    );
                }
                return this._setParametersGeneralShortcutWebcamVMCommand;
            }
        }

        /// <summary>
        /// Raccourci d'execution pour la configuration des paramètres "Ftp" du module webcam
        /// </summary>
        public ICommand SetParametersFtpShortcutWebcamVMCommand
        {
            get
            {
                if (this._setParametersFtpShortcutWebcamVMCommand == null)
                {
                    this._setParametersFtpShortcutWebcamVMCommand = new Command(() =>
                        this.setParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType.FTP),
                        () => this.canSetParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType.FTP)
                    );
                }
                return this._setParametersFtpShortcutWebcamVMCommand;
            }
        }

        /// <summary>
        /// Raccourci d'execution pour la configuration des paramètres "Smtp" du module webcam
        /// </summary>
        public ICommand SetParametersSmtpShortcutWebcamVMCommand
        {
            get
            {
                if (this._setParametersSmtpShortcutWebcamVMCommand == null)
                {
                    this._setParametersSmtpShortcutWebcamVMCommand = new Command(() =>
                        this.setParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType.SMTP),
                        () => this.canSetParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType.SMTP)
                    );
                }
                return this._setParametersSmtpShortcutWebcamVMCommand;
            }
        }

        /// <summary>
        /// Raccourci d'execution pour la configuration des paramètres "Lan" du module webcam
        /// </summary>
        public ICommand SetParametersLanShortcutWebcamVMCommand
        {
            get
            {
                if (this._setParametersLanShortcutWebcamVMCommand == null)
                {
                    this._setParametersLanShortcutWebcamVMCommand = new Command(() =>
                        this.setParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType.LAN),
                        () => this.canSetParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType.LAN)
                    );
                }
                return this._setParametersLanShortcutWebcamVMCommand;
            }
        }

        #endregion

        #region MainViewModel's Events

        // Evenement indiquant une demande de fermeture de l'application
        private event EventHandler _closeApplicationAsked;
        /// <summary>
        /// Evenement indiquant une demande de fermeture de l'application
        /// </summary>
        public event EventHandler CloseApplicationAsked
        {
            add
            {
                this._closeApplicationAsked += value;
            }
            remove
            {
                this._closeApplicationAsked -= value;
            }
        }

        // Evenement indiquant un changement de culture
        private event EventHandler _cultureChanged;
        /// <summary>
        /// Evenement indiquant un changement de culture
        /// </summary>
        public event EventHandler CultureChanged
        {
            add
            {
                this._cultureChanged += value;
            }
            remove
            {
                this._cultureChanged -= value;
            }
        }

        // Evenement indiquant un changement d'option du mode Spy
        private event EventHandler<SpyModeChangedEventArgs> _spyModeChanged;
        /// <summary>
        /// Evenement indiquant un changement d'option du mode Spy
        /// </summary>
        public event EventHandler<SpyModeChangedEventArgs> SpyModeChanged
        {
            add
            {
                this._spyModeChanged += value;
            }
            remove
            {
                this._spyModeChanged -= value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Permet de stopper le thread de transfert des resultats et tous les threads de motion 
        /// detection en cours d'execution du module webcam
        /// </summary>
        public void StopAllThreads()
        {
            try
            {
                this.checkAndStopAllWebcamThreads();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Permet de télécharger et démarrer l'installation de l'application depuis le serveur de download
        /// </summary>
        public void LaunchAppUpdateInstaller(string webUpdateVersionNum, int appUpdateFolderUriIndex)
        {
            try
            {
                LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, string.Format("Download new version starts ({0}).", webUpdateVersionNum));

                AppUpdateViewModel vm = new AppUpdateViewModel(webUpdateVersionNum, appUpdateFolderUriIndex);
                AppUpdateView view = new AppUpdateView() { DataContext = vm };
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.KERNEL, LogType.ERROR, string.Format("Error to launch the download of new version ({0}) : {1}", webUpdateVersionNum, ex.Message));
            }
        }

        /// <summary>
        /// Permet de vérifier la liste noire de l'utilisateur pour toutes les fonctionnalitées du module webcam
        /// </summary>
        public void CheckFunctionnalitiesInCurrentUserBlackList(BlackListFunctionality[] webcamSubFunctionnalities)
        {
            // Informations de la liste noire pour la fonctionnalité du module webcam
            var webcamBlackList = UserBlackListedServiceUtils.GetBlackListInfoOfCurrentUserByFunctionality(BlackListFunctionality.WEBCAM_MODULE);
            // Si liste noire trouvée et type bloqué, on autorise pas l'utilisation du module webcam
            if (webcamBlackList != null)
            {
                var blackListInfo = webcamBlackList.Value;
                if (blackListInfo.Key == BlackListType.BLOCKING)
                {
                    this._canGoToWebcamCase = false;
                }

                // Message box d'alert
                this.blackListAlertMessageBox(blackListInfo, "application " + Settings.Default.ApplicationName);
            }

            // Si l'utilisateur peut acceder au module webcam
            if (this._canGoToWebcamCase)
            {
                // Liste noire de l'utilisateur
                var blackListInfos = UserBlackListedServiceUtils.BlackListInfoOfCurrentUser;
                if (blackListInfos != null)
                {
                    // Liste des fonctionnalités de l'utilisateur qui sont soumis à une restriction pour le module webcam
                    var limitFunctionnalities = blackListInfos.Where(bl => webcamSubFunctionnalities.Contains(bl.Fonctionality)).ToList();

                    if (limitFunctionnalities != null && limitFunctionnalities.Count > 0)
                    {
                        // Message box d'alert
                        foreach (var item in limitFunctionnalities)
                        {
                            this.blackListAlertMessageBox(
                                new KeyValuePair<BlackListType, string>(item.Type, item.Message), string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Permet de vérifier l'activation de l'utilisateur en cours d'utilisation de l'application
        /// </summary>
        public void CheckActivationKey()
        {
            try
            {
                // Activation du voile gris
                this.IsGrayVeilVisible = true;

                LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Activation Key checking started.");

                this.IsFullVersionNotActivated = true;

                ActivationKeyValidationResult result = ActivationKeyValidationResult.NOT_VALIDATED;
                if (!string.IsNullOrEmpty(this._currentUser.Ak))
                {
                    result = ActivationKeyService.ValidateActivationKey(this._currentUser, this._isBetaTestMode, this._currentUser.Ak);
                }

                switch (result)
                {
                    case ActivationKeyValidationResult.VALIDATED:
                    case ActivationKeyValidationResult.VALIDATED_WITH_LOCAL_PROCESS:
                        {
                            this.IsFullVersionNotActivated = false;
                            LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Activation Key validated.");
                        }
                        break;
                    case ActivationKeyValidationResult.VALIDATED_FOR_OTHER_USER:
                        {
                            MyMessageBox messageBox = new MyMessageBox(ResourceDictionaryHelper.GetResourceString("actbMessageValidatedForOtherUser"), ResourceDictionaryHelper.GetResourceString("actbCaption"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            messageBox.ShowDialog();
                            this.IsFullVersionNotActivated = false;
                            LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Activation Key validated, but already used by an other user.");
                        }
                        break;
                    case ActivationKeyValidationResult.NOT_VALIDATED:
                    default:
                        {
                            LoggerService.Log(LogModule.KERNEL, LogType.ERROR, "Activation Key not validated.");

                            // Affichage de la boite d'activation
                            ActivationBox activationBox = new ActivationBox(this._currentUser, this._isBetaTestMode);
                            activationBox.ShowDialog();
                            this._currentUser = !this._isBetaTestMode ? this._transverseLogic.GetUserInfos() : this._transverseLogic.GetBetaTesterInfos();

                            LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Activation Key new checking started.");

                            this.IsFullVersionNotActivated = true;

                            ActivationKeyValidationResult vResult = ActivationKeyValidationResult.NOT_VALIDATED;
                            if (!string.IsNullOrEmpty(this._currentUser.Ak))
                            {
                                vResult = ActivationKeyService.ValidateActivationKey(this._currentUser, this._isBetaTestMode, this._currentUser.Ak);
                            }

                            this.IsFullVersionNotActivated =
                                !(vResult == ActivationKeyValidationResult.VALIDATED || vResult == ActivationKeyValidationResult.VALIDATED_WITH_LOCAL_PROCESS || vResult == ActivationKeyValidationResult.VALIDATED_FOR_OTHER_USER);

                            switch (vResult)
                            {
                                case ActivationKeyValidationResult.VALIDATED:
                                case ActivationKeyValidationResult.VALIDATED_WITH_LOCAL_PROCESS:
                                    {
                                        LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Activation Key validated.");
                                    }
                                    break;
                                case ActivationKeyValidationResult.VALIDATED_FOR_OTHER_USER:
                                    {
                                        LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Activation Key validated, but already used by an other user.");
                                    }
                                    break;
                                case ActivationKeyValidationResult.NOT_VALIDATED:
                                default:
                                    {
                                        LoggerService.Log(LogModule.KERNEL, LogType.ERROR, "Activation Key not validated.");
                                    }
                                    break;
                            }
                        }
                        break;
                }

                LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Activation Key checking finished.");
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.KERNEL, LogType.ERROR, string.Format("Error to check activation key : {0}", ex.Message));
            }
            finally
            {
                // Désactivation du voile gris
                this.IsGrayVeilVisible = false;
            }
        }

        #endregion

        #region Command methods

        /// <summary>
        /// Permet d'acceder au menu reduit
        /// </summary>
        private void goToMenuReduced()
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                // Stop all webcam threads
                this.StopAllThreads();

                this._currentViewModel = null;
                this._currentView = null;
                this.OnPropertyChanged("CurrentView");

                LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Go to Menu Reduced OK.");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible d'accéder au menu principal.");
            }
            finally
            {
                this.MyCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut acceder au menu reduit
        /// </summary>
        /// <returns>True si oui sinon false</returns>
        private bool canGoToMenuReduced()
        {
            return true;
        }

        /// <summary>
        ///  Permet d'acceder au module webcam
        /// </summary>
        private void goToWebcamCase()
        {
            try
            {
                this._waitingAsyncWorker = new System.ComponentModel.BackgroundWorker();
                this._waitingAsyncWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.waitingNewWebcamViewModelAsync_DoWork);
                this._waitingAsyncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.waitingAsync_RunWorkerNewWebcamViewModelCompleted);
                this._waitingAsyncWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de naviguer vers le module de surveillance webcam (1).");
            }
        }

        /// <summary>
        /// Permet de savoir si l'utilsiateur peut acceder au module webcam
        /// </summary>
        /// <returns>True si oui sinon false</returns>
        private bool canGoToWebcamCase()
        {
            return this._canGoToWebcamCase;
        }


        // Permet de créer un nouvel objet WebcamViewModel en tache de fond
        private void waitingNewWebcamViewModelAsync_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Mise en attente du curseur
                this.MyCursor = Cursors.Wait;

                // Affichage du voile gris
                this.IsGrayVeilVisible = true;

                this.CurrentViewModel = new WebcamViewModel(this.IsFullVersionNotActivated);

                // truc pour remplir la liste des webcam dispo donc reporter le prb...
                Thread.Sleep(400);

                // Pas d'exception lancée
                e.Result = null;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        // Exécutée en UI thread après la méthode "waitingNewWebcamViewModelAsync_DoWork". 
        private void waitingAsync_RunWorkerNewWebcamViewModelCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Disposition de l'objet en cours
                if (this._waitingAsyncWorker != null)
                {
                    this._waitingAsyncWorker.Dispose();
                }

                // Si aucune exception n'a été lancée
                if (e.Result == null)
                {
                    // Attachement d'un événement
                    WebcamViewModel vm = this._currentViewModel as WebcamViewModel;
                    vm.OnDemoLimitReached += this.webcamViewModel_OnDemoLimitReached;

                    // Chargement du userControl concernant le module webcam
                    vm.FirstLoadUsercontrolObservableCollection();

                    // Lancement du module webcam (view)
                    this.CurrentView = new WebcamView();

                    LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Go to Webcam module OK.");
                }
                else
                {
                    // Exception lancée
                    throw (Exception)e.Result;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de naviguer vers le module de surveillance webcam (2).");
            }
            finally
            {
                // Remise à état du curseur
                this.MyCursor = Cursors.Arrow;

                // Desaffichage du voile gris
                this.IsGrayVeilVisible = false;
            }
        }

        /// <summary>
        /// Permet d'acceder dans le navigateur par défaut à l'uri vers la page web de la documentation de l'application
        /// </summary>
        private void navigateToDocumentationUri()
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                Process.Start(new ProcessStartInfo(this.DocumentationURI));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de naviguer vers l'uri de la page web de la documentation de l'application.");
            }
            finally
            {
                this.MyCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut acceder par le navigateur par défaut, à l'uri de la documentation de l'application
        /// </summary>
        /// <returns>True si oui sinon false</returns>
        private bool canNavigateToDocumentationUri()
        {
            return true;
        }


        /// <summary>
        /// Permet d'acceder dans le navigateur par défaut à l'uri vers la page web de signalement de bug
        /// </summary>
        private void navigateToReportBugUri()
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                Process.Start(new ProcessStartInfo(this.ReportBugURI));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de naviguer vers l'uri de la page web de signalement de bug.");
            }
            finally
            {
                this.MyCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut acceder par le navigateur par défaut, à l'uri de signalement de bug
        /// </summary>
        /// <returns>True si oui sinon false</returns>
        private bool canNavigateToReportBugUri()
        {
            return true;
        }

        /// <summary>
        /// Permet d'acceder dans le navigateur par défaut à l'uri vers la page web d'évaluation de l'application
        /// </summary>
        private void navigateToAppSurveyUri()
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                Process.Start(new ProcessStartInfo(this.AppSurveyURI));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de naviguer vers l'uri de la page web d'évaluation de l'application .");
            }
            finally
            {
                this.MyCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut acceder par le navigateur par défaut, à l'uri d'évaluation de l'application
        /// </summary>
        /// <returns>True si oui sinon false</returns>
        private bool canNavigateToAppSurveyUri()
        {
            return true;
        }

        /// <summary>
        /// Permet d'acceder dans le navigateur par défaut à l'uri vers le site web de l'éditeur de l'application
        /// </summary>
        private void navigateToEditorWebsiteUri()
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                Process.Start(new ProcessStartInfo(this.EditorURI));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de naviguer vers l'uri du site web de l'éditeur.");
            }
            finally
            {
                this.MyCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut acceder par le navigateur par défaut, à l'uri du site web de l'éditeur de l'application
        /// </summary>
        /// <returns>True si oui sinon false</returns>
        private bool canNavigateToEditorWebsiteUri()
        {
            return true;
        }

        /// <summary>
        /// Permet d'acceder dans le navigateur par défaut à l'uri vers la page facebook
        /// </summary>
        private void navigateToFacebookPageUri()
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                Process.Start(new ProcessStartInfo(this.FacebookURI));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de naviguer vers l'uri de la page facebook.");
            }
            finally
            {
                this.MyCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut acceder par le navigateur par défaut, à l'uri de la page facebook
        /// </summary>
        /// <returns>True si oui si non false</returns>
        private bool canNavigateToFacebookPageUri()
        {
            return true;
        }

        /// <summary>
        /// Permet de fermer l'application
        /// </summary>
        private void closeApplication()
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                if (this._closeApplicationAsked != null)
                {
                    this._closeApplicationAsked(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Erreur de fermeture de l'application.");
            }
        }



        /// <summary>
        /// Permet de savoir si on peut fermer l'application
        /// </summary>
        /// <returns>True si oui sinon false</returns>
        private bool canCloseApplication()
        {
            return true;
        }


        /// <summary>
        /// Permet de m'afficher la boite d'information de l'application
        /// </summary>
        private void showAboutBox()
        {
            try
            {
                // Affichage du voile gris
                this.IsGrayVeilVisible = true;

                AboutBox wndAboutBox = new AboutBox(this.IsBetaTestMode, this.AppVersionType, this.AppVersionNum, this.CopyrightText);
                wndAboutBox.ShowDialog();

                // Recharger les informations de l'utilisateur pour avoir la clé KA
                this._currentUser = !this._isBetaTestMode ? this._transverseLogic.GetUserInfos() : this._transverseLogic.GetBetaTesterInfos();

                this.IsFullVersionNotActivated = true;
                ActivationKeyValidationResult result = ActivationKeyValidationResult.NOT_VALIDATED;
                if (!string.IsNullOrEmpty(this._currentUser.Ak))
                {
                    result = ActivationKeyService.ValidateActivationKey(this._currentUser, this._isBetaTestMode, this._currentUser.Ak);
                }

                this.IsFullVersionNotActivated =
                    !(result == ActivationKeyValidationResult.VALIDATED || result == ActivationKeyValidationResult.VALIDATED_WITH_LOCAL_PROCESS || result == ActivationKeyValidationResult.VALIDATED_FOR_OTHER_USER);

                switch (result)
                {
                    case ActivationKeyValidationResult.VALIDATED:
                    case ActivationKeyValidationResult.VALIDATED_WITH_LOCAL_PROCESS:
                        {
                            LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Activation Key validated.");
                        }
                        break;
                    case ActivationKeyValidationResult.VALIDATED_FOR_OTHER_USER:
                        {
                            LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Activation Key validated, but already used by an other user.");
                        }
                        break;
                    case ActivationKeyValidationResult.NOT_VALIDATED:
                    default:
                        {
                            LoggerService.Log(LogModule.KERNEL, LogType.ERROR, "Activation Key not validated.");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de naviguer vers AboutBox.");
            }
            finally
            {
                // Désactivation du voile gris
                this.IsGrayVeilVisible = false;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut afficher la boite d'information de l'application
        /// </summary>
        /// <returns>True si oui sinon false</returns>
        private bool canShowAboutBox()
        {
            return true;
        }

        /// <summary>
        /// Permet d'afficher la boite de dialogue de configuration du mode Spy
        /// </summary>
        private void configSpyMode()
        {
            try
            {
                LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Config spy mode asked.");

                // Affichage du voile gris
                this.IsGrayVeilVisible = true;

                if (this._currentUser == null)
                {
                    throw new NullReferenceException("_currentUser is null");
                }

                UserInfosEntity infosUser = !this.IsBetaTestMode ? this._transverseLogic.GetUserInfos() : this._transverseLogic.GetBetaTesterInfos();
                if (infosUser == null)
                {
                    throw new NullReferenceException("infosUser is null");
                }

                // Creation du view model de la boite de config
                SpyModeConfigViewModel vm = new SpyModeConfigViewModel(infosUser);
                // Creation de la view 
                SpyModeConfigView view = new SpyModeConfigView() { DataContext = vm };
                // Affichage de la view
                var resultBox = view.ShowDialog();

                if (resultBox == MessageBoxResult.OK)
                {
                    // Bon les param peuvent avoir changé, on les sauvegrade en local
                    this._currentUser = infosUser;

                    // Sauvegarde des informations de l'utilisateur
                    this.saveCurrentUserInfos(this._currentUser, this.IsBetaTestMode);

                    SpyModeChangedEventArgs args = new SpyModeChangedEventArgs(this._currentUser.SpyModeActivated, this._currentUser.HotKeySpyModeExit);

                    // Indication du changement des paramètres du mode Spy
                    if (this._spyModeChanged != null)
                    {
                        this._spyModeChanged(this, args);
                    }

                    LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Config spy mode OK.");
                }
                else
                {
                    LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Config spy mode canceled.");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de configurer le mode espion.");
            }
            finally
            {
                // Désactivation du voile gris
                this.IsGrayVeilVisible = false;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut afficher la boite de dialogue de configuration du mode Spy
        /// </summary>
        /// <returns>True si oui sinon false</returns>
        private bool canConfigSpyMode()
        {
            return true;
        }

        /// <summary>
        /// Permet d'afficher le voile gris
        /// </summary>
        /// <param name="baseViewModel">Src event</param>
        /// <param name="e">Parametres de l'event</param>
        private void grayVeilVisible(object baseViewModel, MyEventArgs e)
        {
            this.IsGrayVeilVisible = true;
        }

        /// <summary>
        /// Permet de masquer le voile gris
        /// </summary>
        /// <param name="baseViewModel">Src event</param>
        /// <param name="e">Parametres de l'event</param>
        private void grayVeilHidden(object baseViewModel, MyEventArgs e)
        {
            this.IsGrayVeilVisible = false;
        }


        private void CurrentViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Permet de jouer la commande "WebcamViewModel.AddProfileCommand"
        /// </summary>
        private void addProfileShortcutWebcamVM()
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                WebcamViewModel vm = this.CurrentViewModel as WebcamViewModel;
                if (vm != null)
                {
                    vm.AddProfileCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible d'executer le raccourci WebcamViewModel, pour l'éxecution de la commande d'ajout de profil.");
            }
            finally
            {
                this.MyCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut jouer la commande "WebcamViewModel.AddProfileCommand"
        /// </summary>
        /// <returns>True if yes else false</returns>
        private bool canAddProfileShortcutWebcamVM()
        {
            try
            {
                WebcamViewModel vm = this.CurrentViewModel as WebcamViewModel;
                if (vm != null)
                {
                    return vm.AddProfileCommand.CanExecute(null);
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible d'executer le raccourci WebcamViewModel, pour obtenir la valeur d'autorisation d'éxécuter la commande d'ajout de profil.");
                return false;
            }
        }

        /// <summary>
        /// Permet de jouer la commande "WebcamViewModel.OpenTempImagesFolderCommand"
        /// </summary>
        private void openTempImagesFolderShortcutWebcamVM()
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                WebcamViewModel vm = this.CurrentViewModel as WebcamViewModel;
                if (vm != null)
                {
                    vm.OpenTempImagesFolderCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible d'executer le raccourci WebcamViewModel, pour l'éxecution de la commande d'ouverture du repertoire temporaire des images.");
            }
            finally
            {
                this.MyCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Permet de savoir si on peut jouer la commande "WebcamViewModel.OpenTempImagesFolderCommand"
        /// </summary>
        /// <returns>True if yes else false</returns>
        private bool canOpenTempImagesFolderShortcutWebcamVM()
        {
            try
            {
                WebcamViewModel vm = this.CurrentViewModel as WebcamViewModel;
                if (vm != null)
                {
                    return vm.OpenTempImagesFolderCommand.CanExecute(null);
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible d'executer le raccourci WebcamViewModel, pour obtenir la valeur d'autorisation d'éxécuter la commande d'ouverture du repertoire temporaire des images.");
                return false;
            }
        }

        /// <summary>
        /// Permet de jouer les commandes du paramétrage du module webcam"
        /// </summary>
        private void setParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType initialTabItemSelected)
        {
            try
            {
                this.MyCursor = Cursors.Wait;

                WebcamViewModel vm = this.CurrentViewModel as WebcamViewModel;
                if (vm != null)
                {
                    switch (initialTabItemSelected)
                    {
                        case WebcamParametersSettingView.TabItemType.FTP:
                            vm.SetParametersFtpCommand.Execute(null);
                            break;
                        case WebcamParametersSettingView.TabItemType.SMTP:
                            vm.SetParametersSmtpCommand.Execute(null);
                            break;
                        case WebcamParametersSettingView.TabItemType.LAN:
                            vm.SetParametersLanCommand.Execute(null);
                            break;
                        default:
                            vm.SetParametersGeneralCommand.Execute(null);                            
                            break;
                    }                    
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible d'executer le raccourci WebcamViewModel, pour l'éxecution de la commande du paramétrage du module webcam.");
            }
            finally
            {
                this.MyCursor = Cursors.Arrow;
            }
        }


        /// <summary>
        /// Permet de savoir si on peut jouer les commandes du paramétrage du module webcam"
        /// </summary>
        /// <returns>True if yes else false</returns>
        private bool canSetParametersShortcutWebcamVM(WebcamParametersSettingView.TabItemType initialTabItemSelected)
        {
            try
            {
                WebcamViewModel vm = this.CurrentViewModel as WebcamViewModel;
                if (vm != null)
                {
                    switch (initialTabItemSelected)
                    {
                        case WebcamParametersSettingView.TabItemType.FTP:
                            return vm.SetParametersFtpCommand.CanExecute(null);                            
                        case WebcamParametersSettingView.TabItemType.SMTP:
                            return vm.SetParametersSmtpCommand.CanExecute(null);                            
                        case WebcamParametersSettingView.TabItemType.LAN:
                            return vm.SetParametersLanCommand.CanExecute(null);                            
                        default:
                            return vm.SetParametersGeneralCommand.CanExecute(null);
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible d'executer le raccourci WebcamViewModel, pour obtenir la valeur d'autorisation d'éxécuter la commande du paramétrage du module webcam.");
                return false;
            }
        }

        /// <summary>
        /// Sauvegarde les informations de l'utilisateur
        /// </summary>
        /// <param name="currentUser">Utilisateur courant</param>
        /// <param name="isBetaTestMode">Booléen qui indique si beta test (True : oui, False : non)</param>
        private void saveCurrentUserInfos(UserInfosEntity currentUser, bool isBetaTestMode)
        {
            try
            {
                if (isBetaTestMode)
                {
                    // Sauvegarde des informations du béta testeur
                    this._transverseLogic.SaveBetaTesterInfos((BetaTesterInfosDataEntity)currentUser);
                }
                else
                {
                    // Sauvegarde des informations de l'utilisateur
                    this._transverseLogic.SaveUserInfos((AppUserInfosEntity)currentUser);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Permet d'arreter tous les threads encore en cours
        /// </summary>
        private void checkAndStopAllWebcamThreads()
        {
            try
            {
                // Si c'est le module webcam qui est affiché
                if (this._currentViewModel != null && this._currentViewModel.GetType().FullName == typeof(WebcamViewModel).FullName)
                {
                    WebcamViewModel vm = this._currentViewModel as WebcamViewModel;

                    // Si thread de transfert en cours, on l'arrête
                    if (vm.IsTransfertServiceThreadStarted)
                    {
                        vm.StopTransfertServiceThread();
                    }

                    // Si thread de motion detection de passe, on l'arrête
                    vm.StopAllMotionDetectionThreads();

                    // On attend l'arrêt complet du thread de transfert des résultats
                    while (vm.IsTransfertServiceThreadStarted)
                    {
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Controle si la limite de la demo est atteinte !!!
        /// </summary>
        /// <param name="sender">Objet source de l'événement</param>
        /// <param name="e">Argument lié à l'événement, ici rien car l'event est sur l'atteinte du nombre max de webcam</param>
        private void webcamViewModel_OnDemoLimitReached(object sender, EventArgs e)
        {
            try
            {
                if (!this._checkActivationKeyInProgress)
                {
                    this._checkActivationKeyInProgress = true;

                    Dispatcher dis = Application.Current.Dispatcher;
                    if (dis == null || dis.CheckAccess())
                    {
                        this.CheckActivationKey();
                    }
                    else
                    {
                        dis.Invoke(new CheckActivationKeyDelegate(this.CheckActivationKey));
                    }

                    this._checkActivationKeyInProgress = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Permet de créer la boite de message liée à un alert de la liste noire des utilisateurs
        /// </summary>
        /// <param name="blackListInfo">Informations de la liste noire</param>
        /// <param name="functionnalityText">Text de la fonctionnalité</param>
        private void blackListAlertMessageBox(KeyValuePair<BlackListType, string> blackListInfo, string functionnalityText)
        {
            string caption = string.Empty;
            MessageBoxImage image = MessageBoxImage.Asterisk;
            if (blackListInfo.Key == BlackListType.BLOCKING)
            {
                caption = "Blocage";
                image = MessageBoxImage.Hand;
            }
            else if (blackListInfo.Key == BlackListType.WARNING)
            {
                caption = "Avertissement";
                image = MessageBoxImage.Exclamation;
            }
            caption = !string.IsNullOrEmpty(functionnalityText) ? caption + " : " + functionnalityText : caption;
            var messagebox = new MyMessageBox(blackListInfo.Value.Trim(), caption, MessageBoxButton.OK, image);
            messagebox.ShowDialog();
        }


        /// <summary>
        /// Delegate pour la procédure de vérification de l'activation key
        /// </summary>
        public delegate void CheckActivationKeyDelegate();
        #endregion
    }
}
