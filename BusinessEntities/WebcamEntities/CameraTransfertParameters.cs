/*
 * Mutable settings holder that groups image storage and naming options with connection details for
 * FTP, SMTP and LAN destinations. It has no logic, so nothing validates ports, counts or
 * addresses, and every property keeps its type default (null, zero or false) until set.
 */
using System;

namespace BusinessEntities.WebcamEntities
{
    public class CameraTransfertParameters
    {
        public StorageMode ImageStorageMode { get; set; }
        /// <summary>
        /// No range is enforced here, so zero or negative values pass through unchanged.
        /// </summary>
        public int MaxRollingNumber { get; set; }
        public Boolean ImageFilenameWithOutProfileNamePrefix { get; set; }
        public NamingRule ImageFileNamingRule { get; set; }
        public int ElapsedTimeBeforeLaunchTriggersSeconds { get; set; }

        public string FtpServerName { get; set; }
        public string FtpUsername { get; set; }
        public string FtpPasswordEncrypted { get; set; }
        public string FtpDirectory { get; set; }
        public int FtpPort { get; set; }

        public string SmtpServerName { get; set; }
        public string SmtpUsername { get; set; }
        public string SmtpPasswordEncrypted { get; set; }
        public int SmtpPort { get; set; }
        public Boolean SmtpEnableSSL { get; set; }
        public string SmtpEmailAddressFrom { get; set; }
        public string SmtpEmailAddressTo { get; set; }
        public Boolean SmtpAttachImageOnEmailWhenMotionAlert { get; set; }
        public Boolean SmtpUsePersonnalServer { get; set; }

        public string LanComputer { get; set; }
        public string LanUsername { get; set; }
        public string LanPasswordEncrypted { get; set; }
        public string LanDirectory { get; set; }
    }
}
