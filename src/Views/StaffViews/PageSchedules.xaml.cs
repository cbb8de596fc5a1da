/*
 * Code-behind for a WPF page that shows rotas, their schedules, the details of a schedule and the
 * rota's staff assignments in four lists. The lists are bound straight to view-model collections.
 * Picking a rota posts to the server for its schedules and then its assignments. Picking a
 * schedule fetches that schedule's details, and a request counter lets only the newest reply fill
 * the list. Every server call sends the client ID, username and password as multipart form fields
 * and branches on the XML reply's Response/Return element. Delete and remove handlers change the
 * local collections only after a "success" reply, while the other buttons and menu items open
 * dialogs once the needed selection exists.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System;
using System.Collections.Generic;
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
using Zodiac.Views.StaffViews;

namespace Zodiac.Views.StaffViews;

public partial class PageSchedules
{
    /// <summary>
    /// Last header clicked in the schedule-details list. It decides whether a click flips the sort
    /// direction or starts again at Ascending, and its arrow template is cleared when another
    /// header is clicked.
    /// </summary>
    private GridViewColumnHeader _lastHeaderClicked;
    /// <summary>
    /// Same role as the field above, but for the rota-assignments list, so the two lists keep
    /// separate sort state.
    /// </summary>
    private GridViewColumnHeader _lastHeaderClickedAssignment;
    /// <summary>
    /// Direction last applied to the schedule-details list. It starts as Ascending, the enum
    /// default, but the first click always yields Ascending because the header differs from the
    /// null field above.
    /// </summary>
    private ListSortDirection _lastDirection;
    /// <summary>
    /// Direction last applied to the rota-assignments list, paired with its last-header field.
    /// </summary>
    private ListSortDirection _lastDirectionAssignment;
    /// <summary>
    /// Counts the schedule selections, so only the reply to the latest one fills the detail list.
    /// </summary>
    private int iScheduleDetailsRequest;
    /// <summary>
    /// Binds each list to its view-model collection, so the Clear, Add and Remove calls in the
    /// handlers below redraw the lists with no extra refresh. The sort methods work on the default
    /// views of these same collections.
    /// </summary>
    public PageSchedules()
    {
        InitializeComponent();

        // Rotas are bound here but loaded only in the Loaded handler.
        lisRotas.ItemsSource = vmRotas.obcRotas;
        lisSchedules.ItemsSource = vmSchedules.obcSchedules;
        lisScheduleDetails.ItemsSource = vmSchedules.obcScheduleDeatails;
        lisRotaAssignments.ItemsSource = vmRotaAssignment.obcRotaAssignment;
    }

    /// <summary>
    /// Fetches rotas only when the collection is empty, so returning to the page keeps the list it
    /// already has and does not fetch the same rotas again.
    /// </summary>
    private async void PageSchedules_Loaded(object sender, RoutedEventArgs e)
    {
        // An async void handler has no caller to catch its failures, so exceptions are written to
        // the console view model.
        try
        {
            if (vmRotas.obcRotas.Count < 1)
            {
                await vmRotas.fnRotasGet();
            }

        }
        catch (Exception ex)
        {

            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedules [PageSchedules_Loaded()] --> " + ex.Message);
        }
    }

    /// <summary>
    /// Navigates back through the main window. Failures are logged rather than thrown from this
    /// async void handler.
    /// </summary>
    private async void btnGoBack_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            await MainWindow.fnGoBack();
        }
        catch (Exception ex)
        {

            vmConsole.fnConsoleMessageAdd("Excception in Zodiac Client, PageSchedules, [btnGoBack_Click()] --> " + ex.Message);
        }
    }


    /// <summary>
    /// Blocks the add-schedule dialog until a rota is selected in the view model.
    /// </summary>
    private void btnScheduleAdd_Click(object sender, RoutedEventArgs e)
    {
        if(vmRotas.SelectedRota == null)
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
            // Opens the edit dialog with no selection check here, unlike the add handler above.
            MainWindow.fnShowDialog(new WinScheduleEdit());
        }
        catch (Exception ex)
        {
            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedules, [conmenScheduleEdit_Click()] --> " + ex.Message);
        }
    }

    /// <summary>
    /// Loads the details of the newly selected schedule into the detail list. Replies can arrive
    /// out of order, so each call takes a ticket from iScheduleDetailsRequest and acts only while
    /// its ticket is still the newest.
    /// </summary>
    private async void lisSchedules_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var form = new MultipartFormDataContent();
        var doc = new XDocument();

        // The ticket is taken before any await. For example, selecting schedule A gives ticket 1
        // and then selecting B gives ticket 2. When A's reply arrives the counter reads 2, so A's
        // reply is dropped at the check after the read.
        int iRequest = ++iScheduleDetailsRequest;

        try
        {
            // When offline, neither SelectedSchedule nor the detail list is touched, so the view
            // model keeps the earlier schedule even though the list shows the new one.
            if (await ZodiacClient.fnCheckConnection())
            {
           
                // When the selection is cleared, SelectedSchedule becomes null and the detail list
                // is left as it was. A later selection made meanwhile owns the list instead.
                vmSchedules.SelectedSchedule = (Schedule)lisSchedules.SelectedItem;
                // The ticket is checked again after the connection await, because a newer
                // selection may have been made during that wait.
                if(vmSchedules.SelectedSchedule != null && iRequest == iScheduleDetailsRequest)
                {
                    
                    // Cleared before posting, so the list is empty while waiting and rows of the
                    // old schedule are never shown under the new one.
                    vmSchedules.obcScheduleDeatails.Clear();
                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    // The server picks the rows by the schedule's auto number. The client sends no
                    // rota for this request.
                    form.Add(new StringContent(vmSchedules.SelectedSchedule.AutoNumberSchedule), "txtAutoNumberSchedule");


                    var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountScheduleDetailsGet", form);
                    // The body is read as text and parsed as XML. A body that is not XML makes
                    // Parse throw, and the catch below logs it.
                    var sResponse = await response.Content.ReadAsStringAsync();

                    // A reply to an earlier selection is dropped, so two schedules never mix.
                    if (iRequest != iScheduleDetailsRequest)
                        return;

                    // Reached only when this reply belongs to the newest selection.
                    doc = XDocument.Parse(sResponse);

                    // A reply without a Response or Return element throws a
                    // NullReferenceException, which the catch below logs.
                    switch (doc.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            // Each tblScheduleDetails element under DocumentElement becomes one
                            // row. A success reply with no such elements leaves the list empty.
                            var lst = doc.Element("Response").Element("DocumentElement")
                            .Elements("tblScheduleDetails").ToList();

                            if (lst is not null && lst.Count > 0)
                            {
                                foreach (var item in lst)
                                {

                                    // Every column is read through .Value. A missing column
                                    // element throws, which stops the loop with the earlier rows
                                    // already added to the list.
                                    var oScheduleDetail = new ScheduleDetail
                                    {
                                        AutoNumberScheduleDetail = item.Element("colAutoNumberScheduleDetail").Value,
                                        AutoNumberSchedule = item.Element("colAutoNumberSchedule").Value,
                                        ActionTime = item.Element("colActionTime").Value,
                                        AuthenticationType = item.Element("colAuthenticationType").Value,
                                        AutoNumberSite = item.Element("colAutoNumberSite").Value,
                                        SiteName = item.Element("colSiteName").Value,
                                        AutoNumberBlock = item.Element("colAutoNumberBlock").Value,
                                        BlockName = item.Element("colBlockName").Value,
                                        AutoNumberPoint = item.Element("colAutoNumberPoint").Value,
                                        PointName = item.Element("colPointName").Value
                                    };

                                    vmSchedules.obcScheduleDeatails.Add(oScheduleDetail);
                                }
                            }
                            
                            break;
                        // Exception and any other Return value are both logged to the console as
                        // Return=Message, and the list stays empty.
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(doc.Element("Response").Element("Return").Value + "=" + doc.Element("Response").Element("Message").Value);
                            break;
                        default:
                            vmConsole.fnConsoleMessageAdd(doc.Element("Response").Element("Return").Value + "=" + doc.Element("Response").Element("Message").Value);
                            break;
                    }
                }

                // Written after a finished request and also when the selection was cleared. A
                // superseded request returns earlier, so the newer request writes it instead.
                ZodiacClient.fnStatusMessageWrite("Ready.");

            }

            else
            {
                ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
            }
        }
        catch (Exception ex)
        {
            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedules, [lisSchedules_SelectionChanged()] --> " + ex.Message);

        }
        finally
        {
            // Runs on every exit, including the early return for a superseded reply.
            form = null;
            doc = null;
        }
    }

    /// <summary>
    /// Opens the dialog for adding a check point with no schedule check, unlike
    /// btnScheduleDetailsAdd_Click.
    /// </summary>
    private void conmenAddCheckPoint_Click(object sender, RoutedEventArgs e)
    {
        MainWindow.fnShowDialog(new WinScheduleDetailAdd());
    }

    /// <summary>
    /// Sorts the schedule-details list by the clicked column. Clicks on the padding header, the
    /// filler area past the last column, are ignored.
    /// </summary>
    private void lisScheduleDetails_Column_Click(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is GridViewColumnHeader { Role: not GridViewColumnHeaderRole.Padding } headerClicked)
        {
            // A different header always starts at Ascending, and the same header flips the
            // direction. For example, clicking SiteName three times gives Ascending, then
            // Descending, then Ascending.
            var direction = headerClicked != _lastHeaderClicked ? ListSortDirection.Ascending : _lastDirection != ListSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;

            Binding boundPropertyName = headerClicked.Column.DisplayMemberBinding as Binding;
            // Sorts by the column's DisplayMemberBinding path. A templated column without that
            // binding falls back to its header text, which must then match a ScheduleDetail
            // property name for the sort to have any effect.
            string propertyName = boundPropertyName != null ? boundPropertyName.Path.Path : headerClicked.Column.Header as string;

            Sort(propertyName, direction);

            // Marks the sorted column with one of two arrow templates taken from the page's
            // resources.
            headerClicked.Column.HeaderTemplate = direction == ListSortDirection.Ascending ? this.Resources["HeaderTemplateArrowUp"] as DataTemplate : this.Resources["HeaderTemplateArrowDown"] as DataTemplate;

            // Clears the previous column's arrow only when a different column was clicked, so
            // re-clicking one column keeps its arrow and just swaps the template.
            if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked) _lastHeaderClicked.Column.HeaderTemplate = null;

            _lastHeaderClicked = headerClicked;
            _lastDirection = direction;
        }
    }

    /// <summary>
    /// Replaces any earlier sort with a single one, so only one column orders the list at a time.
    /// It works on the default view of the bound collection, and Refresh reapplies it.
    /// </summary>
    private void Sort(string sortBy, ListSortDirection direction)
    {
        ICollectionView view = CollectionViewSource.GetDefaultView(lisScheduleDetails.ItemsSource);
        view.SortDescriptions.Clear();
        var sortDL = new SortDescription(sortBy, direction);
        view.SortDescriptions.Add(sortDL);
        view.Refresh();
    }

    /// <summary>
    /// Opens the assignment dialog without the rota check that conmenRotaAssign_Click makes.
    /// </summary>
    private void conmenAssign_Click(object sender, RoutedEventArgs e)
    {
        MainWindow.fnShowDialog(new WinRotaAssgin());
    }

    /// <summary>
    /// A check point can be added only once a schedule is selected.
    /// </summary>
    private void btnScheduleDetailsAdd_Click(object sender, RoutedEventArgs e)
    {
        if (vmSchedules.SelectedSchedule == null)
        {
            MessageBox.Show("Please select a schedule first.");
            return;
        }
        MainWindow.fnShowDialog(new WinScheduleDetailAdd());
    }

    /// <summary>
    /// Stores the chosen assignment in the view model, where the remove and view-activities
    /// handlers read it.
    /// </summary>
    private void lisRotaAssignments_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            vmRotaAssignment.SelectedRotaAssignment = (RotaAssignment)lisRotaAssignments.SelectedItem;
        }
        catch (Exception ex)
        {
            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedules, [lisRotaAssignments_SelectionChanged()] --> " + ex.Message);
        }
    }

    /// <summary>
    /// Same toggle-and-arrow logic as the schedule-details header handler, but it uses the
    /// assignment fields so each list keeps its own sorted column and direction.
    /// </summary>
    private void lisRotaAssignments_Column_Click(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is GridViewColumnHeader { Role: not GridViewColumnHeaderRole.Padding } headerClicked)
        {
            var direction = headerClicked != _lastHeaderClickedAssignment ? ListSortDirection.Ascending : _lastDirectionAssignment != ListSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;

            Binding boundPropertyName = headerClicked.Column.DisplayMemberBinding as Binding;
            string propertyName = boundPropertyName != null ? boundPropertyName.Path.Path : headerClicked.Column.Header as string;

            SortAssignment(propertyName, direction);

            headerClicked.Column.HeaderTemplate = direction == ListSortDirection.Ascending ? this.Resources["HeaderTemplateArrowUp"] as DataTemplate : this.Resources["HeaderTemplateArrowDown"] as DataTemplate;

            if (_lastHeaderClickedAssignment != null && _lastHeaderClickedAssignment != headerClicked) _lastHeaderClickedAssignment.Column.HeaderTemplate = null;

            _lastHeaderClickedAssignment = headerClicked;
            _lastDirectionAssignment = direction;
        }
    }

    /// <summary>
    /// Single-column sort on the default view of the assignments collection, reapplied by Refresh.
    /// </summary>
    private void SortAssignment(string sortBy, ListSortDirection direction)
    {
        ICollectionView view = CollectionViewSource.GetDefaultView(lisRotaAssignments.ItemsSource);
        view.SortDescriptions.Clear();
        var sortDL = new SortDescription(sortBy, direction);
        view.SortDescriptions.Add(sortDL);
        view.Refresh();
    }

    /// <summary>
    /// Removes the selected rota assignment on the server after the user confirms, then drops it
    /// from both the staff-rota and rota-assignment collections.
    /// </summary>
    private async void conmenRemoveAssignment_Click(object sender, RoutedEventArgs e)
    {
        var form = new MultipartFormDataContent();
        var doc = new XDocument();

        try
        {
            // The connection is checked before the selection, so when offline the status message
            // appears even if nothing is selected.
            if (await ZodiacClient.fnCheckConnection())
            {
                // This return still passes through the finally block.
                if(vmRotaAssignment.SelectedRotaAssignment == null)
                {
                    MessageBox.Show("Please select Assigned Rota first", "Rota Not Selected");
                    return;
                }
                switch (MessageBox.Show("Are you sure you want to remove assignment?", "Remove Assignment", MessageBoxButton.YesNo))
                {
                    case MessageBoxResult.Yes:

                        
                        form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        // Reads the selected rota without a null check. If no rota is selected,
                        // the NullReferenceException goes to the catch below and nothing is sent.
                        form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");
                        form.Add(new StringContent(vmRotaAssignment.SelectedRotaAssignment.AutoNumberRotaAssignment), "txtAutoNumberRotaAssignment");

                        var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountRotaAssignmentRemove", form);
                        var sResponse = await response.Content.ReadAsStringAsync();
                        doc = XDocument.Parse(sResponse);

                        switch (doc.Element("Response").Element("Return").Value)
                        {
                            case "success":
                               
                                // Removes only the first staff-rota entry with the same assignment
                                // number. The break is needed, because changing the collection
                                // inside foreach would make the next iteration throw.
                                foreach (var item in vmStaffs.obcStaffRota)
                                    if(item.AutoNumberRotaAssignment == vmRotaAssignment.SelectedRotaAssignment.AutoNumberRotaAssignment)
                                        {
                                        vmStaffs.obcStaffRota.Remove(item);
                                        break;
                                        }
                                // This collection drives lisRotaAssignments, so the row leaves the
                                // list right away.
                                vmRotaAssignment.obcRotaAssignment.Remove(vmRotaAssignment.SelectedRotaAssignment);
                                break;
                            case "Exception":
                                vmConsole.fnConsoleMessageAdd(doc.Element("Response").Element("Return").Value + "=" + doc.Element("Response").Element("Message").Value);
                                break;
                            default:
                                // A reply other than success or Exception is shown to the user as
                                // a message box, with Message as the text and Return as the
                                // caption.
                                MessageBox.Show(doc.Element("Response").Element("Message").Value, doc.Element("Response").Element("Return").Value);
                                break;
                        }

                        break;
                    case MessageBoxResult.No:
                        break;


                }

                // Written whether the user chose Yes or No.
                ZodiacClient.fnStatusMessageWrite("Ready.");

            }

            else
            {
                ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
            }
        }
        catch (Exception ex)
        {
            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedules, [conmenRemoveAssignment_Click()] --> " + ex.Message);

        }
        finally
        {
            form = null;
            doc = null;

        }
    }

    /// <summary>
    /// Opens the add-rota dialog with no precondition.
    /// </summary>
    private void btnRotasAdd_Click(object sender, RoutedEventArgs e)
    {
        MainWindow.fnShowDialog(new WinRotasAdd());
    }

    /// <summary>
    /// Reloads the schedules and assignments for the newly selected rota, using two requests in
    /// sequence.
    /// </summary>
    private async void lisRotas_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Each of the two requests has its own form and XML document.
        var form = new MultipartFormDataContent();
        var doc = new XDocument();

        var formAssignment = new MultipartFormDataContent();
        var xmlAssignment = new XDocument();
        try
        {
            if (await ZodiacClient.fnCheckConnection())
            {


                // When offline the view model's rota is left unchanged, along with all three
                // dependent lists.
                vmRotas.SelectedRota = (Rota)lisRotas.SelectedItem;
                // A cleared selection leaves the schedule, detail and assignment lists as they
                // were.
                if (vmRotas.SelectedRota != null)
                {
                    // All three dependent lists are emptied before fetching. This also drops
                    // details of a schedule from the previous rota, since no schedule of the new
                    // rota is selected yet.
                    vmSchedules.obcSchedules.Clear();
                    vmSchedules.obcScheduleDeatails.Clear();
                    vmRotaAssignment.obcRotaAssignment.Clear();

                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");

                    // First request, which fetches the schedules of the selected rota.
                    var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountSchedulesGet", form);
                    var sResponse = await response.Content.ReadAsStringAsync();

                    doc = XDocument.Parse(sResponse);
         
                    // This switch never returns, so a failed schedules reply is logged and the
                    // assignments request still runs.
                    switch (doc.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            // Each tblSchedules element becomes one Schedule. A missing column
                            // element throws and skips the assignments request.
                            var lst = doc.Element("Response").Element("DocumentElement")
                            .Elements("tblSchedules").ToList();

                            if (lst is not null && lst.Count > 0)
                            {
                                foreach (var item in lst)
                                {

                                    var oSchedule = new Schedule
                                    {
                                        AutoNumberSchedule = item.Element("colAutoNumberSchedule").Value,
                                        ScheduleName = item.Element("colScheduleName").Value,
                                        ScheduleDescription = item.Element("colScheduleDescription").Value,
                                        AutoNumberRota = item.Element("colAutoNumberRota").Value,
                                        ClientID = item.Element("colClientID").Value,
                                        WeekDay = item.Element("colWeekDay").Value
                                    };

                                    vmSchedules.obcSchedules.Add(oSchedule);
                                }
                            }

                            break;
                        // Exception and any other Return value are both logged as Return=Message.
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(doc.Element("Response").Element("Return").Value + "=" + doc.Element("Response").Element("Message").Value);
                            break;
                        default:
                            vmConsole.fnConsoleMessageAdd(doc.Element("Response").Element("Return").Value + "=" + doc.Element("Response").Element("Message").Value);
                            break;
                    }


                    //assignment

                    formAssignment.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    // Second request, built the same way as the first but with a fresh form.
                    formAssignment.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                    formAssignment.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    formAssignment.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");

                    // Starts only after the schedules reply has been read and handled.
                    var responseAssignment = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountRotaAssignmentsGet", formAssignment);
                    var sResponseAssignment = await responseAssignment.Content.ReadAsStringAsync();

                    xmlAssignment = XDocument.Parse(sResponseAssignment);

                    switch (xmlAssignment.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            // Each tblRotaAssignments element becomes one RotaAssignment, keeping
                            // the rota number so the rota-delete handler can match it later.
                            var lst = xmlAssignment.Element("Response").Element("DocumentElement")
                            .Elements("tblRotaAssignments").ToList();


                            if (lst is not null && lst.Count > 0)
                            {
                                foreach (var item in lst)
                                {

                                    var oRotaAssignment = new RotaAssignment
                                    {
                                        AutoNumberRotaAssignment = item.Element("colAutoNumberRotaAssignment").Value,
                                        AutoNumberRota = item.Element("colAutoNumberRota").Value,
                                        Username = item.Element("colUsername").Value,
                                        FirstName = item.Element("colFirstName").Value,
                                        LastName = item.Element("colLastName").Value
                                        
                                    };

                                    // Fills the list bound to lisRotaAssignments.
                                    vmRotaAssignment.obcRotaAssignment.Add(oRotaAssignment);
                                }
                            }

                            break;
                        case "Exception":
                            // Failures are logged only, so the assignment list stays empty.
                            vmConsole.fnConsoleMessageAdd(xmlAssignment.Element("Response").Element("Return").Value + "=" + xmlAssignment.Element("Response").Element("Message").Value);
                            break;
                        default:
                            vmConsole.fnConsoleMessageAdd(xmlAssignment.Element("Response").Element("Return").Value + "=" + xmlAssignment.Element("Response").Element("Message").Value);
                            break;
                    }

                    // Written only when a rota was selected, so clearing the selection leaves the
                    // status as it was.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }

            }

            else
            {
                ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
            }
        }
        catch (Exception ex)
        {
            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedules, [lisRotas_SelectionChanged()] --> " + ex.Message);

        }
        finally
        {
            form = null;
            doc = null;
            formAssignment = null;
            xmlAssignment = null;
        }
    }

    /// <summary>
    /// Opens the assignment dialog only once a rota is selected.
    /// </summary>
    private void conmenRotaAssign_Click(object sender, RoutedEventArgs e)
    {
        if (vmRotas.SelectedRota == null)
        {
            MessageBox.Show("Please select a Rota first.", "Rota Not Selected");
            return;
        }
        MainWindow.fnShowDialog(new WinRotaAssgin());
    }

    /// <summary>
    /// Context-menu version of btnScheduleAdd_Click with the same rota check.
    /// </summary>
    private void conmenAddSchedule_Click(object sender, RoutedEventArgs e)
    {
        if (vmRotas.SelectedRota == null)
        {
            MessageBox.Show("Please select a Rota first", "Rota Not Selected");
            return;
        }
        MainWindow.fnShowDialog(new WinScheduleAdd());
    }

    /// <summary>
    /// Opens the rota edit dialog only once a rota is selected.
    /// </summary>
    private void conmenRotaEdit_Click(object sender, RoutedEventArgs e)
    {
        if (vmRotas.SelectedRota == null)
        {
            MessageBox.Show("Please select a Rota first.", "Rota Not Selected");
            return;
        }
        MainWindow.fnShowDialog(new WinRotaEdit());
    }

    /// <summary>
    /// Opens the activities dialog for one staff member on one schedule. It needs a rota, a
    /// schedule and an assignment all selected, and checks them in that order.
    /// </summary>
    private void conmenViewActivities_Click(object sender, RoutedEventArgs e)
    {
        var nvcParam = new NameValueCollection();

        try
        {
            if(vmRotas.SelectedRota == null)
            {
                MessageBox.Show("Please Select a Rota first.", "Rota Not Selected");
                return;
            }

            if(vmSchedules.SelectedSchedule == null)
            {
                MessageBox.Show("Please Select a Schedule first.", "Schedule Not Selected");
                return;
            }

            if(vmRotaAssignment.SelectedRotaAssignment == null)
            {
                MessageBox.Show("Please Select a Rota Assignment first.", "Assignment Not Selected");
                return;
            }

            // The selected rota's number goes under txtRota and the assignment's own rota number
            // under txtAutoNumberRota, so both are passed to the dialog.
            nvcParam.Add("txtRota", vmRotas.SelectedRota.AutoNumberRota);
            nvcParam.Add("txtAutoNumberSchedule", vmSchedules.SelectedSchedule.AutoNumberSchedule);
            nvcParam.Add("txtAutoNumberRota", vmRotaAssignment.SelectedRotaAssignment.AutoNumberRota);
            nvcParam.Add("txtUsernameSelected", vmRotaAssignment.SelectedRotaAssignment.Username);
            // The full name is built from the first and last names joined by one space.
            nvcParam.Add("txtFullName", vmRotaAssignment.SelectedRotaAssignment.FirstName + " " + vmRotaAssignment.SelectedRotaAssignment.LastName);
            MainWindow.fnShowDialog(new WinActivitys(nvcParam));

        }
        catch (Exception ex)
        {

            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedule, [conmenViewActivities_Click()] --> " + ex.Message);
        }
        finally
        {
            nvcParam = null;
        }
    }

    /// <summary>
    /// Stores the chosen detail row, which the detail-delete handler needs.
    /// </summary>
    private void lisScheduleDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            vmSchedules.SelectedScheduleDetail = (ScheduleDetail)lisScheduleDetails.SelectedItem;
        }
        catch (Exception ex)
        {
            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedule, [lisScheduleDetails_SelectionChanged()] --> " + ex.Message);
        }
    }

    /// <summary>
    /// Deletes the selected schedule detail on the server and removes it locally on success. Unlike
    /// the selection handlers, it makes no connection check first.
    /// </summary>
    private async void contextScheduleDetailDelete_Click(object sender, RoutedEventArgs e)
    {
        var form = new MultipartFormDataContent();
        var doc = new XDocument();

        try
        {
            // Only the detail selection is checked here.
            if (vmSchedules.SelectedScheduleDetail == null)
            {
                MessageBox.Show("Please select (click on) a Check Point Action first.", "Selection Error");
                return;
            }

            if (MessageBox.Show("Are you sure you want to delete this entry permanently", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
               
                form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                // The rota and schedule selections are read without null checks. If either is
                // missing, the NullReferenceException goes to the catch below and nothing is
                // posted.
                form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");
                form.Add(new StringContent(vmSchedules.SelectedSchedule.AutoNumberSchedule), "txtAutoNumberSchedule");
                form.Add(new StringContent(vmSchedules.SelectedScheduleDetail.AutoNumberScheduleDetail), "txtAutoNumberScheduleDetail");

                var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountScheduleDetailDelete", form);
                var sResponse = await response.Content.ReadAsStringAsync();

                doc = XDocument.Parse(sResponse);

                switch (doc.Element("Response").Element("Return").Value)
                {
                    case "success":
                        // The selection is cleared after the removal, so a second click is stopped
                        // by the guard above instead of posting the same number again.
                        vmSchedules.obcScheduleDeatails.Remove(vmSchedules.SelectedScheduleDetail);
                        vmSchedules.SelectedScheduleDetail = null;
                        break;
                    case "Exception":
                        vmConsole.fnConsoleMessageAdd(doc.Element("Response").Element("Return").Value + "=" + doc.Element("Response").Element("Message").Value);
                        break;
                    default:
                        // A reply other than success or Exception is shown to the user. The row
                        // stays in the list.
                        MessageBox.Show(doc.Element("Response").Element("Message").Value, doc.Element("Response").Element("Return").Value);
                        break;
                }

            }
        }
        catch (Exception ex)
        {
            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedule, [contextScheduleDetailDelete_Click()] --> " + ex.Message);
        }
        finally
        {
            form = null;
            doc = null;

        }
    }

    /// <summary>
    /// Deletes the selected schedule on the server. On success it removes the schedule and every
    /// detail row that belongs to it from the local collections.
    /// </summary>
    private async void ctxDeleteSchedule_Click(object sender, RoutedEventArgs e)
    {
        var form = new MultipartFormDataContent();
        var doc = new XDocument();

        try
        {
            // Both selections are needed, because both numbers go in the request.
            if (vmRotas.SelectedRota == null || vmSchedules.SelectedSchedule == null)
            {
                MessageBox.Show("Please select (click on) a Rota and a Schedule first.", "Selection Error");
                return;
            }

            if (MessageBox.Show("Are you sure you want to delete this entry permanently?\r\n\r\nAll Schedule Details and Check Point Action for this Schedule will be deleted as well.\r\n\r\nDelete Schedule?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {             
                form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");
                form.Add(new StringContent(vmSchedules.SelectedSchedule.AutoNumberSchedule), "txtAutoNumberSchedule");


                var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountScheduleDelete", form);
                var sResponse = await response.Content.ReadAsStringAsync();
                doc = XDocument.Parse(sResponse);

                switch (doc.Element("Response").Element("Return").Value)
                {
                    case "success":

                        if (vmSchedules.obcScheduleDeatails.Count > 0)
                        {
                            // Walks backwards so each RemoveAt shifts only rows already visited.
                            // With three rows it checks 2, 1 and 0, and removing row 2 does not
                            // move rows 1 or 0.
                            for (int i = vmSchedules.obcScheduleDeatails.Count - 1; i >= 0; i--)
                                if (vmSchedules.obcScheduleDeatails[i].AutoNumberSchedule == vmSchedules.SelectedSchedule.AutoNumberSchedule)
                                    vmSchedules.obcScheduleDeatails.RemoveAt(i);
                        }
                        // The schedule's number has to be read before SelectedSchedule is set to
                        // null, so the detail rows are removed first and the schedule and its
                        // selection last.
                        vmSchedules.SelectedScheduleDetail = null;
                        vmSchedules.obcSchedules.Remove(vmSchedules.SelectedSchedule);
                        vmSchedules.SelectedSchedule = null;
                        break;
                    case "Exception":
                        vmConsole.fnConsoleMessageAdd(doc.Element("Response").Element("Return").Value + "=" + doc.Element("Response").Element("Message").Value);
                        break;
                    default:
                        // A reply other than success or Exception is shown in a message box, and
                        // the local lists stay as they were.
                        MessageBox.Show(doc.Element("Response").Element("Message").Value, doc.Element("Response").Element("Return").Value);
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedule, [ctxDeleteSchedule_Click()] --> " + ex.Message);

        }
        finally
        {
            form = null;
            doc = null;
        }
    }

    /// <summary>
    /// Deletes the selected rota on the server. On success it removes the rota's schedules, their
    /// detail rows, its assignments and the rota itself from the local collections.
    /// </summary>
    private async void ctxRotaDelete_Click(object sender, RoutedEventArgs e)
    {
        var form = new MultipartFormDataContent();
        var doc = new XDocument();

        try
        {
            if (vmRotas.SelectedRota == null)
            {
                MessageBox.Show("Please select (click on) a Rota first.", "Selection Error");
                return;
            }

            // The confirmation text tells the user that the rota's schedules and details go too.
            if (MessageBox.Show("Are you sure you want to delete this entry permanently?\r\n\r\nAll Schedule Details and Check Point Action for this Rota will be deleted as well.\r\n\r\nDelete Rota?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                form.Add(new StringContent(vmRotas.SelectedRota.AutoNumberRota), "txtAutoNumberRota");

                var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountRotaDelete", form);
                var sResponse = await response.Content.ReadAsStringAsync();

                doc = XDocument.Parse(sResponse);
                switch (doc.Element("Response").Element("Return").Value)
                {
                    case "success":
                        
                        //schedule and schedule details
                        if (vmSchedules.obcSchedules.Count > 0)
                        {
                            // Reverse walk over the schedules, so removing index i leaves the
                            // indices not yet visited in place.
                            for (int i = vmSchedules.obcSchedules.Count - 1; i >= 0; i--)
                            {
                                if (vmSchedules.obcSchedules[i].AutoNumberRota == vmRotas.SelectedRota.AutoNumberRota)
                                {
                                    if (vmSchedules.obcScheduleDeatails.Count > 0)
                                    {
                                        // Inner reverse walk removing each detail row of schedule
                                        // i. It reads obcSchedules[i] on every pass, so the
                                        // schedule must stay in the list until the RemoveAt just
                                        // after this loop.
                                        for (int j = vmSchedules.obcScheduleDeatails.Count - 1; j >= 0; j--)
                                        {
                                            if (vmSchedules.obcScheduleDeatails[j].AutoNumberSchedule == vmSchedules.obcSchedules[i].AutoNumberSchedule)
                                            {
                                                vmSchedules.obcScheduleDeatails.RemoveAt(j);
                                            }
                                        }
                                    }
                                    vmSchedules.obcSchedules.RemoveAt(i);
                                }
                            }
                        }
                        
                        
                        //assignment
                        if (vmRotaAssignment.obcRotaAssignment.Count > 0)
                        {
                            // Reverse walk removing each assignment whose rota number matches the
                            // deleted rota.
                            for(int i = vmRotaAssignment.obcRotaAssignment.Count - 1; i >= 0; i--)
                            {
                                if (vmRotaAssignment.obcRotaAssignment[i].AutoNumberRota == vmRotas.SelectedRota.AutoNumberRota)
                                {
                                    vmRotaAssignment.obcRotaAssignment.RemoveAt(i);
                                }
                            }
                        }
                        //rota
                        vmRotas.obcRotas.Remove(vmRotas.SelectedRota);
                        
                        // Selections pointing at removed items are cleared so the guards in the
                        // other handlers stop acting on them.
                        vmSchedules.SelectedScheduleDetail = null;
                        vmSchedules.SelectedSchedule = null;
                        vmRotas.SelectedRota = null;

                        break;
                    case "Exception":
                        vmConsole.fnConsoleMessageAdd(doc.Element("Response").Element("Return").Value + "=" + doc.Element("Response").Element("Message").Value);
                        break;
                    default:
                        // A reply other than success or Exception is shown in a message box, and
                        // nothing is removed locally.
                        MessageBox.Show(doc.Element("Response").Element("Message").Value, doc.Element("Response").Element("Return").Value);
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSchedule, [ctxRotaDelete_Click()] --> " + ex.Message);

        }
        finally
        {
            form = null;
            doc = null;
        }
    }
}
