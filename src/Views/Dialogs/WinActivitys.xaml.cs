/*
 * Shows one staff member's field activity records for a chosen day, fetched from the server as
 * XML, and lets them be saved as a pipe-separated file. The constructor that takes a
 * NameValueCollection stores it in a static field, which the Loaded, Get and Download handlers
 * read for the staff name, schedule number and selected username. Loaded fills a combo box with
 * the last fourteen days; picking one sets the date picker, and any date change turns Download off
 * until Get returns rows again. Get fills vmActivity.obcActivitys, which the list box is bound to.
 * Every handler except the date-change one logs its exceptions to vmConsole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zodiac.Code;
using Zodiac.Models;
using Zodiac.ViewModels;

using System.Xml.Linq;
using Microsoft.Win32;
using System.IO;
using System.Collections.Specialized;

namespace Zodiac.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WinActivitys.xaml
    /// </summary>
    public partial class WinActivitys : Window
    {
        /// <summary>
        /// Static, so every instance shares it; the parameterless constructor leaves it as the last
        /// collection given to the other constructor, or an empty one if none was.
        /// </summary>
        private static NameValueCollection _nvcParam = new NameValueCollection();
        public WinActivitys()
        {
            try
            {
                InitializeComponent();
                // Emptied before binding so rows from an earlier fetch are not shown when the
                // window opens.
                vmActivity.obcActivitys.Clear();
                lisActivitys.ItemsSource = vmActivity.obcActivitys;
                // Stops the picker from offering future days; the other constructor does not set
                // this limit.
                datActivity.DisplayDateEnd = DateTime.Now;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinActivitys, [WinActivitys()] --> " + ex.Message);
            }
        }
        public WinActivitys(NameValueCollection nvcParam)
        {
            try
            {
                InitializeComponent();
                WinActivitys._nvcParam = nvcParam;
                vmActivity.obcActivitys.Clear();
                lisActivitys.ItemsSource = vmActivity.obcActivitys;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinActivitys, [WinActivitys(nvc)] --> " + ex.Message);
            }
        }
        private async void WinActivitys_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The combo box is filled before today's date is set on the picker.
                await this.LoadDates();
                lblStaffName.Content = _nvcParam["txtFullName"];
                // Setting the date raises datActivity_SelectedDateChanged, which fills the date
                // label and disables Download.
                this.datActivity.SelectedDate = DateTime.Now;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinActivitys, [WinActivitys_Loaded()] --> " + ex.Message);
            }
        }
        private async void btnActivitysGet_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent oformContent;
            XDocument oXml;
            string sContent;

            oformContent = new MultipartFormDataContent();
            oXml = new XDocument();
            sContent = String.Empty;
            try
            {
                // Download starts off and is turned on only when a successful response has at
                // least one row.
                this.btnActivitysDownload.IsEnabled = false;
                vmActivity.obcActivitys.Clear();
                oformContent.Add(new StringContent(_nvcParam["txtAutoNumberSchedule"]), "txtAutoNumberSchedule");
                oformContent.Add(new StringContent(_nvcParam["txtUsernameSelected"]), "txtUsernameSelected");
                oformContent.Add(new StringContent(this.datActivity.SelectedDate?.ToString("yyyy-MM-dd")), "txtDate");
                // A login identity containing "@" is sent as txtEmailAddress to the Clients
                // endpoint; otherwise it is sent as txtUsername to the Staff endpoint, with the
                // other fields the same.
                if (vmClientLogin.EmailAddress.Contains("@"))
                {
                    oformContent.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    oformContent.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    // The body is read whatever the HTTP status; a body that is not XML makes
                    // Parse throw, and the catch below logs it.
                    sContent = await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/FieldActivitysGet", oformContent)).Content.ReadAsStringAsync();
                }
                else
                {
                    oformContent.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                    oformContent.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    sContent = await (await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountFieldActivitysGet", oformContent)).Content.ReadAsStringAsync();
                }
                oXml = XDocument.Parse(sContent);
                string sReturn;
                // The response must have a Response root with a Return child; if either is
                // missing, the null access throws and is logged.
                sReturn = oXml.Element("Response").Element("Return").Value;
                switch (sReturn)
                {
                    case "success":
                        // Each tblActivitys element under DocumentElement becomes one Activity.
                        List<XElement> oXmlNodes = oXml.Element("Response").Element("DocumentElement").Elements("tblActivitys").ToList();
                        if (oXmlNodes.Count > 0)
                        {
                            this.btnActivitysDownload.IsEnabled = true;
                            foreach (XElement oXmlNode in oXmlNodes)
                            {
                                // Both timestamps keep only the hour and minute, so a value with a
                                // time of 14:05:33 becomes "14:05". A missing col element throws
                                // mid-loop, leaving the rows already added in the list.
                                Activity oActivity = new Activity()
                                {
                                    AutoNumberStaffPatrol = oXmlNode.Element("colAutoNumberStaffPatrol").Value,
                                    Username = oXmlNode.Element("colUsername").Value,
                                    AuthenticationType = oXmlNode.Element("colAuthenticationType").Value,
                                    AutoNumberSite = oXmlNode.Element("colAutoNumberSite").Value,
                                    SiteName = oXmlNode.Element("colSiteName").Value,
                                    AutoNumberBlock = oXmlNode.Element("colAutoNumberBlock").Value,
                                    BlockName = oXmlNode.Element("colBlockName").Value,
                                    AutoNumberPoint = oXmlNode.Element("colAutoNumberPoint").Value,
                                    PointName = oXmlNode.Element("colPointName").Value,
                                    DateTimeInserted = DateTime.Parse(oXmlNode.Element("colDateTimeInserted").Value).ToString("HH:mm"),
                                    DateTimePhone = DateTime.Parse(oXmlNode.Element("colDateTimePhone").Value).ToString("HH:mm")
                                };
                                vmActivity.obcActivitys.Add(oActivity);
                            }
                        }
                        break;
                    // Both the Exception case and any other Return value log "Return=Message".
                    case "Exception":
                        vmConsole.fnConsoleMessageAdd(oXml.Element("Response").Element("Return").Value + "=" + oXml.Element("Response").Element("Message").Value);
                        break;
                    default:
                        vmConsole.fnConsoleMessageAdd(oXml.Element("Response").Element("Return").Value + "=" + oXml.Element("Response").Element("Message").Value);
                        break;
                }
                // Reached only when nothing above threw.
                ZodiacClient.fnStatusMessageWrite("Ready.");
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinActivitys, [btnActivitysGet_Click()] --> " + ex.Message);
            }
            finally
            {
                oformContent = null;
                oXml = null;
                sContent = null;
            }
        }
        internal async Task LoadDates()
        {
            try
            {
                this.comDates.SelectedValuePath = "Key";
                this.comDates.DisplayMemberPath = "Value";
                this.comDates.Items.Clear();
                // Thirteen days back plus i from 0 to 13 gives fourteen entries that end with
                // today.
                string sDate = DateTime.Now.AddDays(-13).ToString("yyyy-MM-dd");
                for (int i = 0; i < 14; i++)
                {
                    // Key is the bare yyyy-MM-dd date; Value adds the first three letters of the
                    // English day name, such as "(Wed)".
                    KeyValuePair<string, string> nvaItem = new KeyValuePair<string, string>(DateTime.Parse(sDate).AddDays(i).ToString("yyyy-MM-dd"), DateTime.Parse(sDate).AddDays(i).ToString("yyyy-MM-dd") + " (" + DateTime.Parse(sDate).AddDays(i).DayOfWeek.ToString().Substring(0, 3) + ")");
                    this.comDates.Items.Add(nvaItem);
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinActivitys, [LoadDates()] --> " + ex.Message);
            }
        }
        private void comDates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The picked entry's Key (yyyy-MM-dd) becomes the date that Get posts.
                if (this.comDates.SelectedValue != null)
                    this.datActivity.SelectedDate = DateTime.Parse(this.comDates.SelectedValue.ToString());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinActivitys, [comDates_SelectionChanged()] --> " + ex.Message);
            }
        }
        private void datActivity_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The label uses the "(ddd) dd MMMM yyyy" pattern; a cleared date leaves it empty.
            this.lblSelectedDate.Content = this.datActivity.SelectedDate?.ToString("(ddd) dd MMMM yyyy");
            // After any date change, from the picker or the combo box, Download stays off until
            // Get is run for the new date.
            this.btnActivitysDownload.IsEnabled = false;
        }
        private async void btnActivitysDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog dlgSaveFile = new SaveFileDialog();
                // The suggested name is the staff name, an underscore and the selected date as
                // yyyy-MM-dd.
                dlgSaveFile.FileName = lblStaffName.Content.ToString() + "_" + DateTime.Parse(this.datActivity.SelectedDate.ToString()).ToString("yyyy-MM-dd");
                dlgSaveFile.DefaultExt = ".csv";
                dlgSaveFile.Filter = "Text documents (.csv)|*.csv";
                bool? result = dlgSaveFile.ShowDialog();
                if (result == true)
                {
                    string sFileName = dlgSaveFile.FileName;
                                    // WriteAllText creates or overwrites the file with the header;
                                    // each row is then appended in list order, with "|" between
                                    // fields.
                                    File.WriteAllText(sFileName, "Site Name|Block Name|Point Name|Authentication Type|Time Server|Time Phone\r\n");
                    foreach (Activity oActivity in vmActivity.obcActivitys)
                    {
                        File.AppendAllText(sFileName, oActivity.SiteName + "|" + oActivity.BlockName + "|" + oActivity.PointName + "|" + oActivity.AuthenticationType + "|" + oActivity.DateTimeInserted + "|" + oActivity.DateTimePhone + "\r\n");
                    }
                    MessageBox.Show("Saved successfully.", "Download");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinActivitys, [btnActivitysDownload_Click()] --> " + ex.Message);
            }
            finally
            {
                // Runs after any attempt, including a cancelled dialog, so a further export needs
                // another Get.
                this.btnActivitysDownload.IsEnabled = false;
            }
        }
    }
}
