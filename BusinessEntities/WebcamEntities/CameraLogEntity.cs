/*
 * Records one capture for a camera profile: its date, a rolling id, and three flags showing
 * whether it was sent by FTP, locally or by email.
 */
using System;

namespace BusinessEntities.WebcamEntities
{
    public class CameraLogEntity
    {
        /// <summary>
        /// Refers to the profile by its int id rather than holding a CameraProfileEntity reference.
        /// </summary>
        private int _CameraProfileId;
        private int _LogId;
        /// <summary>
        /// Nullable, so a new log has no capture date until one is set. The other fields default to
        /// 0 or false instead.
        /// </summary>
        private Nullable<DateTime> _CaptureDate;
        private long _CaptureRollingId;
        /// <summary>
        /// The three sent flags start false and are independent of each other, so any combination
        /// of them can be true.
        /// </summary>
        private Boolean _IsFtpSent;
        private Boolean _IsLocalSent;
        private Boolean _IsEmailSent;

        #region constructor
        public CameraLogEntity()
        {
        }
        #endregion

        #region public properties
        public int CameraProfileId
        {
            get { return _CameraProfileId; }
            set { _CameraProfileId = value; }
        }
        public int LogId
        {
            get { return _LogId; }
            set { _LogId = value; }
        }
        public Nullable<DateTime> CaptureDate
        {
            get { return _CaptureDate; }
            set { _CaptureDate = value; }
        }
        public long CaptureRollingId
        {
            get { return _CaptureRollingId; }
            set { _CaptureRollingId = value; }
        }
        public Boolean IsFtpSent
        {
            get { return _IsFtpSent; }
            set { _IsFtpSent = value; }
        }
        public Boolean IsLocalSent
        {
            get { return _IsLocalSent; }
            set { _IsLocalSent = value; }
        }
        public Boolean IsEmailSent
        {
            get { return _IsEmailSent; }
            set { _IsEmailSent = value; }
        }
        #endregion
    }
}
