/*
 * Concrete user-info type that adds no members to UserInfosEntity.
 */
namespace BusinessEntities.TransverseEntities
{
    public class AppUserInfosEntity : UserInfosEntity
    {
        public AppUserInfosEntity()
        {

        }
    }
}
