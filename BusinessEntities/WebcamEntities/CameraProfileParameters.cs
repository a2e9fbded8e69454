/*
 * Groups the capture settings of a camera profile: a resolution, a trigger mode, a
 * motion-detection sensitivity, a periodic delay and two sound-related flags. It does nothing
 * beyond storing them.
 */
using System;

namespace BusinessEntities.WebcamEntities
{
    public class CameraProfileParameters
    {
        #region private member variable declarations
        /// <summary>
        /// Holds a CameraResolution reference that stays null until assigned, since the constructor
        /// sets nothing.
        /// </summary>
        private CameraResolution _resolution;
        private TransfertTriggerMode _triggerMode;
        /// <summary>
        /// Accepts any int, including zero or negative values. This class enforces no range or
        /// unit, and the same holds for PeriodicDelay below.
        /// </summary>
        private int _motionDetectionSensitivity;
        private int _periodicDelay;
        /// <summary>
        /// The two flags are stored independently; nothing here stops IsSoundless and
        /// WithSirenAlarm from both being true.
        /// </summary>
        private Boolean _IsSoundless;
        private Boolean _WithSirenAlarm;
        #endregion

        #region constructor
        public CameraProfileParameters()
        {
        }
        #endregion

        #region public properties
        public CameraResolution Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

        public TransfertTriggerMode TriggerMode
        {
            get { return _triggerMode; }
            set { _triggerMode = value; }
        }

        public int MotionDetectionSensitivity
        {
            get { return _motionDetectionSensitivity; }
            set { _motionDetectionSensitivity = value; }
        }

        public int PeriodicDelay
        {
            get { return _periodicDelay; }
            set { _periodicDelay = value; }
        }

        public Boolean IsSoundless
        {
            get { return _IsSoundless; }
            set { _IsSoundless = value; }
        }

        public Boolean WithSirenAlarm
        {
            get { return _WithSirenAlarm; }
            set { _WithSirenAlarm = value; }
        }
        #endregion
    }
}
