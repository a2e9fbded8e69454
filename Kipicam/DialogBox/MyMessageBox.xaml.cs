/*
 * Replaces the standard message box with a window of three buttons: left, center and right. Their
 * labels and visibility come from the requested MessageBoxButton style, with text taken from the
 * resource dictionary. Each click handler maps its button to a MessageBoxResult according to the
 * stored style and then closes the window. ShowDialog hands that result back once the modal window
 * closes, and any way of closing that sets no result yields Cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Home.Common;


namespace Home.DialogBox
{
    public partial class MyMessageBox : Window
    {
        /// <summary>
        /// Starts as Cancel, so closing from the title bar, or clicking a button whose case leaves
        /// it unchanged (such as Cancel on the right), returns Cancel.
        /// </summary>
        private MessageBoxResult returnResult = MessageBoxResult.Cancel;
        /// <summary>
        /// Set once by switchButton; the click handlers read it to decide what their button means.
        /// </summary>
        private MessageBoxButton buttonState;

        public MyMessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            InitializeComponent();
            this.switchButton(button);
            this.setText(messageBoxText, caption);
        }


        /// <summary>
        /// Same as the other constructor but also picks the icon; without it the image keeps
        /// whatever the markup gives it.
        /// </summary>
        public MyMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            InitializeComponent();
            this.switchButton(button);
            this.switchIcon(icon);
            this.setText(messageBoxText, caption);
        }

        /// <summary>
        /// Hides Window.ShowDialog, so it only applies when called through a MyMessageBox
        /// reference; a Window-typed reference gets the base bool? result instead.
        /// </summary>
        public new MessageBoxResult ShowDialog()
        {
            base.ShowDialog();
            return this.returnResult;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The right button is visible in every layout, so focus lands on Ok, Cancel or No.
            this.btnRight.Focus();
        }

        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            // Left is visible only in YesNoCancel, so that is the only case to map.
            switch (this.buttonState)
            {
                case MessageBoxButton.YesNoCancel:
                    this.returnResult = MessageBoxResult.Yes;
                    break;
            }

            Close();
        }

        private void btnCenter_Click(object sender, RoutedEventArgs e)
        {
            // In YesNoCancel the right button is Cancel and sets nothing, relying on the Cancel
            // default.
            switch (this.buttonState)
            {
                case MessageBoxButton.OKCancel:
                    this.returnResult = MessageBoxResult.OK;
                    break;
                case MessageBoxButton.YesNoCancel:
                    this.returnResult = MessageBoxResult.No;
                    break;
                case MessageBoxButton.YesNo:
                    this.returnResult = MessageBoxResult.Yes;
                    break;
            }

            Close();
        }

        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            switch (this.buttonState)
            {
                case MessageBoxButton.OK:
                    this.returnResult = MessageBoxResult.OK;
                    break;
                case MessageBoxButton.YesNo:
                    this.returnResult = MessageBoxResult.No;
                    break;
            }

            Close();
        }

        /// <summary>
        /// OK shows only the right button, OKCancel and YesNo hide the left one, and YesNoCancel
        /// uses all three; for example, YesNo puts Yes in the center and No on the right, matching
        /// btnCenter_Click and btnRight_Click. Hidden rather than Collapsed keeps each button's
        /// space, so the visible ones stay in place.
        /// </summary>
        private void switchButton(MessageBoxButton button)
        {
            this.buttonState = button;
            switch (button)
            {
                case MessageBoxButton.OK:
                    btnLeft.Visibility = Visibility.Hidden;
                    btnCenter.Visibility = Visibility.Hidden;
                    btnRight.Content = ResourceDictionaryHelper.GetResourceString("msgbCommandOk");
                    break;
                case MessageBoxButton.OKCancel:
                    btnLeft.Visibility = Visibility.Hidden;
                    btnCenter.Content = ResourceDictionaryHelper.GetResourceString("msgbCommandOk");
                    btnRight.Content = ResourceDictionaryHelper.GetResourceString("msgbCommandCancel");
                    break;
                case MessageBoxButton.YesNoCancel:
                    btnLeft.Content = ResourceDictionaryHelper.GetResourceString("msgbCommandYes");
                    btnCenter.Content = ResourceDictionaryHelper.GetResourceString("msgbCommandNo");
                    btnRight.Content = ResourceDictionaryHelper.GetResourceString("msgbCommandCancel");
                    break;
                case MessageBoxButton.YesNo:
                    btnLeft.Visibility = Visibility.Hidden;
                    btnCenter.Content = ResourceDictionaryHelper.GetResourceString("msgbCommandYes");
                    btnRight.Content = ResourceDictionaryHelper.GetResourceString("msgbCommandNo");
                    break;
                // Other styles leave the buttons as the markup defines them, and no click maps to
                // a result, so the box returns Cancel.
                default:
                    break;
            }
        }

        private void switchIcon(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Stop:  //MessageBoxImage.Hand et MessageBoxImage.Error
                    imgIcon.Source = new BitmapImage(new Uri("/Kipicam;component/Resources/Images/iconError.png", UriKind.Relative));
                    break;
                case MessageBoxImage.Question:
                    imgIcon.Source = new BitmapImage(new Uri("/Kipicam;component/Resources/Images/iconQuestion.png", UriKind.Relative));
                    break;
                case MessageBoxImage.Warning:   //MessageBoxImage.Exclamation et MessageBoxImage.Warning
                    imgIcon.Source = new BitmapImage(new Uri("/Kipicam;component/Resources/Images/iconExclamation.png", UriKind.Relative));
                    break;
                case MessageBoxImage.Information:   //MessageBoxImage.Information et MessageBoxImage.Asterisk
                    imgIcon.Source = new BitmapImage(new Uri("/Kipicam;component/Resources/Images/iconInformation.png", UriKind.Relative));
                    break;
                // None hides the image while keeping its space in the layout.
                default:
                    imgIcon.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// The caption goes to a text block inside the window, not to the window title.
        /// </summary>
        private void setText(string messageBoxText, string caption)
        {
            lblCaption.Text = caption;
            lblMessage.Text = messageBoxText;
        }
    }
}
