/*
 * Shows a modal dialog for webcam transfer settings that opens on one of four tabs and reports OK
 * or Cancel to the caller. Each typed password is encrypted and written into the view model's
 * transfer parameters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using BusinessLogicLayer.Utils;
using Home.ViewModels;

namespace Home.Views
{
	/// <summary>
	/// Logique d'interaction pour WebcamParametersSettingView.xaml
	/// </summary>
	public partial class WebcamParametersSettingView : Window
	{
		/// <summary>
		/// Only the valid button sets OK, so closing any other way returns Cancel.
		/// </summary>
		private MessageBoxResult returnResult = MessageBoxResult.Cancel;

		public enum TabItemType
		{
			GENERAL,
			FTP,
			SMTP,
			LAN
		}

		public WebcamParametersSettingView(TabItemType initialTabItemSelected)
		{
			InitializeComponent();
			imgInfoDefaultSmtpServer.Source = new BitmapImage(new System.Uri("/Kipicam;component/Resources/Images/iconInformation.png", System.UriKind.Relative));

			tabItGeneral.IsSelected = initialTabItemSelected == TabItemType.GENERAL;
			tabItFtp.IsSelected = initialTabItemSelected == TabItemType.FTP;
			tabItSmtp.IsSelected = initialTabItemSelected == TabItemType.SMTP;
			tabItLan.IsSelected = initialTabItemSelected == TabItemType.LAN;
		}

		/// <summary>
		/// Hides Window.ShowDialog rather than overriding it, so only a call through this type
		/// returns this result.
		/// </summary>
		public new MessageBoxResult ShowDialog()
		{
			base.ShowDialog();
			return returnResult;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			btnCancel.Focus();
		}

		private void btnValid_Click(object sender, RoutedEventArgs e)
		{
			returnResult = MessageBoxResult.OK;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		// Les mots de passe saisis sont enregistrés chiffrés
		private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
		{
			// The DataContext must be this view model, or the cast fails.
			WebcamParametersSettingViewModel vm = (WebcamParametersSettingViewModel)DataContext;
			string passwordEncrypted = CryptographyServiceUtils.Encrypt(((PasswordBox)sender).Password);
			// Senders are told apart by reference, and any other PasswordBox falls through to the
			// LAN field.
			if (sender == txtFtpPassword)
			{
				vm.TransfertParameters.FtpPasswordEncrypted = passwordEncrypted;
			}
			else if (sender == txtSmtpPassword)
			{
				vm.TransfertParameters.SmtpPasswordEncrypted = passwordEncrypted;
			}
			else
			{
				vm.TransfertParameters.LanPasswordEncrypted = passwordEncrypted;
			}
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			// Marking the event handled keeps the link from also navigating inside the window.
			e.Handled = true;
		}
	}
}
