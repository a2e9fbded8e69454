/*
 * Builds the default SMTP settings for a camera transfer. The username and sender address come
 * from a web request and are cached in static fields. The server name, password, port and SSL flag
 * are read from the settings passed in. Each method wraps any failure in a new exception that
 * keeps the original as its inner exception.
 */
using System.Collections.Generic;
using System.Windows;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.Utils;
using Home.Common;
using Home.Properties;

namespace Home.Utils
{
    /// <summary>
    ///  Classe statique utilitaire permettant de retourner les Paramètres du service de transfert utilisés par défaut
    /// </summary>
    public class DefaultCameraTransfertParametersServiceUtils
    {
        #region Champs privés
        
        /// <summary>
        /// Stays cached in the static fields once set, so the web request is only repeated while
        /// this or the sender address is null or empty.
        /// </summary>
        private static string _smtpDefaultUsername;
        private static string _smtpDefaultEmailAddressFrom;

        #endregion


        #region Propriétés

        /// <summary>
        /// Stays null until SetSmtpDefaultUsernameAndEmailAddressFrom has run once.
        /// </summary>
        public static string SmtpDefaultEmailAddressFrom
        {
            get { return _smtpDefaultEmailAddressFrom; }
        }
        #endregion
        /// <summary>
        /// Méthode retournant les Paramètres du service de transfert utilisées par défaut
        /// </summary>
        /// <returns>Retourne les Paramètres du service de transfert utilisées par défaut si elle existent sinon retourne les paramètres par défaut du service</returns>
        internal static CameraTransfertParameters GetDefaultCameraTransfertParameters(Settings appConfigSettings)
        {
            try
            {
                // Must run before the initializer below, because the initializer reads the cached
                // static fields this call fills.
                SetSmtpDefaultUsernameAndEmailAddressFrom(appConfigSettings);

                return new CameraTransfertParameters
                    {
                        SmtpUsername = _smtpDefaultUsername,
                        SmtpEmailAddressFrom = _smtpDefaultEmailAddressFrom,
                        SmtpServerName = appConfigSettings.SmtpDefaultServerName,
                        SmtpPasswordEncrypted = appConfigSettings.SmtpDefaultPassword,
                        SmtpPort = appConfigSettings.SmtpDefaultPort,
                        SmtpEnableSSL = appConfigSettings.SmtpDefaultEnableSSL,                       
                    };
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Impossible de retourner les paramètres de compte SMTP par défaut à utiliser", ex);
            }
        }

        /// <summary>
        /// Set du Username Smtp par défaut
        /// </summary>
        internal static void SetSmtpDefaultUsernameAndEmailAddressFrom(Settings appConfigSettings)
        {
            try
            {                
                // If either value is missing, both are fetched again and both are replaced
                // together.
                if (string.IsNullOrEmpty(_smtpDefaultUsername) || string.IsNullOrEmpty(_smtpDefaultEmailAddressFrom))
                {
                    // The pair's Key becomes the username and its Value becomes the sender
                    // address.
                    KeyValuePair<string, string> smtpDefaultAccount = WebRequestService.GetNextSmtpDefaultUsernameAndEmailAddressFromByWebRequest(appConfigSettings);
                    _smtpDefaultUsername = smtpDefaultAccount.Key;
                    _smtpDefaultEmailAddressFrom = smtpDefaultAccount.Value;
                    // Logs the chosen account only when a new one was fetched, not when the cached
                    // values are reused.
                    LoggerService.Log(LogModule.Utils, LogType.INFORMATION, string.Format("Nom d'utilisateur et adresse email de compte SMTP par défaut définit : {0} - {1}", _smtpDefaultUsername, _smtpDefaultEmailAddressFrom));
                }                
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Impossible de définir le nom d'utilisateur et adresse email de compte SMTP par défaut à utiliser", ex);
            }
        }        
    }
}
