/*
 * Drives a two-step account sign-up page. The first expander takes the email and password, and the
 * second takes personal and company details. btnNext_Click checks the first step and swaps the
 * expanders, and btnPrevious_Click swaps them back. btnCreateAccount_Click confirms the server can
 * be reached and rechecks every field; when all pass, it shows btnTimeZone and raises a
 * double-click event on it. btnSaveAndCreate_Click repeats those checks, adds the time zone,
 * country and authentication type, posts everything as a multipart form and branches on an XML
 * reply, handing email and password to the activation page on "success". Failures in the click
 * handlers go to the console view model, while failures loading authentication types appear in a
 * message box.
 */
using Microsoft.AspNetCore.SignalR.Client;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

using Zodiac.Code;
using Zodiac.Models;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageCreateAccount.xaml
    /// </summary>
    public partial class PageCreateAccount : Page
    {
        /// <summary>
        /// Static, so one collection is shared by every instance of this page.
        /// btnSaveAndCreate_Click clears it and adds only the email and password before passing it
        /// to PageActivateAccount.
        /// </summary>
        private static NameValueCollection _nvcParam = new NameValueCollection();
  
        /// <summary>
        /// Builds the controls, starts loading authentication types, binds the time-zone and
        /// country combo boxes to the shared view-model collections and then asks the view model to
        /// fill them.
        /// </summary>
        public PageCreateAccount()
        {
            this.InitializeComponent();

            // The returned Task isn't awaited, so the constructor carries on while the types may
            // still be fetched, and the combo box gets its items once that work completes.
            this.LoadAuthenticationTypes();
           
            // Items here must be GlobalTimeZones objects, because the save handler reads OffSet
            // and DisplayName from the selected item through an "as" cast.
            this.cmbTimeZones.ItemsSource = vmTimeZonesCountries.obcTimeZones;
            // The save handler casts the selected country to KeyValuePair<string, string> and
            // sends its Key, so the entries enumerated from dicCountries must be pairs of that
            // type.
            this.cmbCountries.ItemsSource = vmTimeZonesCountries.dicCountries;

            vmTimeZonesCountries.fnFillDictionaries();
            
        }

        /// <summary>
        /// Validates only the first step (email and password) with no connection check, and on a
        /// pass it opens the details step. Each failing check shows its own message box at once,
        /// and sChecksPassed is used only as a pass/fail flag and is never displayed.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            string sChecksPassed = String.Empty;

            try
            {
                //Checks Begins   ----------------------------------------------------
                //----------------------------------------------------------------------

                //Check 1  email addresses
                if(ZodiacClient.fnIsValidEmail(this.txtEmailAddress.Text) == true)
                {
                    if (String.Equals(this.txtEmailAddress.Text, this.txtEmailAddressRetype.Text) == true)
                    {
                        this.txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Gray;
                        this.txtEmailAddressRetype.BorderBrush = System.Windows.Media.Brushes.Gray;
                    }
                    else
                    {
                        this.txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Red;
                        this.txtEmailAddressRetype.BorderBrush = System.Windows.Media.Brushes.Red;
                        // Assigned rather than appended because this is the first check that can
                        // fail, and later failures append to it.
                        sChecksPassed = "Invalid Email Address.\r\n";
                        MessageBox.Show("EmailAddress and Retype EmailAddress does not match.", "Email Address", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    //Check 2 -- Password
                    if (String.IsNullOrEmpty(this.txtPassword.Password) == true || String.IsNullOrWhiteSpace(this.txtPassword.Password) == true)
                    {
                        // IsNullOrWhiteSpace already covers the empty case, so a password made
                        // only of spaces is rejected. One with surrounding spaces, such as " a",
                        // passes and is compared untrimmed.
                        this.txtPassword.BorderBrush = System.Windows.Media.Brushes.Red;
                        this.txtPasswordRetype.BorderBrush = System.Windows.Media.Brushes.Red;
                        sChecksPassed += "Invalid Password.\r\n";
                        MessageBox.Show("Please type a password.", "Password", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if (String.Equals(this.txtPassword.Password, this.txtPasswordRetype.Password) == true)
                    {
                        this.txtPassword.BorderBrush = System.Windows.Media.Brushes.Gray;
                        this.txtPasswordRetype.BorderBrush = System.Windows.Media.Brushes.Gray;
                    }
                    else
                    {
                        this.txtPassword.BorderBrush = System.Windows.Media.Brushes.Red;
                        this.txtPasswordRetype.BorderBrush = System.Windows.Media.Brushes.Red;
                        sChecksPassed += "Invalid Password.\r\n";
                        MessageBox.Show("Password and Retype Password does not match.", "Password", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    
                    // An empty string means no check appended a message. With mismatched emails
                    // and a good password it holds "Invalid Email Address.\r\n", so the expanders
                    // stay as they are.
                    if (sChecksPassed == String.Empty)
                    {
                        //everything is fine ... move on to the details section
                        this.expMain.IsExpanded = false;
                        // Disabling expMain as well as collapsing it keeps the first step's fields
                        // from being edited while the details are open. btnPrevious_Click reverses
                        // these four settings.
                        this.expMain.IsEnabled = false;
                        this.expDetails.IsEnabled = true;
                        this.expDetails.IsExpanded = true;
                    }
                }
                else
                {
                    // When the address fails fnIsValidEmail, none of the other checks run and no
                    // border colours change.
                    MessageBox.Show("Please enter a valid email address.", "Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // The error goes to the console view model only, so the user sees no message for
                // it.
                vmConsole.fnConsoleMessageAdd("Excception in PageCreateAccount, [btnNext_Click()] --> " + ex.Message);
            }
            finally
            {
                sChecksPassed = null;
            }
        }

        async private void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Task is awaited inside try, so an exception from the navigation reaches this
                // catch instead of escaping the async void handler.
                await MainWindow.fnGoBack();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in PageCreateAccount, [btnGoBack_Click()] --> " + ex.Message);
            }
        }

        async private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new PageLogin instance is built on every click, and MainWindow.fnNavigate does
                // the actual navigation.
                await MainWindow.fnNavigate(new PageLogin());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in PageCreateAccount, [btnLogin_Click()] --> " + ex.Message);
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Restores the first step by reopening and re-enabling expMain and locking the
                // details expander. Anything already typed in either step stays in its box.
                this.expMain.IsExpanded = true;
                this.expMain.IsEnabled = true;
                this.expDetails.IsEnabled = false;
                this.expDetails.IsExpanded = false;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in PageCreateAccount, [btnPrevious_Click()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// The second-step check first needs fnCheckConnection to succeed, then reruns the email
        /// and password checks and requires non-blank name, company and address fields. Failures
        /// are collected into one multi-line message shown once at the end. On a full pass it only
        /// reveals btnTimeZone and raises an event on it, and nothing is sent to the server here.
        /// </summary>
        async private void btnCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            string sChecksPassed = String.Empty; 

            try
            {
                // When the connection check returns false, no field is checked and only the status
                // text changes.
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    //Checks Begins   ----------------------------------------------------
                    //----------------------------------------------------------------------

                    //Check 1  email addresses
                    if (ZodiacClient.fnIsValidEmail(this.txtEmailAddress.Text) == true)
                    {
                        // Unlike btnNext_Click, a failed match here shows no box immediately; the
                        // message is collected and shown with the others.
                        if (String.Equals(this.txtEmailAddress.Text, this.txtEmailAddressRetype.Text) == true)
                        {
                            this.txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Gray;
                            this.txtEmailAddressRetype.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }
                        else
                        {
                            this.txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Red;
                            this.txtEmailAddressRetype.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed = "Invalid Email Address.\r\n";
                        }

                        //Check 2 -- Password
                        if (String.IsNullOrEmpty(this.txtPassword.Password) == true || String.IsNullOrWhiteSpace(this.txtPassword.Password) == true)
                        {
                            this.txtPassword.BorderBrush = System.Windows.Media.Brushes.Red;
                            this.txtPasswordRetype.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed += "Invalid Password.\r\n";
                        }
                        else if (String.Equals(this.txtPassword.Password, this.txtPasswordRetype.Password) == true)
                        {
                            this.txtPassword.BorderBrush = System.Windows.Media.Brushes.Gray;
                            this.txtPasswordRetype.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }
                        else
                        {
                            this.txtPassword.BorderBrush = System.Windows.Media.Brushes.Red;
                            this.txtPasswordRetype.BorderBrush = System.Windows.Media.Brushes.Red;
                            // Worked example: a blank first name plus mismatched passwords leaves
                            // "Password and Retype Password does not match.\r\nInvalid First
                            // Name.\r\n", which appears as two lines in the box shown at the end.
                            sChecksPassed += "Password and Retype Password does not match.\r\n";
                        }
                        
                        //Check at least 1 character for first name
                        if (String.IsNullOrEmpty(this.txtFirstName.Text) == true || String.IsNullOrWhiteSpace(this.txtFirstName.Text) == true)
                        {
                            // Title, the second address line and the phone numbers aren't checked
                            // and may be left blank.
                            this.txtFirstName.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed += "Invalid First Name.\r\n";
                        }
                        else
                        {
                            this.txtFirstName.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }

                        //Check at least 1 character for last name
                        if (String.IsNullOrEmpty(this.txtLastName.Text) == true || String.IsNullOrWhiteSpace(this.txtLastName.Text) == true)
                        {
                            this.txtLastName.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed += "Invalid Last Name.\r\n";
                        }
                        else
                        {
                            this.txtLastName.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }

                        //Check at least 1 character for company
                        if (String.IsNullOrEmpty(this.txtCompany.Text) == true || String.IsNullOrWhiteSpace(this.txtCompany.Text) == true)
                        {
                            this.txtCompany.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed += "Please enter your company name.\r\n";
                        }
                        else
                        {
                            this.txtCompany.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }

                        //Check at least 1 character for company's one liner address
                        if (String.IsNullOrEmpty(this.txtAddress1.Text) == true || String.IsNullOrWhiteSpace(this.txtAddress1.Text) == true)
                        {
                            this.txtAddress1.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed += "Please enter your company's address.\r\n";
                        }
                        else
                        {
                            this.txtAddress1.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }

                        //Check at least 1 character for company's city / town
                        if (String.IsNullOrEmpty(this.txtCityTown.Text) == true || String.IsNullOrWhiteSpace(this.txtCityTown.Text) == true)
                        {
                            this.txtCityTown.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed += "Please enter your company's city / town.\r\n";
                        }
                        else
                        {
                            this.txtCityTown.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }

                        //Check at least 1 character for company's state / region
                        if (String.IsNullOrEmpty(this.txtStateRegion.Text) == true || String.IsNullOrWhiteSpace(this.txtStateRegion.Text) == true)
                        {
                            this.txtStateRegion.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed += "Please enter your company's state or region.\r\n";
                        }
                        else
                        {
                            this.txtStateRegion.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }
                     
                        //Check at least 1 character for company's country
                        if (String.IsNullOrEmpty(this.txtCountry.Text) == true || String.IsNullOrWhiteSpace(this.txtCountry.Text) == true)
                        {
                            // This checks the free-text country box; the country chosen in
                            // cmbCountries is checked separately in btnSaveAndCreate_Click.
                            this.txtCountry.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed += "Please enter your company's country.\r\n";
                        }
                        else
                        {
                            this.txtCountry.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }

                        //Check at least 1 character for company's post code or zip code
                        if (String.IsNullOrEmpty(this.txtPostCode.Text) == true || String.IsNullOrWhiteSpace(this.txtPostCode.Text) == true)
                        {
                            this.txtPostCode.BorderBrush = System.Windows.Media.Brushes.Red;
                            sChecksPassed += "Please enter your company's Post Code or Zip Code.\r\n";
                        }
                        else
                        {
                            this.txtPostCode.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }
                        
                        if (sChecksPassed == String.Empty)
                        {
                            //everything is fine ... show the time zone and country popup

                            this.btnTimeZone.Visibility = Visibility.Visible;
                            // RaiseEvent fires the routed MouseDoubleClickEvent from the button
                            // without any mouse input, so whatever handlers are attached to that
                            // event on btnTimeZone run.
                            this.btnTimeZone.RaiseEvent(new RoutedEventArgs(Button.MouseDoubleClickEvent));
                        }
                        else
                        {
                            // All collected messages appear in one box, each on its own line
                            // because every message ends in "\r\n".
                            MessageBox.Show(sChecksPassed, "Invalid Information Provided", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please enter a valid email address.", "Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // Written after the checks whether they passed or failed, provided the
                    // connection check succeeded.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    // Shown in the status area only. No message box appears, and the field borders
                    // keep their previous colours.
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in PageCreateAccount, [btnCreateAccount_Click()] --> " + ex.Message);
            }
            finally
            {
                sChecksPassed = null;
            }
        }

        /// <summary>
        /// Makes comAuthenticationType show each pair's Value and report its Key as SelectedValue,
        /// then adds one pair per entry in the vmAuthenticationType list. The list is fetched only
        /// while it is empty, so later instances of this page reuse the earlier result. Items are
        /// added straight to Items rather than bound, so each call appends another full set.
        /// </summary>
        async private Task LoadAuthenticationTypes()
        {
            try
            {
                //load authentication types
                this.comAuthenticationType.SelectedValuePath = "Key";
                this.comAuthenticationType.DisplayMemberPath = "Value";

                //retrieve authentication types if they have not been retrieved yet
                if (vmAuthenticationType.lisAuthenticationTypes.Count < 1)
                {
                    await vmAuthenticationType.fnAuthenticationTypeGet();
                }

                // Checked again after the fetch because the fetch may still leave the list empty,
                // in which case the single placeholder string is added instead.
                if (vmAuthenticationType.lisAuthenticationTypes.Count > 0)
                {
                    for (int iCount = 0; iCount < vmAuthenticationType.lisAuthenticationTypes.Count; iCount++)
                    {
                        KeyValuePair<string, string> KVPair;

                        // The Key is AuthenticationTypeValue, which is what gets posted to the
                        // server, and the Value is AuthenticationTypeDescription, which is what
                        // the user sees.
                        KVPair = new KeyValuePair<string, string>(vmAuthenticationType.lisAuthenticationTypes[iCount].AuthenticationTypeValue, vmAuthenticationType.lisAuthenticationTypes[iCount].AuthenticationTypeDescription);

                        this.comAuthenticationType.Items.Add(KVPair);
                    }
                }
                else
                {
                    this.comAuthenticationType.Items.Add("No Authentication Type");
                }
            }
            catch (Exception ex)
            {
                // Unlike the click handlers, an error here is shown to the user in a message box
                // rather than logged to the console.
                MessageBox.Show("Exception in Zodiac, PAgeCreateAccount+9, [LoadAuthenticationTypes()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Final submission. form and xDocCreateAccount are created before try so the finally block
        /// can dispose form on every path. It reruns the second-step checks plus the time zone,
        /// country and authentication type selections, then posts the fields to BaseDomainURL +
        /// "/Clients/CreateAccount" and branches on the reply's Response/Return text.
        /// </summary>
        async private void btnSaveAndCreate_Click(object sender, RoutedEventArgs e)
        {
            string sChecksPassed = String.Empty;
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xDocCreateAccount = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    //Checks Begins   ----------------------------------------------------
                    //----------------------------------------------------------------------
             
                        //Check 1  email addresses
                        if (ZodiacClient.fnIsValidEmail(this.txtEmailAddress.Text) == true)
                        {
                            // Failures here are appended like all the others, so the combined
                            // message lists every problem at once.
                            if (String.Equals(this.txtEmailAddress.Text, this.txtEmailAddressRetype.Text) == true)
                            {
                                this.txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Gray;
                                this.txtEmailAddressRetype.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }
                            else
                            {
                                this.txtEmailAddress.BorderBrush = System.Windows.Media.Brushes.Red;
                                this.txtEmailAddressRetype.BorderBrush = System.Windows.Media.Brushes.Red;
                                sChecksPassed += "Invalid Email Address.\r\n";
                            }

                            //Check 2 -- Password
                            if (String.IsNullOrEmpty(this.txtPassword.Password) == true || String.IsNullOrWhiteSpace(this.txtPassword.Password) == true)
                            {
                                this.txtPassword.BorderBrush = System.Windows.Media.Brushes.Red;
                                this.txtPasswordRetype.BorderBrush = System.Windows.Media.Brushes.Red;
                                sChecksPassed += "Invalid Password.\r\n";
                            }
                            else if (String.Equals(this.txtPassword.Password, this.txtPasswordRetype.Password) == true)
                            {
                                this.txtPassword.BorderBrush = System.Windows.Media.Brushes.Gray;
                                this.txtPasswordRetype.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }
                            else
                            {
                                this.txtPassword.BorderBrush = System.Windows.Media.Brushes.Red;
                                this.txtPasswordRetype.BorderBrush = System.Windows.Media.Brushes.Red;
                                sChecksPassed += "Password and Retype Password does not match.\r\n";
                            }

                            //Check at least 1 character for first name
                            if (String.IsNullOrEmpty(this.txtFirstName.Text) == true || String.IsNullOrWhiteSpace(this.txtFirstName.Text) == true)
                            {
                                this.txtFirstName.BorderBrush = System.Windows.Media.Brushes.Red;
                                 sChecksPassed += "Invalid First Name.\r\n";
                            }
                            else
                            {
                                this.txtFirstName.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }

                            //Check at least 1 character for last name
                            if (String.IsNullOrEmpty(this.txtLastName.Text) == true || String.IsNullOrWhiteSpace(this.txtLastName.Text) == true)
                            {
                                this.txtLastName.BorderBrush = System.Windows.Media.Brushes.Red;
                                 sChecksPassed += "Invalid Last Name.\r\n";
                            }
                            else
                            {
                                this.txtLastName.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }

                            //Check at least 1 character for company
                            if (String.IsNullOrEmpty(this.txtCompany.Text) == true || String.IsNullOrWhiteSpace(this.txtCompany.Text) == true)
                            {
                                this.txtCompany.BorderBrush = System.Windows.Media.Brushes.Red;
                                 sChecksPassed += "Please enter your company name.\r\n";
                            }
                            else
                            {
                                this.txtCompany.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }

                            //Check at least 1 character for company's one liner address
                            if (String.IsNullOrEmpty(this.txtAddress1.Text) == true || String.IsNullOrWhiteSpace(this.txtAddress1.Text) == true)
                            {
                                this.txtAddress1.BorderBrush = System.Windows.Media.Brushes.Red;
                                 sChecksPassed += "Please enter your company's address.\r\n";
                            }
                            else
                            {
                                this.txtAddress1.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }

                            //Check at least 1 character for company's city / town
                            if (String.IsNullOrEmpty(this.txtCityTown.Text) == true || String.IsNullOrWhiteSpace(this.txtCityTown.Text) == true)
                            {
                                this.txtCityTown.BorderBrush = System.Windows.Media.Brushes.Red;
                                 sChecksPassed += "Please enter your company's city / town.\r\n";
                            }
                            else
                            {
                                this.txtCityTown.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }

                            //Check at least 1 character for company's state / region
                            if (String.IsNullOrEmpty(this.txtStateRegion.Text) == true || String.IsNullOrWhiteSpace(this.txtStateRegion.Text) == true)
                            {
                                this.txtStateRegion.BorderBrush = System.Windows.Media.Brushes.Red;
                                 sChecksPassed += "Please enter your company's state or region.\r\n";
                            }
                            else
                            {
                                this.txtStateRegion.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }

                            //Check at least 1 character for company's country
                            if (String.IsNullOrEmpty(this.txtCountry.Text) == true || String.IsNullOrWhiteSpace(this.txtCountry.Text) == true)
                            {
                                this.txtCountry.BorderBrush = System.Windows.Media.Brushes.Red;
                                 sChecksPassed += "Please enter your company's country.\r\n";
                            }
                            else
                            {
                                this.txtCountry.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }
                            
                            //Check at least 1 character for company's post code or zip code
                            if (String.IsNullOrEmpty(this.txtPostCode.Text) == true || String.IsNullOrWhiteSpace(this.txtPostCode.Text) == true)
                            {
                                this.txtPostCode.BorderBrush = System.Windows.Media.Brushes.Red;
                                 sChecksPassed += "Please enter your company's Post Code or Zip Code.\r\n";
                            }
                            else
                            {
                                this.txtPostCode.BorderBrush = System.Windows.Media.Brushes.Gray;
                            }

                            //Check a time zone has been selected
                            if (this.cmbTimeZones.SelectedIndex < 0)
                            {
                                 // SelectedIndex is -1 when nothing is selected. This check and
                                 // the country check add messages but change no border colours.
                                 sChecksPassed += "Please select your time zone.\r\n";
                            }

                            if (this.cmbCountries.SelectedIndex < 0)
                            {
                                 sChecksPassed += "Please select your country.\r\n";
                            }

                            //Check an authentication type has been selected; the "No Authentication
                            //Type" placeholder is a plain string with no Key, so it counts as none
                            if (this.comAuthenticationType.SelectedValue == null)
                            {
                                 sChecksPassed += "Please select an authentication type.\r\n";
                            }

                            if (sChecksPassed == String.Empty)
                            {
                                //everything is fine ... lets try making nnect to the server

                                string sTimeZoneOffSet = (this.cmbTimeZones.SelectedItem as GlobalTimeZones).OffSet;
                                // Both values come from the same selected item. "as" yields null
                                // if that item isn't a GlobalTimeZones, and reading a member of
                                // null throws a NullReferenceException that the outer catch logs.
                                string sTimeZoneDisplayName = (this.cmbTimeZones.SelectedItem as GlobalTimeZones).DisplayName;
                                // The explicit cast unboxes the selected item and throws
                                // InvalidCastException if it isn't exactly KeyValuePair<string,
                                // string>. Only the Key is sent as the country code, not its
                                // display text.
                                string sCountryCode = ((KeyValuePair<string, string>)this.cmbCountries.SelectedItem).Key;

                                // Each form part is named after the control its value came from.
                                form.Add(new StringContent(this.txtEmailAddress.Text), "txtEmailAddress");
                                form.Add(new StringContent(this.txtEmailAddress.Text), "txtEmailAddressRetype");
                                // The passwords are posted exactly as typed, with no trimming.
                                form.Add(new StringContent(this.txtPassword.Password), "txtPassword");
                                form.Add(new StringContent(this.txtPasswordRetype.Password), "txtPasswordRetype");
                                // The checks above make sure an authentication type is chosen. The
                                // value sent is the item's Key, the AuthenticationTypeValue, because
                                // SelectedValuePath is "Key".
                                form.Add(new StringContent(this.comAuthenticationType.SelectedValue.ToString()), "txtAuthenticationType");
                                // txtTitle, txtAddress2 and the phone boxes weren't checked, so
                                // they are posted as empty parts when left blank.
                                form.Add(new StringContent(this.txtTitle.Text), "txtTitle");
                                form.Add(new StringContent(this.txtFirstName.Text), "txtFirstName");
                                form.Add(new StringContent(this.txtLastName.Text), "txtLastName");
                                form.Add(new StringContent(this.txtCompany.Text), "txtCompany");
                                form.Add(new StringContent(this.txtAddress1.Text), "txtAddress1");
                                form.Add(new StringContent(this.txtAddress2.Text), "txtAddress2");
                                form.Add(new StringContent(this.txtCityTown.Text), "txtCityTown");
                                form.Add(new StringContent(this.txtStateRegion.Text), "txtStateRegion");
                                form.Add(new StringContent(this.txtCountry.Text), "txtCountry");
                                form.Add(new StringContent(this.txtPostCode.Text), "txtPostCode");
                                form.Add(new StringContent(this.txtPhoneLandline.Text), "txtPhoneLandline");
                                form.Add(new StringContent(this.txtPhoneMobile.Text), "txtPhoneMobile");
                                // StringContent throws ArgumentNullException for a null string, so
                                // a null OffSet or DisplayName on the selected time zone ends in
                                // the catch before anything is posted.
                                form.Add(new StringContent(sTimeZoneOffSet), "txtOffSet");
                                form.Add(new StringContent(sTimeZoneDisplayName), "txtTimeZone");
                                form.Add(new StringContent(sCountryCode), "txtCountryCode");

                                using HttpResponseMessage hrmResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/CreateAccount", form);
                                // The HTTP status code isn't checked; the body is read and parsed
                                // whatever the status was.
                                string sResponseBody = await hrmResponse.Content.ReadAsStringAsync();

                                // A body that isn't well-formed XML makes XDocument.Parse throw
                                // XmlException, which the outer catch logs to the console.
                                xDocCreateAccount = XDocument.Parse(sResponseBody);
                                sResponseBody = null;

                                // Expects a root element Response with a child Return. If either
                                // is missing, Element returns null and reading .Value throws into
                                // the catch. The matching is case-sensitive, so only exactly
                                // "success" and "Exception" get their own branches.
                                switch (xDocCreateAccount.Element("Response").Element("Return").Value)
                                {
                                    case "success":
                                        {
                                            // Hides btnTimeZone before this page is left.
                                            this.btnTimeZone.Visibility = Visibility.Hidden;

                                            //clear nvc params
                                            _nvcParam.Clear();
                                
                                            //Add in params for next view
                                            _nvcParam.Add("txtEmailAddress", this.txtEmailAddress.Text);
                                            // The password is handed on as typed, alongside the
                                            // email, inside the shared static collection.
                                            _nvcParam.Add("txtPassword", this.txtPassword.Password);

                                            // fnGoBack runs first, then the activation page is
                                            // opened; both are awaited, so the message box below
                                            // appears only after navigation has finished.
                                            await MainWindow.fnGoBack();
                                            await MainWindow.fnNavigate(new PageActivateAccount(_nvcParam));

                                            // The server's Message text is the box body, and the
                                            // Return text ("success") is its caption.
                                            MessageBox.Show(xDocCreateAccount.Element("Response").Element("Message").Value, xDocCreateAccount.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
                                            break;
                                        }
                                    case "Exception":
                                        {
                                            // An "Exception" reply is written to the console as
                                            // "Return=Message" only; the user sees nothing and
                                            // stays on this page.
                                            vmConsole.fnConsoleMessageAdd(xDocCreateAccount.Element("Response").Element("Return").Value + "=" + xDocCreateAccount.Element("Response").Element("Message").Value);

                                            break;
                                        }
                                    default:
                                        {
                                            // Any other Return value is shown as a warning, with
                                            // the server's Message as the body and the Return text
                                            // as the caption. The page stays open, so the user can
                                            // change the fields and submit again.
                                            MessageBox.Show(xDocCreateAccount.Element("Response").Element("Message").Value, xDocCreateAccount.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Warning);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                MessageBox.Show(sChecksPassed, "Invalid Information Provided", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Please enter a valid email address.", "Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                   
                    // Reached after the checks or the server reply, but skipped when an exception
                    // jumps to the catch.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    // With no connection nothing is checked or sent, and only the status text
                    // changes.
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Excception in PageCreateAccount, [btnSaveAndCreate_Click()] --> " + ex.Message);
            }
            finally
            {
                sChecksPassed = null;
                // Disposing the MultipartFormDataContent also disposes the StringContent parts
                // that were added to it.
                form.Dispose();
                xDocCreateAccount = null;
            }

        }

        /// <summary>
        /// Hides the same btnTimeZone that btnCreateAccount_Click reveals. The time-zone and
        /// country selections are left unchanged.
        /// </summary>
        private void btnClosePopUp_Click(object sender, RoutedEventArgs e)
        {
            this.btnTimeZone.Visibility = Visibility.Hidden;
        }

        private void cmbTimeZones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void cmbCountries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
