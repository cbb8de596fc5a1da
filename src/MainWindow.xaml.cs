/*
 * Hosts the application's main window. It prepares per-user data files under the roaming AppData
 * folder, reads board and processor identifiers into vmLicense, and sends every menu, ribbon and
 * list click either to a page in the fraCurrentPage frame or to an owned modal dialog. A static
 * reference set in the constructor lets static helpers such as fnLoginState, fnStatusMessageWrite
 * and the basket arrows reach this window's controls. fnNavigate, fnGoBack, fnGoToRoot and
 * fnShowDialog instead find the window by scanning Application.Current.Windows. Logging off wipes
 * the stored credential payload and the shared static view-model data, returns the frame to its
 * first page and hides the role-specific ribbon parts, while each navigation raises
 * fraCurrentPage_Navigated to set the ribbon title and command group. The CA1416 platform warning
 * is silenced for the whole file because it uses Windows-only APIs such as WMI.
 */
#pragma warning disable CA1416

using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Management;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Menus;
using Zodiac.ViewModels;
using Zodiac.Views;
using Zodiac.Views.Dialogs;

namespace Zodiac
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set by the constructor and read by the static helpers fnLoginState,
        /// fnStatusMessageWrite, fnArrowStaffBasketShow and fnArrowProductBasketShow. Calling any
        /// of them before a MainWindow has been constructed throws a NullReferenceException. If
        /// more than one MainWindow is created, this field points at the most recent one.
        /// </summary>
        private static MainWindow oMainWindow;
        /// <summary>
        /// Created in Window_Loaded only when the bulletin board version passes its check.
        /// Otherwise it stays null, so the Tick handler is attached at most once per load.
        /// </summary>
        internal DispatcherTimer oTimerBulletingBoard;

        /// <summary>
        /// Roaming AppData path plus ZodiacPro, assigned in the constructor. The three paths below
        /// are built from it, so all four are null until a MainWindow has been constructed.
        /// </summary>
        public static string FolderData { get; set; }
        /// <summary>
        /// Cache subfolder of FolderData. Its subfolders are removed at each start-up, and the path
        /// is handed to the four payment view models as their CacheFolder.
        /// </summary>
        public static string FolderWebCache { get; set; }
        /// <summary>
        /// Paths of the XML files that fnCreateFolders seeds when they are missing. menLogOff_Click
        /// later rewrites the PayLoad element of CredentialData.
        /// </summary>
        public static string LicenseData { get; set; }
        public static string CredentialData { get; set; }

        /// <summary>
        /// Shared view models created once when the class is first used, so every piece of code
        /// reaching them through these fields sees the same instance. The constructor gives the
        /// four payment view models below the cache folder path, but not this home one.
        /// </summary>
        internal static vmPageHomeViewModel oPageHomeViewModel = new vmPageHomeViewModel();
        internal static vmPageLicenseBuyNowViewModel oPageLicenseBuyNowViewModel = new vmPageLicenseBuyNowViewModel();
        internal static vmPageLicenseExtendBuyNowViewModel oPageLicenseExtendBuyNowViewModel = new vmPageLicenseExtendBuyNowViewModel();
        internal static vmPageProductOrderCheckOutViewModel oPageProductOrderCheckOutViewModel = new vmPageProductOrderCheckOutViewModel();
        internal static vmPageStaffOrderPayNowViewModel oPageStaffOrderPayNowViewModel = new vmPageStaffOrderPayNowViewModel();

        /// <summary>
        /// Runs all start-up steps inside one try block, so an exception at any step skips every
        /// step after it and is only written to the console log. InitializeComponent must come
        /// first because the named controls used below do not exist before it. The data folder must
        /// exist before fnCreateFolders writes files into it, and the cache path is assigned to the
        /// view models before PageHome is shown.
        /// </summary>
        public MainWindow()
        {
            try
            {
                InitializeComponent();

                // Stored right after InitializeComponent so the static helpers can reach this
                // window's controls from then on.
                MainWindow.oMainWindow = this;

                // The two list boxes show whatever vmMenus holds in these static collections;
                // logging off clears obcMenu.
                lisMenu.ItemsSource = vmMenus.obcMenu;
                lisMenuBase.ItemsSource = vmMenus.obcMenuBase;

                vmMenus.fnMenuGetBase();

                // Fills the vmLicense hardware fields before any licence file is touched. A WMI
                // failure is logged inside fnGetSerials, and start-up carries on.
                fnGetSerials();

                FolderData = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ZodiacPro");

                if (!System.IO.Directory.Exists(FolderData))
                    System.IO.Directory.CreateDirectory(FolderData);

                LicenseData = System.IO.Path.Combine(FolderData, "License.xml");
                CredentialData = System.IO.Path.Combine(FolderData, "Cred.xml");

                FolderWebCache = System.IO.Path.Combine(FolderData, "Cache");

                // An existing cache keeps its top-level files; only its subfolders, with
                // everything inside them, are deleted.
                if (!System.IO.Directory.Exists(FolderWebCache))
                    System.IO.Directory.CreateDirectory(FolderWebCache);
                else
                {
                    // Delete all cache content.
                    foreach (string sFolder in System.IO.Directory.GetDirectories(FolderWebCache))
                        System.IO.Directory.Delete(sFolder, true);
                }

                // Seeds License.xml and Cred.xml only when they are missing, so existing files
                // keep their contents across restarts.
                fnCreateFolders();

                oPageLicenseBuyNowViewModel.CacheFolder = FolderWebCache;
                oPageLicenseExtendBuyNowViewModel.CacheFolder = FolderWebCache;
                oPageProductOrderCheckOutViewModel.CacheFolder = FolderWebCache;
                oPageStaffOrderPayNowViewModel.CacheFolder = FolderWebCache;

                // PageHome becomes the first entry in the frame's journal, and fnGoToRoot walks
                // back towards it.
                fraCurrentPage.Navigate(new PageHome());

                ZodiacClient.fnStartUpB();

                gifArrowRight.Image = Zodiac.Properties.Resources.ezgif_com_crop_2;

                NFCUtil.read_dll_version();

            }
            catch (Exception ex)
            {
                // Every start-up failure ends here, so the constructor itself does not throw, and
                // later steps such as navigation may not have run.
                vmConsole.fnConsoleMessageAdd("Exception in ZodiacClient, MainWindow, [MainWindow()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Schedules the bulletin board to open five seconds after the window has loaded. The
        /// comparison is with String.Empty only, so a null colVersion also starts the timer.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (vmBulletingBoard.colVersion != String.Empty)
                {
                    oTimerBulletingBoard = new DispatcherTimer();
                    oTimerBulletingBoard.Interval = TimeSpan.FromSeconds(5);
                    oTimerBulletingBoard.Tick += oTimerBulletingBoard_Tick;
                    oTimerBulletingBoard.Start();
                }
                
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [Window_Loaded()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Stops the timer before showing the board. ShowDialog blocks until the board closes and
        /// its loop keeps pumping ticks, so a running timer would open another board every five
        /// seconds.
        /// </summary>
        private void oTimerBulletingBoard_Tick(object sender, EventArgs e)
        {
            try
            {
                // Nothing in this class restarts the timer, so the board opens once per window
                // load.
                oTimerBulletingBoard.Stop();

                // With this window as Owner, the board stays above it and closes along with it.
                WinBulletingBoard oWinBulletingBoard = new WinBulletingBoard() { Owner = this };
                oWinBulletingBoard.ShowDialog();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in ZodiacClient, MainWindow, [oTimerBulletingBoard_Tick()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Queries WMI for the baseboard manufacturer and product and the processor ID, and appends
        /// each trimmed value to the matching vmLicense field. When there are several instances,
        /// their values are joined with no separator: two processors reporting IDs A and B add AB
        /// to CPUSerial. Because values are appended and not assigned, a second call would add them
        /// again to whatever the fields already hold.
        /// </summary>
        private void fnGetSerials()
        {

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_BaseBoard");

                // Value.ToString() throws when WMI reports a null property. The catch then logs
                // it, and the remaining queries in this method are skipped.
                foreach (ManagementObject managementObject in managementClass.GetInstances())
                    vmLicense.MotherboardManufacturer += managementObject.Properties["Manufacturer"].Value.ToString().Trim();

                // Queries Win32_BaseBoard a second time, here for the Product property.
                ManagementClass mc = new ManagementClass("Win32_BaseBoard");

                foreach (ManagementObject mo in mc.GetInstances())
                    vmLicense.MotherboardProduct += mo.Properties["Product"].Value.ToString().Trim();

                ManagementClass managementClassCPU = new ManagementClass("win32_processor");

                foreach (ManagementObject managementObjectCPU in managementClassCPU.GetInstances())
                    vmLicense.CPUSerial += managementObjectCPU.Properties["processorID"].Value.ToString().Trim();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in ZodiacClient, MainWindow, [fnGetSerials()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Creates files, not folders. For each of License.xml and Cred.xml that is missing, it
        /// parses the bundled XML template, replaces the text of the root's PayLoad element with
        /// the bundled payload passed through ZodiacClient.fnEncrypt, and writes the result. Files
        /// that already exist are left untouched.
        /// </summary>
        private void fnCreateFolders()
        {
            XDocument xLicense = new XDocument();
            XDocument xCred = new XDocument();

            try
            {
                if (!System.IO.File.Exists(LicenseData))
                {
                    // File.Create leaves an empty file, and its handle is disposed at once so
                    // AppendAllText can open the file. If the parse or encryption below then
                    // fails, the empty file remains and is skipped on later starts because it
                    // already exists.
                    System.IO.File.Create(LicenseData).Dispose();

                    xLicense = XDocument.Parse(Zodiac.Properties.Resources.license);
                    // Element("PayLoad") returns null when the template root has no such child.
                    // Setting Value then throws, and the catch logs it.
                    xLicense.Root.Element("PayLoad").Value = ZodiacClient.fnEncrypt(Zodiac.Properties.Resources.license_payload);

                    System.IO.File.AppendAllText(LicenseData, xLicense.ToString());
                }

                if (!System.IO.File.Exists(CredentialData))
                {
                    System.IO.File.Create(CredentialData).Dispose();

                    xCred = XDocument.Parse(Zodiac.Properties.Resources.cred);
                    xCred.Root.Element("PayLoad").Value = ZodiacClient.fnEncrypt(Zodiac.Properties.Resources.cred_payload);

                    System.IO.File.AppendAllText(CredentialData, xCred.ToString());
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in ZodiacClient, MainWindow, [fnCreateFolders()] --> " + ex.Message);
            }
            finally
            {
                xLicense = null;
                xCred = null;
            }
        }

        /// <summary>
        /// Maps the MenuPage string of the clicked vmMenus item to a page. The match is exact and
        /// case-sensitive, and unknown strings do nothing. PageHome is reached by walking the frame
        /// back with fnGoToRoot rather than pushing a new PageHome, and PageExit shuts the
        /// application down.
        /// </summary>
        private void lisMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var oListView = (sender as ListView);
                var oSelectedMenu = (oListView?.SelectedItem as vmMenus);

                // oSelectedMenu is null when the selection has just been cleared. The switch value
                // is then null and matches no case.
                switch (oSelectedMenu?.MenuPage)
                {
                    case "PageHome":
                        // fnGoToRoot is not awaited, so this handler returns while the back steps
                        // are still queued on the dispatcher.
                        fnGoToRoot();
                        break;
                    case "PageSite":
                        fraCurrentPage.Navigate(new PageSite());
                        break;
                    case "PageStaff":
                        fraCurrentPage.Navigate(new PageStaff());
                        break;
                    case "PageBlock":
                        fraCurrentPage.Navigate(new PageBlock());
                        break;
                    case "PagePoint":
                        fraCurrentPage.Navigate(new PagePoints());
                        break;
                    case "PageSchedule":
                        fraCurrentPage.Navigate(new PageSchedules());
                        break;
                    case "PageExit":
                        Application.Current.Shutdown();
                        break;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Clearing the selection raises this event again with nothing selected, which the
                // switch ignores. Without it, clicking the item that is already selected would
                // raise no SelectionChanged and do nothing.
                lisMenu.SelectedItem = null;
            }
        }

        /// <summary>
        /// Same pattern as lisMenu_SelectionChanged for the account, settings and about entries of
        /// the base menu, including clearing the selection afterwards so an entry can be picked
        /// again.
        /// </summary>
        private void lisMenuBase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var oListView = (sender as ListView);
                var oSelectedMenu = (oListView?.SelectedItem as vmMenus);

                switch (oSelectedMenu?.MenuPage)
                {
                    case "PageAccount":
                        fraCurrentPage.Navigate(new PageAccount());
                        break;
                    case "PageSettings":
                        fraCurrentPage.Navigate(new PageSettings());
                        break;
                    case "PageAbout":
                        fraCurrentPage.Navigate(new PageAbout());
                        break;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                lisMenuBase.SelectedItem = null;
            }
        }

        /// <summary>
        /// Navigates the frame of every open MainWindow to the given page, with no break after the
        /// first match. When called without await, as most handlers here do, the method returns at
        /// its first await and the navigation runs later from the dispatcher queue. Exceptions are
        /// logged, not passed on.
        /// </summary>
        internal static async Task fnNavigate(Page oPage)
        {
            try
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(MainWindow))
                    {
                        // Dispatcher.CurrentDispatcher belongs to the calling thread. When the
                        // call comes from the UI thread, as the handlers in this class do, that is
                        // the window's own dispatcher.
                        await Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                        {
                            (window as MainWindow).fraCurrentPage.Navigate(oPage);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in MainWindow, [fnNavigate()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Steps the frame of each MainWindow back one journal entry, and does nothing when there
        /// is no earlier page. There is no try block, so an exception surfaces only through the
        /// returned Task.
        /// </summary>
        public static async Task fnGoBack()
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(MainWindow))
                {
                    await Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                    {
                        Frame oFrameCurrent = (window as MainWindow).fraCurrentPage;

                        if (oFrameCurrent.CanGoBack)
                            oFrameCurrent.GoBack();
                        });
                }
            }

        }

        /// <summary>
        /// Walks the first MainWindow's frame back one entry at a time until CanGoBack is false,
        /// capped at 50 steps. With 60 entries behind the current page, 10 remain after it returns.
        /// Each GoBack runs through the dispatcher and is awaited before the loop checks again, and
        /// the outer break stops the scan after the first MainWindow.
        /// </summary>
        public static async Task fnGoToRoot()
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(MainWindow))
                {
                    Frame oFrameCurrent = (window as MainWindow).fraCurrentPage;

                    for (int iPage = 0; iPage < 50; iPage++)
                    { 
                        if (oFrameCurrent.CanGoBack)
                        {
                            await Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                            {
                                 oFrameCurrent.GoBack();
                            });
                        }
                        else
                        {
                            break;
                        }
                    }

                    break;
                }
            }
        }

        private void menLogon_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageLogin());
        }

        private void menChangePassword_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageChangePassword());
        }

        /// <summary>
        /// Logs off in a fixed order. It overwrites the stored credentials, clears the shared login
        /// fields and cached view-model data, hides the client and staff ribbon parts, and closes
        /// the hub. It then returns the frame to its root, shows PageHome, waits one second, shows
        /// PageLogin and finally switches the menus with fnLoginState. An exception stops the
        /// remaining steps and is logged.
        /// </summary>
        private async void menLogOff_Click(object sender, RoutedEventArgs e)
        {
            XDocument xCredentialDocument = new XDocument();
            String sText = "";

            try
            {
                // Only an existing credential file is rewritten. When it is missing, the in-memory
                // state below is still cleared.
                if (File.Exists(CredentialData))
                {
                    // The replacement payload is a Login element with empty email address and
                    // password, encrypted with ZodiacClient.fnEncrypt as fnCreateFolders does for
                    // the first payload. SetElementValue replaces PayLoad's value, or adds the
                    // element if the root has none.
                    sText = "<Login><EmailAddress></EmailAddress><Password></Password></Login>";

                    xCredentialDocument = XDocument.Load(MainWindow.CredentialData);

                    sText = ZodiacClient.fnEncrypt(sText);

                    xCredentialDocument.Root.SetElementValue("PayLoad", sText);

                    xCredentialDocument.Save(MainWindow.CredentialData);
                }

                // Clearing these shared static fields removes the previous login's sites, blocks,
                // points, staff, rotas and schedules from memory. The LoadedBefore flags go back
                // to false along with the collections they belong to.
                vmClientLogin.ClientID = String.Empty;
                vmClientLogin.EmailAddress = String.Empty;
                vmClientLogin.Password = String.Empty;
                vmClientLogin.Key = String.Empty;
                ZodiacClient.IsAuthenticated = false;
                // Empties the main menu list bound in the constructor; the base menu list is left
                // as it is.
                vmMenus.obcMenu.Clear();

                vmActivity.fnClearData();
                vmAuthenticationType.lisAuthenticationTypes.Clear();
                vmConsole.obcConsoleMessage.Clear();
                vmBlocks.obcBlocks.Clear();
                vmBlocks.obcSites.Clear();
                vmBlocks.SelectedBlock = null;
                vmBlocks.SelectedSite = null;
                vmOrderDetails.obcOrderDetails.Clear();
                vmOrderDetails.obcSelectedOrderDetails.Clear();
                vmOrderDetails.SelectOrderDetails = null;
                vmPoints.PointLoadedBefore = false;
                vmPoints.SelectedPoint = null;
                vmPoints.SelectedBlock = null;
                vmPoints.SelectedSite = null;
                vmPoints.obcPoints.Clear();
                vmPoints.obcBlocks.Clear();
                vmPoints.obcSites.Clear();
                vmRotaAssignment.obcRotaAssignment.Clear();
                vmRotaAssignment.SelectedRotaAssignment = null;
                vmRotas.obcRotas.Clear();
                vmRotas.SelectedRota = null;
                vmRotas.lisRotaFrequency.Clear();
                vmSchedules.obcSchedules.Clear();
                vmSchedules.SelectedSchedule = null;
                vmSchedules.obcScheduleDeatails.Clear();
                vmSites.bSiteLoadedBefore = false;
                vmSites.obcSites.Clear();
                vmSites.SelectedSite = null;
                vmStaffs.obcStaffs.Clear();
                vmStaffs.bStaffPageLoaddedBefore = false;
                vmStaffs.lisManagers.Clear();
                vmStaffs.lisRoles.Clear();
                vmStaffs.obcStaffRota.Clear();
                vmStaffs.obcSelectedStaff.Clear();
                vmStaffs.SelectedStaffRota = null;
                vmStaffs.SelectedStaff = null;
                vmWeekDay.lisWeekDay.Clear();

                ribApplicationMenuClient.Visibility = Visibility.Collapsed;
                ribHomeTabClient.Visibility = Visibility.Collapsed;
                ribHomeTabStaff.Visibility = Visibility.Collapsed;

                // Close hub connection [SignalR].
                ZodiacClient.fnCloseHub();

                // fnGoToRoot is awaited so the journal is back at its first page before PageHome
                // is pushed. The two fnNavigate calls are not awaited, and the one-second delay
                // separates PageHome from PageLogin.
                await fnGoToRoot();
                fnNavigate(new PageHome());
                await PageHome.fnShowHideLiveActivities();
                await Task.Delay(1000);
                fnNavigate(new PageLogin());
                // fnLoginState works through the static oMainWindow, not through this instance, to
                // switch the menus.
                fnLoginState("LoggedOff");

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [menLogOff_Click()] --> " + ex.Message);
            }
            finally 
            {
                sText = null;
            }
        }

        private async void menSetPasswordWithPinCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returning to the root first means the requested page is pushed just above the
                // first journal entry, unless more than 50 back steps were needed.
                await fnGoToRoot();
                fnNavigate(new PageSetPasswordWithPin());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [menSetPasswordWithPinCode_Click()] --> " + ex.Message);
            }
        }

        private async void menCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same root-then-push sequence for account creation.
                await fnGoToRoot();
                fnNavigate(new PageCreateAccount());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [menCreateAccount_Click()] --> " + ex.Message);
            }
        }

        private async void menChangeEmailAddress_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same root-then-push sequence for the email address change request.
                await fnGoToRoot();
                fnNavigate(new PageChangeEmailAddressRequest());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [menChangeEmailAddress_Click()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Makes the first MainWindow the owner and blocks until the dialog closes. Any exception
        /// is logged, and if no MainWindow is open, the dialog is never shown.
        /// </summary>
        public static void fnShowDialog(Window wWindowDialog)
        {
            try
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(MainWindow))
                    {
                        wWindowDialog.Owner = window;
                        wWindowDialog.ShowDialog();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [fnShowDialog()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Switches the Account menu and the ribbon between the logged-in and logged-off layouts;
        /// any other sState value changes nothing. A client login gets the client application menu,
        /// the client home tab and a 40-pixel status row, while a staff login gets the staff home
        /// tab and a status row of height 0. The catch only rethrows, so exceptions reach the
        /// caller, including the NullReferenceException raised when no MainWindow has been
        /// constructed.
        /// </summary>
        internal static void fnLoginState(String sState)
        {
            try
            {
                switch (sState)
                {
                    case "LoggedIn":
                        oMainWindow.menLoggedIn.Visibility = Visibility.Visible;
                        oMainWindow.menLoggedOff.Visibility = Visibility.Collapsed;

                        // Check if it is client [true] or staff [false].
                        if (vmClientLogin.EmailAddress.Contains("@"))
                        {
                            oMainWindow.ribApplicationMenuClient.Visibility = Visibility.Visible;
                            oMainWindow.ribHomeTabClient.Visibility = Visibility.Visible;
                            oMainWindow.ribHomeTabClient.Focus();
                            oMainWindow.ribHomeTabClient.IsSelected = true;

                            oMainWindow.stbMain.Visibility = Visibility.Visible;
                            // The height of MainGrid row 2 is set together with stbMain's
                            // visibility: 40 when the status bar is shown and 0 when it is
                            // collapsed.
                            oMainWindow.MainGrid.RowDefinitions[2].Height = new GridLength(40);
                        }
                        else
                        {
                            oMainWindow.ribApplicationMenuClient.Visibility = Visibility.Collapsed;
                            oMainWindow.ribHomeTabStaff.Visibility = Visibility.Visible;
                            oMainWindow.ribHomeTabStaff.Focus();
                            oMainWindow.ribHomeTabStaff.IsSelected = true;

                            oMainWindow.stbMain.Visibility = Visibility.Collapsed;
                            oMainWindow.MainGrid.RowDefinitions[2].Height = new GridLength(0);
                        }

                        break;
                    // Logging off swaps the Account menu back to Log On, and hides both role tabs,
                    // the client application menu and the status bar row.
                    case "LoggedOff":
                        oMainWindow.menLoggedIn.Visibility = Visibility.Collapsed;
                        oMainWindow.menLoggedOff.Visibility = Visibility.Visible;

                        // Collapsed.
                        oMainWindow.ribApplicationMenuClient.Visibility = Visibility.Collapsed;
                        oMainWindow.ribHomeTabClient.Visibility = Visibility.Collapsed;
                        oMainWindow.ribHomeTabStaff.Visibility = Visibility.Collapsed;

                        oMainWindow.stbMain.Visibility = Visibility.Collapsed;
                        oMainWindow.MainGrid.RowDefinitions[2].Height = new GridLength(0);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void btnBasket_Click(object sender, RoutedEventArgs e)
        {
            // fnNavigate is not awaited, so the click returns before the navigation runs.
            fnNavigate(new PageBasket());
        }

        /// <summary>
        /// Shows or hides the basket animation host on every open MainWindow. Only the exact
        /// lowercase strings "show" and "hide" do anything. The method is async void with its
        /// exceptions caught inside, so callers cannot await it.
        /// </summary>
        internal async static void fnAnimateBasket(String sAction)
        {
            try
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(MainWindow))
                    {

                        switch (sAction)
                        {
                            case "show":
                                (window as MainWindow).winFormBasketAnim.Visibility = Visibility.Visible;
                                break;
                            case "hide":
                                (window as MainWindow).winFormBasketAnim.Visibility = Visibility.Collapsed;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [fnAnimateBasket()] --> " + ex.Message);
            }
        }

        private void menSettings_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageSettings());
        }

        private void ribbtnHome_Click(object sender, RoutedEventArgs e)
        {
            // Goes back through the journal rather than pushing a new PageHome. The returned Task
            // is not awaited.
            fnGoToRoot();
        }

        private void ribbtnSites_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageSite());
        }

        private void ribbtnBlocks_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageBlock());
        }

        private void ribbtnPoints_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PagePoints());
        }

        private void ribbtnStaffs_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageStaff());
        }

        private void ribbtnSchedule_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageSchedules());
        }

        private void ribbtnHelp_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageHelp());
        }

        private void ribbtnBack_Click(object sender, RoutedEventArgs e)
        {
            // Moves one page back when the frame's journal has an earlier entry.
            fnGoBack();
        }

        private void ribbtnAbout_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageAbout());
        }

        private void ribbtnTabHelp_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageHelp());
        }

        private void MenuItem_LogOff_Click(object sender, RoutedEventArgs e)
        {
            // Runs the full log-off sequence. Because menLogOff_Click is async void, this returns
            // at its first await.
            menLogOff_Click(sender, e);
        }

        private void MenuItem_ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageChangePassword());
        }

        private async void MenuItem_ChangeEmailAddress_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await fnGoToRoot();
                fnNavigate(new PageChangeEmailAddressRequest());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [MenuItem_ChangeEmailAddress_Click()] --> " + ex.Message);
            }
        }

        private void MenuItem_AccountSettings_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new PageSettings());
        }

        private void ribbtn_Staff_Staffs_Click(object sender, RoutedEventArgs e)
        {
            // Uses the StaffViews page classes. fraCurrentPage_Navigated matches by short type
            // name, so these pages get the same titles as the client PageStaff and PageSchedules.
            fraCurrentPage.Navigate(new Views.StaffViews.PageStaff());
        }

        private void ribbtn_Staff_Schedule_Click(object sender, RoutedEventArgs e)
        {
            fraCurrentPage.Navigate(new Views.StaffViews.PageSchedules());
        }

        private async void ribbtnClientProducts_Click(object sender, RoutedEventArgs e)
        {
            // Products and the product basket are opened one step above the root page, like the
            // account menu items.
            await fnGoToRoot();
            fnNavigate(new PageProducts());
        }

        private async void ribbtnProductBasket_Click(object sender, RoutedEventArgs e)
        {
            await fnGoToRoot();
            fnNavigate(new PageProductOrder());
        }

        private async void ribbtn_LogOff_Click(object sender, RoutedEventArgs e)
        {
            // Close hub connection [SignalR].
            await ZodiacClient.fnCloseHub();

            menLogOff_Click(sender, e);
        }

        private void ribbtn_My_Details_Click(object sender, RoutedEventArgs e)
        {
            // Pushes on top of the current page without first returning to the root.
            fnNavigate(new Views.StaffViews.PageMyDetails());
        }

        private void ribbtnStaffBasket_Click(object sender, RoutedEventArgs e)
        {
            fnNavigate(new PageBasket());
        }

        /// <summary>
        /// Runs after every navigation of the frame, including the back steps from fnGoBack and
        /// fnGoToRoot. All five command groups are collapsed first, so at most one is visible
        /// afterwards. The switch then sets the ribbon title from the page's type name and shows
        /// the matching group. An unlisted type keeps the previous title.
        /// </summary>
        private void fraCurrentPage_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            try
            {
                GroupCommandsStaff.Visibility = Visibility.Collapsed;
                GroupCommandsBlock.Visibility = Visibility.Collapsed;
                GroupCommandsSite.Visibility = Visibility.Collapsed;
                GroupCommandsPoint.Visibility = Visibility.Collapsed;
                GroupCommandsStaffStaff.Visibility = Visibility.Collapsed;

                // GetType().Name has no namespace, so Views.PageStaff and
                // Views.StaffViews.PageStaff both match "PageStaff". If the frame has no content,
                // GetType throws, the catch logs it and all groups stay collapsed.
                switch (fraCurrentPage.Content.GetType().Name)
                {
                    case "PageAbout":
                        Ribbon.Title = "About";
                        break;
                    case "PageAccount":
                        Ribbon.Title = "Account";
                        break;
                    case "PageActivateAccount":
                        Ribbon.Title = "Activate Account";
                        break;
                    case "PageActivateLicense":
                        Ribbon.Title = "Activate License";
                        break;
                    case "PageBasket":
                        // PageBasket is titled Staff Basket, while PageProductOrder further down
                        // is titled Product Basket.
                        Ribbon.Title = "Staff Basket";
                        break;
                    case "PageBlock":
                        Ribbon.Title = "Block";
                        GroupCommandsBlock.Visibility = Visibility.Visible;
                        break;
                    case "PageChangeEmailAddressRequest":
                        Ribbon.Title = "Change Email Address Request";
                        break;
                    case "PageChangeEmailAddressWithPinCode":
                        Ribbon.Title = "Change Email Address With Pin Code";
                        break;
                    case "PageChangePassword":
                        Ribbon.Title = "Change Password";
                        break;
                    case "PageConsole":
                        Ribbon.Title = "Console";
                        break;
                    case "PageCreateAccount":
                        Ribbon.Title = "Create Account";
                        break;
                    case "PageForgottenPassword":
                        Ribbon.Title = "Forgotten Password";
                        break;
                    case "PageHelp":
                        Ribbon.Title = "Help";
                        break;
                    case "PageHome":
                        Ribbon.Title = "Home";
                        break;
                    case "PageLicenseBuyNow":
                        Ribbon.Title = "License Buy Now";
                        break;
                    case "PageLicenseExtendBuyNow":
                        Ribbon.Title = "License Extend Buy Now";
                        break;
                    case "PageLicenseExtendPresent":
                        Ribbon.Title = "License Extend";
                        break;
                    case "PageLicensePresent":
                        Ribbon.Title = "License Present";
                        break;
                    case "PageLogin":
                        Ribbon.Title = "Login";
                        break;
                    case "PageNoLicense":
                        Ribbon.Title = "No License";
                        break;
                    case "PagePoints":
                        Ribbon.Title = "Points";
                        GroupCommandsPoint.Visibility = Visibility.Visible;
                        break;
                    case "PageProductOrder":
                        Ribbon.Title = "Product Basket";
                        break;
                    case "PageProductOrderCheckOut":
                        Ribbon.Title = "Product Order Check Out";
                        break;
                    case "PageProducts":
                        Ribbon.Title = "Products";
                        break;
                    case "PageSchedules":
                        Ribbon.Title = "Schedule";
                        break;
                    case "PageSetPasswordWithPin":
                        Ribbon.Title = "Set Password With Pin";
                        break;
                    case "PageSettings":
                        Ribbon.Title = "Settings";
                        break;
                    case "PageSite":
                        Ribbon.Title = "Site";
                        GroupCommandsSite.Visibility = Visibility.Visible;
                        break;
                    case "PageStaff":
                        Ribbon.Title = "Staff";

                        // Check if it is client [true] or staff [false].
                        if (vmClientLogin.EmailAddress.Contains("@"))
                        {
                            // A staff login gets the StaffStaff group instead. A null EmailAddress
                            // throws here, and the catch leaves both groups collapsed.
                            GroupCommandsStaff.Visibility = Visibility.Visible;
                            GroupCommandsStaffStaff.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            GroupCommandsStaff.Visibility = Visibility.Collapsed;
                            GroupCommandsStaffStaff.Visibility = Visibility.Visible;
                        }

                        break;
                    case "PageStaffOrderPayNow":
                        Ribbon.Title = "Staff Order Pay Now";
                        break;
                    case "PageMyDetails":
                        Ribbon.Title = "My Details";
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [fraCurrentPage_Navigated()] --> " + ex.Message);
            }
        }

        private void ribbtnStaffAddNew_Click(object sender, RoutedEventArgs e)
        {
            // Opens the add dialog without checking any selection, unlike the edit handlers below.
            fnShowDialog(new WinStaffAddNew());
        }

        private void ribbtnStaffEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Editing needs vmStaffs.SelectedStaff. Without one, a message box is shown and no
                // dialog is created.
                if (vmStaffs.SelectedStaff == null)
                    MessageBox.Show("Please select the staff account you want to modify.", "Not Selected");
                else
                    fnShowDialog(new WinStaffEdit());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [ribbtnStaffEdit_Click()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Puts a one-year extension for the selected staff member into the basket. The form fields
        /// carry the logged-in email address and password, the selected staff username and a fixed
        /// year count of 1, and are handed to vmStaffs.fnStaffAddToBasket.
        /// </summary>
        private async void ribbtnStaffExtend_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection oNameValueCollection = new NameValueCollection();

            try
            {
                if (vmStaffs.SelectedStaff == null)
                {
                    MessageBox.Show("Please select the staff account you want to modify.", "Not Selected");
                    return;
                }

                oNameValueCollection.Add("txtEmailAddress", vmClientLogin.EmailAddress);
                oNameValueCollection.Add("txtPassword", vmClientLogin.Password);
                oNameValueCollection.Add("txtUsername", vmStaffs.SelectedStaff.Username);
                oNameValueCollection.Add("txtYears", "1");

                await vmStaffs.fnStaffAddToBasket(oNameValueCollection);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [ribbtnStaffExtend_Click()] --> " + ex.Message);
            }
            finally { oNameValueCollection = null; }
            
        }

        private void ribbtnBlockAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Adding a block needs the site chosen in vmBlocks, while editing below needs the
                // selected block.
                if (vmBlocks.SelectedSite == null)
                    MessageBox.Show("Please select a Site first.", "Site Not Selected");
                else
                    fnShowDialog(new WinBlockAdd());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [ribbtnBlockAddNew_Click()] --> " + ex.Message);
            }
        }

        private void ribbtnBlockEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (vmBlocks.SelectedBlock == null)
                    MessageBox.Show("Please select a Block first.", "Block Not Selected");
                else
                    fnShowDialog(new WinBlockEdit());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [ribbtnBlockEdit_Click()] --> " + ex.Message);
            }
        }

        private void ribbtnSiteAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                fnShowDialog(new WinSiteAdd());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [ribbtnSiteAddNew_Click()] --> " + ex.Message);
            }
        }

        private void ribbtnSiteEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Site editing checks vmSites.SelectedSite, which is a separate selection from the
                // site fields in vmBlocks and vmPoints.
                if (vmSites.SelectedSite == null)
                    MessageBox.Show("Please select a Site first.", "No Site Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                else
                    fnShowDialog(new WinSiteEdit());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [ribbtnSiteEdit_Click()] --> " + ex.Message);
            }
        }

        private void ribbtnPointAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The checks run site first, then block. The first missing selection shows its
                // message and returns before any dialog is created.
                if (vmPoints.SelectedSite == null)
                {
                    MessageBox.Show("Please select a Site and then a Block", "Site Not Selected");
                    return;
                }

                if (vmPoints.SelectedBlock == null)
                {
                    MessageBox.Show("Please select a Block first to add Point", "Block Not Selected");
                    return;
                }

                fnShowDialog(new WinPointAddNew());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [ribbtnPointAddNew_Click()] --> " + ex.Message);
            }
        }

        private void ribbtnPointEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same ordered checks as for adding, with the selected point checked last.
                if (vmPoints.SelectedSite == null)
                {
                    MessageBox.Show("Please select a Site and then a Block before tring to edit Point", "Site Not Selected");
                    return;
                }

                if (vmPoints.SelectedBlock == null)
                {
                    MessageBox.Show("Please select a Block first to add Point before tring to edit Point", "Block Not Selected");
                    return;
                }

                if (vmPoints.SelectedPoint == null)
                {
                    MessageBox.Show("Please select a Point first to edit", "Point Not Selected");
                    return;
                }

                fnShowDialog(new WinPointEdit());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [ribbtnPointEdit_Click()] --> " + ex.Message);
            }
        }

        private void ribbtnPointCreateTag_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three selections are tested in one condition, so a single message covers
                // whichever one is missing before the tag-writing dialog opens.
                if (vmPoints.SelectedSite == null || vmPoints.SelectedBlock == null || vmPoints.SelectedPoint == null)
                {
                    MessageBox.Show("Please go back and make sure you have selected a Site, Block and Point before trying to write to a tag.", "Selection Error");
                    return;
                }

                fnShowDialog(new WinWriteTag());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, MainWindow, [ribbtnPointCreateTag_Click()] --> " + ex.Message);
            }
        }

        internal static void fnStatusMessageWrite(String sMessage)
        {
            // Writes straight to the status text box through oMainWindow. Like any WPF control
            // access, this must run on the UI thread or it throws InvalidOperationException.
            oMainWindow.txtStatusMessage.Text = sMessage;
        }

        internal static async Task fnArrowStaffBasketShow()
        {
            // Shows the staff basket arrow for six seconds, then hides it. Overlapping calls are
            // not tracked: each one hides the arrow six seconds after its own start.
            oMainWindow.ArrowStaffBasket.Visibility = Visibility.Visible;
            await Task.Delay(6000);
            oMainWindow.ArrowStaffBasket.Visibility = Visibility.Collapsed;
        }

        internal static async Task fnArrowProductBasketShow()
        {
            // Same six-second show-and-hide for the product basket arrow.
            oMainWindow.ArrowProductBasket.Visibility = Visibility.Visible;
            await Task.Delay(6000);
            oMainWindow.ArrowProductBasket.Visibility = Visibility.Collapsed;
        }
    }
}
#pragma warning restore CA1416
