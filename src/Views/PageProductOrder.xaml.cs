/*
 * Shows the shopping basket: the list is bound to vmProductOrders.obcProductOrderDetails when the
 * page loads, and clicking an item stores it as the selected detail. Update and remove act on that
 * selected detail, then fetch the basket again, and always clear the selection afterwards so each
 * action needs a fresh click. Check-out returns to the root page and then navigates to the
 * checkout page.
 */
using System;
using Zodiac.ViewModels;
using Zodiac.Code;
using Zodiac.Views.Dialogs;
using System.Windows;


namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageProductOrder.xaml
    /// </summary>
    public partial class PageProductOrder 
    {
        #region CLASS CONSTRUCTORS
        public PageProductOrder()
        {
            InitializeComponent();
            // The page binds to App.oProductOrder, while the item list gets its source separately
            // in Page_Loaded.
            this.DataContext = App.oProductOrder;

        }

        #endregion

        #region USER INTERFACE CONTROLS
        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await MainWindow.fnGoBack();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in PageProductOrder, [btnGoBack_Click()] --> " + ex.Message);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            lisProductOrderDetails.ItemsSource = vmProductOrders.obcProductOrderDetails;
            // Fills the basket each time the page loads.
            vmProductOrders.fnPorductBasketGet();
        }

        private async void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(vmProductOrders.SelectedProductOrderDetail == null)
                {
                    MessageBox.Show("Please click on the image of the product whose quantity you want to update first", "Item Not Selected", MessageBoxButton.OK);
                    return;
                }

                // int.Parse throws on text that is not a whole number; that is logged by the catch
                // and the selection is still cleared in finally. Zero and negative values get the
                // message below instead.
                if(int.Parse(vmProductOrders.SelectedProductOrderDetail.Quantity) > 0)
                { 
                    await vmProductOrders.fnProductBasketUpdate();

                    // Fetched again after the update so the list shows the server's state.
                    vmProductOrders.fnPorductBasketGet();
                }
                else
                {
                    MessageBox.Show("Please enter a positive number in Quantity.  \r\n\r\nQuantity need to greater than 0.", "Invalid Quantity", MessageBoxButton.OK);
                    return;
                }
                
                
            }
            catch(Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac.Views, PageProductOrder, [btnUpdate_Click()] --> " + ex.Message);
            }
            finally
            {
                // Runs on every path, including the early returns, so the next action needs a
                // fresh selection.
                vmProductOrders.SelectedProductOrderDetail = null;
            }
        }

        private async void btnRemoveFromBasket_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (vmProductOrders.SelectedProductOrderDetail == null)
                {
                    MessageBox.Show("Please click on the image of the product you want to remove from the basket.", "Item Not Selected", MessageBoxButton.OK);
                    return;
                }

                await vmProductOrders.fnProductBasketRemove();

                // Fetched again so the removed item drops out of the list.
                vmProductOrders.fnPorductBasketGet();

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac.Views, PageProductOrder, [btnRemoveFromBasket_Click()] --> " + ex.Message);
            }
            finally
            {
                vmProductOrders.SelectedProductOrderDetail = null;
            }
        }
       
        private void lisProductOrderDetails_SelectionChanged(object sender,System.Windows.Controls.SelectionChangedEventArgs e)
        {
            vmProductOrders.SelectedProductOrderDetail = (Zodiac.Models.ProductOrderDetail)lisProductOrderDetails.SelectedItem;
        }

        private async void btnCheckOut_Click(object sender, RoutedEventArgs e)
        {
            // Goes back to the root first, then navigates from there to the checkout page.
            await MainWindow.fnGoToRoot();

            await MainWindow.fnNavigate(new PageProductOrderCheckOut());
        }

        private void btnUpdateAddress_Click(object sender,RoutedEventArgs e)
        {
            try
            {
                vmProductOrders.fnProductOrderShippingAddressUpdate();
            }
            catch(Exception ex)
            {

            }
        }
        #endregion
    }
}
