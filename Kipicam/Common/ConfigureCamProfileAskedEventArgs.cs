/*
 * Event data carrying the camera profile a handler is asked to configure; the profile is set once
 * in the constructor and cannot be replaced afterwards.
 */
using System;
using BusinessEntities.WebcamEntities;

namespace Home.Common
{
    /// <summary>
    /// Demande de configuration d'un profil
    /// </summary>
    public class ConfigureCamProfileAskedEventArgs : EventArgs
    {
        public ConfigureCamProfileAskedEventArgs(CameraProfileEntity profileToConfig)
        {
            this.ProfileToConfig = profileToConfig;
        }

        public CameraProfileEntity ProfileToConfig { get; private set; }
    }
}
