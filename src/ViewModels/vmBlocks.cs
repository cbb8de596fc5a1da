/*
 * Static state and server calls for the blocks of a site: the block list, the chosen block and
 * site, and three requests that load, rename and add blocks. Each request first checks the
 * connection. It then posts the login fields from vmClientLogin plus block fields as multipart
 * form data and parses the reply as XML, with a Response root holding Return, Message and
 * DocumentElement. A Return of "success" updates obcBlocks from the tblBlocks rows, "Exception"
 * goes to the console log, and any other value is shown in a message box. fnBlocksGet needs
 * SelectedSite set, and the other two change the list it filled.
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
    internal class vmBlocks
    {
        #region Properties

        /// <summary>
        /// Set to true when fnBlocksGet finishes, whether it loaded rows, found no connection or
        /// failed with an exception, so it marks that a load was tried rather than that it
        /// succeeded.
        /// </summary>
        public static bool bBlockLoadedBefore { get; set; } = false;

        /// <summary>
        /// Shared list of blocks for the selected site: cleared and refilled by fnBlocksGet, edited
        /// in place by fnBlockUpdate and appended to by fnBlocksAddNew.
        /// </summary>
        public static ObservableCollection<Block> obcBlocks = new ObservableCollection<Block>();

        private static Block _SelectedBlock;
        /// <summary>
        /// Plain wrapper over a static field; it raises no change notification when set.
        /// </summary>
        public static Block SelectedBlock
        {
            get { return _SelectedBlock; }
            set { _SelectedBlock = value; }
        }

        /// <summary>
        /// Sites to choose from; nothing in this class fills it.
        /// </summary>
        public static ObservableCollection<Site> obcSites = new ObservableCollection<Site>();

        private static Site _SelectedSite;
        /// <summary>
        /// Its AutoNumberSite is the site number fnBlocksGet sends. It must be set before that
        /// call, or reading it throws and the load is only logged as an exception.
        /// </summary>
        public static Site SelectedSite
        {
            get { return _SelectedSite; }
            set { _SelectedSite = value; }
        }

        #endregion

        /// <summary>
        /// Replaces obcBlocks with the blocks the server returns for SelectedSite. The list is
        /// cleared only after the connection check passes, so with no connection the old blocks
        /// stay and only the status line changes. Rows are added one by one as they are parsed. If
        /// the third row has a non-numeric colAutoNumberBlock, int.Parse throws, the first two
        /// blocks remain, and the catch logs the error.
        /// </summary>
        internal async static Task fnBlocksGet()
        {
            var form = new MultipartFormDataContent();
            XDocument oReturn = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    vmBlocks.obcBlocks.Clear();

                    // Create a parameter for each TextBox on the Form
                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(vmBlocks.SelectedSite.AutoNumberSite.ToString()), "txtAutoNumberSite");

                    // The endpoint path is appended to the shared client's base address. The whole
                    // reply body is read as a string before parsing, so a reply that is not XML
                    // throws here and lands in the catch.
                    var oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/BlocksGet", form);
                    oReturn = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                    // Element returns null for a missing element, so a reply without Response or
                    // Return throws a NullReferenceException that the catch logs.
                    switch (oReturn.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            List<XElement> oXElems = oReturn.Element("Response").Element("DocumentElement").Elements("tblBlocks").ToList();
                            // An empty success reply leaves the list empty, since it was cleared
                            // above.
                            if (oXElems.Count > 0)
                            {
                                foreach (XElement oXElem in oXElems)
                                {
                                    Block oBlock = new Block();
                                    oBlock.AutoNumberSite = int.Parse(oXElem.Element("colAutoNumberSite").Value);
                                    oBlock.AutoNumberBlock = int.Parse(oXElem.Element("colAutoNumberBlock").Value);
                                    oBlock.BlockName = oXElem.Element("colBlockName").Value;
                                    oBlock.BlockDescription = oXElem.Element("colBlockDescription").Value;
                                    // Every block gets the same packed image resource; the reply
                                    // carries no image.
                                    oBlock.BlockImage = "/Zodiac;component/Assets/Images/building_100.png";
                                    oBlock.Edit = true;
                                    vmBlocks.obcBlocks.Add(oBlock);
                                }
                            }
                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(oReturn.Element("Response").Element("Return").Value + "=" + oReturn.Element("Response").Element("Message").Value);
                            break;
                        default:
                            // Any Return other than the two handled values is shown to the user,
                            // with Message as the text and Return as the caption.
                            MessageBox.Show(oReturn.Element("Response").Element("Message").Value, oReturn.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
                            break;
                    }
                    // Reached after any parsed reply, including error replies; an exception skips
                    // it and leaves the earlier status text.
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
                form = null;
                oReturn = null;
                bBlockLoadedBefore = true;
            }
        }

        /// <summary>
        /// Sends an edited name and description for one block and, on success, copies the server's
        /// saved values back into the matching entry of obcBlocks. nvcParam must hold
        /// txtAutoNumberSite, txtAutoNumberBlock, txtBlockName and txtBlockDescription, and they
        /// are sent as given, with no checks here.
        /// </summary>
        internal async static Task fnBlockUpdate(NameValueCollection nvcParam)
        {
            var form = new MultipartFormDataContent();
            XDocument oReturn = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Create a parameter for each TextBox on the Form
                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(nvcParam["txtAutoNumberSite"]), "txtAutoNumberSite");
                    form.Add(new StringContent(nvcParam["txtAutoNumberBlock"]), "txtAutoNumberBlock");
                    form.Add(new StringContent(nvcParam["txtBlockName"]), "txtBlockName");
                    form.Add(new StringContent(nvcParam["txtBlockDescription"]), "txtBlockDescription");

                    var oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/BlockUpdate", form);
                    oReturn = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                    switch (oReturn.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            List<XElement> oXElems = oReturn.Element("Response").Element("DocumentElement").Elements("tblBlocks").ToList();
                            // Only a reply with exactly one row is applied; zero or several rows
                            // leave obcBlocks unchanged and show no message.
                            if (oXElems.Count == 1)
                            {
                                foreach (XElement oXElem in oXElems)
                                {
                                    // Matches on AutoNumberBlock and stops at the first hit; if no
                                    // loaded block has that number, nothing changes. Only the name
                                    // and description are copied, not the site number.
                                    for (int i = 0; i < vmBlocks.obcBlocks.Count; i++)
                                    {
                                        if (vmBlocks.obcBlocks[i].AutoNumberBlock == int.Parse(oXElem.Element("colAutoNumberBlock").Value))
                                        {
                                            vmBlocks.obcBlocks[i].BlockName = oXElem.Element("colBlockName").Value;
                                            vmBlocks.obcBlocks[i].BlockDescription = oXElem.Element("colBlockDescription").Value;
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(oReturn.Element("Response").Element("Return").Value + "=" + oReturn.Element("Response").Element("Message").Value);
                            break;
                        default:
                            MessageBox.Show(oReturn.Element("Response").Element("Message").Value, oReturn.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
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
                vmConsole.fnConsoleMessageAdd("Exception in vmBlocks, [fnBlockUpdate()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                oReturn = null;
                nvcParam = null;
            }
        }

        /// <summary>
        /// Creates a block on the server for the site in nvcParam and appends the row the server
        /// sends back, so the new entry carries the server-assigned AutoNumberBlock. No block
        /// number is sent; nvcParam needs txtAutoNumberSite, txtBlockName and txtBlockDescription.
        /// </summary>
        internal async static Task fnBlocksAddNew(NameValueCollection nvcParam)
        {
            var form = new MultipartFormDataContent();
            XDocument oReturn = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Create a parameter for each TextBox on the Form
                    form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    form.Add(new StringContent(nvcParam["txtAutoNumberSite"]), "txtAutoNumberSite");
                    form.Add(new StringContent(nvcParam["txtBlockName"]), "txtBlockName");
                    form.Add(new StringContent(nvcParam["txtBlockDescription"]), "txtBlockDescription");

                    var oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/BlocksAddNew", form);
                    oReturn = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                    switch (oReturn.Element("Response").Element("Return").Value)
                    {
                        case "success":
                            List<XElement> oXElems = oReturn.Element("Response").Element("DocumentElement").Elements("tblBlocks").ToList();

                            // As with updates, only a single returned row is used. It is appended
                            // without checking obcBlocks for the same number.
                            if (oXElems.Count == 1)
                            {
                                foreach (XElement oXElem in oXElems)
                                {
                                    Block oBlock = new Block();
                                    oBlock.AutoNumberBlock = int.Parse(oXElem.Element("colAutoNumberBlock").Value);
                                    oBlock.AutoNumberSite = int.Parse(oXElem.Element("colAutoNumberSite").Value);
                                    oBlock.BlockName = oXElem.Element("colBlockName").Value;
                                    oBlock.BlockDescription = oXElem.Element("colBlockDescription").Value;
                                    oBlock.BlockImage = "/Zodiac;component/Assets/Images/building_100.png";
                                    oBlock.Edit = true;
                                    vmBlocks.obcBlocks.Add(oBlock);
                                }
                            }
                            break;
                        case "Exception":
                            vmConsole.fnConsoleMessageAdd(oReturn.Element("Response").Element("Return").Value + "=" + oReturn.Element("Response").Element("Message").Value);
                            break;
                        default:
                            MessageBox.Show(oReturn.Element("Response").Element("Message").Value, oReturn.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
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
                vmConsole.fnConsoleMessageAdd("Exception in vmBlocks, [fnBlocksAddNew()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                oReturn = null;
                nvcParam = null;
            }
        }
    }
}
