/*
 * A WPF page for setting a new password with a reset code. It can prefill the email from
 * navigation parameters. On save it checks the connection, validates the email and the matching
 * passwords, and posts them with the code to the server. It then reads an XML reply whose Return
 * value decides whether to go to the login page, log the reply, or show an error.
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
    public partial class PageSetPasswordWithPin : Page
    {
        public PageSetPasswordWithPin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Used when navigating with parameters; only the txtEmailAddress key is read and any other
        /// keys are ignored.
        /// </summary>
        public PageSetPasswordWithPin(NameValueCollection nvcParam)
        {
            InitializeComponent();

            if (nvcParam.AllKeys.Contains("txtEmailAddress"))
            {
                txtEmailAddress.Text = nvcParam["txtEmailAddress"];
            }
        }

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnGoBack();
        }

        /// <summary>
        /// An async void event handler, so every failure must be caught inside; the catch below
        /// logs it to the console.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
            System.Xml.Linq.XDocument xDocSavePassword = new System.Xml.Linq.XDocument();
            string sResponse = string.Empty;
            string sErrors = string.Empty;

            NameValueCollection nvcParam = new NameValueCollection();

            try
            {
                // Validation and posting happen only when the connection check succeeds; otherwise
                // only the status line changes.
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Errors are appended to sErrors rather than returned early, so one dialog
                    // lists every problem. Red marks a bad field and gray resets a corrected one.
                    if (string.IsNullOrEmpty(txtEmailAddress.Text) || string.IsNullOrWhiteSpace(txtEmailAddress.Text))
                    {
                        txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Red;
                        sErrors += "Please enter your email address.\r\n";
                    }
                    else
                    {
                        if (ZodiacClient.fnIsValidEmail(txtEmailAddress.Text)) { txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Gray; }
                        else { txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Red; sErrors += "Please enter a valid email address.\r\n"; }
                    }

                    // The new password must be non-blank and equal to the retype box; a mismatch
                    // turns both boxes red.
                    if (string.IsNullOrEmpty(txtPasswordNew1.Password) || string.IsNullOrWhiteSpace(txtPasswordNew1.Password))
                    {
                        txtPasswordNew1.BorderBrush = System.Windows.Media.Brushes.Red;
                        sErrors += "Please enter a new password.\r\n";
                    }
                    else
                    {
                        if (txtPasswordNew1.Password.Equals(txtPasswordNew2.Password)) { txtPasswordNew1.BorderBrush = System.Windows.Media.Brushes.Gray; }
                        else { txtPasswordNew1.BorderBrush = System.Windows.Media.Brushes.Red; txtPasswordNew2.BorderBrush = System.Windows.Media.Brushes.Red; sErrors += "New Password and Retype New Password does not match.\r\n"; }
                    }

                    // An empty sErrors means every check passed.
                    if (sErrors == string.Empty)
                    {
                        form.Add(new System.Net.Http.StringContent(txtEmailAddress.Text), "txtEmailAddress");
                        form.Add(new System.Net.Http.StringContent(txtPasswordNew1.Password), "txtPasswordNew1");
                        // The pin box's text is sent unvalidated under the field name
                        // txtResetCode.
                        form.Add(new System.Net.Http.StringContent(txtPinCode.Text), "txtResetCode");

                        var vResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/SetPasswordWithCode", form);
                        sResponse = await vResponse.Content.ReadAsStringAsync();
                        vResponse.Dispose();

                        // Expects a root Response element with Return and Message children; a
                        // missing element throws and lands in the catch below.
                        xDocSavePassword = System.Xml.Linq.XDocument.Parse(sResponse);

                        // The Return text picks the outcome: "success", "Exception", or anything
                        // else.
                        switch (xDocSavePassword.Element("Response").Element("Return").Value)
                        {
                            case "success":
                                // The email and new password are handed to PageLogin under the
                                // keys txtEmailAddress and txtPassword.
                                nvcParam.Add("txtEmailAddress", txtEmailAddress.Text);
                                nvcParam.Add("txtPassword", txtPasswordNew1.Password);

                                await MainWindow.fnGoToRoot();
                                await MainWindow.fnNavigate(new PageLogin(nvcParam));

                                // The success dialog is shown after navigation, with the server's
                                // Message as text and Return as caption.
                                MessageBox.Show(xDocSavePassword.Element("Response").Element("Message").Value, xDocSavePassword.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                break;

                            case "Exception":
                                // Server-side exceptions are written to the console as
                                // "Exception=message" instead of a dialog.
                                vmConsole.fnConsoleMessageAdd(xDocSavePassword.Element("Response").Element("Return").Value + "=" + xDocSavePassword.Element("Response").Element("Message").Value);
                                break;

                            default:
                                // Any other Return value, such as a rejected code, is shown as an
                                // error dialog.
                                MessageBox.Show(xDocSavePassword.Element("Response").Element("Message").Value, xDocSavePassword.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Hand);
                                break;
                        }
                    }
                    else
                    {
                        MessageBox.Show(sErrors, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    // The status line is reset whether the form was posted or rejected by
                    // validation.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                // Logged with the page and handler name; the user sees no dialog for these.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, PageSetPasswordWithPin [btnSave_Click()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                xDocSavePassword = null;
                sResponse = null;
                sErrors = null;
            }
        }
    }
}
