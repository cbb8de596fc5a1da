/*
 * Hosts a WebView2 checkout for the current product order and reacts to where that checkout ends
 * up. Either constructor starts the web view with a custom environment and keeps the task. The
 * parameterised constructor or Page_Loaded then fills the static _nvcParam with email, order ID
 * and gross price and calls fnOrderNavigate. That method waits for the environment and then points
 * the view at the server's basket authentication URL. When a navigation completes on a URL
 * containing "CheckoutSuccess", the handler asks the server to check the payment and acts on the
 * XML reply.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Web.WebView2.Core;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    public partial class PageProductOrderCheckOut : Page
    {
        /// <summary>
        /// Static, so it is shared by every instance of this page. Whichever of the parameterised
        /// constructor or Page_Loaded ran last decides the order ID that
        /// webCheckout_NavigationCompleted posts.
        /// </summary>
        static NameValueCollection _nvcParam = new NameValueCollection();

        /// <summary>
        /// The custom-environment start of the web view, awaited before Source is set.
        /// </summary>
        private Task tskInitializeWebView;

        /// <summary>
        /// Navigates nowhere itself; Page_Loaded supplies the parameters and starts navigation.
        /// </summary>
        public PageProductOrderCheckOut()
        {
            InitializeComponent();

            this.DataContext = MainWindow.oPageProductOrderCheckOutViewModel;
            // Started without awaiting; keeping the task lets fnOrderNavigate wait for it before
            // setting Source.
            tskInitializeWebView = InitializeWebView();
        }

        public PageProductOrderCheckOut(NameValueCollection nvcParam)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();

            try
            {
                InitializeComponent();

                this.DataContext = MainWindow.oPageProductOrderCheckOutViewModel;
                tskInitializeWebView = InitializeWebView();

                // Stored before navigating so the completion handler can read txtOrderID from it.
                _nvcParam = nvcParam;

                // Not awaited, so the constructor returns at the method's first await, and
                // exceptions raised after that are logged inside fnOrderNavigate rather than in
                // this catch.
                fnOrderNavigate(_nvcParam);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, " +
                    "PageProductOrderCheckOut, [PageProductOrderCheckOut(nvcP)] --> " + ex.Message);
            }
            finally
            {
                nvcParam = null;
            }
        }

        private async Task fnOrderNavigate(NameValueCollection nvcParam)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xmlResult = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Source set before the custom environment is in place would start the web
                    // view with the default one.
                    await tskInitializeWebView;
                    webCheckout.Source = new Uri(ZodiacClient.BaseDomainURL +
                        "/Purchase/ProductOrderAuthenticateBasket/" +
                        "?txtEmailAddress=" + Uri.EscapeDataString(nvcParam["txtEmailAddress"] ?? "") +
                        "&txtOrderID=" + Uri.EscapeDataString(nvcParam["txtOrderID"] ?? "") +
                        "&txtPriceGross=" + Uri.EscapeDataString(nvcParam["txtPriceGross"] ?? ""),
                        UriKind.RelativeOrAbsolute);
                }
                else
                {
                    // Only the status line changes; the web view keeps whatever it showed before.
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact " +
                        "Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while " +
                        "before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageProductOrderCheckOut, [fnOrderNavigate()] --> " + ex.Message);
                return;
            }
            finally { }
        }

        /// <summary>
        /// The constructors keep its task, and fnOrderNavigate awaits it. Failures are only
        /// logged. The environment uses MainWindow.FolderWebCache as its user data folder.
        /// </summary>
        public async Task InitializeWebView()
        {
            try
            {
                // The first null uses the installed WebView2 runtime, and the last null keeps
                // default environment options.
                CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, 
                    MainWindow.FolderWebCache, null);

                // Binds the control to this environment; until this completes, setting Source
                // would not use it.
                await webCheckout.EnsureCoreWebView2Async(environment);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageProductOrderCheckOut, [InitializeWebView()] --> " + ex.Message);
            }

        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            NameValueCollection nvcParam = new NameValueCollection();

            try
            {
                // Values come from the login view model and App.oProductOrder; if
                // App.oProductOrder is null, this throws, the error is logged and no navigation
                // starts.
                nvcParam.Add("txtEmailAddress", vmClientLogin.EmailAddress);
                nvcParam.Add("txtOrderID", App.oProductOrder.OrderID);
                nvcParam.Add("txtPriceGross", App.oProductOrder.PriceGross);

                // Shows the same gross price that is sent in the query.
                txtAmount.Content = App.oProductOrder.PriceGross;

                _nvcParam = nvcParam;

                fnOrderNavigate(nvcParam);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageProductOrderCheckOut, [Page_Loaded()] --> " + ex.Message);
            }
            finally
            {
                nvcParam = null;
            }
        }

        private async void webCheckout_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            MultipartFormDataContent formStatus = new MultipartFormDataContent();
            XDocument xmlResult = new XDocument();

            try
            {
                // Matches anywhere in the full URL, query string included; this is the only branch
                // that does anything.
                if (webCheckout.Source.ToString().Contains("CheckoutSuccess"))
                {
                    // 02 - Checkout Success
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    // Login credentials go with the order ID so the server can check payment for
                    // this user's order.
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(_nvcParam["txtOrderID"]), "txtOrderID");

                    using var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL +
                    "/Purchase/CheckPaymentProductOrder", form);

                    // The reply must have a root Response with Return and Message children; a
                    // missing element throws a NullReferenceException, which is caught and logged
                    // below.
                    xmlResult = XDocument.Parse(response.Content.ReadAsStringAsync().Result);

                    // Trim tolerates whitespace around the code, but matching stays
                    // case-sensitive: "success" is lowercase and "Error" is capitalised.
                    switch (xmlResult.Element("Response").Element("Return").Value.Trim())
                    {
                        case "success":

                            // The basket is refreshed before returning to the root page so it no
                            // longer shows the placed order.
                            vmProductOrders.fnPorductBasketGet();

                            MainWindow.fnGoToRoot();

                            MessageBox.Show("Order was placed successfully, please check you email inbox for your receipt. " +
                                "\r\n\r\n" +
                                "You do not need to do anything.",
                            "Success");
                            break;
                        case "Error":

                            // The server's Message is the text and the untrimmed Return value is
                            // the title.
                            MessageBox.Show((xmlResult.Element("Response").Element("Message").Value),
                                (xmlResult.Element("Response").Element("Return").Value));

                            break;
                        default:

                            // Any other Return value goes only to the console, shown as "Return =
                            // Message".
                            vmConsole.fnConsoleMessageAdd(xmlResult.Element("Response").Element("Return").Value +
                                " = " + xmlResult.Element("Response").Element("Message").Value);

                            break;

                    }
                }
                else if (webCheckout.Source.ToString().Contains("OrderError"))
                {
                }
                else if (webCheckout.Source.ToString().Contains("LicenseExtend"))
                {
                }

                // Written after every branch, including non-matching URLs, but skipped when an
                // exception occurs.
                ZodiacClient.fnStatusMessageWrite("Ready.");
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageProductOrderCheckOut, [webCheckout_NavigationCompleted()] --> " + ex.Message);
                return;
            }
            finally
            {
                // The finally block runs on both normal exit and the early return from the catch,
                // so the loading overlay is hidden in either case.
                form.Dispose();
                formStatus.Dispose();
                xmlResult = null;
                UserControlLoading.Visibility = Visibility.Collapsed;
            }
        }
    }
}
