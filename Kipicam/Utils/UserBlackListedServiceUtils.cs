using System;
using System.Collections.Generic;
using System.Linq;
using BusinessEntities.TransverseEntities;
using BusinessLogicLayer.TransverseBLL;
using BusinessLogicLayer.Utils;
using Home.Properties;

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
        /// Rafraichit le fichier de la liste noire depuis le service de l'éditeur (le fichier enregistré sert s'il est injoignable)
        /// et en retient les entrées de l'utilisateur courant
        /// </summary>
        public static void LoadBlackListOfCurrentUser(UserInfosEntity currentUser)
        {
            ITransverseLogic transverseLogic = new TransverseLogic(Settings.Default.AppDataFolderName, Settings.Default.DataFolderName);
            try
            {
                transverseLogic.SaveUsersBlackListed(WebRequestService.GetUsersBlackListed(Settings.Default.UsersBlackListWebServiceUri));
            }
            catch (Exception ex)
            {
                LoggerService.Log(LogModule.KERNEL, LogType.WARNING, string.Format("Black list not refreshed : {0}", ex.Message));
            }
            BlackListInfoOfCurrentUser = transverseLogic.GetUsersBlackListed().Where(b => b.AppId == currentUser.Id).ToList();
        }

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
