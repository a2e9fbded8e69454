/*
 * Countdown window: a one-second DispatcherTimer decrements the remaining seconds, shows them, and
 * closes the window at zero, while the button closes it at once.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Home.DialogBox
{
    /// <summary>
    /// Compte à rebours qui se ferme seul à zéro, ou plus tôt par son bouton
    /// </summary>
    public partial class MyWaitingBox : Window
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int _remainingSeconds;

        public MyWaitingBox(string message, int seconds, string dontWaitText)
        {
            this.InitializeComponent();
            this.lblMessage.Text = message;
            this.btnDontWait.Content = dontWaitText;
            this._remainingSeconds = seconds;
            this.lblRemainingSeconds.Text = seconds.ToString();
            this._timer.Tick += this.timer_Tick;
            this._timer.Start();
            // Stopping the timer on close, whatever the cause, prevents further ticks on a closed
            // window.
            this.Closed += (sender, e) => this._timer.Stop();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            this._remainingSeconds--;
            this.lblRemainingSeconds.Text = this._remainingSeconds.ToString();
            // With 3 seconds the label shows 2, 1, 0 and the window closes on the third tick; 0 or
            // less closes on the first tick, one second in.
            if (this._remainingSeconds <= 0)
            {
                this.Close();
            }
        }

        private void btnDontWait_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
