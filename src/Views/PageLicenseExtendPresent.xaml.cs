/*
 * Code-behind for a WPF page that quotes and starts a multi-year license extension. On
 * construction it fills a 1–12 year picker and fetches the base yearly and discounted prices.
 * Calculate then posts the email and chosen years to the server and shows the VAT, bank-charge and
 * total figures. The bPageDirty flag ties these steps together: it is cleared only by a successful
 * calculation and set again by a new year choice or a failed one. The purchase and OK buttons both
 * refuse to go on while it is set, and OK passes the collected values to PageLicenseExtendBuyNow.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    public partial class PageLicenseExtendPresent : Page
    {
        /// <summary>
        /// Starts true so purchase is blocked until a calculation succeeds; it is cleared at the
        /// "success" branch of btnCalculate_Click and set again by a new selection or any failed
        /// calculation.
        /// </summary>
        public bool bPageDirty { get; set; } = true;

        public PageLicenseExtendPresent()
        {
            this.InitializeComponent();

            // Index 0 is a placeholder, so every real choice has an index equal to its year count;
            // btnCalculate_Click treats index 0 as "nothing chosen".
            cmbYears.Items.Add("Select Years");
            // The bounds n = 1 and n < 13 add the items "1" through "12", so twelve year options
            // follow the placeholder.
            for (int n = 1; n < 13; n++)
            {
                cmbYears.Items.Add(n.ToString());
            }

            cmbYears.SelectedIndex = 0;
            // The call is not awaited, so the constructor returns while the request is still
            // running; fnGetLicenseCharges catches and logs its own exceptions, and the price
            // labels fill in when the response arrives.
            fnGetLicenseCharges();

            // The text box starts with the license email but can be edited; the server calls in
            // this page send vmLicense.EmailAddress, and only btnOK_Click reads the edited text.
            txtEmailAddress.Text = vmLicense.EmailAddress;
        }


        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ConfigureAwait(true) resumes on the UI thread, so any continuation can still
                // touch controls.
                await MainWindow.fnGoBack().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in Zodiac Pro Client, PageLicenseExtendPresent, [btnGoBack_Click()] --> " + ex.Message);
            }
        }

        private void cmbYears_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A changed year invalidates the figures shown, so purchase stays blocked until
                // Calculate runs again; the red foreground marks Calculate as needing a click and
                // is reset to black once a calculation is sent.
                this.bPageDirty = true;
                btnCalculate.Foreground = Brushes.Red;
            } 
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, PageLicenseExtendPresent, [cmbYears_SelectionChanged()] --> " + ex.Message);
            }
        }

        private async void btnCalculate_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xmlDoc = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Placeholder still selected: the combo is flagged red and the method returns
                    // before any request is built.
                    if (cmbYears.SelectedIndex == 0)
                    {
                        MessageBox.Show("Please select a year");
                        cmbYears.Background = Brushes.Red;
                        cmbYears.Foreground = Brushes.Red;
                        cmbYears.Focus();
                        return;
                    }

                    cmbYears.Background = Brushes.White;
                    cmbYears.Foreground = Brushes.Black;

                    btnCalculate.Background = Brushes.LightGray;
                    btnCalculate.Foreground = Brushes.Black;

                    form.Add(new StringContent(vmLicense.EmailAddress), "txtEmailAddress");
                    // SelectedItem is the string added in the constructor, so for the fourth item
                    // this sends "4".
                    form.Add(new StringContent(cmbYears.SelectedItem.ToString()), "txtYears");

                    var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/License/LicenseCalculate", form);

                    // A body that is not XML makes Parse throw, and a missing element makes .Value
                    // throw on null; both reach the catch, which marks the page dirty.
                    xmlDoc = XDocument.Parse(await response.Content.ReadAsStringAsync());

                    // Only "success" clears the dirty flag. "Error" is shown to the user and
                    // "Exception" goes to the console, and both set the flag. Any other Return
                    // value matches no case and leaves the flag as it was.
                    switch (xmlDoc.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            lblVATRegular.Text = ZodiacClient.sCurrency + xmlDoc.Element("Response").Element("VATRegular").Value;
                            lblVATDiscounted.Text = ZodiacClient.sCurrency + xmlDoc.Element("Response").Element("VATDiscounted").Value;
                            lblBankChargesRegular.Text = ZodiacClient.sCurrency + xmlDoc.Element("Response").Element("BankChargesRegular").Value;
                            lblBankChargesDiscounted.Text = ZodiacClient.sCurrency + xmlDoc.Element("Response").Element("BankChargesDiscounted").Value;
                            lblTotalToPayRegular.Text = ZodiacClient.sCurrency + xmlDoc.Element("Response").Element("TotaltoPayRegular").Value;
                            lblTotalToPayDiscounted.Text = ZodiacClient.sCurrency + xmlDoc.Element("Response").Element("TotalToPayDiscounted").Value;
                            // The amount due today is filled from the same TotalToPayDiscounted
                            // element as the discounted total above.
                            lblTotalToPayToday.Text = ZodiacClient.sCurrency + xmlDoc.Element("Response").Element("TotalToPayDiscounted").Value;
                            this.bPageDirty = false;
                            break;

                        case "Error":
                            MessageBox.Show(xmlDoc.Element("Response").Element("Message").Value, xmlDoc.Element("Response").Element("Return").Value);
                            this.bPageDirty = true;
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xmlDoc.Element("Response").Element("Return").Value + " = " + xmlDoc.Element("Response").Element("Message").Value);
                            this.bPageDirty = true;
                            break;
                    }
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            } 
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in  Zodiac Pro Client, PageLicenseExtendPresent, [btnCalculate_Click()] --> " + ex.Message);
                this.bPageDirty = true;
            }
            finally
            {
                // These assignments only drop the local references.
                form = null;
                xmlDoc = null;
            }
        }

        
        /// <summary>
        /// Loads the price summary shown at the top of the page, using only the license email.
        /// Unlike btnCalculate_Click, every Return other than "success" and "Exception" goes to the
        /// default branch, which shows the server's Message with the Return value as the title. It
        /// never touches bPageDirty.
        /// </summary>
        private async Task fnGetLicenseCharges()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xmlDoc = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    form.Add(new StringContent(vmLicense.EmailAddress), "txtEmailAddress");

                    var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/License/LicenseChargesGet", form);
                    xmlDoc = XDocument.Parse(await response.Content.ReadAsStringAsync());

                    switch (xmlDoc.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            lblDisplayText.Content = xmlDoc.Element("Response").Element("DisplayText").Value;
                            lblDiscountedPrice.Content = ZodiacClient.sCurrency + xmlDoc.Element("Response").Element("DiscountedFee").Value;
                            lblRegularPrice.Text = ZodiacClient.sCurrency + xmlDoc.Element("Response").Element("Yearly").Value;
                            // The savings value is shown as sent, with a percent sign appended.
                            lblSavings.Content = xmlDoc.Element("Response").Element("Savings").Value + "%";
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xmlDoc.Element("Response").Element("Return").Value + " = " + xmlDoc.Element("Response").Element("Message").Value);
                            break;

                        default:
                            MessageBox.Show(xmlDoc.Element("Response").Element("Message").Value, xmlDoc.Element("Response").Element("Return").Value);
                            break;

                    }

                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            } 
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, PageLicenseExtendPresent, [fnGetLicenseCharges()] --> " + ex.Message);
            }
        }

        private void btnPurchaseNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Blocks the popup until a successful calculation; bPageDirty is the only check
                // made here.
                if (this.bPageDirty)
                {
                    MessageBox.Show("Please Click on Calculate Button to Continue.", "Calculate", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    btnEmailAddress.Visibility = Visibility.Visible;
                    // The popup is shown, and then a double-click routed event is raised on it so
                    // that any handler attached to that event runs.
                    btnEmailAddress.RaiseEvent(new RoutedEventArgs(Button.MouseDoubleClickEvent));
                }
            } 
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, PageLicenseExtendPresent, [btnPurchaseNow_Click()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Runs from the popup and makes the final checks before handing over to the buy-now page.
        /// It checks the dirty flag, then the email in the text box, both for blank input and
        /// through ZodiacClient.fnIsValidEmail. Both the blank and the invalid case show the same
        /// message.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection loPayments = new NameValueCollection();
           
            try
            {
                if (this.bPageDirty)
                {
                    MessageBox.Show("Please Click on Calculate Button to Continue.", "Calculate", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    if (string.IsNullOrEmpty(txtEmailAddress.Text) || string.IsNullOrWhiteSpace(txtEmailAddress.Text))
                    {
                        MessageBox.Show("Please enter a valid email address.", "Invalid Email Address");
                    }
                    else
                    {
                        if (ZodiacClient.fnIsValidEmail(txtEmailAddress.Text.Trim()))
                        {
                            // Two emails are sent: txtEmailAddress is the logged-in account from
                            // vmClientLogin, while txtEmailAddressLicense is the trimmed text the
                            // user typed for the license.
                            loPayments.Add("txtEmailAddress", vmClientLogin.EmailAddress);
                            loPayments.Add("txtEmailAddressLicense", txtEmailAddress.Text.Trim());
                            loPayments.Add("txtLicenseKey", vmLicense.LicenseKey);
                            // Years comes from the combo item, which is already known not to be
                            // the placeholder, because a successful calculation needs a real
                            // selection.
                            loPayments.Add("txtYears", cmbYears.SelectedItem.ToString());

                            // The navigation happens only if a MainWindow is among the
                            // application's open windows; if none is found, the method does
                            // nothing and shows no message.
                            foreach (Window window in System.Windows.Application.Current.Windows)
                            {
                                if (window.GetType() == typeof(MainWindow))
                                {
                                    this.bPageDirty = false;
                                    btnCalculate.Background = Brushes.LightGray;
                                    btnCalculate.Foreground = Brushes.Black;
                                    (window as MainWindow).fraCurrentPage.Navigate(new PageLicenseExtendBuyNow(loPayments));
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show("Please enter a valid email address.", "Invalid Email Address");
                        }
                    }
                }
            } 
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in  Zodiac Pro Client, PageLicenseExtendPresent, [btnOK_Click()] --> " + ex.Message);
            }
            finally
            {
                // Only the local variable is cleared; the collection passed to
                // PageLicenseExtendBuyNow stays referenced by that page.
                loPayments = null;
            }
        }

        private void btnClosePopUp_Click(object sender, RoutedEventArgs e)
        {
            // Hides the popup that btnPurchaseNow_Click made visible, without changing the dirty
            // flag or the entered email.
            btnEmailAddress.Visibility = Visibility.Hidden;
        }

  
    }
}
