/*
 * Code-behind for the home page, which lists field staff and shows the activity list of the
 * selected staff member. The data lives in shared collections on vmActivity: obcFieldPersonnel
 * holds one entry per username, and lisFieldActivities holds one activity collection per user,
 * found by the Username of its first element. fnActivityAlert parses an XML response and either
 * appends the activity to that user's collection or adds a new user with a new one-item
 * collection. The static methods reach the UI through oPageHome, so a PageHome must be constructed
 * before they are called. Other handlers start and stop the SignalR hub, log its state and show or
 * hide the live activities panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Zodiac.ViewModels;

namespace Zodiac.Views
{
    public partial class PageHome : Page
    {
        /// <summary>
        /// Set by the constructor to the latest instance; static methods use its Dispatcher and its
        /// activity list control.
        /// </summary>
        private static PageHome oPageHome;
        /// <summary>
        /// Pack URIs point at image resources inside the Zodiac assembly; being static, each image
        /// is loaded once and shared by every instance.
        /// </summary>
        private static BitmapImage oImageStart = new BitmapImage(new Uri("/Zodiac;component/Assets/Images/flash_on_100.png", UriKind.Relative));
        private static BitmapImage oImageStop = new BitmapImage(new Uri("/Zodiac;component/Assets/Images/flash_off_100.png", UriKind.Relative));

        public PageHome()
        {
            InitializeComponent();

            oPageHome = this;
            
            // The staff list reads the shared collection on vmActivity itself, so entries added
            // later by fnActivityAlert or the test button go into this same list.
            lisFieldStaff.ItemsSource = vmActivity.obcFieldPersonnel;
            // The page binds to the view model held on MainWindow, the same object whose
            // visibility properties the SignalR toggle and fnShowHideLiveActivities set.
            this.DataContext = MainWindow.oPageHomeViewModel;
        }

        private void oTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) { }

        // The following code is for testing the parsing of dummy activities, as well as testing the live chart.
        private void btnStartTimer_Click(object sender, RoutedEventArgs e)       
        {
            Models.FieldPersonnel oFieldPersonnel = new Models.FieldPersonnel();

            try
            {
                // vmActivity.iTimer makes each dummy entry distinct; its value prefixes the names
                // and it is raised by one at the end of each click.
                oFieldPersonnel.StaffUsername = vmActivity.iTimer.ToString() + " - Fendatra Evdelin";
                oFieldPersonnel.StaffDisplayName = vmActivity.iTimer.ToString() + " - Fendatra Evdelin";

                vmActivity.obcFieldPersonnel.Add(oFieldPersonnel);

                ObservableCollection<Models.Activity> oFieldActivities = new ObservableCollection<Models.Activity>();

                // Ten dummy activities share the staff member's username, which is what lets the
                // selection handler find this collection by its first element.
                for (int iActivity = 1; iActivity <= 10; iActivity++)
                {
                    Models.Activity oActivity = new Models.Activity();
                    oActivity.Username = vmActivity.iTimer.ToString() + " - Fendatra Evdelin";
                    oActivity.AuthenticationType = "Timer : " + vmActivity.iTimer.ToString() + " - Fendatra Evdelin - " + iActivity.ToString();

                    oFieldActivities.Add(oActivity);
                }

                vmActivity.lisFieldActivities.Add(oFieldActivities);

                // Only when iTimer is 1 is the activity list pointed at the first collection, so
                // something shows before any selection; later clicks leave the shown list alone.
                if (vmActivity.iTimer == 1)
                {
                    lisFieldStaffActivities.ItemsSource = vmActivity.lisFieldActivities[0];
                }

                oFieldActivities = null;

                // The counter is advanced last, so if an earlier step throws, the next click
                // reuses the same number.
                vmActivity.iTimer++;
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Exception -->  " + Ex.Message);
            }
            finally { oFieldPersonnel = null; }
        }
        
        private void lisFieldStaff_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is removed; with no selected item
            // nothing changes.
            if (lisFieldStaff.SelectedItem != null)
            {
                vmActivity.SelectedFieldPersonnel = (Models.FieldPersonnel)lisFieldStaff.SelectedItem;

                if (vmActivity.lisFieldActivities.Count > 0)
                {
                    for (int i = 0; i < vmActivity.lisFieldActivities.Count; i++)
                    {
                        // Collections are matched to staff by the Username of element 0; every
                        // collection built in this page gets at least one activity before it is
                        // added, so index 0 exists.
                        if (vmActivity.lisFieldActivities[i][0].Username == vmActivity.SelectedFieldPersonnel.StaffUsername)
                        {
                            lisFieldStaffActivities.ItemsSource = vmActivity.lisFieldActivities[i];
                            // The first matching collection is shown and the search stops there.
                            break;
                        }
                    }
                }
            }
        }
        
        private void btnClearData_Click(object sender, RoutedEventArgs e) { vmActivity.fnClearData(); }

        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            if (lisFieldStaff.SelectedItem != null)
            {
                // The selected staff member is stored on vmActivity here as well, before the
                // matching collection is searched.
                vmActivity.SelectedFieldPersonnel = (lisFieldStaff.SelectedItem as Models.FieldPersonnel);

                if (vmActivity.lisFieldActivities.Count > 0)
                {
                    for (int i = 0; i < vmActivity.lisFieldActivities.Count; i++)
                    {
                        if (vmActivity.lisFieldActivities[i][0].Username == vmActivity.SelectedFieldPersonnel.StaffUsername)
                        {
                            Models.Activity oActivity = new Models.Activity();
                            // The new entry's Username differs from the staff username, which does
                            // not affect lookup because only element 0 is compared.
                            oActivity.Username = vmActivity.iTimer.ToString() + " - New Entry";
                            // The number appended is the collection's count before the add, so a
                            // collection that already holds ten entries gets an entry ending in
                            // 10.
                            oActivity.AuthenticationType = "Timer : " + vmActivity.iTimer.ToString() + " - Fendatra Evdelin - " + vmActivity.lisFieldActivities[i].Count.ToString();

                            vmActivity.lisFieldActivities[i].Add(oActivity);
                            break;
                        }
                    }
                }
            }
        }

        internal static async Task fnActivityAlert(string sParam)
        {
            XDocument xDocResponse = new XDocument();
            bool hasFieldPersonel = false;

            try
            {
                // Parsing and all changes to the shared collections run through the page's
                // Dispatcher, so the lists bound to the controls are changed on the UI thread
                // whichever thread calls this.
                await oPageHome.Dispatcher.InvokeAsync(() =>
                {
                    xDocResponse = XDocument.Parse(sParam);

                    // The Return element must start with "success"; otherwise its text and the
                    // Message text are logged as "Return=Message". A missing element throws and is
                    // logged by the outer catch.
                    if (xDocResponse.Element("Response").Element("Return").Value.StartsWith("success"))
                    {
                        // Every tblPatrol row is collected, but only the first row is used below.
                        List<XElement> lisXElements = xDocResponse.Element("Response").Element("DocumentElement").Elements("tblPatrol").ToList(); // Get all elements

                        if (lisXElements.Count > 0)
                        {
                            XElement oItem = lisXElements[0];
                            
                            // Add or Update
                            if (vmActivity.obcFieldPersonnel.Count > 0)
                            {
                                // A linear scan by username sets hasFieldPersonel when the user
                                // already has a staff entry.
                                for (int i = 0; i < vmActivity.obcFieldPersonnel.Count; i++)
                                {
                                    if (vmActivity.obcFieldPersonnel[i].StaffUsername == oItem.Element("colUsername").Value)
                                    {
                                        hasFieldPersonel = true;
                                        break;
                                    }
                                }

                                // For a known user the activity is appended to the collection
                                // whose first element has the same username; if no collection
                                // matches, the row adds nothing.
                                if (hasFieldPersonel)
                                {
                                    if (vmActivity.lisFieldActivities.Count > 0)
                                    {
                                        for (int i = 0; i < vmActivity.lisFieldActivities.Count; i++)
                                        {
                                            if (vmActivity.lisFieldActivities[i][0].Username == oItem.Element("colUsername").Value)
                                            {
                                                Models.Activity oActivity = new Models.Activity();
                                                oActivity.AutoNumberStaffPatrol = oItem.Element("colAutoNumberStaffPatrol").Value;
                                                oActivity.Username = oItem.Element("colUsername").Value;
                                                oActivity.AuthenticationType = oItem.Element("colAuthenticationType").Value;
                                                oActivity.AutoNumberSite = oItem.Element("colAutoNumberSite").Value;
                                                oActivity.SiteName = oItem.Element("colSiteName").Value;
                                                oActivity.AutoNumberBlock = oItem.Element("colAutoNumberBlock").Value;
                                                oActivity.BlockName = oItem.Element("colBlockName").Value;
                                                oActivity.AutoNumberPoint = oItem.Element("colAutoNumberPoint").Value;
                                                oActivity.PointName = oItem.Element("colPointName").Value;
                                                // DateTime.Parse reads the text with the current
                                                // culture, and ToLongTimeString keeps only the time
                                                // of day in that culture's long time format; text
                                                // that does not parse throws and is logged by the
                                                // outer catch.
                                                oActivity.DateTimeInserted = DateTime.Parse(oItem.Element("colDateTimeInserted").Value).ToLongTimeString();
                                                oActivity.DateTimePhone = DateTime.Parse(oItem.Element("colDateTimePhone").Value).ToLongTimeString();

                                                vmActivity.lisFieldActivities[i].Add(oActivity);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A first row for this username adds a staff entry whose
                                    // display name is first name, a space, then last name.
                                    Models.FieldPersonnel oFieldPersonnel = new Models.FieldPersonnel();
                                    oFieldPersonnel.StaffUsername = oItem.Element("colUsername").Value;
                                    oFieldPersonnel.StaffDisplayName = oItem.Element("colFirstName").Value + " " + oItem.Element("colLastName").Value;

                                    vmActivity.obcFieldPersonnel.Add(oFieldPersonnel);

                                    // The new collection is seeded with this row's activity before
                                    // it is added, which keeps element 0 present for the username
                                    // lookups.
                                    ObservableCollection<Models.Activity> oFieldActivities = new ObservableCollection<Models.Activity>();
                                    Models.Activity oActivity = new Models.Activity();

                                    oActivity.AutoNumberStaffPatrol = oItem.Element("colAutoNumberStaffPatrol").Value;
                                    oActivity.Username = oItem.Element("colUsername").Value;
                                    oActivity.AuthenticationType = oItem.Element("colAuthenticationType").Value;
                                    oActivity.AutoNumberSite = oItem.Element("colAutoNumberSite").Value;
                                    oActivity.SiteName = oItem.Element("colSiteName").Value;
                                    oActivity.AutoNumberBlock = oItem.Element("colAutoNumberBlock").Value;
                                    oActivity.BlockName = oItem.Element("colBlockName").Value;
                                    oActivity.AutoNumberPoint = oItem.Element("colAutoNumberPoint").Value;
                                    oActivity.PointName = oItem.Element("colPointName").Value;
                                    oActivity.DateTimeInserted = DateTime.Parse(oItem.Element("colDateTimeInserted").Value).ToLongTimeString();
                                    oActivity.DateTimePhone = DateTime.Parse(oItem.Element("colDateTimePhone").Value).ToLongTimeString();

                                    oFieldActivities.Add(oActivity);

                                    vmActivity.lisFieldActivities.Add(oFieldActivities);

                                    oFieldPersonnel = null;
                                    oFieldActivities = null;
                                    oActivity = null;
                                }
                            }
                            else
                            {
                                // With no staff yet, the row is handled the same way as a new
                                // user: a staff entry plus a one-item collection.
                                Models.FieldPersonnel oFieldPersonnel = new Models.FieldPersonnel();
                                oFieldPersonnel.StaffUsername = oItem.Element("colUsername").Value;
                                oFieldPersonnel.StaffDisplayName = oItem.Element("colFirstName").Value + " " + oItem.Element("colLastName").Value;

                                vmActivity.obcFieldPersonnel.Add(oFieldPersonnel);
                                                
                                ObservableCollection<Models.Activity> oFieldActivities = new ObservableCollection<Models.Activity>();
                                Models.Activity oActivity = new Models.Activity();

                                oActivity.AutoNumberStaffPatrol = oItem.Element("colAutoNumberStaffPatrol").Value;
                                oActivity.Username = oItem.Element("colUsername").Value;
                                oActivity.AuthenticationType = oItem.Element("colAuthenticationType").Value;
                                oActivity.AutoNumberSite = oItem.Element("colAutoNumberSite").Value;
                                oActivity.SiteName = oItem.Element("colSiteName").Value;
                                oActivity.AutoNumberBlock = oItem.Element("colAutoNumberBlock").Value;
                                oActivity.BlockName = oItem.Element("colBlockName").Value;
                                oActivity.AutoNumberPoint = oItem.Element("colAutoNumberPoint").Value;
                                oActivity.PointName = oItem.Element("colPointName").Value;
                                oActivity.DateTimeInserted = DateTime.Parse(oItem.Element("colDateTimeInserted").Value).ToLongTimeString();
                                oActivity.DateTimePhone = DateTime.Parse(oItem.Element("colDateTimePhone").Value).ToLongTimeString();

                                oFieldActivities.Add(oActivity);

                                vmActivity.lisFieldActivities.Add(oFieldActivities);

                                oFieldPersonnel = null; 
                                oFieldActivities = null; 
                                oActivity = null;
                            }


                            // When this alert created the very first staff entry and its first
                            // activity, the activity list is pointed at that collection so it
                            // shows without a selection; later alerts leave the binding as it is.
                            if ((vmActivity.obcFieldPersonnel.Count == 1) && (vmActivity.lisFieldActivities[0].Count == 1))
                            {
                                oPageHome.lisFieldStaffActivities.ItemsSource = vmActivity.lisFieldActivities[0];
                            }
                        }
                    }
                    else { vmConsole.fnConsoleMessageAdd(xDocResponse.Element("Response").Element("Return").Value + "=" + xDocResponse.Element("Response").Element("Message").Value); }
                });
            }
            catch (Exception Ex) { vmConsole.fnConsoleMessageAdd("Exception in Zodiac, PageHome, [fnActivityAlert()] --> " + Ex.Message); }
            finally { xDocResponse = null; hasFieldPersonel = false; }
        }

        internal static async void fnSignalRStatus(string sParam)
        {
            XDocument xDocResponse = new XDocument();

            try
            {
                // A hub that was never created is reported the same way as one that is not
                // connected.
                if (Code.ZodiacClient.ZodiacHub == null)
                {
                    vmConsole.fnConsoleMessageAdd("Connection Closed");
                }
                else
                {
                    if (Code.ZodiacClient.ZodiacHub.State == Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected)
                    { vmConsole.fnConsoleMessageAdd("Connected to network."); }
                    else
                    { vmConsole.fnConsoleMessageAdd("Connection Closed"); }
                }

                // sParam is optional; with null only the connection state is logged, otherwise the
                // Return=Message pair from the XML follows it.
                if (sParam != null)
                {
                    xDocResponse = XDocument.Parse(sParam);

                    vmConsole.fnConsoleMessageAdd(xDocResponse.Element("Response").Element("Return").Value + "=" + xDocResponse.Element("Response").Element("Message").Value);
                }
                
            }
            catch (Exception Ex) { vmConsole.fnConsoleMessageAdd("Exception in Zodiac, PageHome, [fnSignalRStatus()] --> " + Ex.Message); }
            finally { xDocResponse = null; sParam = null; }
        }

        // This is a toggle button to start and stop the SignalR subscription.
        private async void btnStartStopSignalR_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reachability of the server is checked first; if it fails, only a status message
                // is written and the hub is left as it is.
                if (await Code.ZodiacClient.fnCheckConnection())
                {
                    // Three cases: no hub yet starts one, a connected hub is closed, and an
                    // existing hub in any other state is started again.
                    if (Code.ZodiacClient.ZodiacHub == null) 
                    {  
                        await Code.ZodiacClient.fnStartSignalR();
                        // The button visibilities swap only after the awaited call returns, so if
                        // starting throws, the buttons stay as they were and the error is logged.
                        MainWindow.oPageHomeViewModel.StartSignalR = Visibility.Collapsed;
                        MainWindow.oPageHomeViewModel.StopSignalR = Visibility.Visible;
                    }
                    else
                    {
                        if (Code.ZodiacClient.ZodiacHub.State == Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected)
                        {
                            await Code.ZodiacClient.fnCloseHub();
                            MainWindow.oPageHomeViewModel.StartSignalR = Visibility.Visible;
                            MainWindow.oPageHomeViewModel.StopSignalR = Visibility.Collapsed;
                        }
                        else
                        {
                            await Code.ZodiacClient.fnStartSignalR();
                            MainWindow.oPageHomeViewModel.StartSignalR = Visibility.Collapsed;
                            MainWindow.oPageHomeViewModel.StopSignalR = Visibility.Visible;
                        }
                    }
                }
                else 
                { Code.ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again."); }
            }
            catch (Exception Ex) { vmConsole.fnConsoleMessageAdd("Exception in Zodiac, PageHome, [btnStartStopSignalR_Click()] --> " + Ex.Message); }
        }

        // We check for the email address to determine if it's a supervisor who has logged in.
        internal static async Task fnShowHideLiveActivities()
        {
            
            // The panel shows only when EmailAddress is non-empty and has no "@": "abc" makes it
            // visible, while "" or "a@b" collapses it.
            if (String.IsNullOrEmpty(vmClientLogin.EmailAddress))
            {
                // Visibility is set through the page's Dispatcher because the view model property
                // is bound to a UI element.
                await oPageHome.Dispatcher.InvokeAsync(() => { MainWindow.oPageHomeViewModel.LiveActivitiesVisibility = Visibility.Collapsed; });
            }
            else
            {
                if (vmClientLogin.EmailAddress.Contains("@"))
                { 
                    await oPageHome.Dispatcher.InvokeAsync(() => { MainWindow.oPageHomeViewModel.LiveActivitiesVisibility = Visibility.Collapsed; });
                }
                else 
                {
                    await oPageHome.Dispatcher.InvokeAsync(() => { MainWindow.oPageHomeViewModel.LiveActivitiesVisibility = Visibility.Visible; });
                }
            }
            
        }

    }
}
