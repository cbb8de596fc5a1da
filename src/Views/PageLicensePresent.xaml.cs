/*
 * Shows license pricing and leads the user into a purchase. The constructor fills the years list
 * with a placeholder and the values 1 to 12, then asks the server for the headline charges.
 * Calculate posts the email and chosen years and fills the VAT, bank charge and total labels from
 * the server's XML reply. bPageDirty ties the handlers together: a successful calculation is the
 * only thing that clears it, while a change of years or a failed request sets it again. Purchase
 * and OK refuse to continue while it is set, and OK then opens the buy page with the email and
 * years.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zodiac.Code;
using Zodiac.ViewModels;
using System.Net.Http;
using System.Xml.Linq;
using System.Collections.Specialized;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageLicensePresent.xaml
    /// </summary>
    public partial class PageLicensePresent

    {
        /// <summary>
        /// True means the totals on screen may not match the selected years. It starts true so
        /// nothing can be bought before the first successful calculation.
        /// </summary>
        public bool bPageDirty { get; set; } = true;


        public PageLicensePresent()
        {
            InitializeComponent();
            // Index 0 holds a placeholder, so SelectedIndex == 0 means no choice yet. Items 1 to
            // 12 follow, so each item's index equals its number of years.
            cmbYears.Items.Add("Select Years");
            for (int i = 1; i < 13; i++)
            {
                cmbYears.Items.Add(i.ToString());
            }
            cmbYears.SelectedIndex = 0;

            // The task is not awaited, so the constructor returns before the charges arrive and
            // the labels fill in later. Any exception is caught and logged inside the method
            // itself.
            fnGetLicenseCharges();

        }


        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not just this page.
            Application.Current.Shutdown();
        }

        private void btnPurchaseNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Blocks a purchase based on totals that are stale or were never calculated.
                if (bPageDirty)
                {
                    MessageBox.Show("Please Click on Calculate Button to Continue.", "Calculate", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                btnEmailAddress.Visibility = Visibility.Visible;
                // Shows the email popup, then raises MouseDoubleClickEvent on it so that any
                // handler attached to that event runs as if the user had double-clicked.
                btnEmailAddress.RaiseEvent(new RoutedEventArgs(Control.MouseDoubleClickEvent));
            }
            catch (Exception except) {
                vmConsole.fnConsoleMessageAdd("Exception in PageLicensePresent, [btnPurchaseNow_Click()] --> " + except.Message);
            }
        }

        /// <summary>
        /// An async void handler cannot pass errors to a caller, so every failure is caught below
        /// and logged to the console.
        /// </summary>
        private async void btnCalculate_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xmlDocument = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // The placeholder is still selected. Painting the combo red flags it, and the
                    // method returns before any request is sent.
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
                    // SelectedItem is the years text itself, for example "3", because the items
                    // were added as strings.
                    form.Add(new StringContent(cmbYears.SelectedItem.ToString()), "txtYears");

                    HttpResponseMessage response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/License/LicenseCalculate", form);
                    string result = await response.Content.ReadAsStringAsync();
                    // Parse throws on a reply that is not XML. A missing element makes Element
                    // return null, so reading .Value throws. Both cases end in the catch, which
                    // logs the error and keeps the page dirty.
                    xmlDocument = XDocument.Parse(result); //putting the XML values into an XDocument

                    switch (xmlDocument.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            lblVATRegular.Text = ZodiacClient.sCurrency + xmlDocument.Element("Response").Element("VATRegular").Value;
                            lblVATDiscounted.Text = ZodiacClient.sCurrency + xmlDocument.Element("Response").Element("VATDiscounted").Value;
                            lblBankChargesRegular.Text = ZodiacClient.sCurrency + xmlDocument.Element("Response").Element("BankChargesRegular").Value;
                            lblBankChargesDiscounted.Text = ZodiacClient.sCurrency + xmlDocument.Element("Response").Element("BankChargesDiscounted").Value;
                            lblTotalToPayRegular.Text = ZodiacClient.sCurrency + xmlDocument.Element("Response").Element("TotaltoPayRegular").Value;
                            lblTotalToPayDiscounted.Text = ZodiacClient.sCurrency + xmlDocument.Element("Response").Element("TotalToPayDiscounted").Value;
                            // Today's total is taken from the same TotalToPayDiscounted element as
                            // the label above.
                            lblTotalToPayToday.Text = ZodiacClient.sCurrency + xmlDocument.Element("Response").Element("TotalToPayDiscounted").Value;
                            bPageDirty = false;
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xmlDocument.Element("Response").Element("Return").Value + " = " + xmlDocument.Element("Response").Element("Message").Value);
                            bPageDirty = true;
                            break;

                        // A Return value other than success or Exception is shown to the user in a
                        // message box whose title is that Return value.
                        default:
                            MessageBox.Show(xmlDocument.Element("Response").Element("Message").Value, xmlDocument.Element("Response").Element("Return").Value);
                            bPageDirty = true;
                            break;

                    }
                    // The status goes back to Ready after any reply that parsed, whichever branch
                    // ran.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                    return;

                }
                // Reached only when the connection check fails. bPageDirty keeps whatever value it
                // had before.
                ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                return;
            }
            catch (Exception except)
            {
                vmConsole.fnConsoleMessageAdd("Exception in PageLicensePresent, [btnCalculate_Click()] --> " + except.Message);
                bPageDirty = true;
            }
            finally
            {
                form = null;
                xmlDocument = null;
            }
        }

        /// <summary>
        /// Posts the email, license key and CPU serial, then fills the headline price labels.
        /// Unlike Calculate it never changes bPageDirty, and a Return value it does not list
        /// changes nothing except the status text.
        /// </summary>
        private async System.Threading.Tasks.Task fnGetLicenseCharges()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xmlDocument = new XDocument();
            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    form.Add(new StringContent(vmLicense.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmLicense.LicenseKey), "txtLicenseKey");
                    form.Add(new StringContent(vmLicense.CPUSerial), "txtCPUSerial");

                    HttpResponseMessage response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/License/LicenseChargesGet", form);
                    string result = await response.Content.ReadAsStringAsync();
                    xmlDocument = XDocument.Parse(result); //putting the XML values into an XDocument

                    switch (xmlDocument.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            lblDisplayText.Content = xmlDocument.Element("Response").Element("DisplayText").Value;
                            lblDiscountedPrice.Content = ZodiacClient.sCurrency + xmlDocument.Element("Response").Element("DiscountedFee").Value;
                            lblRegularPrice.Text = ZodiacClient.sCurrency + xmlDocument.Element("Response").Element("Yearly").Value;
                            // The server sends a bare number, so "20" is shown as "20%".
                            lblSavings.Content = xmlDocument.Element("Response").Element("Savings").Value + "%";
                            break;

                        case "Error":
                            MessageBox.Show(xmlDocument.Element("Response").Element("Message").Value, xmlDocument.Element("Response").Element("Return").Value);
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xmlDocument.Element("Response").Element("Return").Value + " = " + xmlDocument.Element("Response").Element("Message").Value);
                            break;
                    }
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                    return;
                }

                ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                return;

            }
            catch (Exception except)
            {
                vmConsole.fnConsoleMessageAdd("Exception in PageLicensePresent, [fnGetLicenseCharges()] --> " + except.Message);
            }
            finally
            {
                form = null;
                xmlDocument = null;
            }
        }

        /// <summary>
        /// Any change of years makes the current totals stale, and the red Calculate text prompts
        /// the user to recalculate.
        /// </summary>
        private void cmbYears_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                bPageDirty = true;
                btnCalculate.Foreground = Brushes.Red;
            }
            catch (Exception except) {
                vmConsole.fnConsoleMessageAdd("Exception in PageLicensePresent, [cmbYears_SelectionChanged()] --> " + except.Message);
            }
        }

        /// <summary>
        /// The trimmed email is stored in vmLicense.EmailAddress before any check, so it is kept
        /// even when it fails validation.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection form = new NameValueCollection();
            try
            {
                vmLicense.EmailAddress = txtEmailAddress.Text.Trim();
                // An empty email skips every check and simply falls through to hiding the popup.
                if (vmLicense.EmailAddress != string.Empty)
                {
                    // The email check below only needs an @ and a dot anywhere in the text, so
                    // "a.b@c" passes. An email that fails it closes the popup without any message.
                    if (bPageDirty)
                    {
                        MessageBox.Show("Please click on Calculate Button first.", "Calcaulate");
                        btnCalculate.Background = Brushes.Red;
                    }
                    else if (vmLicense.EmailAddress.Contains("@") && vmLicense.EmailAddress.Contains("."))
                    {
                        // These keys match the ones Calculate posts and are handed to
                        // PageLicenseBuyNow.
                        form.Add("txtEmailAddress", vmLicense.EmailAddress);
                        form.Add("txtYears", cmbYears.SelectedItem.ToString());

                        // Every open MainWindow found while scanning the windows has its frame
                        // navigated to a new buy page.
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window.GetType() == typeof(MainWindow))
                            {
                                bPageDirty = false;
                                btnCalculate.Background = Brushes.LightGray;
                                btnCalculate.Foreground = Brushes.Black;

                                ((window as MainWindow).fraCurrentPage).Navigate(new PageLicenseBuyNow(form));
                            }
                        }
                    }
                }
                // Reached on every path that does not throw: after navigating, after the dirty
                // warning and after a rejected email.
                btnEmailAddress.Visibility = Visibility.Hidden;
                return;
            }
            catch (Exception except) {
                vmConsole.fnConsoleMessageAdd("Exception in PageLicensePresent, [btnOK_Click()] --> " + except.Message);
                // After a failure the totals are no longer treated as confirmed.
                bPageDirty = true;
            }
            finally
            {
                form = null;
            }
        }

        private void btnClosePopUp_Click(object sender, RoutedEventArgs e)
        {
            // Closes the popup without changing the stored email or the dirty flag.
            btnEmailAddress.Visibility = Visibility.Hidden;
        }
    }
}
