using System.Text.RegularExpressions;

namespace BusinessLogicLayer.Utils
{
    /// <summary>
    /// Outils de contrôle des adresses email
    /// </summary>
    public static class EmailServiceUtils
    {
        private static readonly Regex _emailAddressRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]{2,}$", RegexOptions.Compiled);

        /// <summary>
        /// Indique si l'adresse email est bien formée (partie locale, @, domaine avec extension)
        /// </summary>
        public static bool ValidateEmailAddress(string emailAddress)
        {
            return !string.IsNullOrEmpty(emailAddress) && _emailAddressRegex.IsMatch(emailAddress);
        }
    }
}
