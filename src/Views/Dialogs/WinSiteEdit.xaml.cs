/*
 * Edits the site currently selected in the shared sites view model. The constructor copies the
 * selected site's name and description into the text boxes. If no site is selected, reading its
 * members throws, the catch logs the error, and the boxes stay empty. The Save handler re-checks
 * the selection and validates both fields. It then sends the site's number and trimmed text to the
 * sites view model, awaiting the update before closing. Save errors are shown in a message box,
 * while constructor errors go to the console view model.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinSiteEdit : Window
    {
        public WinSiteEdit()
        {
            try
            {
                InitializeComponent();
                txtSiteName.Text = vmSites.SelectedSite.SiteName;
                txtSiteDescription.Text = vmSites.SelectedSite.SiteDescription;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinSiteEdit, [WinSiteEdit()] --> " + ex.Message);

            }
        }
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection siteEditDetails = new NameValueCollection();
            string sEntryErrors = string.Empty;
            try
            {
                // This guard runs before validation, so a missing site gives only this message and
                // leaves the borders unchanged.
                if (vmSites.SelectedSite == null)
                {
                    System.Windows.MessageBox.Show("Please select a Site first.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // Both fields are checked before anything is reported, so the message box can list
                // two problems at once. Fields that pass are set back to gray.
                if (string.IsNullOrEmpty(txtSiteName.Text) || string.IsNullOrWhiteSpace(txtSiteName.Text))
                {
                    sEntryErrors += "Please enter a name for the Site.\r\n\r\n";
                    txtSiteName.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtSiteName.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                if (string.IsNullOrEmpty(txtSiteDescription.Text) || string.IsNullOrWhiteSpace(txtSiteDescription.Text))
                {
                    sEntryErrors += "Please enter some description for the Site.\r\n\r\n";
                    txtSiteDescription.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtSiteDescription.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                if (sEntryErrors == string.Empty)
                {
                    // AutoNumberSite is converted with ToString because the collection holds
                    // string values only.
                    siteEditDetails.Add("txtAutoNumberSite", vmSites.SelectedSite.AutoNumberSite.ToString());
                    siteEditDetails.Add("txtSiteName", txtSiteName.Text.Trim());
                    siteEditDetails.Add("txtSiteDescription", txtSiteDescription.Text.Trim());
                    // The dialog closes only after the update completes; an exception skips Close
                    // and is shown by the catch below.
                    await vmSites.fnSiteUpdate(siteEditDetails);
                    Close();

                }
                else
                {
                    MessageBox.Show(sEntryErrors, "Entry Error");
                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Exception in Zodiac Pro Client, WinSiteEdit, [btnSave_Click()] --> " + ex.Message);
            }
            finally
            {
                siteEditDetails = null;
                sEntryErrors = null;
            }
        }
    }
}
