/*
 * Event data for a detection on one camera profile: the profile's id and name and the captured
 * Bitmap, all fixed at construction.
 */
using System;
using System.Drawing;

namespace Home.Common
{
    /// <summary>
    /// Mouvement détecté sur un profil : l'image prise
    /// </summary>
    public class MotionDetectedEventArgs : EventArgs
    {
        public MotionDetectedEventArgs(int cameraProfileIdConcerned, string cameraProfileName, Bitmap capturedImage)
        {
            this.CameraProfileIdConcerned = cameraProfileIdConcerned;
            this.CameraProfileName = cameraProfileName;
            this.CapturedImage = capturedImage;
        }

        public int CameraProfileIdConcerned { get; private set; }

        public string CameraProfileName { get; private set; }

        /// <summary>
        /// The Bitmap is stored as the reference given, so the sender and handlers share the same
        /// instance.
        /// </summary>
        public Bitmap CapturedImage { get; private set; }
    }
}
