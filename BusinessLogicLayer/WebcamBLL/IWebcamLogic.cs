/*
 * Contract of the webcam module: storage and creation of camera profiles, transfer parameters with
 * FTP and LAN connection tests, cleanup of the capture log and temporary images, and start and
 * stop of the background capture service. Events carry results back to the caller: requests to
 * capture an image, connection state changes and the demo limit. Motion detection runs the other
 * way, with the caller pushing an image in through AlertMotionDetected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BusinessEntities.TransverseEntities;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.Common;
using ConstantLayer.Constants;

namespace BusinessLogicLayer.WebcamBLL
{
    /// <summary>
    /// Logique du module webcam : profils, paramètres de transfert, service de capture et de transfert des images
    /// </summary>
    public interface IWebcamLogic
    {
        #region Events

        event EventHandler<ConnectionStateChangedEventArgs> OnConnectionStateChanged;
        /// <summary>
        /// In WebcamLogic the handler takes the picture into the given file path and sets
        /// IsCaptureDone; only then is the image stored and transferred.
        /// </summary>
        event EventHandler<CaptureImageAskedEventArgs> OnCaptureImageAsked;
        event EventHandler<EventArgs> OnDemoLimitReached;

        #endregion

        #region Properties

        bool IsFullVersionNotActivated { get; set; }
        List<UserBlackListed> BlackListInfoOfCurrentUser { get; set; }
        List<CameraResolution> CameraResolutionsAvailable { get; }
        List<TransfertTriggerMode> TransfertTriggerModesAvailable { get; }
        bool IsFtpTransfertParametersSetted { get; }
        bool IsSmtpTransfertParametersSetted { get; }
        bool IsLanTransfertParametersSetted { get; }
        bool IsWebcamThreadServiceRunning { get; }
        string TempImagesDirectoryPath { get; }

        #endregion

        #region Methods

        List<CameraProfileEntity> GetCameraProfiles();
        void SaveCameraProfiles(List<CameraProfileEntity> profiles);
        CameraProfileEntity CreateNewCameraProfile(string defaultName, List<string> existingNames);
        void AlertCameraProfilesChanged();
        List<CameraDeviceEntity> GetCameraDevicesConnected();

        CameraTransfertParameters GetTransfertParameters();
        void SaveTransfertParameters(CameraTransfertParameters parameters);
        ConnectionState TestFtpConnectionParameters(CameraTransfertParameters parameters);
        ConnectionState TestLanConnectionParameters(CameraTransfertParameters parameters);
        /// <summary>
        /// The caller owns the returned connection and must dispose it to close it.
        /// </summary>
        NetworkConnection GetNetworkConnection(CameraTransfertParameters parameters);

        void DeleteWebcamLogFile();
        void DeleteOldTempImages(int conservationNumberOfDays);

        void StartWebcamServices();
        void StopWebcamServices();
        void AlertMotionDetected(int cameraProfileId, Bitmap capturedImage, DateTime captureDatetime);

        #endregion
    }
}
