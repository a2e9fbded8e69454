using System;
using System.Security.Cryptography;
using System.Text;

namespace BusinessLogicLayer.Utils
{
    /// <summary>
    /// Chiffrement réversible des mots de passe enregistrés (champs *PasswordEncrypted des paramètres de transfert)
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
            using (Aes aes = createAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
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
            using (Aes aes = createAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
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
