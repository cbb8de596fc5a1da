/*
 * Keeps an in-memory, process-wide copy of rotas and rota frequencies and keeps it in step with
 * the server over HTTP form posts. Each method checks the connection, then posts the logged-in
 * credentials from vmClientLogin plus any fields the caller supplies. It parses the XML reply and
 * changes the static collections only when Response/Return is "success"; any other Return is
 * written to the console as "Return=Message". Every member is static and the get methods clear
 * before refilling, so overlapping calls act on the same collections. Exceptions are caught and
 * logged here, so the returned task always completes without faulting.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Models;

namespace Zodiac.ViewModels
{
    /// <summary>
    /// Every member is static, so callers use the class name and all of them share one set of
    /// collections.
    /// </summary>
    class vmRotas
    {

        #region Properties

        /// <summary>
        /// Rebuilt in full by fnRotasGet, appended to by fnRotasAdd and edited in place by
        /// fnRotasUpdate; entries are matched by the AutoNumberRota string.
        /// </summary>
        internal static ObservableCollection<Rota> obcRotas = new ObservableCollection<Rota>();

        internal static Rota SelectedRota { get; set; }
        
        /// <summary>
        /// Frequency strings in the order the server returns them, replaced on each successful
        /// fnRotaFrequencyGet; after a failed or non-success call the earlier contents stay.
        /// </summary>
        internal static List<string> lisRotaFrequency = new List<string>();

        #endregion


        #region Functions

        /// <summary>
        /// Unlike the rota methods, this always posts the login as txtEmailAddress to the client
        /// endpoint and has no branch for staff usernames.
        /// </summary>
        internal static async Task fnRotaFrequencyGet()
        {
            // Disposed in finally, which also disposes the StringContent parts added to it.
            MultipartFormDataContent form = new MultipartFormDataContent();

            XDocument oXDocument = new XDocument();

            List<XElement> lisXElements;

            try
            {
                // When the check fails nothing is posted and the list keeps its old contents; only
                // the status line changes.
                if (await ZodiacClient.fnCheckConnection())
                {
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");




                    // The body is read whatever the HTTP status code is; a body that is not XML
                    // makes Parse throw, and the catch below logs it.
                    oXDocument = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotaFrequencysGet", form)).Content.ReadAsStringAsync());

                    // Element returns null for a missing node, so a reply without Response or
                    // Return throws NullReferenceException here, which the catch logs.
                    if (oXDocument.Element("Response").Element("Return").Value == "success")
                    {
                        // Cleared only once success is known, so a server-side error keeps the
                        // previous frequencies; if a row lacks colFrequency the loop throws and
                        // the list is left with only the rows read before it.
                        lisRotaFrequency.Clear();

                        lisXElements = oXDocument.Element("Response").Element("DocumentElement").Elements("tblRotaFrequencys").ToList();

                        if (lisXElements.Count > 0)
                        {
                            foreach (XElement oXElement in lisXElements)
                            {
                                lisRotaFrequency.Add(oXElement.Element("colFrequency").Value);
                            }
                        }

                        lisXElements = null;

                    }
                    else
                    {
                        // For example, Return "error" with Message "Bad login" logs "error=Bad
                        // login"; a reply with no Message element throws and is logged as an
                        // exception instead.
                        vmConsole.fnConsoleMessageAdd(oXDocument.Element("Response").Element("Return").Value + "=" + oXDocument.Element("Response").Element("Message").Value);
                    }

                    // Written after both success and non-success replies, but skipped when an
                    // exception jumps to the catch.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is kept; the stack trace is not logged.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, vmRotas [fnRotaFrequencyGet()] --> " + ex.Message);
            }
            finally
            {
                form.Dispose();
                oXDocument = null;
            }

        }

        /// <summary>
        /// Reloads obcRotas from the server. An address containing "@" is treated as a client login
        /// and sent as txtEmailAddress to /Clients/RotasGet; anything else, e.g. "staff01", is sent
        /// as txtUsername to /Staff/StaffAccountRotasGet. Both replies are read the same way.
        /// </summary>
        internal static async Task fnRotasGet()
        {
            HttpResponseMessage oHttpResponseMessage;

            MultipartFormDataContent form = new MultipartFormDataContent();

            XDocument oXDocument = new XDocument();

            List<XElement> lisXElements;

            string strResponse = "";

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // A null EmailAddress throws here before anything is posted, and the catch
                    // logs it.
                    if (vmClientLogin.EmailAddress.Contains("@"))
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotasGet", form);
                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountRotasGet", form);
                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }




                    oXDocument = XDocument.Parse(strResponse);

                    if (oXDocument.Element("Response").Element("Return").Value == "success")
                    {
                        // Clear raises a Reset notification before the rows are added one by one,
                        // so a bound view sees the list empty and then refill; a missing column in
                        // any row leaves the list partly filled.
                        obcRotas.Clear();

                        lisXElements = oXDocument.Element("Response").Element("DocumentElement").Elements("tblRotas").ToList();

                        if (lisXElements.Count > 0)
                        {
                            foreach (XElement oXElement in lisXElements)
                            {
                                // Every column is read through .Value, so each tblRotas row must
                                // carry all five elements or the whole load stops at that row.
                                Rota oRota = new Rota();
                                oRota.AutoNumberRota = oXElement.Element("colAutoNumberRota").Value;
                                oRota.RotaName = oXElement.Element("colRotaName").Value;
                                oRota.RotaDescription = oXElement.Element("colRotaDescription").Value;
                                oRota.ClientID = oXElement.Element("colClientID").Value;
                                oRota.Frequency = oXElement.Element("colFrequency").Value;

                                obcRotas.Add(oRota);
                            }
                        }

                        lisXElements = null;

                    }
                    else
                    {
                        vmConsole.fnConsoleMessageAdd(oXDocument.Element("Response").Element("Return").Value + "=" + oXDocument.Element("Response").Element("Message").Value);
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, vmRotas [fnRotasGet()] --> " + ex.Message);
            }
            finally
            {
                form.Dispose();
                oXDocument = null;
                strResponse = null;
            }

        }

        /// <summary>
        /// Sends a new rota to the server and, on success, appends the row the server echoes back.
        /// Fields from nvcParam go into the form before the credentials, so a caller key named
        /// txtPassword, txtEmailAddress or txtUsername would be sent as a second part with that
        /// name.
        /// </summary>
        internal static async Task fnRotasAdd(NameValueCollection nvcParam)
        {
            HttpResponseMessage oHttpResponseMessage;

            MultipartFormDataContent form = new MultipartFormDataContent();

            XDocument oXDocument = new XDocument();

            List<XElement> lisXElements;

            string strResponse = "";

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Enumerating a NameValueCollection yields its keys, and the indexer joins
                    // several values of one key with commas, so each key becomes one form part; a
                    // null value makes StringContent throw ArgumentNullException, which the catch
                    // logs.
                    foreach (Object key in nvcParam)
                    {
                        form.Add(new StringContent(nvcParam[key.ToString()]), key.ToString());
                    }

                    if (vmClientLogin.EmailAddress.Contains("@"))
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotasAdd", form);
                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountRotasAdd", form);
                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }




                    oXDocument = XDocument.Parse(strResponse);

                    if (oXDocument.Element("Response").Element("Return").Value == "success")
                    {
                        lisXElements = oXDocument.Element("Response").Element("DocumentElement").Elements("tblRotas").ToList();

                        // Only a reply with exactly one row is added; zero or several rows leave
                        // obcRotas untouched and log nothing, even though Return was success.
                        if (lisXElements.Count == 1)
                        {
                            Rota oRota = new Rota();
                            oRota.AutoNumberRota = lisXElements[0].Element("colAutoNumberRota").Value;
                            oRota.RotaName = lisXElements[0].Element("colRotaName").Value;
                            oRota.RotaDescription = lisXElements[0].Element("colRotaDescription").Value;
                            oRota.ClientID = lisXElements[0].Element("colClientID").Value;
                            oRota.Frequency = lisXElements[0].Element("colFrequency").Value;

                            // Appended at the end of the list; fnRotasGet later rebuilds the list
                            // in the order the server replies.
                            obcRotas.Add(oRota);
                        }

                        lisXElements = null;

                    }
                    else
                    {
                        vmConsole.fnConsoleMessageAdd(oXDocument.Element("Response").Element("Return").Value + "=" + oXDocument.Element("Response").Element("Message").Value);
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, vmRotas [fnRotasAdd()] --> " + ex.Message);
            }
            finally
            {
                form.Dispose();
                oXDocument = null;
                strResponse = null;
            }

        }

        /// <summary>
        /// Sends changed rota fields and, on success, copies the returned name, description and
        /// frequency onto the matching entry of obcRotas. Here the credentials go into the form
        /// before the nvcParam fields, the reverse of fnRotasAdd.
        /// </summary>
        internal static async Task fnRotasUpdate(NameValueCollection nvcParam)
        {
            HttpResponseMessage oHttpResponseMessage;

            MultipartFormDataContent form = new MultipartFormDataContent();

            XDocument oXDocument = new XDocument();

            List<XElement> lisXElements;

            string strResponse = "";

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {

                    if (vmClientLogin.EmailAddress.Contains("@"))
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                        foreach (Object key in nvcParam)
                        {
                            form.Add(new StringContent(nvcParam[key.ToString()]), key.ToString());
                        }

                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/RotaUpdate", form);
                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                        foreach (Object key in nvcParam)
                        {
                            form.Add(new StringContent(nvcParam[key.ToString()]), key.ToString());
                        }

                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountRotaUpdate", form);
                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }



                    oXDocument = XDocument.Parse(strResponse);

                    if (oXDocument.Element("Response").Element("Return").Value == "success")
                    {
                        lisXElements = oXDocument.Element("Response").Element("DocumentElement").Elements("tblRotas").ToList();

                        if (lisXElements.Count == 1)
                        {
                            XElement oXElement = lisXElements[0];

                            // Linear scan by AutoNumberRota string equality, and the break stops
                            // at the first match. If nothing matches, for example because obcRotas
                            // was never loaded, the server keeps the change but the local list
                            // stays as it was.
                            for (int i = 0; i < obcRotas.Count; i++)
                            {
                                if (obcRotas[i].AutoNumberRota == oXElement.Element("colAutoNumberRota").Value)
                                {
                                    // Edits the existing Rota in place rather than replacing it,
                                    // so obcRotas raises no collection-change event; ClientID is
                                    // not copied.
                                    obcRotas[i].RotaName = oXElement.Element("colRotaName").Value;
                                    obcRotas[i].RotaDescription = oXElement.Element("colRotaDescription").Value;
                                    obcRotas[i].Frequency = oXElement.Element("colFrequency").Value;

                                    break;
                                }
                            }

                            oXElement = null;
                        }

                        lisXElements = null;

                    }
                    else
                    {
                        vmConsole.fnConsoleMessageAdd(oXDocument.Element("Response").Element("Return").Value + "=" + oXDocument.Element("Response").Element("Message").Value);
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, vmRotas [fnRotasUpdate()] --> " + ex.Message);
            }
            finally
            {
                // Runs on the success, non-success, no-connection and exception paths alike.
                form.Dispose();
                oXDocument = null;
                strResponse = null;
            }

        }

        #endregion
    }
}
