/*
 * Event arguments that carry the camera profile a handler is asked to delete; the profile is set
 * once in the constructor and exposed read-only.
 */
using System;
using BusinessEntities.WebcamEntities;

namespace Home.Common
{
    public class DeleteCamProfileAskedEventArgs : EventArgs
    {
        private CameraProfileEntity _profileToDelete;

        public DeleteCamProfileAskedEventArgs(CameraProfileEntity profileToDelete)
        {
            this._profileToDelete = profileToDelete;
        }

        public CameraProfileEntity ProfileToDelete
        {
            get 
            {
                return this._profileToDelete;
            }
        }
    }
}
