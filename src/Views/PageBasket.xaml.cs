/*
 * Lists the staff extensions in the shared order held by vmOrderDetails, fetching them from the
 * server again on every load, and lets the user remove the selected one or go to payment. The
 * list's selection is mirrored into vmOrderDetails.SelectOrderDetails, which the remove handler
 * reads to build its request. Each handler catches exceptions and logs them to the console, so
 * none escapes an async void method.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    /// <summary>
    /// The staff basket: the staff extensions in the open order, with their total and Pay Now.
    /// </summary>
    public partial class PageBasket
    {
        public PageBasket()
        {
            InitializeComponent();
            // The total and the Pay Now button follow the shared order.
            this.DataContext = vmOrderDetails.oOrder;
        }

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await MainWindow.fnGoBack();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in PageBasket, [btnGoBack_Click()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on every load, so the basket is fetched again each time the page is shown.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is bound to the shared collection itself before the fetch begins.
                lisOrderDetails.ItemsSource = vmOrderDetails.obcOrderDetails;
                await vmStaffs.fnStaffOrderGet();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac.Views, PageBasket, [Page_Loaded()] --> " + ex.Message);
            }
        }

        private void lisOrderDetails_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // With nothing selected, SelectedItem is null and the cast gives null, which the
            // remove handler treats as no selection.
            vmOrderDetails.SelectOrderDetails = (Zodiac.Models.OrderDetail)lisOrderDetails.SelectedItem;
        }

        private async void btnRemoveFromBasket_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection oNameValueCollection = new NameValueCollection();

            try
            {
                // Without a selection nothing is sent; the user is asked to pick a row first.
                if (vmOrderDetails.SelectOrderDetails == null)
                {
                    MessageBox.Show("Please select the staff extension you want to remove from the basket.", "Item Not Selected", MessageBoxButton.OK);
                    return;
                }

                // The request carries the logged-in credentials plus the selected row's username,
                // order detail number and order ID.
                oNameValueCollection.Add("txtEmailAddress", vmClientLogin.EmailAddress);
                oNameValueCollection.Add("txtPassword", vmClientLogin.Password);
                oNameValueCollection.Add("txtUsername", vmOrderDetails.SelectOrderDetails.Username);
                oNameValueCollection.Add("txtAutoNumberOrderDetail", vmOrderDetails.SelectOrderDetails.AutoNumberOrderDetail);
                oNameValueCollection.Add("txtOrderID", vmOrderDetails.SelectOrderDetails.OrderID);

                await vmStaffs.fnStaffRemoveFromBasket(oNameValueCollection);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac.Views, PageBasket, [btnRemoveFromBasket_Click()] --> " + ex.Message);
            }
            finally
            {
                // Cleared whether the removal succeeded, was refused or threw.
                oNameValueCollection = null;
            }
        }

        private async void btnPayNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resets to the root first, then opens the payment page on top of it.
                await MainWindow.fnGoToRoot();

                await MainWindow.fnNavigate(new PageStaffOrderPayNow());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac.Views, PageBasket, [btnPayNow_Click()] --> " + ex.Message);
            }
        }
    }
}
