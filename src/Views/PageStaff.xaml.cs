/*
 * Code-behind for a WPF page that lists staff, shows the rota assignments of the selected staff,
 * and lets the user remove an assignment, extend a staff account, open the add and edit dialogs,
 * and sort the staff list by column. The page binds its three lists to collections held by
 * vmStaffs. Picking a staff member sets vmStaffs.SelectedStaff and fills obcStaffRota from the
 * server. Picking a rota row sets vmStaffs.SelectedStaffRota, which the two remove handlers read
 * and then clear. Every server call posts the login email and password and parses an XML reply
 * whose Response element carries a Return status and, on failure, a Message.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml.Linq;
using Zodiac.Models;
using Zodiac.Code;
using Zodiac.ViewModels;
using Zodiac.Views.Dialogs;
using System.IO;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageStaff.xaml
    /// </summary>
    public partial class PageStaff : Page
    {
        /// <summary>
        /// Remember which header was clicked last and in which direction, so a second click on the
        /// same header reverses the sort and a click on another header can take the arrow off the
        /// old one.
        /// </summary>
        GridViewColumnHeader _lastHeaderClicked = null;
        ListSortDirection _lastDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Counts the staff selections, so only the reply to the latest one fills the rota list.
        /// </summary>
        int iStaffRotaRequest = 0;

        public PageStaff()
        {
            // The lists are bound to the view model collections, so rows added to or removed from
            // them show up without further code here.
            InitializeComponent();
            lisStaff.ItemsSource = vmStaffs.obcStaffs;
            lisSelectedStaff.ItemsSource = vmStaffs.obcSelectedStaff;
            lisRotaAssignment.ItemsSource = vmStaffs.obcStaffRota;

            // Staff are fetched only the first time the page is built. Later visits reuse the rows
            // already held in vmStaffs.obcStaffs, while managers are fetched on every
            // construction.
            if (vmStaffs.bStaffPageLoaddedBefore == false)
            {
                vmStaffs.fnStaffsGet();
            }

            vmStaffs.fnManagersGet();

        }

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            // Navigation back is left to MainWindow.
            await MainWindow.fnGoBack();
        }

        private void griStaff_Selected(object sender, RoutedEventArgs e)
        {
            
        }

        private async void lisStaff_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MultipartFormDataContent oForm = new MultipartFormDataContent();
            XDocument xXmlDoc = new XDocument();
            // Take a ticket for this selection before any await. For example, picking staff A
            // gives ticket 1 and picking B before A's reply arrives gives ticket 2; A's call then
            // fails the checks below and leaves the list to B.
            int iRequest = ++iStaffRotaRequest;

            try
            {
                // Set before the connection check, so Edit and Extend act on the staff shown as
                // selected even when offline.
                vmStaffs.SelectedStaff = (Staff)lisStaff.SelectedItem;

                // The rota list is only refreshed when the connection check passes; otherwise only
                // the status line changes and the rows from the previous staff stay.
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    // Skipped when a later selection was made meanwhile; that one fills the list.
                    if (vmStaffs.SelectedStaff != null && iRequest == iStaffRotaRequest)
                    {
                        // The old rows are cleared before the request is sent, so a failed or
                        // empty reply leaves the list empty rather than showing the previous
                        // staff's rotas.
                        await vmStaffs.fnStaffRotaClear();
                        oForm.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        oForm.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        oForm.Add(new StringContent(vmStaffs.SelectedStaff.Username), "txtUsername");

                        // The staff is identified to the server only by Username, alongside the
                        // login credentials.
                        string sResponse = await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/StaffRotaAssignmentGet", oForm)).Content.ReadAsStringAsync();

                        // A reply to an earlier selection is dropped, so two staff never mix.
                        if (iRequest != iStaffRotaRequest)
                            return;

                        // A reply that is not XML, or that lacks Response or Return, throws here
                        // and ends in the catch below, which only logs to the console.
                        xXmlDoc = XDocument.Parse(sResponse);
                        switch (xXmlDoc.Element("Response").Element("Return").Value)
                        {
                            case "success":
                                // On success the rows sit under Response/DocumentElement as
                                // tblRotaAssignments elements. Zero rows is a valid answer and
                                // leaves the list empty.
                                List<XElement> listRotaAssignments = xXmlDoc.Element("Response").Element("DocumentElement").Elements("tblRotaAssignments").ToList();
                                if (listRotaAssignments.Count > 0)
                                {
                                    foreach(XElement xRotaAssignment in listRotaAssignments)
                                    {
                                        // Each row must carry all six col elements read below; a
                                        // missing one throws, and rows already added before it
                                        // stay in the list.
                                        StaffRota oRotaAssignment = new StaffRota();
                                        oRotaAssignment.AutoNumberRotaAssignment = xRotaAssignment.Element("colAutoNumberRotaAssignment").Value;
                                        oRotaAssignment.AutoNumberRota = xRotaAssignment.Element("colAutoNumberRota").Value;
                                        oRotaAssignment.RotaName = xRotaAssignment.Element("colRotaName").Value;
                                        oRotaAssignment.RotaDescription = xRotaAssignment.Element("colRotaDescription").Value;
                                        oRotaAssignment.ClientID = xRotaAssignment.Element("colClientID").Value;
                                        oRotaAssignment.Frequency = xRotaAssignment.Element("colFrequency").Value;
                                        vmStaffs.obcStaffRota.Add(oRotaAssignment);
                                    }
                                    
                                }
                                break;
                            // Server-side errors go to the console only, as "Return = Message",
                            // with no dialog.
                            case "Error": case "Exception":
                                vmConsole.fnConsoleMessageAdd(xXmlDoc.Element("Response").Element("Return").Value + " = " + xXmlDoc.Element("Response").Element("Message").Value);
                                break;
                            default:
                                // Any other status is shown to the user in a warning box, with
                                // Message as the text and Return as the title.
                                MessageBox.Show(xXmlDoc.Element("Response").Element("Message").Value, xXmlDoc.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Warning);
                                break;
                        }

                        
                    }

                    // Written after a successful pass, after a skipped one and after a server
                    // error, so "Ready." does not mean rotas were loaded.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaff, [lisStaff_SelectionChanged()] -- > " + ex.Message);
            }
            finally
            {
                // The locals are dropped on every path, including the early return for a stale
                // reply.
                oForm = null;
                xXmlDoc = null;
            }
        }


        private async void btnRemoveRotaAssignment_Click(object sender, RoutedEventArgs e)
        {
            // The remove flow checks the connection first, then needs a selected staff, a
            // non-empty rota list and a selected rota row before asking for confirmation.
            MultipartFormDataContent oForm = new MultipartFormDataContent();
            XDocument xXmlDoc = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    if (vmStaffs.SelectedStaff == null || vmStaffs.obcStaffRota.Count < 1 || vmStaffs.SelectedStaffRota == null)
                    {
                        MessageBox.Show("Please select the item on Rota Assignment first", "Rota Assignment Not Selected");
                    }
                    else
                    {
                        switch (MessageBox.Show("Are you sure you want to remove assignment?", "Remove Assignment", MessageBoxButton.YesNo))
                        {
                            case MessageBoxResult.Yes:
                                // Unlike the rota fetch, removal also sends the client ID and both
                                // the rota number and the assignment number of the selected row.
                                oForm.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                                oForm.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                                oForm.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                                oForm.Add(new StringContent(vmStaffs.SelectedStaffRota.AutoNumberRota), "txtAutoNumberRota");
                                oForm.Add(new StringContent(vmStaffs.SelectedStaffRota.AutoNumberRotaAssignment), "txtAutoNumberRotaAssignment");

                                xXmlDoc = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotaAssignmentRemove", oForm)).Content.ReadAsStringAsync());
                                switch (xXmlDoc.Element("Response").Element("Return").Value)
                                {
                                    case "success":
                                        // The matching assignment is also removed from the
                                        // page-independent vmRotaAssignment list, so other views
                                        // of rota assignments stay in line with this one. Only the
                                        // first match by AutoNumberRotaAssignment is removed.
                                        foreach(RotaAssignment oRotaAssignment in vmRotaAssignment.obcRotaAssignment)
                                        {
                                            if (oRotaAssignment.AutoNumberRotaAssignment == vmStaffs.SelectedStaffRota.AutoNumberRotaAssignment)
                                            {
                                                vmRotaAssignment.obcRotaAssignment.Remove(oRotaAssignment);
                                                // Leaving the loop right after Remove is needed:
                                                // continuing to enumerate an ObservableCollection
                                                // after changing it throws
                                                // InvalidOperationException.
                                                break;
                                            }
                                        }

                                        // This removal comes after the loop above, which reads
                                        // SelectedStaffRota. Taking the selected row out of the
                                        // bound list can make lisRotaAssignment raise
                                        // SelectionChanged, which would set SelectedStaffRota to
                                        // null.
                                        vmStaffs.obcStaffRota.Remove(vmStaffs.SelectedStaffRota);

                                        break;
                                    case "Error": case "Exception":
                                        vmConsole.fnConsoleMessageAdd(xXmlDoc.Element("Response").Element("Return").Value + "=" + xXmlDoc.Element("Response").Element("Message").Value);
                                        break;
                                    default:
                                        MessageBox.Show(xXmlDoc.Element("Response").Element("Message").Value, xXmlDoc.Element("Response").Element("Return").Value);
                                        break;
                                }

                                break;
                            case MessageBoxResult.No:
                                break;
                            case MessageBoxResult.Cancel:
                                break;
                        }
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaff, [btnRemoveRotaAssignment_Click()] --> " + ex.Message);
            }
            finally
            {
                oForm = null;
                xXmlDoc = null;

                // The selected rota is cleared on every path, so after a declined prompt, a server
                // error or an exception the user must pick a row again before removing.
                vmStaffs.SelectedStaffRota = null;
            }

        }

        private void btnAddStaff_Click(object sender, RoutedEventArgs e)
        {
            // The new staff dialog is shown through MainWindow; nothing on this page refreshes the
            // staff list afterwards.
            MainWindow.fnShowDialog(new WinStaffAddNew());
        }

        private async void btnExtend_Click(object sender, RoutedEventArgs e)
        {
            // Extending does not check the connection and does not parse a reply; the collected
            // form values are handed to vmStaffs.fnStaffAddToBasket, which makes the call.
            NameValueCollection oFormValues = new NameValueCollection();
            try
            {
                if (vmStaffs.SelectedStaff == null)
                {
                    MessageBox.Show("Please select Staff first.", "Staff Not Selected");
                    return;
                }

                oFormValues.Add("txtEmailAddress", vmClientLogin.EmailAddress);
                oFormValues.Add("txtPassword", vmClientLogin.Password);
                oFormValues.Add("txtUsername", vmStaffs.SelectedStaff.Username);

                // The term sent is fixed at one year per click.
                oFormValues.Add("txtYears", "1");

                await vmStaffs.fnStaffAddToBasket(oFormValues);
            }
            catch (Exception)
            {

            }
        }

        private void listStaff_Column_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used because the Click event bubbles up from whichever header was
            // pressed. The Padding header is the filler column to the right of the last real
            // column and is ignored.
            GridViewColumnHeader columnHeader = e.OriginalSource as GridViewColumnHeader;

            if (columnHeader != null && columnHeader.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                // A different header always starts ascending; the same header flips direction. For
                // example, Name gives Ascending, Name again gives Descending, then Email gives
                // Ascending and the Name arrow is removed.
                if (columnHeader != _lastHeaderClicked)
                {
                    direction = ListSortDirection.Ascending;
                }
                else
                {
                    if (_lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                }

                // The sort key is the path of the column's DisplayMemberBinding. A column without
                // one falls back to its header text, which only works when the header is a string
                // matching a property name.
                string sortBy = (columnHeader.Column.DisplayMemberBinding as Binding)?.Path.Path ?? columnHeader.Column.Header as string;

                Sort(sortBy, direction);

                if (direction == ListSortDirection.Ascending)
                {
                    // The arrow templates are looked up in the page resources; if a key is
                    // missing, the header simply shows no arrow.
                    columnHeader.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else
                {
                    columnHeader.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }

                // Remove arrow from previously sorted header

                if (_lastHeaderClicked != null && _lastHeaderClicked != columnHeader)
                {
                    _lastHeaderClicked.Column.HeaderTemplate = null;
                }

                // Saved only after a valid header click, so clicks on the padding area do not
                // reset the toggle.
                _lastHeaderClicked = columnHeader;
                _lastDirection = direction;
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            // The default view is shared by every control bound to the same collection, so this
            // sort applies wherever vmStaffs.obcStaffs is shown through its default view.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(lisStaff.ItemsSource);

            // Clearing first keeps a single sort key; without it each click would add another key
            // behind the previous ones.
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        private void lisRotaAssignment_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Becomes null when the selection is cleared, which the remove handlers treat as
            // nothing selected.
            vmStaffs.SelectedStaffRota = (StaffRota)lisRotaAssignment.SelectedItem;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The edit dialog is only opened when a staff is selected; the dialog itself is
                // given no arguments here.
                if (vmStaffs.SelectedStaff == null)
                {
                    MessageBox.Show("Please select a Staff account first.", "Staff Not Selected");
                }
                else
                {
                    MainWindow.fnShowDialog(new WinStaffEdit());
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// The context menu version of removal repeats the button handler step for step and differs
        /// only in the tag written to the console; keep the two in step when changing either.
        /// </summary>
        private async void conmenRemoveRotaAssignment_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent oForm = new MultipartFormDataContent();
            XDocument xXmlDoc = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    if (vmStaffs.SelectedStaff == null || vmStaffs.obcStaffRota.Count < 1 || vmStaffs.SelectedStaffRota == null)
                    {
                        MessageBox.Show("Please select the item on Rota Assignment first", "Rota Assignment Not Selected");
                    }
                    else
                    {
                        switch (MessageBox.Show("Are you sure you want to remove assignment?", "Remove Assignment", MessageBoxButton.YesNo))
                        {
                            case MessageBoxResult.Yes:
                                oForm.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                                oForm.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                                oForm.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                                oForm.Add(new StringContent(vmStaffs.SelectedStaffRota.AutoNumberRota), "txtAutoNumberRota");
                                oForm.Add(new StringContent(vmStaffs.SelectedStaffRota.AutoNumberRotaAssignment), "txtAutoNumberRotaAssignment");

                                // The same endpoint and form fields as the button handler are
                                // used, so the server sees no difference between the two entry
                                // points.
                                xXmlDoc = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotaAssignmentRemove", oForm)).Content.ReadAsStringAsync());
                                switch (xXmlDoc.Element("Response").Element("Return").Value)
                                {
                                    case "success":
                                        foreach (RotaAssignment oRotaAssignment in vmRotaAssignment.obcRotaAssignment)
                                        {
                                            if (oRotaAssignment.AutoNumberRotaAssignment == vmStaffs.SelectedStaffRota.AutoNumberRotaAssignment)
                                            {
                                                // As in the button handler, the loop must stop right
                                                // after Remove because the collection is being
                                                // enumerated.
                                                vmRotaAssignment.obcRotaAssignment.Remove(oRotaAssignment);
                                                break;
                                            }
                                        }

                                        // This removal again comes after the match loop, because
                                        // removing the selected row can reset SelectedStaffRota
                                        // through the list's SelectionChanged handler.
                                        vmStaffs.obcStaffRota.Remove(vmStaffs.SelectedStaffRota);

                                        break;
                                    case "Error":
                                    case "Exception":
                                        vmConsole.fnConsoleMessageAdd(xXmlDoc.Element("Response").Element("Return").Value + "=" + xXmlDoc.Element("Response").Element("Message").Value);
                                        break;
                                    default:
                                        MessageBox.Show(xXmlDoc.Element("Response").Element("Message").Value, xXmlDoc.Element("Response").Element("Return").Value);
                                        break;
                                }

                                break;
                            case MessageBoxResult.No:
                                break;
                            case MessageBoxResult.Cancel:
                                break;
                        }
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageStaff, [conmenRemoveRotaAssignment_Click()] --> " + ex.Message);
            }
            finally
            {
                oForm = null;
                xXmlDoc = null;

                // The selection is cleared on every outcome, matching the button handler.
                vmStaffs.SelectedStaffRota = null;
            }
        }

        
    }
}
