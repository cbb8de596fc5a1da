/*
 * Loads the authentication types from the server into one shared static list.
 * fnAuthenticationTypeGet first checks the connection, then posts with no body to the
 * AuthenticationTypesGet endpoint and parses the reply as XML. On a "success" Return, each
 * tblAuthenticationTypes row becomes an AuthenticationType. Otherwise the Return and Message texts
 * are logged to vmConsole. Every failure, including a missing XML element, is caught and logged
 * rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Models;

namespace Zodiac.ViewModels
{
    class vmAuthenticationType
    {
        public static List<AuthenticationType> lisAuthenticationTypes = new List<AuthenticationType>();

        public static async Task fnAuthenticationTypeGet()
        {
            XDocument oXDoc = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // The list is cleared only after the connection check passes, so an offline
                    // call keeps the previous entries; an exception partway through the loop
                    // leaves the list partly filled.
                    lisAuthenticationTypes.Clear();

                    System.Net.Http.HttpResponseMessage oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/AuthenticationTypesGet", null);

                    oXDoc = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                    if (oXDoc.Element("Response").Element("Return").Value == "success")
                    {
                        List<XElement> lisXml = oXDoc.Element("Response").Element("DocumentElement").Elements("tblAuthenticationTypes").ToList();

                        if (lisXml.Count > 0)
                        {
                            foreach (XElement xe in lisXml)
                            {
                                // The type code comes first and its description second; a row
                                // missing either element throws here, and the catch logs it.
                                lisAuthenticationTypes.Add(new AuthenticationType(xe.Element("colAuthenticationType").Value, xe.Element("colAuthenticationTypeDescription").Value));
                            }
                        }

                        lisXml = null;
                    }
                    else
                    {
                        // For example, a Return of "error" with Message "denied" logs
                        // "error=denied".
                        vmConsole.fnConsoleMessageAdd(oXDoc.Element("Response").Element("Return").Value + "=" + oXDoc.Element("Response").Element("Message").Value);
                    }

                    // Runs for both success and non-success replies, but not when an exception was
                    // thrown.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, vmAuthenticationType, [fnAuthenticationTypesGet()] --> " + ex.Message);
            }
            finally
            {
                oXDoc = null;
            }
        }
    }
}
