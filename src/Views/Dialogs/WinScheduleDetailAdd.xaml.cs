/*
 * Adds one timed detail to the schedule selected in vmSchedules, letting the user pick a site,
 * then a block of that site, then a point of that block, plus an hour, a minute and an
 * authentication type. Sites come from vmSites.obcSites, while blocks and points are fetched from
 * the server each time the site or block selection changes. Each fetch and the save post multipart
 * form fields with the login from vmClientLogin, and every reply is XML read through
 * Response/Return. Save checks all six combos, posts the detail, and on success appends the
 * returned record to vmSchedules.obcScheduleDeatails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Helpers;
using Zodiac.Models;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinScheduleDetailAdd : Window
    {
        #region Private Properties

        /// <summary>
        /// Because the combo's ItemsSource is this list of plain strings, its SelectedValue is the
        /// string itself, and save sends that string as txtAuthenticationType.
        /// </summary>
        static List<string> lisAuthenticationType = new List<string> { "In", "Ack", "Out" };

        /// <summary>
        /// Count the site and block selections, so only the reply to the latest one fills the
        /// block or point list.
        /// </summary>
        int iBlocksRequest = 0;
        int iPointsRequest = 0;

        #endregion

        #region Constructors

        public WinScheduleDetailAdd()
        {
            try
            {
                InitializeComponent();

                // The hour and minute lists come from Times, and save joins the displayed Text of
                // the two combos with ":", so the sent time takes the format of those lists.
                cmbHour.ItemsSource = Times.listHours;
                cmbMinute.ItemsSource = Times.listMinutes;
                comAuthenticationType.ItemsSource = lisAuthenticationType;

                // LoadSites has no await inside, so it runs to its end before the constructor goes
                // on, and its own catch logs any failure.
                LoadSites();
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so the window can still open with some combos
                // left unfilled.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleDetailAdd, [WinScheduleDetailAdd()] --> " + ex.Message);
            }
        }

        #endregion

        #region Private Event Methods

        /// <summary>
        /// If vmSchedules.SelectedSchedule is null, the exception is logged and the three labels
        /// keep whatever the markup gave them.
        /// </summary>
        private void WinScheduleDetailAdd_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                lblScheduleName.Content = vmSchedules.SelectedSchedule.ScheduleName;
                lblScheduleDescription.Text = vmSchedules.SelectedSchedule.ScheduleDescription;
                lblWeekDay.Content = vmSchedules.SelectedSchedule.WeekDay;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleDetailAdd, [WinScheduleDetailAdd_Loaded()] --> " + ex.Message);
            }
        }
        
        private async Task LoadSites()
        {
            try
            {
                // Items are KeyValuePair entries, so SelectedValue becomes the site number as a
                // string, which the block request sends as txtAutoNumberSite, while the Value text
                // is what the user sees.
                comSelectSite.SelectedValuePath = "Key";
                comSelectSite.DisplayMemberPath = "Value";

                if (vmSites.obcSites.Count > 0)
                {
                    foreach (Site oSite in vmSites.obcSites)
                    {
                        // For example, site number 12 named North with description Gate is shown
                        // as "North *** Gate" and carries the key "12".
                        KeyValuePair<string, string> oPair = new KeyValuePair<string, string>(oSite.AutoNumberSite.ToString(), oSite.SiteName + " *** " + oSite.SiteDescription);
                        comSelectSite.Items.Add(oPair);
                    }
                }
                else
                {
                    // The "-0" key marks a placeholder that save rejects as no selection; choosing
                    // it still runs the block handler, which posts "-0" as the site number.
                    KeyValuePair<string, string> oTempPair = new KeyValuePair<string, string>("-0", "No Site Data");
                    comSelectSite.Items.Add(oTempPair);
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleDetailAdd, [LoadSites()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Clears the block list and refills it from the server for the chosen site. If a block was
        /// selected, clearing the list deselects it, and the block handler raised for that returns
        /// at its SelectedIndex check.
        /// </summary>
        private async void comSelectSite_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MultipartFormDataContent oFormData;
            XDocument oXDocument;
            string strResult;

            oFormData = new MultipartFormDataContent();
            oXDocument = new XDocument();
            strResult = string.Empty;
            // The counter goes up before any await, so a later selection has already raised it by
            // the time an earlier reply returns. For example, picking site A makes request 1 and
            // picking site B makes request 2; when A's reply arrives, 1 differs from 2, and it is
            // dropped.
            int iRequest = ++iBlocksRequest;

            try
            {
                // SelectedIndex is -1 when the selection is cleared; then nothing is sent and the
                // status line is left as it is.
                if (comSelectSite.SelectedIndex >= 0)
                {
                    comSelectBlock.Items.Clear();
                    comSelectBlock.SelectedValuePath = "Key";
                    comSelectBlock.DisplayMemberPath = "Value";

                    if (comSelectSite.SelectedValue != null)
                    {
                        // Both branches send the same login value, under txtEmailAddress for the
                        // client endpoint and under txtUsername for the staff endpoint.
                        if (vmClientLogin.EmailAddress.Contains("@") == true)    //email means client
                        {
                            oFormData.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                            oFormData.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                            oFormData.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                            oFormData.Add(new StringContent(comSelectSite.SelectedValue.ToString()), "txtAutoNumberSite");

                            // The body is read whatever the HTTP status is; a body that is not XML
                            // makes Parse throw, and the catch below logs it.
                            HttpResponseMessage oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/BlocksGet", oFormData);
                            strResult = await oHttpResponseMessage.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            oFormData.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                            oFormData.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                            oFormData.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                            oFormData.Add(new StringContent(comSelectSite.SelectedValue.ToString()), "txtAutoNumberSite");

                            HttpResponseMessage oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountBlocksGet", oFormData);
                            strResult = await oHttpResponseMessage.Content.ReadAsStringAsync();
                        }
                        
                        // A reply to an earlier site is dropped, so two sites' blocks never mix.
                        if (iRequest != iBlocksRequest)
                            return;

                        // The reply is expected to hold Response/Return, Response/Message and rows
                        // under Response/DocumentElement; a missing element throws a
                        // NullReferenceException that the catch logs.
                        oXDocument = XDocument.Parse(strResult);

                        switch (oXDocument.Element("Response").Element("Return").Value)
                        {
                            case "success":     //process the Blocks or message

                                // Each tblBlocks row gives its colAutoNumberBlock as the key and
                                // "name *** description" as the shown text, the same form used for
                                // sites.
                                List<XElement> lisBlocks = oXDocument.Element("Response").Element("DocumentElement").Elements("tblBlocks").ToList();
                                if (lisBlocks.Count > 0)
                                {
                                    foreach (XElement oBlock in lisBlocks)
                                    {
                                        KeyValuePair<string, string> oPair = new KeyValuePair<string, string>(oBlock.Element("colAutoNumberBlock").Value, oBlock.Element("colBlockName").Value + " *** " + oBlock.Element("colBlockDescription").Value);
                                        comSelectBlock.Items.Add(oPair);
                                    }
                                }
                                break;

                            case "Exception":     //console message
                                // The console gets "Exception=" followed by the server's message,
                                // and the block list stays empty, so the check below adds the
                                // placeholder.
                                vmConsole.fnConsoleMessageAdd(oXDocument.Element("Response").Element("Return").Value + "=" + oXDocument.Element("Response").Element("Message").Value);

                                break;

                            default:

                                // Any other Return value puts the placeholder in at once, so the
                                // check below adds nothing more.
                                KeyValuePair<string, string> oTempPair = new KeyValuePair<string, string>("-0", "No Block Data");
                                comSelectBlock.Items.Add(oTempPair);
                                break;
                        }

                        // This covers a success reply with no rows and the Exception case, so
                        // every parsed reply leaves at least one entry to pick from.
                        if (comSelectBlock.Items.Count < 1)
                        {
                            KeyValuePair<string, string> oDefaultPair = new KeyValuePair<string, string>("-0", "No Block Data");
                            comSelectBlock.Items.Add(oDefaultPair);
                        }
                    }

                    // A dropped reply returns before this line, so only the latest request resets
                    // the status text; the finally block still runs on that early return.
                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleDetailAdd, [comSelectSite_SelectionChanged()] --> " + ex.Message);
            }
            finally 
            {
                // Each local is set back to null once the handler ends, on the early return and
                // after a logged exception alike.
                oFormData = null;
                oXDocument = null;
                strResult = null;
            }
        }

        /// <summary>
        /// Clears the point list and refills it from the server for the chosen site and block,
        /// following the same steps as the site handler.
        /// </summary>
        private async void comSelectBlock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MultipartFormDataContent oFormData;
            XDocument oXDocument;
            string strResult;

            oFormData = new MultipartFormDataContent();
            oXDocument = new XDocument();
            strResult = string.Empty;
            // Works like the block counter: only the reply whose number still equals
            // iPointsRequest fills the point list.
            int iRequest = ++iPointsRequest;

            try
            {
                // The block list is cleared when the site changes, which gives -1 here and makes
                // this handler do nothing.
                if (comSelectBlock.SelectedIndex >= 0)
                {
                    comSelectPoint.Items.Clear();
                    comSelectPoint.SelectedValuePath = "Key";
                    comSelectPoint.DisplayMemberPath = "Value";

                    // Points are keyed by both site and block, so both selections must have a
                    // value before a request is made.
                    if (comSelectSite.SelectedValue != null && comSelectBlock.SelectedValue != null)
                    {
                        // The site and block numbers are added ahead of the login fields; the
                        // server reads the fields by name.
                        oFormData.Add(new StringContent(comSelectSite.SelectedValue.ToString()), "txtAutoNumberSite");
                        oFormData.Add(new StringContent(comSelectBlock.SelectedValue.ToString()), "txtAutoNumberBlock");
                        
                        // As in the block request, the client endpoint takes the login as
                        // txtEmailAddress and the staff endpoint takes it as txtUsername.
                        if (vmClientLogin.EmailAddress.Contains("@") == true)    //email means client
                        {
                            oFormData.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                            oFormData.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                            oFormData.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                            HttpResponseMessage oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/PointsGet", oFormData);
                            strResult = await oHttpResponseMessage.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            oFormData.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                            oFormData.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                            oFormData.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                            HttpResponseMessage oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountPointsGet", oFormData);
                            strResult = await oHttpResponseMessage.Content.ReadAsStringAsync();
                        }
                        
                        // A reply to an earlier block is dropped, so two blocks' points never mix.
                        if (iRequest != iPointsRequest)
                            return;

                        // The same Response layout as the block reply is expected, with point rows
                        // under DocumentElement.
                        oXDocument = XDocument.Parse(strResult);

                        switch (oXDocument.Element("Response").Element("Return").Value)
                        {
                            case "success":     //process the Points or message

                                // Each tblPoints row becomes a pair of colAutoNumberPoint and
                                // "name *** description".
                                List<XElement> lisPoints = oXDocument.Element("Response").Element("DocumentElement").Elements("tblPoints").ToList();
                                if (lisPoints.Count > 0)
                                {
                                    foreach (XElement oPoint in lisPoints)
                                    {
                                        KeyValuePair<string, string> oPair = new KeyValuePair<string, string>(oPoint.Element("colAutoNumberPoint").Value, oPoint.Element("colPointName").Value + " *** " + oPoint.Element("colPointDescription").Value);
                                        comSelectPoint.Items.Add(oPair);
                                    }
                                }
                                break;

                            case "Exception":     //console message
                                // Only logs to the console; the empty list is then filled with the
                                // placeholder below.
                                vmConsole.fnConsoleMessageAdd(oXDocument.Element("Response").Element("Return").Value + "=" + oXDocument.Element("Response").Element("Message").Value);

                                break;

                            default:

                                KeyValuePair<string, string> oTempPair = new KeyValuePair<string, string>("-0", "No Point Data");
                                comSelectPoint.Items.Add(oTempPair);
                                break;
                        }

                        // A success reply with no rows, or an Exception reply, leaves the list
                        // with the single "No Point Data" entry.
                        if (comSelectPoint.Items.Count < 1)
                        {
                            KeyValuePair<string, string> oDefaultPair = new KeyValuePair<string, string>("-0", "No Point Data");
                            comSelectPoint.Items.Add(oDefaultPair);
                        }
                    }

                    ZodiacClient.fnStatusMessageWrite("Ready.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleDetailAdd, [comSelectBlock_SelectionChanged()] --> " + ex.Message);
            }
            finally 
            {
                oFormData = null;
                oXDocument = null;
                strResult = null;
            }
        }

        /// <summary>
        /// Checks every input, posts the new detail, and adds the record the server returns to the
        /// schedule's detail list.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent oFormData;
            XDocument oXDocument;
            string strResult;
            string strActionTime;
            string strMessage;

            oFormData = new MultipartFormDataContent();
            oXDocument = new XDocument();
            strResult = string.Empty;
            // This default is replaced by the chosen hour and minute before anything is sent; it
            // is never posted by itself.
            strActionTime = "00:00";
            strMessage = string.Empty;
            
            try
            {
                // A failing combo gets a red border, and a passing one goes back to gray. The
                // thickness set for a failure stays in place after that.
                // A "-0" placeholder (no site, block or point data) counts as no selection.
                if (comSelectSite.SelectedIndex < 0 || (string)comSelectSite.SelectedValue == "-0")
                {
                    comSelectSite.BorderBrush = Brushes.Red;
                    comSelectSite.BorderThickness = new Thickness(1, 1, 1, 1);

                    strMessage = strMessage + "Please select a Site." + "\r\n\r\n";
                }
                else
                {
                    comSelectSite.BorderBrush = Brushes.Gray;
                }

                if (comSelectBlock.SelectedIndex < 0 || (string)comSelectBlock.SelectedValue == "-0")
                {
                    comSelectBlock.BorderBrush = Brushes.Red;
                    comSelectBlock.BorderThickness = new Thickness(1, 1, 1, 1);

                    strMessage = strMessage + "Please select a Block." + "\r\n\r\n";
                }
                else
                {
                    comSelectBlock.BorderBrush = Brushes.Gray;
                }

                if (comSelectPoint.SelectedIndex < 0 || (string)comSelectPoint.SelectedValue == "-0")
                {
                    comSelectPoint.BorderBrush = Brushes.Red;
                    comSelectPoint.BorderThickness = new Thickness(1, 1, 1, 1);

                    strMessage = strMessage + "Please select a Point." + "\r\n\r\n";
                }
                else
                {
                    comSelectPoint.BorderBrush = Brushes.Gray;
                }

                // The hour and minute combos have no placeholder entries, so a selection alone is
                // enough to pass.
                if (cmbHour.SelectedIndex < 0)
                {
                    cmbHour.BorderBrush = Brushes.Red;
                    cmbHour.BorderThickness = new Thickness(1, 1, 1, 1);

                    strMessage = strMessage + "Please select the Hour for action time." + "\r\n\r\n";
                }
                else
                {
                    cmbHour.BorderBrush = Brushes.Gray;
                }

                if (cmbMinute.SelectedIndex < 0)
                {
                    cmbMinute.BorderBrush = Brushes.Red;
                    cmbMinute.BorderThickness = new Thickness(2, 2, 2, 2);

                    strMessage = strMessage + "Please select the Minute for action time." + "\r\n\r\n";
                }
                else
                {
                    cmbMinute.BorderBrush = Brushes.Gray;
                }

                // The authentication type must be one of the three entries from
                // lisAuthenticationType.
                if (comAuthenticationType.SelectedIndex < 0)
                {
                    comAuthenticationType.BorderBrush = Brushes.Red;
                    comAuthenticationType.BorderThickness = new Thickness(1, 1, 1, 1);

                    strMessage = strMessage + "Please select Authentication Type." + "\r\n\r\n";
                }
                else
                {
                    comAuthenticationType.BorderBrush = Brushes.Gray;
                }

                // Each failed check appends its line and a blank line, so an empty message means
                // all six passed. For example, with no site and no minute chosen, the message
                // holds two lines, and nothing is posted.
                if (strMessage == string.Empty)
                {
                    // For example, an hour shown as 07 and a minute shown as 30 give "07:30".
                    strActionTime = cmbHour.Text + ":" + cmbMinute.Text;
                    
                    // The schedule number is read from the selected schedule at save time, not
                    // when the window loaded.
                    oFormData.Add(new StringContent(vmSchedules.SelectedSchedule.AutoNumberSchedule), "txtAutoNumberSchedule");
                    oFormData.Add(new StringContent(strActionTime), "txtActionTime");
                    // SelectedValue is the chosen string itself, such as "Ack".
                    oFormData.Add(new StringContent(comAuthenticationType.SelectedValue.ToString()), "txtAuthenticationType");
                    oFormData.Add(new StringContent(comSelectSite.SelectedValue.ToString()), "txtAutoNumberSite");
                    oFormData.Add(new StringContent(comSelectBlock.SelectedValue.ToString()), "txtAutoNumberBlock");
                    oFormData.Add(new StringContent(comSelectPoint.SelectedValue.ToString()), "txtAutoNumberPoint");
                    
                    // The detail fields are the same for both endpoints; only the login field name
                    // and the URL differ.
                    if (vmClientLogin.EmailAddress.Contains("@") == true)    //email means client
                    {
                        oFormData.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        oFormData.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                        oFormData.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                        HttpResponseMessage oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ScheduleDetailsAdd", oFormData);
                        strResult = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        oFormData.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                        oFormData.Add(new StringContent(vmClientLogin.EmailAddress), "txtUsername");
                        oFormData.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                        HttpResponseMessage oHttpResponseMessage = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffAccountScheduleDetailsAdd", oFormData);
                        strResult = await oHttpResponseMessage.Content.ReadAsStringAsync();
                    }
                    
                    // A body that is not XML throws here, and the catch logs it without any
                    // message box.
                    oXDocument = XDocument.Parse(strResult);

                    switch (oXDocument.Element("Response").Element("Return").Value)
                    {
                        case "success":     //process the Schedule Details or message
                            
                            List<XElement> lisScheduleDetail = oXDocument.Element("Response").Element("DocumentElement").Elements("tblScheduleDetails").ToList();
                            // Only a reply with exactly one row is turned into a record; zero or
                            // several rows add nothing and show nothing.
                            if (lisScheduleDetail.Count == 1)
                            {
                                XElement oScheduleDetail = lisScheduleDetail[0];

                                ScheduleDetail oScheduleDetailRecord = new ScheduleDetail();
                                oScheduleDetailRecord.AutoNumberScheduleDetail = oScheduleDetail.Element("colAutoNumberScheduleDetail").Value;
                                oScheduleDetailRecord.AutoNumberSchedule = oScheduleDetail.Element("colAutoNumberSchedule").Value;
                                oScheduleDetailRecord.ActionTime = oScheduleDetail.Element("colActionTime").Value;
                                oScheduleDetailRecord.AuthenticationType = oScheduleDetail.Element("colAuthenticationType").Value;
                                oScheduleDetailRecord.AutoNumberSite = oScheduleDetail.Element("colAutoNumberSite").Value;
                                oScheduleDetailRecord.SiteName = oScheduleDetail.Element("colSiteName").Value;
                                oScheduleDetailRecord.AutoNumberBlock = oScheduleDetail.Element("colAutoNumberBlock").Value;
                                oScheduleDetailRecord.BlockName = oScheduleDetail.Element("colBlockName").Value;
                                oScheduleDetailRecord.AutoNumberPoint = oScheduleDetail.Element("colAutoNumberPoint").Value;
                                oScheduleDetailRecord.PointName = oScheduleDetail.Element("colPointName").Value;

                                // The window is not closed here, so the user can go on adding more
                                // details to the same schedule.
                                vmSchedules.obcScheduleDeatails.Add(oScheduleDetailRecord);
                            }
                            break;

                        case "Exception":     //console message
                            // A server exception goes only to the console, with no message box for
                            // the user.
                            vmConsole.fnConsoleMessageAdd(oXDocument.Element("Response").Element("Return").Value + "=" + oXDocument.Element("Response").Element("Message").Value);

                            break;

                        // Any other Return value is a failed save, shown to the user with Return as
                        // the title.
                        default:
                            MessageBox.Show(oXDocument.Element("Response").Element("Message").Value, oXDocument.Element("Response").Element("Return").Value);
                            break;
                    }
                }
                else
                {
                    // The same title is used for every validation failure, not only for time
                    // problems.
                    MessageBox.Show(strMessage, "Invalid Time Selected");

                    // Only the hour and minute drop-downs are opened for the user; the other
                    // failed combos just keep their red border.
                    if (cmbHour.SelectedIndex < 0)
                        cmbHour.IsDropDownOpen = true;

                    if (cmbMinute.SelectedIndex < 0)
                        cmbMinute.IsDropDownOpen = true;
                }

                // Reached after a save reply and after a failed validation, but not after an
                // exception.
                ZodiacClient.fnStatusMessageWrite("Ready.");
            }
            catch (Exception ex)
            {
                // Any failure while building, sending or reading the save, such as a null selected
                // schedule or a missing XML element, ends up here.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleDetailAdd, [btnSave_Click()] --> " + ex.Message);
            }
            finally 
            {
                oFormData = null;
                oXDocument = null;
                strResult = null;
                strActionTime = null;
                strMessage = null;
            }
        }

        #endregion
    }
}
