/*
 * Concrete user-info type whose constructor only calls the protected base constructor.
 */
namespace BusinessEntities.TransverseEntities
{
    public class BetaTesterInfosDataEntity : UserInfosEntity
    {
        public BetaTesterInfosDataEntity()
            : base()
        {

        }
    }
}
