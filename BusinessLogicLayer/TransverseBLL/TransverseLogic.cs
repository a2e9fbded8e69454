/*
 * Implements ITransverseLogic. Cultures come from a fixed in-memory list of two entries, while
 * user, beta tester and black list data are read and written through the shared TransverseAccess
 * instance as files in one data folder. The constructor builds and creates that folder under the
 * roaming application data path, so every later Get or Save only combines a fixed file name with
 * it. Culture lookups return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BusinessEntities.TransverseEntities;
using DataAccessLayer.TransverseDAL;

namespace BusinessLogicLayer.TransverseBLL
{
    /// <summary>
    /// Logique transverse : les fichiers sont dans %AppData%\[appDataFolderName]\[dataFolderName]
    /// </summary>
    public class TransverseLogic : ITransverseLogic
    {
        #region Fields

        /// <summary>
        /// One file per entity; data saved under a different file name is not seen by the Get
        /// methods.
        /// </summary>
        private const string UserInfosFileName = "UserInfos.xml";
        private const string BetaTesterInfosFileName = "BetaTesterInfos.xml";
        private const string UsersBlackListedFileName = "UsersBlackListed.xml";

        // Cultures disponibles : une par dictionnaire de langue de l'application
        private static readonly List<CultureEntity> _cultures = new List<CultureEntity>
        {
            new CultureEntity(1, new LanguageEntity("fr", "Français"), new CountryEntity("FR", "France")),
            new CultureEntity(2, new LanguageEntity("en", "English"), new CountryEntity("US", "United States"))
        };

        /// <summary>
        /// Singleton from the data access layer, so every instance of this class shares the same
        /// accessor.
        /// </summary>
        private readonly ITransverseAccess _transverseAccess = TransverseAccess.Instance;
        private readonly string _dataFolderPath;

        #endregion

        #region Constructor

        public TransverseLogic(string appDataFolderName, string dataFolderName)
        {
            // For example, "App" and "Data" give %AppData%\App\Data.
            this._dataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appDataFolderName, dataFolderName);
            // CreateDirectory does nothing when the folder exists and creates missing parents, so
            // construction works on first and later runs alike.
            Directory.CreateDirectory(this._dataFolderPath);
        }

        #endregion

        #region Cultures

        public List<CultureEntity> GetAllCultures()
        {
            // Returns a new list so callers can add or remove items without altering the static
            // one; the culture entities themselves are the same objects.
            return new List<CultureEntity>(_cultures);
        }

        public CultureEntity GetCultureById(int cultureId)
        {
            // Returns null for an id not in the list, e.g. 3.
            return _cultures.FirstOrDefault(c => c.Id == cultureId);
        }

        public CultureEntity GetCultureByLanguageCodeAndCountryCode(string languageCode, string countryCode)
        {
            // Both codes are compared without case: ("EN", "us") finds culture 2, while ("en",
            // "GB") returns null because the country must match too.
            return _cultures.FirstOrDefault(c => string.Equals(c.Language.Code, languageCode, StringComparison.OrdinalIgnoreCase)
                                              && string.Equals(c.Country.Code2, countryCode, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Users

        public AppUserInfosEntity GetUserInfos()
        {
            return this._transverseAccess.DeserializeAppUserInfoDataEntity(this.getFilePath(UserInfosFileName));
        }

        public void SaveUserInfos(AppUserInfosEntity user)
        {
            this._transverseAccess.SerializeAppUserInfoDataEntity(user, this.getFilePath(UserInfosFileName));
        }

        public BetaTesterInfosDataEntity GetBetaTesterInfos()
        {
            return this._transverseAccess.DeserializeBetaTesterInfoDataEntity(this.getFilePath(BetaTesterInfosFileName));
        }

        public void SaveBetaTesterInfos(BetaTesterInfosDataEntity betaTester)
        {
            this._transverseAccess.SerializeBetaTesterInfoDataEntity(betaTester, this.getFilePath(BetaTesterInfosFileName));
        }

        #endregion

        #region Black list

        public List<UserBlackListed> GetUsersBlackListed()
        {
            return this._transverseAccess.DeserializeUsersBlackListedDataEntity(this.getFilePath(UsersBlackListedFileName));
        }

        public void SaveUsersBlackListed(List<UserBlackListed> usersBlackListed)
        {
            this._transverseAccess.SerializeUsersBlackListedDataEntity(usersBlackListed, this.getFilePath(UsersBlackListedFileName));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Every entity file path is built here from the folder set in the constructor.
        /// </summary>
        private string getFilePath(string fileName)
        {
            return Path.Combine(this._dataFolderPath, fileName);
        }

        #endregion
    }
}
