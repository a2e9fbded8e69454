/*
 * Reads and writes the webcam data as XML files through XmlSerializer, behind a single lazily
 * created instance. One lock object guards both the creation of the instance and the body of every
 * file method. This means reads and writes made through this object never overlap, even across
 * different files. Loads of profiles, logs and transfer parameters fall back to defaults when the
 * file is missing. The two lists of available options are read without that check.
 */
#region using

using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using BusinessEntities.WebcamEntities;

#endregion

namespace DataAccessLayer.WebcamDAL
{  	
	public sealed class WebcamAccess : IWebcamAccess
	{
		#region Singleton
		/// <summary>
		/// Stays null until Instance is first read. The private constructor below leaves Instance
		/// as the only way to obtain the object.
		/// </summary>
		static WebcamAccess instance = null;		
		WebcamAccess()
		{
		}
		/// <summary>
		/// Shared by Instance and all file methods, so a long read or write also delays any thread
		/// that is reading Instance at the same moment.
		/// </summary>
		static readonly object padlock = new object();		
		public static WebcamAccess Instance
		{
			get
			{
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new WebcamAccess();
					}
					return instance;
				}
			}
		}
		#endregion

        #region Deserialization

        /// <summary>
        /// There is no File.Exists check here, so a missing file makes the StreamReader constructor
        /// throw FileNotFoundException instead of returning an empty list.
        /// </summary>
        List<CameraResolution> IWebcamAccess.GetCameraResolutionsAvailable(string filename)
        {            
            lock (padlock)
            {
                XmlSerializer reader = new XmlSerializer(typeof(List<CameraResolution>));
                using (StreamReader file = new StreamReader(filename))
                {
                    return reader.Deserialize(file) as List<CameraResolution>;
                }
            }
        }

		/// <summary>
		/// A missing file throws here in the same way as in GetCameraResolutionsAvailable.
		/// </summary>
		List<TransfertTriggerMode> IWebcamAccess.GetTransfertTriggerModesAvailable(string filename)
		{
			lock (padlock)
			{
				XmlSerializer reader = new XmlSerializer(typeof(List<TransfertTriggerMode>));
				using (StreamReader file = new StreamReader(filename))
				{
					return reader.Deserialize(file) as List<TransfertTriggerMode>;
				}
			}
		}

        #region Profiles
        void IWebcamAccess.SerializeCameraProfilesEntities(List<CameraProfileEntity> profileEntities, string filename)
        {
            lock (padlock)
            {
                XmlSerializer writer = new XmlSerializer(typeof(List<CameraProfileEntity>));
             
                // Truncates or creates the file. Because the lock is held for the whole write, a
                // concurrent load through this instance cannot see a half-written profile list.
                using (StreamWriter file = new StreamWriter(filename))
                {
                    writer.Serialize(file, profileEntities);
                }
            }
        }

        List<CameraProfileEntity> IWebcamAccess.DeserializeCameraProfilesEntities(string filename)
        {
            lock (padlock)
            {
                // The existence check runs inside the lock, so a save made through this instance
                // cannot slip in between the check and the open.
                if (File.Exists(filename))
                {
                    XmlSerializer reader = new XmlSerializer(typeof(List<CameraProfileEntity>));
                    using (StreamReader file = new StreamReader(filename))
                    {
                        return reader.Deserialize(file) as List<CameraProfileEntity>;
                    }
                }
                else
                {
                    // No saved profiles gives an empty list rather than null.
                    return new List<CameraProfileEntity>();
                }
            }
        }
        #endregion

        #region Logs

        void IWebcamAccess.SerializeCameraLogEntities(List<CameraLogEntity> logEntities, string filename)
        {
            lock (padlock)
            {
                XmlSerializer writer = new XmlSerializer(typeof(List<CameraLogEntity>));

                // Every call rewrites the whole log file from the list passed in. Keeping earlier
                // entries therefore means loading them, adding the new ones and saving the full
                // list.
                using (StreamWriter file = new StreamWriter(filename))
                {
                    writer.Serialize(file, logEntities);
                }
            }
        }

        List<CameraLogEntity> IWebcamAccess.DeserializeCameraLogEntities(string filename)
        {
            lock (padlock)
            {
                if (File.Exists(filename))
                {
                    XmlSerializer reader = new XmlSerializer(typeof(List<CameraLogEntity>));
                    using (StreamReader file = new StreamReader(filename))
                    {
                        return reader.Deserialize(file) as List<CameraLogEntity>;
                    }
                }
                else
                {
                    // An absent log file reads as no entries.
                    return new List<CameraLogEntity>();
                }
            }
        }
        #endregion

        #region CameraTransfertParameters

        void IWebcamAccess.SerializeCameraTransfertParametersEntity(CameraTransfertParameters paramEntity, string filename)
        {
            lock (padlock)
            {
                XmlSerializer writer = new XmlSerializer(typeof(CameraTransfertParameters));

                using (StreamWriter file = new StreamWriter(filename))
                {
                    writer.Serialize(file, paramEntity);
                }
            }
        }

        CameraTransfertParameters IWebcamAccess.DeserializeCameraTransfertParametersEntity(string filename)
        {
            lock (padlock)
            {
                // When the file exists, every field comes from the XML. The defaults below apply
                // only when no file has been saved yet.
                if (File.Exists(filename))
                {
                    XmlSerializer reader = new XmlSerializer(typeof(CameraTransfertParameters));
                    using (StreamReader file = new StreamReader(filename))
                    {
                        return reader.Deserialize(file) as CameraTransfertParameters;
                    }
                }
                else
                {
                    // Fills two fields with fixed starting values; FtpPort 21 is the standard FTP
                    // control port. All other fields keep what the parameterless constructor gives
                    // them.
                    CameraTransfertParameters fileNotFoundParams = new CameraTransfertParameters();
                    fileNotFoundParams.FtpPort = 21;
                    fileNotFoundParams.MaxRollingNumber = 50;
                    return fileNotFoundParams;
                }
            }
        }
        #endregion        
        #endregion
    }
}
