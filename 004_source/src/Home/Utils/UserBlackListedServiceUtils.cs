using System.Collections.Generic;
using System.Linq;
using BusinessEntities.TransverseEntities;

namespace Home.Utils
{
    /// <summary>
    /// Liste noire de l'utilisateur courant
    /// </summary>
    public static class UserBlackListedServiceUtils
    {
        #region Properties

        /// <summary>
        /// Entrées de la liste noire qui concernent l'utilisateur courant
        /// </summary>
        public static List<UserBlackListed> BlackListInfoOfCurrentUser { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Type (blocage avant avertissement) et message de la liste noire de l'utilisateur courant pour la fonctionnalité ; null si elle n'y est pas
        /// </summary>
        public static KeyValuePair<BlackListType, string>? GetBlackListInfoOfCurrentUserByFunctionality(BlackListFunctionality functionality)
        {
            UserBlackListed entry = (BlackListInfoOfCurrentUser ?? new List<UserBlackListed>())
                .Where(b => b.Fonctionality == functionality).OrderByDescending(b => b.Type).FirstOrDefault();
            if (entry == null)
            {
                return null;
            }
            return new KeyValuePair<BlackListType, string>(entry.Type, entry.Message);
        }

        #endregion
    }
}
