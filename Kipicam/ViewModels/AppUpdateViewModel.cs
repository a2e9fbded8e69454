/*
 * View model for an update dialog that downloads an installer and lets the user start it. The
 * constructor builds the texts, works out where the installer lives online and locally, and then
 * starts an asynchronous download. Progress events drive WaitingDownloadInstallerValue. The
 * completion handler records success or failure, swaps the subtitle and button caption, and
 * enables the command. InstallCommand launches the downloaded file only when the download
 * succeeded.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Input;
using Home.Common;
using BusinessLogicLayer.Utils;

namespace Home.ViewModels
{
    internal class AppUpdateViewModel : BaseViewModel
    {
        #region Private Members

        /// <summary>
        /// Written only by the completion handler; installNewVersion reads it to decide whether to
        /// launch anything.
        /// </summary>
        private bool _downloadSuccess;
        private string _installerWebUri = string.Empty;
        private string _installerLocalPath = string.Empty;

        private string _updateTitle;
        private string _updateSubtitle;

        /// <summary>
        /// Percentage taken from the download progress events, so it is expected to be between 0
        /// and 100.
        /// </summary>
        private int _waitingDownloadInstallerValue;

        private bool _commandEnabled;
        private string _contentCommand;
        private ICommand _installCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// An index of 0 selects the primary folder URI, and any other value selects the secondary
        /// one. Any failure during setup is rethrown wrapped in a new exception with the original
        /// as its inner exception. This includes a malformed URI rejected when the download starts.
        /// </summary>
        public AppUpdateViewModel(string versionNumToUpdate, int appUpdateFolderUriIndex)
        {
            try
            {
                UpdateTitle = String.Concat(ResourceDictionaryHelper.GetResourceString("apuvmUpdateTitle"), " (version ", versionNumToUpdate, ")");
                UpdateSubtitle = String.Concat(ResourceDictionaryHelper.GetResourceString("apuvmUpdateDownloadSubTitle1"), " ", Properties.Settings.Default.ApplicationName, " ", ResourceDictionaryHelper.GetResourceString("apuvmUpdateDownloadSubTitle2"));

                ContentCommand = ResourceDictionaryHelper.GetResourceString("apuvmCommandWait");

                _downloadSuccess = false;
                // The command stays disabled for the whole download and is enabled only by the
                // completion handler, whatever the outcome.
                CommandEnabled = false;

                // For example, prefix "Setup_", version "2.1" and extension ".exe" give
                // "Setup_2.1.exe", which is used for both the remote and the local file.
                string installerName = Properties.Settings.Default.ApplicationUpdateInstallerPrefixName + versionNumToUpdate + Properties.Settings.Default.ApplicationUpdateInstallerExtension;

                if (appUpdateFolderUriIndex == 0)
                {
                    _installerWebUri = Properties.Settings.Default.ApplicationUpdateFolderPrimaryUri + @"/" + installerName;
                }
                else
                {
                    _installerWebUri = Properties.Settings.Default.ApplicationUpdateFolderSecondaryUri + @"/" + installerName;
                }

                // The target is a settings-named subfolder of the roaming ApplicationData folder.
                string appDataFolderPath = string.Format(@"{0}\{1}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Properties.Settings.Default.AppDataFolderName);
                _installerLocalPath = appDataFolderPath + @"\" + installerName;

                // Runs last so that both _installerWebUri and _installerLocalPath are set before
                // the download begins.
                downloadInstaller();
            }
            catch (Exception ex)
            {
                throw new Exception("Impossible de lancer le téléchargement de la dernière version de l'application.", ex);
            }
        }

        #endregion

        #region Public Properties

        public string UpdateTitle
        {
            get { return _updateTitle; }
            set
            {
                _updateTitle = value;
                OnPropertyChanged("UpdateTitle");
            }
        }

        public string UpdateSubtitle
        {
            get { return _updateSubtitle; }
            set
            {
                _updateSubtitle = value;
                OnPropertyChanged("UpdateSubtitle");
            }
        }

        public int WaitingDownloadInstallerValue
        {
            get { return _waitingDownloadInstallerValue; }
            set
            {
                _waitingDownloadInstallerValue = value;
                OnPropertyChanged("WaitingDownloadInstallerValue");
            }
        }

        public bool CommandEnabled
        {
            get { return _commandEnabled; }
            set
            {
                _commandEnabled = value;
                OnPropertyChanged("CommandEnabled");
            }
        }

        public string ContentCommand
        {
            get { return _contentCommand; }
            set
            {
                _contentCommand = value;
                OnPropertyChanged("ContentCommand");
            }
        }

        public ICommand InstallCommand
        {
            get
            {
                // Created lazily on first access; later reads return the same instance.
                if (_installCommand == null)
                {
                    _installCommand = new Command(() => this.installNewVersion(), () => this.canInstallNewVersion());
                }

                return _installCommand;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns as soon as the download has started; the result arrives only through the two
        /// handlers attached here.
        /// </summary>
        private void downloadInstaller()
        {
            WebClient client = new WebClient();
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(downloadInstaller_progressChanged);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadInstaller_completed);
            client.DownloadFileAsync(new Uri(_installerWebUri), _installerLocalPath);
        }

        private void downloadInstaller_progressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Any exception from the property notification is swallowed so it cannot escape the
            // progress event.
            try
            {
                this.WaitingDownloadInstallerValue = e.ProgressPercentage;
            }
            catch (Exception) { }
        }

        private void downloadInstaller_completed(object sender, AsyncCompletedEventArgs  e)
        {
            try
            {
                if (e.Error == null)
                {
                    _downloadSuccess = true;
                    UpdateSubtitle = ResourceDictionaryHelper.GetResourceString("apuvmInfoDownloadDone");
                    ContentCommand = ResourceDictionaryHelper.GetResourceString("apuvmCommandInstall");
                    CommandEnabled = true;

                    // LOG
                    LoggerService.Log(LogModule.KERNEL, LogType.INFORMATION, "Download new version done.");
                }
                else
                {
                    // The download error is rethrown into the catch below, so failure handling and
                    // logging live in one place.
                    throw e.Error;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    _downloadSuccess = false;
                    UpdateSubtitle = ResourceDictionaryHelper.GetResourceString("apuvmInfoDownloadFailed");
                    ContentCommand = ResourceDictionaryHelper.GetResourceString("apuvmCommandClode");
                    // Enabled even after a failure so the user can still act on the dialog,
                    // although installNewVersion then does nothing.
                    CommandEnabled = true;

                    // LOG
                    LoggerService.Log(LogModule.KERNEL, LogType.ERROR, string.Format("Error to download new version : {0}", ex.Message));
                }
                catch (Exception) { }
            }
        }

        private bool canInstallNewVersion()
        {
            // Always true, so the command is never blocked by canExecute; _downloadSuccess inside
            // installNewVersion is the real gate.
            return true;
        }

        private void installNewVersion()
        {
            try
            {
                if (_downloadSuccess)
                {
                    // Starts the downloaded file by its path. Any launch failure is logged rather
                    // than thrown, so the command never throws.
                    Process.Start(_installerLocalPath);
                } 
            }
            catch (Exception ex)
            {
                // LOG
                LoggerService.Log(LogModule.KERNEL, LogType.ERROR, string.Format("Error to launch process of new version installer (setup filepath : [{0}]) : {1}", _installerLocalPath, ex.Message));
            }
        }

        #endregion
    }
}
