/*
 * When loaded, the page checks the hardware identifiers on vmLicense and enables the purchase and
 * license-key buttons only if all are non-blank; those buttons navigate the main window's frame to
 * another page, and the close button ends the application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
	public partial class PageNoLicense : Page
	{
		public PageNoLicense()
		{
			InitializeComponent();
		}

		private async void Page_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Trimming first means whitespace-only values count as blank too.
				if (string.IsNullOrEmpty(vmLicense.CPUSerial.Trim()) ||
				    string.IsNullOrEmpty(vmLicense.MotherboardManufacturer.Trim()) ||
				    string.IsNullOrEmpty(vmLicense.MotherboardProduct.Trim()))
				{
					btnHaveLicenseKey.IsEnabled = false;
					btnPurchase.IsEnabled       = false;
					// Raising the double-click routed event on this button runs whatever handler
					// is attached to it without user input.
					btnNoSerialNumber.RaiseEvent(new RoutedEventArgs(Control.MouseDoubleClickEvent));
				}
				else
				{
					btnHaveLicenseKey.IsEnabled = true;
					btnPurchase.IsEnabled       = true;
				}
			}
			catch (Exception ex)
			{
				// Errors are logged to vmConsole instead of being rethrown, since an exception
				// escaping an async void handler reaches no caller.
				vmConsole.fnConsoleMessageAdd("Exception in PageNoLicense, [Page_Loaded()] --> " + ex.Message);
			}
		}

        private void btnPurchase_Click(object sender, RoutedEventArgs e)
        {
	        try
			{
				// Every open window of type MainWindow is navigated; if none is open, nothing
				// happens.
				foreach (Window item in Application.Current.Windows)
				{
					if (item.GetType() == typeof(MainWindow))
						(item as MainWindow).fraCurrentPage.Navigate(new PageLicensePresent());
				}
	        }
	        catch(Exception ex)
			{
		        vmConsole.fnConsoleMessageAdd("Exception in PageNoLicense, [btnPurchase_Click()] --> " +
		                                      ex.Message);
	        }
        }

        private void btnHaveLicenseKey_Click(object sender, RoutedEventArgs e)
        {
	        try
			{
				foreach (Window item in Application.Current.Windows)
				{
					if (item.GetType() == typeof(MainWindow))
						(item as MainWindow).fraCurrentPage.Navigate(new PageActivateLicense());
				}
	        }
	        catch(Exception ex)
			{
		        vmConsole.fnConsoleMessageAdd("Exception in PageNoLicense, [btnHaveLicenseKey_Click()] --> " +
		                                      ex.Message);
	        }
        }

        private void btnClosePopUp_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not just this page.
            Application.Current.Shutdown();
        }
    }
}
