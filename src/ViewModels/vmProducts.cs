/*
 * Loads the product catalogue and adds a chosen product to the client's basket. Each method posts
 * the client's ID, email and password from vmClientLogin as a multipart form to a server function
 * and branches on the Return element of the XML reply. fnProductsGet rebuilds obcProducts from
 * tblProducts rows and gives each product a starting Quantity of "1". fnProductAddToBasket later
 * sends the ProductID and Quantity of whichever Product is held in SelectedProduct, and on success
 * it shows the server's message and calls MainWindow.fnArrowProductBasketShow. Failures are logged
 * to vmConsole rather than thrown.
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
    /// ViewModel for the product infromation.
    /// </summary>
    class vmProducts
    {
        #region Auto-Properties.

        /// <summary>
        /// Maps object with the observable collection.
        /// Enabeles databinding to take place.
        /// </summary>
        internal static Product SelectedProduct { get; set; }

        #endregion

        #region Collections.

        /// <summary>
        /// Holds the product catalogue, which is cleared and refilled on each fnProductsGet call;
        /// change notifications from Clear and Add let bound views follow.
        /// </summary>
        internal static ObservableCollection<Product> obcProducts = new ObservableCollection<Product>();

        #endregion

        #region Functions.

        /// <summary>
        /// Once the connection check passes, the collection is cleared before the request is sent.
        /// If the call then fails or returns anything but success, the list stays empty rather than
        /// keeping the earlier catalogue.
        /// </summary>
        internal static async Task fnProductsGet()
        {
            /*****************************************************************************/
            /* Clear the products collection.                                            */
            /* Post the client credentials to the server function ProductsGet, which     */
            /* returns an xml response containing rows from the tblProducts table        */
            /* together with the path to each product picture.                           */
            /* Populate the products collection from the response.                       */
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

                    // Clear collection.
                    vmProducts.obcProducts.Clear();

                    // Validate email address.
                    if (vmClientLogin.EmailAddress.Contains("@") == true)
                    {

                        // Setup the FormData content of the HttpClient, add tesxt items.
                        form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                        var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ProductsGet", form);
                        sResponse = await response.Content.ReadAsStringAsync();

                    }

                    // Process server response.
                    xdoc = XDocument.Parse(sResponse);
                    // There is no NoData branch here, so any Return value other than success or
                    // Exception goes to the default branch and is logged.
                    switch (xdoc.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            // Populate the observable collection obcProducts from the xdoc containing product data.
                            List<XElement> products = xdoc.Element("Response").Element("DocumentElement").Elements("tblProducts").ToList();
                            // A success reply with no tblProducts rows leaves the list empty,
                            // since it was already cleared above.
                            if (products.Count > 0)
                            {
                                foreach (var item in products)
                                {
                                    Product newitem = new Product();
                                    newitem.ProductID = item.Element("colProductID").Value;
                                    newitem.ProductName = item.Element("colProductName").Value;
                                    newitem.ProductDescription = item.Element("colProductDescription").Value;
                                    // Price is kept as display text with the currency prefix in
                                    // front.
                                    newitem.Price = ZodiacClient.sCurrency + item.Element("colPrice").Value;
                                    newitem.PictureName = item.Element("colPictureName").Value;
                                    newitem.PictureURL = item.Element("PictureURL").Value;
                                    // Every product starts with a Quantity of "1", and that is the
                                    // value fnProductAddToBasket sends unless something changes it
                                    // first.
                                    newitem.Quantity = "1";

                                    vmProducts.obcProducts.Add(newitem);

                                    // Setting newitem to null only drops the local reference; the
                                    // collection still holds the object.
                                    newitem = null;
                                };
                            }

                            // Clean up.
                            products = null;

                            break;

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
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to " +
                        "maintenance.  Please wait a while before trying again.");
                }

            }
            catch (Exception ex)
            {
                // Errors, including a missing element in any row, are logged here, and rows added
                // before the failing one stay in the list.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Cient, ViewModels.vmProducts [fnProductsGet()] --> " + ex.Message);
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
        /// Sends the selected product's ProductID and Quantity, together with the client
        /// credentials, to ProductAddToBasket.
        /// </summary>
        internal static async Task fnProductAddToBasket()
        {
            /*****************************************************************************/
            /* Add a product to the client's basket.                                     */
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

                    // Check for a product selection.
                    if (SelectedProduct == null)
                    {
                        // With nothing selected no request is made, though the Ready status is
                        // still written below.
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
                            form.Add(new StringContent(SelectedProduct.ProductID), "txtProductID");
                            // Quantity is the text on the Product: "1" unless it has changed since
                            // fnProductsGet filled it.
                            form.Add(new StringContent(SelectedProduct.Quantity), "txtQuantity");

                            var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ProductAddToBasket", form);
                            sResponse = await response.Content.ReadAsStringAsync();

                        }

                        // Process server response.
                        xdoc = XDocument.Parse(sResponse);
                        switch (xdoc.Element("Response").Element("Return").Value)
                        {
                            // Only success reaches the user as a dialog, with the server's Message
                            // as the text and Return as the caption.
                            case "success":

                                // Write an message.
                                MessageBox.Show(xdoc.Element("Response").Element("Message").Value,
                                       xdoc.Element("Response").Element("Return").Value,
                                       MessageBoxButton.OK);
                                // Runs only after the dialog is closed, because MessageBox.Show
                                // blocks until it is dismissed.
                                await MainWindow.fnArrowProductBasketShow();
                                break;

                            // Exception and any other Return value are only logged to the console,
                            // so the user sees no dialog when an add fails.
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Cient, ViewModels.vmProducts [fnProductAddToBasket()] --> " + ex.Message);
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
