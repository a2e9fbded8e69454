/*
 * Runs the webcam module. It keeps profiles, transfer parameters and a capture log as files in a
 * data folder, and drives a background thread that asks the caller, through OnCaptureImageAsked,
 * to capture each periodic profile when its delay has elapsed. Each image, whether periodic or
 * pushed in by AlertMotionDetected, goes through storeAndTransfertImage under _transfertLock: old
 * images are pruned in limited storage, a log entry is added, then the image is sent by FTP, email
 * or LAN copy as the profile asks. tryTransfert keeps a failure tracker per connection type that
 * escalates to temporary and then lasting suspension; saving parameters or restarting the service
 * resets it. Outcomes go out through OnConnectionStateChanged and back into the log entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using BusinessEntities.TransverseEntities;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.Common;
using BusinessLogicLayer.Utils;
using ConstantLayer.Constants;
using DataAccessLayer.WebcamDAL;
using WPFMediaKit.DirectShow.Controls;

namespace BusinessLogicLayer.WebcamBLL
{
    /// <summary>
    /// Logique du module webcam. Le "webcam thread service" demande les captures périodiques des profils,
    /// range les images (règles de nommage et de stockage), les journalise et les transfère (FTP, email, LAN).
    /// </summary>
    public class WebcamLogic : IWebcamLogic
    {
        #region Constants

        /// <summary>Identifiant du mode de déclenchement par détection de mouvement (les autres sont des captures périodiques)</summary>
        public const int MotionDetectionTriggerModeId = 3;
        /// <summary>
        /// Profile count at which CreateNewCameraProfile refuses to create another.
        /// </summary>
        private const int MaxCameraProfilesNumber = 4;
        /// <summary>
        /// When the full version is not activated, having more profiles than this blocks every
        /// transfer of every profile, not only those of the extra profiles.
        /// </summary>
        private const int DemoMaxCameraProfilesNumber = 1;
        /// <summary>
        /// Three non-Ok results in a row on one connection type start a temporary suspension
        /// lasting TempSuspensionDuration.
        /// </summary>
        private const int MaxFailedAttemptsBeforeTempSuspension = 3;
        /// <summary>
        /// The third temporary suspension without a success in between sets IsSuspended, which
        /// lasts until the trackers are reset.
        /// </summary>
        private const int MaxTempSuspensionsBeforeSuspension = 3;
        private static readonly TimeSpan TempSuspensionDuration = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Wait between two passes of the service loop; a cancellation cuts this wait short.
        /// </summary>
        private const int ServiceLoopDelayMilliseconds = 200;
        /// <summary>
        /// Applied to both FTP requests and the SMTP client.
        /// </summary>
        private const int NetworkTimeoutMilliseconds = 30000;

        private const string CameraProfilesFileName = "CameraProfiles.xml";
        private const string TransfertParametersFileName = "CameraTransfertParameters.xml";
        /// <summary>
        /// Capture log, read for the next rolling id and rewritten whole by addCaptureLog and
        /// updateCaptureLog.
        /// </summary>
        private const string CameraLogsFileName = "CameraLogs.xml";
        /// <summary>
        /// Also the suffix of the wildcard used to count and prune a profile's images.
        /// </summary>
        private const string ImageFileExtension = ".jpg";

        #endregion

        #region Fields

        private readonly IWebcamAccess _webcamAccess = WebcamAccess.Instance;
        private readonly string _dataFolderPath;
        private readonly string _tempImagesDirectoryPath;
        private readonly CameraTransfertParameters _defaultSmtpParameters;
        private readonly Dictionary<string, string> _stringResources;
        /// <summary>
        /// Reference lists read from a Data folder next to the assembly, apart from the per-user
        /// AppData folders.
        /// </summary>
        private readonly string _referenceDataFolderPath = Path.Combine(Path.GetDirectoryName(typeof(WebcamLogic).Assembly.Location), "Data");

        /// <summary>
        /// Guards _serviceProfiles and the trackers. It also holds for the whole prune, log and
        /// transfer sequence of an image, so periodic captures on the service thread and calls such
        /// as AlertMotionDetected never interleave their log writes.
        /// </summary>
        private readonly object _transfertLock = new object();
        /// <summary>
        /// One failure tracker per connection type. resetTransfertConnections fills an entry for
        /// each ConnectionType value, so the indexer in tryTransfert always finds one.
        /// </summary>
        private readonly Dictionary<ConnectionType, TransfertConnection> _transfertConnections = new Dictionary<ConnectionType, TransfertConnection>();
        /// <summary>
        /// Profile list used by the running service; null until the first start, in which case
        /// callers read the profiles file instead.
        /// </summary>
        private List<CameraProfileEntity> _serviceProfiles;
        /// <summary>
        /// Makes OnDemoLimitReached fire once per start or profile reload.
        /// </summary>
        private bool _isDemoLimitReachedRaised;
        private Thread _serviceThread;
        /// <summary>
        /// Cancelled by StopWebcamServices. The thread checks it between profiles and while
        /// waiting.
        /// </summary>
        private CancellationTokenSource _serviceCancellation;

        /// <summary>
        /// Lazily filled from the reference files by the properties below.
        /// </summary>
        private List<CameraResolution> _cameraResolutionsAvailable;
        private List<TransfertTriggerMode> _transfertTriggerModesAvailable;

        #endregion

        #region Events

        public event EventHandler<ConnectionStateChangedEventArgs> OnConnectionStateChanged;
        public event EventHandler<CaptureImageAskedEventArgs> OnCaptureImageAsked;
        public event EventHandler<EventArgs> OnDemoLimitReached;

        #endregion

        #region Constructor

        /// <summary>
        /// Logique webcam : données dans %AppData%\[appDataFolderName]\[dataFolderName], images dans %AppData%\[appDataFolderName]\[tempImageFolderName]
        /// </summary>
        /// <param name="defaultSmtpParameters">Compte SMTP par défaut (utilisé quand l'utilisateur n'a pas de serveur personnel)</param>
        /// <param name="stringResources">Textes des emails dans la langue de l'utilisateur</param>
        public WebcamLogic(string appDataFolderName, string dataFolderName, string tempImageFolderName, CameraTransfertParameters defaultSmtpParameters, Dictionary<string, string> stringResources)
        {
            string appDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appDataFolderName);
            this._dataFolderPath = Path.Combine(appDataFolderPath, dataFolderName);
            this._tempImagesDirectoryPath = Path.Combine(appDataFolderPath, tempImageFolderName);
            Directory.CreateDirectory(this._dataFolderPath);
            Directory.CreateDirectory(this._tempImagesDirectoryPath);
            this._defaultSmtpParameters = defaultSmtpParameters;
            this._stringResources = stringResources;
            // Creates the trackers before any transfer can look one up.
            this.resetTransfertConnections();
        }

        #endregion

        #region Properties

        public bool IsFullVersionNotActivated { get; set; }

        public List<UserBlackListed> BlackListInfoOfCurrentUser { get; set; }

        public List<CameraResolution> CameraResolutionsAvailable
        {
            get
            {
                // Loaded on first access, then cached. If the loader returns null, the next access
                // tries again.
                return this._cameraResolutionsAvailable ??
                       (this._cameraResolutionsAvailable = this._webcamAccess.GetCameraResolutionsAvailable(Path.Combine(this._referenceDataFolderPath, "CameraResolutions.xml")));
            }
        }

        public List<TransfertTriggerMode> TransfertTriggerModesAvailable
        {
            get
            {
                return this._transfertTriggerModesAvailable ??
                       (this._transfertTriggerModesAvailable = this._webcamAccess.GetTransfertTriggerModesAvailable(Path.Combine(this._referenceDataFolderPath, "TransfertTriggerModes.xml")));
            }
        }

        /// <summary>
        /// Each of these checks rereads the parameters file through GetTransfertParameters.
        /// </summary>
        public bool IsFtpTransfertParametersSetted
        {
            get
            {
                CameraTransfertParameters parameters = this.GetTransfertParameters();
                // Port must be positive. The password is checked in its stored, encrypted form
                // without decrypting it.
                return !string.IsNullOrEmpty(parameters.FtpServerName) && parameters.FtpPort > 0 &&
                       !string.IsNullOrEmpty(parameters.FtpUsername) && !string.IsNullOrEmpty(parameters.FtpPasswordEncrypted);
            }
        }

        public bool IsSmtpTransfertParametersSetted
        {
            get
            {
                CameraTransfertParameters parameters = this.GetTransfertParameters();
                // Server, port and sender can come from the default account in
                // GetTransfertParameters, so when one was given and no personal server is used,
                // the recipient is the only value that must be set by the user.
                return !string.IsNullOrEmpty(parameters.SmtpEmailAddressTo) && !string.IsNullOrEmpty(parameters.SmtpServerName) &&
                       !string.IsNullOrEmpty(parameters.SmtpEmailAddressFrom) && parameters.SmtpPort > 0;
            }
        }

        public bool IsLanTransfertParametersSetted
        {
            get
            {
                CameraTransfertParameters parameters = this.GetTransfertParameters();
                // No directory is required, since an empty LanDirectory targets \\LanComputer
                // itself in getLanDirectoryPath.
                return !string.IsNullOrEmpty(parameters.LanComputer) && !string.IsNullOrEmpty(parameters.LanUsername) &&
                       !string.IsNullOrEmpty(parameters.LanPasswordEncrypted);
            }
        }

        public bool IsWebcamThreadServiceRunning
        {
            // Turns false as soon as a stop is requested, even while the thread is still finishing
            // its pass.
            get { return this._serviceThread != null && this._serviceThread.IsAlive && !this._serviceCancellation.IsCancellationRequested; }
        }

        public string TempImagesDirectoryPath
        {
            get { return this._tempImagesDirectoryPath; }
        }

        #endregion

        #region Profiles

        public List<CameraProfileEntity> GetCameraProfiles()
        {
            return this._webcamAccess.DeserializeCameraProfilesEntities(this.getDataFilePath(CameraProfilesFileName));
        }

        public void SaveCameraProfiles(List<CameraProfileEntity> profiles)
        {
            this._webcamAccess.SerializeCameraProfilesEntities(profiles, this.getDataFilePath(CameraProfilesFileName));
        }

        /// <summary>
        /// Crée un profil aux paramètres par défaut, nommé sans doublon ; null si le nombre maximum de profils est atteint
        /// </summary>
        public CameraProfileEntity CreateNewCameraProfile(string defaultName, List<string> existingNames)
        {
            // With MaxCameraProfilesNumber at 4, a fifth profile is refused by returning null.
            if (existingNames.Count >= MaxCameraProfilesNumber)
            {
                return null;
            }

            string name = defaultName;
            // Suffixes start at 2: with "Camera" and "Camera 2" taken, the loop tries "Camera 2",
            // then returns "Camera 3".
            for (int index = 2; existingNames.Contains(name); index++)
            {
                name = string.Format("{0} {1}", defaultName, index);
            }

            // No id, trigger mode or resolution is set here. A profile saved without a trigger
            // mode is skipped by the service loop, and one without a resolution is captured at
            // 320x240.
            return new CameraProfileEntity
            {
                Name = name,
                Parameters = new CameraProfileParameters { MotionDetectionSensitivity = 50, PeriodicDelay = 60 }
            };
        }

        /// <summary>
        /// Le service en cours reprend la liste des profils enregistrée
        /// </summary>
        public void AlertCameraProfilesChanged()
        {
            // Replaces the list under the lock, so the service loop takes the new one on its next
            // pass; the demo warning may be raised again.
            lock (this._transfertLock)
            {
                this._serviceProfiles = this.GetCameraProfiles();
                this._isDemoLimitReachedRaised = false;
            }
        }

        public List<CameraDeviceEntity> GetCameraDevicesConnected()
        {
            // Ids are 1-based positions in the current device list, so they follow the order in
            // which devices are enumerated.
            return MultimediaUtil.VideoInputDevices
                .Select((device, index) => new CameraDeviceEntity { Id = index + 1, Name = device.Name, Path = device.DevicePath, WPFMediaKitDsDevice = device })
                .ToList();
        }

        #endregion

        #region Transfert parameters and connection tests

        /// <summary>
        /// Paramètres de transfert enregistrés ; le compte SMTP par défaut y est repris sans serveur personnel
        /// </summary>
        public CameraTransfertParameters GetTransfertParameters()
        {
            // Read from the file on each call, so every capture uses the latest saved parameters.
            CameraTransfertParameters parameters = this._webcamAccess.DeserializeCameraTransfertParametersEntity(this.getDataFilePath(TransfertParametersFileName));
            // Only these six SMTP fields are replaced; the recipient and the attachment option
            // stay those the user saved. The change is made on the returned object only.
            if (!parameters.SmtpUsePersonnalServer && this._defaultSmtpParameters != null)
            {
                parameters.SmtpServerName = this._defaultSmtpParameters.SmtpServerName;
                parameters.SmtpUsername = this._defaultSmtpParameters.SmtpUsername;
                parameters.SmtpPasswordEncrypted = this._defaultSmtpParameters.SmtpPasswordEncrypted;
                parameters.SmtpPort = this._defaultSmtpParameters.SmtpPort;
                parameters.SmtpEnableSSL = this._defaultSmtpParameters.SmtpEnableSSL;
                parameters.SmtpEmailAddressFrom = this._defaultSmtpParameters.SmtpEmailAddressFrom;
            }
            return parameters;
        }

        public void SaveTransfertParameters(CameraTransfertParameters parameters)
        {
            // Done under the lock, so it waits for an image in transfer to finish. Resetting the
            // trackers lifts any suspension, so the new parameters are tried on the next image.
            lock (this._transfertLock)
            {
                this._webcamAccess.SerializeCameraTransfertParametersEntity(parameters, this.getDataFilePath(TransfertParametersFileName));
                this.resetTransfertConnections();
            }
        }

        /// <summary>
        /// Connexion au serveur FTP et lecture du répertoire : Connected ou Disconnected
        /// </summary>
        public ConnectionState TestFtpConnectionParameters(CameraTransfertParameters parameters)
        {
            try
            {
                // An empty file name makes the URI point at the configured directory itself.
                FtpWebRequest request = createFtpRequest(parameters, string.Empty);
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                // GetResponse performs the connection, login and listing; any failure throws and
                // is reported as Disconnected.
                using (request.GetResponse())
                {
                    return ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("Ftp connection test failed : {0}", ex.Message));
                return ConnectionState.Disconnected;
            }
        }

        /// <summary>
        /// Connexion à l'ordinateur du réseau local : Connected, DirectoryNotExists ou Disconnected
        /// </summary>
        public ConnectionState TestLanConnectionParameters(CameraTransfertParameters parameters)
        {
            try
            {
                // The network connection is closed when the using block exits, on either result.
                using (this.GetNetworkConnection(parameters))
                {
                    // A reachable computer with a missing folder gives DirectoryNotExists rather
                    // than Disconnected.
                    return Directory.Exists(getLanDirectoryPath(parameters)) ? ConnectionState.Connected : ConnectionState.DirectoryNotExists;
                }
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("Lan connection test failed : {0}", ex.Message));
                return ConnectionState.Disconnected;
            }
        }

        /// <summary>
        /// Ouvre une connexion à \\LanComputer avec les identifiants LAN
        /// </summary>
        public NetworkConnection GetNetworkConnection(CameraTransfertParameters parameters)
        {
            // For example, LanComputer "NAS" gives \\NAS. The password is decrypted only here,
            // when connecting.
            return new NetworkConnection(@"\\" + parameters.LanComputer, new NetworkCredential(parameters.LanUsername, CryptographyServiceUtils.Decrypt(parameters.LanPasswordEncrypted)));
        }

        #endregion

        #region Files

        public void DeleteWebcamLogFile()
        {
            // File.Delete does not throw for a missing file. Without a log, getNextRollingId falls
            // back to counting the images on disk.
            File.Delete(this.getDataFilePath(CameraLogsFileName));
        }

        /// <summary>
        /// Supprime les images du répertoire temporaire plus anciennes que le nombre de jours donné
        /// </summary>
        public void DeleteOldTempImages(int conservationNumberOfDays)
        {
            // For example, 7 at 10:00 removes files last written before 10:00 seven days earlier;
            // 0 removes anything last written before now.
            DateTime limitDate = DateTime.Now.AddDays(-conservationNumberOfDays);
            // Every file in the folder is checked by its last write time, not only images and not
            // by capture time.
            foreach (string file in Directory.GetFiles(this._tempImagesDirectoryPath).Where(f => File.GetLastWriteTime(f) < limitDate))
            {
                File.Delete(file);
            }
        }

        #endregion

        #region Webcam thread service

        public void StartWebcamServices()
        {
            lock (this._transfertLock)
            {
                // Profiles and trackers are set under the lock before the thread exists, so its
                // first pass sees them.
                this._serviceProfiles = this.GetCameraProfiles();
                this._isDemoLimitReachedRaised = false;
                this.resetTransfertConnections();
            }
            // Each start creates a new token source and a new thread; StopWebcamServices cancels
            // the latest token source.
            this._serviceCancellation = new CancellationTokenSource();
            // As a background thread it does not keep the process alive when the application
            // exits.
            this._serviceThread = new Thread(this.runWebcamServices) { IsBackground = true, Name = "Webcam thread service" };
            this._serviceThread.Start(this._serviceCancellation.Token);
        }

        public void StopWebcamServices()
        {
            if (this._serviceCancellation != null)
            {
                // Only signals the thread and does not wait, so a capture or transfer in progress
                // finishes first.
                this._serviceCancellation.Cancel();
            }
        }

        /// <summary>
        /// Range, journalise et transfère une image prise par la détection de mouvement (email d'alerte)
        /// </summary>
        public void AlertMotionDetected(int cameraProfileId, Bitmap capturedImage, DateTime captureDatetime)
        {
            // Uses the service's list when it has been loaded, else the saved file. First throws
            // if no profile has that id.
            CameraProfileEntity profile = (this._serviceProfiles ?? this.GetCameraProfiles()).First(p => p.Id == cameraProfileId);
            CameraTransfertParameters parameters = this.GetTransfertParameters();
            // Here this method writes the image itself, once the rolling id and path are computed;
            // periodic images are written by the OnCaptureImageAsked handler instead.
            long rollingId = this.getNextRollingId(profile, parameters);
            string filePath = this.getImageFilePath(profile, parameters, rollingId, captureDatetime);
            capturedImage.Save(filePath, ImageFormat.Jpeg);
            // true selects the alert email texts and makes the attachment depend on
            // SmtpAttachImageOnEmailWhenMotionAlert.
            this.storeAndTransfertImage(profile, parameters, rollingId, captureDatetime, capturedImage.Height, capturedImage.Width, filePath, true);
        }

        // Boucle du service : capture de chaque profil périodique à son échéance
        private void runWebcamServices(object cancellationToken)
        {
            CancellationToken token = (CancellationToken)cancellationToken;
            // Next due time per profile id. It lives only on this thread, so after each start
            // every periodic profile is captured on the first pass.
            Dictionary<int, DateTime> nextCaptureDates = new Dictionary<int, DateTime>();
            while (!token.IsCancellationRequested)
            {
                try
                {
                    List<CameraProfileEntity> profiles;
                    lock (this._transfertLock)
                    {
                        // Only the reference is read under the lock. AlertCameraProfilesChanged
                        // assigns a new list instead of editing this one, so the pass keeps going
                        // over the list it took.
                        profiles = this._serviceProfiles;
                    }
                    // Motion detection profiles and profiles without a trigger mode are skipped;
                    // motion images arrive through AlertMotionDetected.
                    foreach (CameraProfileEntity profile in profiles.Where(p => p.Parameters.TriggerMode != null && p.Parameters.TriggerMode.Id != MotionDetectionTriggerModeId))
                    {
                        DateTime now = DateTime.Now;
                        DateTime nextCaptureDate;
                        // A profile with no entry yet is due at once; cancellation skips the rest
                        // of the pass.
                        if (token.IsCancellationRequested || (nextCaptureDates.TryGetValue(profile.Id, out nextCaptureDate) && now < nextCaptureDate))
                        {
                            continue;
                        }
                        // The due time is set from the time the capture starts, before the capture
                        // itself. With PeriodicDelay 60 and a start at 12:00:00, the next capture
                        // is due at 12:01:00, whatever the capture and transfers take; the real
                        // spacing can be longer, since due times are only checked once per pass.
                        nextCaptureDates[profile.Id] = now.AddSeconds(profile.Parameters.PeriodicDelay);
                        this.captureAndTransfertImage(profile, now);
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends only the current pass; the loop waits and goes on. The
                    // failing profile is still rescheduled, because its due time was set before
                    // the capture.
                    LoggerService.Log(LogModule.WEBCAM, LogType.ERROR, "Webcam thread service error.", ex);
                }
                // The wait ends early when the token is cancelled, so a stop during the wait is
                // seen at once.
                token.WaitHandle.WaitOne(ServiceLoopDelayMilliseconds);
            }
        }

        private void captureAndTransfertImage(CameraProfileEntity profile, DateTime captureDatetime)
        {
            // Size used when the profile has no resolution.
            int width = 320;
            int height = 240;
            if (profile.Parameters.Resolution != null)
            {
                // The resolution name must read WIDTHxHEIGHT: "640x480" gives width 640 and height
                // 480. Any other form makes int.Parse throw, which the service loop catches.
                string[] size = profile.Parameters.Resolution.Name.Split('x');
                width = int.Parse(size[0]);
                height = int.Parse(size[1]);
            }

            CameraTransfertParameters parameters = this.GetTransfertParameters();
            // Rolling id and path are fixed before asking for the capture, so the handler writes
            // straight to the final name.
            long rollingId = this.getNextRollingId(profile, parameters);
            string filePath = this.getImageFilePath(profile, parameters, rollingId, captureDatetime);
            CaptureImageAskedEventArgs captureImageAsked = new CaptureImageAskedEventArgs(profile.Id, filePath, height, width, profile.Name, captureDatetime);
            // Copying the delegate first means a handler removed meanwhile cannot leave a null to
            // invoke.
            EventHandler<CaptureImageAskedEventArgs> handler = this.OnCaptureImageAsked;
            if (handler != null)
            {
                handler(this, captureImageAsked);
            }

            // Only a handler that sets IsCaptureDone leads to storage. Otherwise no log entry is
            // written, so the same rolling id is proposed again on the next capture.
            if (captureImageAsked.IsCaptureDone)
            {
                this.storeAndTransfertImage(profile, parameters, rollingId, captureDatetime, height, width, filePath, false);
            }
            else
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("Capture not done on profile {0} ({1}).", profile.Id, filePath));
            }
        }

        private void storeAndTransfertImage(CameraProfileEntity profile, CameraTransfertParameters parameters, long rollingId, DateTime captureDatetime, int height, int width, string filePath, bool isMotionAlert)
        {
            lock (this._transfertLock)
            {
                // Limited storage keeps only the MaxRollingNumber newest files of the profile's
                // prefix, the new image included: with 10 allowed and 11 present, the oldest is
                // deleted. With no profile prefix, the pattern covers every profile's images.
                if (parameters.ImageStorageMode == StorageMode.Limited)
                {
                    foreach (FileInfo oldImage in new DirectoryInfo(this._tempImagesDirectoryPath).GetFiles(this.getImageFilePrefix(profile, parameters) + "*" + ImageFileExtension)
                                                      .OrderByDescending(f => f.LastWriteTime).Skip(parameters.MaxRollingNumber))
                    {
                        oldImage.Delete();
                    }
                }

                // The log entry is written before the transfers, so its id can be attached to
                // their results.
                int logId = this.addCaptureLog(profile.Id, captureDatetime, rollingId);
                TransfertImageAskedEventArgs transfertImageAsked = new TransfertImageAskedEventArgs(profile.Id, profile.Name, rollingId, captureDatetime, height, width,
                    profile.isFtpTransfertActived, profile.isLocalTransfertActived, profile.isEmailTransfertActived, logId);
                // Transfers run inside the lock, so a slow server also delays other images and
                // parameter saves.
                this.transfertImage(transfertImageAsked, parameters, filePath, isMotionAlert);
            }
        }

        #endregion

        #region Transferts

        // Transfère l'image là où le profil le demande, sauf au-delà de la limite de la version de démonstration
        private void transfertImage(TransfertImageAskedEventArgs e, CameraTransfertParameters parameters, string filePath, bool isMotionAlert)
        {
            // Transfers and their results follow this order: FTP, SMTP, then LAN.
            Dictionary<ConnectionType, bool> transfertsAsked = new Dictionary<ConnectionType, bool>
            {
                { ConnectionType.FTP, e.IsFtpTransfertAsked },
                { ConnectionType.SMTP, e.IsEmailTransfertAsked },
                { ConnectionType.LAN, e.IsLocalTransfertAsked }
            };

            // Reaching the demo limit depends only on activation and on the total profile count.
            bool isDemoLimitReached = this.IsFullVersionNotActivated && (this._serviceProfiles ?? this.GetCameraProfiles()).Count > DemoMaxCameraProfilesNumber;
            List<FileSentEventArgs> filesSent = new List<FileSentEventArgs>();
            foreach (ConnectionType connectionType in transfertsAsked.Where(t => t.Value).Select(t => t.Key))
            {
                bool isSent = false;
                if (isDemoLimitReached)
                {
                    // Blocked transfers leave the failure trackers untouched and are recorded as
                    // not sent.
                    this.raiseConnectionStateChanged(new ConnectionStateChangedEventArgs(connectionType, ConnectionState.BlockedByFullVersionLimitation));
                }
                else
                {
                    // tryTransfert calls the delegate at once unless that connection is suspended,
                    // in which case nothing is sent.
                    isSent = this.tryTransfert(connectionType, () => this.sendImage(connectionType, parameters, e, filePath, isMotionAlert));
                }
                // One result per asked transfer, whether it was sent, failed, skipped or blocked.
                filesSent.Add(new FileSentEventArgs(e.CameraProfileIdConcerned, e.CameraCaptureDatetime, e.CameraNextRollingId, e.LastLogId, isSent, connectionType));
            }
            // All results go into the log entry with a single read and write of the file.
            this.updateCaptureLog(e.LastLogId, filesSent);

            // Runs under _transfertLock, held by the caller; a start or a profile reload clears
            // the flag.
            if (isDemoLimitReached && !this._isDemoLimitReachedRaised)
            {
                this._isDemoLimitReachedRaised = true;
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, "Demo limit reached : transferts blocked.");
                EventHandler<EventArgs> handler = this.OnDemoLimitReached;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        private ConnectionState sendImage(ConnectionType connectionType, CameraTransfertParameters parameters, TransfertImageAskedEventArgs e, string filePath, bool isMotionAlert)
        {
            switch (connectionType)
            {
                case ConnectionType.FTP:
                    // The image keeps its local file name on the server, inside the configured
                    // directory.
                    FtpWebRequest request = createFtpRequest(parameters, Path.GetFileName(filePath));
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    // The upload stream is closed before GetResponse, which then waits for the
                    // server's reply to the whole file.
                    using (Stream requestStream = request.GetRequestStream())
                    using (FileStream image = File.OpenRead(filePath))
                    {
                        image.CopyTo(requestStream);
                    }
                    using (request.GetResponse())
                    {
                        return ConnectionState.Ok;
                    }

                case ConnectionType.SMTP:
                    // Only the default account is checked against the black list. A blocking entry
                    // returns Suspended, which tryTransfert turns straight into a lasting
                    // suspension of SMTP.
                    if (!parameters.SmtpUsePersonnalServer && this.BlackListInfoOfCurrentUser != null &&
                        this.BlackListInfoOfCurrentUser.Any(b => b.Fonctionality == BlackListFunctionality.WEBCAM_USE_DEFAULT_SMTP && b.Type == BlackListType.BLOCKING))
                    {
                        LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, "Default smtp server blocked by the black list.");
                        return ConnectionState.Suspended;
                    }
                    // Selects keys such as "bllEmailSubject" or "bllEmailAlertBody". Both format
                    // strings get the profile name as {0} and the capture date and time as {1}; a
                    // missing key throws and counts as a failed attempt.
                    string resourceKeyPrefix = isMotionAlert ? "bllEmailAlert" : "bllEmail";
                    using (MailMessage message = new MailMessage(parameters.SmtpEmailAddressFrom, parameters.SmtpEmailAddressTo))
                    using (SmtpClient client = new SmtpClient(parameters.SmtpServerName, parameters.SmtpPort))
                    {
                        message.Subject = string.Format(this._stringResources[resourceKeyPrefix + "Subject"], e.CameraProfileName, e.CameraCaptureDatetime);
                        message.Body = string.Format(this._stringResources[resourceKeyPrefix + "Body"], e.CameraProfileName, e.CameraCaptureDatetime);
                        // Periodic emails always carry the image; alert emails carry it only when
                        // the option is set.
                        if (!isMotionAlert || parameters.SmtpAttachImageOnEmailWhenMotionAlert)
                        {
                            message.Attachments.Add(new Attachment(filePath));
                        }
                        client.EnableSsl = parameters.SmtpEnableSSL;
                        client.Timeout = NetworkTimeoutMilliseconds;
                        client.Credentials = new NetworkCredential(parameters.SmtpUsername, CryptographyServiceUtils.Decrypt(parameters.SmtpPasswordEncrypted));
                        client.Send(message);
                    }
                    return ConnectionState.Ok;

                // LAN copy, the only remaining connection type.
                default:
                    // A network connection is opened for each image and closed after the copy.
                    using (this.GetNetworkConnection(parameters))
                    {
                        string lanDirectoryPath = getLanDirectoryPath(parameters);
                        if (!Directory.Exists(lanDirectoryPath))
                        {
                            return ConnectionState.DirectoryNotExists;
                        }
                        // Overwrites a file of the same name, which happens when rolling ids
                        // cycle.
                        File.Copy(filePath, Path.Combine(lanDirectoryPath, Path.GetFileName(filePath)), true);
                        return ConnectionState.Ok;
                    }
            }
        }

        // Compte les échecs d'une connexion : Ko, puis suspension temporaire, puis suspension jusqu'au prochain démarrage du service
        private bool tryTransfert(ConnectionType connectionType, Func<ConnectionState> transfert)
        {
            TransfertConnection connection = this._transfertConnections[connectionType];
            // A suspended connection is skipped without an attempt or an event. TempSuspendedUntil
            // starts at DateTime.MinValue, so only a real temporary suspension blocks here.
            if (connection.IsSuspended || connection.TempSuspendedUntil > DateTime.Now)
            {
                return false;
            }

            ConnectionState state;
            try
            {
                // Exceptions become Ko, while Suspended and DirectoryNotExists come back as
                // returned states.
                state = transfert();
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.WEBCAM, LogType.WARNING, string.Format("{0} transfert failed : {1}", connectionType, ex.Message));
                state = ConnectionState.Ko;
            }

            // A success clears both counters, ending any escalation in progress.
            if (state == ConnectionState.Ok)
            {
                connection.FailedAttempts = 0;
                connection.TempSuspensionsNumber = 0;
                this.raiseConnectionStateChanged(new ConnectionStateChangedEventArgs(connectionType, state));
                return true;
            }

            // Every state other than Ok counts as a failure, DirectoryNotExists included.
            connection.FailedAttempts++;
            // Suspended from sendImage skips the temporary stage and blocks the connection until
            // the next reset.
            if (state == ConnectionState.Suspended)
            {
                connection.IsSuspended = true;
            }
            else if (connection.FailedAttempts >= MaxFailedAttemptsBeforeTempSuspension)
            {
                // Trace: failures 1 and 2 report their state with counts 1 and 2. Failure 3 resets
                // the count and reports TempSuspended for five minutes. If every later attempt
                // also fails, the ninth failure makes the third temporary suspension and reports
                // Suspended.
                connection.FailedAttempts = 0;
                connection.TempSuspensionsNumber++;
                connection.IsSuspended = connection.TempSuspensionsNumber >= MaxTempSuspensionsBeforeSuspension;
                connection.TempSuspendedUntil = DateTime.Now.Add(TempSuspensionDuration);
                state = connection.IsSuspended ? ConnectionState.Suspended : ConnectionState.TempSuspended;
            }
            // Carries the failure count after the update, 0 right after a suspension.
            this.raiseConnectionStateChanged(new ConnectionStateChangedEventArgs(connectionType, state, connection.FailedAttempts));
            return false;
        }

        private void raiseConnectionStateChanged(ConnectionStateChangedEventArgs e)
        {
            EventHandler<ConnectionStateChangedEventArgs> handler = this.OnConnectionStateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void resetTransfertConnections()
        {
            // New objects bring back every counter, date and suspension flag to their defaults at
            // once.
            foreach (ConnectionType connectionType in Enum.GetValues(typeof(ConnectionType)))
            {
                this._transfertConnections[connectionType] = new TransfertConnection();
            }
        }

        private static FtpWebRequest createFtpRequest(CameraTransfertParameters parameters, string fileName)
        {
            // "/images/" becomes "images/", so file "Garden_5.jpg" gives the path
            // "images/Garden_5.jpg"; an empty directory targets the server root.
            string directory = string.IsNullOrEmpty(parameters.FtpDirectory) ? string.Empty : parameters.FtpDirectory.Trim('/') + "/";
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new UriBuilder(Uri.UriSchemeFtp, parameters.FtpServerName, parameters.FtpPort, directory + fileName).Uri);
            request.Credentials = new NetworkCredential(parameters.FtpUsername, CryptographyServiceUtils.Decrypt(parameters.FtpPasswordEncrypted));
            // Passive mode, binary transfer and one connection per request, closed after it.
            request.UsePassive = true;
            request.UseBinary = true;
            request.KeepAlive = false;
            request.Timeout = NetworkTimeoutMilliseconds;
            return request;
        }

        private static string getLanDirectoryPath(CameraTransfertParameters parameters)
        {
            // A null directory gives the computer itself; "photos" with LanComputer "NAS" gives
            // \\NAS\photos.
            return Path.Combine(@"\\" + parameters.LanComputer, parameters.LanDirectory ?? string.Empty);
        }

        #endregion

        #region Images naming and capture log

        private string getImageFilePrefix(CameraProfileEntity profile, CameraTransfertParameters parameters)
        {
            // Profile "Garden" gives "Garden_". The same prefix also limits counting and pruning
            // to that profile's images.
            return parameters.ImageFilenameWithOutProfileNamePrefix ? string.Empty : profile.Name + "_";
        }

        // Nom de l'image : [profil_]numéro ou [profil_]date et heure de capture
        private string getImageFilePath(CameraProfileEntity profile, CameraTransfertParameters parameters, long rollingId, DateTime captureDatetime)
        {
            // With the rolling rule, profile "Garden" and id 7 give "Garden_7.jpg"; the date rule
            // names the file after the capture time down to the second.
            string imageName = parameters.ImageFileNamingRule == NamingRule.Datetime ? captureDatetime.ToString("yyyyMMdd_HHmmss") : rollingId.ToString();
            return Path.Combine(this._tempImagesDirectoryPath, this.getImageFilePrefix(profile, parameters) + imageName + ImageFileExtension);
        }

        // Numéro suivant du profil : après celui du dernier log, sinon après le nombre d'images présentes ; cycle jusqu'à MaxRollingNumber en stockage limité
        private long getNextRollingId(CameraProfileEntity profile, CameraTransfertParameters parameters)
        {
            // The profile's entry with the highest LogId, or null when it has none.
            CameraLogEntity lastLog = this._webcamAccess.DeserializeCameraLogEntities(this.getDataFilePath(CameraLogsFileName))
                                                         .Where(l => l.CameraProfileId == profile.Id).OrderBy(l => l.LogId).LastOrDefault();
            // For example, a last entry with rolling id 5 gives 6; with no entry and 3 matching
            // images the result is 4.
            long rollingId = lastLog != null
                ? lastLog.CaptureRollingId + 1
                : Directory.GetFiles(this._tempImagesDirectoryPath, this.getImageFilePrefix(profile, parameters) + "*" + ImageFileExtension).Length + 1;
            // With MaxRollingNumber 10, a candidate of 11 becomes 1, so names cycle and older
            // files are overwritten.
            return parameters.ImageStorageMode == StorageMode.Limited && rollingId > parameters.MaxRollingNumber ? 1 : rollingId;
        }

        private int addCaptureLog(int cameraProfileId, DateTime captureDatetime, long rollingId)
        {
            string logFilePath = this.getDataFilePath(CameraLogsFileName);
            List<CameraLogEntity> logs = this._webcamAccess.DeserializeCameraLogEntities(logFilePath);
            // Ids are the current maximum plus one, starting at 1 on an empty log.
            int logId = logs.Count > 0 ? logs.Max(l => l.LogId) + 1 : 1;
            logs.Add(new CameraLogEntity { CameraProfileId = cameraProfileId, LogId = logId, CaptureDate = captureDatetime, CaptureRollingId = rollingId });
            this._webcamAccess.SerializeCameraLogEntities(logs, logFilePath);
            return logId;
        }

        // Marque dans le log de l'image les transferts faits, en une seule écriture du fichier
        private void updateCaptureLog(int logId, List<FileSentEventArgs> filesSent)
        {
            string logFilePath = this.getDataFilePath(CameraLogsFileName);
            List<CameraLogEntity> logs = this._webcamAccess.DeserializeCameraLogEntities(logFilePath);
            // Expects the entry just written by addCaptureLog in the same locked sequence; First
            // throws if it is gone.
            CameraLogEntity log = logs.First(l => l.LogId == logId);
            foreach (FileSentEventArgs e in filesSent)
            {
                switch (e.ConnectionType)
                {
                    case ConnectionType.FTP:
                        log.IsFtpSent = e.IsFileSent;
                        break;
                    case ConnectionType.SMTP:
                        log.IsEmailSent = e.IsFileSent;
                        break;
                    // LAN result.
                    default:
                        log.IsLocalSent = e.IsFileSent;
                        break;
                }
            }
            this._webcamAccess.SerializeCameraLogEntities(logs, logFilePath);
        }

        private string getDataFilePath(string fileName)
        {
            return Path.Combine(this._dataFolderPath, fileName);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Suivi des échecs d'une connexion de transfert
        /// </summary>
        private class TransfertConnection
        {
            /// <summary>
            /// Failures since the last success or the last temporary suspension.
            /// </summary>
            public int FailedAttempts { get; set; }
            /// <summary>
            /// Temporary suspensions since the last success; reaching
            /// MaxTempSuspensionsBeforeSuspension sets IsSuspended.
            /// </summary>
            public int TempSuspensionsNumber { get; set; }
            /// <summary>
            /// Transfers are skipped until this time passes.
            /// </summary>
            public DateTime TempSuspendedUntil { get; set; }
            /// <summary>
            /// Once set, stays set until resetTransfertConnections replaces the tracker.
            /// </summary>
            public bool IsSuspended { get; set; }
        }

        #endregion
    }
}
