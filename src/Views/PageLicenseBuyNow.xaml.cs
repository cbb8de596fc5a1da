/*
 * Hosts a WebView2 checkout for buying a new license. The parameter constructor starts the
 * WebView2 setup, then posts the caller's form fields to the server to register a temporary
 * purchase. The reply supplies an order ID, which is added back into the shared parameter
 * collection, and an amount; both go into the checkout URL. When a browser navigation ends on an
 * address containing "CheckoutSuccess", the handler posts the e-mail address and order ID to
 * confirm payment. If the payment is confirmed, it moves the main window's frame to the license
 * activation page with the same parameters.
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
    public partial class PageLicenseBuyNow : Page
    {
        /// <summary>
        /// Holds this purchase's request fields. The parameter constructor replaces it with the
        /// caller's collection, and the server's order ID is later added to it so the checkout
        /// completion handler can post that ID.
        /// </summary>
        private NameValueCollection _nvcParam = new NameValueCollection();
        public PageLicenseBuyNow()
        {
            InitializeComponent();
            // The view model is held statically by MainWindow, so every instance of this page
            // binds to the same object.
            DataContext = MainWindow.oPageLicenseBuyNowViewModel;
            // InitializeWebView is async void, so the constructor carries on before the WebView2
            // environment is ready.
            InitializeWebView();
        }
        public PageLicenseBuyNow(NameValueCollection nvcParam)
        {
            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
            try
            {        
                InitializeComponent();
                DataContext = MainWindow.oPageLicenseBuyNowViewModel;

                InitializeWebView();

                // Assigned before the temporary purchase is posted, so inside fnInsertTempPurchase
                // the parameter and this field are the same collection.
                _nvcParam = nvcParam;
                // Not awaited, so the constructor returns while the post is in flight;
                // fnInsertTempPurchase catches and logs its own exceptions.
                fnInsertTempPurchase(_nvcParam);

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageLicenseBuyNow, [PageLicenseBuyNow(nvcP)] --> " + ex.Message);
            }
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private async Task fnInsertTempPurchase(NameValueCollection nvcParam)
        {
            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
            XDocument vResponseDoc = new XDocument();
            try
            {
                // Without a connection nothing is posted and only the status message changes, so
                // the checkout browser is left without a source.
                bool vInternetConnectionExists = await ZodiacClient.fnCheckConnection();
                if (vInternetConnectionExists == true)
                {

                    // Each key of the collection becomes one multipart field of the same name, so
                    // the server receives every field the caller passed.
                    foreach (string vKey in nvcParam.AllKeys)
                    {
                        form.Add(new System.Net.Http.StringContent(nvcParam[vKey]), vKey);
                    }
                    System.Net.Http.HttpResponseMessage responseArticle = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Purchase/LicensePurchaseInsertTemp", form);
                    string strResponse = await responseArticle.Content.ReadAsStringAsync();

                    vResponseDoc = XDocument.Parse(strResponse);
                    // The reply must contain Response/Return, or the element access throws and the
                    // catch logs it. Return values other than the three listed match no case and
                    // change nothing.
                    switch (vResponseDoc.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            // NameValueCollection.Add joins a second value for an existing key
                            // with a comma. Removing any earlier order ID first keeps a single
                            // value.
                            if (nvcParam.AllKeys.Contains("txtOrderID") == true) { nvcParam.Remove("txtOrderID"); }
                            _nvcParam.Add("txtOrderID", vResponseDoc.Element("Response").Element("OrderID").Value);

                            // Shows the currency, a space and the total; for example, sCurrency
                            // "EUR" with TotalToPay "12.50" gives "EUR 12.50".
                            txtAmount.Content = ZodiacClient.sCurrency + " " + vResponseDoc.Element("Response").Element("TotalToPay").Value;
                            // Loading this URL opens the checkout; with order 42 and total 12.50,
                            // the query ends in "&txtOrderID=42&txtTotalToPay=12.50".
                            webCheckout.Source = new Uri(ZodiacClient.BaseDomainURL + "/Purchase/Index/?txtEmailAddress=" + nvcParam["txtEmailAddress"]
                                + "&txtOrderID=" + vResponseDoc.Element("Response").Element("OrderID").Value
                                + "&txtTotalToPay=" + vResponseDoc.Element("Response").Element("TotalToPay").Value, UriKind.RelativeOrAbsolute);
                            break;
                        case "Error":
                            vmConsole.fnConsoleMessageAdd(vResponseDoc.Element("Response").Element("Return").Value + " = " + vResponseDoc.Element("Response").Element("Message").Value);
                            break;
                        case "Exception":
                            MessageBox.Show(vResponseDoc.Element("Response").Element("Message").Value, vResponseDoc.Element("Response").Element("Return").Value);
                            break;
                    }


                    // Written after every Return value, including Error and Exception.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageLicenseBuyNow, [fnInsertTempPurchase()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                vResponseDoc = null;
            }

        }
        /// <summary>
        /// Fires after each navigation in the checkout browser. Only an address containing
        /// "CheckoutSuccess" triggers the payment check; any other page just has the loading
        /// overlay hidden in finally.
        /// </summary>
        private async void webCheckout_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
            XDocument vResponseDoc = new XDocument();
            try
            {
                if (webCheckout.Source.ToString().Contains("CheckoutSuccess") == true)
                {

                    form.Add(new System.Net.Http.StringContent(_nvcParam["txtEmailAddress"]), "txtEmailAddress");
                    // Relies on the order ID that fnInsertTempPurchase adds after a successful
                    // temporary purchase.
                    form.Add(new System.Net.Http.StringContent(_nvcParam["txtOrderID"]), "txtOrderID");

                    System.Net.Http.HttpResponseMessage response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Purchase/CheckPayment", form);
                    vResponseDoc = XDocument.Parse(response.Content.ReadAsStringAsync().Result);
                    response.Dispose();

                    // Return is trimmed before matching, so whitespace around it in the reply does
                    // not change the branch.
                    switch (vResponseDoc.Element("Response").Element("Return").Value.Trim())
                    {
                        case "success":
                            // Each open MainWindow has its frame moved to the activation page,
                            // which receives the collection including the order ID.
                            foreach (Window oWindow in App.Current.Windows)
                            {
                                if (oWindow.GetType() == typeof(MainWindow))
                                {
                                    ((MainWindow)oWindow).fraCurrentPage.Navigate(new PageActivateLicense(_nvcParam));
                                }
                            }
                            break;
                        case "Error":
                            MessageBox.Show(vResponseDoc.Element("Response").Element("Message").Value, vResponseDoc.Element("Response").Element("Return").Value);
                            // Error and any other Return value leave the method here, so the
                            // message below only follows a confirmed payment.
                            return;
                        default:
                            vmConsole.fnConsoleMessageAdd(vResponseDoc.Element("Response").Element("Return").Value + " = " + vResponseDoc.Element("Response").Element("Message").Value);
                            return;
                    }

                    MessageBox.Show("You have bought a license, please check you email inbox for your License Key.", "Success");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageLicenseBuyNow, [webPayWithStripeWeb_Navigated()] --> " + ex.Message);
            }
            finally
            {
                form.Dispose();
                vResponseDoc = null;
                // Runs on every path, including navigations to pages that are not the success page
                // and failed checks.
                UserControlLoading.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        public async void InitializeWebView()
        {
            try
            {
                // A null browser folder selects the installed WebView2 runtime, and
                // MainWindow.FolderWebCache is used as the user data folder.
                CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, MainWindow.FolderWebCache);
                // Any failure here is logged rather than thrown, since no caller awaits this async
                // void method.
                await webCheckout.EnsureCoreWebView2Async(env);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageLicenseBuyNow, [InitializeWebView()] --> " + ex.Message);
            }
        }
    }
}
