/*
 * Does for schedules what the rota view model does for rotas: a static obcSchedules list is
 * loaded, appended to and edited from the server's XML replies to form posts that carry the
 * vmClientLogin credentials. Each method checks the connection first and changes the list only
 * when Response/Return is "success". Other replies are logged to the console as "Return=Message",
 * and every exception is caught and logged inside the method. Schedule rows carry
 * colAutoNumberRota, the same column that Rota.AutoNumberRota is read from in vmRotas.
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
    class vmSchedules
    {
        #region Properties

        /// <summary>
        /// Shared by every caller: cleared and refilled by fnSchedulesGet, appended to by
        /// fnSchedulesAdd and edited in place by fnSchedulesUpdate, with entries keyed by
        /// AutoNumberSchedule.
        /// </summary>
        internal static ObservableCollection<Schedule> obcSchedules = new ObservableCollection<Schedule>();

        internal static Schedule SelectedSchedule { get; set; }


        internal static ObservableCollection<ScheduleDetail> obcScheduleDeatails = new ObservableCollection<ScheduleDetail>();

        internal static ScheduleDetail SelectedScheduleDetail { get; set; }




        #endregion


        #region Functions

        /// <summary>
        /// Always posts the login as txtEmailAddress to /Clients/SchedulesGet; unlike
        /// fnSchedulesAdd and fnSchedulesUpdate, there is no staff-username branch.
        /// </summary>
        internal static async Task fnSchedulesGet()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();

            XDocument oXDocument = new XDocument();

            List<XElement> lisXElements;

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // A null EmailAddress or Password makes StringContent throw
                    // ArgumentNullException, which the catch logs.
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");




                    // The body is read regardless of HTTP status; a body that is not XML throws in
                    // Parse and is logged by the catch.
                    oXDocument = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/SchedulesGet", form)).Content.ReadAsStringAsync());

                    if (oXDocument.Element("Response").Element("Return").Value == "success")
                    {
                        // Cleared only once success is confirmed, so an error reply keeps the old
                        // schedules; a row missing any of the six columns throws partway through
                        // and leaves only the rows before it.
                        obcSchedules.Clear();

                        lisXElements = oXDocument.Element("Response").Element("DocumentElement").Elements("tblSchedules").ToList();

                        if (lisXElements.Count > 0)
                        {
                            foreach (XElement oXElement in lisXElements)
                            {
                                Schedule oSchedule = new Schedule();
                                oSchedule.AutoNumberSchedule = oXElement.Element("colAutoNumberSchedule").Value;
                                oSchedule.ScheduleName = oXElement.Element("colScheduleName").Value;
                                oSchedule.ScheduleDescription = oXElement.Element("colScheduleDescription").Value;
                                oSchedule.ClientID = oXElement.Element("colClientID").Value;
                                oSchedule.WeekDay = oXElement.Element("colWeekDay").Value;
                                oSchedule.AutoNumberRota = oXElement.Element("colAutoNumberRota").Value;

                                obcSchedules.Add(oSchedule);
                            }
                        }

                        lisXElements = null;

                    }
                    else
                    {
                        // For example, Return "error" with Message "Bad login" logs "error=Bad
                        // login".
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
                // Only ex.Message is logged, not the stack trace.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, vmSchedules [fnSchedulesGet()] --> " + ex.Message);
            }
            finally
            {
                form.Dispose();
                oXDocument = null;
            }

        }

        /// <summary>
        /// Posts a new schedule and appends the single row echoed back on success. The nvcParam
        /// fields go in first, then the credentials. An address with "@" goes to
        /// /Clients/SchedulesAdd as txtEmailAddress; anything else, e.g. "staff01", goes to
        /// /Staff/StaffAccountSchedulesAdd as txtUsername.
        /// </summary>
        internal static async Task fnSchedulesAdd(NameValueCollection nvcParam)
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
                    // Each key becomes one part, because the indexer returns several values stored
                    // under one key as a single comma-joined string.
                    foreach (Object key in nvcParam)
                    {
                        form.Add(new StringContent(nvcParam[key.ToString()]), key.ToString());
                    }

                    if (vmClientLogin.EmailAddress.Contains("@"))
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/SchedulesAdd", form);
                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountSchedulesAdd", form);

                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }




                    oXDocument = XDocument.Parse(strResponse);

                    if (oXDocument.Element("Response").Element("Return").Value == "success")
                    {
                        lisXElements = oXDocument.Element("Response").Element("DocumentElement").Elements("tblSchedules").ToList();

                        // A success reply with zero or several rows adds nothing and logs nothing.
                        if (lisXElements.Count == 1)
                        {
                            Schedule oSchedule = new Schedule();
                            oSchedule.AutoNumberSchedule = lisXElements[0].Element("colAutoNumberSchedule").Value;
                            oSchedule.ScheduleName = lisXElements[0].Element("colScheduleName").Value;
                            oSchedule.ScheduleDescription = lisXElements[0].Element("colScheduleDescription").Value;
                            oSchedule.ClientID = lisXElements[0].Element("colClientID").Value;
                            oSchedule.WeekDay = lisXElements[0].Element("colWeekDay").Value;
                            oSchedule.AutoNumberRota = lisXElements[0].Element("colAutoNumberRota").Value;

                            obcSchedules.Add(oSchedule);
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, vmSchedules [fnSchedulesAdd()] --> " + ex.Message);
            }
            finally
            {
                form.Dispose();
                oXDocument = null;
                strResponse = null;
            }

        }

        /// <summary>
        /// Posts changed schedule fields and copies the returned name, description and weekday onto
        /// the matching obcSchedules entry; that entry's ClientID and AutoNumberRota stay as they
        /// were loaded.
        /// </summary>
        internal static async Task fnSchedulesUpdate(NameValueCollection nvcParam)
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
                    foreach (Object key in nvcParam)
                    {
                        form.Add(new StringContent(nvcParam[key.ToString()]), key.ToString());
                    }

                    // As in fnSchedulesAdd, the credentials are added after the caller's fields.
                    if (vmClientLogin.EmailAddress.Contains("@"))
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ScheduleUpdate", form);
                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                        oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountScheduleUpdate", form);

                        strResponse = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }




                    oXDocument = XDocument.Parse(strResponse);

                    if (oXDocument.Element("Response").Element("Return").Value == "success")
                    {
                        lisXElements = oXDocument.Element("Response").Element("DocumentElement").Elements("tblSchedules").ToList();

                        if (lisXElements.Count == 1)
                        {
                            XElement oXElement = lisXElements[0];

                            // The first match by AutoNumberSchedule string equality wins; with no
                            // match, e.g. before fnSchedulesGet has run, the local list stays as
                            // it was.
                            for (int i = 0; i < obcSchedules.Count; i++)
                            {
                                if (obcSchedules[i].AutoNumberSchedule == oXElement.Element("colAutoNumberSchedule").Value)
                                {
                                    // These in-place edits raise no collection-change event on
                                    // obcSchedules.
                                    obcSchedules[i].ScheduleName = oXElement.Element("colScheduleName").Value;
                                    obcSchedules[i].ScheduleDescription = oXElement.Element("colScheduleDescription").Value;
                                    obcSchedules[i].WeekDay = oXElement.Element("colWeekDay").Value;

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

                    // The status goes back to "Ready." after any reply that parsed, success or
                    // not; an exception skips this line.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, vmSchedules [fnSchedulesUpdate()] --> " + ex.Message);
            }
            finally
            {
                // Disposing the form also disposes its StringContent parts; the lines after it
                // only set local variables to null.
                form.Dispose();
                oXDocument = null;
                strResponse = null;
            }

        }

        #endregion
    }
}
