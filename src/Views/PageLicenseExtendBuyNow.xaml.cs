/*
 * Hosts a WebView2 checkout for extending an existing license. The parameter constructor stores
 * the caller's fields in a static collection, and the page's Loaded event posts them to the server
 * as a temporary extension. The reply adds an order ID to that same collection and gives an
 * amount, and both go into the checkout URL along with the two e-mail fields. When the browser
 * reaches an address containing "CheckoutSuccess", the handler confirms payment with the server.
 * If payment is confirmed, it fetches the license status again using this machine's hardware
 * identifiers, so the shared license view model shows the new key and expiry.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    public partial class PageLicenseExtendBuyNow : Page
    {
        /// <summary>
        /// Static, so all instances share it. The parameterless constructor leaves whatever the
        /// last parameter constructor stored, and both Page_Loaded and the completion handler read
        /// it from here.
        /// </summary>
        private static NameValueCollection _nvcParam = new NameValueCollection();
        public PageLicenseExtendBuyNow()
        {
            InitializeComponent();
            // The same view model object, held by MainWindow, serves every instance.
            DataContext = MainWindow.oPageLicenseExtendBuyNowViewModel;
            InitializeWebView();
        }
        public PageLicenseExtendBuyNow(NameValueCollection nvcParam)
        {
            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
            try
            {
                InitializeComponent();
                DataContext = MainWindow.oPageLicenseExtendBuyNowViewModel;

                // Not awaited, so the WebView2 setup finishes after the constructor returns.
                InitializeWebView();
                // Only stored here; the temporary purchase is posted later from Page_Loaded, which
                // reads this field.
                _nvcParam = nvcParam;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, PageLicenseExtendBuyNow, [PageLicenseExtendBuyNow(nvcP)] --> " + ex.Message);
            }
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passes the static field itself, so inside fnInsertTempPurchase the parameter and
                // _nvcParam are one collection. The call is not awaited, so this catch only sees
                // synchronous failures; the method logs its own.
                fnInsertTempPurchase(_nvcParam);

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, PageLicenseExtendBuyNow, [Page_Loaded()] --> " + ex.Message);
            }
        }
        private async Task fnInsertTempPurchase(NameValueCollection nvcParam)
        {
            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
            XDocument vResponseDoc = new XDocument();
            try
            {
                // With no connection only the status message changes, and the checkout browser
                // gets no source.
                bool vInternetConnectionExists = await ZodiacClient.fnCheckConnection();
                if (vInternetConnectionExists == true)
                {

                    foreach (string vKey in nvcParam.AllKeys)
                    {
                        // Each caller key is sent as a multipart field of the same name.
                        form.Add(new System.Net.Http.StringContent(nvcParam[vKey]), vKey);
                    }
                    System.Net.Http.HttpResponseMessage response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Purchase/LicenseExtendInsertTemp", form);
                    string strResponse = await response.Content.ReadAsStringAsync();

                    vResponseDoc = XDocument.Parse(strResponse);
                    // Exception goes to the console, and any Return other than success or
                    // Exception is shown in a message box built from the reply's Message and
                    // Return.
                    switch (vResponseDoc.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            // NameValueCollection.Add appends a comma-separated second value to an
                            // existing key, so the old order ID is removed first; otherwise the ID
                            // posted on checkout would hold two values.
                            if (nvcParam.AllKeys.Contains("txtOrderID") == true) { nvcParam.Remove("txtOrderID"); }
                            _nvcParam.Add("txtOrderID", vResponseDoc.Element("Response").Element("OrderID").Value);

                            // Shown as the currency, a space and the total from the reply.
                            txtAmount.Content = ZodiacClient.sCurrency + " " + vResponseDoc.Element("Response").Element("TotalToPay").Value;
                            // Both caller e-mail fields go into the query, just as both are posted
                            // to CheckPayment later. With order 42 and total 12.50, the query ends
                            // in "&txtOrderID=42&txtTotalToPay=12.50".
                            webCheckout.Source = new Uri(ZodiacClient.BaseDomainURL + "/Purchase/LicenseExtend/?txtEmailAddress=" + nvcParam["txtEmailAddress"]
                                + "&txtEmailAddressLicense=" + nvcParam["txtEmailAddressLicense"]
                                + "&txtOrderID=" + vResponseDoc.Element("Response").Element("OrderID").Value
                                + "&txtTotalToPay=" + vResponseDoc.Element("Response").Element("TotalToPay").Value, UriKind.RelativeOrAbsolute);
                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(vResponseDoc.Element("Response").Element("Return").Value + " = " + vResponseDoc.Element("Response").Element("Message").Value);
                            break;
                        default:
                            MessageBox.Show(vResponseDoc.Element("Response").Element("Message").Value, vResponseDoc.Element("Response").Element("Return").Value);
                            break;
                    }

                    // Written after any Return value.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, PageLicenseExtendBuyNow, [fnInsertTempPurchase()] --> " + ex.Message);
            }
        }
        /// <summary>
        /// Runs after each browser navigation. Only addresses containing "CheckoutSuccess" start
        /// the two-step check (payment, then license status), and finally hides the loading overlay
        /// on every path.
        /// </summary>
        private async void webCheckout_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
            System.Net.Http.MultipartFormDataContent formStatus = new System.Net.Http.MultipartFormDataContent();
            XDocument vResponseDoc = new XDocument();
            XDocument vResponseLicenseDoc = new XDocument();
            try
            {
                if (webCheckout.Source.ToString().Contains("CheckoutSuccess") == true)
                {

                    form.Add(new System.Net.Http.StringContent(_nvcParam["txtEmailAddress"]), "txtEmailAddress");
                    form.Add(new System.Net.Http.StringContent(_nvcParam["txtEmailAddressLicense"]), "txtEmailAddressLicense");
                    // The order ID comes from fnInsertTempPurchase and exists only after a
                    // successful temporary purchase.
                    form.Add(new System.Net.Http.StringContent(_nvcParam["txtOrderID"]), "txtOrderID");

                    System.Net.Http.HttpResponseMessage response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Purchase/CheckPayment", form);
                    vResponseDoc = XDocument.Parse(response.Content.ReadAsStringAsync().Result);
                    response.Dispose();

                    // Return is trimmed, so whitespace around it in the reply does not change the
                    // branch.
                    switch (vResponseDoc.Element("Response").Element("Return").Value.Trim())
                    {
                        case "success":
                            //Get Fresh License Status
                            formStatus.Add(new System.Net.Http.StringContent(vmLicense.CPUSerial), "txtCPUSerial");
                            formStatus.Add(new System.Net.Http.StringContent(vmLicense.MotherboardManufacturer), "txtMotherboardManufacturer");
                            formStatus.Add(new System.Net.Http.StringContent(vmLicense.MotherboardProduct), "txtMotherboardProduct");

                            // The CPU serial and the motherboard maker and product are sent to
                            // identify this machine; the reply carries the license data used
                            // below.
                            System.Net.Http.HttpResponseMessage vResponseLicense = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/License/LicenseStatusB", formStatus);
                            vResponseLicenseDoc = XDocument.Parse(await vResponseLicense.Content.ReadAsStringAsync());
                            vResponseLicense.Dispose();

                            switch (vResponseLicenseDoc.Element("Response").Element("Return").Value.Trim())
                            {
                                case "success":
                                    // Writing to the shared vmLicense updates the license details
                                    // shown elsewhere, such as the About screen the message refers
                                    // to.
                                    vmLicense.EmailAddress = vResponseLicenseDoc.Element("Response").Element("EmailAddress").Value;
                                    vmLicense.LicenseKey = vResponseLicenseDoc.Element("Response").Element("LicenseKey").Value;

                                    // Expires is read with DateTime.Parse in the current culture
                                    // and reformatted as the bracketed short day name, 24-hour
                                    // time, day, full month name and four-digit year. An
                                    // unparseable value throws, and the catch logs it.
                                    vmLicense.ExpiryDate = DateTime.Parse(vResponseLicenseDoc.Element("Response").Element("Expires").Value).ToString("(ddd) HH:mm, dd MMMM yyyy");

                                    // Returns the main window to its root page before the
                                    // confirmation box appears.
                                    MainWindow.fnGoToRoot();

                                    MessageBox.Show("You have extended your license, please check you email inbox (" + _nvcParam["txtEmailAddressLicense"] + ") for your License Key.  \r\n\r\nWe have updated your License as can be seen in About screen.  \r\n\r\nYou do not need to do anything.", "Success");
                                    // Leaving here skips the "Ready." status write below, but
                                    // finally still runs.
                                    return;
                                case "Exception":
                                    vmConsole.fnConsoleMessageAdd(vResponseLicenseDoc.Element("Response").Element("Return").Value + "=" + vResponseLicenseDoc.Element("Response").Element("Message").Value);
                                    break;
                                default:
                                    MessageBox.Show(vResponseLicenseDoc.Element("Response").Element("Message").Value, vResponseLicenseDoc.Element("Response").Element("Return").Value);
                                    break;
                            }

                            // A failed status refresh ends up at the status write even though the
                            // payment was already confirmed, so the user sees only the error box
                            // or a console entry.
                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(vResponseDoc.Element("Response").Element("Return").Value + " = " + vResponseDoc.Element("Response").Element("Message").Value);
                            break;
                        default:
                            MessageBox.Show(vResponseDoc.Element("Response").Element("Message").Value, vResponseDoc.Element("Response").Element("Return").Value);
                            break;
                    }

                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, PageLicenseExtendBuyNow, [webPayWithStripeWeb_Navigated()] --> " + ex.Message);
            }
            finally
            {
                form.Dispose();
                formStatus.Dispose();
                vResponseDoc = null;
                vResponseLicenseDoc = null;
                // Hides the loading overlay whatever the outcome.
                UserControlLoading.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        public async void InitializeWebView()
        {
            try
            {
                // A null browser folder selects the installed WebView2 runtime, and
                // MainWindow.FolderWebCache holds the browser's user data.
                CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, MainWindow.FolderWebCache);
                // Failures are logged here because this async void method has no caller that
                // awaits it.
                await webCheckout.EnsureCoreWebView2Async(env);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, PageLicenseExtendBuyNow, [InitializeWebView()] --> " + ex.Message);
            }
        }
    }
}
