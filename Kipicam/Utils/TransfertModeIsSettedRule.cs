/*
 * Validation rule for a boolean binding. When the value is true, it checks that the transfer
 * parameters for the mode named by Type (LAN, FTP or Email) are configured, and fails with a
 * message if they are not. A false value always passes. The business-logic object that answers the
 * check is built lazily on the first true value, using the application settings and default
 * transfer parameters.
 */
using System.Globalization;
using System.Windows.Controls;
using BusinessLogicLayer.WebcamBLL;
using Home.Common;
using Home.Properties;

namespace Home.Utils
{
    public class TransfertModeIsSettedRule : ValidationRule
    {
        /// <summary>
        /// This field is static, so one instance is shared by every rule and is never rebuilt once
        /// created.
        /// </summary>
        private static IWebcamLogic _webcamLogic = null;

        /// <summary>
        /// Set from XAML and matched case-sensitively against "LAN", "FTP" and "Email".
        /// </summary>
        public string Type { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // This is a direct cast, so a null or non-boolean value throws instead of validating.
            bool isChecked = (bool)value;

            // On applique la règle que si la valeur est true.
            if (isChecked)
            {
                // Chargement du contexte si besoin
                if (_webcamLogic == null)
                {
                    _webcamLogic = new WebcamLogic(Settings.Default.AppDataFolderName,
                                                   Settings.Default.DataFolderName,
                                                   Settings.Default.TempImageFolderName,
                                                   DefaultCameraTransfertParametersServiceUtils.GetDefaultCameraTransfertParameters(Settings.Default),
                                                   ResourceDictionaryHelper.GetBusinessLogicStringResources());
                }
                
                // There is no default case, so an unrecognised or null Type falls through to the
                // passing result at the end.
                switch (this.Type)
                {
                    case "LAN":
                        //Si la valeur choisie est vrai, il faut que l'on est un paramétrage sur le transfert de fichier.
                        if (_webcamLogic.IsLanTransfertParametersSetted)
                        {
                            return new ValidationResult(true, null);
                        }
                        return new ValidationResult(false, "Paramétrage LAN absent.");
                    case "FTP":
                        if (_webcamLogic.IsFtpTransfertParametersSetted)
                        {
                            return new ValidationResult(true, null);
                        }
                        return new ValidationResult(false, "Paramétrage FTP absent.");
                    case "Email":
                        if (_webcamLogic.IsSmtpTransfertParametersSetted)
                        {
                            return new ValidationResult(true, null);
                        }
                        return new ValidationResult(false, "Paramétrage Email absent.");
                }
            }
            
            // Les paramétrages des serveurs ne sont pas obligatoire pour cette étape.
            return new ValidationResult(true, null);
        }
    }
}
