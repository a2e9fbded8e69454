/*
 * Integration tests of the webcam logic against real FTP and SMTP servers and the /tmp LAN folder,
 * all provided once per class by the TransfertServers fixture. Each test instance builds its own
 * WebcamLogic on a unique app data folder. It gets a default SMTP account aimed at the local SMTP
 * server and string resources for mail subjects and bodies. Handlers record every connection state
 * change and answer each capture request by writing a blank JPEG of the requested size, so no
 * camera is needed. Tests save parameters and profiles, then either start the service thread and
 * poll with waitFor, or call AlertMotionDetected directly. They then check files, logs, mails and
 * recorded states.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using BusinessEntities.TransverseEntities;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.Common;
using BusinessLogicLayer.Utils;
using BusinessLogicLayer.WebcamBLL;
using ConstantLayer.Constants;
using DataAccessLayer.WebcamDAL;
using Xunit;

namespace Kipicam.Tests
{
    public class WebcamLogicTests : IClassFixture<TransfertServers>
    {
        /// <summary>
        /// Format strings that the logic fills with the profile name and the capture time; tests
        /// find mails by subjects such as Capture Salon and ALERTE Garage built from them.
        /// </summary>
        private static readonly Dictionary<string, string> _stringResources = new Dictionary<string, string>
        {
            { "bllEmailSubject", "Capture {0}" },
            { "bllEmailBody", "Image du profil {0} le {1}" },
            { "bllEmailAlertSubject", "ALERTE {0}" },
            { "bllEmailAlertBody", "Mouvement sur le profil {0} le {1}" }
        };

        private readonly TransfertServers _servers;
        /// <summary>
        /// A fresh folder for each test instance (xUnit creates one per test) keeps logs, profiles
        /// and temp images from carrying over between tests.
        /// </summary>
        private readonly string _appDataFolderName = Path.Combine("KipicamTests", Guid.NewGuid().ToString("N"));
        private readonly IWebcamLogic _webcamLogic;
        /// <summary>
        /// The logic's event handler fills this list, possibly on the service thread, which is why
        /// statesOf reads it under a lock.
        /// </summary>
        private readonly List<ConnectionStateChangedEventArgs> _connectionStates = new List<ConnectionStateChangedEventArgs>();

        public WebcamLogicTests(TransfertServers servers)
        {
            this._servers = servers;
            // Creates the images folder in the FTP root, the FtpDirectory that transfertParameters
            // names.
            Directory.CreateDirectory(Path.Combine(servers.FtpFolder, "images"));
            CameraTransfertParameters defaultSmtpAccount = new CameraTransfertParameters
            {
                SmtpServerName = "127.0.0.1", SmtpPort = servers.SmtpPort, SmtpUsername = "default", SmtpEmailAddressFrom = "default@kipicam.example.org"
            };
            this._webcamLogic = new WebcamLogic(this._appDataFolderName, "Data", "TempImages", defaultSmtpAccount, _stringResources);
            this._webcamLogic.OnConnectionStateChanged += (sender, e) => { lock (this._connectionStates) { this._connectionStates.Add(e); } };
            // Answers capture requests in place of a camera: writes a blank JPEG of the requested
            // size to the requested path, then sets IsCaptureDone.
            this._webcamLogic.OnCaptureImageAsked += (sender, e) =>
            {
                using (Bitmap image = new Bitmap(e.CaptureImageWidth, e.CaptureImageHeight))
                {
                    image.Save(e.CaptureFilePath, ImageFormat.Jpeg);
                }
                e.IsCaptureDone = true;
            };
        }

        [Fact]
        public void PeriodicCaptureIsSentByFtpEmailAndLanAndLogged()
        {
            this._webcamLogic.SaveTransfertParameters(this.transfertParameters());
            // The profile has a 3600-second delay with all three transferts on, so waitFor's
            // roughly 30 seconds only pass if a capture happens soon after start rather than after
            // one full delay.
            this._webcamLogic.SaveCameraProfiles(new List<CameraProfileEntity> { periodicProfile(1, "Salon", 3600, true, true, true) });

            this._webcamLogic.StartWebcamServices();
            Assert.True(this._webcamLogic.IsWebcamThreadServiceRunning);
            // Re-reads the log file until one capture log shows FTP, email and LAN all sent.
            CameraLogEntity log = waitFor(() => this.captureLogs().FirstOrDefault(l => l.IsFtpSent && l.IsEmailSent && l.IsLocalSent));
            this._webcamLogic.StopWebcamServices();

            Assert.False(this._webcamLogic.IsWebcamThreadServiceRunning);
            // The first capture gets rolling id 1, which the default naming rule puts into the
            // file name Salon_1.jpg checked below.
            Assert.Equal(1, log.CaptureRollingId);
            Assert.True(File.Exists(Path.Combine(this._servers.FtpFolder, "images", "Salon_1.jpg")));
            Assert.True(File.Exists(Path.Combine(this._servers.LanFolder, "Salon_1.jpg")));
            string mail = Assert.Single(this._servers.ReceivedMails(), m => m.Contains("Subject: Capture Salon"));
            Assert.Contains("Salon_1.jpg", mail);
            // Every FTP state raised during the run must have been Ok.
            Assert.Equal(new[] { ConnectionState.Ok }, this.statesOf(ConnectionType.FTP).Distinct().ToArray());
        }

        [Fact]
        public void FtpFailuresAreCountedThenSuspendedAndFtpTestTellsConnection()
        {
            CameraTransfertParameters parameters = this.transfertParameters();
            Assert.Equal(ConnectionState.Connected, this._webcamLogic.TestFtpConnectionParameters(parameters));
            // A wrong password must make the FTP test report Disconnected; the next assert expects
            // two encryptions of the same text to differ.
            parameters.FtpPasswordEncrypted = CryptographyServiceUtils.Encrypt("wrong");
            Assert.NotEqual(parameters.FtpPasswordEncrypted, CryptographyServiceUtils.Encrypt("wrong"));
            Assert.Equal(ConnectionState.Disconnected, this._webcamLogic.TestFtpConnectionParameters(parameters));

            this._webcamLogic.SaveTransfertParameters(parameters);
            // Only the FTP transfert is on, so the recorded FTP states come from the failing
            // uploads.
            this._webcamLogic.SaveCameraProfiles(new List<CameraProfileEntity> { periodicProfile(1, "Salon", 0, true, false, false) });
            this._webcamLogic.StartWebcamServices();
            waitFor(() => this.statesOf(ConnectionType.FTP).Contains(ConnectionState.TempSuspended) ? (object)true : null);
            this._webcamLogic.StopWebcamServices();

            List<ConnectionStateChangedEventArgs> ftpStates = this._connectionStates.Where(s => s.ConnectionType == ConnectionType.FTP).ToList();
            // Expected sequence: two failures reported as Ko with attempt counts 1 and 2, then
            // TempSuspended, and nothing after it.
            Assert.Equal(new[] { ConnectionState.Ko, ConnectionState.Ko, ConnectionState.TempSuspended }, ftpStates.Select(s => s.ConnectionState).ToArray());
            Assert.Equal(new[] { 1, 2 }, ftpStates.Take(2).Select(s => s.NumberFailedAttempts));
        }

        [Fact]
        public void LanTestTellsConnectedMissingDirectoryAndDisconnected()
        {
            CameraTransfertParameters parameters = this.transfertParameters();
            Assert.Equal(ConnectionState.Connected, this._webcamLogic.TestLanConnectionParameters(parameters));
            // The share exists but this subfolder does not, which must give DirectoryNotExists; an
            // unknown computer name must then give Disconnected.
            parameters.LanDirectory = this._servers.LanShareName + @"\missing";
            Assert.Equal(ConnectionState.DirectoryNotExists, this._webcamLogic.TestLanConnectionParameters(parameters));
            parameters.LanComputer = "unknown-computer-" + Guid.NewGuid().ToString("N");
            Assert.Equal(ConnectionState.Disconnected, this._webcamLogic.TestLanConnectionParameters(parameters));
        }

        [Fact]
        public void ImagesAreNamedAndKeptByTheStorageRules()
        {
            CameraTransfertParameters parameters = this.transfertParameters();
            // Limited storage with a maximum of 3: five captures get rolling ids 1, 2, 3, 1, 2 and
            // reuse names, so only Salon_1 to Salon_3 remain in the temp images.
            parameters.ImageStorageMode = StorageMode.Limited;
            parameters.MaxRollingNumber = 3;
            this._webcamLogic.SaveTransfertParameters(parameters);
            this._webcamLogic.SaveCameraProfiles(new List<CameraProfileEntity> { periodicProfile(1, "Salon", 60, false, false, false) });

            for (int capture = 0; capture < 5; capture++)
            {
                // Captures one second apart, sent through AlertMotionDetected directly without
                // starting the service thread.
                this.alertMotion(1, new DateTime(2026, 12, 18, 10, 0, capture));
            }
            Assert.Equal(new long[] { 1, 2, 3, 1, 2 }, this.captureLogs().Select(l => l.CaptureRollingId));
            Assert.Equal(new[] { "Salon_1.jpg", "Salon_2.jpg", "Salon_3.jpg" }, this.tempImages());

            // With datetime naming and no profile prefix, the next file is named from the capture
            // time, yyyyMMdd_HHmmss, and the temp folder must still hold three files afterwards.
            parameters.ImageFileNamingRule = NamingRule.Datetime;
            parameters.ImageFilenameWithOutProfileNamePrefix = true;
            this._webcamLogic.SaveTransfertParameters(parameters);
            this.alertMotion(1, new DateTime(2026, 12, 18, 10, 11, 12));
            Assert.Contains("20261218_101112.jpg", this.tempImages());
            Assert.Equal(3, this.tempImages().Length);
        }

        [Fact]
        public void DemoLimitBlocksTransfertsAndIsRaised()
        {
            int demoLimitReachedCount = 0;
            this._webcamLogic.OnDemoLimitReached += (sender, e) => demoLimitReachedCount++;
            // With the full version not activated and two profiles using LAN, two captures of
            // profile 1 must raise OnDemoLimitReached once, report every LAN state as
            // BlockedByFullVersionLimitation, and copy no Salon file to the share.
            this._webcamLogic.IsFullVersionNotActivated = true;
            this._webcamLogic.SaveTransfertParameters(this.transfertParameters());
            this._webcamLogic.SaveCameraProfiles(new List<CameraProfileEntity> { periodicProfile(1, "Salon", 60, false, true, false), periodicProfile(2, "Cuisine", 60, false, true, false) });

            this.alertMotion(1, DateTime.Now);
            this.alertMotion(1, DateTime.Now);

            Assert.Equal(1, demoLimitReachedCount);
            Assert.Equal(new[] { ConnectionState.BlockedByFullVersionLimitation }, this.statesOf(ConnectionType.LAN).Distinct().ToArray());
            Assert.Empty(Directory.GetFiles(this._servers.LanFolder, "Salon_*"));
        }

        [Fact]
        public void MotionAlertIsMailedAsAnAlertAndDefaultSmtpObeysTheBlackList()
        {
            CameraTransfertParameters parameters = this.transfertParameters();
            // A distinct recipient lets this mail be singled out from mails that other tests of
            // the class send to the same SMTP server.
            parameters.SmtpEmailAddressTo = "alert@kipicam.example.org";
            parameters.SmtpAttachImageOnEmailWhenMotionAlert = true;
            this._webcamLogic.SaveTransfertParameters(parameters);
            this._webcamLogic.SaveCameraProfiles(new List<CameraProfileEntity> { periodicProfile(1, "Garage", 60, false, false, true) });

            this.alertMotion(1, DateTime.Now);
            string mail = Assert.Single(this._servers.ReceivedMails(), m => m.Contains("alert@kipicam.example.org"));
            Assert.Contains("Subject: ALERTE Garage", mail);
            Assert.Contains("Garage_1.jpg", mail);

            // Turning off the personal server selects the default SMTP account; the BLOCKING entry
            // for WEBCAM_USE_DEFAULT_SMTP must then make the last SMTP state Suspended, with no
            // mail reaching the blocked address.
            parameters.SmtpUsePersonnalServer = false;
            parameters.SmtpEmailAddressTo = "blocked@kipicam.example.org";
            this._webcamLogic.SaveTransfertParameters(parameters);
            this._webcamLogic.BlackListInfoOfCurrentUser = new List<UserBlackListed>
            {
                new UserBlackListed { Fonctionality = BlackListFunctionality.WEBCAM_USE_DEFAULT_SMTP, Type = BlackListType.BLOCKING }
            };
            this.alertMotion(1, DateTime.Now);
            Assert.Equal(ConnectionState.Suspended, this.statesOf(ConnectionType.SMTP).Last());
            Assert.DoesNotContain(this._servers.ReceivedMails(), m => m.Contains("blocked@kipicam.example.org"));
        }

        [Fact]
        public void NewProfilesHaveUniqueNamesUpToTheMaximum()
        {
            // A free name is kept as it is; with Profil and Profil 2 taken the result is Profil 3,
            // and with four existing names no profile is created and null is returned.
            Assert.Equal("Profil", this._webcamLogic.CreateNewCameraProfile("Profil", new List<string>()).Name);
            Assert.Equal("Profil 3", this._webcamLogic.CreateNewCameraProfile("Profil", new List<string> { "Profil", "Profil 2" }).Name);
            Assert.Null(this._webcamLogic.CreateNewCameraProfile("Profil", new List<string> { "A", "B", "C", "D" }));
        }

        [Fact]
        public void OnlyOldTempImagesAreDeleted()
        {
            string oldImage = Path.Combine(this._webcamLogic.TempImagesDirectoryPath, "old.jpg");
            string recentImage = Path.Combine(this._webcamLogic.TempImagesDirectoryPath, "recent.jpg");
            File.WriteAllText(oldImage, string.Empty);
            File.WriteAllText(recentImage, string.Empty);
            // Ages of 8 and 6 days fall on either side of the 7-day limit passed below.
            File.SetLastWriteTime(oldImage, DateTime.Now.AddDays(-8));
            File.SetLastWriteTime(recentImage, DateTime.Now.AddDays(-6));

            this._webcamLogic.DeleteOldTempImages(7);

            Assert.False(File.Exists(oldImage));
            Assert.True(File.Exists(recentImage));
        }

        #region Helpers

        /// <summary>
        /// Parameters aimed at the fixture: FTP with its credentials, a personal SMTP server, and
        /// the LAN share on computer tmp, which maps onto the fixture's /tmp tree.
        /// </summary>
        private CameraTransfertParameters transfertParameters()
        {
            return new CameraTransfertParameters
            {
                ImageStorageMode = StorageMode.Unlimited,
                MaxRollingNumber = 50,
                FtpServerName = "127.0.0.1",
                FtpPort = this._servers.FtpPort,
                FtpUsername = TransfertServers.FtpUsername,
                FtpPasswordEncrypted = CryptographyServiceUtils.Encrypt(TransfertServers.FtpPassword),
                FtpDirectory = "images",
                SmtpUsePersonnalServer = true,
                SmtpServerName = "127.0.0.1",
                SmtpPort = this._servers.SmtpPort,
                SmtpEmailAddressFrom = "kipicam@kipicam.example.org",
                SmtpEmailAddressTo = "owner@kipicam.example.org",
                LanComputer = "tmp",
                LanUsername = "kipicam",
                LanPasswordEncrypted = CryptographyServiceUtils.Encrypt("secret"),
                LanDirectory = this._servers.LanShareName + @"\lan"
            };
        }

        private static CameraProfileEntity periodicProfile(int id, string name, int periodicDelay, bool ftp, bool lan, bool email)
        {
            return new CameraProfileEntity
            {
                Id = id,
                Name = name,
                Parameters = new CameraProfileParameters { PeriodicDelay = periodicDelay, TriggerMode = new TransfertTriggerMode { Id = 1 } },
                isFtpTransfertActived = ftp,
                isLocalTransfertActived = lan,
                isEmailTransfertActived = email
            };
        }

        private void alertMotion(int profileId, DateTime captureDatetime)
        {
            // A blank 320 by 240 frame, disposed as soon as AlertMotionDetected returns.
            using (Bitmap image = new Bitmap(320, 240))
            {
                this._webcamLogic.AlertMotionDetected(profileId, image, captureDatetime);
            }
        }

        private List<CameraLogEntity> captureLogs()
        {
            // Reads the log file directly from the roaming application data folder, under this
            // instance's app data name and the Data folder given to WebcamLogic.
            string logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), this._appDataFolderName, "Data", "CameraLogs.xml");
            return ((IWebcamAccess)WebcamAccess.Instance).DeserializeCameraLogEntities(logFilePath);
        }

        private string[] tempImages()
        {
            // Sorted by name so that assertions can compare against ordered arrays.
            return Directory.GetFiles(this._webcamLogic.TempImagesDirectoryPath).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        private List<ConnectionState> statesOf(ConnectionType connectionType)
        {
            lock (this._connectionStates)
            {
                return this._connectionStates.Where(s => s.ConnectionType == connectionType).Select(s => s.ConnectionState).ToList();
            }
        }

        /// <summary>
        /// Calls found up to 300 times, 100 ms apart (about 30 seconds), and returns the first
        /// non-null result; null means not found yet, which is why callers with a boolean test
        /// return (object)true.
        /// </summary>
        private static T waitFor<T>(Func<T> found) where T : class
        {
            for (int attempt = 0; attempt < 300; attempt++)
            {
                T result = found();
                if (result != null)
                {
                    return result;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        #endregion
    }
}
