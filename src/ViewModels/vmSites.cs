/*
 * Keeps one shared, static list of sites in step with the server. fnSitesGet fills the list once,
 * fnSitesAddNew appends a created site and fnSiteUpdate edits a matching entry in place. Each
 * method first checks the connection, then posts a multipart form carrying the vmClientLogin
 * credentials. It parses the XML reply and branches on Response/Return. Rows come from
 * Response/DocumentElement/tblSites, and other replies go to the console or a message box. Every
 * exception is caught and logged, so the returned tasks complete without faulting.
 */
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
    class vmSites
    {
        /// <summary>
        /// Shared by all three methods and only ever cleared, added to or edited, never reassigned,
        /// so anything holding this instance keeps seeing its changes.
        /// </summary>
        public static ObservableCollection<Site> obcSites = new ObservableCollection<Site>();
        /// <summary>
        /// Only fnSitesGet sets this, and nothing in this class resets it, so once it is true later
        /// fnSitesGet calls send no request.
        /// </summary>
        public static bool bSiteLoadedBefore { get; set; } = false; 
        private static Site _SelectedSite;
        /// <summary>
        /// A plain wrapper over the backing field with no change notification; none of the methods
        /// here read or write it.
        /// </summary>
        public static Site SelectedSite
        {
            get { return _SelectedSite; }
            set { _SelectedSite = value; }
        }


        /// <summary>
        /// Exceptions from the connection check, the request, the parsing and int.Parse all land in
        /// the catch below, so the caller only sees a console message.
        /// </summary>
        internal static async Task fnSitesGet()
        {
      
            // The locals are created before the try so the finally block can reach them on every
            // path.
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument oXMLResponse = new XDocument();
            string responseString = string.Empty; 

            try
            {
               
                // When the check fails, the list and the flag stay as they were and only the
                // status line changes.
                if (await ZodiacClient.fnCheckConnection())
                {
                    // The flag is set only once a "success" reply has been read in full, so a
                    // failed first load is retried by the next call.
                    if (!bSiteLoadedBefore)
                    {

                        // The list is emptied before the request. If the request or parsing then
                        // fails, the list stays empty and the flag stays false.
                        obcSites.Clear();

                        if (vmClientLogin.EmailAddress.Contains("@"))
                        {
                            form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                            form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                            form.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                            var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/SitesGet", form);
                            // The HTTP status code is not read. Any body goes to XDocument.Parse,
                            // and a body that is not XML makes it throw into the catch.
                            responseString = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                            form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                            form.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                            var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountSitesGet", form);
                            responseString = await response.Content.ReadAsStringAsync();
                        }

                       
      
                        oXMLResponse = XDocument.Parse(responseString);

                        // Element returns null when a node is absent, so a reply without Response,
                        // Return or Message throws a NullReferenceException that the catch logs.
                        string sReturn = oXMLResponse.Element("Response").Element("Return").Value;
                        string sMessage = oXMLResponse.Element("Response").Element("Message").Value;

                        // The comparison is exact and case-sensitive. Here "Exception" and every
                        // other non-success value are handled alike, by logging "Return=Message"
                        // to the console.
                        switch (sReturn)
                        {
                            case "success":

                                // A success reply with no tblSites rows gives an empty list. The
                                // flag is still set, so the list stays empty until the flag
                                // changes.
                                List<XElement> xmlDocElements = oXMLResponse.Element("Response").Element("DocumentElement").Elements("tblSites").ToList();

                                if (xmlDocElements.Count > 0)
                                {
                                    foreach (XElement xe in xmlDocElements)
                                    {
                                        Site oSite = new Site();
                                        // If int.Parse throws on one row, the rows added before it
                                        // stay in the list until the next call clears them.
                                        oSite.AutoNumberSite = int.Parse(xe.Element("colAutoNumberSite").Value);
                                        oSite.ClientID = xe.Element("colClientID").Value;
                                        oSite.SiteName = xe.Element("colSiteName").Value;
                                        oSite.SiteDescription = xe.Element("colSiteDescription").Value;
                                        // Every loaded site gets the same fixed image path and
                                        // Edit set to true.
                                        oSite.SiteImage = "/Zodiac;component/Assets/Images/site_100.png";
                                        oSite.Edit = true;
                                        obcSites.Add(oSite);

                                        oSite = null;
                                    }
                                }

                                xmlDocElements = null;
                                bSiteLoadedBefore = true;

                                break;
                            case "Exception":
                                vmConsole.fnConsoleMessageAdd(sReturn + "=" + sMessage);
                                break;
                            default:
                                vmConsole.fnConsoleMessageAdd(sReturn + "=" + sMessage);
                                break;
                        }
                    }

                    // This is reached whenever the connection check passes, including when the
                    // flag skipped the request or the reply was not "success". It is not reached
                    // if an exception was thrown first.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                    return;
                }
               
            }
            catch (System.Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in vmSites, [fnSitesGet()] --> " + ex.Message);
            }
            finally 
            {

                form = null;
                oXMLResponse = null;
                responseString = null;

            }
        }


        /// <summary>
        /// nvcParam must hold txtAutoNumberSite, txtSiteName and txtSiteDescription. A missing key
        /// yields null, StringContent then throws ArgumentNullException and the catch logs it, so
        /// nothing is sent.
        /// </summary>
        internal static async Task fnSiteUpdate(NameValueCollection nvcParam)
        {

            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument oXMLResponse = new XDocument();
            string responseString = string.Empty;


            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Unlike fnSitesGet, there is no username branch. The login value always goes
                    // as txtEmailAddress to the Clients endpoint.
                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(nvcParam["txtAutoNumberSite"]), "txtAutoNumberSite");
                    form.Add(new StringContent(nvcParam["txtSiteName"]), "txtSiteName");
                    form.Add(new StringContent(nvcParam["txtSiteDescription"]), "txtSiteDescription");

                    var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/SiteUpdate", form);
                    responseString = await response.Content.ReadAsStringAsync();

                    oXMLResponse = XDocument.Parse(responseString);

                    string sReturn = oXMLResponse.Element("Response").Element("Return").Value;
                    string sMessage = oXMLResponse.Element("Response").Element("Message").Value;

                    switch (sReturn)
                    {
                        case "success":

                            List<XElement> xmlDocElements = oXMLResponse.Element("Response").Element("DocumentElement").Elements("tblSites").ToList();

                            // Only a reply of exactly one row touches the list. Zero rows or
                            // several leave it unchanged.
                            if (xmlDocElements.Count == 1)
                            {
                                XElement xe = xmlDocElements[0];

                                // This is a linear search that stops at the first match. With a
                                // reply id of 42 and list ids 7 and 42, only the second entry gets
                                // the new name and description. If no entry matches, for example
                                // before the list is loaded, nothing local changes.
                                for (int i = 0; i < obcSites.Count; i++)
                                {

                                    if (obcSites[i].AutoNumberSite == int.Parse(xe.Element("colAutoNumberSite").Value))
                                    {
                                        // These are property edits on an existing item, so the
                                        // ObservableCollection itself raises no collection-changed
                                        // event for them.
                                        obcSites[i].SiteName = xe.Element("colSiteName").Value;
                                        obcSites[i].SiteDescription = xe.Element("colSiteDescription").Value;
                                        break;
                                    }

                                }

                                xe = null;    
                            }

                            xmlDocElements = null;

                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(sReturn + "=" + sMessage);
                            break;
                        default:
                            // Unlike fnSitesGet, a non-success reply other than "Exception" shows
                            // a modal error box, with the server message as text and the return
                            // value as caption.
                            MessageBox.Show(sMessage, sReturn, MessageBoxButton.OK, MessageBoxImage.Error); 
                           break;
                    }


                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                    return;
                }

            }
            catch (System.Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, vmSites, [fnSiteUpdate()] --> " + ex.Message);
            }
            finally
            {

                form = null;
                oXMLResponse = null;
                // This clears only the local parameter. The caller's collection is not affected.
                nvcParam = null; 

            }
        }


        /// <summary>
        /// No site id is sent; the id comes back in the reply row and is stored on the new entry.
        /// </summary>
        internal static async Task fnSitesAddNew(NameValueCollection nvcParam)
        {

            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument oXMLResponse = new XDocument();
            string responseString = string.Empty;


            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(nvcParam["txtSiteName"]), "txtSiteName");
                    form.Add(new StringContent(nvcParam["txtSiteDescription"]), "txtSiteDescription");

                    var response = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/SiteAddNew", form);
                    responseString = await response.Content.ReadAsStringAsync();

                    oXMLResponse = XDocument.Parse(responseString);

                    string sReturn = oXMLResponse.Element("Response").Element("Return").Value;
                    string sMessage = oXMLResponse.Element("Response").Element("Message").Value;

                    switch (sReturn)
                    {
                        case "success":

                            List<XElement> xmlDocElements = oXMLResponse.Element("Response").Element("DocumentElement").Elements("tblSites").ToList();

                            // The reply is used only when it holds exactly one row, so the loop
                            // body runs once. The site is appended even if the list was never
                            // loaded, and a later first fnSitesGet then clears it along with
                            // everything else.
                            if (xmlDocElements.Count == 1)
                            {
                                foreach (XElement xe in xmlDocElements)
                                {
                                    Site oSite = new Site();
                                    oSite.AutoNumberSite = int.Parse(xe.Element("colAutoNumberSite").Value);
                                    oSite.ClientID = xe.Element("colClientID").Value;
                                    oSite.SiteName = xe.Element("colSiteName").Value;
                                    oSite.SiteDescription = xe.Element("colSiteDescription").Value;
                                    oSite.SiteImage = "/Zodiac;component/Assets/Images/site_100.png";
                                    oSite.Edit = true;
                                    obcSites.Add(oSite);

                                    oSite = null;
                                }
                            }

                            xmlDocElements = null;

                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(sReturn + "=" + sMessage);
                            break;
                        default:
                            // Like fnSiteUpdate, non-success replies other than "Exception" go to
                            // a modal error box rather than the console.
                            MessageBox.Show(sMessage, sReturn, MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                    }


                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                    return;
                }

            }
            catch (System.Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in vmSites, [fnSitesAddNew()] --> " + ex.Message);
            }
            finally
            {

                form = null;
                oXMLResponse = null;
                nvcParam = null;

            }
        }

    }
}
