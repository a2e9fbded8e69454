/*
 * Checks an activation key against a remote service, records the outcome on the user entity, and
 * persists it. When the remote check succeeds, it stores the key and a hash of the upper-cased
 * machine name joined with the key. When the remote call throws, it recomputes that hash and
 * compares it with the stored one, so a machine that once validated can still pass offline. All
 * members are static, and the constructor does nothing.
 */
using BusinessEntities.TransverseEntities;
using BusinessLogicLayer.Utils;
using Home.Properties;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Home.Utils
{
    public class ActivationKeyService
    {

        public ActivationKeyService()
        {
        }

        /// <summary>
        /// Returns the service's result on the online path, VALIDATED_WITH_LOCAL_PROCESS or
        /// NOT_VALIDATED on the offline path, and throws only when the fallback itself fails.
        /// </summary>
        internal static ActivationKeyValidationResult ValidateActivationKey(UserInfosEntity user, bool isBetaTestMode, string activationKey)
        {
            ActivationKeyValidationResult activationKeyCheckingResult;
            try
            {

                LoggerService.Log(LogModule.USER, LogType.INFORMATION, "Activation Key validation started.");
                activationKeyCheckingResult = WebRequestService.ValidateActivationKey(Settings.Default.ApplicationActivationCheckingUri,user, activationKey);
                // Cleared only after the call has returned, so a throwing service call leaves the
                // previous values in place for the fallback; any other result, for example
                // NOT_VALIDATED, ends with both fields empty and saved.
                user.Ak = string.Empty;
                user.Akh = string.Empty;
                if ((activationKeyCheckingResult == ActivationKeyValidationResult.VALIDATED) ||
                    (activationKeyCheckingResult == ActivationKeyValidationResult.VALIDATED_FOR_OTHER_USER))
                {
                    user.Ak = activationKey;
                    try
                    {
                        // Upper-casing makes the hash independent of the machine name's letter
                        // case; the fallback rebuilds the same concatenation, and the two must
                        // stay identical or stored hashes stop matching.
                        string activationKeyAndHostname =  System.Environment.MachineName.ToUpper()+activationKey;
                        user.Akh = createMD5Hash(activationKeyAndHostname);
                    }
                    catch (Exception)
                    {
                        // An empty hash disables the offline path later, since that path requires
                        // a non-empty stored value.
                        user.Akh = string.Empty;
                    }
                }
                // Saved whatever the result; an exception here, for example from the cast in
                // saveUser, also lands in the fallback below.
                saveUser(user, isBetaTestMode);
                LoggerService.Log(LogModule.USER, LogType.INFORMATION, "Activation Key validation finished.");
                return activationKeyCheckingResult;

            }
            catch (Exception ex)
            {
                try
                {
                    LoggerService.Log(LogModule.USER, LogType.ERROR, string.Format("Activation Key validation by webservice failed. (Exception : {0})." , ex.Message));
                    LoggerService.Log(LogModule.USER, LogType.INFORMATION, "Activation Key validation with local process started.");
                    // Without a stored hash there is nothing to compare against, so the result is
                    // NOT_VALIDATED.
                    if (!string.IsNullOrEmpty(user.Akh))
                    {
                        string activationKeyHash = string.Empty;
                        try
                        {
                            string activationKeyAndHostname = System.Environment.MachineName.ToUpper() + activationKey;
                            activationKeyHash = createMD5Hash(activationKeyAndHostname);
                        }
                        catch (Exception)
                        {
                            activationKeyHash = string.Empty;
                        }

                        if (!string.IsNullOrEmpty(activationKeyHash))
                        {
                            if (activationKeyHash == user.Akh)
                            {
                                return ActivationKeyValidationResult.VALIDATED_WITH_LOCAL_PROCESS;
                            }
                        }
                    }

                    return ActivationKeyValidationResult.NOT_VALIDATED;

                }
                catch (Exception e)
                {
                    // Wraps any failure of the fallback; the finally block still logs completion
                    // both on return and on this throw.
                    throw new Exception("Impossible de vérifier la clé de validation (2).",e);
                }
                finally
                {
                    LoggerService.Log(LogModule.USER, LogType.INFORMATION, "Activation Key validation with local process finished.");
                }

            }

        }

        /// <summary>
        /// The cast must match the user's runtime type, otherwise it throws InvalidCastException.
        /// </summary>
        private static void saveUser(UserInfosEntity user, bool isBetaTestMode)
        {
            BusinessLogicLayer.TransverseBLL.ITransverseLogic transverseBusinessLogic = new BusinessLogicLayer.TransverseBLL.TransverseLogic(Settings.Default.AppDataFolderName,Settings.Default.DataFolderName);
            if (isBetaTestMode)
            {
                transverseBusinessLogic.SaveBetaTesterInfos((BetaTesterInfosDataEntity)user);
            }
            else
            {
                transverseBusinessLogic.SaveUserInfos((AppUserInfosEntity)user);
            }
        }


        /// <summary>
        /// Produces 32 uppercase hexadecimal characters, two per MD5 byte. ASCII encoding turns
        /// each non-ASCII character into '?', so inputs differing only in such characters hash
        /// alike.
        /// </summary>
        private static string createMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" pads each byte to two digits, for example 10 becomes "0A", keeping the
                // length fixed.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

    }
}
