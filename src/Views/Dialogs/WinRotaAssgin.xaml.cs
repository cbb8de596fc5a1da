using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Models;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WinRotaAssgin.xaml
    /// </summary>
    public partial class WinRotaAssgin : Window
    {
        //**********************************************************************
        //* WinRotaAssgin Class Constructor
        //**********************************************************************
        public WinRotaAssgin()
        {
            // InitializeComponent failures are logged rather than thrown, so the window is still
            // created, possibly without its controls.
            try
            {
                //Instantiate WinRotaAssgin - initialize the control
                InitializeComponent();
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotaAssgin, [WinRotaAssgin()] --> " + oEx.Message);
            }
        }

        //**********************************************************************
        //* btnAssign_Click
        //**********************************************************************
        private async void btnAssign_Click(object sender, RoutedEventArgs e)
        {
            // Posts the assignment as multipart form data; on success, the returned row is added
            // to the shared assignment list and the window closes.
            MultipartFormDataContent multipartFormData = new MultipartFormDataContent();
            XDocument oResponseDocument = new XDocument();

            string sResult = string.Empty;

            string sValidationText = string.Empty;
            try
            {
                //Validate if Staff and Rota are Selected
                if (comStaff.SelectedIndex < 0 || vmRotas.SelectedRota == null)
                {
                    // The request needs both the chosen staff member and the selected rota's
                    // number.
                    MessageBox.Show("Please make sure you have selected a Rota and a member of staff to assign rota to.", "Selection Error");
                    return;
                }
                if (comStaff.SelectedIndex < 0)
                {
                    sValidationText += "Please select Staff from the drop down list." + "\r\n\r\n";
                    comStaff.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    comStaff.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                if (sValidationText == string.Empty)
                {
                    //First determine if we are dealing with an Admin Account or Employee Account
                    //If Admin Account, then use the Clients/RotaAssignmentAdd and if Employee, then use the Staff/StaffAccountRotaAssignmentAdd
                    if (vmClientLogin.EmailAddress.Contains("@"))
                    {
                        //Add the information to the Multipart Content that needs to be uploaded
                        multipartFormData.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        // On the client route the login email goes in txtEmailAddress and the
                        // chosen staff member in txtUsername.
                        multipartFormData.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        multipartFormData.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        // SelectedValue is the staff member's Username, the Key set in
                        // fnLoadStaff.
                        multipartFormData.Add(new StringContent(comStaff.SelectedValue.ToString()), "txtUsername");
                        multipartFormData.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");

                        //Send a Post request to the url asynchronously
                        HttpResponseMessage oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotaAssignmentAdd", multipartFormData);

                        //Read the Response Data that was returned from Server
                        sResult = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        //Add the information to the Multipart Content that needs to be uploaded
                        multipartFormData.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        // On the staff route the field names differ: the login name goes in
                        // txtUsername and the chosen staff member in txtUsernameSelected.
                        multipartFormData.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                        multipartFormData.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                        multipartFormData.Add(new StringContent(comStaff.SelectedValue.ToString()), "txtUsernameSelected");
                        multipartFormData.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");

                        //Send a Post request to the url asynchronously
                        HttpResponseMessage oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountRotaAssignmentAdd", multipartFormData);

                        //Read the Response Data that was returned from Server
                        sResult = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }

                    //Use Linq to XML to convert XML String into XML Collection for individual Field Look-up
                    oResponseDocument = XDocument.Parse(sResult);

                    //Determine if we were able to Add the Rota Assignment
                    switch (oResponseDocument.Element("Response").Element("Return").Value)
                    {
                        // Reached only if the body parsed as XML with Response and Return present;
                        // otherwise the catch logs the error and the window stays open. Only the
                        // exact, case-sensitive text "success" matches, and a missing
                        // DocumentElement throws below.
                        case "success":
                            //Read the Data Table Element - returns empty set if expected information is not found
                            List<XElement> oDataSet = oResponseDocument.Element("Response").Element("DocumentElement").Elements("tblRotas").ToList();

                            //Check if we received the Rota Assignment Back
                            if (oDataSet.Count == 1)
                            {
                                //Read the Response in XML Element from the Element Collection - there should be only one entry
                                XElement oDataField = oDataSet[0];

                                //Create the Rota Assignment Object
                                RotaAssignment oAssignment = new RotaAssignment();

                                //Populate the Rota Assignment
                                oAssignment.AutoNumberRotaAssignment = oDataField.Element("colAutoNumberRotaAssignment").Value;
                                // Every col element must be present, or this throws and nothing is
                                // added. A row count other than one adds nothing, but the window
                                // still closes.
                                oAssignment.AutoNumberRota = oDataField.Element("colAutoNumberRota").Value;
                                oAssignment.Username = oDataField.Element("colUsername").Value;
                                oAssignment.FirstName = oDataField.Element("colFirstName").Value;
                                oAssignment.LastName = oDataField.Element("colLastName").Value;

                                //Add the Rota Assignment to the ObservableCollection
                                vmRotaAssignment.obcRotaAssignment.Add(oAssignment);
                            }

                            //Close Current Assign Rota Window
                            Close();

                            break;

                        // Both "Exception" and any other status log Return and Message, so Message
                        // must be present; the window stays open for another try.
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(oResponseDocument.Element("Response").Element("Return").Value + "=" + oResponseDocument.Element("Response").Element("Message").Value);
                            break;

                        default:
                            vmConsole.fnConsoleMessageAdd(oResponseDocument.Element("Response").Element("Return").Value + "=" + oResponseDocument.Element("Response").Element("Message").Value);
                            break;
                    }

                    //Signal we are ready
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    MessageBox.Show(sValidationText, "Entry Error");
                }
            }
            catch (Exception oEx)
            {
                // Any failed request, unparsable reply or missing element ends here, and the
                // status is then not reset to "Ready.".
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotaAssgin, [btnAssign_Click()] --> " + oEx.Message);
            }
            finally
            {
                multipartFormData = null;
                oResponseDocument = null;

                sResult = null;

                sValidationText = null;
            }
        }

        //**********************************************************************
        //* WinRotaAssgin_Loaded
        //**********************************************************************
        private async void WinRotaAssgin_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selected rota this throws; the catch logs it, and the staff list is
                // never loaded.
                lblRotaName.Content = vmRotas.SelectedRota.RotaName;
                lblRotaDescription.Text = vmRotas.SelectedRota.RotaDescription;

                //Load the Staffs
                await fnLoadStaff();
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotaAssgin, [WinRotaAssgin_Loaded()] --> " + oEx.Message);
            }
        }

        //**********************************************************************
        //* fnLoadStaff - Task
        //**********************************************************************
        internal async Task fnLoadStaff()
        {
            try
            {
                //Staff Combo Box
                comStaff.SelectedValuePath = "Key";
                // With SelectedValuePath on Key, btnAssign_Click reads the Username while the list
                // shows the full name.
                comStaff.DisplayMemberPath = "Value";

                //In case the Staff are not loaded yet
                if (vmStaffs.obcStaffs.Count < 1)
                {
                    // Staff are fetched only when the shared collection is empty, so an earlier
                    // load is reused.
                    await vmStaffs.fnStaffsGet();
                }

                //Bind the loaded Staff to Combo Box
                if (vmStaffs.obcStaffs.Count > 0)
                {
                    foreach (Staff oStaff in vmStaffs.obcStaffs)
                    {
                        //Add Field Staff only to the Available Drop Down List
                        if (oStaff.Role == "Field")
                        {
                            // The Role test is case-sensitive, so only an exact "Field" is listed.
                            // With no field staff the combo box stays empty and assigning stops at
                            // the selection check.
                            KeyValuePair<string, string> oComboItem = new KeyValuePair<string, string>(oStaff.Username, oStaff.FirstName + " " + oStaff.LastName);
                            comStaff.Items.Add(oComboItem);
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotaAssgin, [fnLoadStaff()] --> " + oEx.Message);
            }
        }
    }
}
