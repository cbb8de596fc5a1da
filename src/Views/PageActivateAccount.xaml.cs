/*
 * Sends the e-mail address and activation code to the server and reads an XML Response whose
 * Return element picks the outcome. On success it resets navigation to the root and opens a login
 * page prefilled with the e-mail and the password carried over from account creation. The
 * constructor copies the caller's collection into _nvcParam so that password is still there when
 * Activate is pressed. Input is checked locally first, and nothing is checked or sent without a
 * server connection.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    /// <summary>
    /// After Create Account the server e-mails an activation code; the user types it here.
    /// </summary>
    public partial class PageActivateAccount : Page
    {
        /// <summary>
        /// A copy of the caller's values: PageCreateAccount clears its own collection later.
        /// </summary>
        private NameValueCollection _nvcParam = new NameValueCollection();

        public PageActivateAccount(NameValueCollection nvcParam)
        {
            InitializeComponent();

            // Add copies the caller's entries into the private collection; if there was no
            // txtPassword key, _nvcParam["txtPassword"] later gives null.
            _nvcParam.Add(nvcParam);

            // Only the address is prefilled; the activation code is always typed by the user.
            if (_nvcParam.AllKeys.Contains("txtEmailAddress"))
            {
                txtEmailAddress.Text = _nvcParam["txtEmailAddress"];
            }
        }

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnGoBack();
        }

        private async void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
            System.Xml.Linq.XDocument xDocActivate = new System.Xml.Linq.XDocument();
            string sResponse = string.Empty;
            string sErrors = string.Empty;

            NameValueCollection nvcParam = new NameValueCollection();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Each check colours its box, red on failure and grey on success, and appends
                    // a line to sErrors, so every problem is reported together in one dialog.
                    if (string.IsNullOrWhiteSpace(txtEmailAddress.Text))
                    {
                        txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Red;
                        sErrors += "Please enter your email address.\r\n";
                    }
                    else
                    {
                        if (ZodiacClient.fnIsValidEmail(txtEmailAddress.Text)) { txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Gray; }
                        else { txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Red; sErrors += "Please enter a valid email address.\r\n"; }
                    }

                    if (string.IsNullOrWhiteSpace(txtActivationCode.Text))
                    {
                        txtActivationCode.BorderBrush = System.Windows.Media.Brushes.Red;
                        sErrors += "Please enter the activation code that was emailed to you.\r\n";
                    }
                    else
                    {
                        txtActivationCode.BorderBrush = System.Windows.Media.Brushes.Gray;
                    }

                    // The form is posted only when no check added an error.
                    if (sErrors == string.Empty)
                    {
                        form.Add(new System.Net.Http.StringContent(txtEmailAddress.Text), "txtEmailAddress");
                        // The code is trimmed but the address is sent as typed.
                        form.Add(new System.Net.Http.StringContent(txtActivationCode.Text.Trim()), "txtActivationCode");

                        // The client names no activation endpoint elsewhere; this one follows its
                        // neighbours /Clients/CreateAccount and /Clients/SetPasswordWithCode.
                        var vResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ActivateAccount", form);
                        sResponse = await vResponse.Content.ReadAsStringAsync();
                        vResponse.Dispose();

                        // A reply that is not XML makes Parse throw, and a missing Response,
                        // Return or Message element throws when its Value is read; both end in the
                        // catch and are only logged.
                        xDocActivate = System.Xml.Linq.XDocument.Parse(sResponse);

                        switch (xDocActivate.Element("Response").Element("Return").Value)
                        {
                            case "success":
                                nvcParam.Add("txtEmailAddress", txtEmailAddress.Text);
                                nvcParam.Add("txtPassword", _nvcParam["txtPassword"]);

                                // Return to the root first, then open a login page prefilled with
                                // the email and password of the new account.
                                await MainWindow.fnGoToRoot();
                                await MainWindow.fnNavigate(new PageLogin(nvcParam));

                                // The dialog appears after navigating, over the new login page,
                                // titled with the Return value.
                                MessageBox.Show(xDocActivate.Element("Response").Element("Message").Value, xDocActivate.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                break;

                            case "Exception":
                                // A server-side exception is written to the console only; the user
                                // sees no dialog.
                                vmConsole.fnConsoleMessageAdd(xDocActivate.Element("Response").Element("Return").Value + "=" + xDocActivate.Element("Response").Element("Message").Value);
                                break;

                            default:
                                MessageBox.Show(xDocActivate.Element("Response").Element("Message").Value, xDocActivate.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Hand);
                                break;
                        }
                    }
                    else
                    {
                        MessageBox.Show(sErrors, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    // Written after every attempt that reached the server check, including ones
                    // that stopped at validation.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, PageActivateAccount [btnActivate_Click()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                xDocActivate = null;
                sResponse = null;
                sErrors = null;
            }
        }
    }
}
