using System;
using System.Windows.Input;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.Common;
using BusinessLogicLayer.Utils;
using BusinessLogicLayer.WebcamBLL;
using ConstantLayer.Constants;
using Home.Common;
using Home.Properties;
using Home.Utils;
using System.ComponentModel;
using System.Windows.Forms;
using log4net.Appender;

namespace Home.ViewModels
{
    internal class WebcamParametersSettingViewModel : BaseViewModel
    {
        #region Champs privés

        /// <summary>
        /// Thread BackGroundWorker permettant le traitement en parallèle du test de connexion
        /// </summary>
        private BackgroundWorker _waitingAsyncWorkerFTP;
        /// <summary>
        /// Thread BackGroundWorker permettant le traitement en parallèle du test de connexion
        /// </summary>
        private BackgroundWorker _waitingAsyncWorkerLAN;

        /// <summary>
        /// Instance de la logique webcam
        /// </summary>
        private IWebcamLogic _webcamLogic;

        /// <summary>
        /// Fiche de paramètres de transfert en cours de paramétrage
        /// </summary>
        private CameraTransfertParameters _transfertParameters;

        /// <summary>
        /// Test de connexion FTP en attente
        /// </summary>
        private bool _waitingFtpConnectionTestVisible;
        /// <summary>
        /// Résultat du test de connexion FTP
        /// </summary>
        private string _ftpConnectionTestResult;
        /// <summary>
        /// Etat du résultat du test de connexion FTP pour la coloration du message
        /// </summary>
        private ConnectionState _ftpConnectionTestResultStateForColor;

        /// <summary>
        /// Test de connexion LAN en attente
        /// </summary>
        private bool _waitingLanConnectionTestVisible;
        /// <summary>
        /// Résultat du test de connexion LAN
        /// </summary>
        private string _lanConnectionTestResult;
        /// <summary>
        /// Etat du résultat du test de connexion LAN pour la coloration du message
        /// </summary>
        private ConnectionState _lanConnectionTestResultStateForColor;

        /// <summary>
        /// Test validation email to indiquant si l'email saisi est valide
        /// </summary>
        private bool _isValidSmtpEmailTo;
        /// <summary>
        /// Message de retour du test de validation de l'email to 
        /// </summary>
        private string _isValidSmtpEmailToMessage;

        private string _infoSmtpDefaultMessage;
        private string _userGuideURI;

        #endregion

        #region Champs privés - commandes

        private ICommand _ftpConnectionTestCommand;
        private ICommand _lanConnectionTestCommand;
        private ICommand _lanDirectoryChooserCommand;

        #endregion

        #region Constructeur

        /// <summary>
        /// Instance du ViewModel
        /// </summary>
        /// <param name="transfertParameters">Fiche de paramètres de transfert à paramétrer</param>
        public WebcamParametersSettingViewModel(CameraTransfertParameters transfertParameters)
        {
            if (transfertParameters == null)
                throw new NullReferenceException("CameraTransfertParameters transfertParameters = null");

            _transfertParameters = transfertParameters;

            InfoSmtpDefaultMessage = ResourceDictionaryHelper.GetResourceString("wpsvmInfoSmtpDefaultMessage");

            UserGuideURI = Settings.Default.UserGuideAndDocumentationUri;

            _waitingAsyncWorkerFTP = new BackgroundWorker();
            _waitingFtpConnectionTestVisible = false;
            _ftpConnectionTestResult = string.Empty;
            FtpConnectionTestResultStateForColor = ConnectionState.Unknown;

            _waitingAsyncWorkerLAN = new BackgroundWorker();
            _waitingLanConnectionTestVisible = false;
            _lanConnectionTestResult = string.Empty;
            LanConnectionTestResultStateForColor = ConnectionState.Unknown;
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Accesseur instance de la logique webcam OU création de l'instance s'il n'existe pas
        /// </summary>
        private IWebcamLogic _webcamLogicInstance
        {
            get
            {
                return _webcamLogic ??
                       (_webcamLogic = new WebcamLogic(Settings.Default.AppDataFolderName, Settings.Default.DataFolderName, Settings.Default.TempImageFolderName, DefaultCameraTransfertParametersServiceUtils.GetDefaultCameraTransfertParameters(Settings.Default), ResourceDictionaryHelper.GetBusinessLogicStringResources()));
            }
        }
        
        #region Propriétés Données

        /// <summary>
        /// Fiche de paramètres de transfert en en cours de paramétrage
        /// </summary>
        public CameraTransfertParameters TransfertParameters
        {
            set
            {
                _transfertParameters = value;                
                OnPropertyChanged("TransfertParameters");
                OnPropertyChanged("IsUnlimitedImageStorageMode");
                OnPropertyChanged("IsLimitedImageStorageMode");
                OnPropertyChanged("PrefixImageFilenameWithProfileName");
                OnPropertyChanged("ImageFileNamingRuleNumber");
                OnPropertyChanged("ImageFileNamingRuleDateTime");
            }
            get { return _transfertParameters; }
        }

        /// <summary>
        /// Valeur indiquant si le Type de stockage des images choisit est le Mode stockage des images illimité (aucune image supprimé)
        /// true  ==>  Le Type de stockage des images choisit est le Mode stockage des images illimité (aucune image supprimé)
        /// false ==>  Le Type de stockage des images choisit est le Mode stockage des images limité (images supprimées au fur et à mesure que l'on atteind le nombre max d'images stockable) ou il n'y a pas de Type de stockage des images encore choisi
        /// </summary>
        public bool IsUnlimitedImageStorageMode
        {
            set
            {
                if (_transfertParameters != null)
                {
                    // Dans le cas où la valeur est true ALORS SetTransfertParameters()
                    // Sinon si la valeur est false il n'y a pas de changement d'état sur les _transfertParameters
                    // Il se peut que la valeur false soit envoyé alors que les _transfertParameters ont déjà la propriété false après un changment à true
                    // On ne met pas à jour l'objet _transfertParameters comme décris en dessous et on notifie quand même les controls de message d'avertissement
                    if (value)
                    {
                        _transfertParameters.ImageStorageMode = StorageMode.Unlimited;
                    }
                    OnPropertyChanged("TransfertParameters");
                    OnPropertyChanged("IsUnlimitedImageStorageMode");
                    OnPropertyChanged("IsLimitedImageStorageMode");
                }         
            }
            get { return _transfertParameters.ImageStorageMode == StorageMode.Unlimited; }
        }

        /// <summary>
        /// Valeur indiquant si le Type de stockage des images choisit est le Mode stockage des images limité (images supprimées au fur et à mesure que l'on atteind le nombre max d'images stockable) 
        /// true  ==>  Le Type de stockage des images choisit est le Mode stockage des images limité (images supprimées au fur et à mesure que l'on atteind le nombre max d'images stockable)
        /// false ==>  Le Type de stockage des images choisit est le Mode stockage des images illimité (aucune image supprimé) ou il n'y a pas de Type de stockage des images encore choisi
        /// </summary>
        public bool IsLimitedImageStorageMode
        {
            set
            {
                if (_transfertParameters != null)
                {
                    // Dans le cas où la valeur est true ALORS SetTransfertParameters()
                    // Sinon si la valeur est false il n'y a pas de changement d'état sur les _transfertParameters
                    // Il se peut que la valeur false soit envoyé alors que les _transfertParameters ont déjà la propriété false après un changment à true
                    // On ne met pas à jour l'objet _transfertParameters comme décris en dessous et on notifie quand même les controls de message d'avertissement
                    if (value)
                    {
                        _transfertParameters.ImageStorageMode = StorageMode.Limited;
                        _transfertParameters.ImageFileNamingRule = NamingRule.Number;
                    }
                    OnPropertyChanged("TransfertParameters");
                    OnPropertyChanged("IsUnlimitedImageStorageMode");
                    OnPropertyChanged("IsLimitedImageStorageMode");
                    OnPropertyChanged("ImageFileNamingRuleNumber");
                    OnPropertyChanged("ImageFileNamingRuleDateTime");
                }
            }
            get
            {
                return _transfertParameters.ImageStorageMode == StorageMode.Limited;
            }
        }

        /// <summary>
        /// Valeur indiquant si le Type de nommage du fichier est préfixé par le nom de profil
        /// true  ==> Le Type de nommage du fichier est préfixé par le nom de profil
        /// false ==> Le Type de nommage du fichier n'est pas préfixé par le nom de profil
        /// </summary>
        public bool PrefixImageFilenameWithProfileName
        {
            set
            {
                if (_transfertParameters != null)
                {
                    _transfertParameters.ImageFilenameWithOutProfileNamePrefix = !value;
                    OnPropertyChanged("TransfertParameters");
                    OnPropertyChanged("PrefixImageFilenameWithProfileName");
                }
            }
            get { return !_transfertParameters.ImageFilenameWithOutProfileNamePrefix; }
        }

        /// <summary>
        /// Valeur indiquant si le Type de nommage du fichier est une numéro seul à l'intérieur d'un pool d'images défini par le nom de profil (si activé)
        /// true  ==> Le Type de nommage du fichier choisit est une numéro seul à l'intérieur d'un pool d'images défini par le nom de profil (si activé)
        /// false ==> Le Type de nommage du fichier choisit est horodaté  OU il n'y a pas de Type de nommage du fichier encore choisi
        /// </summary>
        public bool ImageFileNamingRuleNumber
        {
            set
            {
                if (_transfertParameters != null)
                {
                    // Dans le cas où la valeur est true ALORS SetTransfertParameters()
                    // Sinon si la valeur est false il n'y a pas de changement d'état sur les _transfertParameters
                    // Il se peut que la valeur false soit envoyé alors que les _transfertParameters ont déjà la propriété false après un changment à true
                    // On ne met pas à jour l'objet _transfertParameters comme décris en dessous et on notifie quand même les controls de message d'avertissement
                    if (value)
                    {
                        _transfertParameters.ImageFileNamingRule = NamingRule.Number;
                    }
                    OnPropertyChanged("TransfertParameters");
                    OnPropertyChanged("ImageFileNamingRuleNumber");
                    OnPropertyChanged("ImageFileNamingRuleDateTime");
                }
            }
            get { return _transfertParameters.ImageFileNamingRule == NamingRule.Number; }
        }

        /// <summary>
        /// Valeur indiquant si le Type de nommage du fichier est horodaté
        /// true  ==>  Le Type de nommage du fichier choisit est horodaté
        /// false ==>  Le Type de nommage du fichier choisit est une numéro seul à l'intérieur d'un pool d'images défini par le nom de profil (si activé) OU il n'y a pas de Type de nommage du fichier encore choisi
        /// </summary>
        public bool ImageFileNamingRuleDateTime
        {
            set
            {
                if (_transfertParameters != null)
                {
                    // Dans le cas où la valeur est true ALORS SetTransfertParameters()
                    // Sinon si la valeur est false il n'y a pas de changement d'état sur les _transfertParameters
                    // Il se peut que la valeur false soit envoyé alors que les _transfertParameters ont déjà la propriété false après un changment à true
                    // On ne met pas à jour l'objet _transfertParameters comme décris en dessous et on notifie quand même les controls de message d'avertissement
                    if (value)
                    {
                        _transfertParameters.ImageFileNamingRule = NamingRule.Datetime;
                    }
                    OnPropertyChanged("TransfertParameters");
                    OnPropertyChanged("ImageFileNamingRuleNumber");
                    OnPropertyChanged("ImageFileNamingRuleDateTime");
                }
            }
            get { return _transfertParameters.ImageFileNamingRule == NamingRule.Datetime; }
        }

        #endregion

        #region Tests de connexions (FTP/LAN)

        /// <summary>
        /// Test de connexion FTP en attente
        /// </summary>
        public bool WaitingFtpConnectionTestVisible
        {
            set
            {
                _waitingFtpConnectionTestVisible = value;
                OnPropertyChanged("WaitingFtpConnectionTestVisible");
            }
            get { return _waitingFtpConnectionTestVisible; }
        }

        /// <summary>
        /// Résultat du test de connexion FTP
        /// </summary>
        public string FtpConnectionTestResult
        {
            set
            {
                _ftpConnectionTestResult = value;
                OnPropertyChanged("FtpConnectionTestResult");
            }
            get { return _ftpConnectionTestResult; }
        }

        /// <summary>
        /// Etat du résultat du test de connexion FTP pour la coloration du message
        /// </summary>
        public ConnectionState FtpConnectionTestResultStateForColor
        {
            set
            {
                _ftpConnectionTestResultStateForColor = value;
                OnPropertyChanged("FtpConnectionTestResultStateForColor");
            }
            get { return _ftpConnectionTestResultStateForColor; }
        }

        /// <summary>
        /// Test de connexion LAN en attente
        /// </summary>
        public bool WaitingLanConnectionTestVisible
        {
            set
            {
                _waitingLanConnectionTestVisible = value;
                OnPropertyChanged("WaitingLanConnectionTestVisible");
            }
            get { return _waitingLanConnectionTestVisible; }
        }

        /// <summary>
        /// Résultat du test de connexion LAN
        /// </summary>
        public string LanConnectionTestResult
        {
            set
            {
                _lanConnectionTestResult = value;
                OnPropertyChanged("LanConnectionTestResult");
            }
            get { return _lanConnectionTestResult; }
        }

        /// <summary>
        /// Etat du résultat du test de connexion LAN pour la coloration du message
        /// </summary>
        public ConnectionState LanConnectionTestResultStateForColor
        {
            set
            {
                _lanConnectionTestResultStateForColor = value;
                OnPropertyChanged("LanConnectionTestResultStateForColor");
            }
            get { return _lanConnectionTestResultStateForColor; }
        }
        #endregion
        #region Validation E-mail

        /// <summary>
        /// Proporiété Email destinataire
        /// </summary>
        public string SmtpEmailAddressTo
        {
            get
            {
                if (_transfertParameters.SmtpEmailAddressTo != null &&
                    !string.IsNullOrEmpty(_transfertParameters.SmtpEmailAddressTo.Trim()) &&
                    !EmailServiceUtils.ValidateEmailAddress(_transfertParameters.SmtpEmailAddressTo.Trim()))
                {
                    IsValidSmtpEmailTo = false;
                    IsValidSmtpEmailToMessage = ResourceDictionaryHelper.GetResourceString("wpsvmMsgNonValidEmail");
                }
                return _transfertParameters.SmtpEmailAddressTo;
            }
            set
            {
                _transfertParameters.SmtpEmailAddressTo = value;
                // Test de validation
                if (!string.IsNullOrEmpty(value.Trim()))
                {
                    // Si l'email est valide
                    if (EmailServiceUtils.ValidateEmailAddress(value.Trim()))
                    {
                        IsValidSmtpEmailTo = true;
                        IsValidSmtpEmailToMessage = ResourceDictionaryHelper.GetResourceString("wpsvmMsgValidEmail");
                    }
                    else
                    {
                        IsValidSmtpEmailTo = false;
                        IsValidSmtpEmailToMessage = ResourceDictionaryHelper.GetResourceString("wpsvmMsgNonValidEmail");
                    }
                }
                else
                {
                    IsValidSmtpEmailToMessage = string.Empty;
                }
                OnPropertyChanged("SmtpEmailAddressTo");
            }
        }

        /// <summary>
        /// Test validation email indiquant si l'email saisi est valide
        /// </summary>
        public bool IsValidSmtpEmailTo
        {
            set
            {
                _isValidSmtpEmailTo = value;
                OnPropertyChanged("IsValidSmtpEmailTo");
            }
            get { return _isValidSmtpEmailTo; }
        }

        /// <summary>
        /// Message de retour du test de validation de l'email to 
        /// </summary>
        public string IsValidSmtpEmailToMessage
        {
            set
            {
                _isValidSmtpEmailToMessage = value;
                OnPropertyChanged("IsValidSmtpEmailToMessage");
            }
            get { return _isValidSmtpEmailToMessage; }
        }

        #endregion
        #region Paramètres service de stockage

        public bool IsSmtpDefaultParametersUsed
        {
            get { return !_transfertParameters.SmtpUsePersonnalServer; }
        }

        public bool IsSmtpPersonnalParametersUsed
        {
            set { 
                _transfertParameters.SmtpUsePersonnalServer = value;
                OnPropertyChanged("IsSmtpPersonnalParametersUsed");
                OnPropertyChanged("IsSmtpDefaultParametersUsed");
            }
            get { return _transfertParameters.SmtpUsePersonnalServer; }
        }

        #endregion

        #region Propriétés

        public string InfoSmtpDefaultMessage
        {
            get { return _infoSmtpDefaultMessage; }
            set
            {
                _infoSmtpDefaultMessage = value;
                OnPropertyChanged("InfoSmtpDefaultMessage");
            }
        }

        public string UserGuideURI
        {
            get
            {
                return _userGuideURI;
            }
            set
            {
                _userGuideURI = value;
                OnPropertyChanged("UserGuideURI");
            }
        }

        #endregion

        #endregion

        #region Commandes

        #region Commande Test de connexion FTP / LAN

        /// <summary>
        /// Commande de test de connexion FTP
        /// </summary>
        public ICommand FtpConnectionTestCommand
        {
            get
            {
                return _ftpConnectionTestCommand ?? (_ftpConnectionTestCommand = new Command(() => testFtpConnection(), canTestFtpConnection));
            }
        }

        /// <summary>
        /// Commande de test de connexion LAN
        /// </summary>
        public ICommand LanConnectionTestCommand
        {
            get
            {
                return _lanConnectionTestCommand ?? (_lanConnectionTestCommand = new Command(() => testLanConnection(), canTestLanConnection));
            }
        }

        /// <summary>
        /// Commande d'ouverture du dialog de sélection de répertoire LAN
        /// </summary>
        public ICommand LanDirectoryChooserCommand
        {
            get
            {
                return _lanDirectoryChooserCommand ?? (_lanDirectoryChooserCommand = new Command(() => chooseLanDirectory(), canChooseLanDirectory));
            }
        }
        #endregion
        #endregion

        #region Méthodes privées

        #region Commande Test de connexion FTP / LAN

        /// <summary>
        /// Check la possibilité de tester la connexion FTP
        /// </summary>
        /// <returns>True ==> Possible sinon False</returns>
        private bool canTestFtpConnection()
        {
            // Le serveur FTP n'est pas une chaine vide
            // && le port est correct
            // && le username n'est pas une chaine vide
            // && le mot de passe n'est pas une chaine vide
            if (string.IsNullOrEmpty(_transfertParameters.FtpServerName) ||
                _transfertParameters.FtpPort < 1 ||
                string.IsNullOrEmpty(_transfertParameters.FtpUsername) ||
                string.IsNullOrEmpty(_transfertParameters.FtpPasswordEncrypted))
                return false;

            return true;
        }

        /// <summary>
        /// Méthode de test de connexion FTP
        /// </summary>
        private void testFtpConnection()
        {
            try
            {
                // Si le thread de test n'est pas déjà ocupé
                if (!_waitingAsyncWorkerFTP.IsBusy)
                {
                    _waitingAsyncWorkerFTP = new BackgroundWorker();
                    _waitingAsyncWorkerFTP.DoWork += waitingFtpConnectionTestAsync_DoWork;
                    _waitingAsyncWorkerFTP.RunWorkerCompleted += waitingAsync_RunWorkerFtpConnectionTestCompleted;
                    _waitingAsyncWorkerFTP.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de tester la connexion FTP (1).");
            }
        }

        /// <summary>
        /// Opération du test de connexion FTP
        /// </summary>
        /// <param name="sender">Paramètre non utilisé</param>
        /// <param name="e">Paramètre non utilisé</param>
        void waitingFtpConnectionTestAsync_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                FtpConnectionTestResult = string.Empty;
                WaitingFtpConnectionTestVisible = true;
                e.Result = _webcamLogicInstance.TestFtpConnectionParameters(_transfertParameters);
            }
            catch (System.Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Méthode normalement exécutée une fois que l'action asynchrone est terminée
        /// </summary>
        /// <param name="sender">Permet de passer la variable locale à la méthode appellante</param>
        /// <param name="e">Paramètre non utilisé</param>
        private void waitingAsync_RunWorkerFtpConnectionTestCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_waitingAsyncWorkerFTP != null)
                    _waitingAsyncWorkerFTP.Dispose();

                if (e.Result != null && e.Result is System.Exception)
                    throw (System.Exception)e.Result;

                ConnectionState connectionTestResult = (e.Result as ConnectionState? ?? ConnectionState.Unknown);
                switch (connectionTestResult)
                {
                    case ConnectionState.Connected:
                        FtpConnectionTestResult = ResourceDictionaryHelper.GetResourceString("wpsvmMsgFtpConnectionOk");
                        FtpConnectionTestResultStateForColor = connectionTestResult;
                        break;
                    case ConnectionState.Disconnected:
                        FtpConnectionTestResult = ResourceDictionaryHelper.GetResourceString("wpsvmMsgFtpConnectionFailed");
                        FtpConnectionTestResultStateForColor = connectionTestResult;
                        break;
                    default:
                        FtpConnectionTestResult = ResourceDictionaryHelper.GetResourceString("wpsvmMsgFtpConnectionUnknow");
                        FtpConnectionTestResultStateForColor = connectionTestResult;
                        break;
                }
                // Mise à jour du log du passage dans cette méthode
                LoggerService.Log(LogModule.Utils, LogType.INFORMATION, String.Format("Ftp connection test done : Result = {0} - Servername = {1} - Username = {2} - Directory = {3}", connectionTestResult, _transfertParameters.FtpServerName, _transfertParameters.FtpUsername, _transfertParameters.FtpDirectory));
                // Mise à jour de l'interface utilisateur selon le résultat du test de connexion FTP
                OnPropertyChanged("TransfertParameters");
            }
                catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de tester la connexion FTP (2).");
            }
            finally
            {
                WaitingFtpConnectionTestVisible = false;
            }
        }

        /// <summary>
        /// Check la possibilité de tester la connexion LAN
        /// </summary>
        /// <returns>True ==> Possible sinon False</returns>
        private bool canTestLanConnection()
        {
            // l'Ordinateur n'est pas une chaine vide
            // && le username n'est pas une chaine vide
            // && le mot de passe n'est pas une chaine vide
            if (string.IsNullOrEmpty(_transfertParameters.LanComputer) ||
                string.IsNullOrEmpty(_transfertParameters.LanUsername) ||
                string.IsNullOrEmpty(_transfertParameters.LanPasswordEncrypted))
                return false;

            return true;
        }

        /// <summary>
        /// Méthode de test de connexion LAN
        /// </summary>
        private void testLanConnection()
        {
            try
            {
                // Si le thread de test n'est pas déjà ocupé
                if (!_waitingAsyncWorkerLAN.IsBusy)
                {
                    _waitingAsyncWorkerLAN = new BackgroundWorker();
                    _waitingAsyncWorkerLAN.DoWork += waitingLanConnectionTestAsync_DoWork;
                    _waitingAsyncWorkerLAN.RunWorkerCompleted += waitingAsync_RunWorkerLanConnectionTestCompleted;
                    _waitingAsyncWorkerLAN.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de tester la connexion LAN (1).");
            }
        }

        /// <summary>
        /// Opération du test de connexion LAN
        /// </summary>
        /// <param name="sender">Paramètre non utilisé</param>
        /// <param name="e">Paramètre non utilisé</param>
        void waitingLanConnectionTestAsync_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                LanConnectionTestResult = string.Empty;
                WaitingLanConnectionTestVisible = true;
                e.Result = _webcamLogicInstance.TestLanConnectionParameters(_transfertParameters);
            }
            catch (System.Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Méthode normalement exécutée une fois que l'action asynchrone est terminée
        /// </summary>
        /// <param name="sender">Permet de passer la variable locale à la méthode appellante</param>
        /// <param name="e">Paramètre non utilisé</param>
        private void waitingAsync_RunWorkerLanConnectionTestCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_waitingAsyncWorkerLAN != null)
                    _waitingAsyncWorkerLAN.Dispose();

                if (e.Result != null && e.Result is System.Exception)
                    throw (System.Exception)e.Result;

                ConnectionState connectionTestResult = (e.Result as ConnectionState? ?? ConnectionState.Unknown);
                switch (connectionTestResult)
                {
                    case ConnectionState.Connected:
                        LanConnectionTestResult = ResourceDictionaryHelper.GetResourceString("wpsvmMsgLanConnectionOk");
                        LanConnectionTestResultStateForColor = connectionTestResult;
                        break;
                    case ConnectionState.Disconnected:
                        LanConnectionTestResult = ResourceDictionaryHelper.GetResourceString("wpsvmMsgLanConnectionFailed");
                        LanConnectionTestResultStateForColor = connectionTestResult;
                        break;
                    case ConnectionState.DirectoryNotExists:
                        LanConnectionTestResult = ResourceDictionaryHelper.GetResourceString("wpsvmMsgLanConnectionFailedDirNoExists");
                        LanConnectionTestResultStateForColor = connectionTestResult;
                        break;
                    default:
                        LanConnectionTestResult = ResourceDictionaryHelper.GetResourceString("wpsvmMsgLanConnectionUnknow");
                        LanConnectionTestResultStateForColor = connectionTestResult;
                        break;
                }
                // Mise à jour du log du passage dans cette méthode
                LoggerService.Log(LogModule.Utils, LogType.INFORMATION, String.Format("Lan connection test done : Result = {0} - Computer = {1} - Username = {2} - Directory = {3}", connectionTestResult, _transfertParameters.LanComputer, _transfertParameters.LanUsername, _transfertParameters.LanDirectory));
                // Mise à jour de l'interface utilisateur selon le résultat du test de connexion LAN
                OnPropertyChanged("TransfertParameters");
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de tester la connexion LAN (2).");
            }
            finally
            {
                WaitingLanConnectionTestVisible = false;
            }
        }

        /// <summary>
        /// Check la possibilité de choisir manuellement le répertoire LAN distant
        /// </summary>
        /// <returns>True ==> Possible sinon False</returns>
        private bool canChooseLanDirectory()
        {
            // Si le test de connexion LAN est correct
            // OU le répertoire n'existe pas
            // OU le test n'a pas encore été réalisé
            // ALORS on autorise la sélection du répertoire
            if (LanConnectionTestResultStateForColor == ConnectionState.Connected ||
                LanConnectionTestResultStateForColor == ConnectionState.DirectoryNotExists ||
                LanConnectionTestResultStateForColor == ConnectionState.Unknown)
                return true;

            return false;
        }

        /// <summary>
        /// Méthode de lancement du Thread de sélection du répertoire
        /// </summary>
        private void chooseLanDirectory()
        {
            try
            {
                // Si le thread de test n'est pas déjà ocupé
                if (!_waitingAsyncWorkerLAN.IsBusy)
                {
                    _waitingAsyncWorkerLAN = new BackgroundWorker();
                    _waitingAsyncWorkerLAN.DoWork += waitingChooseLanDirectoryAsync_DoWork;
                    _waitingAsyncWorkerLAN.RunWorkerCompleted += waitingAsync_RunWorkerChooseLanDirectoryCompleted;
                    _waitingAsyncWorkerLAN.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de sélectionner le répertoire distant (1).");
            }
        }

        /// <summary>
        /// Opération du choix de répertoire LAN
        /// </summary>
        /// <param name="sender">Paramètre non utilisé</param>
        /// <param name="e">Paramètre non utilisé</param>
        void waitingChooseLanDirectoryAsync_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                LanConnectionTestResult = string.Empty;
                WaitingLanConnectionTestVisible = true;
                e.Result = _webcamLogicInstance.TestLanConnectionParameters(_transfertParameters);
            }
            catch (System.Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Méthode normalement exécutée une fois que l'action asynchrone est terminée
        /// </summary>
        /// <param name="sender">Permet de passer la variable locale à la méthode appellante</param>
        /// <param name="e">Paramètre non utilisé</param>
        private void waitingAsync_RunWorkerChooseLanDirectoryCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_waitingAsyncWorkerLAN != null)
                    _waitingAsyncWorkerLAN.Dispose();

                if (e.Result != null && e.Result is System.Exception)
                    throw (System.Exception)e.Result;

                ConnectionState connectionTestResult = (e.Result as ConnectionState? ?? ConnectionState.Unknown);
                switch (connectionTestResult)
                {
                    case ConnectionState.Connected:
                    case ConnectionState.DirectoryNotExists:
                        // On exécute le dialog d'ouverture du répertoire LAN
                        using (NetworkConnection networkConnection = _webcamLogicInstance.GetNetworkConnection(_transfertParameters))
                        {
                            var path = @"\\" + _transfertParameters.LanComputer + @"\";
                            var fbd = new FolderBrowserDialog();
                            fbd.SelectedPath = path + (!string.IsNullOrEmpty(_transfertParameters.LanDirectory) && connectionTestResult.Equals(ConnectionState.Connected) ? _transfertParameters.LanDirectory : string.Empty);
                            fbd.ShowDialog();
                            var selectedPath = fbd.SelectedPath;
                            fbd.Dispose();
                            if (!string.IsNullOrEmpty(selectedPath) && selectedPath.Contains(path))
                            {
                                _transfertParameters.LanDirectory = selectedPath.Remove(0, path.Length);
                            }
                            else
                            {
                                _transfertParameters.LanDirectory = string.Empty;
                            }
                            testLanConnection();
                        }
                        LanConnectionTestResult = string.Empty;
                        LanConnectionTestResultStateForColor = connectionTestResult;
                        break;
                    case ConnectionState.Disconnected:
                        LanConnectionTestResult = ResourceDictionaryHelper.GetResourceString("wpsvmMsgLanConnectionFailed");
                        LanConnectionTestResultStateForColor = connectionTestResult;
                        break;
                    default:
                        LanConnectionTestResult = ResourceDictionaryHelper.GetResourceString("wpsvmMsgLanConnectionUnknow");
                        LanConnectionTestResultStateForColor = connectionTestResult;
                        break;
                }
                // Mise à jour du log du passage dans cette méthode
                LoggerService.Log(LogModule.Utils, LogType.INFORMATION, String.Format("Lan connection choose directory done : Result = {0} - Computer = {1} - Username = {2} - Directory = {3}", connectionTestResult, _transfertParameters.LanComputer, _transfertParameters.LanUsername, _transfertParameters.LanDirectory));
                // Mise à jour de l'interface utilisateur selon le résultat du test de connexion LAN
                OnPropertyChanged("TransfertParameters");
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de sélectionner le répertoire distant (2).");
            }
            finally
            {
                WaitingLanConnectionTestVisible = _waitingAsyncWorkerLAN.IsBusy;
            }
        }
        #endregion

        #endregion
    }
}
