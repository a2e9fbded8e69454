using System;
using BusinessEntities.TransverseEntities;
using Home.Common;

namespace Home.ViewModels
{
    /// <summary>
    /// ViewModel du Kipicam mode SPY configuration
    /// </summary>
    internal class SpyModeConfigViewModel : BaseViewModel
    {
        /// <summary>
        /// Instance du ViewModel
        /// </summary>
        /// <param name="currentUser">L'utilisateur (contrôleur) du KipiCam mode SPY</param>
        public SpyModeConfigViewModel(UserInfosEntity currentUser)
        {
            if (currentUser == null)
                throw new NullReferenceException("SpyModeConfigViewModel currentUser = null");

            _currentUser = currentUser;
        }

        #region Champs privés

        // User
        private UserInfosEntity _currentUser;

        #endregion

        #region Propriétés

        /// <summary>
        /// L'utilisateur du KipiCam mode SPY
        /// </summary>        
        public UserInfosEntity CurrentUser
        {
            get { return _currentUser; }
            set
            {
                _currentUser = value;
                OnPropertyChanged("CurrentUser");
            }
        }

        #endregion
    }
}
