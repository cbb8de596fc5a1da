/*
 * Code-behind for a help page whose four buttons go back, open the how-to web page in the default
 * browser, show the console page, or open the feedback dialog. Each handler catches any exception
 * and writes it to the console log through vmConsole, so a failing button does not take down the
 * window.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;

using Zodiac.ViewModels;
using Zodiac.Views.Dialogs;

namespace Zodiac.Views
{
    public partial class PageHelp : Page
    {
        public PageHelp()
        {
            InitializeComponent();

            // The shown link text is built from the same base domain and path that
            // btnOpenWebSite_Click launches, so the address the user reads matches the one that
            // opens.
            txtWebSiteLink.Text = Code.ZodiacClient.BaseDomainURL + "/Home/HowTo";
        }

        private async void btnGoBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // An async void event handler cannot hand exceptions back to its caller, so this
            // try/catch is the only place a failure from fnGoBack is caught.
            try { await MainWindow.fnGoBack(); }
            catch (Exception Ex) { vmConsole.fnConsoleMessageAdd("Excception in PageHelp, [btnGoBack_Click()] --> " + Ex.Message); }
        }

        private void btnOpenWebSite_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute = true lets the operating system open the URL with the default
                // browser; with it false, Process.Start would treat the URL as a program file to
                // run and fail.
                Process.Start(new ProcessStartInfo { FileName = Code.ZodiacClient.BaseDomainURL + "/Home/HowTo", UseShellExecute = true });
            }
            catch (Exception Ex) { vmConsole.fnConsoleMessageAdd("Excception in PageHelp, [btnOpenWebSite_Click()] --> " + Ex.Message); }
        }
        
        private async void btnConsoleMessages_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try { await MainWindow.fnNavigate(new PageConsole()); }
            catch (Exception Ex) { vmConsole.fnConsoleMessageAdd("Exception in PageHelp, [fnNavigate()] --> " + Ex.Message); }
        }

        private void btnFeedBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try { MainWindow.fnShowDialog(new WinFeedBack()); }
            catch (Exception Ex) { vmConsole.fnConsoleMessageAdd("Exception in PageHelp, [btnFeedBack_Click()] --> " + Ex.Message); }
        }
    }
}
