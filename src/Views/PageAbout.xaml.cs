/*
 * About page: shows the client version once at construction and the licence details on each load,
 * and returns to the previous page through MainWindow.fnGoBack.
 */
using System;
using System.Windows.Controls;

using Zodiac.ViewModels;

namespace Zodiac.Views
{
    public partial class PageAbout : Page
    {
        public PageAbout()
        {
            InitializeComponent();

            txtVersion.Text = "Version " + Code.ZodiacClient.Version;
        }

        private async void btnGoBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The catch keeps an exception from fnGoBack inside this async void handler, which has
            // no caller that could observe it.
            try { await MainWindow.fnGoBack(); }
            catch (Exception Ex) { vmConsole.fnConsoleMessageAdd("Exception in PageAbout, [btnGoBack_Click()] --> " + Ex.Message); }
        }

        /// <summary>
        /// Read on every load, so a licence extended since the page was made is shown.
        /// </summary>
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            txtLicenseEmailAddress.Text = "Email Address: " + vmLicense.EmailAddress;
            txtLicenseKey.Text = "License Key: " + vmLicense.LicenseKey;
            txtLicenseExpiryDate.Text = "Expires: " + vmLicense.ExpiryDate;
        }
    }
}
