/*
 * Read-only typed access to application-scoped configuration values: each property reads its entry
 * through the ApplicationSettingsBase indexer and falls back to its DefaultSettingValue string
 * when the configuration file holds no value. The values cover folder names, motion-detection
 * tuning, the default SMTP account, web service and download addresses, and installer naming.
 * Application-scoped settings have no setters here, so they can only be changed in the
 * configuration file. Callers share a single synchronized instance through Default.
 */
using System.Configuration;

namespace Home.Properties
{
    /// <summary>
    /// Paramètres de l'application (section applicationSettings du fichier de configuration)
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that indexer reads from several threads go through a
        /// lock; the static initializer creates it once.
        /// </summary>
        private static readonly Settings _defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _defaultInstance; }
        }

        /// <summary>
        /// The indexer key must match the property name exactly; the attribute default is a string
        /// that ApplicationSettingsBase converts to the property type, and the getter's cast then
        /// unboxes that value.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("Kipicam")]
        public string ApplicationName
        {
            get { return (string)this["ApplicationName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Kipicam")]
        public string AppDataFolderName
        {
            get { return (string)this["AppDataFolderName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Data")]
        public string DataFolderName
        {
            get { return (string)this["DataFolderName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("TempImages")]
        public string TempImageFolderName
        {
            get { return (string)this["TempImageFolderName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("30")]
        public int TempImagesConservationNumberOfDays
        {
            get { return (int)this["TempImagesConservationNumberOfDays"]; }
        }

        /// <summary>
        /// When given to MotionDetectionService as pixellateSize, refreshBackgroundLevel and
        /// refreshBackgroundLoopStep, the defaults mean: 10-pixel cells turn a 640x480 frame into
        /// 48 rows by 64 columns; every 4th comparison moves each cell's background luminance by at
        /// most 8 toward the current frame. A loop step of 0 would make the modulo in
        /// CompareToDetectMotion divide by zero.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("10")]
        public int MotionDetectionPixellatePixelSizeImages
        {
            get { return (int)this["MotionDetectionPixellatePixelSizeImages"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("8")]
        public int MotionDetectionRefreshBackgroundLevel
        {
            get { return (int)this["MotionDetectionRefreshBackgroundLevel"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("4")]
        public int MotionDetectionRefreshBackgroundLoopStep
        {
            get { return (int)this["MotionDetectionRefreshBackgroundLoopStep"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("smtp.kipicam.example")]
        public string SmtpDefaultServerName
        {
            get { return (string)this["SmtpDefaultServerName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("587")]
        public int SmtpDefaultPort
        {
            get { return (int)this["SmtpDefaultPort"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool SmtpDefaultEnableSSL
        {
            get { return (bool)this["SmtpDefaultEnableSSL"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SmtpDefaultPassword
        {
            get { return (string)this["SmtpDefaultPassword"]; }
        }

        /// <summary>
        /// WebRequestService.GetNextSmtpDefaultUsernameAndEmailAddressFromByWebRequest downloads
        /// this address and expects at least two lines: the username first, then the sender email
        /// address, each trimmed.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://services.kipicam.example/smtp-default-account")]
        public string SmtpDefaultAccountWebServiceUri
        {
            get { return (string)this["SmtpDefaultAccountWebServiceUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://www.kipicam.example/activation")]
        public string ApplicationActivationUri
        {
            get { return (string)this["ApplicationActivationUri"]; }
        }

        /// <summary>
        /// When this address is given to WebRequestService.ValidateActivationKey, the trimmed
        /// response must be the exact name of an ActivationKeyValidationResult member, because
        /// Enum.Parse is case-sensitive here.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://services.kipicam.example/activation/check")]
        public string ApplicationActivationCheckingUri
        {
            get { return (string)this["ApplicationActivationCheckingUri"]; }
        }

        /// <summary>
        /// WebRequestService's registration methods post form values and treat only a trimmed
        /// response of exactly OK as success.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://services.kipicam.example/registration/send-code")]
        public string RegistrationSendCheckingCodeWebServiceUri
        {
            get { return (string)this["RegistrationSendCheckingCodeWebServiceUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://services.kipicam.example/registration/validate-code")]
        public string RegistrationValidateCheckingCodeWebServiceUri
        {
            get { return (string)this["RegistrationValidateCheckingCodeWebServiceUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://download.kipicam.example/update")]
        public string ApplicationUpdateFolderPrimaryUri
        {
            get { return (string)this["ApplicationUpdateFolderPrimaryUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://download2.kipicam.example/update")]
        public string ApplicationUpdateFolderSecondaryUri
        {
            get { return (string)this["ApplicationUpdateFolderSecondaryUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("KipicamSetup_")]
        public string ApplicationUpdateInstallerPrefixName
        {
            get { return (string)this["ApplicationUpdateInstallerPrefixName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue(".exe")]
        public string ApplicationUpdateInstallerExtension
        {
            get { return (string)this["ApplicationUpdateInstallerExtension"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://www.kipicam.example/documentation")]
        public string UserGuideAndDocumentationUri
        {
            get { return (string)this["UserGuideAndDocumentationUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://www.kipicam.example/")]
        public string EditorUri
        {
            get { return (string)this["EditorUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://www.facebook.com/")]
        public string FacebookUri
        {
            get { return (string)this["FacebookUri"]; }
        }
        [ApplicationScopedSetting]
        [DefaultSettingValue("FINAL")]
        public string ApplicationVersionType
        {
            get { return (string)this["ApplicationVersionType"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://www.kipicam.example/report-bug")]
        public string ReportBugUri
        {
            get { return (string)this["ReportBugUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://www.kipicam.example/survey")]
        public string AppSurveyUri
        {
            get { return (string)this["AppSurveyUri"]; }
        }

        /// <summary>
        /// UserBlackListedServiceUtils downloads an XML list of UserBlackListed from this address;
        /// if the download fails, the previously saved list is used instead.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://services.kipicam.example/blacklist")]
        public string UsersBlackListWebServiceUri
        {
            get { return (string)this["UsersBlackListWebServiceUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("version.txt")]
        public string ApplicationUpdateVersionFileName
        {
            get { return (string)this["ApplicationUpdateVersionFileName"]; }
        }
    }
}
