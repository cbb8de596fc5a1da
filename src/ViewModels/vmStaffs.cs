/*
 * Keeps the staff page's shared state in static collections and fills it from XML replies that
 * ZodiacClient.oHttpClient posts to the Zodiac server. Each request method first calls
 * ZodiacClient.fnCheckConnection, then posts a form and parses the body as a Response element. It
 * then branches on that element's Return text: success rows become Staff, Manager or OrderDetail
 * objects, and other outcomes go to a message box or the console. The staff methods pick a client
 * or staff endpoint by whether the login name contains '@'. The basket methods instead rewrite
 * vmOrderDetails' order and lines and show or hide the basket through MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Models;

namespace Zodiac.ViewModels
{
    /// <summary>
    /// Every member is static, so all callers in the process share one staff list, one selection,
    /// one role list and one manager list.
    /// </summary>
    internal class vmStaffs
    {
        #region Members

        /// <summary>
        /// Staff rows built from tblStaffs replies. fnStaffsGet replaces the contents,
        /// fnStaffAddNew appends one row, and fnStaffUpdate edits the row whose Username matches
        /// the reply.
        /// </summary>
        internal static ObservableCollection<Staff> obcStaffs = new ObservableCollection<Staff>();

        /// <summary>
        /// Holds the current selection as a one-item collection. fnSelectedStaffsSet clears it and
        /// adds the new value, so after an assignment to SelectedStaff it holds that one entry.
        /// When the selection is set to null, that entry is a null item.
        /// </summary>
        internal static ObservableCollection<Staff> obcSelectedStaff = new ObservableCollection<Staff>();

        /// <summary>
        /// Backing field of SelectedStaff; assign through the property so that obcSelectedStaff
        /// follows it.
        /// </summary>
        private static Staff _SelectedStaff;

        /// <summary>
        /// Rota rows, emptied by fnStaffRotaClear.
        /// </summary>
        internal static ObservableCollection<StaffRota> obcStaffRota = new ObservableCollection<StaffRota>();

        /// <summary>
        /// Plain field with no setter logic, unlike SelectedStaff, so assigning it updates no
        /// collection.
        /// </summary>
        internal static StaffRota SelectedStaffRota;

        /// <summary>
        /// Starts false. fnManagersGet sets it to true after a reply whose Return is success, even
        /// when that reply has no tblManagers rows.
        /// </summary>
        internal static bool bStaffPageLoaddedBefore = false;

        /// <summary>
        /// Role names filled by fnRolesGet from colRole values. That method appends without
        /// clearing first, so each call adds as many entries as the reply has rows.
        /// </summary>
        public static List<string> lisRoles = new List<string>();

        /// <summary>
        /// Fixed two-item list holding the strings Yes and No.
        /// </summary>
        public static List<string> lisAccountDisabled = new List<string>()
        {
            "Yes",
            "No"
        };

        /// <summary>
        /// Managers rebuilt by fnManagersGet, which clears this list before posting. fnStaffUpdate
        /// also searches it by Username to decide whether the manager list must be reloaded.
        /// </summary>
        public static List<Manager> lisManagers = new List<Manager>();


        #endregion


        #region Properties

        /// <summary>
        /// Current staff selection. The setter also rebuilds obcSelectedStaff, so code that needs
        /// the two to stay in step should assign this property rather than _SelectedStaff.
        /// </summary>
        public static Staff SelectedStaff
        {
            get { return _SelectedStaff; }

            set
            {
                _SelectedStaff = value;

                fnSelectedStaffsSet(_SelectedStaff);
            }
        }
       

        #endregion

        #region Setters

        /// <summary>
        /// Replaces obcSelectedStaff's content with the single given staff; a null argument is
        /// stored as a null item rather than leaving the collection empty. Any exception from the
        /// collection, for instance one thrown by a handler of its change events, is caught and
        /// dropped without being logged.
        /// </summary>
        public static void fnSelectedStaffsSet( Staff staff )
        {
            try
            {
                // Clearing first keeps the collection at one item; without it, each new selection
                // would be appended after the earlier ones.
                obcSelectedStaff.Clear();

                obcSelectedStaff.Add( staff );
            }

            catch ( Exception )
            {

            }
        }

        #endregion

        
        #region Methods

        /// <summary>
        ///  Method fnRolesGet.
        ///  Retrieve the list of roles.
        /// </summary>
        /// <returns></returns>
        public static async Task fnRolesGet()
        {
            XDocument doc = new XDocument();
            try
            {
                // When fnCheckConnection reports false, nothing is posted and the only effect is
                // the status bar message in the else branch.
                if ( await ZodiacClient.fnCheckConnection() )
                {
                    // Posts with no body, so this request carries no credentials, unlike the other
                    // requests here. The HTTP status code is not inspected; the body is parsed
                    // whatever the status.
                    var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Clients/RolesGet", null );

                    // A body that is not well-formed XML makes Parse throw, and the catch below
                    // logs it to the console.
                    doc = XDocument.Parse( await oResponse.Content.ReadAsStringAsync() );

                    // The reply needs a Response root with a Return child. If either is missing,
                    // Element returns null and reading Value throws a NullReferenceException that
                    // ends in the catch.
                    if ( doc.Element( "Response" ).Element( "Return" ).Value == "success" )
                    {
                        List<XElement> xelRoles = doc.Element( "Response" ).Element( "DocumentElement" ).Elements( "tblRoles" ).ToList();

                        if ( xelRoles.Count > 0 )
                        {
                            foreach ( XElement xel in xelRoles )
                            {
                                // Each tblRoles row contributes its colRole text. For example,
                                // calling this twice with a three-row reply leaves six entries in
                                // lisRoles. A row missing colRole throws, and the roles read
                                // before it stay in the list.
                                lisRoles.Add( xel.Element ("colRole" ).Value );
                            }
                        }

                        xelRoles = null;
                    }
                    else
                    {
                        // Any Return other than success is logged as Return=Message, and lisRoles
                        // is left unchanged.
                        vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + "=" + doc.Element( "Response" ).Element( "Message" ).Value );
                    }

                    // Ready is written after both success and non-success replies, but not after
                    // an exception.
                    ZodiacClient.fnStatusMessageWrite( "Ready." );
                }
                else
                {
                    // Returns with lisRoles untouched.
                    ZodiacClient.fnStatusMessageWrite( "No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again." );
                    return;
                }
            }

            catch ( Exception ex )
            {
                // The exception is only logged; the returned task completes normally, so the
                // caller cannot tell that the roles were not loaded.
                vmConsole.fnConsoleMessageAdd( "Exception in Zodiac, vmStaff, [fnRolesGet()] --> " + ex.Message );
                return;
            }

            finally
            {
                doc = null;
            }
        }


        /// <summary>
        /// Method fnStaffAddNew.
        /// Add new staff
        /// </summary>
        /// <param name="nvcParam"></param>
        /// <returns></returns>
        internal static async Task<string> fnStaffAddNew( NameValueCollection nvcParam )
        {
            // Creates a staff account on the server and, on success, appends the returned row to
            // obcStaffs. The result is success; the server's Return text for Error, Exception or
            // any other reply; No Internet Connection.; or a string built from a caught exception.
            // Callers can compare it with success to learn whether the add went through.
            var form = new MultipartFormDataContent();

            string sResult = "";

            XDocument doc = new XDocument();

            try
            {
                if ( await ZodiacClient.fnCheckConnection() )
                {
                    // Every key in nvcParam becomes a form field of the same name. For a key added
                    // twice, the indexer joins the values with a comma, so txtRole added as A and
                    // then B is sent as A,B. A key whose value is null makes the StringContent
                    // constructor throw, which the catch reports.
                    foreach ( string sKey in nvcParam.AllKeys )
                    {
                        form.Add( new StringContent( nvcParam[sKey] ), sKey );
                    }

                    // A login name containing '@' is treated as a client email and goes to the
                    // Clients endpoint as txtEmailAddress. Otherwise it is sent as a staff
                    // username, txtUsername, to the Staff endpoint. The credential parts are added
                    // after the caller's fields, so a txtPassword key already in nvcParam would
                    // give the form two parts with that name.
                    if ( vmClientLogin.EmailAddress.Contains( "@" ) )
                    {
                        form.Add( new StringContent( vmClientLogin.EmailAddress ), "txtEmailAddress" );
                        form.Add( new StringContent( vmClientLogin.Password ), "txtPassword" );

                        // The using declaration disposes the response when this if-block ends,
                        // which is after its body has been read into sResult.
                        using var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Clients/StaffAddNew", form );

                        sResult = await oResponse.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        form.Add( new StringContent( vmClientLogin.EmailAddress ), "txtUsername" );
                        form.Add( new StringContent( vmClientLogin.Password ), "txtPassword" );

                        using var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Staff/StaffAccountStaffAddNew", form );

                        sResult = await oResponse.Content.ReadAsStringAsync();
                    }

                    doc = XDocument.Parse( sResult );

                    // Only success falls through to the row handling below. Every other Return
                    // leaves obcStaffs and lisManagers untouched and returns the Return text
                    // itself.
                    switch ( doc.Element( "Response" ).Element( "Return" ).Value )
                    {
                        case "success":
                            break;

                        // Error is shown in a message box with the Message as its body and the
                        // Return text as its title.
                        case "Error":
                            MessageBox.Show( doc.Element( "Response" ).Element( "Message" ).Value, doc.Element( "Response" ).Element( "Return" ).Value );

                            return doc.Element( "Response" ).Element( "Return" ).Value;

                        // Exception is logged to the console instead, so the user sees no dialog
                        // for it.
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + " = " + doc.Element( "Response" ).Element( "Message" ).Value );
                            return doc.Element( "Response" ).Element( "Return" ).Value;

                        // Any other Return text is shown the same way as Error.
                        default:
                            MessageBox.Show( doc.Element( "Response" ).Element( "Message" ).Value, doc.Element( "Response" ).Element( "Return" ).Value );

                            return doc.Element( "Response" ).Element( "Return" ).Value;

                    }

                    // If the success reply has no DocumentElement, Element returns null and
                    // ToList's source call throws, sending control to the catch.
                    List<XElement> xelStaffs = doc.Element( "Response" ).Element( "DocumentElement" ).Elements( "tblStaffs" ).ToList();

                    // A row is added only when the reply holds exactly one tblStaffs row. With
                    // zero or several rows, obcStaffs is not changed and the method still returns
                    // success.
                    if ( xelStaffs.Count == 1 )
                    {
                        XElement xelStaff = xelStaffs[0];

                        Staff ostaff = new Staff();

                        ostaff.Username = xelStaff.Element( "colUsername" ).Value;
                        ostaff.Password = xelStaff.Element( "colPassword" ).Value;
                        // ClientID comes from the logged-in session, not from the reply.
                        ostaff.ClientID = vmClientLogin.ClientID;
                        ostaff.ChangePasswordNextLogin = xelStaff.Element( "colChangePasswordNextLogin" ).Value;
                        ostaff.FirstName = xelStaff.Element( "colFirstName" ).Value;
                        ostaff.LastName = xelStaff.Element( "colLastName" ).Value;
                        ostaff.Role = xelStaff.Element( "colRole" ).Value;
                        ostaff.Manager = xelStaff.Element( "colManager" ).Value;
                        ostaff.ManagerName = xelStaff.Element( "colManagerName" ).Value;
                        // The date is parsed with the current culture and reformatted as the
                        // abbreviated day name in parentheses, then 24-hour time, then
                        // day-month-year joined by dashes. A value that cannot be parsed throws,
                        // and the row is never added.
                        ostaff.DateLastLogin = DateTime.Parse( xelStaff.Element( "colDateLastLogin" ).Value ).ToString( "(ddd) HH:mm dd-MM-yyyy" );
                        ostaff.AccountDisabled = xelStaff.Element( "colAccountDisabled" ).Value;
                        ostaff.Expires = DateTime.Parse( xelStaff.Element( "colExpires" ).Value ).ToString( "(ddd) HH:mm dd-MM-yyyy" );
                        ostaff.Description = xelStaff.Element( "colDescription" ).Value;
                        // Edit is set true on every row built here, as in fnStaffsGet.
                        ostaff.Edit = true;

                        obcStaffs.Add( ostaff );

                        ostaff = null;
                    }

                    // Adding a Manager reloads lisManagers so the new manager appears there. The
                    // test uses the submitted txtRole, not the role in the reply.
                    if ( nvcParam["txtRole"] == "Manager" )
                    {
                        fnManagersGet();
                    }


                    return "success";
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite( "No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again." );
                    // This text is returned to the caller as well as written to the status bar.
                    return "No Internet Connection.";
                }
            }

            catch ( Exception ex )
            {
                vmConsole.fnConsoleMessageAdd( "Exception in Zodiac, vmStaff, [fnStaffAddNew()] --> " + ex.Message );
                // The same text is logged and returned, so the caller gets exactly what the
                // console shows.
                return "Exception in Zodiac, vmStaff, [fnStaffAddNew()] --> " + ex.Message;
            }

            finally
            {
                // Disposing the multipart form also disposes the StringContent parts added to it.
                form.Dispose();
                doc = null;
                sResult = null;
            }
        }


        /// <summary>
        /// Method fnStaffUpdate.
        /// Update a staff..
        /// </summary>
        /// <param name="nvcParam"></param>
        /// <returns></returns>
        internal static async Task<string> fnStaffUpdate( NameValueCollection nvcParam )
        {
            // Sends edited staff fields and, on success, copies the returned row onto the matching
            // item in obcStaffs. Results follow fnStaffAddNew: success, the server's Return text,
            // No Internet Connection., or an exception string.
            var form = new MultipartFormDataContent();

            string sResult = "";

            XDocument doc = new XDocument();

            try
            {
                if ( await ZodiacClient.fnCheckConnection() )
                {
                    // Field building and the '@' endpoint choice work as in fnStaffAddNew, but
                    // post to the StaffUpdate endpoints.
                    foreach ( string sKey in nvcParam.AllKeys )
                    {
                        form.Add( new StringContent( nvcParam[sKey] ), sKey );
                    }

                    if ( vmClientLogin.EmailAddress.Contains( "@" ) )
                    {
                        form.Add( new StringContent( vmClientLogin.EmailAddress ), "txtEmailAddress" );
                        form.Add( new StringContent( vmClientLogin.Password ), "txtPassword" );

                        var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Clients/StaffUpdate", form );

                        sResult = await oResponse.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        form.Add( new StringContent( vmClientLogin.EmailAddress ), "txtUsername" );
                        form.Add( new StringContent( vmClientLogin.Password ), "txtPassword" );

                        var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Staff/StaffAccountStaffUpdate", form );

                        sResult = await oResponse.Content.ReadAsStringAsync();
                    }

                    doc = XDocument.Parse( sResult );

                    // Unlike fnStaffAddNew, the success rows are handled inside the case, and the
                    // Error and default dialogs show an exclamation icon with an OK button.
                    switch ( doc.Element( "Response" ).Element( "Return" ).Value )
                    {
                        case "success":

                            List<XElement> xelStaffs = doc.Element( "Response" ).Element( "DocumentElement" ).Elements( "tblStaffs" ).ToList();

                            // With zero or several tblStaffs rows nothing changes locally, and the
                            // method still returns success.
                            if ( xelStaffs.Count == 1 )
                            {
                                XElement xelStaff = xelStaffs[0];

                                // Rows are matched on the Username in the reply. Only the first
                                // match is updated, and when nothing matches, obcStaffs stays as
                                // it was. Username and ClientID are never rewritten here.
                                for ( int i = 0; i < vmStaffs.obcStaffs.Count; i++ )
                                {
                                    if ( obcStaffs[i].Username == xelStaff.Element( "colUsername" ).Value )
                                    {
                                        // The existing Staff object is changed in place rather
                                        // than replaced, so obcStaffs raises no collection-changed
                                        // event for this update.
                                        obcStaffs[i].Password = xelStaff.Element( "colPassword" ).Value;
                                        obcStaffs[i].ChangePasswordNextLogin = xelStaff.Element( "colChangePasswordNextLogin" ).Value;
                                        obcStaffs[i].FirstName = xelStaff.Element( "colFirstName" ).Value;
                                        obcStaffs[i].LastName = xelStaff.Element( "colLastName" ).Value;
                                        obcStaffs[i].Role = xelStaff.Element( "colRole" ).Value;
                                        obcStaffs[i].Manager = xelStaff.Element( "colManager" ).Value;
                                        obcStaffs[i].ManagerName = xelStaff.Element( "colManagerName" ).Value;
                                        // Dates are parsed and reformatted as in fnStaffAddNew. A
                                        // bad value throws partway through, leaving the fields set
                                        // before it already changed on the item.
                                        obcStaffs[i].DateLastLogin = DateTime.Parse( xelStaff.Element( "colDateLastLogin" ).Value ).ToString( "(ddd) HH:mm dd-MM-yyyy" );
                                        obcStaffs[i].AccountDisabled = xelStaff.Element( "colAccountDisabled" ).Value;
                                        obcStaffs[i].Expires = DateTime.Parse( xelStaff.Element( "colExpires" ).Value ).ToString( "(ddd) HH:mm dd-MM-yyyy" );
                                        obcStaffs[i].Description = xelStaff.Element( "colDescription" ).Value;
                                        obcStaffs[i].Edit = true;

                                        break;
                                    }
                                }
                            }


                            break;

                        case "Error":
                            MessageBox.Show( doc.Element( "Response" ).Element( "Message" ).Value, doc.Element( "Response" ).Element( "Return" ).Value, MessageBoxButton.OK, MessageBoxImage.Exclamation );

                            return doc.Element( "Response" ).Element( "Return" ).Value;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + " = " + doc.Element( "Response" ).Element( "Message" ).Value );
                            return doc.Element( "Response" ).Element( "Return" ).Value;

                        default:
                            MessageBox.Show( doc.Element( "Response" ).Element( "Message" ).Value, doc.Element( "Response" ).Element( "Return" ).Value, MessageBoxButton.OK, MessageBoxImage.Exclamation );

                            return doc.Element( "Response" ).Element( "Return" ).Value;
                    }

                    // Reloaded when the staff is or was a manager, so a role changed away from manager
                    // leaves the manager list too.
                    if ( nvcParam["txtRole"] == "Manager" || lisManagers.Exists( m => m.Username == nvcParam["txtUsernameSelected"] ) )
                    {
                        fnManagersGet();
                    }

                    // Ready is written only on this success path; the early returns above leave
                    // the status bar as it was.
                    ZodiacClient.fnStatusMessageWrite( "Ready." );

                    return "success";
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite( "No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again." );
                    return "No Internet Connection.";
                }
            }

            catch ( Exception ex )
            {
                vmConsole.fnConsoleMessageAdd( "Exception in Zodiac, vmStaff, [fnStaffUpdate()] --> " + ex.Message );
                return "Exception in Zodiac, vmStaff, [fnStaffUpdate()] --> " + ex.Message;
            }

            finally
            {
                form = null;
                doc = null;
                sResult = null;
            }
        }



        /// <summary>
        /// Retrieve a list of staff belonging to a client.
        /// </summary>
        /// <returns></returns>
        internal static async Task fnStaffsGet()
        {
            // Downloads the staff list and rebuilds obcStaffs from it. Replies other than success
            // leave the current list as it is.
            var form = new MultipartFormDataContent();

            string sResult = "";

            XDocument doc = new XDocument();

            try
            {
                if ( await ZodiacClient.fnCheckConnection() )
                {
                    // Makes the same '@' choice between client and staff endpoints as the add and
                    // update methods.
                    if ( vmClientLogin.EmailAddress.Contains( "@" ) )
                    {
                        form.Add( new StringContent( vmClientLogin.EmailAddress ), "txtEmailAddress" );
                        form.Add( new StringContent( vmClientLogin.Password ), "txtPassword" );

                        var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Clients/StaffsGet", form );

                        sResult = await oResponse.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        form.Add( new StringContent( vmClientLogin.EmailAddress ), "txtUsername" );
                        form.Add( new StringContent( vmClientLogin.Password ), "txtPassword" );

                        var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Staff/StaffAccountStaffsGet", form );

                        sResult = await oResponse.Content.ReadAsStringAsync();
                    }

                    doc = XDocument.Parse( sResult );

                    switch ( doc.Element( "Response" ).Element( "Return" ).Value )
                    {
                        case "success":
                            List<XElement> xelStaffs = doc.Element( "Response" ).Element( "DocumentElement" ).Elements( "tblStaffs" ).ToList();

                            // An empty success reply leaves obcStaffs, SelectedStaff and
                            // obcSelectedStaff unchanged; they are reset only when at least one
                            // row arrived.
                            if ( xelStaffs.Count > 0 )
                            {
                                // Setting the property rather than the field runs
                                // fnSelectedStaffsSet, which leaves a single null item in
                                // obcSelectedStaff. The Clear on the next line removes that item.
                                SelectedStaff = null;

                                obcSelectedStaff.Clear();

                                // Existing rows are dropped so that the list mirrors the reply. A
                                // row that throws while being read stops the loop, leaving only
                                // the rows added before it.
                                obcStaffs.Clear();

                                foreach ( XElement xelStaff in xelStaffs )
                                {
                                    Staff ostaff = new Staff();

                                    ostaff.Username = xelStaff.Element( "colUsername" ).Value;
                                    ostaff.Password = xelStaff.Element( "colPassword" ).Value;
                                    ostaff.ClientID = vmClientLogin.ClientID;
                                    ostaff.ChangePasswordNextLogin = xelStaff.Element( "colChangePasswordNextLogin" ).Value;
                                    ostaff.FirstName = xelStaff.Element( "colFirstName" ).Value;
                                    ostaff.LastName = xelStaff.Element( "colLastName" ).Value;
                                    ostaff.Role = xelStaff.Element( "colRole" ).Value;
                                    ostaff.Manager = xelStaff.Element( "colManager" ).Value;
                                    ostaff.ManagerName = xelStaff.Element( "colManagerName" ).Value;
                                    ostaff.DateLastLogin = DateTime.Parse( xelStaff.Element( "colDateLastLogin" ).Value ).ToString( "(ddd) HH:mm dd-MM-yyyy" );
                                    ostaff.AccountDisabled = xelStaff.Element( "colAccountDisabled" ).Value;
                                    ostaff.Expires = DateTime.Parse( xelStaff.Element( "colExpires" ).Value ).ToString( "(ddd) HH:mm dd-MM-yyyy" );
                                    ostaff.Description = xelStaff.Element( "colDescription" ).Value;
                                    ostaff.Edit = true;


                                    obcStaffs.Add( ostaff );

                                    ostaff = null;

                                }
                            }
                            break;

                        case "Error":
                            MessageBox.Show( doc.Element( "Response" ).Element( "Message" ).Value, doc.Element( "Response" ).Element( "Return" ).Value, MessageBoxButton.OK, MessageBoxImage.Exclamation );
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + " = " + doc.Element( "Response" ).Element( "Message" ).Value );
                            break;

                        default:
                            MessageBox.Show( doc.Element( "Response" ).Element( "Message" ).Value, doc.Element( "Response" ).Element( "Return" ).Value, MessageBoxButton.OK, MessageBoxImage.Exclamation );
                            break;
                    }

                    // Ready is written after every Return case, including Error and Exception.
                    ZodiacClient.fnStatusMessageWrite( "Ready." );

                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite( "No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again." );
                }
            }

            catch ( Exception ex )
            {
                vmConsole.fnConsoleMessageAdd( "Exception in Zodiac, vmStaff, [fnStaffsGet()] --> " + ex.Message );
            }

            finally
            {
                form = null;
                doc = null;
                sResult = null;
            }
        }



        /// <summary>
        /// Rebuilds lisManagers from the server. The list is cleared before the request, so if the
        /// reply is not success or the call throws, it stays empty until a later successful call.
        /// </summary>
        internal static async Task fnManagersGet()
        {
            var form = new MultipartFormDataContent();

            string sResult = "";

            XDocument doc = new XDocument();

            try
            {
                if ( await ZodiacClient.fnCheckConnection() )
                {
                    lisManagers.Clear();

                    if ( vmClientLogin.EmailAddress.Contains( "@" ) )
                    {
                        form.Add( new StringContent( vmClientLogin.EmailAddress ), "txtEmailAddress" );
                        form.Add( new StringContent( vmClientLogin.Password ), "txtPassword" );

                        var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Clients/ManagersGet", form );

                        sResult = await oResponse.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        form.Add( new StringContent( vmClientLogin.EmailAddress ), "txtUsername" );
                        form.Add( new StringContent( vmClientLogin.Password ), "txtPassword" );

                        var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Staff/StaffAccountManagersGet", form );

                        sResult = await oResponse.Content.ReadAsStringAsync();
                    }

                    doc = XDocument.Parse( sResult );

                    switch ( doc.Element( "Response" ).Element( "Return" ).Value )
                    {
                        case "success":
                            // Each tblManagers row keeps only Username, first and last name, and
                            // Description.
                            List<XElement> xelManagers = doc.Element( "Response" ).Element( "DocumentElement" ).Elements( "tblManagers" ).ToList();

                            if ( xelManagers.Count > 0 )
                            {
                                foreach ( XElement xelManager in xelManagers )
                                {
                                    Manager oManager = new Manager();

                                    oManager.Username = xelManager.Element( "colUsername" ).Value;
                                    oManager.FirstName = xelManager.Element( "colFirstName" ).Value;
                                    oManager.LastName = xelManager.Element( "colLastName" ).Value;
                                    oManager.Description = xelManager.Element( "colDescription" ).Value;

                                    lisManagers.Add( oManager );

                                    oManager = null;

                                }
                            }

                            // Set after any success reply, including one with no manager rows.
                            bStaffPageLoaddedBefore = true;

                            break;

                        case "Error":
                            MessageBox.Show( doc.Element( "Response" ).Element( "Message" ).Value, doc.Element( "Response" ).Element( "Return" ).Value, MessageBoxButton.OK, MessageBoxImage.Exclamation );
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + " = " + doc.Element( "Response" ).Element( "Message" ).Value );
                            break;

                        default:
                            MessageBox.Show( doc.Element( "Response" ).Element( "Message" ).Value, doc.Element( "Response" ).Element( "Return" ).Value, MessageBoxButton.OK, MessageBoxImage.Exclamation );
                            break;
                    }

                    ZodiacClient.fnStatusMessageWrite( "Ready." );

                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite( "No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again." );
                }
            }

            catch ( Exception ex )
            {
                vmConsole.fnConsoleMessageAdd( "Exception in Zodiac, vmStaff, [fnManagersGet()] --> " + ex.Message );
            }

            finally
            {
                form = null;
                doc = null;
                sResult = null;
            }
        }


        #endregion

        // Shop


        internal static async Task fnStaffOrderGet()
        {
            // Loads the pending staff order into vmOrderDetails. The tblOrders rows are used
            // twice: the first row supplies the order totals, and every row, the first included,
            // becomes one OrderDetail line.
            var form = new MultipartFormDataContent();

            XDocument doc = new XDocument();

            try
            {
                if( await ZodiacClient.fnCheckConnection() )
                {
                    // Unlike the staff methods, the login name is sent as txtEmailAddress to the
                    // Purchase endpoint whether or not it contains '@'.
                    form.Add( new StringContent( vmClientLogin.EmailAddress ), "txtEmailAddress" );
                    form.Add( new StringContent( vmClientLogin.Password ), "txtPassword" );

                    var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Purchase/StaffOrderGet", form );

                    doc = XDocument.Parse( await oResponse.Content.ReadAsStringAsync() );

                    switch( doc.Element( "Response" ).Element( "Return" ).Value )
                    {
                        case "success":

                            List<XElement> xelOrders = doc.Element( "Response" ).Element( "DocumentElement" ).Elements( "tblOrders" ).ToList();

                            // A success reply with no tblOrders rows makes this index throw an
                            // ArgumentOutOfRangeException. The catch logs it, and the basket keeps
                            // its earlier values.
                            XElement xelOrder = xelOrders[0];

                            vmOrderDetails.oOrder.OrderID = xelOrder.Element( "colOrderID" ).Value;

                            vmOrderDetails.oOrder.PriceNet = xelOrder.Element( "colPriceNet" ).Value;

                            vmOrderDetails.oOrder.Tax = xelOrder.Element( "colTax" ).Value;

                            vmOrderDetails.oOrder.BankCharges = xelOrder.Element( "colBankCharges" ).Value;

                            // Only the gross price is prefixed with ZodiacClient.sCurrency; the
                            // net, tax and bank charge strings are stored as sent.
                            vmOrderDetails.oOrder.PriceGross = ZodiacClient.sCurrency + xelOrder.Element( "colPriceGross" ).Value;

                            vmOrderDetails.oOrder.PayNowEnabled = true;

                            // Both line collections are emptied before refilling, so the basket
                            // shows only this reply's lines.
                            vmOrderDetails.obcOrderDetails.Clear();

                            vmOrderDetails.obcSelectedOrderDetails.Clear();

                            foreach( XElement xelOrderDetail in xelOrders )
                            {
                                OrderDetail oOrderDetail = new OrderDetail();

                                oOrderDetail.AutoNumberOrderDetail = xelOrderDetail.Element( "colAutoNumberOrderDetail" ).Value;

                                oOrderDetail.OrderID = xelOrderDetail.Element( "colOrderID" ).Value;

                                oOrderDetail.Username = xelOrderDetail.Element( "colUsername" ).Value;

                                oOrderDetail.Price = xelOrderDetail.Element( "colPrice" ).Value;

                                oOrderDetail.Years = xelOrderDetail.Element( "colYears" ).Value;

                                oOrderDetail.Total = xelOrderDetail.Element( "colTotal" ).Value;

                                oOrderDetail.VATRate = xelOrderDetail.Element( "colVATRate" ).Value;

                                oOrderDetail.VATValue = xelOrderDetail.Element( "colVATValue" ).Value;

                                oOrderDetail.BankChargesNet = xelOrderDetail.Element( "colBankChargesNet" ).Value;

                                oOrderDetail.TotalIncludeVAT = xelOrderDetail.Element( "colTotalIncludeVAT" ).Value;

                                vmOrderDetails.obcOrderDetails.Add( oOrderDetail );
                            }

                            MainWindow.fnAnimateBasket( "show" );

                            break;


                        // Exception turns off Pay Now and hides the basket, but leaves the earlier
                        // order values and lines in place.
                        case "Exception":

                            vmOrderDetails.oOrder.PayNowEnabled = false;

                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + "=" + doc.Element( "Response" ).Element( "Message" ).Value );

                            MainWindow.fnAnimateBasket( "hide" );

                            break;

                        // Empty resets the order to ID 0 and zero amounts, keeping the currency
                        // prefix on the gross price. It also clears the lines and the selected
                        // line and turns off Pay Now.
                        case "Empty":

                            vmOrderDetails.SelectOrderDetails = null;

                            vmOrderDetails.obcOrderDetails.Clear();

                            vmOrderDetails.obcSelectedOrderDetails.Clear();

                            vmOrderDetails.oOrder.OrderID = "0";

                            vmOrderDetails.oOrder.PriceNet = "0.00";

                            vmOrderDetails.oOrder.Tax = "0.00";

                            vmOrderDetails.oOrder.BankCharges = "0.00";

                            vmOrderDetails.oOrder.PriceGross = ZodiacClient.sCurrency + "0.00";

                            vmOrderDetails.oOrder.PayNowEnabled = false;

                            MainWindow.fnAnimateBasket( "hide" );

                            break;


                        // Any other Return text hides the basket without changing PayNowEnabled or
                        // the stored order.
                        default:

                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + "=" + doc.Element( "Response" ).Element( "Message" ).Value );

                            MainWindow.fnAnimateBasket( "hide" );

                            break;
                    }

                    ZodiacClient.fnStatusMessageWrite( "Ready." );
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite( "No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again." );
                }
            }

            catch ( Exception ex )
            {
                vmConsole.fnConsoleMessageAdd( "Exception in Zodiac, vmStaff, [fnStaffOrderGet()] --> " + ex.Message );
            }

            finally
            {
                form = null;
                doc = null;
            }
        }


        /// <summary>
        /// Adds a staff member's years to the basket and reloads the order from the reply.
        /// Credentials come from nvcParam rather than vmClientLogin, so the caller must supply
        /// txtEmailAddress, txtPassword, txtUsername and txtYears. A missing key yields null, which
        /// makes the StringContent constructor throw into the catch.
        /// </summary>
        internal static async Task fnStaffAddToBasket( NameValueCollection nvcParam )
        {
            var form = new MultipartFormDataContent();

            XDocument doc = new XDocument();

            try
            {
                if ( await ZodiacClient.fnCheckConnection() )
                {
                    form.Add( new StringContent( nvcParam["txtEmailAddress"] ), "txtEmailAddress" );
                    form.Add( new StringContent( nvcParam["txtPassword"] ), "txtPassword" );
                    form.Add( new StringContent( nvcParam["txtUsername"] ), "txtUsername" );
                    form.Add( new StringContent( nvcParam["txtYears"] ), "txtYears" );

                    var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Purchase/StaffInsertOrder", form );

                    doc = XDocument.Parse( await oResponse.Content.ReadAsStringAsync() );

                    switch ( doc.Element( "Response" ).Element( "Return" ).Value )
                    {
                        case "success":

                            // Maps the order as fnStaffOrderGet does: the first row for the totals
                            // and every row for a line. An empty row list throws at the index
                            // below.
                            List<XElement> xelOrders = doc.Element( "Response" ).Element( "DocumentElement" ).Elements( "tblOrders" ).ToList();

                            XElement xelOrder = xelOrders[0];

                            vmOrderDetails.oOrder.OrderID = xelOrder.Element( "colOrderID" ).Value;

                            vmOrderDetails.oOrder.PriceNet = xelOrder.Element( "colPriceNet" ).Value;

                            vmOrderDetails.oOrder.Tax = xelOrder.Element( "colTax" ).Value;

                            vmOrderDetails.oOrder.BankCharges = xelOrder.Element( "colBankCharges" ).Value;

                            vmOrderDetails.oOrder.PriceGross = ZodiacClient.sCurrency + xelOrder.Element( "colPriceGross" ).Value;

                            vmOrderDetails.oOrder.PayNowEnabled = true;

                            vmOrderDetails.obcOrderDetails.Clear();

                            vmOrderDetails.obcSelectedOrderDetails.Clear();

                            foreach ( XElement xelOrderDetail in xelOrders )
                            {
                                OrderDetail oOrderDetail = new OrderDetail();

                                oOrderDetail.AutoNumberOrderDetail = xelOrderDetail.Element( "colAutoNumberOrderDetail" ).Value;

                                oOrderDetail.OrderID = xelOrderDetail.Element( "colOrderID" ).Value;

                                oOrderDetail.Username = xelOrderDetail.Element( "colUsername" ).Value;

                                oOrderDetail.Price = xelOrderDetail.Element( "colPrice" ).Value;

                                oOrderDetail.Years = xelOrderDetail.Element( "colYears" ).Value;

                                oOrderDetail.Total = xelOrderDetail.Element( "colTotal" ).Value;

                                oOrderDetail.VATRate = xelOrderDetail.Element( "colVATRate" ).Value;

                                oOrderDetail.VATValue = xelOrderDetail.Element( "colVATValue" ).Value;

                                oOrderDetail.BankChargesNet = xelOrderDetail.Element( "colBankChargesNet" ).Value;

                                oOrderDetail.TotalIncludeVAT = xelOrderDetail.Element( "colTotalIncludeVAT" ).Value;

                                vmOrderDetails.obcOrderDetails.Add( oOrderDetail );
                            }

                            MainWindow.fnAnimateBasket( "show" );

                            // Awaited after the basket is shown, so this step runs once the order
                            // and lines are already filled in.
                            await MainWindow.fnArrowStaffBasketShow();

                            break;

                        case "Exception":

                            vmOrderDetails.oOrder.PayNowEnabled = false;

                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + "=" + doc.Element( "Response" ).Element( "Message" ).Value );

                            MainWindow.fnAnimateBasket( "hide" );

                            break;

                        // This switch has no Empty case, so an Empty reply also lands here. Pay
                        // Now is turned off, the message is logged and the basket is hidden, but
                        // the lines are not cleared.
                        default:
                            vmOrderDetails.oOrder.PayNowEnabled = false;

                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + "=" + doc.Element( "Response" ).Element( "Message" ).Value );

                            MainWindow.fnAnimateBasket( "hide" );
                            break;
                    }
                    ZodiacClient.fnStatusMessageWrite( "Ready." );
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite( "No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again." );
                }
            }

            catch ( Exception ex )
            {
                vmConsole.fnConsoleMessageAdd( "Exception in Zodiac Pro Client, vmStaff, [fnStaffAddToBasket()] --> " + ex.Message );
            }

            finally
            {
                form = null;
                doc = null;
            }
        }


        /// <summary>
        /// Removes one order line, identified by txtAutoNumberOrderDetail within txtOrderID, and
        /// reloads the basket from the reply. All five keys read from nvcParam must be present, or
        /// the StringContent constructor throws into the catch.
        /// </summary>
        internal static async Task fnStaffRemoveFromBasket( NameValueCollection nvcParam )
        {
            var form = new MultipartFormDataContent();

            XDocument doc = new XDocument();

            try
            {
                if ( await ZodiacClient.fnCheckConnection() )
                {
                    form.Add( new StringContent( nvcParam["txtEmailAddress"] ), "txtEmailAddress" );
                    form.Add( new StringContent( nvcParam["txtPassword"] ), "txtPassword" );
                    form.Add( new StringContent( nvcParam["txtUsername"] ), "txtUsername");
                    form.Add( new StringContent( nvcParam["txtAutoNumberOrderDetail"]), "txtAutoNumberOrderDetail");
                    form.Add( new StringContent( nvcParam["txtOrderID"]), "txtOrderID");

                    var oResponse = await ZodiacClient.oHttpClient.PostAsync( ZodiacClient.BaseDomainURL + "/Purchase/StaffRemoveOrderDetail", form );

                    doc = XDocument.Parse( await oResponse.Content.ReadAsStringAsync() );

                    switch( doc.Element( "Response" ).Element( "Return" ).Value )
                    {
                        // A success reply refills the order and lines exactly as fnStaffOrderGet
                        // does.
                        case "success":

                            List<XElement> xelOrders = doc.Element( "Response" ).Element( "DocumentElement" ).Elements( "tblOrders" ).ToList();

                            XElement xelOrder = xelOrders[0];

                            vmOrderDetails.oOrder.OrderID = xelOrder.Element( "colOrderID" ).Value;

                            vmOrderDetails.oOrder.PriceNet = xelOrder.Element( "colPriceNet" ).Value;

                            vmOrderDetails.oOrder.Tax = xelOrder.Element( "colTax" ).Value;

                            vmOrderDetails.oOrder.BankCharges = xelOrder.Element( "colBankCharges" ).Value;

                            vmOrderDetails.oOrder.PriceGross = ZodiacClient.sCurrency + xelOrder.Element( "colPriceGross" ).Value;

                            vmOrderDetails.oOrder.PayNowEnabled = true;

                            vmOrderDetails.obcOrderDetails.Clear();

                            vmOrderDetails.obcSelectedOrderDetails.Clear();

                            foreach ( XElement xelOrderDetail in xelOrders )
                            {
                                OrderDetail oOrderDetail = new OrderDetail();

                                oOrderDetail.AutoNumberOrderDetail = xelOrderDetail.Element( "colAutoNumberOrderDetail" ).Value;

                                oOrderDetail.OrderID = xelOrderDetail.Element( "colOrderID" ).Value;

                                oOrderDetail.Username = xelOrderDetail.Element( "colUsername" ).Value;

                                oOrderDetail.Price = xelOrderDetail.Element( "colPrice" ).Value;

                                oOrderDetail.Years = xelOrderDetail.Element( "colYears" ).Value;

                                oOrderDetail.Total = xelOrderDetail.Element( "colTotal" ).Value;

                                oOrderDetail.VATRate = xelOrderDetail.Element( "colVATRate" ).Value;

                                oOrderDetail.VATValue = xelOrderDetail.Element( "colVATValue" ).Value;

                                oOrderDetail.BankChargesNet = xelOrderDetail.Element( "colBankChargesNet" ).Value;

                                oOrderDetail.TotalIncludeVAT = xelOrderDetail.Element( "colTotalIncludeVAT" ).Value;

                                vmOrderDetails.obcOrderDetails.Add( oOrderDetail );
                            }

                            MainWindow.fnAnimateBasket( "show" );

                            break;

                        case "Exception":

                            vmOrderDetails.oOrder.PayNowEnabled = false;

                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + "=" + doc.Element( "Response" ).Element( "Message" ).Value );

                            MainWindow.fnAnimateBasket( "hide" );

                            break;

                        // Performs the same reset to ID 0, zero amounts, no lines and Pay Now off
                        // as the Empty case in fnStaffOrderGet.
                        case "Empty":

                            vmOrderDetails.SelectOrderDetails = null;

                            vmOrderDetails.obcOrderDetails.Clear();

                            vmOrderDetails.obcSelectedOrderDetails.Clear();

                            vmOrderDetails.oOrder.OrderID = "0";

                            vmOrderDetails.oOrder.PriceNet = "0.00";

                            vmOrderDetails.oOrder.Tax = "0.00";

                            vmOrderDetails.oOrder.BankCharges = "0.00";

                            vmOrderDetails.oOrder.PriceGross = ZodiacClient.sCurrency + "0.00";

                            vmOrderDetails.oOrder.PayNowEnabled = false;

                            MainWindow.fnAnimateBasket( "hide" );

                            break;

                        // Unlike the Exception case, this leaves PayNowEnabled as it was.
                        default:

                            vmConsole.fnConsoleMessageAdd( doc.Element( "Response" ).Element( "Return" ).Value + "=" + doc.Element( "Response" ).Element( "Message" ).Value );

                            MainWindow.fnAnimateBasket( "hide" );

                            break;
                    }
                    ZodiacClient.fnStatusMessageWrite( "Ready." );
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite( "No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again." );
                }
            }

            catch ( Exception ex )
            {
                vmConsole.fnConsoleMessageAdd( "Exception in Zodiac, vmStaff, [fnStaffRemoveFromBasket()] --> " + ex.Message );
            }

            finally
            {
                form = null;
                doc = null;
            }
        }


        /// <summary>
        /// Empties obcStaffRota, retrying up to ten times. Each pass that finds rows clears them
        /// and waits 500 ms, and the first pass that finds the collection empty ends the loop. If
        /// nothing refills it, two passes run (one clear with its wait, then the exit), taking
        /// about half a second. If it is refilled during every wait, all ten passes run, taking
        /// about five seconds.
        /// </summary>
        internal static async Task fnStaffRotaClear()
        {
            try
            {
                for ( int i = 0; i < 10; i++ )
                {
                    if ( obcStaffRota.Count > 0 )
                    {
                        obcStaffRota.Clear();

                        // Wait 500 miliseconds to make sure obcStaffRota is cleared.
                        await Task.Delay( 500 );
                    }
                    else
                    {
                        break;
                    }
                }
            }

            catch ( Exception ex )
            {
                vmConsole.fnConsoleMessageAdd( "Exception in Zodiac Client, vmStaffs, [fnStaffRotaClear()] -- > " + ex.Message );
            }
        }

    }
}
