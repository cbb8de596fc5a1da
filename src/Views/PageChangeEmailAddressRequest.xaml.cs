/*
 * Code-behind for a WPF page that starts an email address change. The Request button checks the
 * current address, the password and the new address pair on the client, then posts them as
 * multipart form data. It reads back an XML reply whose Response root holds Return and Message
 * elements. A Return of success hands the entered values to PageChangeEmailAddressWithPinCode and
 * shows the server's message, while other replies are logged or shown as an error. A second button
 * opens the same pin page with nothing filled in, and Back calls MainWindow.fnGoBack.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    public partial class PageChangeEmailAddressRequest : Page
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PageChangeEmailAddressRequest()
        {
            // Builds the controls with every box empty, and exceptions from InitializeComponent
            // are not caught here.
            this.InitializeComponent();
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        public PageChangeEmailAddressRequest(NameValueCollection nvcParam)
        {
            // Exceptions raised while building the controls are caught and discarded, so this
            // constructor never throws to its caller.
            try
            {
                this.InitializeComponent();
            }
            catch (Exception)
            {
            } 
        }

        /// <summary>
        /// This method is used to request a change in the email address
        /// </summary>
        private async void btnRequestChange_Click(object sender, RoutedEventArgs e)
        {
            // Locals are created before the try so the finally block can clear them on every path,
            // including after an exception.
            MultipartFormDataContent form = new MultipartFormDataContent();
            string sPage = "/Clients/ChangeEmailAddressRequest";
            string sResponse = String.Empty;
            String sError = String.Empty;
            XDocument xDocChangeEmail = new XDocument();
            NameValueCollection nvcParam = new NameValueCollection();

            try
            {
                // Nothing is validated or sent unless the connection check passes; otherwise only
                // the status line changes and no dialog appears.
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    // Each check appends a line ending in \r\n to sError and marks its box red, or
                    // resets it to gray when valid, so all problems appear together in one dialog.
                    // Text of only spaces, such as "   ", counts as missing.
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

                    // The password is checked only for being non-blank; its content is not checked
                    // on the client.
                    if (String.IsNullOrEmpty(txtPassword.Password) || String.IsNullOrWhiteSpace(txtPassword.Password))
                    {
                        txtPassword.BorderBrush = Brushes.Red;
                        sError += "Please type in your current password.\r\n";
                    }
                    else
                    {
                        txtPassword.BorderBrush = Brushes.Gray;
                    }

                    if (String.IsNullOrEmpty(txtEmailAddressNew1.Text) || String.IsNullOrWhiteSpace(txtEmailAddressNew1.Text))
                    {
                        txtEmailAddressNew1.BorderBrush = Brushes.Red;
                        sError += "Please type in your new email address.\r\n";
                    }
                    else if (ZodiacClient.fnIsValidEmail(txtEmailAddressNew1.Text) == true)
                    {
                        if (String.Equals(txtEmailAddressNew1.Text, txtEmailAddressNew2.Text) == true)
                        {
                            txtEmailAddressNew1.BorderBrush = Brushes.Gray;
                            txtEmailAddressNew2.BorderBrush = Brushes.Gray;
                        }
                        else
                        {
                            // On a mismatch only the first new-address box turns red; the retype
                            // box keeps whatever brush it already had.
                            txtEmailAddressNew1.BorderBrush = Brushes.Red;
                            sError += "New Email Address and Retype New Email Address do not match.\r\n";
                        }
                    }
                    else
                    {
                        txtEmailAddressNew1.BorderBrush = Brushes.Red;
                        sError += "Please type a valid new email address.\r\n";
                    }

                    // An empty sError means every check above passed, and only then is the form
                    // sent.
                    if (sError == String.Empty)
                    {
                        // Add form data
                        form.Add(new StringContent(txtEmailCurrent.Text), "txtEmailCurrent");
                        form.Add(new StringContent(txtPassword.Password), "txtPassword");
                        form.Add(new StringContent(txtEmailAddressNew1.Text), "txtEmailAddressNew1");
                        form.Add(new StringContent(txtEmailAddressNew2.Text), "txtEmailAddressNew2");

                        // Send data to the server.  This now returns an XML string containing Zodiac's response
                        using HttpResponseMessage vResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + sPage, form);
                        // PostAsync does not throw on an error status, so the body is read as text
                        // whatever the status and an XML error body still reaches the switch
                        // below.
                        sResponse = await vResponse.Content.ReadAsStringAsync();
                        // XDocument.Parse throws on a reply that is not XML. A missing Response,
                        // Return or Message element makes Element return null, and .Value then
                        // throws. Both cases end in the catch below with no dialog. The using
                        // releases the response on every path.
                        xDocChangeEmail = XDocument.Parse(sResponse);

                        // Evaluate the response message from the server
                        switch (xDocChangeEmail.Element("Response").Element("Return").Value)
                        {
                            // The match is exact and case-sensitive, so a Return of "Success"
                            // falls to the default branch and shows as an error.
                            case "success":
                                // Go to the Reset Code page
                                nvcParam.Add("txtEmailCurrent", txtEmailCurrent.Text);
                                // The pin page's constructor prefills the current address,
                                // password and new address from these keys. It also looks for a
                                // txtResetCode key, which is not added here, so its code box
                                // starts empty.
                                nvcParam.Add("txtPassword", txtPassword.Password);
                                nvcParam.Add("txtEmailAddressNew1", txtEmailAddressNew1.Text);
                                nvcParam.Add("txtEmailAddressNew2", txtEmailAddressNew2.Text);
                                // The page goes to the root and then opens the pin page; the
                                // confirmation box appears only after both awaited navigations
                                // finish, and MessageBox.Show blocks until it is closed.
                                await MainWindow.fnGoToRoot();
                                await MainWindow.fnNavigate(new PageChangeEmailAddressWithPinCode(nvcParam));

                                // Display a confirmation message
                                MessageBox.Show(xDocChangeEmail.Element("Response").Element("Message").Value,
                                    xDocChangeEmail.Element("Response").Element("Return").Value,
                                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                break;
                            // A Return of Exception is written to the console as "Exception="
                            // followed by the Message text, with no dialog.
                            case "Exception":
                                vmConsole.fnConsoleMessageAdd(xDocChangeEmail.Element("Response").Element("Return").Value + "=" + xDocChangeEmail.Element("Response").Element("Message").Value);
                                break;
                            // Any other Return value is shown with the server's Message as the
                            // text and the Return value as the caption.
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
                        MessageBox.Show(sError, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // Reached after a validation failure or a handled reply, but skipped when an
                    // exception jumps to the catch, so the status line then keeps its earlier
                    // text.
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
                // Connection, HTTP, XML and navigation failures all end here; they are only logged
                // with the method name, and the user sees no dialog.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, PageChangeEmailAddressRequest [btnRequestChange_Click()] --> " + oEx.Message);
            }
            finally
            {
                form = null;
                sPage = null;
                sResponse = null;
                sError = null;
                xDocChangeEmail = null;
                nvcParam = null;
            }
        }

        /// <summary>
        /// Go back to the last page visited
        /// </summary>
        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from fnGoBack is caught and discarded.
                await MainWindow.fnGoBack();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Go to the PageChangeEmailAddressWithPinCode page
        /// </summary>
        private async void btnChangeWithPin_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection nvcParam = new NameValueCollection();

            try
            {
                // Opens the pin page through its parameterless constructor, so all its boxes start
                // empty and the user types every value, reset code included, without the request
                // step.
                await MainWindow.fnGoToRoot();
                await MainWindow.fnNavigate(new PageChangeEmailAddressWithPinCode());
            }
            catch (Exception)
            {
            }
            finally
            {
                nvcParam = null;
            }
        }
    }
}
