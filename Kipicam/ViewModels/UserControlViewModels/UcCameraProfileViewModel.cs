/*
 * Backs the control that shows one webcam profile and turns its buttons into requests for the
 * owner: configuration and deletion are not done here but raised as events carrying the profile.
 * Deletion first asks for confirmation in a modal message box and shows a gray veil over the UI
 * while the box is open. Exceptions from logging, the dialog or the event handlers are caught and
 * passed to ExceptionHandler with a message, so a failing handler does not escape the command.
 */
using System;
using System.Windows;
using System.Windows.Input;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.Utils;
using Home.Common;
using Home.DialogBox;
using Home.Utils;

namespace Home.ViewModels.UserControlViewModels
{
    /// <summary>
    /// ViewModel du contrôle d'un profil webcam : affichage du profil, demandes de configuration et de suppression
    /// </summary>
    internal class UcCameraProfileViewModel : BaseViewModel
    {
        #region Fields

        private readonly CameraProfileEntity _profile;
        private ICommand _configProfileCommand;
        private ICommand _deleteProfileCommand;

        #endregion

        #region Constructor

        public UcCameraProfileViewModel(CameraProfileEntity profile)
        {
            // A null profile is rejected here, so every later member can use _profile without a
            // check.
            if (profile == null)
            {
                throw new NullReferenceException("UcCameraProfileViewModel profile = null");
            }
            this._profile = profile;
        }

        #endregion

        #region Events

        public event EventHandler<ConfigureCamProfileAskedEventArgs> OnConfigProfileAsked;

        public event EventHandler<DeleteCamProfileAskedEventArgs> OnDeleteProfileAsked;

        #endregion

        #region Properties

        /// <summary>
        /// Profil affiché
        /// </summary>
        public CameraProfileEntity Profile
        {
            get { return this._profile; }
        }

        public ICommand ConfigProfileCommand
        {
            // Each command is created on first access and cached, so bindings always get the same
            // instance; its can-execute delegate always allows execution.
            get { return this._configProfileCommand ?? (this._configProfileCommand = new Command(() => this.configProfile(), () => true)); }
        }

        public ICommand DeleteProfileCommand
        {
            get { return this._deleteProfileCommand ?? (this._deleteProfileCommand = new Command(() => this.deleteProfile(), () => true)); }
        }

        #endregion

        #region Command methods

        private void configProfile()
        {
            try
            {
                // The log entry is written before the event is raised, so it appears even when no
                // one is subscribed.
                LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, string.Format("Configuration of webcam profile {0} asked.", this._profile.Id));
                if (this.OnConfigProfileAsked != null)
                {
                    this.OnConfigProfileAsked(this, new ConfigureCamProfileAskedEventArgs(this._profile));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de configurer le profil webcam.");
            }
        }

        private void deleteProfile()
        {
            try
            {
                // The veil is shown before the dialog; the finally block hides it again even if
                // the dialog or a handler throws.
                this.GrayVeilVisible();
                MyMessageBox messageBox = new MyMessageBox(string.Format(ResourceDictionaryHelper.GetResourceString("ucpvmMsgDeleteProfile"), this._profile.Name),
                                                           ResourceDictionaryHelper.GetResourceString("ucpvmMsgDeleteProfileTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                // The event is raised only on Yes and only if there is a subscriber; without one,
                // the confirmation still appears, but nothing is logged or raised.
                if (messageBox.ShowDialog() == MessageBoxResult.Yes && this.OnDeleteProfileAsked != null)
                {
                    LoggerService.Log(LogModule.WEBCAM, LogType.INFORMATION, string.Format("Deletion of webcam profile {0} asked.", this._profile.Id));
                    this.OnDeleteProfileAsked(this, new DeleteCamProfileAskedEventArgs(this._profile));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de supprimer le profil webcam.");
            }
            finally
            {
                this.GrayVeilHidden();
            }
        }

        #endregion
    }
}
