/*
 * Keeps the client's current basket in step with the server. Each static method posts the
 * logged-in client's ID, email and password from vmClientLogin as a multipart form to one server
 * function, then branches on the Response/Return element of the XML reply. fnPorductBasketGet is
 * the only method here that changes local state: it rebuilds obcProductOrderDetails and overwrites
 * the totals on the shared App.oProductOrder. The update and remove methods send the line held in
 * SelectedProductOrderDetail. The shipping-address method sends the OrderID and ShippingAddress
 * held on App.oProductOrder, so those must be filled before it is called. Every method catches its
 * own exceptions and reports them to vmConsole instead of throwing.
 */
#region NameSpaces.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using Zodiac.Code;
using Zodiac.Models;
using Microsoft.AspNetCore.SignalR.Client;


#endregion

namespace Zodiac.ViewModels
{
    /// <summary>
    /// ViewModel for the product order information.
    /// </summary>
    class vmProductOrders : ProductOrder
    {
        #region Auto-Properties.

        /// <summary>
        /// Maps object with the observable collection.
        /// Enabeles databinding to take place.
        /// </summary>
        internal static ProductOrderDetail SelectedProductOrderDetail { get; set; }

        #endregion

        #region Collections.

        internal static ObservableCollection<ProductOrder> obcProductOrders = new ObservableCollection<ProductOrder>();
        /// <summary>
        /// Holds the rows of the current basket and is rebuilt by fnPorductBasketGet. Because it is
        /// an ObservableCollection, each Clear and Add raises a change notification, so bound lists
        /// follow without further code.
        /// </summary>
        internal static ObservableCollection<ProductOrderDetail> obcProductOrderDetails = new ObservableCollection<ProductOrderDetail>();

        #endregion

        #region Constructors.

        public vmProductOrders()
        {
        }

        #endregion

        #region Functions.

        /// <summary>
        /// Declared async void, so callers cannot await it and never see its exceptions. It returns
        /// to the caller at its first await, and the collection and totals fill in later. On
        /// success with rows, the first row supplies the order totals and every row becomes one
        /// detail line. On NoData the totals are reset, and for any other Return value the server
        /// message is logged and local state is left alone.
        /// </summary>
        internal static async void fnPorductBasketGet()
        {
            /*****************************************************************************/
            /* Post the client credentials to the server function ProductBasketGet,      */
            /* which returns an xml response containing the rows of the client's         */
            /* current order.  Fill the current order totals and populate the order      */
            /* details collection from the response.  If there is no data, reset the     */
            /* order totals and clear the collection.                                    */
            /*****************************************************************************/

            // Build a HttpClient multipart form containing call parameters for the server function.
            var form = new MultipartFormDataContent();

            // Declared outside the try block so the finally block can reach them.
            XDocument xdoc = new XDocument();
            string sResponse = string.Empty;
            try
            {

                // Check for connection.
                if (await ZodiacClient.fnCheckConnection() == true)
                {

                    // Validate email address.
                    if (vmClientLogin.EmailAddress.Contains("@") == true) 
                    {

                        // Setup the FormData content of the HttpClient, add text items.
                        form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                        // The response is disposed when the enclosing if block ends, after its
                        // body has been read into sResponse.
                        using var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ProductBasketGet", form);
                        sResponse = await response.Content.ReadAsStringAsync();

                    }

                    // Process server response.
                    xdoc = XDocument.Parse(sResponse);
                    // Element returns null for a missing element, so a reply without Response or
                    // Return throws NullReferenceException here, and the catch block turns that
                    // into a console message.
                    switch (xdoc.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            // Clear the observable collection obcProductOrderDetails and populate it from the xdoc containing order data.
                            obcProductOrderDetails.Clear();
                            // Each tblOrders element becomes one detail line; the order-level
                            // columns are read from the first row only.
                            List<XElement> orderdetails = xdoc.Element("Response").Element("DocumentElement").Elements("tblOrders").ToList();
                            // With zero rows the collection stays empty, but the totals on
                            // App.oProductOrder keep whatever values they had before; only the
                            // NoData branch resets them.
                            if (orderdetails.Count > 0)
                            {
                                App.oProductOrder.OrderID = orderdetails[0].Element("colOrderID").Value;
                                // Money fields are kept as display strings with
                                // ZodiacClient.sCurrency in front, so these properties hold text
                                // for display rather than numbers.
                                App.oProductOrder.PriceNet = ZodiacClient.sCurrency + orderdetails[0].Element("colPriceNet").Value;
                                App.oProductOrder.Tax = ZodiacClient.sCurrency + orderdetails[0].Element("colTax").Value;
                                App.oProductOrder.ShippingCharges = ZodiacClient.sCurrency + orderdetails[0].Element("colShippingCharges").Value;
                                // BankCharges, OrderID and ShippingAddress are copied as they
                                // arrive, without the currency prefix the other totals get.
                                App.oProductOrder.BankCharges = orderdetails[0].Element("colBankCharges").Value;
                                App.oProductOrder.PriceGross = ZodiacClient.sCurrency + orderdetails[0].Element("colPriceGross").Value;
                                App.oProductOrder.ShippingAddress = orderdetails[0].Element("colShippingAddress").Value;

                                foreach (var item in orderdetails)
                                {
                                    ProductOrderDetail newitem = new ProductOrderDetail();
                                    newitem.AutoNumberOrderDetail = item.Element("colAutoNumberOrderDetail").Value;
                                    newitem.OrderID = item.Element("colOrderID").Value;
                                    newitem.ProductID = item.Element("colProductID").Value;
                                    newitem.Price = ZodiacClient.sCurrency + item.Element("colPrice").Value;
                                    newitem.Quantity = item.Element("colQuantity").Value;
                                    newitem.Total = ZodiacClient.sCurrency + item.Element("colTotal").Value;
                                    newitem.VATRate = ZodiacClient.sCurrency + item.Element("colVATRate").Value;
                                    // Joins amount and rate into one display string; for example,
                                    // colVATValue 2.00 and colVATRate 20 give "2.00 @ 20 %".
                                    newitem.VATValue = item.Element("colVATValue").Value + " @ " + item.Element("colVATRate").Value + " %";
                                    newitem.TotalIncludeVAT = ZodiacClient.sCurrency + item.Element("colTotalIncludeVAT").Value;
                                    // Read as PictureURL, without the col prefix that the other
                                    // columns use.
                                    newitem.PictureURL = item.Element("PictureURL").Value;
                                    newitem.ProductName = item.Element("colProductName").Value;
                                    newitem.ProductDescription = item.Element("colProductDescription").Value;
                                    // Each Value read above throws NullReferenceException if its
                                    // element is absent, so a row missing a column stops the loop
                                    // part way, and the lines already added stay in the
                                    // collection.
                                    vmProductOrders.obcProductOrderDetails.Add(newitem);
                                };
                            }

                            // Clean up.
                            orderdetails = null;

                            break;

                        // NoData empties the list and writes zero values into every total.
                        case "NoData":

                            // Clear the observable collection for no data returned.
                            vmProductOrders.obcProductOrderDetails.Clear();
                            // OrderID becomes "0", not an empty string, which matters to the
                            // empty-OrderID check in fnProductOrderShippingAddressUpdate.
                            App.oProductOrder.OrderID = "0";
                            App.oProductOrder.PriceNet = "0.00";
                            App.oProductOrder.Tax = "0.00";
                            App.oProductOrder.ShippingCharges = "0.00";
                            App.oProductOrder.BankCharges = "0.00";
                            // Only PriceGross gets the currency prefix here; the other zero
                            // amounts are plain "0.00", and ShippingAddress is emptied.
                            App.oProductOrder.PriceGross = ZodiacClient.sCurrency + "0.00";
                            App.oProductOrder.ShippingAddress = "";
                            break;

                        // Exception and any unrecognised Return value are handled the same way:
                        // the Return and Message texts are joined with "=" and sent to the
                        // console. A reply that lacks a Message element throws here and ends up in
                        // the catch block instead.
                        case "Exception":

                            // Write an exeption message.
                            vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                            break;

                        default:
                            vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                            break;

                    }

                    // Message ready.
                    ZodiacClient.fnStatusMessageWrite("Ready.");


                }
                else
                {
                    // Reached when fnCheckConnection reports no connection; nothing is posted, and
                    // the collection and totals are left unchanged.
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to " +
                        "maintenance.  Please wait a while before trying again.");
                }

            }
            catch (Exception ex)
            {
                // Any exception from the request, the XML parse or a missing element lands here
                // and is only logged.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac.ViewModels, vmProductOrders, [fnPorductBasketGet()] --> " + ex.Message);
            }
            finally
            {

                // Clean up.
                form.Dispose();
                xdoc = null;
                sResponse = null;

            }

        }

        /// <summary>
        /// Sends the selected basket line's AutoNumberOrderDetail, ProductID and Quantity so the
        /// server can change that line. Nothing local is reloaded, so the totals on
        /// App.oProductOrder keep their earlier values until fnPorductBasketGet runs again.
        /// </summary>
        internal static async Task fnProductBasketUpdate()
        {
            /*****************************************************************************/
            /* Update a product line in the client's basket.                             */
            /*****************************************************************************/

            // Build a HttpClient multipart form containing call parameters for the server function.
            var form = new MultipartFormDataContent();

            XDocument xdoc = new XDocument();
            string sResponse = string.Empty;
            try
            {

                // Check for connection.
                if (await ZodiacClient.fnCheckConnection() == true)
                {

                    // Check for a order product selection.
                    if (SelectedProductOrderDetail == null)
                    {
                        // With no line selected nothing is posted, yet control still falls through
                        // to the Ready status below.
                        MessageBox.Show("Please select a product to add to the basket.",
                                       "Product not selected",
                                       MessageBoxButton.OK);
                    }
                    else
                    {

                        // Validate email address.
                        if (vmClientLogin.EmailAddress.Contains("@") == true)
                        {

                            // Setup the FormData content of the HttpClient, add text items.
                            form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                            form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                            form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                            // AutoNumberOrderDetail identifies the basket line on the server.
                            // Quantity is sent as the text held on the selected line, with no
                            // numeric check on this side.
                            form.Add(new StringContent(SelectedProductOrderDetail.AutoNumberOrderDetail), "txtAutoNumberOrderDetail");
                            form.Add(new StringContent(SelectedProductOrderDetail.ProductID), "txtProductID");
                            form.Add(new StringContent(SelectedProductOrderDetail.Quantity), "txtQuantity");

                            using var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ProductBasketUpdate", form);
                            sResponse = await response.Content.ReadAsStringAsync();

                        }

                        // Process server response.
                        xdoc = XDocument.Parse(sResponse);
                        // All three branches do the same thing: they log Return=Message to the
                        // console.
                        switch (xdoc.Element("Response").Element("Return").Value)
                        {
                            case "success":

                                // Write an message.
                                vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                                break;

                            case "Exception":

                                // Write an exeption message.
                                vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                                break;

                            default:
                                vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                                break;

                        }

                    }

                    // Message ready.
                    ZodiacClient.fnStatusMessageWrite("Ready.");


                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to " +
                        "maintenance.  Please wait a while before trying again.");
                }

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Cient, ViewModels.vmProductOrders [fnProductBasketUpdate()] --> " + ex.Message);
            }
            finally
            {

                // Clean up.
                form.Dispose();
                xdoc = null;
                sResponse = null;

            }

        }

        /// <summary>
        /// Follows the same flow as fnProductBasketUpdate but posts to ProductBasketRemove, sending
        /// the same three line fields; the basket is not reloaded here either.
        /// </summary>
        internal static async Task fnProductBasketRemove()
        {
            /*****************************************************************************/
            /* Remove a product line from the client's basket.                           */
            /*****************************************************************************/

            // Build a HttpClient multipart form containing call parameters for the server function.
            var form = new MultipartFormDataContent();

            XDocument xdoc = new XDocument();
            string sResponse = string.Empty;
            try
            {

                // Check for connection.
                if (await ZodiacClient.fnCheckConnection() == true)
                {

                    // Check for a order product selection.
                    if (SelectedProductOrderDetail == null)
                    {
                        // As in fnProductBasketUpdate, a missing selection shows this box and then
                        // still writes the Ready status.
                        MessageBox.Show("Please select a product to add to the basket.",
                                       "Product not selected",
                                       MessageBoxButton.OK);
                    }
                    else
                    {

                        // Validate email address.
                        if (vmClientLogin.EmailAddress.Contains("@") == true)
                        {

                            // Setup the FormData content of the HttpClient, add text items.
                            form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                            form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                            form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                            // AutoNumberOrderDetail identifies the line to remove; ProductID and
                            // Quantity are sent along with it.
                            form.Add(new StringContent(SelectedProductOrderDetail.AutoNumberOrderDetail), "txtAutoNumberOrderDetail");
                            form.Add(new StringContent(SelectedProductOrderDetail.ProductID), "txtProductID");
                            form.Add(new StringContent(SelectedProductOrderDetail.Quantity), "txtQuantity");

                            var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ProductBasketRemove", form);
                            sResponse = await response.Content.ReadAsStringAsync();

                        }

                        // Process server response.
                        xdoc = XDocument.Parse(sResponse);
                        // Every outcome, success included, is only logged to the console; the
                        // selection and collection are not touched.
                        switch (xdoc.Element("Response").Element("Return").Value)
                        {
                            case "success":

                                // Write an message.
                                vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                                break;

                            case "Exception":

                                // Write an exeption message.
                                vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                                break;

                            default:
                                vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                                break;

                        }

                    }

                    // Message ready.
                    ZodiacClient.fnStatusMessageWrite("Ready.");


                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to " +
                        "maintenance.  Please wait a while before trying again.");
                }

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Cient, ViewModels.vmProductOrders [fnProductBasketRemove()] --> " + ex.Message);
            }
            finally
            {

                // Clean up.
                form = null;
                xdoc = null;
                sResponse = null;

            }

        }

        /// <summary>
        /// Posts the OrderID and ShippingAddress currently held on App.oProductOrder to the
        /// Purchase route rather than Clients. The address is read from App.oProductOrder, so it
        /// must be set there before the call.
        /// </summary>
        internal static async Task fnProductOrderShippingAddressUpdate()
        {
            /*****************************************************************************/
            /* Update the shipping address of a current product order.                   */
            /*****************************************************************************/

            // Build a HttpClient multipart form containing call parameters for the server function.
            var form = new MultipartFormDataContent();

            XDocument xdoc = new XDocument();
            string sResponse = string.Empty;
            try
            {

                // Check for connection.
                if (await ZodiacClient.fnCheckConnection() == true)
                {

                    // Check for a order product selection.
                    if (App.oProductOrder.OrderID == string.Empty)
                    {
                        // Only an exactly empty OrderID stops the call. The "0" written by the
                        // NoData branch of fnPorductBasketGet passes this check, so the request is
                        // still posted in that case.
                        MessageBox.Show("Please select an order to update.",
                                       "Order not selected",
                                       MessageBoxButton.OK);
                    }
                    else
                    {

                        // Validate email address.
                        if (vmClientLogin.EmailAddress.Contains("@") == true)
                        {

                            // Setup the FormData content of the HttpClient, add text items.
                            form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                            form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                            form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                            // OrderID is the value fnPorductBasketGet copied from the first
                            // tblOrders row, or "0" after a NoData reply.
                            form.Add(new StringContent(App.oProductOrder.OrderID), "txtOrderID");
                            form.Add(new StringContent(App.oProductOrder.ShippingAddress), "txtShippingAddress");


                            var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Purchase/ProductOrderShippingAddressUpdate", form);
                            sResponse = await response.Content.ReadAsStringAsync();

                        }

                        // Process server response.
                        xdoc = XDocument.Parse(sResponse);
                        // As in the other update methods, the reply is only logged; the shipping
                        // address on App.oProductOrder is kept as sent.
                        switch (xdoc.Element("Response").Element("Return").Value)
                        {
                            case "success":

                                // Write an message.
                                vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                                break;

                            case "Exception":

                                // Write an exeption message.
                                vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                                break;

                            default:
                                vmConsole.fnConsoleMessageAdd(xdoc.Element("Response").Element("Return").Value + "=" + xdoc.Element("Response").Element("Message").Value);
                                break;

                        }

                    }

                    // Message ready.
                    ZodiacClient.fnStatusMessageWrite("Ready.");


                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to " +
                        "maintenance.  Please wait a while before trying again.");
                }

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Cient, ViewModels.vmProductOrders [fnProductOrderShippingAddressUpdate()] --> " + ex.Message);
            }
            finally
            {

                // Clean up.
                form = null;
                xdoc = null;
                sResponse = null;

            }

        }

        #endregion

    }
}
