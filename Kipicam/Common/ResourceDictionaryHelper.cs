using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Home.Common
{
    /// <summary>
    /// Accès aux textes du dictionnaire de langue chargé dans les ressources de l'application
    /// </summary>
    public static class ResourceDictionaryHelper
    {
        /// <summary>
        /// Préfixe des textes destinés à la couche métier
        /// </summary>
        private const string BusinessLogicKeyPrefix = "bll";

        /// <summary>
        /// Retourne le texte de la clé dans la langue courante
        /// </summary>
        public static string GetResourceString(string key)
        {
            return Application.Current.TryFindResource(key) as string;
        }

        /// <summary>
        /// Retourne les textes de la couche métier (clés "bll...") dans la langue courante
        /// </summary>
        public static Dictionary<string, string> GetBusinessLogicStringResources()
        {
            return Application.Current.Resources.MergedDictionaries
                .SelectMany(dictionary => dictionary.Cast<DictionaryEntry>())
                .Where(entry => entry.Key is string && ((string)entry.Key).StartsWith(BusinessLogicKeyPrefix))
                .GroupBy(entry => (string)entry.Key)
                .ToDictionary(group => group.Key, group => (string)group.Last().Value);
        }
    }
}
