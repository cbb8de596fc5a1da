/*
 * Keeps shared, static lists of sites, blocks and points on the client and brings them in line
 * with the server by posting multipart forms and reading XML replies. Each async method first
 * checks the connection. It then sends the login credentials from vmClientLogin along with its own
 * fields, and parses a reply whose Response/Return value picks the branch. On success it rebuilds
 * or patches the observable collections that views bind to. fnBlocksGet reads SelectedSite, so a
 * site must be selected before it runs; the point methods take their ids from a name/value
 * collection. Failures are written to vmConsole and are never thrown back to the caller.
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
using Point = Zodiac.Models.Point;

namespace Zodiac.ViewModels
{
    /// <summary>
    /// All members are static, so every caller shares one set of lists and selections for the whole
    /// application.
    /// </summary>
    internal class vmPoints
    {
        /// <summary>
        /// fnPointsGet clears and refills this list, fnPointsAddNew appends to it, and
        /// fnPointUpdate edits items in place. Being observable, it notifies bound lists of adds,
        /// removes and clears.
        /// </summary>
        public static ObservableCollection<Point> obcPoints = new ObservableCollection<Point>();
        /// <summary>
        /// Cleared and refilled only by fnBlocksGet, from the server's reply for SelectedSite.
        /// </summary>
        public static ObservableCollection<Block> obcBlocks = new ObservableCollection<Block>();
        public static ObservableCollection<Site> obcSites = new ObservableCollection<Site>();

        public static bool PointLoadedBefore { get; set; } = false;

        private static Point _SelectedPoint;
        private static Block _SelectedBlock;
        private static Site _SelectedSite;

        public static Point SelectedPoint
        {
            get { return _SelectedPoint; }
            set { _SelectedPoint = value; }
        }

        public static Block SelectedBlock
        {
            get { return _SelectedBlock; }
            set { _SelectedBlock = value; }
        }

        /// <summary>
        /// fnBlocksGet dereferences this selection. If it is null, the resulting exception is
        /// caught and logged, and the block list is left empty because it was already cleared.
        /// </summary>
        public static Site SelectedSite
        {
            get { return _SelectedSite; }
            set { _SelectedSite = value; }
        }


        /// <summary>
        /// Replaces obcBlocks with the blocks the server returns for the selected site. Callers
        /// awaiting it cannot tell success from failure, because every error is logged or shown and
        /// then swallowed.
        /// </summary>
        internal static async Task fnBlocksGet()
        {
            MultipartFormDataContent oMultipartFormDataContent = new MultipartFormDataContent();
            XDocument xDoc = new XDocument();
            string sResult = string.Empty;
            try
            {
                // The connection is checked before the list is cleared, so when offline the
                // previous blocks stay visible and only the status line changes.
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    // Cleared before the request is sent. A failed or "Exception" reply therefore
                    // leaves the list empty rather than stale.
                    obcBlocks.Clear();

                    // Credentials go with every request, and the form field names must match what
                    // the server endpoint reads.
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    oMultipartFormDataContent.Add(new StringContent(SelectedSite.AutoNumberSite.ToString()), "txtAutoNumberSite");

                    // The HTTP status code is not checked: whatever body comes back is parsed. A
                    // body that is not XML makes XDocument.Parse throw, and the catch below logs
                    // it.
                    var oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/BlocksGet", oMultipartFormDataContent);
                    sResult = await oResponse.Content.ReadAsStringAsync();

                    xDoc = XDocument.Parse(sResult);
                    // A reply without a Response or Return element causes a NullReferenceException
                    // here, which is caught and logged.
                    switch (xDoc.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            // Each tblBlocks element is one row. If the DocumentElement wrapper is
                            // missing, this throws. If it holds no rows, the list simply stays
                            // empty.
                            List<XElement> lTableBlocks = xDoc.Element("Response").Element("DocumentElement").Elements("tblBlocks").ToList();

                            if (lTableBlocks.Count > 0)
                            {
                                foreach (XElement xTableBlocks in lTableBlocks)
                                {
                                    Block oBlocksNew = new Block();

                                    // int.Parse throws on a blank or non-numeric id. The loop then
                                    // stops, rows already added stay in obcBlocks, and the
                                    // "Ready." status below is skipped.
                                    oBlocksNew.AutoNumberSite = int.Parse(xTableBlocks.Element("colAutoNumberSite").Value);
                                    oBlocksNew.AutoNumberBlock = int.Parse(xTableBlocks.Element("colAutoNumberBlock").Value);
                                    oBlocksNew.BlockName = xTableBlocks.Element("colBlockName").Value;
                                    oBlocksNew.BlockDescription = xTableBlocks.Element("colBlockDescription").Value;
                                    // Pack URI of an image resource compiled into the Zodiac
                                    // assembly; every block gets the same icon.
                                    oBlocksNew.BlockImage = "/Zodiac;component/Assets/Images/building_100.png";
                                    oBlocksNew.Edit = true;

                                    obcBlocks.Add(oBlocksNew);
                                    oBlocksNew = null;
                                }
                            }
                            lTableBlocks = null;
                            break;

                        // A server-side error is only logged to the console, as "Exception="
                        // followed by the server's message; no dialog is shown.
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xDoc.Element("Response").Element("Return").Value + "=" + xDoc.Element("Response").Element("Message").Value);
                            break;

                        default:
                            // Any other Return value is shown to the user, with the server's
                            // Message as the text and the Return value as the caption.
                            MessageBox.Show(xDoc.Element("Response").Element("Message").Value, xDoc.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
                            break;
                    }

                    // Only reached when the whole reply was handled without throwing, so after an
                    // exception the status line keeps whatever it last showed.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in vmBlocks, [fnBlocksGet()] --> " + ex.Message);
            }
            finally
            {
                oMultipartFormDataContent = null;
                xDoc = null;
            }
        }


        /// <summary>
        /// Sends the edited name and description of one point and copies the server's saved values
        /// into the matching item in obcPoints. The caller must supply all five keys read below,
        /// since each value is looked up by name.
        /// </summary>
        internal static async Task fnPointUpdate(NameValueCollection nvcParam)
        {
            MultipartFormDataContent oMultipartFormDataContent = new MultipartFormDataContent();
            XDocument xDoc = new XDocument();
            string sResult = string.Empty;
            try
            {
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtAutoNumberSite"]), "txtAutoNumberSite");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtAutoNumberBlock"]), "txtAutoNumberBlock");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtAutoNumberPoint"]), "txtAutoNumberPoint");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtPointName"]), "txtPointName");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtPointDescription"]), "txtPointDescription");

                    var oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/PointUpdate", oMultipartFormDataContent);
                    sResult = await oResponse.Content.ReadAsStringAsync();

                    xDoc = XDocument.Parse(sResult);
                    switch (xDoc.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            List<XElement> lTablePoints = xDoc.Element("Response").Element("DocumentElement").Elements("tblPoints").ToList();

                            // The local list changes only when exactly one row comes back. Zero or
                            // several rows leave obcPoints untouched, even on "success".
                            if (lTablePoints.Count == 1)
                            {
                                XElement xTablePoints = lTablePoints[0];

                                // A linear search by id that stops at the first match. For
                                // example, if obcPoints holds ids 4, 7 and 9 and the reply carries
                                // 7, only index 1 changes. If the point is not in the list (say it
                                // was reloaded for another block), nothing changes.
                                for (int i = 0; i < obcPoints.Count; i++)
                                {
                                    // The returned id is parsed again on each pass of the loop. A
                                    // bad id throws only if obcPoints has at least one item.
                                    if (obcPoints[i].AutoNumberPoint == int.Parse(xTablePoints.Element("colAutoNumberPoint").Value))
                                    {
                                        // The item is edited in place rather than replaced, so the
                                        // collection itself raises no add or remove notification
                                        // for this change.
                                        obcPoints[i].PointName = xTablePoints.Element("colPointName").Value;
                                        obcPoints[i].PointDescription = xTablePoints.Element("colPointDescription").Value;
                                        break;
                                    }
                                }
                            }
                            lTablePoints = null;
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xDoc.Element("Response").Element("Return").Value + "=" + xDoc.Element("Response").Element("Message").Value);
                            break;

                        default:
                            MessageBox.Show(xDoc.Element("Response").Element("Message").Value, xDoc.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
                            break;
                    }
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (System.Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in vmPoints, [fnPointUpdate()] --> " + ex.Message);
            }
            finally
            {
                oMultipartFormDataContent = null;
                xDoc = null;
                nvcParam = null;
            }
        }


        /// <summary>
        /// Creates a point on the server from site, block, name and description. No point id is
        /// sent; the row the server sends back, with its own id, is appended to obcPoints.
        /// </summary>
        internal static async Task fnPointsAddNew(NameValueCollection nvcParam)
        {
            MultipartFormDataContent oMultipartFormDataContent = new MultipartFormDataContent();
            XDocument xDoc = new XDocument();
            string sResult = string.Empty;
            try
            {
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtAutoNumberSite"]), "txtAutoNumberSite");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtAutoNumberBlock"]), "txtAutoNumberBlock");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtPointName"]), "txtPointName");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtPointDescription"]), "txtPointDescription");

                    var oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/PointsAddNew", oMultipartFormDataContent);
                    sResult = await oResponse.Content.ReadAsStringAsync();

                    xDoc = XDocument.Parse(sResult);
                    switch (xDoc.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            List<XElement> lTablePoints = xDoc.Element("Response").Element("DocumentElement").Elements("tblPoints").ToList();

                            // Only a reply with exactly one row is added, so the foreach below
                            // runs at most once.
                            if (lTablePoints.Count == 1)
                            {
                                foreach (XElement xTablePoints in lTablePoints)
                                {
                                    Point oPointsNew = new Point();

                                    oPointsNew.AutoNumberPoint = int.Parse(xTablePoints.Element("colAutoNumberPoint").Value);
                                    oPointsNew.AutoNumberBlock = int.Parse(xTablePoints.Element("colAutoNumberBlock").Value);
                                    oPointsNew.PointName = xTablePoints.Element("colPointName").Value;
                                    oPointsNew.PointDescription = xTablePoints.Element("colPointDescription").Value;
                                    // Points use a different icon from blocks, again from a
                                    // resource in the Zodiac assembly.
                                    oPointsNew.PointImage = "/Zodiac;component/Assets/Images/point_100_map.png";

                                    // Appended without clearing the list and without checking that
                                    // its block matches the points currently loaded. Calling this
                                    // with another block's id mixes that point into the current
                                    // list.
                                    obcPoints.Add(oPointsNew);
                                    oPointsNew = null;
                                }
                            }
                            lTablePoints = null;
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xDoc.Element("Response").Element("Return").Value + "=" + xDoc.Element("Response").Element("Message").Value);
                            break;

                        default:
                            MessageBox.Show(xDoc.Element("Response").Element("Message").Value, xDoc.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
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
                vmConsole.fnConsoleMessageAdd("Exception in vmPoints, [fnPointsAddNew()] --> " + ex.Message);
            }
            finally
            {
                oMultipartFormDataContent = null;
                xDoc = null;
                nvcParam = null;
            }
        }


        /// <summary>
        /// Replaces obcPoints with the points of the site and block named in nvcParam. Both the
        /// txtAutoNumberSite and txtAutoNumberBlock keys must be set by the caller.
        /// </summary>
        internal static async Task fnPointsGet(NameValueCollection nvcParam)
        {
            MultipartFormDataContent oMultipartFormDataContent = new MultipartFormDataContent();
            XDocument xDoc = new XDocument();
            string sResult = string.Empty;
            try
            {
                if (await ZodiacClient.fnCheckConnection() == true)
                {
                    // Cleared before the request, as with blocks, so a failed reply shows an empty
                    // list instead of the previous block's points.
                    obcPoints.Clear();

                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtAutoNumberSite"]), "txtAutoNumberSite");
                    oMultipartFormDataContent.Add(new StringContent(nvcParam["txtAutoNumberBlock"]), "txtAutoNumberBlock");

                    var oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/PointsGet", oMultipartFormDataContent);
                    sResult = await oResponse.Content.ReadAsStringAsync();

                    xDoc = XDocument.Parse(sResult);
                    switch (xDoc.Element("Response").Element("Return").Value)
                    {
                        case "success":

                            List<XElement> lTablePoints = xDoc.Element("Response").Element("DocumentElement").Elements("tblPoints").ToList();

                            // An empty reply is valid and leaves the list empty. Each row is
                            // parsed and added in the order the server sent it.
                            if (lTablePoints.Count > 0)
                            {
                                foreach (XElement xTablePoints in lTablePoints)
                                {
                                    Point oPointsNew = new Point();

                                    // A non-numeric id throws here, leaving only the rows parsed
                                    // so far in the list.
                                    oPointsNew.AutoNumberPoint = int.Parse(xTablePoints.Element("colAutoNumberPoint").Value);
                                    oPointsNew.AutoNumberBlock = int.Parse(xTablePoints.Element("colAutoNumberBlock").Value);
                                    oPointsNew.PointName = xTablePoints.Element("colPointName").Value;
                                    oPointsNew.PointDescription = xTablePoints.Element("colPointDescription").Value;
                                    oPointsNew.PointImage = "/Zodiac;component/Assets/Images/point_100_map.png";

                                    obcPoints.Add(oPointsNew);

                                    oPointsNew = null;
                                }
                            }
                            lTablePoints = null;
                            break;

                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(xDoc.Element("Response").Element("Return").Value + "=" + xDoc.Element("Response").Element("Message").Value);
                            break;

                        default:
                            MessageBox.Show(xDoc.Element("Response").Element("Message").Value, xDoc.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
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
                // Logged and swallowed: obcPoints may be empty or partly filled at this point, and
                // the caller is not told.
                vmConsole.fnConsoleMessageAdd("Exception in vmPoints, [fnPointsGet()] --> " + ex.Message);
            }
            finally
            {
                oMultipartFormDataContent = null;
                xDoc = null;
                nvcParam = null;
            }
        }
    }
}
