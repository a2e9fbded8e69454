/*
 * Contract for application-wide data: lookup of the supported cultures by id or by language and
 * country codes, and loading and saving of user infos, beta tester infos and black-listed users.
 * Each Get pairs with a Save of the same entity.
 */
using System.Collections.Generic;
using BusinessEntities.TransverseEntities;

namespace BusinessLogicLayer.TransverseBLL
{
    /// <summary>
    /// Logique transverse : cultures, utilisateur, béta testeur et liste noire
    /// </summary>
    public interface ITransverseLogic
    {
        List<CultureEntity> GetAllCultures();
        CultureEntity GetCultureById(int cultureId);
        CultureEntity GetCultureByLanguageCodeAndCountryCode(string languageCode, string countryCode);

        AppUserInfosEntity GetUserInfos();
        void SaveUserInfos(AppUserInfosEntity user);
        BetaTesterInfosDataEntity GetBetaTesterInfos();
        void SaveBetaTesterInfos(BetaTesterInfosDataEntity betaTester);

        List<UserBlackListed> GetUsersBlackListed();
        void SaveUsersBlackListed(List<UserBlackListed> usersBlackListed);
    }
}
