/*
 * Loads the time zone and country lists from the server into two shared observable collections for
 * views to bind to. fnFillDictionaries checks the connection, then posts two requests with no
 * body, one after the other. Each reply is XML with the same Response, Return, Message and
 * DocumentElement shape. Each list is replaced only when its own reply reports success; an
 * unsuccessful reply is logged to the console and the next request still runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Models;

namespace Zodiac.ViewModels
{
    internal class vmTimeZonesCountries
    {
        public vmTimeZonesCountries()
        {
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await and cannot be awaited, so
        /// the lists may still be empty right after the call; errors never reach the caller and are
        /// only logged. An exception while loading time zones, such as a non-XML reply, stops the
        /// method before countries are requested.
        /// </summary>
        internal async static void fnFillDictionaries()
        {
            XDocument oReturnTimeZones = new XDocument();
            XDocument oReturnCountries = new XDocument();

            try
            {
                if (await ZodiacClient.fnCheckConnection())
                {
                    // Time Zones
                    var oResponse = await ZodiacClient.oHttpClient.PostAsync
                        (ZodiacClient.BaseDomainURL + "/Clients/TimeZonesGet", null);

                    oReturnTimeZones = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                    if (oReturnTimeZones.Element("Response").Element("Return").Value == "success")
                    {
                        List<XElement> oXElemsTimeZones = oReturnTimeZones.Element("Response").Element("DocumentElement").Elements("tblTimeZones").ToList();
                        // A new fill replaces the earlier rows rather than repeating them.
                        vmTimeZonesCountries.obcTimeZones.Clear();
                        if (oXElemsTimeZones.Count > 0)
                        {
                            foreach (XElement oXElem in oXElemsTimeZones)
                            {
                                // Each row gives an offset and a name. A row missing either
                                // element throws when its Value is read, after the clear, so the
                                // list keeps only the rows added before it.
                                vmTimeZonesCountries.obcTimeZones.Add(new GlobalTimeZones(oXElem.Element("colOffSet").Value, oXElem.Element("colTimeZone").Value));
                            }
                        }
                    }
                    else
                    {
                        // The countries request still follows this logged failure.
                        vmConsole.fnConsoleMessageAdd(oReturnTimeZones.Element("Response").Element("Return").Value + "=" +
                            oReturnTimeZones.Element("Response").Element("Message").Value);
                    }

                    // Countries
                    oResponse = await ZodiacClient.oHttpClient.PostAsync
                        (ZodiacClient.BaseDomainURL + "/Clients/CountriesGet", null);

                    oReturnCountries = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                    if (oReturnCountries.Element("Response").Element("Return").Value == "success")
                    {
                        List<XElement> oXElemsCountries = oReturnCountries.Element("Response").Element("DocumentElement").Elements("tblCountries").ToList();
                        vmTimeZonesCountries.dicCountries.Clear();
                        if (oXElemsCountries.Count > 0)
                        {
                            foreach (XElement oXElem in oXElemsCountries)
                            {
                                // Pairs are appended, so two rows with the same code both appear;
                                // nothing here enforces unique codes.
                                vmTimeZonesCountries.dicCountries.Add(new KeyValuePair<string, string>(oXElem.Element("colCountryCode").Value, oXElem.Element("colCountryName").Value));
                            }
                        }
                    }
                    else
                    {
                        vmConsole.fnConsoleMessageAdd(oReturnCountries.Element("Response").Element("Return").Value + "=" +
                            oReturnCountries.Element("Response").Element("Message").Value);
                    }
                    // Written only after both replies have been handled.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
                else
                {
                    ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in ZodiacPro Client, vmTimeZonesCountries, [fnFillDictionaries()] --> " + ex.Message);
            }
            finally
            {
                oReturnTimeZones = null;
            }
        }

        /// <summary>
        /// Offset and name entries from the last successful time zone reply; fnFillDictionaries
        /// clears and refills it.
        /// </summary>
        internal static ObservableCollection<GlobalTimeZones> obcTimeZones = new ObservableCollection<GlobalTimeZones>();

        /// <summary>
        /// Country code and name pairs. Observable, so a bound list shows them once filled.
        /// </summary>
        internal static ObservableCollection<KeyValuePair<string, string>> dicCountries = new ObservableCollection<KeyValuePair<string, string>>();

    }
}
