/*
 * Displays a camera feed, saves still captures of it, and runs motion detection with on-screen
 * alerts. Captures run on the UI thread: the control is hidden, uxVideo is resized, a 50 ms
 * BackgroundWorker delays the render, then a completion handler renders uxVideo, restores the
 * display size and sets flags that other threads poll. A thread started by the constructor builds
 * a MotionDetectionService from a first snapshot and calls detectMotion on the UI thread every 250
 * ms. Two consecutive positive frames, at most once per 20 s, start a thread that takes a
 * full-size capture and raises OnMotionDetected.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO;
using System.Threading;
using System.ComponentModel;
using Home.DialogBox;
using Home.Properties;
using Home.Utils;
using System.Windows.Media;
using System.Drawing;
using WPFMediaKit.DirectShow.Controls;
using Home.Common;

namespace Home.Views.UserControlViews
{
    public partial class UcCameraProfileView : UserControl
    {
        /// <summary>
        /// Played on each manual capture, and on motion captures when no siren is loaded; stays
        /// null unless CaptureSoundActived was set at construction.
        /// </summary>
        private System.Media.SoundPlayer _soundPlayer;
        /// <summary>
        /// Takes priority over _soundPlayer for motion captures; stays null unless
        /// SirenSoundActived was set at construction.
        /// </summary>
        private System.Media.SoundPlayer _sirenPlayer;
        /// <summary>
        /// Target path kept between CaptureImage and saveCapture, because the save runs later, in
        /// the BackgroundWorker completion callback.
        /// </summary>
        private string _captureFilePath;

        /// <summary>
        /// Pixel size of the pending manual capture, set by CaptureImage and read by saveCapture to
        /// size the RenderTargetBitmap.
        /// </summary>
        private int _captureImageHeight = 0;
        private int _captureImageWidth = 0;
        
        /// <summary>
        /// Built on the motion thread after its 3 s start delay; detectMotion and
        /// setMotionLevelUiIndicator read it, so they only work once motionPeriodicControl has
        /// created it.
        /// </summary>
        private MotionDetectionService _motionDetector;
        public delegate void CaptureDelegate(string pCaptureFileName, int pCaptureHeight, int pCaptureWidth);
        /// <summary>
        /// Shared stop flag read by the motion loop and by detectMotion; cleared by
        /// StopMotionDetection and by each error handler on the motion path, which ends the loop.
        /// </summary>
        private Boolean _runningMotionDetection = false;
        /// <summary>
        /// Caller-supplied level compared against MotionDetectionSensitivityValue; it is only set
        /// when detection is enabled with a level above zero.
        /// </summary>
        private int _motionDetectionSensitivityLevel;
        /// <summary>
        /// Motion level passed to the detector and used by the indicator bars to pick their colors;
        /// derived from the sensitivity by getTriggerAlertThreshold.
        /// </summary>
        private int _triggerAlertThreshold;        
        /// <summary>
        /// Counts consecutive positive comparisons; any frame without motion resets it to zero, so
        /// an alert needs two positive frames in a row.
        /// </summary>
        private int _alertMotionConfirmationCounter;        
        /// <summary>
        /// MinValue makes the first loop iteration run detectMotion at once.
        /// </summary>
        private DateTime _lastRunMotionDetection = DateTime.MinValue;
        /// <summary>
        /// Starts 15 s in the past so that, with the 20 s cooldown in detectMotion, the first alert
        /// can fire about 5 s after construction.
        /// </summary>
        private DateTime _lastMotionDetectionAlertSent = DateTime.Now.AddSeconds(-15);
        /// <summary>
        /// Handshake between the alert thread, which polls these fields, and the UI-thread capture
        /// callbacks, which set them; captureImageWithMotion resets them before each capture.
        /// </summary>
        private Boolean _captureWithMotionCompleted = false;
        private Boolean _isCaptureWithMotionDone = false;
        private Exception _innerExceptionCaptureWithMotion = null;
        private Bitmap _bitmapCaptureWithMotion;
        /// <summary>
        /// Number of detection ticks the alert text stays visible after an alert; it counts down on
        /// later ticks and may go negative until it is reset past -50.
        /// </summary>
        private int _alertDisplayCounter;

        public int CameraProfileId { get; set; }

        /// <summary>
        /// Height of uxVideo in normal display, chosen by aspect ratio; captures restore it
        /// afterwards, and small snapshots are rendered at 280 by this height.
        /// </summary>
        private int _displaySizeHeight { get; set; }
        
        /// <summary>
        /// Bar colors set by setMotionLevelUiIndicator: a lit bar is orange-red at or above the
        /// trigger threshold and yellow below it; an unlit bar is blue below the threshold and
        /// green at or above it.
        /// </summary>
        SolidColorBrush _colorIndicatorMotionOverThreshold = new SolidColorBrush(Colors.OrangeRed);
        SolidColorBrush _colorIndicatorMotionAccepted = new SolidColorBrush(Colors.Yellow);
        SolidColorBrush _colorIndicatorThreshold = new SolidColorBrush(Colors.CornflowerBlue);
        SolidColorBrush _colorIndicatorNormal = new SolidColorBrush(Colors.LightGreen);

        /// <summary>
        /// Importance de la sensibilité
        /// </summary>
        private enum MotionDetectionSensitivityValue
        {            
            /// <summary>
            /// Lower bounds tested from highest to lowest by getTriggerAlertThreshold: a higher
            /// sensitivity gives a lower trigger threshold.
            /// </summary>
            D_Hight = 90,
            C_Medium = 70,
            B_Low = 45,
            A_VeryLow = 15
        }
        /// <summary>
        /// Limit indicator pour passer au niveau suivant.
        /// </summary>
        private enum MotionDetectionThresholdValue
        {
            /// <summary>
            /// Levels of the eight indicator bars indicatorMotionLevel3 to indicatorMotionLevel24,
            /// spaced by 3; some of them are also returned as trigger thresholds.
            /// </summary>
            H_VeryHigh = 24,
            G_Hight = 21,
            F_HighLow = 18,
            E_MediumHigh = 15,
            D_Medium = 12,
            C_MediumLow = 9,
            B_Low = 6,
            A_VeryLow = 3
        }


        public string CameraProfileName { get; set; }
       
        public Boolean CaptureCompleted { get; set; }

        public Boolean IsCaptureDone { get; set; }

        public Exception InnerException { get; set; }

        /// <summary>
        /// Depend du format d'image defini par l'utilisateur.
        /// </summary>
        public int MotionCaptureHeight { get; set; }
        public int MotionCaptureWidth { get; set; }

        public event EventHandler<MotionDetectedEventArgs> OnMotionDetected;


        //###########################################################################
        public UcCameraProfileView(UcCameraProfileInitializingParam initializingParam)
        {
            InitializeComponent();
            try
            {
                // Sets the display and preview heights by aspect ratio; any other ResolutionType
                // sets neither, leaving _displaySizeHeight at 0.
                switch (initializingParam.ResolutionType)
                {
                    case UcCameraProfileInitializingParam.UcResolutionType.r4_3:
                        // 210 is 280 × 3/4, matching the fixed 280 display width; 640 requests a
                        // 4:3 source width.
                        uxVideo.Height = _displaySizeHeight = 210;
                        uxVideo.DesiredPixelWidth = 640;
                        previewMotion.Height = 125;
                        break;

                    case UcCameraProfileInitializingParam.UcResolutionType.r16_9:
                        // 158 rounds 280 × 9/16 = 157.5; 853 rounds 480 × 16/9, a 16:9 width.
                        uxVideo.Height = _displaySizeHeight = 158;
                        uxVideo.DesiredPixelWidth = 853;
                        previewMotion.Height = 94;
                        break;
                }
                if (initializingParam.CaptureSoundActived)
                {
                    _soundPlayer = new System.Media.SoundPlayer(Properties.Resources.CaptureSound);
                }
                if (initializingParam.SirenSoundActived)
                {
                    _sirenPlayer = new System.Media.SoundPlayer(Properties.Resources.Siren);
                }
                
                // Detection starts only when enabled with a level above zero, so a level of 0
                // turns it off even when the flag is set.
                if (initializingParam.MotionDetectionActived && initializingParam.MotionDetectionSensitivityLevel > 0)
                {
                    _motionDetectionSensitivityLevel = initializingParam.MotionDetectionSensitivityLevel;
                    // Starts the motion thread at once; CameraProfileId, CameraProfileName and
                    // MotionCaptureHeight/Width are only read later, first in messages or when an
                    // alert fires.
                    this.startMotionDetection();
                }
            }
            catch (Exception uiException)
            {
                throw uiException;
            }
        }

        /// <summary>
        /// From another thread, resets the status flags and blocks on Dispatcher.Invoke while the
        /// UI-thread branch starts the capture. The save finishes later, so callers poll
        /// CaptureCompleted and then read IsCaptureDone and InnerException; the flags are only
        /// reset on this off-thread path.
        /// </summary>
        public void CaptureImage(string pCaptureFilePath, Int32 pCaptureHeight, Int32 pCaptureWidth)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                CaptureCompleted = false;
                IsCaptureDone = false;
                InnerException = null;
                this.Dispatcher.Invoke(new CaptureDelegate(this.CaptureImage), pCaptureFilePath, pCaptureHeight, pCaptureWidth);
            }
            else
            {
                try
                {
                    if (_soundPlayer != null)
                    {
                        _soundPlayer.Play();
                    }
                    // The control stays hidden while uxVideo has the capture size, and is shown
                    // again by the completion handler or the catch below.
                    this.Visibility = Visibility.Hidden;

                    uxVideo.Height = _captureImageHeight = pCaptureHeight;
                    uxVideo.Width = _captureImageWidth = pCaptureWidth;
                    _captureFilePath = pCaptureFilePath;

                    // The 50 ms worker only delays the save; RunWorkerCompleted returns to the UI
                    // thread, where saveCapture renders uxVideo at its new size.
                    BackgroundWorker myWaiting = new BackgroundWorker();
                    myWaiting.DoWork += waitingCaptureImage_DoWork;
                    myWaiting.RunWorkerCompleted += waitingAsync_RunCaptureImageCompleted;
                    myWaiting.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    // A failure before the worker starts means no completion handler will run, so
                    // the display size, visibility and CaptureCompleted are restored here.
                    MyMessageBox myMessageBox = new MyMessageBox(string.Format("{0} {1} - {2}", "Erreur de capture de l'image dans : ", pCaptureFilePath, ex.Message), "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                    myMessageBox.ShowDialog();

                    this.InnerException = ex;
                    this.IsCaptureDone = false;

                    uxVideo.Height = _displaySizeHeight;
                    // 280 is the fixed display width, also used by captureSmallImage.
                    uxVideo.Width = 280;
                    this.Visibility = Visibility.Visible;
                    this.CaptureCompleted = true;
                }
            }
        }

        private void waitingCaptureImage_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(50);
        }

        /// <summary>
        /// Runs on the UI thread; the finally block always restores the display, shows the control
        /// and sets CaptureCompleted, so a polling caller is released whether or not the save
        /// worked.
        /// </summary>
        private void waitingAsync_RunCaptureImageCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                saveCapture();
            }
            catch (Exception ex)
            {
                MyMessageBox myMessageBox = new MyMessageBox(string.Format("{0} {1} - {2}", "Erreur de capture de l'image dans : ", _captureFilePath, ex.Message), "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                myMessageBox.ShowDialog();

                this.InnerException = ex;
                IsCaptureDone = false;
            }
            finally
            {
                uxVideo.Height = _displaySizeHeight;
                uxVideo.Width = 280;
                this.Visibility = Visibility.Visible;
                this.CaptureCompleted = true;
            }
        }

        /// <summary>
        /// Renders uxVideo at the requested size as 32-bit BGRA at 96 DPI, JPEG-encodes it and
        /// writes _captureFilePath. If an existing file there is locked, it returns with
        /// IsCaptureDone false and no exception, so InnerException is not set.
        /// </summary>
        private void saveCapture()
        {
            RenderTargetBitmap myImage = new RenderTargetBitmap(_captureImageWidth, _captureImageHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            myImage.Render(uxVideo);

            JpegBitmapEncoder myEncoder = new JpegBitmapEncoder();
            BitmapFrame myFrame = BitmapFrame.Create(myImage);
            myEncoder.Frames.Add(myFrame);

            if (FileService.isFileExists(_captureFilePath) && FileService.isFileLocked(_captureFilePath))
            {
                IsCaptureDone = false;
                return;
            };
            // File.Create replaces any existing file at the path.
            Stream myStream = File.Create(_captureFilePath);
            myEncoder.Save(myStream);
            myStream.Close();
            myStream.Dispose();
            IsCaptureDone = true;
        }

        //#####################################################
        //motion detection section
        public void StopMotionDetection()
        {
            try
            {
                // The loop sleeps 50 ms per pass, so the 500 ms wait gives it time to see the
                // cleared flag, make its last detectMotion call and exit.
                this._runningMotionDetection = false;
                Thread.Sleep(TimeSpan.FromMilliseconds(500));
            }
            catch(Exception ex)
            {
                throw new Exception("Impossible d'arréter le detecteur de mouvement", ex);
            }
        }

        private void startMotionDetection()
        {
            try
            {
                // Guards against a second motion thread while one is already running.
                if (!this._runningMotionDetection)
                {
                    this._runningMotionDetection = true;
                    new Thread(motionPeriodicControl) { Name = "MotionDetectionThread_MDT" }.Start();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Erreur de démarrage du detecteur de mouvement", ex);
            }
        }

        private void motionPeriodicControl()
        {
            try
            {
                // Computed before the detector is built, since the detector receives it as its
                // last argument.
                this._triggerAlertThreshold = this.getTriggerAlertThreshold();
                Thread.Sleep(3000);//waiting for app and cam fully started BEFORE computing background.
                // captureSmallImage marshals to the UI thread; its snapshot is passed to the
                // detector together with the pixellate and background-refresh settings.
                _motionDetector = new MotionDetectionService(_motionDetectionSensitivityLevel, Properties.Settings.Default.MotionDetectionPixellatePixelSizeImages, Properties.Settings.Default.MotionDetectionRefreshBackgroundLevel, Properties.Settings.Default.MotionDetectionRefreshBackgroundLoopStep, captureSmallImage(), this._triggerAlertThreshold);
                while (this._runningMotionDetection)
                {
                    // Polls every 50 ms but compares only when 250 ms have passed, so at most
                    // about four comparisons a second, each run synchronously on the UI thread.
                    if (this._lastRunMotionDetection.AddMilliseconds(250) <= DateTime.Now)
                    {
                        this.detectMotion();
                        this._lastRunMotionDetection = DateTime.Now;
                    }
                    Thread.Sleep(TimeSpan.FromMilliseconds(50));
                }
                // One last call after the loop ends: with the flag cleared, detectMotion only
                // hides previewMotionDetection.
                this.detectMotion();
            }
            catch (Exception ex)
            {
                // Any error stops detection and shows the message box from this background thread.
                this._runningMotionDetection = false;
                MessageBox.Show(String.Format("Le detecteur de mouvement du profil {0} ({1}) a rencontré une erreur et a dû être arrété.\nErreur UI1 : {2}", CameraProfileId.ToString(), CameraProfileName, ex.Message), "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        private delegate void DetectMotionDelegate();
        /// <summary>
        /// Callable from any thread; off the UI thread it re-invokes itself synchronously through
        /// the Dispatcher, so the motion loop blocks until each comparison is done.
        /// </summary>
        private void detectMotion()
        {
            try
            {
                if (this.Dispatcher.Thread != Thread.CurrentThread)
                {
                    this.Dispatcher.Invoke(new DetectMotionDelegate(this.detectMotion));
                }
                else
                {                
                    if(this._runningMotionDetection)
                    {
                        Bitmap imageToProceed = captureSmallImage();
                        // Passed by ref; the preview below is built from imageToProceed after the
                        // call, so it shows whatever the detector leaves in it.
                        if(this._motionDetector.CompareToDetectMotion(ref imageToProceed))
                        {                        
                            this._alertMotionConfirmationCounter++;
                            // Example: two positive frames in a row bring the counter to 2, and
                            // the alert fires if 20 s have passed since the last one. The counter
                            // is not reset after an alert, so later positive frames are held back
                            // only by the 20 s cooldown.
                            if(this._alertMotionConfirmationCounter >= 2 && this._lastMotionDetectionAlertSent.AddSeconds(20) <= DateTime.Now)
                            {
                                this.txtAlert.Visibility = Visibility.Visible;
                                // Keeps the alert text up for about 20 ticks, roughly 5 s at one
                                // comparison per 250 ms.
                                this._alertDisplayCounter = 20;
                                this._lastMotionDetectionAlertSent = DateTime.Now;
                                // Runs on its own thread because it waits for capture callbacks
                                // that need the UI thread; waiting here, on the UI thread, would
                                // block them.
                                new Thread(requestCaptureWaitAndSendEvent) { Name = "RequestCaptureSendEventThread_CSE" }.Start();
                            }
                            else
                            {
                                // Positive frames that do not alert count the alert display down
                                // just like quiet frames.
                                this._alertDisplayCounter--;
                                if (this._alertDisplayCounter <= 0)
                                {
                                    this.txtAlert.Visibility = Visibility.Hidden;
                                }
                            }                            
                        }
                        else
                        {
                            this._alertMotionConfirmationCounter = 0;
                            this._alertDisplayCounter--;
                            // Example: after an alert the counter is 20; 20 quiet ticks bring it
                            // to 0 and hide the text; it keeps falling to -51 and is then reset to
                            // 0, which keeps it bounded.
                            if (this._alertDisplayCounter < -50)
                            {
                                this._alertDisplayCounter = 0;
                            }
                            else if (this._alertDisplayCounter == 0)
                            {
                                this.txtAlert.Visibility = Visibility.Hidden;
                            }                            
                        }

                        //preview sur l'UI
                        MemoryStream memory = new MemoryStream();
                        // The preview is JPEG-encoded into memory and copied into a fresh stream
                        // for the WPF BitmapImage.
                        imageToProceed.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = new MemoryStream(memory.ToArray());
                        bitmapImage.EndInit();
                        this.previewMotion.Source = bitmapImage;
                        this.setMotionLevelUiIndicator();
                    }
                    else
                    {
                        // Reached once the flag has been cleared, as in the final call from
                        // motionPeriodicControl.
                        this.previewMotionDetection.Visibility = Visibility.Hidden;                        
                    }
                }
            }
            catch (Exception ex)
            {
                this._runningMotionDetection = false;
                MessageBox.Show(string.Format("Le detecteur de mouvement du profil {0} ({1}) a rencontré une erreur et a dû être arrété.\nErreur UI2 : {2}", this.CameraProfileId.ToString(), this.CameraProfileName, ex.Message), "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs on its own thread: starts a motion capture on the UI thread, waits for it, then
        /// raises OnMotionDetected with the captured bitmap.
        /// </summary>
        private void requestCaptureWaitAndSendEvent()
        {
            try
            {
                //request capture with event.
                this.captureImageWithMotion();

                //wait capture.       
                while (!this._captureWithMotionCompleted)
                {
                    // Busy-waits in 10 ms steps until the completion handler's finally block, or
                    // the early catch in captureImageWithMotion, sets the flag.
                    Thread.Sleep(10);
                }
                // A failed capture rethrows its stored exception here, and the catch below stops
                // detection.
                if (!this._isCaptureWithMotionDone && this._innerExceptionCaptureWithMotion != null)
                    throw this._innerExceptionCaptureWithMotion;
                // The event is raised only when a capture succeeded and left a bitmap.
                if (this._isCaptureWithMotionDone && this._bitmapCaptureWithMotion != null)
                {
                    //send event
                    MotionDetectedEventArgs motionArgs = new MotionDetectedEventArgs(CameraProfileId, CameraProfileName, _bitmapCaptureWithMotion);
                    // Raise the event
                    if (OnMotionDetected != null)
                    {
                        // Raised on this worker thread with a null sender; handlers that touch the
                        // UI have to marshal to it themselves.
                        OnMotionDetected(null, motionArgs);
                    }
                }
                // Restarts the cooldown after the capture ends, so the 20 s gap runs from the end
                // of the capture rather than only from the alert.
                this._lastMotionDetectionAlertSent = DateTime.Now;
            }
            catch (Exception ex)
            {
                this._runningMotionDetection = false;
                MessageBox.Show(string.Format("{0} {1}", "Le service de détection de mouvement à rencontré une erreur et a été arrété. Essayez de corriger le problème puis redémarrer l'application (requestCaptureWaitAndSendEvent error). Erreur UI3 :", ex.Message), "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //####################################################################################################
        //Tools
        //####################################################################################################
        private int getTriggerAlertThreshold()
        {
            // Example: sensitivity 95 gives threshold 3, 75 gives 6, 50 gives 9, 20 gives 15, and
            // anything below 15 gives 21.
            if (this._motionDetectionSensitivityLevel >= (int)MotionDetectionSensitivityValue.D_Hight)
            {
                return (int)MotionDetectionThresholdValue.A_VeryLow;
            }
            else if (this._motionDetectionSensitivityLevel >= (int)MotionDetectionSensitivityValue.C_Medium)
            {
                return (int)MotionDetectionThresholdValue.B_Low;
            }
            else if (this._motionDetectionSensitivityLevel >= (int)MotionDetectionSensitivityValue.B_Low)
            {
                return (int)MotionDetectionThresholdValue.C_MediumLow;
            }
            else if(this._motionDetectionSensitivityLevel >= (int)MotionDetectionSensitivityValue.A_VeryLow)
            {
                return (int)MotionDetectionThresholdValue.E_MediumHigh;
            }
            else
            {
                return (int)MotionDetectionThresholdValue.G_Hight;
            }           
        }

        /// <summary>
        /// For each of eight bars, MotionLevel strictly above the bar's level lights it, and the
        /// trigger threshold picks the shade. Example with threshold 9 and MotionLevel 10: bars 3
        /// and 6 yellow, bar 9 orange-red, bars 12 to 24 green; with MotionLevel 5 instead, bar 3
        /// yellow, bar 6 blue, bars 9 to 24 green.
        /// </summary>
        private void setMotionLevelUiIndicator()
        {
            if (this._motionDetector.MotionLevel > (int)MotionDetectionThresholdValue.A_VeryLow)
            {
                if (this._triggerAlertThreshold <= (int)MotionDetectionThresholdValue.A_VeryLow)
                {
                    this.indicatorMotionLevel3.Fill = this._colorIndicatorMotionOverThreshold;
                }
                else
                {
                    this.indicatorMotionLevel3.Fill = this._colorIndicatorMotionAccepted;
                }
            }
            else
            {
                if (this._triggerAlertThreshold > (int)MotionDetectionThresholdValue.A_VeryLow)
                {
                    this.indicatorMotionLevel3.Fill = this._colorIndicatorThreshold;
                }
                else
                {
                    this.indicatorMotionLevel3.Fill = this._colorIndicatorNormal;
                }
            }

            if (this._motionDetector.MotionLevel > (int)MotionDetectionThresholdValue.B_Low)
            {
                if (this._triggerAlertThreshold <= (int)MotionDetectionThresholdValue.B_Low)
                {
                    this.indicatorMotionLevel6.Fill = this._colorIndicatorMotionOverThreshold;
                }
                else
                {
                    this.indicatorMotionLevel6.Fill = this._colorIndicatorMotionAccepted;
                }
            }
            else
            {
                if (this._triggerAlertThreshold > (int)MotionDetectionThresholdValue.B_Low)
                {
                    this.indicatorMotionLevel6.Fill = this._colorIndicatorThreshold;
                }
                else
                {
                    this.indicatorMotionLevel6.Fill = this._colorIndicatorNormal;
                }
            }

            if (this._motionDetector.MotionLevel > (int)MotionDetectionThresholdValue.C_MediumLow)
            {
                if (this._triggerAlertThreshold <= (int)MotionDetectionThresholdValue.C_MediumLow)
                {
                    this.indicatorMotionLevel9.Fill = this._colorIndicatorMotionOverThreshold;
                }
                else
                {
                    this.indicatorMotionLevel9.Fill = this._colorIndicatorMotionAccepted;
                }
            }
            else
            {
                if (this._triggerAlertThreshold > (int)MotionDetectionThresholdValue.C_MediumLow)
                {
                    this.indicatorMotionLevel9.Fill = this._colorIndicatorThreshold;
                }
                else
                {
                    this.indicatorMotionLevel9.Fill = this._colorIndicatorNormal;
                }
            }

            if (this._motionDetector.MotionLevel > (int)MotionDetectionThresholdValue.D_Medium)
            {
                if (this._triggerAlertThreshold <= (int)MotionDetectionThresholdValue.D_Medium)
                {
                    this.indicatorMotionLevel12.Fill = this._colorIndicatorMotionOverThreshold;
                }
                else
                {
                    this.indicatorMotionLevel12.Fill = this._colorIndicatorMotionAccepted;
                }
            }
            else
            {
                if (this._triggerAlertThreshold > (int)MotionDetectionThresholdValue.D_Medium)
                {
                    this.indicatorMotionLevel12.Fill = this._colorIndicatorThreshold;
                }
                else
                {
                    this.indicatorMotionLevel12.Fill = this._colorIndicatorNormal;
                }
            }

            if (this._motionDetector.MotionLevel > (int)MotionDetectionThresholdValue.E_MediumHigh)
            {
                if (this._triggerAlertThreshold <= (int)MotionDetectionThresholdValue.E_MediumHigh)
                {
                    this.indicatorMotionLevel15.Fill = this._colorIndicatorMotionOverThreshold;
                }
                else
                {
                    this.indicatorMotionLevel15.Fill = this._colorIndicatorMotionAccepted;
                }
            }
            else
            {
                if (this._triggerAlertThreshold > (int)MotionDetectionThresholdValue.E_MediumHigh)
                {
                    this.indicatorMotionLevel15.Fill = this._colorIndicatorThreshold;
                }
                else
                {
                    this.indicatorMotionLevel15.Fill = this._colorIndicatorNormal;
                }
            }

            if (this._motionDetector.MotionLevel > (int)MotionDetectionThresholdValue.F_HighLow)
            {
                if (this._triggerAlertThreshold <= (int)MotionDetectionThresholdValue.F_HighLow)
                {
                    this.indicatorMotionLevel18.Fill = this._colorIndicatorMotionOverThreshold;
                }
                else
                {
                    this.indicatorMotionLevel18.Fill = this._colorIndicatorMotionAccepted;
                }
            }
            else
            {
                if (this._triggerAlertThreshold > (int)MotionDetectionThresholdValue.F_HighLow)
                {
                    this.indicatorMotionLevel18.Fill = this._colorIndicatorThreshold;
                }
                else
                {
                    this.indicatorMotionLevel18.Fill = this._colorIndicatorNormal;
                }
            }

            if (this._motionDetector.MotionLevel > (int)MotionDetectionThresholdValue.G_Hight)
            {
                if (this._triggerAlertThreshold <= (int)MotionDetectionThresholdValue.G_Hight)
                {
                    this.indicatorMotionLevel21.Fill = this._colorIndicatorMotionOverThreshold;
                }
                else
                {
                    this.indicatorMotionLevel21.Fill = this._colorIndicatorMotionAccepted;
                }
            }
            else
            {
                if (this._triggerAlertThreshold > (int)MotionDetectionThresholdValue.G_Hight)
                {
                    this.indicatorMotionLevel21.Fill = this._colorIndicatorThreshold;
                }
                else
                {
                    this.indicatorMotionLevel21.Fill = this._colorIndicatorNormal;
                }
            }

            if (this._motionDetector.MotionLevel > (int)MotionDetectionThresholdValue.H_VeryHigh)
            {
                if (this._triggerAlertThreshold <= (int)MotionDetectionThresholdValue.H_VeryHigh)
                {
                    this.indicatorMotionLevel24.Fill = this._colorIndicatorMotionOverThreshold;
                }
                else
                {
                    this.indicatorMotionLevel24.Fill = this._colorIndicatorMotionAccepted;
                }
            }
            else
            {
                if (this._triggerAlertThreshold > (int)MotionDetectionThresholdValue.H_VeryHigh)
                {
                    this.indicatorMotionLevel24.Fill = this._colorIndicatorThreshold;
                }
                else
                {
                    this.indicatorMotionLevel24.Fill = this._colorIndicatorNormal;
                }
            }
        }        

        private delegate void CaptureSmallDelegate();
        /// <summary>
        /// Off the UI thread, Dispatcher.Invoke runs the lambda synchronously, so retValue is
        /// filled before it is returned. On the UI thread, renders uxVideo at 280 by
        /// _displaySizeHeight, BMP-encodes it into memory and wraps it as a System.Drawing.Bitmap.
        /// On error, detection is stopped and null is returned.
        /// </summary>
        private Bitmap captureSmallImage()
        {
            try
            {
                if (this.Dispatcher.Thread != Thread.CurrentThread)
                {
                    Bitmap retValue = null;
                    this.Dispatcher.Invoke(new CaptureSmallDelegate(() =>
                    {
                        retValue = this.captureSmallImage();
                    }));
                    return retValue;       
                }
                else
                {
                    RenderTargetBitmap myImage = new RenderTargetBitmap(280, _displaySizeHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                    myImage.Render(uxVideo);

                    BmpBitmapEncoder myEncoder = new BmpBitmapEncoder();
                    BitmapFrame myFrame = BitmapFrame.Create(myImage);
                    myEncoder.Frames.Add(myFrame);

                    Stream myStream = new MemoryStream();
                    myEncoder.Save(myStream);
                    // The stream stays open because a System.Drawing.Bitmap built from a stream
                    // needs that stream for as long as the bitmap is used.
                    return new Bitmap(myStream);
                }
            }
            catch (Exception ex)
            {
                this._runningMotionDetection = false;
                MessageBox.Show(string.Format("Le detecteur de mouvement du profil {0} ({1}) a rencontré une erreur et a dû être arrété.\nErreur UI4 : {2}", this.CameraProfileId.ToString(), this.CameraProfileName, ex.Message), "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        #region PUBLIC_METHODS
        private delegate void CaptureWithMotionDelegate();
        /// <summary>
        /// Called from the alert thread: resets the handshake fields, then re-invokes itself on the
        /// UI thread, which plays the siren (or the capture sound), hides the control, resizes
        /// uxVideo to MotionCaptureHeight/Width and starts the 50 ms worker.
        /// </summary>
        public void captureImageWithMotion()
        {
            try
            {
                if (this.Dispatcher.Thread != Thread.CurrentThread)
                {
                    this._captureWithMotionCompleted = false;
                    this._isCaptureWithMotionDone = false;
                    this._bitmapCaptureWithMotion = null;
                    this._innerExceptionCaptureWithMotion = null;
                    this.Dispatcher.Invoke(new CaptureWithMotionDelegate(this.captureImageWithMotion));//capture image dans le thread de la UI.                
                }
                else
                {
                    try
                    {
                        if (this._sirenPlayer != null)
                        {
                            this._sirenPlayer.Play();
                        }
                        else if (this._soundPlayer != null)
                        {
                            this._soundPlayer.Play();
                        }
                       
                        this.Visibility = Visibility.Hidden;
                        
                        this.uxVideo.Height = this.MotionCaptureHeight;
                        this.uxVideo.Width = this.MotionCaptureWidth;

                        BackgroundWorker myWaiting = new BackgroundWorker();
                        myWaiting.DoWork += waitingCaptureImageWithMotion_DoWork;
                        myWaiting.RunWorkerCompleted += waitingAsync_RunCaptureImageWithMotionCompleted;
                        myWaiting.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        // A failure before the worker starts means no completion handler will run,
                        // so the handshake is finished here to release the polling thread.
                        MyMessageBox myMessageBox = new MyMessageBox(string.Format("{0} - {1}", "Erreur de capture de l'image avec mouvement detecté. Erreur UI5 :", ex.Message), "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                        myMessageBox.ShowDialog();

                        this._innerExceptionCaptureWithMotion = ex;
                        this._bitmapCaptureWithMotion = null;
                        this._isCaptureWithMotionDone = false;                        
                        this._captureWithMotionCompleted = true;
                    }
                }
            }
            catch (Exception ex)
            {
                this._runningMotionDetection = false;
                MessageBox.Show(string.Format("Le detecteur de mouvement du profil {0} ({1}) a rencontré une erreur et a dû être arrété.\nErreur UI6 : {2}", this.CameraProfileId.ToString(), this.CameraProfileName, ex.Message), "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void waitingCaptureImageWithMotion_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(50);
        }

        /// <summary>
        /// Runs on the UI thread after the 50 ms worker: renders uxVideo at the motion-capture
        /// size, JPEG-encodes it into memory and decodes it into the bitmap handed to
        /// OnMotionDetected; that memory stream stays open with the bitmap.
        /// </summary>
        private void waitingAsync_RunCaptureImageWithMotionCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                RenderTargetBitmap myImage = new RenderTargetBitmap(this.MotionCaptureWidth, this.MotionCaptureHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                myImage.Render(uxVideo);

                JpegBitmapEncoder myEncoder = new JpegBitmapEncoder();
                BitmapFrame myFrame = BitmapFrame.Create(myImage);
                myEncoder.Frames.Add(myFrame);

                Stream myStream = new MemoryStream();
                myEncoder.Save(myStream);

                this._bitmapCaptureWithMotion = new Bitmap(myStream);

                this._isCaptureWithMotionDone = true;
            }
            catch(Exception ex)
            {
                this._innerExceptionCaptureWithMotion = ex;
                this._bitmapCaptureWithMotion = null;
                this._isCaptureWithMotionDone = false;
            }
            finally
            {
                uxVideo.Height = _displaySizeHeight;
                uxVideo.Width = 280;
                this.Visibility = Visibility.Visible;
                // Set last, after the result fields, in the order the polling thread reads them,
                // then the display is restored to its normal size.
                this._captureWithMotionCompleted = true;
            }
        }        
        #endregion
    }
}
