/*
 * Declares how three transverse records are saved to and loaded from a named file: beta tester
 * info, app user info and the list of blacklisted users. Each record has a matching serialize and
 * deserialize method.
 */
using BusinessEntities.TransverseEntities;
using System.Collections.Generic;

namespace DataAccessLayer.TransverseDAL
{
	public interface ITransverseAccess
    {
        void SerializeBetaTesterInfoDataEntity(BetaTesterInfosDataEntity entity, string filename);
        void SerializeAppUserInfoDataEntity(AppUserInfosEntity entity, string filename);
        void SerializeUsersBlackListedDataEntity(List<UserBlackListed> entities, string filename);

        BetaTesterInfosDataEntity DeserializeBetaTesterInfoDataEntity(string filename);
        AppUserInfosEntity DeserializeAppUserInfoDataEntity(string filename);
        List<UserBlackListed> DeserializeUsersBlackListedDataEntity(string filename);
    }
}
