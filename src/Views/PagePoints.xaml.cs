/*
 * Drives a three-level Site, Block and Point picker: each list's selection is stored on vmPoints,
 * and picking a site loads its blocks and picking a block loads its points, each time opening the
 * next expander and collapsing the others. The add, edit and write-tag commands only open their
 * dialogs once the needed selections exist. Delete asks for confirmation, posts the site, block
 * and point numbers with the login details to the server, and acts on the XML reply. Exceptions
 * are written to the vmConsole message list rather than shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Windows;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Models;
using Zodiac.ViewModels;
using Zodiac.Views.Dialogs;


namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PagePoints.xaml
    /// </summary>
    public partial class PagePoints 
    {
        #region CLASS CONSTRUCTORS
        /// <summary>
        /// Binds the three lists to shared view-model collections, so refilling obcBlocks or
        /// obcPoints updates the lists without touching the page.
        /// </summary>
        public PagePoints()
        {
            InitializeComponent();
            this.lsbSites.ItemsSource = vmSites.obcSites;
            this.lsbBlocks.ItemsSource = vmPoints.obcBlocks;
            this.lsbPoints.ItemsSource = vmPoints.obcPoints;
            this.Unloaded += PagePoints_Unloaded;
        }

        #endregion

        private void PagePoints_Unloaded(object sender,RoutedEventArgs e)
        {
        }

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnGoBack();
        }

        private void btnAddPoint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Site is checked before block so the message names the first missing step.
                if (vmPoints.SelectedSite == null)
                {
                    MessageBox.Show("Please select a Site and then a Block","Site Not Selected");
                    return;
                }

                if (vmPoints.SelectedBlock == null)
                {
                    MessageBox.Show("Please select a Block first to add Point", "Block Not Selected");
                    return;
                }
                
                // Reached only with both a site and a block selected.
                MainWindow.fnShowDialog(new WinPointAddNew());
               
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PagePoints [btnAddPoint_Click()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Also fires when the selection is cleared; then SelectedSite becomes null and nothing is
        /// loaded.
        /// </summary>
        private async void lsbSites_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                vmPoints.SelectedSite = (Site)this.lsbSites.SelectedItem;

                if (vmPoints.SelectedSite != null)
                {
                    // Block and point from the previous site are cleared before the fetch, so no
                    // stale selection survives into the new site's data.
                    vmPoints.SelectedBlock = null;
                    vmPoints.SelectedPoint = null;

                    // Call the asynchronous method to get Blocks, so the UI does not Hang.
                    await vmPoints.fnBlocksGet();

                    // Runs only after fnBlocksGet completes; if it throws, the catch logs it and
                    // the expanders stay as they were.
                    expSites.IsExpanded = false;
                    expBlocks.IsExpanded = true;
                    expPoints.IsExpanded = false;

                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PagePoints, [lsbSites_SelectionChanged()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Ignored until a site is chosen, because the points query needs both the site and the
        /// block numbers.
        /// </summary>
        private async void lsbBlocks_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            NameValueCollection oNameValueCollection = new NameValueCollection();


            try
            {
                if (vmPoints.SelectedSite != null)
                {
                    vmPoints.SelectedBlock = (Block)this.lsbBlocks.SelectedItem;

                    if (vmPoints.SelectedBlock != null)
                    {
                        vmPoints.SelectedPoint = null;

                        // The query goes out as form-style name/value pairs keyed
                        // txtAutoNumberSite and txtAutoNumberBlock.
                        oNameValueCollection.Add("txtAutoNumberSite", vmPoints.SelectedSite.AutoNumberSite.ToString());
                        oNameValueCollection.Add("txtAutoNumberBlock", vmPoints.SelectedBlock.AutoNumberBlock.ToString());

                        await vmPoints.fnPointsGet(oNameValueCollection);

                        expSites.IsExpanded = false;
                        expBlocks.IsExpanded = false;
                        expPoints.IsExpanded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PagePoints, [lsbBlocks_SelectionChanged()] --> " + ex.Message);
            }
            finally
            {
                oNameValueCollection = null;
            }
        }

        private void lsbPoints_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedItem is null when the selection is cleared, so SelectedPoint can become
                // null here.
                vmPoints.SelectedPoint = (Zodiac.Models.Point)this.lsbPoints.SelectedItem;

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PagePoints, [lsbPoints_SelectionChanged()] --> " + ex.Message);
            }
        }

        private void conmenPointEdit_Click(object sender, RoutedEventArgs e)
        {
            if (vmPoints.SelectedPoint == null)
            {
                MessageBox.Show("Please select a Point first.", "Point Not Selected");
                return;
            }


            MainWindow.fnShowDialog(new WinPointEdit());
        }

        private void conmenCreateTag_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writing a tag needs the full path, so all three selections must be present.
                if (vmPoints.SelectedSite == null || vmPoints.SelectedBlock == null || vmPoints.SelectedPoint == null)
                {
                    MessageBox.Show("Please go back and make sure you have selected a Site, Block and Point before trying to write to a tag.","Selection Error");
                    return;
                }

                MainWindow.fnShowDialog(new WinWriteTag());
            }
            catch(Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PagePoints [conmenCreateTag_Click()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Opening the sites list closes the other two; the null checks cover expanders that are
        /// not yet assigned while the page is still being built.
        /// </summary>
        private void expSites_Expanded(object sender, RoutedEventArgs e)
        {
            if (expBlocks != null)
            {
                expBlocks.IsExpanded = false;
            }

            if (expPoints != null)
            {
                expPoints.IsExpanded = false;
            }
        }

        /// <summary>
        /// A missing Response, Return or Message element in the reply makes Element return null and
        /// the following .Value throw, which the catch logs.
        /// </summary>
        private async void conmenPointDelete_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent oMultipartFormDataContent = new MultipartFormDataContent();
            XDocument oXDocument = new XDocument();

            try
            {
                if (vmPoints.SelectedSite == null)
                {
                    MessageBox.Show("Please select a Site first.", "No Site Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (vmPoints.SelectedBlock == null)
                {
                    MessageBox.Show("Please select a Site first then Block.", "No Block Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (vmPoints.SelectedPoint == null)
                {
                    MessageBox.Show("Please select a Site first then Block, then Point.", "No Point Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }




                // Nothing is sent unless the user answers Yes; the server also deletes the point's
                // field activities.
                if (MessageBox.Show("Are you sure you want to delete this Point permanently?  \r\n\r\nAll Field Activities relating to this Point will be deleted as well.  \r\n\r\nDelete Point?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // Kept, so the point removed below is the one deleted even if another point is
                    // selected while the request is out.
                    Zodiac.Models.Point oPoint = vmPoints.SelectedPoint;

                    // The login details go with every delete request as form fields alongside the
                    // record numbers.
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                    oMultipartFormDataContent.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                    oMultipartFormDataContent.Add(new StringContent(vmPoints.SelectedSite.AutoNumberSite.ToString()), "txtAutoNumberSite");
                    oMultipartFormDataContent.Add(new StringContent(vmPoints.SelectedBlock.AutoNumberBlock.ToString()), "txtAutoNumberBlock");
                    oMultipartFormDataContent.Add(new StringContent(oPoint.AutoNumberPoint.ToString()), "txtAutoNumberPoint");

                    using HttpResponseMessage oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/PointDelete", oMultipartFormDataContent);
                    // The reply body is expected to be XML with a Response root holding Return
                    // and, for failures, Message.
                    oXDocument = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                    // "success" removes the point locally, "Exception" is logged only, and any
                    // other Return value is shown to the user with Return as the caption.
                    switch (oXDocument.Element("Response").Element("Return").Value)
                    {
                        case "success":


                            // The point kept before the request is removed, the one that was
                            // deleted.
                            vmPoints.obcPoints.Remove(oPoint);

                            // Clears the selection so the edit, delete and tag commands cannot act
                            // on the removed point.
                            vmPoints.SelectedPoint = null;

                            break;

                        case "Exception":

                            vmConsole.fnConsoleMessageAdd(oXDocument.Element("Response").Element("Return").Value + "=" + oXDocument.Element("Response").Element("Message").Value);

                            break;

                        default:

                            System.Windows.MessageBox.Show(oXDocument.Element("Response").Element("Message").Value, oXDocument.Element("Response").Element("Return").Value);

                            break;
                    }
                }

               

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PagePoints [conmenPointDelete_Click()] --> " + ex.Message);
            }
            finally
            {
                // Runs on every exit, including the early returns and the No answer, so the form
                // content is always disposed.
                oMultipartFormDataContent.Dispose();

                oXDocument = null;
            }
        }
        }
}
