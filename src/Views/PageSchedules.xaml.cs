/*
 * Code-behind for a WPF page that shows four linked lists: rotas, the schedules of the selected
 * rota, the details of the selected schedule, and the staff assignments of the selected rota. Each
 * list is bound to a shared view-model collection, and the selection handlers copy the picked item
 * into the view model so that dialogs and delete commands can read it. Picking a rota or a
 * schedule posts the login fields and the item's number to the server and rebuilds the child lists
 * from the XML reply; delete commands post a removal and, on success, prune the local collections,
 * children included. Each reply is routed on its Response/Return text. Clicking a column header on
 * the detail list or the assignment list sorts that list and toggles the sort direction on
 * repeated clicks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zodiac.Code;
using Zodiac.Models;
using Zodiac.ViewModels;
using Zodiac.Views.Dialogs;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageSchedules.xaml
    /// </summary>
    public partial class PageSchedules : Page
    {
        /// <summary>
        /// Counts the schedule selections, so only the reply to the latest one fills the detail
        /// list.
        /// </summary>
        int iScheduleDetailsRequest = 0;

        public PageSchedules()
        {
            InitializeComponent();
            // Binding to the view-model collections means any code that adds to or removes from
            // them updates these lists directly; the handlers below only change the collections
            // and never touch the list items themselves.
            lisRotas.ItemsSource = vmRotas.obcRotas;
            lisSchedules.ItemsSource = vmSchedules.obcSchedules;
            lisScheduleDetails.ItemsSource = vmSchedules.obcScheduleDeatails;
            lisRotaAssignments.ItemsSource = vmRotaAssignment.obcRotaAssignment;
        }

        #region Form Events

        private async void PageSchedules_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The fetch runs only while the rota collection is empty, so loading the page
                // again after navigating back keeps the rotas already in memory and does not fetch
                // them again. Any failure is logged to the console rather than shown.
                if (vmRotas.obcRotas.Count < 1)
                    await vmRotas.fnRotasGet();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedules [PageSchedules_Loaded()] --> {ex.Message}");
            }
        }

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Navigation errors are caught here so an async void handler never lets an
                // exception escape to the dispatcher.
                await MainWindow.fnGoBack();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Excception in Zodiac Client, PageSchedules, [btnGoBack_Click()] --> {ex.Message}");
            }
        }

        private void btnScheduleAdd_Click(object sender, RoutedEventArgs e)
        {
            // The add dialog opens only when a rota is selected; otherwise a message box explains
            // why nothing happened.
            if (vmRotas.SelectedRota == null)
            {
                MessageBox.Show("Please select a Rota first.", "Rota Not Selected");
                return;
            }
            MainWindow.fnShowDialog(new WinScheduleAdd());
        }

        private void conmenScheduleEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the edit dialog with no selection check of its own; an exception raised
                // while constructing or showing the dialog is logged to the console.
                MainWindow.fnShowDialog(new WinScheduleEdit());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Excception in Zodiac Client, PageSchedules, [conmenScheduleEdit_Click()] --> {ex.Message}");
            }
        }

        private async void lisSchedules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The form and the XML document are created at the start so the finally block can drop
            // both whichever path the method takes.
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xResponse = new XDocument();
            // Pre-increment: the first selection gets 1. Example: selecting schedule A takes 1 and
            // B takes 2 before A's reply arrives, so A's checks compare 1 with 2 and skip, leaving
            // only B to fill the list.
            int iRequest = ++iScheduleDetailsRequest;

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // The selection is copied only after the connection check passes; when the
                    // check fails, SelectedSchedule keeps its earlier value. A deselection casts
                    // null and leaves SelectedSchedule null, so no request is sent.
                    vmSchedules.SelectedSchedule = (Schedule)lisSchedules.SelectedItem;

                    // Skipped when a later selection was made meanwhile; that one fills the list.
                    if (vmSchedules.SelectedSchedule != null && iRequest == iScheduleDetailsRequest)
                    {
                        // Cleared only after the staleness check and before the POST, so the list
                        // is empty while the request is outstanding and never shows details from
                        // two schedules.
                        vmSchedules.obcScheduleDeatails.Clear();

                        form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        form.Add(new StringContent(vmSchedules.SelectedSchedule.AutoNumberSchedule), "txtAutoNumberSchedule");
                        // The first await yields the HTTP response and the second reads its body
                        // as text. The status code is not inspected, so a non-XML body makes Parse
                        // throw, and the catch block logs it.
                        string sResponse = await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ScheduleDetailsGet", form)).Content.ReadAsStringAsync();

                        // A reply to an earlier selection is dropped, so two schedules never mix.
                        if (iRequest != iScheduleDetailsRequest)
                            return;

                        xResponse = XDocument.Parse(sResponse);

                        // The reply is expected as Response/Return plus either Response/Message or
                        // Response/DocumentElement. A missing element makes Element return null
                        // and the following .Value throw, which the catch logs. Only the lowercase
                        // "success" fills the list; "Exception" and any other value are logged as
                        // Return=Message.
                        switch (xResponse.Element("Response").Element("Return").Value)
                        {
                            case "success":
                                // Each tblScheduleDetails row becomes one ScheduleDetail. With
                                // zero rows the list stays empty because it was already cleared.
                                // Each col element read below must exist in every row, or the
                                // whole fill stops partway with an exception.
                                var xScheduleDetails = xResponse.Element("Response").Element("DocumentElement").Elements("tblScheduleDetails").ToList();
                                if (xScheduleDetails.Count > 0)
                                {
                                    foreach (XElement xElement in xScheduleDetails)
                                    {
                                        var oScheduleDetail = new ScheduleDetail();
                                        oScheduleDetail.AutoNumberScheduleDetail = xElement.Element("colAutoNumberScheduleDetail").Value;
                                        oScheduleDetail.AutoNumberSchedule = xElement.Element("colAutoNumberSchedule").Value;
                                        oScheduleDetail.ActionTime = xElement.Element("colActionTime").Value;
                                        oScheduleDetail.AuthenticationType = xElement.Element("colAuthenticationType").Value;
                                        oScheduleDetail.AutoNumberSite = xElement.Element("colAutoNumberSite").Value;
                                        oScheduleDetail.SiteName = xElement.Element("colSiteName").Value;
                                        oScheduleDetail.AutoNumberBlock = xElement.Element("colAutoNumberBlock").Value;
                                        oScheduleDetail.BlockName = xElement.Element("colBlockName").Value;
                                        oScheduleDetail.AutoNumberPoint = xElement.Element("colAutoNumberPoint").Value;
                                        oScheduleDetail.PointName = xElement.Element("colPointName").Value;
                                        vmSchedules.obcScheduleDeatails.Add(oScheduleDetail);
                                    }
                                }
                                break;
                            case "Exception":
                                vmConsole.fnConsoleMessageAdd($"{xResponse.Element("Response").Element("Return").Value}={xResponse.Element("Response").Element("Message").Value}");
                                break;
                            default:
                                vmConsole.fnConsoleMessageAdd($"{xResponse.Element("Response").Element("Return").Value}={xResponse.Element("Response").Element("Message").Value}");
                                break;
                        }


                    }

                    // Written whenever the connection check passes, including when no schedule was
                    // selected, but not after a stale reply returns early.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedules, [lisSchedules_SelectionChanged()] --> {ex.Message}");
            }
            finally
            {
                form = null;
                xResponse = null;
            }
        }

        private void conmenAddCheckPoint_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.fnShowDialog(new WinScheduleDetailAdd());
        }

        private void lisScheduleDetails_Column_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is cast with as, so clicks from other elements in the header row give
            // null and are ignored. The padding header that fills space to the right of the last
            // column is also excluded.
            GridViewColumnHeader column = (e.OriginalSource as GridViewColumnHeader);
            if (column != null && column.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                // A header different from the last one clicked always starts Ascending; the same
                // header clicked again flips the direction. Example: SiteName gives Ascending,
                // SiteName again gives Descending, then BlockName gives Ascending.
                if (column != _lastHeaderClicked)
                    direction = ListSortDirection.Ascending;
                else
                {
                    if (_lastDirection == ListSortDirection.Ascending)
                        direction = ListSortDirection.Descending;
                    else
                        direction = ListSortDirection.Ascending;
                }

                // The sort key is the path of the column's DisplayMemberBinding; for example, a
                // binding on SiteName gives "SiteName". A column without such a binding falls back
                // to its Header, which is used only if it is a string and must then match a
                // property name of the row type.
                string header = ((column.Column.DisplayMemberBinding as Binding)?.Path.Path ?? column.Column.Header) as string;

                Sort(header, direction);

                // The arrow templates come from the page's resources; a missing key yields null
                // through as, which leaves the header with no template.
                if (direction == ListSortDirection.Ascending)
                    column.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
                else
                    column.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;

                // Remove arrow from previously sorted header
                if (_lastHeaderClicked != null && _lastHeaderClicked != column)
                    _lastHeaderClicked.Column.HeaderTemplate = null;

                // Recorded after the templates are swapped, so the next click on this header
                // compares against the direction just applied.
                _lastHeaderClicked = column;
                _lastDirection = direction;
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            // GetDefaultView returns the view WPF keeps for the collection itself, so the sort
            // applies wherever that collection's default view is shown, not only in this list.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(lisScheduleDetails.ItemsSource);

            // Clearing first keeps exactly one sort key, so a new column replaces the previous
            // sort instead of becoming a secondary key.
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        private void conmenAssign_Click(object sender, RoutedEventArgs e)
        {
            // Opens the same assignment dialog as the rota context-menu entry below, with no
            // selection check.
            MainWindow.fnShowDialog(new WinRotaAssgin());
        }

        private void btnScheduleDetailsAdd_Click(object sender, RoutedEventArgs e)
        {
            if (vmSchedules.SelectedSchedule == null)
            {
                MessageBox.Show("Please select a schedule first.");
                return;
            }
            MainWindow.fnShowDialog(new WinScheduleDetailAdd());
        }

        private void lisRotaAssignments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Casting a null SelectedItem gives null, which clears the assignment selection;
                // an item of another type would throw InvalidCastException, which is logged.
                vmRotaAssignment.SelectedRotaAssignment = (RotaAssignment)lisRotaAssignments.SelectedItem;
            }
            catch(Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedules, [lisRotaAssignments_SelectionChanged()] --> {ex.Message}");
            }
        }

        /// <summary>
        /// Mirrors the detail-list header handler but keeps its own last header and direction, so
        /// sorting one list never alters the other's arrow or toggle state.
        /// </summary>
        private void lisRotaAssignments_Column_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader column = (e.OriginalSource as GridViewColumnHeader);
            if (column != null && column.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                if (column != _lastHeaderClickedAssignment)
                    direction = ListSortDirection.Ascending;
                else
                {
                    if (_lastDirectionAssignment == ListSortDirection.Ascending)
                        direction = ListSortDirection.Descending;
                    else
                        direction = ListSortDirection.Ascending;
                }

                string header = ((column.Column.DisplayMemberBinding as Binding)?.Path.Path ?? column.Column.Header) as string;

                SortAssignment(header, direction);

                if (direction == ListSortDirection.Ascending)
                    column.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
                else
                    column.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;

                // Remove arrow from previously sorted header
                if (_lastHeaderClickedAssignment != null && _lastHeaderClickedAssignment != column)
                    _lastHeaderClickedAssignment.Column.HeaderTemplate = null;

                _lastHeaderClickedAssignment = column;
                _lastDirectionAssignment = direction;
            }
        }

        /// <summary>
        /// Same steps as Sort, applied to the default view of the assignment collection.
        /// </summary>
        private void SortAssignment(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(lisRotaAssignments.ItemsSource);

            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        private async void conmenRemoveAssignment_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xResponse = new XDocument();

            try
            {
                if(await ZodiacClient.fnCheckConnection())
                {
                    // The selection is checked only after the connection check, so without a
                    // connection no selection message appears, only the status text.
                    if (vmRotaAssignment.SelectedRotaAssignment == null)
                    {
                        MessageBox.Show("Please select Assigned Rota first", "Rota Not Selected");
                    }
                    else if (MessageBox.Show("Are you sure you want to remove assignment?", "Remove Assignment", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Reached only after the user confirms with Yes; choosing No sends nothing
                        // but still sets the "Ready." status. The rota number comes from the
                        // selected rota and the assignment number from the selected assignment.
                        form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");
                        form.Add(new StringContent(vmRotaAssignment.SelectedRotaAssignment.AutoNumberRotaAssignment), "txtAutoNumberRotaAssignment");
                        xResponse = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotaAssignmentRemove", form)).Content.ReadAsStringAsync());

                        switch (xResponse.Element("Response").Element("Return").Value)
                        {
                            case "success":
                                // Removing an item during foreach would make the enumerator throw
                                // on its next step, so the loop stops right after the first match.
                                // Only the first staff-rota entry with this assignment number is
                                // removed.
                                foreach(StaffRota staffRota in vmStaffs.obcStaffRota)
                                {
                                    if (staffRota.AutoNumberRotaAssignment == vmRotaAssignment.SelectedRotaAssignment.AutoNumberRotaAssignment)
                                    {
                                        vmStaffs.obcStaffRota.Remove(staffRota);
                                        break;
                                    }
                                }

                                // The assignment leaves the bound list only after the server
                                // reports success; on any other reply, local data stays as it was.
                                vmRotaAssignment.obcRotaAssignment.Remove(vmRotaAssignment.SelectedRotaAssignment);
                                break;
                            case "Exception":
                                vmConsole.fnConsoleMessageAdd($"{xResponse.Element("Response").Element("Return").Value}={xResponse.Element("Response").Element("Message").Value}");
                                break;
                            default:
                                // Outcomes other than success and Exception are shown to the user,
                                // with the server's Message as text and the Return value as the
                                // caption.
                                MessageBox.Show(xResponse.Element("Response").Element("Message").Value, xResponse.Element("Response").Element("Return").Value);
                                break;
                        }
                    }

                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
            }
            catch(Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedules, [conmenRemoveAssignment_Click()] --> {ex.Message}");
            }
            finally
            {
                form = null;
                xResponse = null;
            }
        }

        private void btnRotasAdd_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.fnShowDialog(new WinRotasAdd());
        }

        private async void lisRotas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Two forms and two documents are kept because this handler makes two separate
            // requests, one for schedules and one for assignments.
            MultipartFormDataContent form = new MultipartFormDataContent();
            MultipartFormDataContent formAssignment = new MultipartFormDataContent();
            XDocument xResponse = new XDocument();
            XDocument xResponseAssignment = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {   
                    // Only a non-null selection triggers loading; deselecting a rota leaves the
                    // three child lists as they were.
                    vmRotas.SelectedRota = (Rota)lisRotas.SelectedItem;

                    if (vmRotas.SelectedRota != null)
                    {
                        // All three child lists are cleared before the requests, because
                        // schedules, their details and assignments all belong to the rota that was
                        // selected before.
                        vmSchedules.obcSchedules.Clear();
                        vmSchedules.obcScheduleDeatails.Clear();
                        vmRotaAssignment.obcRotaAssignment.Clear();

                        form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");
                        // Schedules are fetched and filled first; if this request or parsing
                        // throws, the catch is reached and the assignment request is never sent.
                        xResponse = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/SchedulesGet", form)).Content.ReadAsStringAsync());

                        switch (xResponse.Element("Response").Element("Return").Value)
                        {
                            case "success":
                                // Each tblSchedules row becomes one Schedule added to the bound
                                // list, in the order the rows appear in the reply.
                                var xSchedules = xResponse.Element("Response").Element("DocumentElement").Elements("tblSchedules").ToList();
                                if (xSchedules.Count > 0)
                                {
                                    foreach (XElement xElement in xSchedules)
                                    {
                                        Schedule oSchedule = new Schedule();
                                        oSchedule.AutoNumberSchedule = xElement.Element("colAutoNumberSchedule").Value;
                                        oSchedule.ScheduleName = xElement.Element("colScheduleName").Value;
                                        oSchedule.ScheduleDescription = xElement.Element("colScheduleDescription").Value;
                                        oSchedule.AutoNumberRota = xElement.Element("colAutoNumberRota").Value;
                                        oSchedule.ClientID = xElement.Element("colClientID").Value;
                                        oSchedule.WeekDay = xElement.Element("colWeekDay").Value;
                                        vmSchedules.obcSchedules.Add(oSchedule);
                                    }
                                }
                                break;
                            case "Exception":
                                vmConsole.fnConsoleMessageAdd($"{xResponse.Element("Response").Element("Return").Value}={xResponse.Element("Response").Element("Message").Value}");
                                break;
                            default:
                                vmConsole.fnConsoleMessageAdd($"{xResponse.Element("Response").Element("Return").Value}={xResponse.Element("Response").Element("Message").Value}");
                                break;
                        }


                        // The assignment request is sent after the schedule reply has been
                        // handled, whatever its Return value was, and carries the same login
                        // fields and rota number.
                        formAssignment.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        formAssignment.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        formAssignment.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        formAssignment.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");
                        xResponseAssignment = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotaAssignmentsGet", formAssignment)).Content.ReadAsStringAsync());

                        switch (xResponseAssignment.Element("Response").Element("Return").Value)
                        {
                            case "success":
                                // Each tblRotaAssignments row becomes one RotaAssignment with its
                                // number, rota number, username and names.
                                var xRotaAssignments = xResponseAssignment.Element("Response").Element("DocumentElement").Elements("tblRotaAssignments").ToList();
                                if (xRotaAssignments.Count > 0)
                                {
                                    foreach (XElement xElement in xRotaAssignments)
                                    {
                                        RotaAssignment oRotaAssignment = new RotaAssignment();
                                        oRotaAssignment.AutoNumberRotaAssignment = xElement.Element("colAutoNumberRotaAssignment").Value;
                                        oRotaAssignment.AutoNumberRota = xElement.Element("colAutoNumberRota").Value;
                                        oRotaAssignment.Username = xElement.Element("colUsername").Value;
                                        oRotaAssignment.FirstName = xElement.Element("colFirstName").Value;
                                        oRotaAssignment.LastName = xElement.Element("colLastName").Value;
                                        vmRotaAssignment.obcRotaAssignment.Add(oRotaAssignment);
                                    }
                                }
                                break;
                            case "Exception":
                                vmConsole.fnConsoleMessageAdd($"{xResponseAssignment.Element("Response").Element("Return").Value}={xResponseAssignment.Element("Response").Element("Message").Value}");
                                break;
                            default:
                                vmConsole.fnConsoleMessageAdd($"{xResponseAssignment.Element("Response").Element("Return").Value}={xResponseAssignment.Element("Response").Element("Message").Value}");
                                break;
                        }
                    }

                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedules, [lisSchedules_SelectionChanged()] --> {ex.Message}");
            }
            finally
            {
                form = null;
                xResponse = null;
                formAssignment = null;
                xResponseAssignment = null;
            }
        }

        private void conmenRotaAssign_Click(object sender, RoutedEventArgs e)
        {
            // Opens the same assignment dialog as conmenAssign_Click.
            MainWindow.fnShowDialog(new WinRotaAssgin());
        }

        private void conmenAddSchedule_Click(object sender, RoutedEventArgs e)
        {
            // Same guard as the Add button: the dialog opens only when a rota is selected.
            if (vmRotas.SelectedRota == null)
            {
                MessageBox.Show("Please select a Rota first.", "Rota Not Selected");
                return;
            }
            MainWindow.fnShowDialog(new WinScheduleAdd());
        }

        private void conmenRotaEdit_Click(object sender, RoutedEventArgs e)
        {
            // The edit dialog opens only when a rota is selected.
            if (vmRotas.SelectedRota == null)
            {
                MessageBox.Show("Please select a Rota first.", "Rota Not Selected");
                return;
            }
            MainWindow.fnShowDialog(new WinRotaEdit());
        }

        private void conmenViewActivities_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection nvcParam = new NameValueCollection();
            try
            {
                // The rota, the schedule and the assignment are checked in that order, and only
                // the first missing one is reported before returning.
                if (vmRotas.SelectedRota == null)
                {
                    MessageBox.Show("Please Select a Rota first.", "Rota Not Selected");
                    return;
                }

                if (vmSchedules.SelectedSchedule == null)
                {
                    MessageBox.Show("Please Select a Schedule first.", "Schedule Not Selected");
                    return;
                }

                if (vmRotaAssignment.SelectedRotaAssignment == null)
                {
                    MessageBox.Show("Please Select a Rota Assignment first.", "Assignment Not Selected");
                    return;
                }

                // Two rota numbers are passed: txtRota comes from the selected rota and
                // txtAutoNumberRota from the selected assignment's rota. The full name joins first
                // and last name with one space, so "A" and "B" give "A B".
                nvcParam.Add("txtRota", vmRotas.SelectedRota.AutoNumberRota);
                nvcParam.Add("txtAutoNumberSchedule", vmSchedules.SelectedSchedule.AutoNumberSchedule);
                nvcParam.Add("txtAutoNumberRota", vmRotaAssignment.SelectedRotaAssignment.AutoNumberRota);
                nvcParam.Add("txtUsernameSelected", vmRotaAssignment.SelectedRotaAssignment.Username);
                nvcParam.Add("txtFullName", vmRotaAssignment.SelectedRotaAssignment.FirstName + " " + vmRotaAssignment.SelectedRotaAssignment.LastName);
                MainWindow.fnShowDialog(new WinActivitys(nvcParam));
            }
            catch(Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedule, [conmenViewActivities_Click()] --> {ex.Message}");
            }
            finally
            {
                nvcParam = null;
            }
        }

        private void lisScheduleDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Stores the clicked detail so the delete command knows which entry to remove; a
                // null selection clears it.
                vmSchedules.SelectedScheduleDetail = (ScheduleDetail)lisScheduleDetails.SelectedItem;
            }
            catch(Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedule, [lisScheduleDetails_SelectionChanged()] --> {ex.Message}");
            }
        }

        private async void contextScheduleDetailDelete_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xResponse = new XDocument();
            try
            {
                // Only the detail selection is checked here; the form below also reads the
                // selected rota and the selected schedule.
                if (vmSchedules.SelectedScheduleDetail == null)
                {
                    MessageBox.Show("Please select (click on) a Check Point Action first.", "Selection Error");
                    return;
                }

                // Nothing is sent unless the user answers Yes.
                if (MessageBox.Show("Are you sure you want to delete this entry permanently?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");
                    form.Add(new StringContent(vmSchedules.SelectedSchedule.AutoNumberSchedule), "txtAutoNumberSchedule");
                    form.Add(new StringContent(vmSchedules.SelectedScheduleDetail.AutoNumberScheduleDetail), "txtAutoNumberScheduleDetail");
                    xResponse = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ScheduleDetailDelete", form)).Content.ReadAsStringAsync());

                    switch (xResponse.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            // After the server confirms, the detail leaves the bound list and the
                            // selection is cleared, so a second delete click asks for a new
                            // selection instead of reusing the removed item.
                            vmSchedules.obcScheduleDeatails.Remove(vmSchedules.SelectedScheduleDetail);
                            vmSchedules.SelectedScheduleDetail = null;
                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd($"{xResponse.Element("Response").Element("Return").Value}={xResponse.Element("Response").Element("Message").Value}");
                            break;
                        default:
                            MessageBox.Show(xResponse.Element("Response").Element("Message").Value, xResponse.Element("Response").Element("Return").Value);
                            break;
                    }

                }
            }
            catch(Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedule, [contextScheduleDetailDelete_Click()] --> {ex.Message}");
            }
            finally
            {
                form = null;
                xResponse = null;
            }
        }

        private async void ctxDeleteSchedule_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xResponse = new XDocument();
            try
            {
                // Both a rota and a schedule must be selected, because the form sends both
                // numbers.
                if(vmRotas.SelectedRota == null || vmSchedules.SelectedSchedule == null)
                {
                    MessageBox.Show("Please select (click on) a Rota and a Schedule first.", "Selection Error");
                    return;
                }

                if (MessageBox.Show("Are you sure you want to delete this entry permanently?" +
                    "\r\n\r\nAll Schedule Details and Check Point Action for this Schedule will be deleted as well.\r\n\r\nDelete Schedule?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");
                    form.Add(new StringContent(vmSchedules.SelectedSchedule.AutoNumberSchedule), "txtAutoNumberSchedule");
                    xResponse = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ScheduleDelete", form)).Content.ReadAsStringAsync());

                    switch (xResponse.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            // The loop runs from the last index down, so RemoveAt never shifts an
                            // index still to be visited. Example: with three details where indexes
                            // 2 and 0 match, removing 2 leaves 0 and 1 where they were.
                            if(vmSchedules.obcScheduleDeatails.Count > 0)
                            {
                                for(int i = vmSchedules.obcScheduleDeatails.Count - 1; i >= 0;i--)
                                {
                                    if(vmSchedules.obcScheduleDeatails[i].AutoNumberSchedule == vmSchedules.SelectedSchedule.AutoNumberSchedule)
                                    {
                                        vmSchedules.obcScheduleDeatails.RemoveAt(i);
                                    }
                                }
                            }
                            // The detail selection is cleared before the schedule is removed, and
                            // SelectedSchedule is read by Remove before being set to null;
                            // reversing these last two steps would pass null to Remove.
                            vmSchedules.SelectedScheduleDetail = null;
                            vmSchedules.obcSchedules.Remove(vmSchedules.SelectedSchedule);
                            vmSchedules.SelectedSchedule = null;
                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd($"{xResponse.Element("Response").Element("Return").Value}={xResponse.Element("Response").Element("Message").Value}");
                            break;
                        default:
                            MessageBox.Show(xResponse.Element("Response").Element("Message").Value, xResponse.Element("Response").Element("Return").Value);
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedule, [ctxDeleteSchedule_Click()] --> {ex.Message}");
            }
            finally
            {
                form = null;
                xResponse = null;
            }
        }

        private async void ctxRotaDelete_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xResponse = new XDocument();
            try
            {
                if (vmRotas.SelectedRota == null)
                {
                    MessageBox.Show("Please select (click on) a Rota first.", "Selection Error");
                    return;
                }

                // The confirmation warns that child data goes too; on success the local cleanup
                // below mirrors that by removing the rota's schedules, their details and its
                // assignments.
                if (MessageBox.Show("Are you sure you want to delete this entry permanently?" +
                    "\r\n\r\nAll Schedule Details and Check Point Action for this Rota will be deleted as well.\r\n\r\nDelete Rota?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");
                    xResponse = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotaDelete", form)).Content.ReadAsStringAsync());

                    switch (xResponse.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            if (vmSchedules.obcSchedules.Count > 0)
                            {
                                // Outer and inner loops both count down so RemoveAt keeps the
                                // remaining indexes valid. For each schedule of this rota, its
                                // details are removed first while obcSchedules[i] can still be
                                // read, and then the schedule itself is removed.
                                for (int i = vmSchedules.obcSchedules.Count - 1; i >= 0; i--)
                                {
                                    if (vmSchedules.obcSchedules[i].AutoNumberRota == vmRotas.SelectedRota.AutoNumberRota)
                                    {
                                        if (vmSchedules.obcScheduleDeatails.Count > 0)
                                        {
                                            for (int j = vmSchedules.obcScheduleDeatails.Count - 1; j >= 0; j--)
                                            {
                                                if(vmSchedules.obcScheduleDeatails[j].AutoNumberSchedule == vmSchedules.obcSchedules[i].AutoNumberSchedule)
                                                {
                                                    vmSchedules.obcScheduleDeatails.RemoveAt(j);
                                                }
                                            }
                                        }
                                        vmSchedules.obcSchedules.RemoveAt(i);
                                    }
                                }
                            }
                            // Assignments are matched on their own rota number rather than through
                            // schedules, since they hang directly off the rota.
                            if(vmRotaAssignment.obcRotaAssignment.Count > 0)
                            {
                                for(int i = vmRotaAssignment.obcRotaAssignment.Count - 1; i >= 0; i--)
                                {
                                    if(vmRotaAssignment.obcRotaAssignment[i].AutoNumberRota == vmRotas.SelectedRota.AutoNumberRota)
                                    {
                                        vmRotaAssignment.obcRotaAssignment.RemoveAt(i);
                                    }
                                }
                            }
                            // The rota is removed before SelectedRota is cleared, because Remove
                            // needs the reference; then all dependent selections are reset so no
                            // command acts on deleted items.
                            vmRotas.obcRotas.Remove(vmRotas.SelectedRota);
                            vmSchedules.SelectedScheduleDetail = null;
                            vmSchedules.SelectedSchedule = null;
                            vmRotas.SelectedRota = null;
                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd($"{xResponse.Element("Response").Element("Return").Value}={xResponse.Element("Response").Element("Message").Value}");
                            break;
                        default:
                            MessageBox.Show(xResponse.Element("Response").Element("Message").Value, xResponse.Element("Response").Element("Return").Value);
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd($"Exception in Zodiac Client, PageSchedule, [ctxRotaDelete_Click()] --> {ex.Message}");
            }
            finally
            {
                form = null;
                xResponse = null;
            }
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Last sorted header per list; null until the first header click, so that first click, on
        /// any column, gives Ascending.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private GridViewColumnHeader _lastHeaderClickedAssignment = null;
        /// <summary>
        /// Direction applied on the last header click per list; it is consulted only when the same
        /// header is clicked again.
        /// </summary>
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;
        private ListSortDirection _lastDirectionAssignment = ListSortDirection.Ascending;

        #endregion
    }
}
