/*
 * Shows the signed-in e-mail address and, for a login without "@", its expiry, and shows one of
 * two button panels depending on whether ZodiacClient reports an authenticated session. Every
 * button hands a freshly built page to MainWindow's navigation, and the back button returns
 * through MainWindow.fnGoBack.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    /// <summary>
    /// The signed-in account and the same actions as MainWindow's Account menu: the logged-in set
    /// or the logged-off set.
    /// </summary>
    public partial class PageAccount : Page
    {
        public PageAccount()
        {
            InitializeComponent();
        }

        private async void btnGoPack_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnGoBack();
        }

        /// <summary>
        /// Runs on each load, so the fields and panels match the login state when the page is
        /// shown, not when it was built.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                txtEmailAddress.Text = vmClientLogin.EmailAddress;
                txtExpires.Text = vmClientLogin.Expires;

                // Only a staff login (no "@") has an expiry date.
                stkExpires.Visibility = vmClientLogin.EmailAddress.Contains("@") || !ZodiacClient.IsAuthenticated ? Visibility.Collapsed : Visibility.Visible;
                // These two panels are set as opposites, so only one of them is visible.
                stkLoggedIn.Visibility = ZodiacClient.IsAuthenticated ? Visibility.Visible : Visibility.Collapsed;
                stkLoggedOff.Visibility = ZodiacClient.IsAuthenticated ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                // If EmailAddress is null, Contains throws before the panels are set, so they keep
                // their XAML visibility and the error is only logged.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageAccount, [Page_Loaded()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Each click builds a new page, so no state carries over from an earlier visit.
        /// </summary>
        private async void btnLogon_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnNavigate(new PageLogin());
        }

        private async void btnChangePassword_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnNavigate(new PageChangePassword());
        }

        private async void btnChangeEmailAddress_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnNavigate(new PageChangeEmailAddressRequest());
        }

        private async void btnSetPasswordWithPinCode_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnNavigate(new PageSetPasswordWithPin());
        }

        private async void btnCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnNavigate(new PageCreateAccount());
        }

        private async void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnNavigate(new PageSettings());
        }
    }
}
