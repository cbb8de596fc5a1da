/*
 * Lets the signed-in client view and change their own account details held on the server. On load,
 * the page posts the stored login to MyDetailsGet, fills the text boxes from the single returned
 * row, and builds the authentication type drop-down from the shared vmAuthenticationType list,
 * fetching that list first if it is empty. Saving posts the same login, the trimmed text box
 * values and the chosen type's key to MyDetailsUpdate. Both calls expect an XML reply whose
 * Response element holds a Return code and a Message, and both check the connection first and send
 * any exception to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageSettings.xaml
    /// </summary>
    public partial class PageSettings : Page
	{
		/// <summary>
		/// Only the email box is filled here, from the shared login state; the other fields stay
		/// empty until PageSettings_Page_Loaded gets the server's reply.
		/// </summary>
		public PageSettings()
		{
			this.InitializeComponent();

            txtEmailAddress.Text = vmClientLogin.EmailAddress;
		}

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnGoBack();
        }

        /// <summary>
        /// The try block catches any failure, including a reply that is not XML or lacks an
        /// expected element, and reports it to the console instead of letting it leave this async
        /// void handler.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xd = new XDocument();

            try
            {
                // When the check fails, nothing is posted and only the status bar changes.
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    // Nothing is posted until an authentication type is chosen, and the user is
                    // told so.
                    if (comAuthenticationType.SelectedValue == null)
                    {
                        MessageBox.Show("Please select an Authentication Type from the drop down list.", "Entry Error");
                        return;
                    }

                    // The account is identified by the login held in vmClientLogin, not by the
                    // txtEmailAddress box, so editing that box changes nothing that is sent.
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                    // Every text value is trimmed before posting, so "  12 Main St " is sent as
                    // "12 Main St"; the form field names match the text box names.
                    form.Add(new StringContent(txtFirstName.Text.Trim()), "txtFirstName");
                    form.Add(new StringContent(txtLastName.Text.Trim()), "txtLastName");

                    form.Add(new StringContent(txtCompany.Text.Trim()), "txtCompany");

                    form.Add(new StringContent(txtAddress1.Text.Trim()), "txtAddress1");
                    form.Add(new StringContent(txtAddress2.Text.Trim()), "txtAddress2");
                    form.Add(new StringContent(txtCityTown.Text.Trim()), "txtCityTown");
                    form.Add(new StringContent(txtStateRegion.Text.Trim()), "txtStateRegion");
                    form.Add(new StringContent(txtCountry.Text.Trim()), "txtCountry");
                    form.Add(new StringContent(txtPostCode.Text.Trim()), "txtPostCode");

                    form.Add(new StringContent(txtPhoneLandline.Text.Trim()), "txtPhoneLandline");
                    form.Add(new StringContent(txtPhoneMobile.Text.Trim()), "txtPhoneMobile");

                    // Posts the selected item's Key, which is the AuthenticationTypeValue.
                    form.Add(new StringContent(comAuthenticationType.SelectedValue.ToString()), "txtAuthenticationType");

                    // The body is read whatever the HTTP status code is, so an error page that is
                    // not XML makes XDocument.Parse throw into the catch below.
                    HttpResponseMessage httpResult = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/MyDetailsUpdate", form);
                    string httpStringResult = await httpResult.Content.ReadAsStringAsync();

                    xd = XDocument.Parse(httpStringResult);

                    // If Response or Return is missing, Element returns null and reading Value
                    // throws, which also ends up in the catch.
                    string result = xd.Element("Response").Element("Return").Value;

                    switch (result)
                    {
                        case "success":
                            // The success case and the default case do the same thing: the
                            // server's Message is shown in a box titled with the Return code. Only
                            // "Exception" goes to the console without a box.
                            MessageBox.Show(xd.Element("Response").Element("Message").Value, xd.Element("Response").Element("Return").Value);
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xd.Element("Response").Element("Return").Value + "=" + xd.Element("Response").Element("Message").Value);
                            break;

                        default:
                            MessageBox.Show(xd.Element("Response").Element("Message").Value, xd.Element("Response").Element("Return").Value);
                            break;
                    }

                    // Reached only after a parsed reply; when an exception is thrown, the catch
                    // skips this and the status bar keeps its earlier text.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSettings, [btnSave_Click()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                xd = null;
            }
        }

        /// <summary>
        /// Posts only the login and expects exactly one tblMyDetailsGet row under
        /// Response/DocumentElement, which fills every editable field and the drop-down.
        /// </summary>
        private async void PageSettings_Page_Loaded(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xd = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                    HttpResponseMessage httpResult = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/MyDetailsGet", form);
                    string httpStringResult = await httpResult.Content.ReadAsStringAsync();

                    xd = XDocument.Parse(httpStringResult);

                    string result = xd.Element("Response").Element("Return").Value;

                    switch (result)
                    {
                        case "success":

                            // If DocumentElement is missing, Element returns null and the chained
                            // call throws; if it has no tblMyDetailsGet children, the list is
                            // empty and falls to the else branch.
                            List<XElement> lst = xd.Element("Response").Element("DocumentElement").Elements("tblMyDetailsGet").ToList();

                            // No row and more than one row are treated the same way: no field is
                            // filled and only a console message is written.
                            if (lst.Count == 1)
                            {
                                XElement xMyDeatil = lst[0];

                                // Each col element must be present. A missing one throws at Value,
                                // leaving the boxes filled so far and leaving the rest with their
                                // old text.
                                txtFirstName.Text = xMyDeatil.Element("colFirstName").Value;
                                txtLastName.Text = xMyDeatil.Element("colLastName").Value;

                                txtCompany.Text = xMyDeatil.Element("colCompany").Value;

                                txtAddress1.Text = xMyDeatil.Element("colAddress1").Value;
                                txtAddress2.Text = xMyDeatil.Element("colAddress2").Value;
                                txtCityTown.Text = xMyDeatil.Element("colCityTown").Value;
                                txtStateRegion.Text = xMyDeatil.Element("colStateRegion").Value;
                                txtCountry.Text = xMyDeatil.Element("colCountry").Value;
                                txtPostCode.Text = xMyDeatil.Element("colPostCode").Value;

                                txtPhoneLandline.Text = xMyDeatil.Element("colPhoneLandline").Value;
                                txtPhoneMobile.Text = xMyDeatil.Element("colPhoneMobile").Value;

                                // The expiry date comes from the shared vmLicense state, not from
                                // this reply.
                                txtLicenseExpires.Text = vmLicense.ExpiryDate;

                                // The items are KeyValuePairs, so SelectedValue gives the Key (the
                                // type value) and the box shows the Value (the description);
                                // btnSave_Click posts that Key.
                                comAuthenticationType.SelectedValuePath = "Key";
                                comAuthenticationType.DisplayMemberPath = "Value";
                                // Cleared first, as the page loads again each time it is shown.
                                comAuthenticationType.Items.Clear();

                                // The shared list is fetched only when it is empty, so later loads
                                // reuse it; if the fetch still leaves it empty, the fallback text
                                // below is added.
                                if (vmAuthenticationType.lisAuthenticationTypes.Count < 1)
                                {
                                    await vmAuthenticationType.fnAuthenticationTypeGet();
                                }

                                if (vmAuthenticationType.lisAuthenticationTypes.Count > 0)
                                {
                                    for (int i = 0; i < vmAuthenticationType.lisAuthenticationTypes.Count; i++)
                                    {
                                        // An entry with value V and description D becomes a pair
                                        // with Key V and Value D.
                                        KeyValuePair<string, string> kp = new KeyValuePair<string, string>(vmAuthenticationType.lisAuthenticationTypes[i].AuthenticationTypeValue, vmAuthenticationType.lisAuthenticationTypes[i].AuthenticationTypeDescription);
                                        comAuthenticationType.Items.Add(kp);

                                        // Selects the entry matching the account's stored type. If
                                        // none matches, the box stays unselected and a save asks
                                        // for one, as btnSave_Click shows.
                                        if (vmAuthenticationType.lisAuthenticationTypes[i].AuthenticationTypeValue == xMyDeatil.Element("colAuthenticationType").Value)
                                        {
                                            comAuthenticationType.SelectedItem = kp;
                                        }
                                    }
                                }
                                else
                                {
                                    // The fallback is added without being selected, so a save
                                    // still stops at the "select an Authentication Type" check.
                                    comAuthenticationType.Items.Add("No Authentication Type");
                                }
                            }
                            else
                            {
                                vmConsole.fnConsoleMessageAdd("Did not get your details from the server.");
                            }
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xd.Element("Response").Element("Return").Value + "=" + xd.Element("Response").Element("Message").Value);
                            break;

                        default:
                            // Any Return code other than success or Exception is shown to the
                            // user, with the code as the box title.
                            MessageBox.Show(xd.Element("Response").Element("Message").Value, xd.Element("Response").Element("Return").Value);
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSettings, [PageSettings_Page_Loaded()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                xd = null;
            }
        }

        /// <summary>
        /// Opens the license extension page through MainWindow's navigation.
        /// </summary>
        private async void btnExtendLicense_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnNavigate(new PageLicenseExtendPresent());
        }
    }
}
