/*
 * Shows the pay-now page for a staff order in an embedded WebView2 and, when the browser reaches a
 * checkout-success address, confirms the payment with the server and resets the local order.
 * Either constructor binds the view model, starts the web view with a custom cache folder, stores
 * the order parameters in the shared static collection and starts navigation without waiting for
 * it. fnOrderNavigate checks the connection, waits for the web view start, then points Source at
 * the server page with the email, order id and gross price as query values. Every completed
 * navigation runs webCheckout_NavigationCompleted, which posts the login and the stored order id
 * to the payment check endpoint and acts on the reply.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Zodiac.Code;
using Zodiac.ViewModels;
using Zodiac.Views.Controls;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageStaffOrderPayNow.xaml
    /// </summary>
    public partial class PageStaffOrderPayNow : Page
    {

        #region Fields and Properties

        /// <summary>
        /// Static, so all instances share it; each constructor overwrites it, and the navigation
        /// handler reads the order id of the most recently constructed page.
        /// </summary>
        private static NameValueCollection _nvcParam = new NameValueCollection();

        /// <summary>
        /// The custom-environment start of the web view, awaited before Source is set.
        /// </summary>
        private Task tskInitializeWebView;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the three query parameters from the current login and order view models and also
        /// shows the gross price in txtAmount.
        /// </summary>
        public PageStaffOrderPayNow()
        {
            NameValueCollection param = new NameValueCollection();
            try
            {
                InitializeComponent();
                this.DataContext = MainWindow.oPageStaffOrderPayNowViewModel;
                // Called before fnOrderNavigate, which awaits it, so the custom environment is
                // in place before Source is set. Neither call is awaited here, so construction
                // returns before either finishes.
                tskInitializeWebView = InitializeWebView();

                param.Add("txtEmailAddress", vmClientLogin.EmailAddress);
                param.Add("txtOrderID", vmOrderDetails.oOrder.OrderID);
                param.Add("txtPriceGross", vmOrderDetails.oOrder.PriceGross);
                this.txtAmount.Content = vmOrderDetails.oOrder.PriceGross;
                _nvcParam = param;
                _ = fnOrderNavigate(param);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Uses the caller's collection as it is; only the keys txtEmailAddress, txtOrderID and
        /// txtPriceGross are read later.
        /// </summary>
        public PageStaffOrderPayNow(NameValueCollection nvcParam)
        {
            try
            {
                InitializeComponent();

                this.DataContext = MainWindow.oPageStaffOrderPayNowViewModel;
                tskInitializeWebView = InitializeWebView();

                _nvcParam = nvcParam;
                _ = fnOrderNavigate(_nvcParam);

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaffOrderPayNow, [PageStaffOrderPayNow(nvcP)] --> " + ex.Message);
            }

        }

        #endregion

        #region Events

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// If the connection check fails, Source is never set and only a status message is written;
        /// exceptions are logged, not rethrown, because callers discard the task.
        /// </summary>
        private async Task fnOrderNavigate(NameValueCollection nvcParam)
        {
            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    await tskInitializeWebView;
                    // Each value is escaped, and a missing key becomes an empty value.
                    webCheckout.Source = new Uri(ZodiacClient.BaseDomainURL + "/Purchase/StaffOrderPayNow/?txtEmailAddress=" + Uri.EscapeDataString(nvcParam["txtEmailAddress"] ?? "") + "&txtOrderID=" + Uri.EscapeDataString(nvcParam["txtOrderID"] ?? "") + "&txtPriceGross=" + Uri.EscapeDataString(nvcParam["txtPriceGross"] ?? ""), UriKind.RelativeOrAbsolute);
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaffOrderPayNow, [fnOrderNavigate()] --> " + ex.Message);
            }
        }

        #endregion

        #region Web

        /// <summary>
        /// Runs for every completed navigation, including the first load of the pay-now page, but
        /// calls the server only when the current address signals checkout success.
        /// </summary>
        private async void webCheckout_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            MultipartFormDataContent formStatus = new MultipartFormDataContent();
            System.Xml.Linq.XDocument xmlResults = new System.Xml.Linq.XDocument();

            try
            {
                // Plain substring test on the whole address, so a match in the path or in the
                // query string counts.
                if (webCheckout.Source.ToString().Contains("CheckoutSuccess"))
                {
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    // The order id comes from the static collection, not from the order view
                    // model, which the success branch later resets.
                    form.Add(new StringContent(_nvcParam["txtOrderID"]), "txtOrderID");
                    using HttpResponseMessage response = await ZodiacClient.oHttpClient.PostAsync((ZodiacClient.BaseDomainURL + "/Purchase/CheckPaymentStaffOrder"), form);
                    // The reply is expected as <Response><Return/><Message/></Response>. If an
                    // element is missing, the exception is logged by the catch below; the using
                    // releases the response on every path.
                    xmlResults = System.Xml.Linq.XDocument.Parse(response.Content.ReadAsStringAsync().Result);

                    // The trimmed value is compared case-sensitively: only lowercase "success" and
                    // capitalised "Error" have their own branches, and any other text, such as
                    // "Success", reaches the default branch.
                    switch (xmlResults.Element("Response").Element("Return").Value.Trim())
                    {
                        case "success":

                            // Clears the order lines and selection, then sets the order to an id
                            // of "0" with zero amounts. The gross price keeps the currency prefix,
                            // and paying is disabled. The staff list is then reloaded before the
                            // basket is hidden and the app returns to the root page.
                            vmOrderDetails.SelectOrderDetails = null;
                            vmOrderDetails.obcOrderDetails.Clear();
                            vmOrderDetails.obcSelectedOrderDetails.Clear();
                            
                            vmOrderDetails.oOrder.OrderID = "0";
                            vmOrderDetails.oOrder.PriceNet = "0.00";
                            vmOrderDetails.oOrder.Tax = "0.00";
                            vmOrderDetails.oOrder.BankCharges = "0.00";
                            vmOrderDetails.oOrder.PriceGross = ZodiacClient.sCurrency + "0.00";
                            vmOrderDetails.oOrder.PayNowEnabled = false;

                            await vmStaffs.fnStaffsGet();
                            MainWindow.fnAnimateBasket("hide");
                            MainWindow.fnGoToRoot();
                            MessageBox.Show("You have extended your your staff account, please check you email inbox for your receipt.  \r\n\r\nWe have updated the account in the order.  \r\n\r\nYou do not need to do anything.", "Success");
                            break;
                        case "Error":

                            // Shows the server's message with the untrimmed Return text as the
                            // caption.
                            MessageBox.Show(xmlResults.Element("Response").Element("Message").Value, xmlResults.Element("Response").Element("Return").Value);
                            break;
                        default:

                            // Other replies are only logged, as Return and Message joined by " =
                            // ".
                            vmConsole.fnConsoleMessageAdd(xmlResults.Element("Response").Element("Return").Value + " = " + xmlResults.Element("Response").Element("Message").Value);
                            break;
                    }
                }

                // Written after every navigation that does not throw, whether or not the checkout
                // branch ran.
                ZodiacClient.fnStatusMessageWrite("Ready.");
            }
            catch (Exception ex) { vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaffOrderPayNow, [webCheckout_NavigationCompleted()] --> " + ex.Message); }
            finally
            {
                // Runs on every path, so the forms are released and the loading overlay is hidden
                // even when the server call or parsing fails.
                form.Dispose();
                formStatus.Dispose();
                xmlResults = null;
                this.UserControlLoading.Visibility = Visibility.Collapsed;
            }


        }

        /// <summary>
        /// Creates the environment with MainWindow.FolderWebCache as its user data folder, where
        /// WebView2 keeps cookies and cache, then binds the control to it. Failures are logged and
        /// swallowed, so the task that fnOrderNavigate awaits always completes without an
        /// exception.
        /// </summary>
        public async Task InitializeWebView()
        {
            try
            {
                var env = await CoreWebView2Environment.CreateAsync(userDataFolder: MainWindow.FolderWebCache);
                await this.webCheckout.EnsureCoreWebView2Async(env);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaffOrderPayNow, [InitializeWebView()] --> " + ex.Message);
            }
        }

        #endregion
    }
}
