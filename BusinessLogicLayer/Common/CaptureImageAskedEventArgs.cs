using System;

namespace BusinessLogicLayer.Common
{
    /// <summary>
    /// use to notifie a webcam access that he has to take an image
    /// </summary>
    public class CaptureImageAskedEventArgs : EventArgs
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="ProfileIdConcerned">The profile id for which capture is asked</param>
        /// <param name="CaptureFilepath">The capture filepath.</param>
        /// <param name="CaptureHeight">The capture height.</param>
        /// <param name="CaptureWidth">Width of the capture.</param>
        /// <param name="CameraProfileName">Name of the camera profile.</param>
        /// <param name="CaptureDateTime">The capture date and time</param>        
        public CaptureImageAskedEventArgs(int ProfileIdConcerned, string CaptureFilepath, int CaptureHeight, int CaptureWidth, string CameraProfileName, DateTime CaptureDateTime)
        {
            CameraProfileIdConcerned = ProfileIdConcerned;
            CaptureFilePath = CaptureFilepath;
            CaptureImageHeight = CaptureHeight;
            CaptureImageWidth = CaptureWidth;
            CameraProfilename = CameraProfileName;
            CaptureDatetime = CaptureDateTime;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the capture is done.
        /// </summary>        
        public bool IsCaptureDone{ get; set; }
        /// <summary>
        /// The ID of the profile for whom capture is asked.
        /// </summary>        
        public int CameraProfileIdConcerned{ get; private set;}

        /// <summary>
        /// The path to use to capture the image.
        /// </summary>        
        public string CaptureFilePath { get;private set; }

        /// <summary>
        /// The height of the image to capture.
        /// </summary>        
        public int CaptureImageHeight { get;private set; }

        /// <summary>
        /// The width of the image to capture.
        /// </summary>        
        public int CaptureImageWidth { get;private set; }

        /// <summary>
        /// The name of the camera profil for whom the capture is asked
        /// </summary>        
        public string CameraProfilename { get;private set; }

        /// <summary>
        /// Gets the capture datetime.
        /// </summary>        
        public DateTime CaptureDatetime { get;private set; }
    }
   
}
