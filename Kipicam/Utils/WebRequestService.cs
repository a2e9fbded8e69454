using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using BusinessEntities.TransverseEntities;
using Home.Properties;

namespace Home.Utils
{
    /// <summary>
    /// Appels HTTP aux services de l'éditeur (inscription, activation, compte SMTP par défaut, liste noire) : les réponses sont du texte
    /// </summary>
    public static class WebRequestService
    {
        #region Methods

        /// <summary>
        /// Demande l'envoi du code de vérification de l'inscription à l'adresse email de l'utilisateur ; true si le code est envoyé
        /// </summary>
        public static bool SendRegistrationCheckingCode(string uri, UserInfosEntity user, bool isFirstSending)
        {
            return post(uri, new NameValueCollection
            {
                { "id", user.Id.ToString() },
                { "pseudo", user.Pseudo },
                { "email", user.Email },
                { "cultureId", user.CultureId.ToString() },
                { "first", isFirstSending.ToString() }
            }) == "OK";
        }

        /// <summary>
        /// Vérifie le code saisi par l'utilisateur ; true s'il est valide
        /// </summary>
        public static bool ValidateRegistrationCheckingCode(string uri, UserInfosEntity user)
        {
            return post(uri, new NameValueCollection { { "id", user.Id.ToString() }, { "email", user.Email }, { "code", user.Code } }) == "OK";
        }

        /// <summary>
        /// Fait vérifier la clé d'activation par le service d'activation (exception si le service est injoignable)
        /// </summary>
        public static ActivationKeyValidationResult ValidateActivationKey(string uri, UserInfosEntity user, string activationKey)
        {
            string result = post(uri, new NameValueCollection
            {
                { "id", user.Id.ToString() },
                { "email", user.Email },
                { "key", activationKey },
                { "computer", Environment.MachineName }
            });
            return (ActivationKeyValidationResult)Enum.Parse(typeof(ActivationKeyValidationResult), result);
        }

        /// <summary>
        /// Retourne le prochain compte SMTP par défaut à utiliser : nom d'utilisateur et adresse email de l'expéditeur
        /// </summary>
        public static KeyValuePair<string, string> GetNextSmtpDefaultUsernameAndEmailAddressFromByWebRequest(Settings appConfigSettings)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                string[] account = client.DownloadString(appConfigSettings.SmtpDefaultAccountWebServiceUri).Split('\n');
                return new KeyValuePair<string, string>(account[0].Trim(), account[1].Trim());
            }
        }

        /// <summary>
        /// Retourne la liste noire publiée par le service de l'éditeur
        /// </summary>
        public static List<UserBlackListed> GetUsersBlackListed(string uri)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            using (StringReader blackList = new StringReader(client.DownloadString(uri)))
            {
                return (List<UserBlackListed>)new XmlSerializer(typeof(List<UserBlackListed>)).Deserialize(blackList);
            }
        }

        private static string post(string uri, NameValueCollection values)
        {
            using (WebClient client = new WebClient())
            {
                return Encoding.UTF8.GetString(client.UploadValues(uri, values)).Trim();
            }
        }

        #endregion
    }
}
