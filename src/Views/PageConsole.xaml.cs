/*
 * Code-behind for a page that lists console messages and has a button that navigates back.
 */
using System.Windows;
using System.Windows.Controls;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageConsole.xaml
    /// </summary>
    public partial class PageConsole : Page
    {
        public PageConsole()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which is what assigns the named list control.
            lisConsoleMessages.ItemsSource = vmConsole.obcConsoleMessage;
        }

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnGoBack();
        }
    }
}
