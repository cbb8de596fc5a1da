/*
 * Code-behind for the product page: the constructor binds the list to vmProducts.obcProducts, and
 * the Loaded handler fills the products asynchronously. Selecting an item stores it in
 * vmProducts.SelectedProduct, which the add-to-basket button checks before calling the view model.
 * The back button navigates through MainWindow and logs any failure to vmConsole.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Zodiac.Views;
using Zodiac.Models;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageProducts.xaml
    /// </summary>
    public partial class PageProducts : Page
    {
        public PageProducts()
        {
            // Initialize the XAML
            InitializeComponent();

            // Bind the product list
            lisProducts.ItemsSource = vmProducts.obcProducts;
        }

        private async void Page_Products_Loaded(object sender, RoutedEventArgs e)
        {
            // Load all available products asynchronously
            await vmProducts.fnProductsGet();
        }

        #region Button event handler

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            // The exception is caught here because it would otherwise escape an async void handler
            // and go unhandled.
            try
            {
                // Go back last page
                await MainWindow.fnGoBack();
            }
            catch (Exception ex)
            {
                // In case something fails
                vmConsole.fnConsoleMessageAdd("Excception in PageProductOrder, [btnGoBack_Click()] --> " + ex.Message);
            }
        }

        #endregion

        private void lisProducts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so SelectedProduct resets to
            // null and the add-to-basket check shows its prompt.
            vmProducts.SelectedProduct = (Product)lisProducts.SelectedItem;
        }

        private async void btnAddToBasket_Click(object sender, RoutedEventArgs e)
        {
            // Adding is only attempted once a product has been selected in the list.
            if (vmProducts.SelectedProduct == null)
            {
                MessageBox.Show("Please click on the item you want to add to basket before you click the Add To Basket button", "Item Not Selected", MessageBoxButton.OK);
            }
            else
            {
                await vmProducts.fnProductAddToBasket();
            }
        }
    }
}
