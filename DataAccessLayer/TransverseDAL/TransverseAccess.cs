/*
 * Stores the transverse records as XML files through XmlSerializer, creating a new serializer for
 * the entity type on each call. Instance hands out a single shared object that is created lazily
 * under a lock. The interface methods are implemented explicitly, so callers must reach them
 * through an ITransverseAccess reference. Each save replaces the named file. Each load returns a
 * new empty entity or list when the file does not exist, instead of throwing.
 */
#region using

using DataAccessLayer.TransverseDAL;
using BusinessEntities.TransverseEntities;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;

#endregion

namespace DataAccessLayer.TransverseDAL
{   
	//SINGLETON

	public sealed class TransverseAccess : ITransverseAccess
	{
		/// <summary>
		/// Stays null until Instance is first read, and the same object is then returned for the
		/// life of the process.
		/// </summary>
		static TransverseAccess instance = null;		
		/// <summary>
		/// Private, so the only way to get an object is through Instance.
		/// </summary>
		TransverseAccess()
		{
		}
		static readonly object padlock = new object();		
		public static TransverseAccess Instance
		{
			get
			{
				// Locking around the null check means two threads reading Instance for the first
				// time at once still create only one object. Only this creation step is locked
				// here, while the file methods below take no lock.
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new TransverseAccess();						
					}
					return instance;
				}
			}
		}

        #region Serialization

        #region AppUserInfosEntity

        /// <summary>
        /// The StreamWriter creates the file or truncates an existing one, so the previous content
        /// is fully replaced. Disposing it at the end of the using block flushes the XML to disk.
        /// </summary>
        void ITransverseAccess.SerializeAppUserInfoDataEntity(AppUserInfosEntity entity, string filename)
        {
            XmlSerializer writer = new XmlSerializer(typeof(AppUserInfosEntity));

            using (StreamWriter file = new StreamWriter(filename))
            {
                writer.Serialize(file, entity);
            }
        }

        AppUserInfosEntity ITransverseAccess.DeserializeAppUserInfoDataEntity(string filename)
        {            
            // A missing file counts as "nothing saved yet", so a first run gets default values
            // rather than a FileNotFoundException. A file that exists but holds malformed XML
            // still makes Deserialize throw an InvalidOperationException.
            if (File.Exists(filename))
            {
                XmlSerializer reader = new XmlSerializer(typeof(AppUserInfosEntity));
                using (StreamReader file = new StreamReader(filename))
                {
                    return reader.Deserialize(file) as AppUserInfosEntity;
                }
            }
            else
            {
                // The entity comes back with whatever values its parameterless constructor sets.
                return new AppUserInfosEntity();
            }
        }
        #endregion

        #region BetaTesterInfosDataEntity

        void ITransverseAccess.SerializeBetaTesterInfoDataEntity(BetaTesterInfosDataEntity entity, string filename)
        {
            XmlSerializer writer = new XmlSerializer(typeof(BetaTesterInfosDataEntity));

            using (StreamWriter file = new StreamWriter(filename))
            {
                writer.Serialize(file, entity);
            }
        }

        BetaTesterInfosDataEntity ITransverseAccess.DeserializeBetaTesterInfoDataEntity(string filename)
        {            
            if (File.Exists(filename))
            {
                XmlSerializer reader = new XmlSerializer(typeof(BetaTesterInfosDataEntity));
                using (StreamReader file = new StreamReader(filename))
                {
                    return reader.Deserialize(file) as BetaTesterInfosDataEntity;
                }
            }
            else
            {
                return new BetaTesterInfosDataEntity();
            }
        }

        #endregion

        #region UserBlackListed

        /// <summary>
        /// Because the whole list is serialized as one document, the root element is
        /// XmlSerializer's generated ArrayOfUserBlackListed. Loading must therefore use the same
        /// List&lt;UserBlackListed&gt; type.
        /// </summary>
        void ITransverseAccess.SerializeUsersBlackListedDataEntity(List<UserBlackListed> entities, string filename)
        {
            XmlSerializer writer = new XmlSerializer(typeof(List<UserBlackListed>));

            using (StreamWriter file = new StreamWriter(filename))
            {
                writer.Serialize(file, entities);
            }
        }

        List<UserBlackListed> ITransverseAccess.DeserializeUsersBlackListedDataEntity(string filename)
        {
            if (File.Exists(filename))
            {
                XmlSerializer reader = new XmlSerializer(typeof(List<UserBlackListed>));
                using (StreamReader file = new StreamReader(filename))
                {
                    return reader.Deserialize(file) as List<UserBlackListed>;
                }
            }
            else
            {
                // An absent file reads as an empty blacklist, so callers can enumerate the result
                // without a null check.
                return new List<UserBlackListed>();
            }
        }

        #endregion
        
        #endregion
    }
}
