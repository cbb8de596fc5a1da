/*
 * Shows the client's sites from the shared vmSites.obcSites collection and lets the user add, edit
 * or delete them. Selecting a site in the list box copies it into vmSites.SelectedSite, which the
 * edit and delete handlers check before they act. Delete asks for confirmation, then posts the
 * client ID, the login and the site number to SiteDelete. On success it removes from the shared
 * collections the site's blocks, the points in those blocks, and the site itself. Exceptions and
 * server exception replies go to the console.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.Models;
using Zodiac.ViewModels;
using Zodiac.Views.Dialogs;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageSite.xaml
    /// </summary>
    public partial class PageSite : Page
    {
        public PageSite()
        {
            InitializeComponent();

            // The list box uses the shared collection itself rather than a copy, so the removal in
            // conmenSiteDelete_Click works on the same items it shows.
            lsbSites.ItemsSource = vmSites.obcSites;
        }

        private void btnAddSite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.fnShowDialog(new WinSiteAdd());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSite [PageSite()] --> " + ex.Message);
            }
        }

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.fnGoBack();
        }

        private void lsbSites_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedItem is null when the selection is cleared, and that null is copied into
                // SelectedSite, so the edit and delete checks then ask for a site.
                vmSites.SelectedSite = (Site)lsbSites.SelectedItem;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSite [lsbSites_SelectionChanged()] --> " + ex.Message);
            }
        }

        private void conmenSiteEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops WinSiteEdit from opening when no site is chosen; the dialog is given no
                // site of its own.
                if (vmSites.SelectedSite == null)
                {
                    MessageBox.Show("Please select a Site first.", "No Site Selected", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MainWindow.fnShowDialog(new WinSiteEdit());
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSite [conmenSiteEdit_Click()] --> " + ex.Message);
            }
        }

        private async void conmenSiteDelete_Click(object sender, RoutedEventArgs e)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xd = new XDocument();

            try
            {
                if (vmSites.SelectedSite == null)
                {
                    MessageBox.Show("Please select a Site first.", "No Site Selected", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    // The request is sent only on Yes; No ends the handler, and the finally block
                    // still disposes the form.
                    MessageBoxResult result = MessageBox.Show("Are you sure you want to delete this Site permanently?  \r\n\r\nAll other Blocks, Points and Field Activities relating to this Site will be deleted as well.  \r\n\r\nDelete Site?", "Confirm Delete", MessageBoxButton.YesNo);

                    if (result == MessageBoxResult.Yes)
                    {
                        // Kept, so the site removed below is the one deleted even if another site
                        // is selected while the request is out.
                        Site oSite = vmSites.SelectedSite;

                        // Unlike the settings page, this request also carries the client ID along
                        // with the email and password.
                        form.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");

                        form.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");

                        form.Add(new StringContent(vmClientLogin.Password), "txtPassword");

                        form.Add(new StringContent(oSite.AutoNumberSite.ToString()), "txtAutoNumberSite");

                        using HttpResponseMessage httpResult = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/SiteDelete", form);
                        string httpStringResult = await httpResult.Content.ReadAsStringAsync();

                        xd = XDocument.Parse(httpStringResult);

                        string sResult = xd.Element("Response").Element("Return").Value;

                        switch (sResult)
                        {
                            case "success":
                                // Both loops count down so that RemoveAt does not shift items
                                // still to be visited. For example, with blocks at indexes 0 to 3,
                                // removing index 2 leaves indexes 0 and 1 in place for the next
                                // steps. Points are removed before their block, because the inner
                                // match reads obcBlocks[i].AutoNumberBlock.
                                for (int i = vmBlocks.obcBlocks.Count - 1; i >= 0; i--)
                                {
                                    if (vmBlocks.obcBlocks[i].AutoNumberSite == oSite.AutoNumberSite)
                                    {
                                        if (vmPoints.obcPoints.Count > 0)
                                        {
                                            for (int j = vmPoints.obcPoints.Count - 1; j >= 0; j--)
                                            {
                                                // A point goes only when its block belongs to the
                                                // deleted site; points in blocks of other sites
                                                // stay.
                                                if (vmPoints.obcPoints[j].AutoNumberBlock == vmBlocks.obcBlocks[i].AutoNumberBlock)
                                                {
                                                    vmPoints.obcPoints.RemoveAt(j);
                                                }
                                            }
                                        }

                                        vmBlocks.obcBlocks.RemoveAt(i);
                                    }
                                }

                                // Removing the selected item from the bound list can clear the
                                // selection, and with it SelectedSite, through
                                // lsbSites_SelectionChanged; the kept site is removed all the same.
                                vmSites.obcSites.Remove(oSite);

                                // Cleared after the removal so that a later edit or delete asks
                                // for a new selection.
                                vmSites.SelectedSite = null;
                                break;

                            case "Exception":
                                // On an Exception reply, nothing is removed from the local
                                // collections.
                                vmConsole.fnConsoleMessageAdd(xd.Element("Response").Element("Return").Value + "=" + xd.Element("Response").Element("Message").Value);
                                break;

                            default:
                                MessageBox.Show(xd.Element("Response").Element("Message").Value, xd.Element("Response").Element("Return").Value);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageSite [conmenSiteDelete_Click()] --> " + ex.Message);
            }
            finally
            {
                // Runs on every path, including no selection, No, and exceptions, so the form is
                // always disposed.
                form.Dispose();
                xd = null;
            }
        }
    }
}
