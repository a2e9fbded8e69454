/*
 * Shows a failure to the user in a modal error box. When an exception is given, it is also logged
 * at error level and its full text is appended to the message.
 */
using System;
using System.Windows;
using BusinessLogicLayer.Utils;
using Home.DialogBox;
using log4net;

namespace Home.Utils
{
    internal class ExceptionHandler
    {
        private static readonly ILog logger = Logger.GetLogger(typeof(ExceptionHandler));

        internal static void HandleException(Exception ex, string message)
        {
            if (ex != null)
            {
                logger.Error(String.Format("Unhandeled exception: {0}", message), ex);
                // ex.ToString() includes the exception type, message and stack trace, so the
                // dialog shows all of them.
                var messageBox = new MyMessageBox(string.Format("{0} - {1}", message, ex.ToString()), "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                messageBox.ShowDialog();
            }
            else
            {
                var messageBox = new MyMessageBox(message, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                messageBox.ShowDialog();
            }
        }
    }
}
