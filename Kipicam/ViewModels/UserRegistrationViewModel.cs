/*
 * View model for a registration screen. The user enters a pseudonym and an email, picks a culture,
 * asks a web service to send a verification code and then submits that code for validation. The
 * Pseudo and Email setters trim their input and rerun their checks, and those checks gate the send
 * command. A successful send locks both fields and enables code validation. Both web calls run on
 * a BackgroundWorker kept in one field, and their completion handlers update the flags and
 * messages and count service failures in static counters, so a second failure disables further
 * attempts. Culture changes are passed on through the CultureChanged event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BusinessEntities.TransverseEntities;
using BusinessLogicLayer.TransverseBLL;
using BusinessLogicLayer.Utils;
using Home.Common;
using Home.Properties;
using Home.Utils;

namespace Home.ViewModels
{
    class UserRegistrationViewModel : BaseViewModel
    {

        #region Private properties

        /// <summary>
        /// This flag is static, so the one-time culture refresh in the CultureIdSelected getter
        /// happens once per process, not once per view model.
        /// </summary>
        private static bool _firstLoadingCultureDone = false;

        private ITransverseLogic _transverseLogic;

        /// <summary>
        /// One worker slot is shared by the send and validate operations; each start replaces it
        /// with a fresh worker only when the current one is not busy.
        /// </summary>
        private BackgroundWorker _waitingAsyncWorker;

        private UserInfosEntity _newUser;

        private List<CultureEntity> _culturesAvailable;

        private bool _isValidPseudo;

        private string _pseudoMessage;

        private bool _isValidEmail;

        private string _emailMessage;

        private bool _canEditPseudoAndEmail;

        /// <summary>
        /// Passed to the send service and cleared after the first call that returns without
        /// throwing. Because it is static, it stays cleared for later instances too.
        /// </summary>
        private static bool _isFirstCodeSending = true;

        private string _sendCodeMessage;

        private bool _canValidCode;

        private string _codeMessage;

        /// <summary>
        /// Becomes true when a code is accepted or after repeated service failures; in both cases
        /// canSendCode and canValidCode then return false.
        /// </summary>
        private bool _isCheckingCodeValid;

        private bool _waitingLoaderVisible;

        private bool _canCancelSubscribe;

        private string _registrationTitle;
        private string _registrationSubtitle;
        /// <summary>
        /// These failure counters are static and never reset here, so they carry over to any later
        /// instance in the same process.
        /// </summary>
        private static int _sendCheckingCodeTentativeCount = 0;
        private static int _validCheckingCodeTentativeCount = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// Rejects a null user, allows editing and cancelling, loads the culture list, gives an
        /// unset culture a default and fills in the titles.
        /// </summary>
        public UserRegistrationViewModel(UserInfosEntity user)
            : base()
        {
            if (user == null)
            {
                throw new NullReferenceException("UserInfosDataEntity user = null");
            }

            this._newUser = user;

            this.CanEditPseudoAndEmail = true;
            this.CanCancelSubscribe = true;

            this._transverseLogic = new TransverseLogic(Settings.Default.AppDataFolderName,
                                                            Settings.Default.DataFolderName);

            this._culturesAvailable = this._transverseLogic.GetAllCultures();
            
            // Attribution de la culture US en langue par défault.
            if (this._newUser.CultureId == 0)
            {
                // A CultureId of 0 counts as unset; if en-US is not found, the id stays 0.
                var usculture = this._transverseLogic.GetCultureByLanguageCodeAndCountryCode("en", "US");
                if (usculture != null)
                {
                    this._newUser.CultureId = usculture.Id;
                }
            }
            
            this.setTitle();
        }

        #endregion


        #region Properties

        public UserInfosEntity NewUser
        {
            get 
            {
                return this._newUser;
            }
            set
            {
                this._newUser = value;
                this.OnPropertyChanged("NewUser");
            }
        }

        /// <summary>
        /// The first read after a CultureChanged handler is attached raises the event once, so the
        /// view can load translations for the initial culture. Every read also reruns setTitle, so
        /// the titles follow the current language resources.
        /// </summary>
        public int CultureIdSelected
        {
            get
            {
                // Liaison lors du premier chargement sur le combobox.
                if (!_firstLoadingCultureDone && this._cultureChanged != null)
                {
                    _firstLoadingCultureDone = true;
                    // Permet de raffraichir les traduction (de manière différé pour éviter une boucle infini)
                    this._cultureChanged(this, new EventArgs());
                }

                this.setTitle();
                return this._newUser.CultureId;
            }
            set
            {
                // Changement de culture à l'utilisateur.
                this._newUser.CultureId = value;
                // CultureChanged is raised before the change notifications for the selected id,
                // the flag image and NewUser go out.
                if (this._cultureChanged != null)
                {
                    this._cultureChanged(this, new EventArgs());
                }

                this.OnPropertyChanged("CultureIdSelected");
                this.OnPropertyChanged("CultureSelectedImageSource");
                this.OnPropertyChanged("NewUser");
            }
        }

        /// <summary>
        /// Builds a relative pack URI to a flag image named after the country's two-letter code;
        /// for example, code FR gives .../Flags/FR.jpg. A missing culture, country or code falls
        /// back to unknow.jpg. It reads CultureIdSelected, so it also triggers that getter's side
        /// effects.
        /// </summary>
        public BitmapImage CultureSelectedImageSource
        {
            get
            {
                var culture = this._transverseLogic.GetCultureById(this.CultureIdSelected);
                if (culture != null && culture.Country != null && !string.IsNullOrEmpty(culture.Country.Code2))
                {
                    return new BitmapImage(new Uri(@"/Kipicam;component/Resources/Images/Flags/" + culture.Country.Code2 + @".jpg", UriKind.Relative));
                }
                else
                {
                    return new BitmapImage(new Uri(@"/Kipicam;component/Resources/Images/Flags/unknow.jpg", UriKind.Relative));
                }
            }
        }

        public List<CultureEntity> CulturesAvailable
        {
            get
            {
                return this._culturesAvailable;
            }
            set
            {
                this._culturesAvailable = value;
                this.OnPropertyChanged("CulturesAvailable");
            }
        }

        public string Pseudo
        {
            get
            {
                return this._newUser.Pseudo;
            }
            set
            {
                // A null value makes Trim throw. SendCodeMessage is cleared so that an earlier
                // send result does not stay on screen after the input changes.
                this._newUser.Pseudo = value.Trim();
                this.checkPseudo();
                this.SendCodeMessage = string.Empty;
                this.OnPropertyChanged("Pseudo");
            }
        }

        public bool IsValidPseudo
        {
            get
            {
                return this._isValidPseudo;
            }
            set
            {
                this._isValidPseudo = value;
                this.OnPropertyChanged("IsValidPseudo");
            }
        }

        public string PseudoMessage
        {
            get
            {
                return this._pseudoMessage;
            }
            set
            {
                this._pseudoMessage = value;
                this.OnPropertyChanged("PseudoMessage");
            }
        }


        public string Email
        {
            get
            {
                return this._newUser.Email;
            }
            set
            {
                // Same pattern as Pseudo: trim, revalidate, then clear the previous send message.
                this._newUser.Email = value.Trim();
                this.checkEmail();
                this.SendCodeMessage = string.Empty;
                this.OnPropertyChanged("Email");
            }
        }

        public bool IsValidEmail
        {
            get
            {
                return this._isValidEmail;
            }
            set
            {
                this._isValidEmail = value;
                this.OnPropertyChanged("IsValidEmail");
            }
        }

        public string EmailMessage
        {
            get
            {
                return this._emailMessage;
            }
            set
            {
                this._emailMessage = value;
                this.OnPropertyChanged("EmailMessage");
            }
        }

        public bool CanEditPseudoAndEmail
        {
            get
            {
                return this._canEditPseudoAndEmail;
            }
            set
            {
                this._canEditPseudoAndEmail = value;
                this.OnPropertyChanged("CanEditPseudoAndEmail");
            }
        }

        /// <summary>
        /// Stored untrimmed, unlike Pseudo and Email; validCode only checks that it is not empty.
        /// </summary>
        public string Code
        {
            get
            {
                return this._newUser.Code;
            }
            set
            {
                this._newUser.Code = value;
                this.OnPropertyChanged("Code");
            }
        }

        public string SendCodeMessage
        {
            get
            {
                return this._sendCodeMessage;
            }
            set
            {
                this._sendCodeMessage = value;
                this.OnPropertyChanged("SendCodeMessage");
            }
        }

        /// <summary>
        /// Set true only after a successful send; together with IsCheckingCodeValid, it decides
        /// whether ValidCodeCommand can run.
        /// </summary>
        public bool CanValidCode
        {
            get
            {
                return this._canValidCode;
            }
            set
            {
                this._canValidCode = value;
                this.OnPropertyChanged("CanValidCode");
            }
        }

        public string CodeMessage
        {
            get
            {
                return this._codeMessage;
            }
            set
            {
                this._codeMessage = value;
                this.OnPropertyChanged("CodeMessage");
            }
        }

        public bool IsCheckingCodeValid
        {
            get
            {
                return this._isCheckingCodeValid;
            }
            set
            {
                this._isCheckingCodeValid = value;
                this.OnPropertyChanged("IsCheckingCodeValid");
            }
        }

        public bool WaitingLoaderVisible
        {
            get
            {
                return this._waitingLoaderVisible;
            }
            set
            {
                this._waitingLoaderVisible = value;
                this.OnPropertyChanged("WaitingLoaderVisible");
            }
        }

        public bool CanCancelSubscribe
        {
            get
            {
                return this._canCancelSubscribe;
            }
            set
            {
                this._canCancelSubscribe = value;
                this.OnPropertyChanged("CanCancelSubscribe");
            }
        }

        public string RegistrationTitle
        {
            get
            {
                return this._registrationTitle;
            }
            set
            {
                this._registrationTitle = value;
                this.OnPropertyChanged("RegistrationTitle");

            }

        }
        public string RegistrationSubtitle
        {
            get
            {
                return this._registrationSubtitle;
            }
            set
            {
                this._registrationSubtitle = value;
                this.OnPropertyChanged("RegistrationSubtitle");
            }
        }
        #endregion

        #region Commands

        private ICommand _sendCodeCommand;
        public ICommand SendCodeCommand
        {
            get
            {
                if (this._sendCodeCommand == null)
                {
                    // The command is created on first read and cached, with canSendCode deciding
                    // whether it can run.
                    this._sendCodeCommand = new Command(() => this.sendCode(),
                                                         () => this.canSendCode());
                }
                return this._sendCodeCommand;
            }
        }

        private ICommand _validCodeCommand;
        public ICommand ValidCodeCommand
        {
            get
            {
                if (this._validCodeCommand == null)
                {
                    this._validCodeCommand = new Command(() => this.validCode(),
                                                         () => this.canValidCode());
                }
                return this._validCodeCommand;
            }
        }

        #endregion

        #region Notificaiton

        /// <summary>
        /// Explicit accessors over the private _cultureChanged event, so only this class raises it
        /// and checks it for null before doing so.
        /// </summary>
        public event EventHandler CultureChanged
        {
            add
            {
                this._cultureChanged += value;
            }
            remove
            {
                this._cultureChanged -= value;
            }
        }

        private event EventHandler _cultureChanged;

        #endregion

        #region Private method

        /// <summary>
        /// Chooses the title and subtitle by the user's runtime type, testing the beta-tester type
        /// first. A user of neither type keeps the previous titles.
        /// </summary>
        private void setTitle()
        {
            if (this._newUser is BetaTesterInfosDataEntity)
            {
                this.RegistrationTitle = ResourceDictionaryHelper.GetResourceString("usrvmBetaUserTitle");
                this.RegistrationSubtitle = ResourceDictionaryHelper.GetResourceString("usrvmBetaUserSubTitle1") + " " + Settings.Default.ApplicationName + " " + ResourceDictionaryHelper.GetResourceString("usrvmBetaUserSubTitle2");
            }
            else if (this._newUser is AppUserInfosEntity)
            {
                this.RegistrationTitle = ResourceDictionaryHelper.GetResourceString("usrvmNormalUserTitle");
                this.RegistrationSubtitle = ResourceDictionaryHelper.GetResourceString("usrvmNormalUserSubTitle1") + " " + Settings.Default.ApplicationName + ResourceDictionaryHelper.GetResourceString("usrvmNormalUserSubTitle2");                
            }
        }

        /// <summary>
        /// An empty value is invalid and shows no message. Fewer than 4 characters shows the error
        /// text, and 4 or more is valid. For example, "abc" fails and "abcd" passes, with length
        /// measured after the setter's trim.
        /// </summary>
        private void checkPseudo()
        {
            this.PseudoMessage = string.Empty;
            if (string.IsNullOrEmpty(this.Pseudo))
            {
                this.IsValidPseudo = false;
            }
            else if (this.Pseudo.Length < 4)
            {
                this.PseudoMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgErrorPseudo");
                this.IsValidPseudo = false;
            }
            else
            {
                this.PseudoMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgValidPseudo");
                this.IsValidPseudo = true;
            }
        }

        /// <summary>
        /// Validity depends only on EmailServiceUtils.ValidateEmailAddress; there is no separate
        /// empty case as in checkPseudo.
        /// </summary>
        private void checkEmail()
        {
            this.EmailMessage = string.Empty;
            if (!EmailServiceUtils.ValidateEmailAddress(this.Email))
            {
                this.EmailMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgErrorEmail");
                this.IsValidEmail = false;
            }
            else
            {
                this.EmailMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgValidEmail");
                this.IsValidEmail = true;
            }
        }

        #endregion

        #region Send checking code command

        /// <summary>
        /// Both fields must be valid, and the code must not already be accepted or the service
        /// given up on.
        /// </summary>
        private bool canSendCode()
        {
            return this.IsValidPseudo && this.IsValidEmail && !this.IsCheckingCodeValid;
        }

        private void sendCode()
        {
            try
            {
                // The null check gives IsBusy something to read on first use. A worker that is not
                // busy is then replaced by a new one, so the previous operation's handlers are not
                // attached as well. A click while a call is running does nothing.
                if (this._waitingAsyncWorker == null)
                {
                    this._waitingAsyncWorker = new BackgroundWorker();
                }

                if (!this._waitingAsyncWorker.IsBusy)
                {
                    this._waitingAsyncWorker = new BackgroundWorker();
                    this._waitingAsyncWorker.DoWork += new DoWorkEventHandler(this.waitingSendCodeAsync_DoWork);
                    this._waitingAsyncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.waitingAsync_RunWorkerSendCodeCompleted);
                    this._waitingAsyncWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible d'envoyer le code de vérification (1).");
            }
        }

        /// <summary>
        /// Runs on the worker thread. It resets the flags, shows the loader and blocks cancelling
        /// before the blocking web call. The bool result, or the exception thrown, becomes e.Result
        /// for the completion handler.
        /// </summary>
        private void waitingSendCodeAsync_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.CanValidCode = false;
                this.SendCodeMessage = string.Empty;
                this.WaitingLoaderVisible = true;
                this.CanCancelSubscribe = false;

                // _isFirstCodeSending is cleared only when this call returns without throwing.
                e.Result = WebRequestService.SendRegistrationCheckingCode(Settings.Default.RegistrationSendCheckingCodeWebServiceUri, this.NewUser, _isFirstCodeSending);

                _isFirstCodeSending = false;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Disposes the finished worker and then reads e.Result; an exception is logged and counts
        /// as not sent. Success enables code entry and locks the pseudonym and email. Each failure
        /// increments the static counter. The first failure (count 1) lets the user edit and retry.
        /// The second (count 2) shows the service-unavailable text and sets IsCheckingCodeValid,
        /// which disables both commands. The finally block always hides the loader and allows
        /// cancelling again.
        /// </summary>
        private void waitingAsync_RunWorkerSendCodeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (this._waitingAsyncWorker != null)
                {
                    this._waitingAsyncWorker.Dispose();
                }

                bool codeSent = false;
                if (e.Result != null && e.Result is Exception)
                {
                    var exception = (Exception)e.Result;
                    LoggerService.Log(LogModule.KERNEL, LogType.ERROR, exception.Message, exception);
                }
                else
                {
                    // as bool? gives null for any result that is not a bool, and ?? then turns it
                    // into false.
                    codeSent = (e.Result as bool?) ?? false;
                }

                // Affichage de l'erreur suivant le retour.
                if (codeSent)
                {
                    this.CanValidCode = true;
                    this.SendCodeMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgCodeSent");
                    this.CodeMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgCodeReSend");
                    this.CanEditPseudoAndEmail = false;
                    this.EmailMessage = string.Empty;
                    this.PseudoMessage = string.Empty;
                }
                else
                {
                    _sendCheckingCodeTentativeCount++;
                    if (_sendCheckingCodeTentativeCount < 2)
                    {
                        this.CanValidCode = false;
                        this.SendCodeMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgErrorCodeNotSent");
                        this.CanEditPseudoAndEmail = true;
                    }
                    else
                    {
                        this.CanValidCode = false;
                        this.SendCodeMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgErrorUnavailableCodeSevice");
                        this.CanEditPseudoAndEmail = false;
                        this.EmailMessage = string.Empty;
                        this.PseudoMessage = string.Empty;
                        this.IsCheckingCodeValid = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible d'envoyer le code de vérification (2).");
            }
            finally
            {
                this.WaitingLoaderVisible = false;
                this.CanCancelSubscribe = true;
            }
        }

        #endregion

        #region Valid checking code command

        /// <summary>
        /// Validation needs a sent code and no earlier acceptance or give-up.
        /// </summary>
        private bool canValidCode()
        {
            return this.CanValidCode && !this.IsCheckingCodeValid;
        }

        private void validCode()
        {
            try
            {
                // An empty code is rejected locally without calling the service; otherwise the
                // same worker-slot logic as in sendCode applies.
                if (string.IsNullOrEmpty(this.Code))
                {
                    this.IsCheckingCodeValid = false;
                    this.CodeMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgFillCheckingCode");
                }
                else
                {
                    if (this._waitingAsyncWorker == null)
                    {
                        this._waitingAsyncWorker = new BackgroundWorker();
                    }

                    if (!this._waitingAsyncWorker.IsBusy)
                    {
                        this._waitingAsyncWorker = new BackgroundWorker();
                        this._waitingAsyncWorker.DoWork += new DoWorkEventHandler(this.waitingValidCodeAsync_DoWork);
                        this._waitingAsyncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.waitingAsync_RunWorkerValidCodeCompleted);
                        this._waitingAsyncWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de valider le code de vérification (1).");
            }
        }

        /// <summary>
        /// Clears any earlier acceptance and code message before the blocking call, then passes the
        /// service result or the thrown exception on through e.Result.
        /// </summary>
        private void waitingValidCodeAsync_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.IsCheckingCodeValid = false;
                this.CodeMessage = string.Empty;
                this.WaitingLoaderVisible = true;
                this.CanCancelSubscribe = false;

                e.Result = WebRequestService.ValidateRegistrationCheckingCode(Settings.Default.RegistrationValidateCheckingCodeWebServiceUri, this.NewUser);
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// A null result or an exception counts as a service error, while a bool is the verdict and
        /// any other type counts as rejected. A rejected code is not an error and leaves the
        /// counter alone. Each error increments the static counter: the first shows a retry
        /// message, and the second sets IsCheckingCodeValid just as acceptance does, which disables
        /// both commands. The finally block always hides the loader and allows cancelling again.
        /// </summary>
        private void waitingAsync_RunWorkerValidCodeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (this._waitingAsyncWorker != null)
                {
                    this._waitingAsyncWorker.Dispose();
                }

                var isError = false;
                if (e.Result == null)
                {
                    isError = true;
                }
                else if (e.Result != null && e.Result is Exception)
                {
                    var exception = (Exception)e.Result;
                    LoggerService.Log(LogModule.KERNEL, LogType.ERROR, exception.Message, exception);
                    isError = true;
                }
                else
                {
                    var result = (e.Result as bool?) ?? false;
                    if (result)
                    {
                        this.IsCheckingCodeValid = true;
                        this.CodeMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgValidCheckingCode");
                        this.SendCodeMessage = string.Empty;
                    }
                    else
                    {
                        this.IsCheckingCodeValid = false;
                        this.CodeMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgErrorCheckingCode");
                    }
                }
                
                if (isError)
                {
                    _validCheckingCodeTentativeCount++;
                    if (_validCheckingCodeTentativeCount < 2)
                    {
                        this.IsCheckingCodeValid = false;
                        this.CodeMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgErrorUnavailableCheckingCode");
                    }
                    else
                    {
                        this.CodeMessage = ResourceDictionaryHelper.GetResourceString("usrvmMsgErrorUnavailableCodeSevice");
                        this.SendCodeMessage = string.Empty;
                        this.IsCheckingCodeValid = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Impossible de valider le code de vérification (2).");
            }
            finally
            {
                this.WaitingLoaderVisible = false;
                this.CanCancelSubscribe = true;
            }
        }

        #endregion

    }
}
