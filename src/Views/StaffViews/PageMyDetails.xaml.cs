/*
 * Code-behind for a staff details page that shows the signed-in email and expiry from static
 * vmClientLogin values and hands navigation and dialogs to MainWindow.
 */
using System.Windows.Controls;
using System.Windows;
using Zodiac.ViewModels;
using Zodiac.Views.Dialogs;

namespace Zodiac.Views.StaffViews
{
	public partial class PageMyDetails : System.Windows.Controls.Page
	{
		public PageMyDetails()
		{
			this.InitializeComponent();
            this.txtUsername.Text = vmClientLogin.EmailAddress;
		}

		private async void btnGoPack_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			await MainWindow.fnGoBack();
		}

		private void btnPassword_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			MainWindow.fnShowDialog(new WinStaffChangePassword());
		}

		private void btnAddStaff_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			MainWindow.fnShowDialog(new WinStaffAddNew());
		}

		private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
            // Unlike the username, which is read once in the constructor, this is re-read on every
            // Loaded event.
            this.txtExpires.Text = vmClientLogin.Expires;
		}
	}
}
