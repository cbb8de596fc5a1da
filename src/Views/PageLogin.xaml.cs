/*
 * Signs a user in from a WPF page. The login handler first checks that the server can be reached,
 * then validates the two fields. Whether the identifier contains "@" picks either a client login
 * or a staff login. The chosen form is posted to the server and the XML reply is parsed. On
 * success, an encrypted Login XML payload is written into the credential file before startup and
 * navigation run, but staff who must change their password go to a change-password dialog instead.
 * The other buttons only navigate.
 */
namespace Zodiac.Views
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml.Linq;
    using System.Runtime.Versioning;
    using Zodiac.Code;
    using Zodiac.ViewModels;
    using Zodiac.Views.Dialogs;
    using System.Collections.Specialized;
    using System.Security;

    public partial class PageLogin : Page
    {
        /// <summary>
        /// Static, so one collection is shared by every PageLogin instance. The parameterized
        /// constructor overwrites it, and the parameterless one leaves whatever an earlier instance
        /// stored.
        /// </summary>
        private static NameValueCollection _nvcParam = new NameValueCollection();

        public PageLogin()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Prefills the form from the collection. A missing key leaves its field untouched. A null
        /// argument fails at AllKeys, outside any try, so the exception reaches the caller.
        /// </summary>
        public PageLogin(NameValueCollection nvcParam)
        {
            this.InitializeComponent();

            _nvcParam = nvcParam;

            if (_nvcParam.AllKeys.Contains("txtEmailAddress"))
            {
                this.txtEmailAddress.Text = _nvcParam["txtEmailAddress"];
            }
            if (_nvcParam.AllKeys.Contains("txtPassword"))
            {
                this.txtPassword.Password = _nvcParam["txtPassword"];
            }
        }
        /// <summary>
        /// The whole flow sits in one try. Any exception, whether from the network, XML parsing or
        /// the credential file, is only logged to the console.
        /// </summary>
        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();
            XDocument xResult = new XDocument();
            // Collects one CRLF-terminated message per failed check. It stays empty only if every
            // check passes, and that is what allows the request to be sent.
            String sCheckPassed = string.Empty;
            String sPayLoad = string.Empty;
            XDocument xCredentialDocument = new XDocument();
            String sPassword = String.Empty;
            NameValueCollection nvcParam = new NameValueCollection();

            try
            {
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    // IsNullOrWhiteSpace already covers the empty case. Blank or whitespace-only
                    // input fails here.
                    if (string.IsNullOrEmpty(this.txtEmailAddress.Text) || string.IsNullOrWhiteSpace(this.txtEmailAddress.Text))
                    {
                        this.txtEmailAddress.BorderBrush = Brushes.Red;
                        sCheckPassed += "Please enter your email address.\r\n";
                    }
                    else
                    {
                        this.txtEmailAddress.BorderBrush = Brushes.Gray;
                    }
                    // Only input containing "@" is validated as an email. Input without "@" is
                    // treated as a staff username and gets no format check.
                    if (this.txtEmailAddress.Text.Contains("@"))
                    {
                        if (ZodiacClient.fnIsValidEmail(this.txtEmailAddress.Text))
                        {
                            this.txtEmailAddress.BorderBrush = Brushes.Gray;
                        }
                        else
                        {
                            this.txtEmailAddress.BorderBrush = Brushes.Red;
                            sCheckPassed += "Please enter a valid email address.\r\n";
                        }
                    }
                    if (string.IsNullOrEmpty(this.txtPassword.Password) || string.IsNullOrWhiteSpace(this.txtPassword.Password))
                    {
                        this.txtPassword.BorderBrush = Brushes.Red;
                        sCheckPassed += "Please enter your password.\r\n";
                    }
                    else
                    {
                        this.txtPassword.BorderBrush = Brushes.Gray;
                    }
                    // For example, a blank identifier and a blank password produce two messages,
                    // so the request is skipped and both are shown in one dialog.
                    if (sCheckPassed == string.Empty)
                    {
                        sPassword = this.txtPassword.Password;

                        // The same "@" test as above picks the endpoint and the form field name:
                        // txtEmailAddress for /Clients/Login, and txtUsername for
                        // /Staff/StaffLogin.
                        if (this.txtEmailAddress.Text.Contains("@") == true)
                        {
                            formData.Add(new System.Net.Http.StringContent(this.txtEmailAddress.Text.Trim()), "txtEmailAddress");
                            formData.Add(new System.Net.Http.StringContent(sPassword), "txtPassword");

                            using HttpResponseMessage oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/Login", formData);
                            // The reply must be XML with a Response root holding a Return element.
                            // If an element is missing, Element returns null and .Value throws,
                            // which lands in the catch.
                            xResult = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                            // Return decides the outcome. "success" saves credentials, "Exception"
                            // is logged to the console only, and any other value is shown to the
                            // user along with the server's Message.
                            switch (xResult.Element("Response").Element("Return").Value)
                            {
                                case "success":
                                    // The email is trimmed but the password is kept exactly as
                                    // typed, both here and in the request. Escaping keeps
                                    // characters such as < or & from breaking the Login XML.
                                    sPayLoad = @"<Login><EmailAddress>" + SecurityElement.Escape(this.txtEmailAddress.Text.Trim()) + @"</EmailAddress><Password>" + SecurityElement.Escape(sPassword) + @"</Password></Login>";

                                    // The credential file must already exist and have a root
                                    // element. SetElementValue replaces the PayLoad child, or adds
                                    // it if it is absent, so other root children are kept.
                                    xCredentialDocument = XDocument.Load(MainWindow.CredentialData);
                                    sPayLoad = ZodiacClient.fnEncrypt(sPayLoad);
                                    xCredentialDocument.Root.SetElementValue("PayLoad", sPayLoad);
                                    xCredentialDocument.Save(MainWindow.CredentialData);

                                    // On the client path, startup runs before navigating to the
                                    // root. The staff path below does these in the opposite order.
                                    await ZodiacClient.fnStartUpB();
                                    await MainWindow.fnGoToRoot();
                                    break;
                                case "Exception":
                                    vmConsole.fnConsoleMessageAdd(xResult.Element("Response").Element("Return").Value + "=" + xResult.Element("Response").Element("Message").Value);
                                    break;
                                default:
                                    MessageBox.Show(xResult.Element("Response").Element("Message").Value, xResult.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    break;
                            }
                        }
                        else
                        {
                            formData.Add(new System.Net.Http.StringContent(this.txtEmailAddress.Text.Trim()), "txtUsername");
                            formData.Add(new System.Net.Http.StringContent(sPassword), "txtPassword");

                            using HttpResponseMessage oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffLogin", formData);
                            xResult = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                            switch (xResult.Element("Response").Element("Return").Value)
                            {
                                case "success":
                                    // StartsWith matches any value beginning with "Yes". When it
                                    // matches, no credentials are saved and no startup runs.
                                    if (xResult.Element("Response").Element("DocumentElement").Element("tblStaffLogins").Element("colChangePasswordNextLogin").Value.StartsWith("Yes") == true)
                                    {
                                        // The dialog gets the trimmed username and the password
                                        // exactly as typed, under the keys txtUsername and
                                        // txtPasswordCurrent.
                                        nvcParam.Add("txtUsername", this.txtEmailAddress.Text.Trim());
                                        nvcParam.Add("txtPasswordCurrent", sPassword);

                                        MessageBox.Show("You are required to change your password now.", "Change Password", MessageBoxButton.OK);

                                        MainWindow.fnShowDialog(new WinStaffChangePassword(nvcParam));
                                        break;
                                    }
                                    else
                                    {
                                        sPayLoad = @"<Login><EmailAddress>" + SecurityElement.Escape(this.txtEmailAddress.Text.Trim()) + @"</EmailAddress><Password>" + SecurityElement.Escape(sPassword) + @"</Password></Login>";

                                        xCredentialDocument = XDocument.Load(MainWindow.CredentialData);
                                        sPayLoad = ZodiacClient.fnEncrypt(sPayLoad);
                                        xCredentialDocument.Root.SetElementValue("PayLoad", sPayLoad);
                                        xCredentialDocument.Save(MainWindow.CredentialData);

                                        // Sequence: navigate to the root, wait one second, run
                                        // startup, then refresh the home page's live activities.
                                        await MainWindow.fnGoToRoot();

                                        await System.Threading.Tasks.Task.Delay(1000);

                                        await ZodiacClient.fnStartUpB();
                                        await PageHome.fnShowHideLiveActivities();
                                    }
                                    break;
                                case "Exception":
                                    vmConsole.fnConsoleMessageAdd(xResult.Element("Response").Element("Return").Value + "=" + xResult.Element("Response").Element("Message").Value);
                                    break;
                                default:
                                    MessageBox.Show(xResult.Element("Response").Element("Message").Value, xResult.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    break;
                            }

                        }
                    }
                    else
                    {
                        // The collected messages are shown together, one per line.
                        MessageBox.Show(sCheckPassed, "Entry Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    // Runs after validation failures and after every response branch. It is
                    // skipped only when an exception jumps to the catch.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                // The message is logged only. The user sees no dialog, and the status line keeps
                // whatever it showed last.
                vmConsole.fnConsoleMessageAdd("Excception in PageLogin, [btnLogin_Click()] --> " + ex.Message);
            }
            finally
            {
                // Runs on every path, including early validation failures, so the unused form
                // content is still disposed.
                formData.Dispose();
                xResult = null;
                sCheckPassed = null;
                sPayLoad = null;
                nvcParam = null;
            }
        }
        /// <summary>
        /// A failure to navigate back is logged to the console rather than shown to the user.
        /// </summary>
        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await MainWindow.fnGoBack();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in PageLogin, [btnGoBack_Click()] --> " + ex.Message);
            }
        }
        /// <summary>
        /// Unlike the back button, a navigation failure here is swallowed without any log entry.
        /// </summary>
        private async void btnCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await MainWindow.fnNavigate(new PageCreateAccount());
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Also swallows navigation failures silently, the same as the create-account button.
        /// </summary>
        private async void btnForgottenPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await MainWindow.fnNavigate(new PageForgottenPassword());
            }
            catch (Exception)
            {
            }
        }
    }
}
