/*
 * Runs the forgotten-password page. The back button returns to the previous page, and the
 * send-code button does the main work. Send-code first checks that the server can be reached and
 * that the email address is valid. It then posts the trimmed address to the server's
 * /Clients/ForgottenPassword endpoint and reads the reply as XML. On "success" it moves on to
 * PageSetPasswordWithPin, passing the address along. Any failure is written to the console view
 * model instead of being shown to the user.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageForgottenPassword.xaml
    /// </summary>
    public partial class PageForgottenPassword : Page
    {
        public PageForgottenPassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler is async void, so any exception would escape to the dispatcher; catching it
        /// here turns failures into console messages.
        /// </summary>
        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await MainWindow.fnGoBack();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in PageForgottenPassword, [btnGoBack_Click()] --> " + ex.Message);
            }
        }

        private async void btnSendCode_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xDocForgottenPassword = new XDocument();
            NameValueCollection nvcParam = new NameValueCollection();

            try
            {
                // test connection
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Email validation runs only after the connection check passes, so an offline
                    // user sees the status-bar message rather than the invalid-email dialog.
                    if (ZodiacClient.fnIsValidEmail(txtEmailAddress.Text))
                    {
                        form.Add(new StringContent(this.txtEmailAddress.Text.Trim()), "txtEmailAddress");
                        HttpResponseMessage response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ForgottenPassword", form);
                        string strResponse = await response.Content.ReadAsStringAsync();
                        xDocForgottenPassword = XDocument.Parse(strResponse);
                        
                        // The reply must have a root Response element with Return and Message
                        // children. If any of these is missing, the code throws a
                        // NullReferenceException, which the catch below logs to the console.
                        switch (xDocForgottenPassword.Element("Response").Element("Return").Value)
                        {
                            case "success":
                                nvcParam.Add("txtEmailAddress", this.txtEmailAddress.Text);
                                // Both navigations are awaited before the message box appears, so
                                // the dialog shows over the set-password page.
                                await MainWindow.fnGoToRoot();
                                await MainWindow.fnNavigate(new PageSetPasswordWithPin(nvcParam));
                                MessageBox.Show(xDocForgottenPassword.Element("Response").Element("Message").Value, xDocForgottenPassword.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
                                break;
                            // A server-side "Exception" reply goes only to the console, with no
                            // dialog.
                            case "Exception":
                                vmConsole.fnConsoleMessageAdd(xDocForgottenPassword.Element("Response").Element("Return").Value + "=" + xDocForgottenPassword.Element("Response").Element("Message").Value);
                                break;
                            // Any other Return value is shown as a warning, with the Return text
                            // as the dialog title.
                            default:
                                MessageBox.Show(xDocForgottenPassword.Element("Response").Element("Message").Value, xDocForgottenPassword.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Warning);
                                break;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please enter a valid email address", "Email Address", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    
                    // This runs after either validation outcome, but it is skipped when an
                    // exception jumps to the catch block.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in PageForgottenPassword, [btnSendCode_Click()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                xDocForgottenPassword = null;
                nvcParam = null;
            }
        }
    }
}
