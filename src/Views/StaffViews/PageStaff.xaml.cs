using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Models;
using Zodiac.ViewModels;
using Zodiac.Views.Dialogs;

namespace Zodiac.Views.StaffViews
{
    /// <summary>
    /// Interaction logic for PageStaff.xaml
    /// </summary>
    public partial class PageStaff : Page
    {
        /// <summary>
        /// This sort state persists across clicks: it records which header shows an arrow and which
        /// direction it last used.
        /// </summary>
        GridViewColumnHeader _lastHeaderClicked = null;
        ListSortDirection _lastDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Counts the staff selections, so only the reply to the latest one fills the rota list.
        /// </summary>
        int iStaffRotaRequest = 0;

        #region Initialisation.
        public PageStaff()
        {
            // InitializeComponent must run first, because lisStaff and the other named controls
            // stay null until the XAML has been loaded.
            InitializeComponent();

            // Bind staff lists to XAML list boxes.
            lisStaff.ItemsSource = vmStaffs.obcStaffs;
            // Each list is bound to its collection before any loading starts, so items show up as
            // the view model adds them.
            lisSelectedStaff.ItemsSource = vmStaffs.obcSelectedStaff;
            lisRotaAssignment.ItemsSource = vmStaffs.obcStaffRota;

            // Choose to load staff.
            if (!vmStaffs.bStaffPageLoaddedBefore)
                vmStaffs.fnStaffsGet();

            // Get Managers for Rota Assignment.
            vmStaffs.fnManagersGet();
        }

        #endregion
        #region Button Events.
        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            // Show go back page.
            await MainWindow.fnGoBack();
        }


        private void griStaff_Selected(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        ///  Added to show selection of group of staff in list when a staff is selected.
        /// </summary>
        private async void lisStaff_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Create form and document.
            MultipartFormDataContent oForm = new MultipartFormDataContent();
            XDocument oDocXML = new XDocument();
            int iRequest = ++iStaffRotaRequest;

            try
            {
                // Get selected staff, before the connection check, so Edit and Extend act on the
                // staff shown as selected even when offline.
                vmStaffs.SelectedStaff = (Staff)lisStaff.SelectedItem;

                // Check for internet connection.
                if (await ZodiacClient.fnCheckConnection())
                {
                    // SelectedItem is null when the selection is cleared. Then no request is sent,
                    // but the status still becomes "Ready.". Nor is one sent when a later
                    // selection was made meanwhile; that one fills the list.
                    if (vmStaffs.SelectedStaff != null && iRequest == iStaffRotaRequest)
                    {
                        // Clear staff rota.
                        await vmStaffs.fnStaffRotaClear();

                        // Add required login details to pass to APi to collect staff.
                        oForm.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                        oForm.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                        // Add required username to get their rota assigmment.
                        oForm.Add(new StringContent(vmStaffs.SelectedStaff.Username), "txtUsernameSelected");


                        // Call API to colelct staff.
                        HttpResponseMessage oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountStaffRotaAssignmentGet", oForm);
                        string xmlResponse = await oResponse.Content.ReadAsStringAsync();

                        // A reply to an earlier selection is dropped, so two staff never mix.
                        if (iRequest != iStaffRotaRequest)
                            return;

                        oDocXML = XDocument.Parse(xmlResponse);

                        // Test response of API request.
                        switch (oDocXML.Element("Response").Element("Return").Value)
                        {
                            case "success":
                                // Read rota assignment.
                                List<XElement> lstRotaAssignments = oDocXML.Element("Response").Element("DocumentElement").Elements("tblRotaAssignments").ToList();
                                // With no tblRotaAssignments rows nothing is added, so the list
                                // stays empty after the clear above.
                                if (lstRotaAssignments.Count > 0)
                                {
                                    foreach (XElement oItem in lstRotaAssignments)
                                    {
                                        StaffRota oRota = new StaffRota();
                                        // Every column element must be present. A missing one
                                        // makes .Value throw, which leaves the rows added so far
                                        // in the list and ends the handler.
                                        oRota.AutoNumberRotaAssignment = oItem.Element("colAutoNumberRotaAssignment").Value;
                                        oRota.AutoNumberRota = oItem.Element("colAutoNumberRota").Value;
                                        oRota.RotaName = oItem.Element("colRotaName").Value;
                                        oRota.RotaDescription = oItem.Element("colRotaDescription").Value;
                                        oRota.ClientID = oItem.Element("colClientID").Value;
                                        oRota.Frequency = oItem.Element("colFrequency").Value;

                                        vmStaffs.obcStaffRota.Add(oRota);
                                    }
                                }
                                lstRotaAssignments = null;
                                break; // End of success.

                            case "Error":
                            case "Exception":
                                // Error and Exception replies go only to the console, and the user
                                // sees no dialog.
                                vmConsole.fnConsoleMessageAdd(oDocXML.Element("Response").Element("Return").Value + " = " + oDocXML.Element("Response").Element("Message").Value);
                                break; // End of error and exception.

                            default:
                                // The Return value is used as the dialog title and Message as its
                                // text.
                                MessageBox.Show(oDocXML.Element("Response").Element("Message").Value, oDocXML.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                break; // End of default.
                        }
                    }
                   
                    // Update status.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                    return;
                }
                ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaff, [lisStaff_SelectionChanged()] --> " + ex.Message);
            }
            finally
            {
                oForm = null;
                oDocXML = null;
            }
        }

        private async void btnRemoveRotaAssignment_Click(object sender, RoutedEventArgs e)
        {
            // Create form and document.
            MultipartFormDataContent oForm = new MultipartFormDataContent();
            XDocument oDocXML = new XDocument();
            string sResponseReturned = string.Empty;

            try
            {
                // Check for internet connection.
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Check item is selected in Rota Assignment.
                    if (vmStaffs.SelectedStaff == null || vmStaffs.obcStaffRota.Count < 1 || vmStaffs.SelectedStaffRota == null)
                    {
                        MessageBox.Show("Please select the item on Rota Assignment first", "Rota Assignment Not Selected");
                        // Jumping to EndOf skips the request but still writes "Ready." to the
                        // status.
                        goto EndOf;
                    }

                    // Ask user to confirm remove assignment.
                    switch (MessageBox.Show("Are you sure you want to remove assignment?", "Remove Assignment", MessageBoxButton.YesNo))
                    {
                        case MessageBoxResult.Yes:
                            break;

                        default:
                            goto EndOf;
                    }

                    // Add required login details to pass to APi.
                    oForm.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    oForm.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                    oForm.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                    // Add required username to get their rota assigmment.
                    oForm.Add(new StringContent(vmStaffs.SelectedStaff.Username), "txtUsernameSelected");

                    // Add rota identity to remove.
                    oForm.Add(new StringContent(vmStaffs.SelectedStaffRota.AutoNumberRota), "txtAutoNumberRota");

                    // Add rota assignment identy to remove.
                    oForm.Add(new StringContent(vmStaffs.SelectedStaffRota.AutoNumberRotaAssignment), "txtAutoNumberRotaAssignment");

                    // Call API to remove rota assignment.
                    HttpResponseMessage oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountRotaAssignmentRemove", oForm);
                    string xmlResponse = await oResponse.Content.ReadAsStringAsync();
                    oDocXML = XDocument.Parse(xmlResponse);

                    // Get response value.
                    sResponseReturned = oDocXML.Element("Response").Element("Return").Value;

                    // Test response of API request.
                    switch (sResponseReturned)
                    {
                        case "success":
                            // Remove assigmment from other screen as well.
                            foreach (RotaAssignment oRotaAssignment in vmRotaAssignment.obcRotaAssignment)
                            {
                                if (oRotaAssignment.AutoNumberRotaAssignment == vmStaffs.SelectedStaffRota.AutoNumberRotaAssignment)
                                {
                                    vmRotaAssignment.obcRotaAssignment.Remove(oRotaAssignment);
                                    break;
                                }
                            }

                            // Remove rota from view.
                            vmStaffs.obcStaffRota.Remove(vmStaffs.SelectedStaffRota);
                            break; // End of success.

                        case "Error":
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(oDocXML.Element("Response").Element("Return").Value + "=" + oDocXML.Element("Response").Element("Message").Value);
                            break; // End of error and exception.

                        default:
                            MessageBox.Show(oDocXML.Element("Response").Element("Message").Value, oDocXML.Element("Response").Element("Return").Value);
                            break; //End of default.
                    }
                   
                EndOf:
                    // Update status.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                    return;
                }
                // This is reached only when the connection check fails, because the success path
                // returns at EndOf.
                ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
            }
            catch (Exception Ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaff, [btnRemoveRotaAssignment_Click()] --> " + Ex.Message);
            }
            finally
            {
                oForm = null;
                oDocXML = null;
                // This runs on every exit, including cancel and no connection, so a further
                // removal always needs a new selection in the rota list.
                vmStaffs.SelectedStaffRota = null;
            }
        }

        private void btnAddStaff_Click(object sender, RoutedEventArgs e)
        {
            // Add a new staff.
            MainWindow.fnShowDialog(new WinStaffAddNew());
        }

        private async void btnExtend_Click(object sender, RoutedEventArgs e)
        {
            // Place to store extra values.
            NameValueCollection nvcParam = new NameValueCollection();

            try
            {
                // Check that a staff is selected to extend.
                if (vmStaffs.SelectedStaff == null)
                {
                    MessageBox.Show("Please select Staff first.", "Staff Not Selected");
                    return;
                }

                // Add login details.
                nvcParam.Add("txtEmailAddress", vmClientLogin.EmailAddress);
                nvcParam.Add("txtPassword", vmClientLogin.Password);

                // Add staff to extend.
                nvcParam.Add("txtUsername", vmStaffs.SelectedStaff.Username);
                // The extension length is fixed at one year.
                nvcParam.Add("txtYears", "1");

                // Add staff extend to basket process.
                await vmStaffs.fnStaffAddToBasket(nvcParam);
            }
            catch (Exception Ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaff, [btnExtend_Click()] --> " + Ex.Message);
            }
        }
        private void listStaff_Column_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader _CurrentHeader = e.OriginalSource as GridViewColumnHeader;

            // The Padding header is the filler area to the right of the last column. It has no
            // Column, so clicks on it are ignored.
            if (_CurrentHeader != null && _CurrentHeader.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection _Direction;
                // A different column always starts ascending, and the same column flips between
                // ascending and descending.
                if (_CurrentHeader != _lastHeaderClicked)
                {
                    _Direction = ListSortDirection.Ascending;
                }
                else
                {
                    switch (_lastDirection)
                    {
                        case ListSortDirection.Ascending:
                            _Direction = ListSortDirection.Descending;
                            break;
                        default:
                            _Direction = ListSortDirection.Ascending;
                            break;
                    }
                }

                // The sort key is the column's binding path, so the Username column sorts by
                // "Username". The header text is used only when the column has no
                // DisplayMemberBinding.
                string header = (_CurrentHeader.Column.DisplayMemberBinding as Binding)?.Path.Path
                                ?? _CurrentHeader.Column.Header as string;
                Sort(header, _Direction);

                if (_Direction == ListSortDirection.Ascending)
                {
                    _CurrentHeader.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else
                {
                    _CurrentHeader.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }

                // Remove arrow from previously sorted header  
                if (_lastHeaderClicked != null && _lastHeaderClicked != _CurrentHeader)
                {
                    _lastHeaderClicked.Column.HeaderTemplate = null;
                }


                // This is stored after sorting so that the next click on the same header toggles
                // from the direction now shown.
                _lastHeaderClicked = _CurrentHeader;
                _lastDirection = _Direction;
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            // The default view is shared by every control bound to obcStaffs, so this sort applies
            // to all of them.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(lisStaff.ItemsSource);

            // Clearing first keeps a single sort key. Without it, each click would add a secondary
            // key behind the earlier ones.
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }
        #endregion

        private void lisRotaAssignment_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Register selected staff rota.
                vmStaffs.SelectedStaffRota = (StaffRota)lisRotaAssignment.SelectedItem;
            }
            catch (Exception Ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaff, [lisRotaAssignment_SelectionChanged()] --> " + Ex.Message);
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Chcek if valid staff selected.
                if (vmStaffs.SelectedStaff == null)
                {
                    MessageBox.Show("Please select a Staff account first.", "Staff Not Selected");
                    return;
                }
               
                // Open edit staff window.
                MainWindow.fnShowDialog(new WinStaffEdit());
            }
            catch (Exception Ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaff, [btnEdit_Click()] --> " + Ex.Message);
            }
        }

        private async void conmenRemoveRotaAssignment_Click(object sender, RoutedEventArgs e)
        {
            // Create form and document.
            MultipartFormDataContent oForm = new MultipartFormDataContent();
            XDocument oDocXML = new XDocument();
            string sResponseReturned = string.Empty;

            try
            {
                // Check for internet connection.
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Check item is selected in Rota Assignment.
                    if (vmStaffs.SelectedStaffRota == null)
                    {
                        MessageBox.Show("Please select Assigned Rota first", "Rota Not Selected");
                        goto EndOf;
                    }

                    // Ask user to confirm remove assignment.
                    switch (MessageBox.Show("Are you sure you want to remove assignment?", "Remove Assignment", MessageBoxButton.YesNo))
                    {
                        case MessageBoxResult.Yes:
                            break;

                        default:
                            goto EndOf;
                    }

                    // Add required login details to pass to APi.
                    oForm.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    oForm.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                    oForm.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                    // Add rota identity to remove.
                    oForm.Add(new StringContent(vmStaffs.SelectedStaffRota.AutoNumberRota), "txtAutoNumberRota");

                    // Add rota assignment identy to remove.
                    oForm.Add(new StringContent(vmStaffs.SelectedStaffRota.AutoNumberRotaAssignment), "txtAutoNumberRotaAssignment");

                    // Call API to remove rota assignment.
                    HttpResponseMessage oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountRotaAssignmentRemove", oForm);
                    string xmlResponse = await oResponse.Content.ReadAsStringAsync();
                    oDocXML = XDocument.Parse(xmlResponse);

                    // Get response value.
                    sResponseReturned = oDocXML.Element("Response").Element("Return").Value;

                    // Test response of API request.
                    switch (sResponseReturned)
                    {
                        case "success":
                            // Remove assigmment from other screen as well.
                            foreach (RotaAssignment oRotaAssignment in vmRotaAssignment.obcRotaAssignment)
                            {
                                if (oRotaAssignment.AutoNumberRotaAssignment == vmStaffs.SelectedStaffRota.AutoNumberRotaAssignment)
                                {
                                    vmRotaAssignment.obcRotaAssignment.Remove(oRotaAssignment);
                                    break;
                                }
                            }

                            // Remove rota from view.
                            vmStaffs.obcStaffRota.Remove(vmStaffs.SelectedStaffRota);
                            break; // End of success.

                        // Unlike the Remove button, "Error" is not grouped here, so an Error reply
                        // reaches the default case and is shown in a message box. No staff
                        // username is sent from this menu.
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(oDocXML.Element("Response").Element("Return").Value + "=" + oDocXML.Element("Response").Element("Message").Value);
                            break; // End of exception.

                        default:
                            MessageBox.Show(oDocXML.Element("Response").Element("Message").Value, oDocXML.Element("Response").Element("Return").Value);
                            break; //End of default.
                    }

                EndOf:
                    // Update status.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                    return;
                }
                ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
            }
            catch (Exception Ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaff, [conmenRemoveRotaAssignment_Click()] --> " + Ex.Message);
            }
            finally
            {
                oForm = null;
                oDocXML = null;
            }
        }
    }
}
