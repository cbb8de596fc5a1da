/*
 * Fetches the week day names from the server into a static list shared across the application.
 * fnWeekDaysGet checks the connection, posts the stored login credentials as a multipart form,
 * parses the XML reply and refills the list only when the reply reports success; other outcomes go
 * to the console or status bar.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Zodiac.Code;

namespace Zodiac.ViewModels
{
    class vmWeekDay
    {
        #region RegionGLobalClassList::List of Sting for WeekDay
        /// <summary>
        /// Shared by every caller; fnWeekDaysGet clears and refills this same instance rather than
        /// replacing it.
        /// </summary>
        internal static List<string> lisWeekDay = new List<string>();
        #endregion

        #region RegionAsynchProcess::INFRASTRUCTURE
        internal async static Task fnWeekDaysGet()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument oServerResponseMessage = new XDocument();
            try
            {                
                // ========== CHECK SERVER CONNECTION ===========
                if (await ZodiacClient.fnCheckConnection())
                {
                    // ======== ADD CREDENTIALS =========
                    form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    // Credentials come from vmClientLogin, so login must happen first; a null
                    // email or password makes StringContent throw, and the catch below logs it.
                    form.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    
                    // ======= POST CREDENTIALS & REQUEST WEEK DAY LIST =========
                    oServerResponseMessage = XDocument.Parse(await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/WeekDaysGet", form)).Content.ReadAsStringAsync());
                    // Expects a Response root with a Return child; a missing element throws and is
                    // logged by the catch.
                    if (oServerResponseMessage.Element("Response").Element("Return").Value == "success")
                    {
                        // Cleared before the rows are read, so an exception partway through leaves
                        // the list partly filled.
                        lisWeekDay.Clear();
                        List<XElement> lisserverResponse = oServerResponseMessage.Element("Response").Element("DocumentElement").Elements("tblWeekDays").ToList();
                        if(lisserverResponse.Count > 0)
                        {
                            foreach (XElement row in lisserverResponse)
                            {
                                lisWeekDay.Add(row.Element("colWeekDay").Value);
                            }
                        }
                        lisserverResponse = null;
                    }
                    else
                    {
                        vmConsole.fnConsoleMessageAdd(oServerResponseMessage.Element("Response").Element("Return").Value + "=" + oServerResponseMessage.Element("Response").Element("Message").Value);
                    }
                    // ========= RESET STATUS MESSAGE ========
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (System.Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, vmWeekDay [fnWeekDaysGet()] --> " + ex.Message);
            }
            finally
            {
                // Disposes the form whatever happened; the status line is not reset to "Ready."
                // when an exception was caught.
                form.Dispose();
                oServerResponseMessage = null;
            }
        }
        #endregion
    }
}
