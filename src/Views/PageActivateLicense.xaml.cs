/*
 * Checks the e-mail address, order ID and licence key, then posts them with the machine's CPU
 * serial to the licence status endpoint. On "success" it encrypts a License element into the
 * PayLoad of the file at MainWindow.LicenseData, copies the values into vmLicense and calls
 * ZodiacClient.fnStartUpB. One constructor leaves the boxes blank and the other prefills them from
 * a collection. Exit shuts down the whole application instead of going back.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    /// <summary>
    /// Activates the licence key that was e-mailed after a purchase. The key is stored in
    /// License.xml only when the server answers "success" for it.
    /// </summary>
    public partial class PageActivateLicense
    {
        public PageActivateLicense()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prefills the e-mail address and order ID from the keys "txtEmailAddress" and
        /// "txtOrderID" of the purchase that was just paid.
        /// </summary>
        public PageActivateLicense(NameValueCollection nvcParam)
        {
            InitializeComponent();

            // Missing keys are skipped, so those boxes keep their XAML content.
            if (nvcParam.AllKeys.Contains("txtEmailAddress"))
                txtEmailAddress.Text = nvcParam["txtEmailAddress"];
            if (nvcParam.AllKeys.Contains("txtOrderID"))
                txtOrderID.Text = nvcParam["txtOrderID"];
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private async void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xDocResponse = new XDocument();
            XDocument xDocLicenseFile = new XDocument();
            string sErrors = string.Empty;

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // All three checks run before the early return, so every faulty box turns red
                    // at once.
                    if (ZodiacClient.fnIsValidEmail(txtEmailAddress.Text)) { txtEmailAddress.BorderBrush = Brushes.Gray; }
                    else { txtEmailAddress.BorderBrush = Brushes.Red; sErrors += "Please enter a valid email address.\r\n"; }

                    if (string.IsNullOrWhiteSpace(txtOrderID.Text)) { txtOrderID.BorderBrush = Brushes.Red; sErrors += "Please enter your Order ID.\r\n"; }
                    else { txtOrderID.BorderBrush = Brushes.Gray; }

                    if (string.IsNullOrWhiteSpace(txtLicenseKey.Text)) { txtLicenseKey.BorderBrush = Brushes.Red; sErrors += "Please enter your License Key.\r\n"; }
                    else { txtLicenseKey.BorderBrush = Brushes.Gray; }

                    // This return is inside the try, so the finally block still runs.
                    if (sErrors != string.Empty)
                    {
                        MessageBox.Show(sErrors, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // The same check that ZodiacClient.fnStartup makes with the stored licence.
                    form.Add(new StringContent(txtOrderID.Text.Trim()), "txtOrderID");
                    form.Add(new StringContent(txtEmailAddress.Text.Trim()), "txtEmailAddress");
                    form.Add(new StringContent(txtLicenseKey.Text.Trim()), "txtLicenseKey");
                    // The CPU serial comes from vmLicense, not from the form.
                    form.Add(new StringContent(vmLicense.CPUSerial), "txtCPUSerial");

                    HttpResponseMessage vResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/License/LicenseStatus", form);
                    xDocResponse = XDocument.Parse(await vResponse.Content.ReadAsStringAsync());
                    vResponse.Dispose();

                    // Return is trimmed before matching here, so a padded "success" still matches.
                    switch (xDocResponse.Element("Response").Element("Return").Value.Trim())
                    {
                        case "success":
                            // Expires is parsed with the current culture and reformatted as
                            // bracketed short weekday, 24-hour time, then day, full month name and
                            // year. A date that cannot be parsed throws here, before the file is
                            // touched.
                            string sExpiryDate = DateTime.Parse(xDocResponse.Element("Response").Element("Expires").Value).ToString("(ddd) HH:mm, dd MMMM yyyy");

                            // Written in the form fnStartup reads: Root/PayLoad holds the
                            // encrypted License element.
                            XElement xLicense = new XElement("License",
                                new XElement("EmailAddress", txtEmailAddress.Text.Trim()),
                                new XElement("OrderID", txtOrderID.Text.Trim()),
                                new XElement("LicenseKey", txtLicenseKey.Text.Trim()));

                            // Load throws if the file is missing, and the error is logged.
                            // SetElementValue replaces PayLoad under the root, or adds it if
                            // absent, and keeps the rest of the file.
                            xDocLicenseFile = XDocument.Load(MainWindow.LicenseData);
                            xDocLicenseFile.Root.SetElementValue("PayLoad", ZodiacClient.fnEncrypt(xLicense.ToString(SaveOptions.DisableFormatting)));
                            xDocLicenseFile.Save(MainWindow.LicenseData);

                            // The view model changes only after the save succeeds, so a failed
                            // write leaves it as it was.
                            vmLicense.EmailAddress = txtEmailAddress.Text.Trim();
                            vmLicense.LicenseKey = txtLicenseKey.Text.Trim();
                            vmLicense.ExpiryDate = sExpiryDate;

                            await ZodiacClient.fnStartUpB();
                            break;

                        case "Exception":
                            // Logged only; no dialog is shown.
                            vmConsole.fnConsoleMessageAdd(xDocResponse.Element("Response").Element("Return").Value + "=" + xDocResponse.Element("Response").Element("Message").Value);
                            break;

                        default:
                            MessageBox.Show(xDocResponse.Element("Response").Element("Message").Value, xDocResponse.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Hand);
                            break;
                    }

                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in PageActivateLicense, [btnActivate_Click()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                xDocResponse = null;
                xDocLicenseFile = null;
                sErrors = null;
            }
        }
    }
}
