using System;
using BusinessEntities.WebcamEntities;
using ConstantLayer.Constants;

namespace BusinessLogicLayer.Common
{
    /// <summary>
    /// Contains all relevant parameters to solicit in relation to an image transfert.
    /// </summary>
    public class TransfertImageAskedEventArgs : EventArgs
    {
        /// <summary>
        /// The associated camera profile ID
        /// </summary>
        private readonly int _CameraProfileIdConcerned;

        /// <summary>
        ///   the camera profile name
        /// </summary>
        private readonly string _CameraProfileName;

        /// <summary>
        /// The rolling ID to use for this transfer
        /// </summary>
        private long _CameraNextRollingId;

        /// <summary>
        /// The capture datetime.
        /// </summary>
        private readonly DateTime _CameraCaptureDatetime;

        /// <summary>
        /// The Height of the captured image
        /// </summary>
        private readonly int _CaptureImageHeight;

        /// <summary>
        /// The width of the captured image
        /// </summary>
        private readonly int _CaptureImageWidth;

        /// <summary>
        /// A flag to determine if the image has to be transfert on FTP
        /// </summary>
        private readonly bool _IsFtpTransfertAsked;

        /// <summary>
        /// A flag to determine if the image has to be transfert locally
        /// </summary>
        private readonly bool _IsLocalTransfertAsked;

        /// <summary>
        /// A flag to determine if the image has to be transfert by email
        /// </summary>
        private readonly bool _IsEmailTransfertAsked;

        /// <summary>
        /// The last log created for this camera profile (a positive value if a log exists, -1 otherwise)
        /// </summary>
        private readonly int _LastLogID;


        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="ProfileIdConcerned">The concerned profile ID</param>        
        /// <param name="ProfileName">the profile name</param>
        /// <param name="NextRollingID">The rolling ID to use for the captured image.</param>
        /// <param name="CaptureDatetime">The datetime of the capture.</param>
        /// <param name="CaptureHeight">The height of the image.</param>
        /// <param name="CaptureWidth">The width of the image.</param>
        /// <param name="IsFtpTransfertAsked">A flag to determine if the image has to be transfert on FTP</param>
        /// <param name="IsLocalTransfertAsked">A flag to determine if the image has to be transfert locally</param>
        /// <param name="IsEmailTransfertAsked">A flag to determine if the image has to be transfert by email</param>
        /// <param name="LastLogID">The last log created for this camera profile (a positive value if a log exists, -1 otherwise)</param>        
        public TransfertImageAskedEventArgs(int ProfileIdConcerned, string ProfileName, long NextRollingID, DateTime CaptureDatetime, int CaptureHeight, int CaptureWidth, bool IsFtpTransfertAsked, bool IsLocalTransfertAsked, bool IsEmailTransfertAsked, int LastLogID)
        {
            this._CameraProfileIdConcerned = ProfileIdConcerned;
            this._CameraProfileName = ProfileName;
            this._CameraNextRollingId = NextRollingID;
            this._CameraCaptureDatetime = CaptureDatetime;
            this._CaptureImageHeight = CaptureHeight;
            this._CaptureImageWidth = CaptureWidth;
            this._IsFtpTransfertAsked = IsFtpTransfertAsked;
            this._IsLocalTransfertAsked = IsLocalTransfertAsked;
            this._IsEmailTransfertAsked = IsEmailTransfertAsked;
            this._LastLogID = LastLogID;
        }

        /// <summary>
        /// Gets the camera profile ID concerned.
        /// </summary>
        public int CameraProfileIdConcerned
        {
            get { return this._CameraProfileIdConcerned; }
        }

        /// <summary>
        /// Gets the name of the camera profile.
        /// </summary>
        public string CameraProfileName
        {
            get { return this._CameraProfileName; }
        }

        /// <summary>
        /// Gets or sets the camera next rolling Id.
        /// </summary>        
        public long CameraNextRollingId
        {
            get { return this._CameraNextRollingId; }
            set { this._CameraNextRollingId = value; }
        }

        /// <summary>
        /// Gets the camera capture datetime.
        /// </summary>        
        public DateTime CameraCaptureDatetime
        {
            get { return this._CameraCaptureDatetime; }
        }

        /// <summary>
        /// Gets the height of the capture image.
        /// </summary>        
        public int CaptureImageHeight
        {
            get { return this._CaptureImageHeight; }
        }

        /// <summary>
        /// Gets the width of the capture image.
        /// </summary>        
        public int CaptureImageWidth
        {
            get { return this._CaptureImageWidth; }
        }

        /// <summary>
        /// Gets a value indicating whether the profile user is asking for a FTP transfer
        /// </summary>        
        public bool IsFtpTransfertAsked
        {
            get { return this._IsFtpTransfertAsked; }
        }

        /// <summary>
        /// Gets a value indicating whether the profile user is asking for a local transfer.
        /// </summary>        
        public bool IsLocalTransfertAsked
        {
            get { return this._IsLocalTransfertAsked; }
        }

        /// <summary>
        /// Gets a value indicating whether the profile user is asking for a email transfer.
        /// </summary>        
        public bool IsEmailTransfertAsked
        {
            get { return this._IsEmailTransfertAsked; }
        }

        /// <summary>
        /// Gets the last log identifier.
        /// </summary>        
        public int LastLogId
        {
            get { return this._LastLogID; }
        }
    }
}
