/*
 * Shows a window where the user enters an activation key and checks it without freezing the
 * interface. The constructor fills the labels and the key box from the user's stored key. Clicking
 * the validate button locks the inputs and stores the trimmed key in a field. It then starts a
 * BackgroundWorker, which calls ActivationKeyService on another thread and hands back either a
 * validation result or the exception it caught. The completion handler disposes the worker and
 * shows a coloured message. It unlocks the inputs again only when the key was not validated.
 */
using System;
using System.Windows;
using System.Security.Cryptography;
using log4net;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Diagnostics;
using Home.Utils;
using BusinessEntities.TransverseEntities;

namespace Home.Common.ActivationBox
{
    /// <summary>
    /// Logique d'interaction pour ActivationBox.xaml
    /// </summary>
    public partial class ActivationBox : Window
    {
        // Bakcground worker pour execution asynchrone
        private BackgroundWorker _bw = new BackgroundWorker();

        /// <summary>
        /// User, beta flag and key are copied into fields because bw_DoWork runs on a worker thread
        /// and must not read the window's controls.
        /// </summary>
        private UserInfosEntity _user;
        private bool _isBetaTestMode;
        /// <summary>
        /// Written on the UI thread just before RunWorkerAsync and read only by bw_DoWork, so it
        /// always holds the key of the current run.
        /// </summary>
        private string _keyToValide;

        /// <summary>
        /// Initialise une nouvelle instance de la classe ActivationBox.
        /// </summary>
        /// <param name="user">Utilisateur</param>
        /// <param name="isBetaTestMode">Un indicateur du mode beta test</param>
        public ActivationBox(UserInfosEntity user, bool isBetaTestMode)
        {
            this.InitializeComponent();

            this.linkApplicationActivationUri.NavigateUri = new Uri(Properties.Settings.Default.ApplicationActivationUri + "?action=init");

            this._user = user;
            this._isBetaTestMode = isBetaTestMode;

            // An empty stored key means a first activation; otherwise the existing key is
            // prefilled and the texts offer entering a new one.
            if (string.IsNullOrEmpty(this._user.Ak))
            {
                this.lblMessage.Text = ResourceDictionaryHelper.GetResourceString("actbInfoMessage");
                this.txtUriApplicationActivation.Text = ResourceDictionaryHelper.GetResourceString("actbLinkText");
                this.txtKey.Text = string.Empty;
            }
            else
            {
                this.lblMessage.Text = ResourceDictionaryHelper.GetResourceString("actbInfoMessageAlreadyActivated");
                this.txtUriApplicationActivation.Text = ResourceDictionaryHelper.GetResourceString("actbLinkTextNewKey");
                this.txtKey.Text = this._user.Ak;
            }
        }

        /// <summary>
        /// Controlleur d'evenement - Chargement de la fenetre.
        /// </summary>
        /// <param name="sender">Objet emetteur de l'evenement</param>
        /// <param name="e">Argument de l'evenement</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the controls in their idle state: loader and message hidden, key box and
            // validate button usable.
            this.WaitingLoader.Visibility = Visibility.Hidden;
            this.lblMessageEnterKey.Visibility = Visibility.Hidden;
            this.lblMessageEnterKey.Foreground = Brushes.Black;
            this.txtKey.IsEnabled = true;
            this.btnValidKey.IsEnabled = true;
        }

        /// <summary>
        /// Controlleur d'evenement - Click sur le lien de l'uri de l'application.
        /// </summary>
        /// <param name="sender">Objet emetteur de l'evenement</param>
        /// <param name="e">Argument de l'evenement</param>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // The URI is handed to the shell so it opens in the default browser rather than
                // inside the WPF window.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Only set after a successful start, so a failed launch leaves the navigation
                // unhandled and reports the error instead.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de vous rediriger vers le site web.");
            }
        }

        /// <summary>
        /// Controlleur d'evenement - Click sur le bouton "Valider Cle".
        /// </summary>
        /// <param name="sender">Objet emetteur de l'evenement</param>
        /// <param name="e">Argument de l'evenement</param>
        private void btnValidKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The completion handler disposes the worker and sets the field to null, so every
                // validation after the first needs a fresh instance here.
                if (this._bw == null)
                {
                    this._bw = new BackgroundWorker();
                }

                // A click while a validation is still running is ignored, which prevents a second
                // concurrent call with the same worker.
                if (!this._bw.IsBusy)
                {
                    this.WaitingLoader.Visibility = Visibility.Visible;
                    this.lblMessageEnterKey.Visibility = Visibility.Hidden;
                    this.lblMessageEnterKey.Foreground = Brushes.Black;
                    this.txtKey.IsEnabled = false;
                    this.btnValidKey.IsEnabled = false;

                    // The first test keeps Trim from running on null; the second rejects a box
                    // holding only spaces, so "  " shows the enter-key message and never reaches
                    // the service.
                    if (!string.IsNullOrEmpty(this.txtKey.Text) && !string.IsNullOrEmpty(this.txtKey.Text.Trim()))
                    {
                        this._keyToValide = this.txtKey.Text.Trim();
                        
                        this._bw.WorkerReportsProgress = false;
                        this._bw.WorkerSupportsCancellation = false;
                        // Handlers are attached once per worker instance; since each instance is
                        // dropped after it completes, a new one never carries handlers from an
                        // earlier run.
                        this._bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                        this._bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                        this._bw.RunWorkerAsync();
                    }
                    else
                    {
                        // Empty-input path: nothing runs in the background, so the inputs are
                        // unlocked at once and the prompt is shown in red.
                        this.lblMessageEnterKey.Text = ResourceDictionaryHelper.GetResourceString("actbMessageEnterKey");
                        this.WaitingLoader.Visibility = Visibility.Hidden;
                        this.lblMessageEnterKey.Visibility = Visibility.Visible;
                        this.lblMessageEnterKey.Foreground = Brushes.Red;
                        this.txtKey.IsEnabled = true;
                        this.btnValidKey.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de vérifier la clé de validation.");
            }
        }

        /// <summary>
        /// Controlleur d'evenement - Click sur le bouton "Valider".
        /// </summary>
        /// <param name="sender">Objet emetteur de l'evenement</param>
        /// <param name="e">Argument de l'evenement</param>
        private void btnValid_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the window; no dialog result is set, so any activation outcome is
            // conveyed only by what the service did.
            Close();
        }

        /// <summary>
        /// Validation de la cle d'activation (thread bloquant - dowork de backgroundworker).
        /// </summary>
        /// <param name="sender">L'objet source</param>
        /// <param name="e">Les arguments de l'evenement</param>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Blocking call on the worker thread; its enum result becomes e.Result for the
                // completion handler.
                e.Result = ActivationKeyService.ValidateActivationKey(this._user, this._isBetaTestMode, this._keyToValide);
            }
            catch (Exception ex)
            {
                // The exception is returned as the result instead of being rethrown, so the
                // completion handler can tell a failure from a result by type.
                e.Result = ex;
            }
        }

        /// <summary>
        /// Processus de fin du background worker.
        /// </summary>
        /// <param name="sender">L'objet source</param>
        /// <param name="e">Les arguments de l'evenement</param>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Runs back on the UI thread; releasing the worker here is what makes the next
                // click build a new one.
                if (this._bw != null)
                {
                    this._bw.Dispose();
                    this._bw = null;
                }

                // Starts from a failed state so that an exception, a null result or an unexpected
                // type all end up showing the not-validated message.
                ActivationKeyValidationResult validationResult = ActivationKeyValidationResult.NOT_VALIDATED;

                // Analyse de la fin du background worker
                if (e.Result != null && e.Result is Exception)
                {
                    Exception ex = (Exception)e.Result;
                    // The error is only logged; the user sees the same not-validated message as
                    // for a rejected key.
                    BusinessLogicLayer.Utils.LoggerService.Log(BusinessLogicLayer.Utils.LogModule.COMMON, BusinessLogicLayer.Utils.LogType.ERROR, ex.Message, ex);
                }
                else
                {
                    validationResult = (e.Result is ActivationKeyValidationResult) ? (ActivationKeyValidationResult)e.Result : ActivationKeyValidationResult.NOT_VALIDATED;
                }

                // Analyse du resultat de la validation
                switch (validationResult)
                {
                    // On success the key box and button stay disabled, so a key that has already
                    // been accepted cannot be sent again from this window.
                    case ActivationKeyValidationResult.VALIDATED:
                    case ActivationKeyValidationResult.VALIDATED_WITH_LOCAL_PROCESS:
                        this.lblMessageEnterKey.Text = ResourceDictionaryHelper.GetResourceString("actbMessageValidated");
                        this.lblMessageEnterKey.Foreground = Brushes.Green;
                        break;

                    // A key bound to another user counts as a distinct outcome; the inputs also
                    // stay locked in this case.
                    case ActivationKeyValidationResult.VALIDATED_FOR_OTHER_USER:
                        this.lblMessageEnterKey.Text = ResourceDictionaryHelper.GetResourceString("actbMessageValidatedForOtherUser");
                        this.lblMessageEnterKey.Foreground = Brushes.DarkRed;
                        break;

                    // Any other enum value is handled as a failure, and only this branch unlocks
                    // the inputs so the user can correct the key.
                    default:
                    case ActivationKeyValidationResult.NOT_VALIDATED:
                        this.lblMessageEnterKey.Text = ResourceDictionaryHelper.GetResourceString("actbMessageNotValidated");
                        this.lblMessageEnterKey.Foreground = Brushes.Red;
                        this.txtKey.IsEnabled = true;
                        this.btnValidKey.IsEnabled = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de vérifier la clé de validation (2).");
            }
            finally
            {
                // Runs whatever the outcome, so the loader never stays visible and the message is
                // shown even after an exception in the switch.
                this.WaitingLoader.Visibility = Visibility.Hidden;
                this.lblMessageEnterKey.Visibility = Visibility.Visible;
            }
        }
    }
}
