/*
 * Code-behind for the WPF page that completes an email address change with an emailed reset code.
 * The constructor that takes a NameValueCollection fills the current address, password, new
 * address and reset code boxes from whichever of those keys are present. This is how
 * PageChangeEmailAddressRequest hands over its values. The Change button validates the four boxes
 * on the client, posts them as multipart form data, and reads an XML reply with Response, Return
 * and Message elements. A Return of success opens PageLogin with the new address and password and
 * shows the server's message, while other replies are logged or shown as an error.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    public partial class PageChangeEmailAddressWithPinCode : Page
    {
        static NameValueCollection _nvcParam = new NameValueCollection();

        /// <summary>
        /// Default constructor
        /// </summary>
        public PageChangeEmailAddressWithPinCode()
        {
            // Builds the controls with every box empty; used when the page is opened without
            // handed-over values.
            this.InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PageChangeEmailAddressWithPinCode(NameValueCollection nvcParam)
        {
            try
            {
                // InitializeComponent runs first so the named boxes exist before any value is
                // assigned to them.
                this.InitializeComponent();

                // Parse the parameters passed in, update the XAML controls
                if (nvcParam.AllKeys.Contains("txtEmailCurrent"))
                {
                    txtEmailCurrent.Text = nvcParam["txtEmailCurrent"];
                }

                if (nvcParam.AllKeys.Contains("txtPassword"))
                {
                    txtPassword.Password = nvcParam["txtPassword"];
                }

                if (nvcParam.AllKeys.Contains("txtEmailAddressNew1"))
                {
                    txtEmailAddressNew1.Text = nvcParam["txtEmailAddressNew1"];
                }

                // The request page does not pass this key, so on that path the code box starts
                // empty.
                if (nvcParam.AllKeys.Contains("txtResetCode"))
                {
                    txtResetCode.Text = nvcParam["txtResetCode"];
                }
            }
            catch (Exception oEx)
            {
                // The failure is only logged with the constructor's name; the page object is still
                // created and returned to the caller.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, PageChangeEmailAddressWithPinCode, [PageChangeEmailAddressWithPinCode(nvc)] --> " + oEx.Message);
            }
        }

        /// <summary>
        /// This method is called from the Back button
        /// </summary>
        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            // No try/catch wraps this call, so an exception from fnGoBack is rethrown on the UI
            // dispatcher, as for any async void handler.
            await MainWindow.fnGoBack();
        }

        /// <summary>
        /// This method is called when the Change button is clicked
        /// </summary>
        private async void btnCommitChange_Click(object sender, RoutedEventArgs e)
        {
            // Locals are created before the try so the finally block can clear them whatever path
            // the handler takes.
            MultipartFormDataContent form = new MultipartFormDataContent();
            string sPage = "/Clients/ChangeEmailAddressCommit";
            string sResponse = String.Empty;
            String sError = String.Empty;
            XDocument xDocChangeEmail = new XDocument();
            NameValueCollection nvcParam = new NameValueCollection();

            try
            {
                // Without a connection nothing is validated or sent; only the status line changes.
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    // Each check appends a line ending in \r\n to sError and marks its box red, or
                    // resets it to gray when valid, so all problems appear together in one dialog.
                    // Text of only spaces counts as missing.
                    if (String.IsNullOrEmpty(txtEmailCurrent.Text) || String.IsNullOrWhiteSpace(txtEmailCurrent.Text))
                    {
                        txtEmailCurrent.BorderBrush = Brushes.Red;
                        sError += "Please type in your current email address.\r\n";
                    }
                    else if (ZodiacClient.fnIsValidEmail(txtEmailCurrent.Text) == true)
                    {
                        txtEmailCurrent.BorderBrush = Brushes.Gray;
                    }
                    else
                    {
                        txtEmailCurrent.BorderBrush = Brushes.Red;
                        sError += "Please type a valid current email address.\r\n";
                    }

                    if (String.IsNullOrEmpty(txtPassword.Password) || String.IsNullOrWhiteSpace(txtPassword.Password))
                    {
                        txtPassword.BorderBrush = Brushes.Red;
                        sError += "Please type in your current password.\r\n";
                    }
                    else
                    {
                        txtPassword.BorderBrush = Brushes.Gray;
                    }

                    // There is no retype box on this page, so the new address must only be
                    // non-blank and pass fnIsValidEmail.
                    if (String.IsNullOrEmpty(txtEmailAddressNew1.Text) || String.IsNullOrWhiteSpace(txtEmailAddressNew1.Text))
                    {
                        txtEmailAddressNew1.BorderBrush = Brushes.Red;
                        sError += "Please type the new email address you are changing to.\r\n";
                    }
                    else if (ZodiacClient.fnIsValidEmail(txtEmailAddressNew1.Text) == true)
                    {
                        txtEmailAddressNew1.BorderBrush = Brushes.Gray;
                    }
                    else
                    {
                        txtEmailAddressNew1.BorderBrush = Brushes.Red;
                        sError += "Please type a valid new email address.\r\n";
                    }

                    // The reset code is checked only for being non-blank; its format is not
                    // checked on the client.
                    if (String.IsNullOrEmpty(txtResetCode.Text) || String.IsNullOrWhiteSpace(txtResetCode.Text))
                    {
                        txtResetCode.BorderBrush = Brushes.Red;
                        sError += "Please copy and paste the Reset Code that was emailed to you.\r\n";
                    }
                    else
                    {
                        txtResetCode.BorderBrush = Brushes.Gray;
                    }

                    // Only an empty sError lets the form be sent; otherwise the collected lines
                    // are shown in a dialog.
                    if (sError == String.Empty)
                    {
                        // Add form data
                        form.Add(new StringContent(txtEmailCurrent.Text), "txtEmailCurrent");
                        form.Add(new StringContent(txtPassword.Password), "txtPassword");
                        form.Add(new StringContent(txtEmailAddressNew1.Text), "txtEmailAddressNew1");
                        form.Add(new StringContent(txtResetCode.Text), "txtResetCode");

                        // Send data to the server.  This now returns an XML string containing Zodiac's response
                        using HttpResponseMessage vResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + sPage, form);
                        // An error status does not make PostAsync throw, so the body is read as
                        // text either way and goes on to parsing.
                        sResponse = await vResponse.Content.ReadAsStringAsync();
                        // XDocument.Parse throws on a reply that is not XML. A missing Response,
                        // Return or Message element makes Element return null, and .Value then
                        // throws. Both cases end in the catch below with no dialog. The using
                        // releases the response on every path.
                        xDocChangeEmail = XDocument.Parse(sResponse);

                        // Evaluate the response message from the server
                        switch (xDocChangeEmail.Element("Response").Element("Return").Value)
                        {
                            // The match is exact and case-sensitive; any other spelling is handled
                            // by the default branch.
                            case "success":
                                // Go to the Login page
                                nvcParam.Add("txtEmailAddress", txtEmailAddressNew1.Text);
                                nvcParam.Add("txtPassword", txtPassword.Password);
                                // Navigation goes to the root and then to the login page before
                                // the confirmation box appears, and MessageBox.Show blocks until
                                // that box is closed.
                                await MainWindow.fnGoToRoot();
                                await MainWindow.fnNavigate(new PageLogin(nvcParam));

                                // Display a confirmation message
                                MessageBox.Show(xDocChangeEmail.Element("Response").Element("Message").Value,
                                    xDocChangeEmail.Element("Response").Element("Return").Value,
                                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                break;
                            case "Exception":
                                // A Return of Exception goes only to the console as "Exception="
                                // plus the Message text, with no dialog.
                                vmConsole.fnConsoleMessageAdd(xDocChangeEmail.Element("Response").Element("Return").Value + "=" + xDocChangeEmail.Element("Response").Element("Message").Value);
                                break;
                            // Other Return values show the Message text in a box captioned with
                            // the Return value.
                            default:
                                // Display an error message
                                MessageBox.Show(xDocChangeEmail.Element("Response").Element("Message").Value,
                                    xDocChangeEmail.Element("Response").Element("Return").Value,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                        }
                    }
                    else
                    {
                        // Display an error message
                        MessageBox.Show(sError, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    // Skipped when an exception reaches the catch, so the status line then keeps
                    // its earlier text.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection. " +
                        " Could not contact Zodiac Pro Server. " +
                        " The system may be down due to maintenance. " +
                        " Please wait a while before trying again.");
                }
            }
            catch (Exception oEx)
            {
                // Connection, HTTP, XML and navigation failures all end here; they are logged with
                // the method name, and no dialog is shown.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, PageChangeEmailAddressWithPinCode, [btnCommitChange_Click()] --> " + oEx.Message);
            }
            finally
            {
                // Clears the locals on every path, including after an exception.
                form = null;
                sPage = null;
                sResponse = null;
                sError = null;
                xDocChangeEmail = null;
                nvcParam = null;
            }
        }
    }
}
