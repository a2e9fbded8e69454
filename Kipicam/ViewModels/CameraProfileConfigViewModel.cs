/*
 * Binds a profile-editing form directly onto a CameraProfileEntity: setters write into the profile
 * and its Parameters at once, so the caller's object changes while the user edits. The Selected
 * getters map the profile's current device, resolution and trigger mode back to the matching
 * instance in the supplied lists, by Path or Id, so a list control can show the selection even
 * when the profile holds a different object. Name validity and the motion-detection flag are
 * derived and are re-notified whenever the values they depend on change.
 */
using System.Collections.Generic;
using System.Linq;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.WebcamBLL;
using Home.Common;

namespace Home.ViewModels
{
    /// <summary>
    /// ViewModel de la configuration d'un profil webcam (le profil est modifié directement)
    /// </summary>
    internal class CameraProfileConfigViewModel : BaseViewModel
    {
        #region Fields

        private readonly CameraProfileEntity _profile;
        private readonly List<string> _otherProfileNames;

        #endregion

        #region Constructor

        /// <param name="profile">Profil à configurer</param>
        /// <param name="otherProfileNames">Noms des autres profils (le nom doit être unique)</param>
        public CameraProfileConfigViewModel(CameraProfileEntity profile, List<string> otherProfileNames, List<CameraDeviceEntity> devices, List<CameraResolution> resolutions, List<TransfertTriggerMode> triggerModes)
        {
            this._profile = profile;
            this._otherProfileNames = otherProfileNames;
            this.Devices = devices;
            this.Resolutions = resolutions;
            this.TriggerModes = triggerModes;
        }

        #endregion

        #region Properties

        public CameraProfileEntity Profile
        {
            get { return this._profile; }
        }

        public List<CameraDeviceEntity> Devices { get; private set; }

        public List<CameraResolution> Resolutions { get; private set; }

        public List<TransfertTriggerMode> TriggerModes { get; private set; }

        /// <summary>
        /// Nom du profil, unique parmi les autres profils
        /// </summary>
        public string ProfileName
        {
            get { return this._profile.Name; }
            set
            {
                // Trimmed before storing, so " Cam " and "Cam" compare equal in the uniqueness
                // check; null stays null.
                this._profile.Name = value == null ? null : value.Trim();
                this.OnPropertyChanged("ProfileName");
                // IsValidProfileName has no setter, so it must be raised here or bindings would
                // keep showing the old validity.
                this.OnPropertyChanged("IsValidProfileName");
            }
        }

        public bool IsValidProfileName
        {
            // List.Contains uses case-sensitive equality: "cam" is valid when another profile is
            // named "Cam".
            get { return !string.IsNullOrEmpty(this._profile.Name) && !this._otherProfileNames.Contains(this._profile.Name); }
        }

        public CameraDeviceEntity SelectedDevice
        {
            // Returns null when the profile's device path is not in Devices, leaving no item
            // selected.
            get { return this._profile.Device == null ? null : this.Devices.FirstOrDefault(d => d.Path == this._profile.Device.Path); }
            set { this._profile.Device = value; }
        }

        public CameraResolution SelectedResolution
        {
            // Profile.Parameters is dereferenced without a check here and in the other
            // trigger-mode and resolution members, so it must be non-null.
            get { return this._profile.Parameters.Resolution == null ? null : this.Resolutions.FirstOrDefault(r => r.Id == this._profile.Parameters.Resolution.Id); }
            set { this._profile.Parameters.Resolution = value; }
        }

        public TransfertTriggerMode SelectedTriggerMode
        {
            get { return this._profile.Parameters.TriggerMode == null ? null : this.TriggerModes.FirstOrDefault(t => t.Id == this._profile.Parameters.TriggerMode.Id); }
            set
            {
                this._profile.Parameters.TriggerMode = value;
                // Raised so that controls bound to the motion-detection flag update when the
                // trigger mode changes.
                this.OnPropertyChanged("IsMotionDetectionTriggerMode");
            }
        }

        /// <summary>
        /// La sensibilité ne sert qu'à la détection de mouvement, le délai qu'à la capture périodique
        /// </summary>
        public bool IsMotionDetectionTriggerMode
        {
            get { return this._profile.Parameters.TriggerMode != null && this._profile.Parameters.TriggerMode.Id == WebcamLogic.MotionDetectionTriggerModeId; }
        }

        #endregion
    }
}
