/*
 * Declares how the webcam data is read from and written to named files. It covers the lists of
 * available camera resolutions and transfer trigger modes, which are read-only here, and the
 * camera profiles, camera logs and transfer parameters, which can be both loaded and saved.
 */
using BusinessEntities.WebcamEntities;
using System.Collections.Generic;

namespace DataAccessLayer.WebcamDAL
{
	public interface IWebcamAccess
	{
        // Deserialization
        List<CameraResolution> GetCameraResolutionsAvailable(string filename);
        /// <summary>
        /// Like GetCameraResolutionsAvailable, this has no save counterpart, so the file it reads
        /// must be supplied from outside this interface.
        /// </summary>
        List<TransfertTriggerMode> GetTransfertTriggerModesAvailable(string filename);
        List<CameraProfileEntity> DeserializeCameraProfilesEntities(string filename);
        List<CameraLogEntity> DeserializeCameraLogEntities(string filename);
        CameraTransfertParameters DeserializeCameraTransfertParametersEntity(string filename);

        // Serialization
        void SerializeCameraProfilesEntities(List<CameraProfileEntity> profileEntities, string filename);
        void SerializeCameraLogEntities(List<CameraLogEntity> logEntities, string filename);
        void SerializeCameraTransfertParametersEntity(CameraTransfertParameters paramEntity, string filename);
    }
}
