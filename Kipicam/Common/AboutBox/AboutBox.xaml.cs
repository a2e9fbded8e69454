using System;
using System.Windows;
using BusinessEntities.TransverseEntities;
using BusinessLogicLayer.TransverseBLL;
using Home.Properties;
using Home.Utils;

namespace Home.Common.AboutBox
{
    /// <summary>
    /// Boite d'information de l'application : version, copyright et accès à l'activation
    /// </summary>
    public partial class AboutBox : Window
    {
        private readonly bool _isBetaTestMode;

        public AboutBox(bool isBetaTestMode, AppVersionType appVersionType, Version appVersionNum, string copyrightText)
        {
            this.InitializeComponent();
            this._isBetaTestMode = isBetaTestMode;
            this.lblApplicationName.Text = Settings.Default.ApplicationName;
            this.lblVersion.Text = string.Format("Version {0} ({1})", appVersionNum, appVersionType);
            this.lblCopyright.Text = copyrightText;
        }

        private void btnActivation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The user is read from storage on each click rather than kept from startup, so
                // the activation box gets the latest saved state.
                ITransverseLogic transverseLogic = new TransverseLogic(Settings.Default.AppDataFolderName, Settings.Default.DataFolderName);
                UserInfosEntity user = this._isBetaTestMode ? (UserInfosEntity)transverseLogic.GetBetaTesterInfos() : transverseLogic.GetUserInfos();
                // Owner ties the modal activation box to this window.
                new ActivationBox.ActivationBox(user, this._isBetaTestMode) { Owner = this }.ShowDialog();
            }
            catch (Exception ex)
            {
                // A failure is reported and the about box stays open.
                ExceptionHandler.HandleException(ex, "Impossible d'afficher la boite d'activation.");
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
