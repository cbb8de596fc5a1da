/*
 * Lets a staff member change their own password and then stores the new login locally. The two
 * constructors prefill the username, and optionally the current password, into the form. The Save
 * handler checks the three password boxes and posts the username, current password and new
 * password as multipart form data to the staff password update endpoint. It then reads an XML
 * reply whose Response/Return value decides what happens next. On "success" it updates
 * vmClientLogin, rewrites the encrypted PayLoad element of the credential file and closes the
 * window, and it restarts the client when the window was opened with a collection holding
 * "txtUsername".
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinStaffChangePassword : Window
    {
        /// <summary>
        /// Starts as an empty collection so the AllKeys check in btnSave_Click also works after the
        /// parameterless constructor; the second constructor replaces it with the caller's
        /// collection.
        /// </summary>
        NameValueCollection _nvcParam = new NameValueCollection();

        /// <summary>
        /// Used with an existing login: the username comes from the current email address and the
        /// current password is left for the user to type.
        /// </summary>
        public WinStaffChangePassword()
        {
            try {
                this.InitializeComponent();
                txtUsername.Text = vmClientLogin.EmailAddress;
            }
            catch (Exception ex) {
                // Errors are only written to the console, so the window can still open with some
                // fields unset.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinStaffChangePassword, [WinStaffChangePassword()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Prefills from the keys "txtUsername" and "txtPasswordCurrent"; keeping the collection
        /// means its "txtUsername" key later triggers the restart after a successful change.
        /// </summary>
        public WinStaffChangePassword(NameValueCollection nvcParam)
        {
            try {
                this.InitializeComponent();
                _nvcParam = nvcParam;
                txtUsername.Text = _nvcParam["txtUsername"];
                txtPasswordCurrent.Password = _nvcParam["txtPasswordCurrent"];
            }
            catch (Exception ex) {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinStaffChangePassword, [WinStaffChangePassword(nvc)] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Every check runs before anything is sent, so all bad boxes turn red at once and one
        /// message lists every problem.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent formDataParams = new MultipartFormDataContent();
            System.Xml.Linq.XDocument xDocResponse = new XDocument();

            string strHTTPResult = string.Empty;
            string strInvalidEntries = string.Empty;

            try {
                // IsNullOrWhiteSpace already covers the empty case, so a password made only of
                // spaces is rejected too.
                if (string.IsNullOrEmpty(txtPasswordCurrent.Password) || string.IsNullOrWhiteSpace(txtPasswordCurrent.Password)) {
                    strInvalidEntries += "Please enter your current password.\r\n\r\n";
                    txtPasswordCurrent.BorderBrush = Brushes.Red;
                }
                else {
                    txtPasswordCurrent.BorderBrush = Brushes.Gray;
                }

                if (string.IsNullOrEmpty(txtPasswordNew1.Password) || string.IsNullOrWhiteSpace(txtPasswordNew1.Password)) {
                    strInvalidEntries += "Please enter your New Password.\r\n\r\n";
                    txtPasswordNew1.BorderBrush = Brushes.Red;
                }
                else {
                    txtPasswordNew1.BorderBrush = Brushes.Gray;
                }

                if (string.IsNullOrEmpty(txtPasswordNew2.Password) || string.IsNullOrWhiteSpace(txtPasswordNew2.Password)) {
                    strInvalidEntries += "Please enter your New Password.\r\n\r\n";
                    txtPasswordNew2.BorderBrush = Brushes.Red;
                }
                else {
                    txtPasswordNew2.BorderBrush = Brushes.Gray;
                }

                // string.Equals on two strings compares ordinally, so "Abc" and "abc" count as a
                // mismatch.
                if (!string.Equals(txtPasswordNew1.Password, txtPasswordNew2.Password)) {
                    strInvalidEntries += "New Password and Retype New Password does not match.\r\n\r\n";
                    txtPasswordNew1.BorderBrush = Brushes.Red;
                    txtPasswordNew2.BorderBrush = Brushes.Red;
                }
                else {
                    txtPasswordNew1.BorderBrush = Brushes.Gray;
                    txtPasswordNew2.BorderBrush = Brushes.Gray;
                }

                // Each message adds text, so an empty string means every check passed.
                if (strInvalidEntries == string.Empty) {
                    // Only a username without "@" is posted; the username is trimmed, but both
                    // passwords are sent exactly as typed.
                    if (!txtUsername.Text.Trim().Contains("@")) {
                        formDataParams.Add(new StringContent(txtUsername.Text.Trim()), "txtUsername");
                        formDataParams.Add(new StringContent(txtPasswordCurrent.Password), "txtPasswordCurrent");
                        formDataParams.Add(new StringContent(txtPasswordNew1.Password), "txtPasswordNew1");

                        // The body is read as text whatever the HTTP status code, and the XML
                        // inside it decides the outcome.
                        HttpResponseMessage response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountPasswordUpdate", formDataParams);
                        strHTTPResult = await response.Content.ReadAsStringAsync();
                    }

                    // The reply must have a Response root with Return and Message children; a
                    // missing element throws and is logged by the catch below.
                    xDocResponse = XDocument.Parse(strHTTPResult);
                    // "success" is handled in the block below, "Exception" is only logged to the
                    // console, and any other Return value is shown to the user with Return as the
                    // caption.
                    switch (xDocResponse.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xDocResponse.Element("Response").Element("Return").Value + "=" + xDocResponse.Element("Response").Element("Message").Value);
                            break;
                        default:
                            MessageBox.Show(xDocResponse.Element("Response").Element("Message").Value, xDocResponse.Element("Response").Element("Return").Value, MessageBoxButton.OK);
                            break;
                    }

                    if (xDocResponse.Element("Response").Element("Return").Value == "success") {
                        // **** If password changed successfully then change it in ClientIDFile on client pc and if only authenticating
                        //      at startup the after restart Zodiac, else if changing password the Zodiac is open the close it.
                        vmClientLogin.EmailAddress = txtUsername.Text.Trim();
                        // Keeping the new password in vmClientLogin lets later requests in this
                        // session use it.
                        vmClientLogin.Password = txtPasswordNew1.Password;

                        // SecurityElement.Escape keeps the XML well formed for any password; for
                        // example, a<b&c is written as a&lt;b&amp;c.
                        string strPayLoadClient = "<Login>";
                        strPayLoadClient += "<EmailAddress>" + System.Security.SecurityElement.Escape(txtUsername.Text.Trim()) + "</EmailAddress>";
                        strPayLoadClient += "<Password>" + System.Security.SecurityElement.Escape(txtPasswordNew1.Password) + "</Password>";
                        strPayLoadClient += "</Login>";

                        // Only the PayLoad element is replaced, and every other part of the
                        // credential file is kept; SetElementValue adds PayLoad if it is missing.
                        XDocument oDocPayLoad = XDocument.Load(MainWindow.CredentialData);
                        strPayLoadClient = ZodiacClient.fnEncrypt(strPayLoadClient);
                        oDocPayLoad.Root.SetElementValue("PayLoad", strPayLoadClient);
                        oDocPayLoad.Save(MainWindow.CredentialData);

                        // Close does not end this handler, so the restart and the message below
                        // still run after the window is gone.
                        this.Close();

                        //It's a dialog for display then restart now after changed the password.
                        if (_nvcParam.AllKeys.Contains("txtUsername")) {
                            // Runs only for the collection-built window: go back to the root, wait
                            // 500 ms, then run startup again so it reads the new credentials.
                            await MainWindow.fnGoToRoot();
                            await Task.Delay(500);
                            await ZodiacClient.fnStartup();
                        }

                        // The server's success message is shown last, after any restart has
                        // finished.
                        MessageBox.Show(xDocResponse.Element("Response").Element("Message").Value, xDocResponse.Element("Response").Element("Return").Value, MessageBoxButton.OK);
                    }
                }
                else {
                    MessageBox.Show(strInvalidEntries, "Invalid Entries", MessageBoxButton.OK);
                }

                // Runs after both a successful and a rejected attempt, but is skipped when an
                // exception jumps to the catch.
                ZodiacClient.fnStatusMessageWrite("Ready.");
            }
            catch (Exception ex) {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Cient, Views.Dialogs.WinStaffChangePassword [btnSave_Click()] --> " + ex.Message);
            }
            finally {
                formDataParams = null;
                xDocResponse = null;
                strHTTPResult = null;
            }
        }
    }
}
