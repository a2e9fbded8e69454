/*
 * Drives the webcam screen by building a WebcamLogic instance from application settings, loading
 * the saved camera profiles and turning each profile into a UcCameraProfileView whose view model
 * and motion events are wired back into this class. Commands for adding a profile, editing
 * transfer parameters, opening the temporary image folder and pausing or resuming services follow
 * one pattern: stop what runs, show a modal dialog behind the gray veil, save through the logic
 * layer, then rebuild the controls and restart the transfer service. The logic layer calls back to
 * report FTP, SMTP and LAN connection states, which become bindable state and localized text. It
 * also calls back to request still captures, which are taken on the matching control, captioned
 * and written as JPEG files. The entity list and the control collection are kept in step by
 * refreshUcProfilesObservableCollection, which has to run after the entities change so the
 * controls and motion detection reflect them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.Common;
using BusinessLogicLayer.Utils;
using BusinessLogicLayer.WebcamBLL;
using ConstantLayer.Constants;
using Home.Common;
using Home.DialogBox;
using Home.Properties;
using Home.Utils;
using Home.ViewModels.UserControlViewModels;
using Home.Views;
using Home.Views.UserControlViews;
using FontStyle = System.Drawing.FontStyle;

namespace Home.ViewModels
{
    /// <summary>
    /// View model of the webcam page: it owns the working list of profile entities and the controls
    /// built from them, and it sits between the view's commands and the logic layer that runs
    /// transfers.
    /// </summary>
    class WebcamViewModel : BaseViewModel
    {
        #region Members

        /// <summary>
        /// Created in the constructor; every load, save, start and stop of services goes through
        /// it, and its three events are handled in this class.
        /// </summary>
        private IWebcamLogic _webcamLogic;
        /// <summary>
        /// Working copy of the saved profiles. Configuration dialogs are given these entities
        /// themselves, so a cancelled edit reloads the list from the logic layer to replace them;
        /// their ids are matched against UcCameraProfileView.CameraProfileId.
        /// </summary>
        private List<CameraProfileEntity> _myCameraProfileEntities;
        /// <summary>
        /// Set to true after the controls are rebuilt and to false once stopMotionDetectionThreads
        /// has asked each control to stop; it is a flag kept by this class, not a live check of any
        /// thread.
        /// </summary>
        private bool _isMotionDetectionThreadsRun;

        /// <summary>
        /// Controls shown for the profiles, normally rebuilt wholesale from
        /// _myCameraProfileEntities; only addProfile appends a single control to it.
        /// </summary>
        private ObservableCollection<UcCameraProfileView> _ucCameraProfiles;
        /// <summary>
        /// State and localized detail text for each transfer channel, set in pairs by
        /// webcamLogic_OnConnectionStateChanged through the properties so the view is notified.
        /// </summary>
        private ConnectionState _lanConnectionState;
        private string _lanConnectionStateDetails;
        private ConnectionState _ftpConnectionState;
        private string _ftpConnectionStateDetails;
        private ConnectionState _smtpConnectionState;
        private string _smtpConnectionStateDetails;
        /// <summary>
        /// Kept in step with _myCameraProfileEntities by checkCameraProfilesListIsEmpty, which is
        /// called after each add, remove and the initial load.
        /// </summary>
        private bool _isCameraProfilesListEmpty;

        /// <summary>
        /// Each command is created on the first read of its property and the same instance is
        /// returned afterwards.
        /// </summary>
        private ICommand _addProfileCommand;
        private ICommand _setParametersGeneralCommand;
        private ICommand _setParametersFtpCommand;
        private ICommand _setParametersSmtpCommand;
        private ICommand _setParametersLanCommand;
        private ICommand _openTempImagesFolderCommand;
        private ICommand _playPauseServicesCommand;

        #endregion



        #region Events

        /// <summary>
        /// Private delegate behind the public OnDemoLimitReached event; the logic layer's own event
        /// is relayed through it.
        /// </summary>
        event EventHandler<EventArgs> _onDemoLimitReached;

        #endregion



        #region Constructeur

        /// <summary>
        /// Order matters here: the logic object must exist before its cleanup calls and flags, its
        /// handlers are attached before the profiles are loaded, and the three Initializing calls
        /// run last because they go through the same handler to give each channel a starting value
        /// and text. Any exception reaches the caller unchanged.
        /// </summary>
        public WebcamViewModel(bool isFullVersionNotActivated)
        {
            try
            {
                //Initialisation de la couche BLL
                _webcamLogic = new WebcamLogic(Settings.Default.AppDataFolderName, Settings.Default.DataFolderName, Settings.Default.TempImageFolderName, DefaultCameraTransfertParametersServiceUtils.GetDefaultCameraTransfertParameters(Settings.Default), ResourceDictionaryHelper.GetBusinessLogicStringResources());

                // Housekeeping before anything runs: the webcam log file is removed and temporary
                // images older than the configured number of days are deleted.
                _webcamLogic.DeleteWebcamLogFile();
                _webcamLogic.DeleteOldTempImages(Settings.Default.TempImagesConservationNumberOfDays);

                //Paramétrage couche BLL
                _webcamLogic.IsFullVersionNotActivated = isFullVersionNotActivated;
                _webcamLogic.BlackListInfoOfCurrentUser = UserBlackListedServiceUtils.BlackListInfoOfCurrentUser;
                _webcamLogic.OnConnectionStateChanged += webcamLogic_OnConnectionStateChanged;
                _webcamLogic.OnCaptureImageAsked += webcamLogic_OnCaptureImageAsked;
                _webcamLogic.OnDemoLimitReached += _webcamLogic_OnDemoLimitReached;

                //Récupération des profils
                _ucCameraProfiles = new ObservableCollection<UcCameraProfileView>();
                _myCameraProfileEntities = _webcamLogic.GetCameraProfiles();
                // Only sets the empty flag from the loaded list; no controls are built yet, that
                // happens in FirstLoadUsercontrolObservableCollection.
                checkCameraProfilesListIsEmpty();

                //Initialisation IHM
                webcamLogic_OnConnectionStateChanged(null, new ConnectionStateChangedEventArgs(ConnectionType.FTP, ConnectionState.Initializing));
                webcamLogic_OnConnectionStateChanged(null, new ConnectionStateChangedEventArgs(ConnectionType.SMTP, ConnectionState.Initializing));
                webcamLogic_OnConnectionStateChanged(null, new ConnectionStateChangedEventArgs(ConnectionType.LAN, ConnectionState.Initializing));
            }
            catch (Exception)
            {
                // The bare throw keeps the original stack trace, so construction fails as a whole.
                throw;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Explicit accessors store subscribers in _onDemoLimitReached, which
        /// _webcamLogic_OnDemoLimitReached invokes with a null sender when the logic layer reports
        /// the limit.
        /// </summary>
        public event EventHandler<EventArgs> OnDemoLimitReached
        {
            add { _onDemoLimitReached += value; }
            remove { _onDemoLimitReached -= value; }
        }

        /// <summary>
        /// The setter replaces the whole collection and notifies; the rest of the class mutates the
        /// existing collection instead and raises the same notification by hand.
        /// </summary>
        public ObservableCollection<UcCameraProfileView> UcCameraProfiles
        {
            get { return _ucCameraProfiles; }
            set { _ucCameraProfiles = value; OnPropertyChanged("UcCameraProfiles"); }
        }

        public ConnectionState LanConnectionState
        {
            get { return _lanConnectionState; }
            set { _lanConnectionState = value; OnPropertyChanged("LanConnectionState"); }
        }

        public string LanConnectionStateDetails
        {
            get { return _lanConnectionStateDetails; }
            set { _lanConnectionStateDetails = value; OnPropertyChanged("LanConnectionStateDetails"); }
        }

        public ConnectionState FtpConnectionState
        {
            get { return _ftpConnectionState; }
            set { _ftpConnectionState = value; OnPropertyChanged("FtpConnectionState"); }
        }

        public string FtpConnectionStateDetails
        {
            get { return _ftpConnectionStateDetails; }
            set { _ftpConnectionStateDetails = value; OnPropertyChanged("FtpConnectionStateDetails"); }
        }

        public ConnectionState SmtpConnectionState
        {
            get { return _smtpConnectionState; }
            set { _smtpConnectionState = value; OnPropertyChanged("SmtpConnectionState"); }
        }

        public string SmtpConnectionStateDetails
        {
            get { return _smtpConnectionStateDetails; }
            set { _smtpConnectionStateDetails = value; OnPropertyChanged("SmtpConnectionStateDetails"); }
        }

        /// <summary>
        /// The setter also raises ExistCameraProfileInList, which has no field of its own and is
        /// the negation of this value, so both bindings update together.
        /// </summary>
        public bool IsCameraProfilesListEmpty
        {
            get { return _isCameraProfilesListEmpty; }
            set { _isCameraProfilesListEmpty = value; OnPropertyChanged("IsCameraProfilesListEmpty"); OnPropertyChanged("ExistCameraProfileInList"); }
        }

        public bool ExistCameraProfileInList { get { return !_isCameraProfilesListEmpty; } }

        /// <summary>
        /// True when the motion detection flag is set or the logic layer reports its transfer
        /// thread running; the view re-reads it only when OnPropertyChanged is raised for it after
        /// a start or stop.
        /// </summary>
        public bool IsTriggersServicesRun
        {
            get
            {
                if (_isMotionDetectionThreadsRun || IsTransfertServiceThreadStarted)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Every can-execute predicate in this class returns true, so these commands are always
        /// enabled.
        /// </summary>
        public ICommand AddProfileCommand
        {
            get
            {
                return _addProfileCommand ?? (_addProfileCommand = new Command(() => { addProfile(); }, () => canAddProfile()));
            }
        }

        public ICommand SetParametersGeneralCommand
        {
            get
            {
                // The four parameter commands share setParameters and differ only in which tab of
                // the settings dialog opens first.
                return _setParametersGeneralCommand ?? (_setParametersGeneralCommand = new Command(() => { setParameters(WebcamParametersSettingView.TabItemType.GENERAL); }, () => canSetParameters()));
            }
        }

        public ICommand SetParametersFtpCommand
        {
            get
            {
                return _setParametersFtpCommand ?? (_setParametersFtpCommand = new Command(() => { setParameters(WebcamParametersSettingView.TabItemType.FTP); }, () => canSetParameters()));
            }
        }

        public ICommand SetParametersSmtpCommand
        {
            get
            {
                return _setParametersSmtpCommand ?? (_setParametersSmtpCommand = new Command(() => { setParameters(WebcamParametersSettingView.TabItemType.SMTP); }, () => canSetParameters()));
            }
        }

        public ICommand SetParametersLanCommand
        {
            get
            {
                return _setParametersLanCommand ?? (_setParametersLanCommand = new Command(() => { setParameters(WebcamParametersSettingView.TabItemType.LAN); }, () => canSetParameters()));
            }
        }

        public ICommand OpenTempImagesFolderCommand
        {
            get
            {
                return _openTempImagesFolderCommand ?? (_openTempImagesFolderCommand = new Command(() => { openTempImagesFolder(); }, () => canOpenTempImagesFolder()));
            }
        }

        public ICommand PlayPauseServicesCommand
        {
            get
            {
                return _playPauseServicesCommand ?? (_playPauseServicesCommand = new Command(() => { playPauseTriggerServices(); }, () => canPlayPauseTriggerServices()));
            }
        }

        /// <summary>
        /// Write-only; forwards the activation flag straight to the logic layer.
        /// </summary>
        public bool IsFullVersionNotActivated
        {
            set
            {
                _webcamLogic.IsFullVersionNotActivated = value;               
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// First build of the profile controls: when profiles exist, an optional self-timer dialog
        /// is shown before the controls are created. The transfer service is then started even when
        /// the list is empty. Any error is shown through ExceptionHandler behind the gray veil
        /// rather than propagated.
        /// </summary>
        public void FirstLoadUsercontrolObservableCollection()
        {
            try
            {
                if (_myCameraProfileEntities != null && _myCameraProfileEntities.Count > 0)
                {
                    CameraTransfertParameters transfertParameters = _webcamLogic.GetTransfertParameters();
                    // Zero or less skips the wait; with 10, a MyWaitingBox is shown modally with
                    // 10 seconds and a don't-wait label, and the controls are only created once it
                    // closes.
                    if (transfertParameters.ElapsedTimeBeforeLaunchTriggersSeconds > 0)
                    {
                        GrayVeilVisible();
                        MyWaitingBox myWaitingBox = new MyWaitingBox(ResourceDictionaryHelper.GetResourceString("wbcvmMsgSelfTimerStarting"), transfertParameters.ElapsedTimeBeforeLaunchTriggersSeconds, ResourceDictionaryHelper.GetResourceString("wbcvmCommandSelfTimerDontWait")); myWaitingBox.ShowDialog();
                        GrayVeilHidden();
                    }
                    refreshUcProfilesObservableCollection();
                }
                // Placed outside the profile check, so the transfer service starts even with no
                // profiles.
                StartTransfertServiceThread();
            }
            catch (Exception ex)
            {
                GrayVeilVisible();
                ExceptionHandler.HandleException(ex, "Impossible d'afficher la liste des profils webcam et de démarrer le service de transfert.");
                GrayVeilHidden();
            }
        }

        /// <summary>
        /// Read live from the logic layer each time, unlike the motion detection flag.
        /// </summary>
        public bool IsTransfertServiceThreadStarted { get { return _webcamLogic.IsWebcamThreadServiceRunning; } }

        /// <summary>
        /// Wraps any failure in an outer exception carrying the message shown to the user; the log
        /// line is written only when the start call returns normally.
        /// </summary>
        void StartTransfertServiceThread()
        {
            try
            {
                _webcamLogic.StartWebcamServices();
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Webcam transfert service started.");
            }
            catch (Exception exception)
            {
                throw new Exception("Impossible de démarrer le service de transfert webcam.", exception);
            }
        }

        /// <summary>
        /// Same wrapping as the start method; callers decide whether to call it by checking
        /// IsTransfertServiceThreadStarted first.
        /// </summary>
        public void StopTransfertServiceThread()
        {
            try
            {
                _webcamLogic.StopWebcamServices();
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Webcam transfert service stopped.");
            }
            catch (Exception exception)
            {
                throw new Exception("Impossible d'arréter le service de transfert webcam.", exception);
            }
        }

        /// <summary>
        /// Stops motion detection only; the transfer service keeps running.
        /// </summary>
        public void StopAllMotionDetectionThreads() { stopMotionDetectionThreads(); }

        #endregion

        #region Command Methods

        #region SetParameters

        /// <summary>
        /// Stops all threads, shows the settings dialog on the requested tab and, on OK, trims and
        /// saves the same parameters object that was handed to the dialog view model. The finally
        /// block restarts the transfer service if stopped and rebuilds the controls, so services
        /// resume after OK, cancel, a missing configuration or an error.
        /// </summary>
        private void setParameters(WebcamParametersSettingView.TabItemType initialTabItemSelected)
        {
            try
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Set webcam parameters asked.");
                stopAllThreadsServices();
                GrayVeilVisible();
                CameraTransfertParameters cameraTransfertParameters = _webcamLogic.GetTransfertParameters();
                if (cameraTransfertParameters != null)
                {
                    WebcamParametersSettingViewModel vm = new WebcamParametersSettingViewModel(cameraTransfertParameters);
                    WebcamParametersSettingView view = new WebcamParametersSettingView(initialTabItemSelected) { DataContext = vm };
                    if (view.ShowDialog() == MessageBoxResult.OK)
                    {
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Webcam Parameters Setting validated.");
                        // Each text field is normalized the same way: null or empty becomes null,
                        // anything else is trimmed, so " abc " becomes "abc". A value of only
                        // spaces is not empty, so it becomes an empty string rather than null.
                        cameraTransfertParameters.FtpServerName = !string.IsNullOrEmpty(cameraTransfertParameters.FtpServerName) ? cameraTransfertParameters.FtpServerName.Trim() : null;
                        cameraTransfertParameters.FtpUsername = !string.IsNullOrEmpty(cameraTransfertParameters.FtpUsername) ? cameraTransfertParameters.FtpUsername.Trim() : null;
                        cameraTransfertParameters.FtpPasswordEncrypted = !string.IsNullOrEmpty(cameraTransfertParameters.FtpPasswordEncrypted) ? cameraTransfertParameters.FtpPasswordEncrypted.Trim() : null;
                        cameraTransfertParameters.FtpDirectory = !string.IsNullOrEmpty(cameraTransfertParameters.FtpDirectory) ? cameraTransfertParameters.FtpDirectory.Trim() : null;
                        cameraTransfertParameters.SmtpEmailAddressTo = !string.IsNullOrEmpty(cameraTransfertParameters.SmtpEmailAddressTo) ? cameraTransfertParameters.SmtpEmailAddressTo.Trim() : null;
                        cameraTransfertParameters.SmtpEmailAddressFrom = !string.IsNullOrEmpty(cameraTransfertParameters.SmtpEmailAddressFrom) ? cameraTransfertParameters.SmtpEmailAddressFrom.Trim() : null;
                        cameraTransfertParameters.SmtpServerName = !string.IsNullOrEmpty(cameraTransfertParameters.SmtpServerName) ? cameraTransfertParameters.SmtpServerName.Trim() : null;
                        cameraTransfertParameters.SmtpUsername = !string.IsNullOrEmpty(cameraTransfertParameters.SmtpUsername) ? cameraTransfertParameters.SmtpUsername.Trim() : null;
                        cameraTransfertParameters.SmtpPasswordEncrypted = !string.IsNullOrEmpty(cameraTransfertParameters.SmtpPasswordEncrypted) ? cameraTransfertParameters.SmtpPasswordEncrypted.Trim() : null;
                        _webcamLogic.SaveTransfertParameters(cameraTransfertParameters);
                        // Composite format with eleven placeholders, {0} to {10}, filled in order
                        // by the eleven arguments of the string.Format below; adding a field means
                        // updating both. The password fields are not among them.
                        StringBuilder logMessage = new StringBuilder("Webcam Parameters Setting saved :");
                        logMessage.Append("Max rolling image number = {0} - ");
                        logMessage.Append("FTP Servername = {1} - ");
                        logMessage.Append("FTP Username = {2} - ");
                        logMessage.Append("FTP Directory = {3} - ");
                        logMessage.Append("SMTP EmailTo = {4} - ");
                        logMessage.Append("SMTP Use peronnal parameters = {5} - ");
                        logMessage.Append("SMTP EmailFrom = {6} - ");
                        logMessage.Append("SMTP Servername = {7} - ");
                        logMessage.Append("SMTP Username = {8} -");
                        logMessage.Append("SMTP Port = {9} - ");
                        logMessage.Append("SMTP EnableSSL = {10}");
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, string.Format(logMessage.ToString(), cameraTransfertParameters.MaxRollingNumber.ToString(), cameraTransfertParameters.FtpServerName, cameraTransfertParameters.FtpUsername, cameraTransfertParameters.FtpDirectory, cameraTransfertParameters.SmtpEmailAddressTo, cameraTransfertParameters.SmtpUsePersonnalServer.ToString(), cameraTransfertParameters.SmtpEmailAddressFrom, cameraTransfertParameters.SmtpServerName, cameraTransfertParameters.SmtpUsername, cameraTransfertParameters.SmtpPort.ToString(), cameraTransfertParameters.SmtpEnableSSL.ToString()));
                    }
                    else
                    {
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Webcam Parameters Setting canceled.");
                    }
                }
                else
                {
                    // Reached when the logic layer returns no parameters; the finally block still
                    // restarts services and rebuilds the controls.
                    MyMessageBox myMessageBox = new MyMessageBox("Impossible de retrouver le paramétrage du module Webcam.", "Paramétrage du module Webcam", MessageBoxButton.OK, MessageBoxImage.Exclamation); myMessageBox.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // The veil is shown for the error handler here and hidden at the end of the
                // finally block.
                GrayVeilVisible();
                ExceptionHandler.HandleException(ex, "Erreur de paramétrage du module webcam.");
            }
            finally 
            {
                try
                {
                    // Guarded so a running service is not started twice; the controls are then
                    // recreated, which sets the motion detection flag again, and the view is told
                    // to re-read IsTriggersServicesRun.
                    if (!IsTransfertServiceThreadStarted)
                    {
                        StartTransfertServiceThread();
                    }
                    refreshUcProfilesObservableCollection();
                    OnPropertyChanged("IsTriggersServicesRun");
                    GrayVeilHidden();
                }
                catch (Exception ex)
                {
                    GrayVeilVisible();
                    ExceptionHandler.HandleException(ex, "Erreur de paramétrage du module webcam. Impossible de redémarrer le service de transfert webcam et de recharger la liste des profils .");
                    GrayVeilHidden();
                }
            }
        }

        private bool canSetParameters() { return true; }

        /// <summary>
        /// Opens the temporary images directory path reported by the logic layer through
        /// Process.Start.
        /// </summary>
        private void openTempImagesFolder() { Process.Start(_webcamLogic.TempImagesDirectoryPath); }

        private bool canOpenTempImagesFolder() { return true; }

        #endregion

        #region Add profile.
        /// <summary>
        /// Warns when FTP or SMTP parameters are unset without stopping the flow, then asks the
        /// logic layer for a new profile built from the default name and the existing names. The
        /// profile is shown in the configuration dialog, and only on OK is it given an id,
        /// appended, saved and turned into a control. Unlike the configure handler, it does not
        /// check LAN and leaves running services alone.
        /// </summary>
        private void addProfile()
        {
            try
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Add webcam profile asked.");
                GrayVeilVisible();
                bool areTransfertParametersSetted = true;
                // The message starts with a common header and gets one part per missing channel;
                // it is shown only if at least one part was added.
                StringBuilder message = new StringBuilder(ResourceDictionaryHelper.GetResourceString("wbcvmMsgAppNotConfigured1"));
                if (!_webcamLogic.IsFtpTransfertParametersSetted)
                {
                    areTransfertParametersSetted = false;
                    message.Append(ResourceDictionaryHelper.GetResourceString("wbcvmMsgAppNotConfigured2"));
                }
                if (!_webcamLogic.IsSmtpTransfertParametersSetted)
                {
                    areTransfertParametersSetted = false;
                    message.Append(ResourceDictionaryHelper.GetResourceString("wbcvmMsgAppNotConfigured3"));
                }

                if (!areTransfertParametersSetted)
                {
                    MyMessageBox myMessageBox = new MyMessageBox(message.ToString(), ResourceDictionaryHelper.GetResourceString("wbcvmMsgAppNotConfiguredTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    myMessageBox.ShowDialog();
                }

                // The existing names are passed both to profile creation and to the dialog view
                // model.
                List<string> names = (from profile in _myCameraProfileEntities select profile.Name).ToList();
                CameraProfileEntity newCameraProfileEntity = _webcamLogic.CreateNewCameraProfile(ResourceDictionaryHelper.GetResourceString("cpcvmDefaultProfileName"), names);
                // A null result is treated as the maximum profile count being reached, as the
                // message in the else branch says.
                if (newCameraProfileEntity != null)
                {
                    List<CameraDeviceEntity> devices = _webcamLogic.GetCameraDevicesConnected();
                    List<CameraResolution> cameraResolutions = _webcamLogic.CameraResolutionsAvailable;
                    List<TransfertTriggerMode> transfertTriggerModes = _webcamLogic.TransfertTriggerModesAvailable;

                    // Defaults are the first entry of each list; FirstOrDefault gives null for an
                    // empty list, so a new profile can start with no device.
                    newCameraProfileEntity.Device = _webcamLogic.GetCameraDevicesConnected().FirstOrDefault();
                    newCameraProfileEntity.Parameters.Resolution = cameraResolutions.FirstOrDefault();
                    newCameraProfileEntity.Parameters.TriggerMode = transfertTriggerModes.FirstOrDefault();

                    CameraProfileConfigViewModel vm = new CameraProfileConfigViewModel(newCameraProfileEntity, names, devices, cameraResolutions, transfertTriggerModes);
                    CameraProfileConfigView view = new CameraProfileConfigView();
                    view.DataContext = vm;
                    if (view.ShowDialog() == MessageBoxResult.OK)
                    {
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "New webcam profile validated.");
                        if (_myCameraProfileEntities.Count > 0)
                        {
                            // One more than the current maximum, not the count: with ids 1, 2 and
                            // 5 the new id is 6, so a new id never equals an existing one after
                            // deletions; an empty list starts at 1.
                            newCameraProfileEntity.Id = (from p in _myCameraProfileEntities select p.Id).Max() + 1;
                        }
                        else
                        {
                            newCameraProfileEntity.Id = 1;
                        }
                        _myCameraProfileEntities.Add(newCameraProfileEntity);
                        checkCameraProfilesListIsEmpty();
                        // The whole list is saved, not just the new entry.
                        _webcamLogic.SaveCameraProfiles(_myCameraProfileEntities);
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "New webcam profile added and saved.");
                        // Only the new control is appended, so the existing controls are not
                        // rebuilt and their motion detection is not stopped.
                        UcCameraProfileView genereUsercontrol = generateUserControlProfileFromProfileEntity(newCameraProfileEntity);
                        _ucCameraProfiles.Add(genereUsercontrol);
                        OnPropertyChanged("UcCameraProfiles");

                        //Reinitialize the camera process triggers methods choice if it is necessary. For example if user has added a profile with motion detection and there
                        //were none before, all triggers methods cameras will now available.
                        _webcamLogic.AlertCameraProfilesChanged();
                    }
                    else
                    {
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "New webcam profile canceled.");
                    }
                }
                else
                {
                    MyMessageBox myMessageBox = new MyMessageBox(ResourceDictionaryHelper.GetResourceString("wbcvmMsgErrorMaxProfileNumberReached"), ResourceDictionaryHelper.GetResourceString("wbcvmMsgErrorMaxProfileNumberReachedTitle"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    myMessageBox.ShowDialog();
                }
                GrayVeilHidden();
            }
            catch (Exception ex)
            {
                GrayVeilVisible();
                ExceptionHandler.HandleException(ex, "Erreur de création d'un profil webcam.");
                GrayVeilHidden();
            }
        }

        private bool canAddProfile() { return true; }

        #endregion

        #region TriggerServices

        /// <summary>
        /// Toggle: if motion detection or the transfer service is considered running, everything is
        /// stopped. Otherwise the optional self-timer wait and control rebuild run as in
        /// FirstLoadUsercontrolObservableCollection, and the transfer service starts if needed.
        /// IsTriggersServicesRun is refreshed in both cases.
        /// </summary>
        private void playPauseTriggerServices()
        {
            try
            {
                // Same test as IsTriggersServicesRun, so when only one of the two parts runs, the
                // command pauses rather than restarts.
                if (_isMotionDetectionThreadsRun || IsTransfertServiceThreadStarted)
                {
                    LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Pause on webcam triggers services.");
                    stopAllThreadsServices();
                }
                else
                {
                    LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Restart webcam triggers services.");
                    if (_myCameraProfileEntities != null && _myCameraProfileEntities.Count > 0)
                    {
                        CameraTransfertParameters transfertParameters = _webcamLogic.GetTransfertParameters();
                        if (transfertParameters.ElapsedTimeBeforeLaunchTriggersSeconds > 0)
                        {
                            GrayVeilVisible();
                            MyWaitingBox myWaitingBox = new MyWaitingBox(ResourceDictionaryHelper.GetResourceString("wbcvmMsgSelfTimerStarting"), transfertParameters.ElapsedTimeBeforeLaunchTriggersSeconds, ResourceDictionaryHelper.GetResourceString("wbcvmCommandSelfTimerDontWait")); myWaitingBox.ShowDialog();
                            GrayVeilHidden();
                        }
                        // Rebuilding the controls is what resumes motion detection, since stopping
                        // only asked the old controls to stop.
                        refreshUcProfilesObservableCollection();
                    }
                    if (!IsTransfertServiceThreadStarted)
                    {
                        StartTransfertServiceThread();
                    }
                }
                OnPropertyChanged("IsTriggersServicesRun");
            }
            catch (Exception ex)
            {
                GrayVeilVisible();
                ExceptionHandler.HandleException(ex, "Erreur de création d'un profil webcam.");
                GrayVeilHidden();
            }
        }

        private bool canPlayPauseTriggerServices() { return true; }

        #endregion
        #endregion

        #region Events handler

        /// <summary>
        /// Looks up the profile by id, stops every service, warns about unset FTP, SMTP or LAN
        /// parameters and shows the configuration dialog on that entity. On OK the whole list is
        /// saved; on cancel it is reloaded from the logic layer, replacing every entity so changes
        /// made through the dialog are not kept. In every branch the controls are rebuilt and the
        /// transfer service restarted if stopped.
        /// </summary>
        private void ucProfileViewModel_OnConfigureProfileAsked(object sender, ConfigureCamProfileAskedEventArgs e)
        {
            try
            {
                // Matched by id in the working list; null when no entity has that id, which the
                // final else handles.
                CameraProfileEntity cameraProfile = _myCameraProfileEntities.Where(p => p.Id == e.ProfileToConfig.Id).FirstOrDefault();

                // The veil stays up across the dialog and is hidden at the end, or around the
                // error handler on failure.
                GrayVeilVisible();
                stopAllThreadsServices();
                if (cameraProfile != null)
                {
                    bool areTransfertParametersSetted = true;
                    StringBuilder message = new StringBuilder(ResourceDictionaryHelper.GetResourceString("wbcvmMsgAppNotConfigured1"));
                    if (!_webcamLogic.IsFtpTransfertParametersSetted)
                    {
                        areTransfertParametersSetted = false;
                        message.Append(ResourceDictionaryHelper.GetResourceString("wbcvmMsgAppNotConfigured2"));
                    }
                    if (!_webcamLogic.IsSmtpTransfertParametersSetted)
                    {
                        areTransfertParametersSetted = false;
                        message.Append(ResourceDictionaryHelper.GetResourceString("wbcvmMsgAppNotConfigured3"));
                    }
                    if (!_webcamLogic.IsLanTransfertParametersSetted)
                    {
                        areTransfertParametersSetted = false;
                        message.Append(ResourceDictionaryHelper.GetResourceString("wbcvmMsgAppNotConfigured4"));
                    }

                    if (!areTransfertParametersSetted)
                    {
                        MyMessageBox myMessageBox = new MyMessageBox(message.ToString(), ResourceDictionaryHelper.GetResourceString("wbcvmMsgAppNotConfiguredTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        myMessageBox.ShowDialog();
                    }

                    // The profile's own name is left out, so the list holds only the other
                    // profiles' names.
                    List<string> names = (from profile in _myCameraProfileEntities where profile.Id != e.ProfileToConfig.Id select profile.Name).ToList();
                    CameraProfileConfigViewModel vm = new CameraProfileConfigViewModel(cameraProfile, names, _webcamLogic.GetCameraDevicesConnected(), _webcamLogic.CameraResolutionsAvailable, _webcamLogic.TransfertTriggerModesAvailable);
                    CameraProfileConfigView view = new CameraProfileConfigView() { DataContext = vm };
                    if (view.ShowDialog() == MessageBoxResult.OK)
                    {
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Configuration webcam profile changes validated.");
                        _webcamLogic.SaveCameraProfiles(_myCameraProfileEntities);
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Webcam profile configured and saved.");
                        refreshUcProfilesObservableCollection();
                        if (!IsTransfertServiceThreadStarted)
                        {
                            StartTransfertServiceThread();
                        }
                        // The logic layer is alerted only after a saved change; the cancel branch
                        // reloads without alerting.
                        _webcamLogic.AlertCameraProfilesChanged();
                    }
                    else
                    {
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Configuration webcam profile changes canceled.");
                        _myCameraProfileEntities = _webcamLogic.GetCameraProfiles();
                        refreshUcProfilesObservableCollection();
                        if (!IsTransfertServiceThreadStarted)
                        {
                            StartTransfertServiceThread();
                        }
                    }
                }
                else
                {
                    LoggerService.Log(LogModule.WEBCAM, LogType.ERROR, "Webcam profile not found for configuration.");
                    MyMessageBox myMessageBox = new MyMessageBox("Erreur : le profil n'a pas été retrouvé.", "Congiguration du profil", MessageBoxButton.OK, MessageBoxImage.Error); myMessageBox.ShowDialog();
                    // Reloads the saved list and rebuilds the controls so they match it again.
                    _myCameraProfileEntities = _webcamLogic.GetCameraProfiles();
                    refreshUcProfilesObservableCollection();
                    if (!IsTransfertServiceThreadStarted)
                    {
                        StartTransfertServiceThread();
                    }
                    _webcamLogic.AlertCameraProfilesChanged();
                }
                OnPropertyChanged("IsTriggersServicesRun");
                GrayVeilHidden();
            }
            catch (Exception ex)
            {
                GrayVeilVisible();
                ExceptionHandler.HandleException(ex, "Erreur de configuration d'un profil webcam.");
                GrayVeilHidden();
            }
        }

        /// <summary>
        /// Removes the entity by id, updates the empty flag and saves, then rebuilds every control.
        /// A missing id skips the removal but still rebuilds and alerts the logic layer. The
        /// transfer service is not stopped here; the rebuild stops motion detection on the old
        /// controls first.
        /// </summary>
        void ucProfileViewModel_OnDeleteProfileAsked(object sender, DeleteCamProfileAskedEventArgs e)
        {
            try
            {
                CameraProfileEntity cameraProfile = _myCameraProfileEntities.Where(p => p.Id == e.ProfileToDelete.Id).FirstOrDefault();
                if (cameraProfile != null)
                {
                    _myCameraProfileEntities.Remove(cameraProfile);
                    checkCameraProfilesListIsEmpty();
                    _webcamLogic.SaveCameraProfiles(_myCameraProfileEntities);
                    LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Webcam profile deleted.");
                }
                refreshUcProfilesObservableCollection();

                //Reinitialize the camera process triggers methods choice if it is necessary. For example if user has deleted a profile with
                //with the last motion detection profile, map must be refresh.
                _webcamLogic.AlertCameraProfilesChanged();

                OnPropertyChanged("IsTriggersServicesRun");
            }
            catch (Exception ex)
            {
                GrayVeilVisible();
                ExceptionHandler.HandleException(ex, "Erreur de suppression d'un profil webcam.");
                GrayVeilHidden();
            }
        }

        /// <summary>
        /// Raised by a control's motion detection: the frame is captioned in place with name, time
        /// and the motion warning, then passed to the logic layer with that same timestamp. Errors
        /// are logged and rethrown to the control that raised the event.
        /// </summary>
        void ucProfileView_OnMotionDetected(object sender, MotionDetectedEventArgs e)
        {
            try
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, string.Format("Alert motion detected on webcam profile {0}. Prepare image processing ...", e.CameraProfileIdConcerned));
                // Taken once so the caption and the alert carry the same time.
                DateTime motionDatetime = DateTime.Now;
                drawInformationsOnImage(e.CapturedImage, e.CameraProfileName, motionDatetime, true);
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "... Prepare image done. Treat alert processing ...");
                _webcamLogic.AlertMotionDetected(e.CameraProfileIdConcerned, e.CapturedImage, motionDatetime);
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "... Alert treated.");
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.ERROR, string.Format("Alert motion detected error : {0}", ex.Message));
                throw ex;
            }
        }

        /// <summary>
        /// Maps a channel's state to its State property and a localized detail string. Ko, and for
        /// LAN also DirectoryNotExists, append the failed attempt count: the Ko text, a space, 3, a
        /// space and the attempts suffix. Any state not listed for the channel, including
        /// Initializing, gets that channel's unknown text.
        /// </summary>
        void webcamLogic_OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            try
            {
                switch (e.ConnectionType)
                {
                    case ConnectionType.LAN:
                        LanConnectionState = e.ConnectionState;
                        if (e.ConnectionState == ConnectionState.Ok)
                        {
                            LanConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateLanOk");
                        }
                        else if (e.ConnectionState == ConnectionState.Ko)
                        {
                            LanConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateLanKo") + " " + e.NumberFailedAttempts.ToString() + " " + ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateAttemptFailedNumber");
                        }
                        else if (e.ConnectionState == ConnectionState.TempSuspended)
                        {
                            LanConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateLanTempSuspended");
                        }
                        else if (e.ConnectionState == ConnectionState.Suspended)
                        {
                            LanConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateLanSuspended");
                        }
                        else if (e.ConnectionState == ConnectionState.BlockedByFullVersionLimitation)
                        {
                            LanConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateLanBlockedDemo");
                        }
                        else if (e.ConnectionState == ConnectionState.DirectoryNotExists)
                        {
                            LanConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateLanDirNoExists") + " " + e.NumberFailedAttempts.ToString() + " " + ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateAttemptFailedNumber");
                        }
                        else
                        {
                            LanConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateLanUnknow");
                        }
                        break;

                    // FTP has no DirectoryNotExists branch, so that state shows the FTP unknown
                    // text; SMTP below is handled the same way.
                    case ConnectionType.FTP:
                        FtpConnectionState = e.ConnectionState;
                        if (e.ConnectionState == ConnectionState.Ok)
                        {
                            FtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateFtpOk");
                        }
                        else if (e.ConnectionState == ConnectionState.Ko)
                        {
                            FtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateFtpKo") + " " + e.NumberFailedAttempts.ToString() + " " + ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateAttemptFailedNumber");
                        }
                        else if (e.ConnectionState == ConnectionState.TempSuspended)
                        {
                            FtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateFtpTempSuspended");
                        }
                        else if (e.ConnectionState == ConnectionState.Suspended)
                        {
                            FtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateFtpSuspended");
                        }
                        else if (e.ConnectionState == ConnectionState.BlockedByFullVersionLimitation)
                        {
                            FtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateFtpBlockedDemo");
                        }
                        else
                        {
                            FtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateFtpUnknow");
                        }
                        break;

                    case ConnectionType.SMTP:
                        SmtpConnectionState = e.ConnectionState;
                        if (e.ConnectionState == ConnectionState.Ok)
                        {
                            SmtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateEmailOk");
                        }
                        else if (e.ConnectionState == ConnectionState.Ko)
                        {
                            SmtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateEmailKo") + " " + e.NumberFailedAttempts.ToString() + " " + ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateAttemptFailedNumber");
                        }
                        else if (e.ConnectionState == ConnectionState.TempSuspended)
                        {
                            SmtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateEmailTempSuspended");
                        }
                        else if (e.ConnectionState == ConnectionState.Suspended)
                        {
                            SmtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateEmailSuspended");
                        }
                        else if (e.ConnectionState == ConnectionState.BlockedByFullVersionLimitation)
                        {
                            SmtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateEmailBlockedDemo");
                        }
                        else
                        {
                            SmtpConnectionStateDetails = ResourceDictionaryHelper.GetResourceString("wbcvConnectionStateEmailUnknow");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("Update connection state error : {0}", ex.Message));
                throw ex;
            }
        }

        /// <summary>
        /// Asked by the logic layer for a still: the control with the matching profile id captures
        /// to a .home file beside the target path, and this method polls every 10 ms until
        /// CaptureCompleted. That file is then loaded, captioned without the motion warning, saved
        /// as JPEG at the requested path, and the result is reported back through e.IsCaptureDone.
        /// If no control has the id, e.IsCaptureDone is not set.
        /// </summary>
        void webcamLogic_OnCaptureImageAsked(object sender, CaptureImageAskedEventArgs e)
        {
            LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, string.Format("Image capture asked by 'Webcam thread service' on profile {0} with filepath : {1}.", e.CameraProfileIdConcerned.ToString(), e.CaptureFilePath));
            foreach (UcCameraProfileView uc in _ucCameraProfiles)
            {
                if (uc.CameraProfileId == e.CameraProfileIdConcerned)
                {
                    // Replaces the last four characters with .home, so "img_01.jpg" becomes
                    // "img_01.home"; the path needs at least four characters.
                    string captureHomeFilePath = string.Format("{0}{1}", e.CaptureFilePath.Substring(0, e.CaptureFilePath.Length - 4), ".home");
                    uc.CaptureImage(captureHomeFilePath, e.CaptureImageHeight, e.CaptureImageWidth);
                    // Blocks the calling thread; the loop ends only when the control sets
                    // CaptureCompleted.
                    while (!uc.CaptureCompleted)
                    {
                        Thread.Sleep(10);
                    }

                    // Stays false unless the JPEG save succeeds, so a failed capture or a failed
                    // save both report false.
                    bool isCaptureDone = false;
                    if (!uc.IsCaptureDone)
                    {                       
                        if (uc.InnerException != null)
                        {
                            LoggerService.Log(LogModule.WEBCAM, LogType.ERROR, string.Format("{0} {1} - {2}", "Capture error in : ", e.CaptureFilePath, uc.InnerException.Message));
                        }
                    }

                    if (uc.IsCaptureDone)
                    {
                        // A Bitmap built from a file keeps that file open until Dispose, which is
                        // why the cleanup below runs after disposal and skips locked files.
                        Bitmap myCapturedBitmap = new Bitmap(captureHomeFilePath);
                        drawInformationsOnImage(myCapturedBitmap, e.CameraProfilename, e.CaptureDatetime, false);
                        // Quality 90 on the JPEG 0 to 100 scale.
                        isCaptureDone = saveJpeg(e.CaptureFilePath, myCapturedBitmap, 90);
                        myCapturedBitmap.Dispose();

                        // Parfois les fichiers temporaires *.home ne sont pas supprimés. On les supprime donc immédiatement pour éviter que cela s'accumule.
                        string directoryPath = Directory.GetParent(captureHomeFilePath).FullName;
                        // Sweeps the whole folder, including .home files left by other profiles;
                        // any file still locked is left for a later capture.
                        string[] files = Directory.GetFiles(directoryPath, "*.home");
                        foreach (string file in files)
                        {
                            if (!FileService.isFileLocked(file))
                            {
                                File.Delete(file);
                            }
                        }
                        LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, string.Format("{0} {1}", "Capture done and saved in : ", e.CaptureFilePath));
                    }
                    e.IsCaptureDone = isCaptureDone;

                    break;
                }
            }
        }

        /// <summary>
        /// Relays the logic layer's notice to subscribers of OnDemoLimitReached with a null sender
        /// and empty args; nothing is raised when there are none.
        /// </summary>
        private void _webcamLogic_OnDemoLimitReached(object sender, EventArgs e)
        {
            try
            {
                if(_onDemoLimitReached != null)
                {
                    _onDemoLimitReached(null, new EventArgs());
                }               
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("Demo limit reached event error : {0}", ex.Message));
                throw ex;
            }
        }



        #endregion

        #region Methods

        /// <summary>
        /// Stops motion detection on the current controls, clears the collection and creates one
        /// control per entity in list order, then marks motion detection as running. It creates WPF
        /// controls and changes a bound collection, so it has to run on the UI thread.
        /// </summary>
        private void refreshUcProfilesObservableCollection()
        {
            stopMotionDetectionThreads();
            _ucCameraProfiles.Clear();
            foreach (CameraProfileEntity profile in _myCameraProfileEntities)
            {
                UcCameraProfileView uc = generateUserControlProfileFromProfileEntity(profile);
                _ucCameraProfiles.Add(uc);
                // Raised once per added profile, so three profiles give three notifications and an
                // empty list gives none.
                OnPropertyChanged("UcCameraProfiles");
            }
            _isMotionDetectionThreadsRun = true;
            LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Webcam profiles list Refreshed.");
        }

        /// <summary>
        /// Resolves the profile's stored device to a connected one, first by path and then by name,
        /// and copies that device's WPFMediaKitDsDevice onto the profile. It then wires a new
        /// UcCameraProfileViewModel to this class and builds the control from the trigger mode,
        /// sound options and resolution. A null profile throws; a missing or unmatched device is
        /// only logged and the control is still built.
        /// </summary>
        private UcCameraProfileView generateUserControlProfileFromProfileEntity(CameraProfileEntity profile)
        {            
            if (profile != null)
            {
                if (profile.Device != null)
                {
                    List<CameraDeviceEntity> devices = _webcamLogic.GetCameraDevicesConnected();
                    if (devices != null && devices.Count > 0)
                    {
                        // Path is tried first; a null or whitespace path skips straight to the
                        // name match.
                        if (profile.Device.Path != null && profile.Device.Path.Trim() != string.Empty)
                        {
                            if (devices.Exists(d => d.Path == profile.Device.Path))
                            {
                                profile.Device.WPFMediaKitDsDevice = devices.Where(d => d.Path == profile.Device.Path).First().WPFMediaKitDsDevice;
                            }
                        }
                        // Name is tried only when no DsDevice is set after the path step; a
                        // DsDevice already on the profile is kept as it is.
                        if (profile.Device.WPFMediaKitDsDevice == null && profile.Device.Name != null)
                        {
                            if (devices.Exists(d => d.Name == profile.Device.Name))
                            {
                                profile.Device.WPFMediaKitDsDevice = devices.Where(d => d.Name == profile.Device.Name).First().WPFMediaKitDsDevice;
                            }
                        }
                    }
                    else
                    {
                        LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, "No device connnected (generateUserControlProfileFromProfileEntity)");
                    }
                    // Logged only; the control is still created.
                    if (profile.Device.WPFMediaKitDsDevice == null && string.IsNullOrEmpty(profile.Device.Name))
                    {
                        LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("CameraProfileEntity Device/DsDevice and Device/Name are null in webcam profile (id profile={0}).", profile.Id.ToString()));
                    }
                }
                else
                {
                    LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("Webcam profile device (id profile={0}) is null.", profile.Id.ToString()));
                }
                
                UcCameraProfileViewModel vm = new UcCameraProfileViewModel(profile);
                vm.OnDeleteProfileAsked += ucProfileViewModel_OnDeleteProfileAsked;
                vm.OnConfigProfileAsked += ucProfileViewModel_OnConfigureProfileAsked;
                vm.GrayVeilVisibleAsked += mainViewModelGrayVeilVisible;
                vm.GrayVeilHiddenAsked += mainViewModelGrayVeilHidden;

                UcCameraProfileInitializingParam param = new UcCameraProfileInitializingParam();
                // Motion detection is on only when the trigger mode id equals
                // WebcamLogic.MotionDetectionTriggerModeId; otherwise the sensitivity passed is 0.
                param.MotionDetectionActived = profile.Parameters.TriggerMode.Id == WebcamLogic.MotionDetectionTriggerModeId;
                param.MotionDetectionSensitivityLevel = param.MotionDetectionActived ? profile.Parameters.MotionDetectionSensitivity : 0;
                param.CaptureSoundActived = !profile.Parameters.IsSoundless;
                param.SirenSoundActived = profile.Parameters.WithSirenAlarm;

                // Default capture size 320x240, kept when Resolution is null or its id is not
                // listed below.
                int captureImageHeight = 240;
                int captureImageWidth = 320;

                if (profile.Parameters.Resolution != null)
                {
                    // Only the aspect ratio goes into the control's initializing parameters; any
                    // other type leaves param.ResolutionType at its default.
                    switch (profile.Parameters.Resolution.Type)
                    {
                        case ResolutionType.r4_3:
                            param.ResolutionType = UcCameraProfileInitializingParam.UcResolutionType.r4_3;
                            break;

                        case ResolutionType.r16_9:
                            param.ResolutionType = UcCameraProfileInitializingParam.UcResolutionType.r16_9;
                            break;

                        default:
                            break;
                    }

                    // Id to capture size: 2 gives 640x480, 3 gives 640x360, 4 gives 960x720 and 5
                    // gives 1280x720; any other id keeps 320x240.
                    switch (profile.Parameters.Resolution.Id)
                    {
                        case 2:
                            captureImageHeight = 480;
                            captureImageWidth = 640;
                            break;

                        case 3:
                            captureImageHeight = 360;
                            captureImageWidth = 640;
                            break;

                        case 4:
                            captureImageHeight = 720;
                            captureImageWidth = 960;
                            break;

                        case 5:
                            captureImageHeight = 720;
                            captureImageWidth = 1280;
                            break;

                        default:
                            break;
                    }
                }

                UcCameraProfileView uc = new UcCameraProfileView(param);
                uc.CameraProfileId = profile.Id;
                uc.CameraProfileName = profile.Name;
                uc.MotionCaptureHeight = captureImageHeight;
                uc.MotionCaptureWidth = captureImageWidth;
                // Motion events from every control go to one handler, which tells them apart by
                // the profile id in the event args.
                uc.OnMotionDetected += ucProfileView_OnMotionDetected;
                uc.DataContext = vm;
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, string.Format("Webcam profile (id={0}) generated, and motion detection service started if desired.", profile.Id.ToString()));

                return uc;
            }
            else
            {
                throw new Exception("Erreur de chargement du profil de caméra. CameraProfileEntity profile = null (generateUserControlProfileFromProfileEntity)");
            }
        }

        /// <summary>
        /// Motion detection is always stopped; the transfer service only when the logic layer
        /// reports it running.
        /// </summary>
        void stopAllThreadsServices()
        {
            stopMotionDetectionThreads();
            if (IsTransfertServiceThreadStarted)
            {
                StopTransfertServiceThread();
            }
        }

        /// <summary>
        /// Asks each control to stop while iterating a copy of the collection, then clears the
        /// flag; any failure is wrapped with a user-facing message.
        /// </summary>
        void stopMotionDetectionThreads()
        {
            try
            {
                if (_ucCameraProfiles != null & _ucCameraProfiles.Count > 0)
                {
                    _ucCameraProfiles.ToList().ForEach(uc => uc.StopMotionDetection());
                }
                _isMotionDetectionThreadsRun = false;
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, "Motion detection services stopped.");
            }
            catch (Exception exception)
            {
                throw new Exception("Impossible d'arréter les services de detection de mouvement.", exception);
            }
        }

        /// <summary>
        /// Goes through the property so IsCameraProfilesListEmpty and ExistCameraProfileInList both
        /// raise notifications.
        /// </summary>
        void checkCameraProfilesListIsEmpty()
        {
            if (_myCameraProfileEntities.Count > 0)
            {
                IsCameraProfilesListEmpty = false;
            }
            else
            {
                IsCameraProfilesListEmpty = true;
            }
        }

        /// <summary>
        /// Forwards a profile control's veil requests to this view model's own veil methods.
        /// </summary>
        void mainViewModelGrayVeilVisible(object baseViewModel, MyEventArgs e) { GrayVeilVisible(); }

        void mainViewModelGrayVeilHidden(object baseViewModel, MyEventArgs e) { GrayVeilHidden(); }


        #region Utils

        //Draw informations on a bitmap
        bool drawInformationsOnImage(Bitmap myBitmap, string profileNameOnImage, DateTime dateTimeOnImage, bool isAlertMotionDetection)
        {
            // Draws on the given bitmap in place: a black box at the top left holds the white
            // caption "name - long date - long time", and for motion alerts a light gray box at
            // the bottom left holds the red localized warning. Any error is logged and returns
            // false, possibly leaving the image partly drawn; the callers in this class ignore the
            // result.
            try
            {
                Graphics graphicsObj = Graphics.FromImage(myBitmap);

                //Captured datetime and profile name
                string caption = string.Format("{0} - {1} - {2}", profileNameOnImage, dateTimeOnImage.ToLongDateString(), dateTimeOnImage.ToLongTimeString());

                int x = 0;
                int y = 0;
                Font myFont = null;
                // Box sizes are estimated from the character count, not measured. Below 400 px
                // wide it uses 7-pt text at 5.5 px per character plus 5, so a 40-character caption
                // gives 225 by 20. Otherwise it uses 10-pt text at 7.5 px plus 6, giving 306 by
                // 24. The width is capped at the bitmap width.
                if (myBitmap.Width < 400)
                {
                    myFont = new Font("Tahoma", 7, FontStyle.Bold);
                    x = (int)((caption.Length * 5.5) + 5) > myBitmap.Width ? myBitmap.Width : (int)((caption.Length * 5.5) + 5);
                    y = 20;
                }
                else
                {
                    myFont = new Font("Tahoma", 10, FontStyle.Bold);
                    x = (int)((caption.Length * 7.5) + 6) > myBitmap.Width ? myBitmap.Width : (int)((caption.Length * 7.5) + 6);
                    y = 24;
                }
                // The box is filled before the text is drawn, so the caption sits on black,
                // starting 3 px in from the top-left corner.
                SolidBrush b = new SolidBrush(Color.Black);
                Rectangle r = new Rectangle(0, 0, x, y);
                graphicsObj.FillRectangle(b, r);
                graphicsObj.DrawString(caption, myFont, Brushes.White, new PointF(3, 3));


                if (isAlertMotionDetection)
                {
                    string warningMsg= ResourceDictionaryHelper.GetResourceString("wbcvMsgImageMotionDetected");

                    int x2 = 0;
                    int y2 = 0;
                    Font myFont2 = null;
                    // Same estimate for the warning: 8-pt at 7 px per character plus 6, or 11-pt
                    // at 9 px plus 7, capped at the width, so 20 characters give 146 or 187 px.
                    if (myBitmap.Width < 400)
                    {
                        myFont2 = new Font("Tahoma", 8, FontStyle.Bold);
                        x2 = (int)((warningMsg.Length * 7) + 6) > myBitmap.Width ? myBitmap.Width : (int)((warningMsg.Length * 7) + 6);
                        y2 = 20;
                    }
                    else
                    {
                        myFont2 = new Font("Tahoma", 11, FontStyle.Bold);
                        x2 = (int)((warningMsg.Length * 9) + 7) > myBitmap.Width ? myBitmap.Width : (int)((warningMsg.Length * 9) + 7);
                        y2 = 24;
                    }
                    SolidBrush b2 = new SolidBrush(Color.LightGray);
                    // Anchored y2 pixels above the bottom edge, with the text 3 px inside the box.
                    Rectangle r2 = new Rectangle(0, myBitmap.Height - y2, x2, y2);
                    graphicsObj.FillRectangle(b2, r2);
                    graphicsObj.DrawString(warningMsg, myFont2, Brushes.Red, new PointF(3, myBitmap.Height - y2 + 3));
                    myFont2.Dispose();
                    b2.Dispose();
                }
                myFont.Dispose();
                b.Dispose();
                graphicsObj.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("DrawInformationsOnImage error on WebcamViewModel - Exception : {0}", ex.Message));
                return false;
            }
        }

        //Save bitmap to jpeg
        bool saveJpeg(string path, Bitmap img, long quality)
        {
            // Encodes with the system JPEG encoder at the given quality. Returns false with a log
            // entry when no JPEG encoder is found or the save fails; GDI+ failures arrive as
            // ExternalException and are logged apart from other errors.
            try
            {
                EncoderParameter qualityParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                ImageCodecInfo jpegCodec = getEncoderInfo("image/jpeg");
                if (jpegCodec == null)
                {
                    LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, "SaveJpeg error on WebcamViewModel : jpegCodec is null !");
                    return false;
                }
                // A single parameter slot, holding only the quality.
                EncoderParameters encoderParams = new EncoderParameters(1);
                encoderParams.Param[0] = qualityParam;
                img.Save(path, jpegCodec, encoderParams);
                return true;
            }
            catch (ExternalException ex)
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("SaveJpeg error on WebcamViewModel - ExternalException : {0}", ex.Message));
                return false;
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("SaveJpeg error on WebcamViewModel - Exception : {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Linear search of the installed GDI+ encoders by exact MIME type; null when none matches.
        /// </summary>
        private ImageCodecInfo getEncoderInfo(string mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                {
                    return encoders[j];
                }
            }
            return null;
        }

        #endregion

        #endregion
    }
}
