using System;
using BusinessEntities.WebcamEntities;
using ConstantLayer.Constants;

namespace BusinessLogicLayer.Common
{
    /// <summary>
    /// use to indicate that an image file has been sent (so ask for updates)
    /// </summary>
    public class FileSentEventArgs : EventArgs
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="ProfileID">ID of the concerned Profile</param>        
        /// <param name="CaptureDatetime">The datetime of the capture.It can be null (not 0) of IsFileSent is false</param>
        /// <param name="RollingID">The rolling id for image.</param>
        /// <param name="LastLogID">The last log Id.</param>
        /// <param name="IsSent">A flag to determine if the file has been sent</param>
        /// <param name="ConnectionType">Type of the connection.</param>        
        public FileSentEventArgs(int ProfileID, Nullable<DateTime> CaptureDatetime, long RollingID, int LastLogID, bool IsSent, ConnectionType ConnectionType)
        {
            this._CameraProfileId = ProfileID;
            this._CaptureDateTime = CaptureDatetime;
            this._RollingId = RollingID;
            this._LastLogId = LastLogID;
            this._IsFileSent = IsSent;
            this._ConnectionType = ConnectionType;
        }

        /// <summary>
        /// Gets the camera profile id.
        /// </summary>        
        public int CameraProfileId
        {
            get { return this._CameraProfileId; }
        }

        /// <summary>
        /// Gets the capture date time.
        /// </summary>
        /// <value>The capture date time.</value>        
        public Nullable<DateTime> CaptureDateTime
        {
            get { return this._CaptureDateTime; }
        }

        /// <summary>
        /// Gets the rolling id.
        /// </summary>
        /// <value>The rolling id.</value>        
        public long RollingId
        {
            get { return this._RollingId; }
        }

        /// <summary>
        /// Gets the last log id.
        /// </summary>
        /// <value>The last log id.</value>        
        public int LastLogId
        {
            get { return this._LastLogId; }
        }

        /// <summary>
        /// Gets a value indicating whether the file is sent
        /// </summary>        
        public bool IsFileSent
        {
            get { return this._IsFileSent; }
        }

        /// <summary>
        /// Gets the type of the connection.
        /// </summary>
        /// <value>The type of the connection.</value>        
        public ConnectionType ConnectionType
        {
            get { return this._ConnectionType; }
        }


        // The profile ID concerned.
        private readonly int _CameraProfileId;

        /// <summary>
        /// The capture datetime.
        /// </summary>
        private readonly Nullable<DateTime> _CaptureDateTime;

        /// <summary>
        /// The next rolling Id.
        /// </summary>
        private readonly long _RollingId;

        /// <summary>
        /// The last log id.
        /// </summary>
        private readonly int _LastLogId;

        /// <summary>
        /// The flag to determine if the file is send
        /// </summary>
        private readonly bool _IsFileSent;

        /// <summary>
        ///  the type of connection.
        /// </summary>
        private readonly ConnectionType _ConnectionType;
    }
}
