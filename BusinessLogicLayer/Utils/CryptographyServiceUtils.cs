using System;
using System.Security.Cryptography;
using System.Text;

namespace BusinessLogicLayer.Utils
{
    /// <summary>
    /// Chiffrement réversible des mots de passe enregistrés (champs *PasswordEncrypted des paramètres de transfert), propre à
    /// l'utilisateur Windows (DPAPI) ; la clé commune ne sert plus qu'à relire le mot de passe du compte SMTP par défaut des
    /// paramètres de l'application et ceux enregistrés avant
    /// </summary>
    public static class CryptographyServiceUtils
    {
        private static readonly byte[] _salt = Encoding.ASCII.GetBytes("Kipicam.Transfert");
        private const string Passphrase = "Kipicam-Webcam-Surveillance";

        /// <summary>
        /// Chiffre un texte ; retourne le texte chiffré en base 64 (null ou vide restent tels quels)
        /// </summary>
        public static string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), _salt, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Déchiffre un texte produit par Encrypt (null ou vide restent tels quels)
        /// </summary>
        public static string Decrypt(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText))
            {
                return encryptedText;
            }
            byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(encryptedBytes, _salt, DataProtectionScope.CurrentUser));
            }
            catch (CryptographicException)
            {
                // Chiffré par la clé commune : mot de passe du compte SMTP par défaut, ou enregistré avant
            }
            using (Aes aes = createAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length));
            }
        }

        private static Aes createAes()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(Passphrase, _salt, 1000))
            {
                aes.Key = keyDerivation.GetBytes(32);
                aes.IV = keyDerivation.GetBytes(16);
            }
            return aes;
        }
    }
}
