/*
 * Validates the site name and description entered in the dialog, giving each empty or
 * whitespace-only field a red border and resetting valid ones to gray. Messages for all failing
 * fields are gathered into one string and shown together, so the user sees every problem at once.
 * When both fields pass, their trimmed values are keyed by control name and passed to the sites
 * view model's add method, and the window closes only after that call completes.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WinSiteAdd.xaml
    /// </summary>
    public partial class WinSiteAdd : Window
    {
        #region --- Constructor ---

        public WinSiteAdd()
        {
            InitializeComponent();
        }
        #endregion

        #region --- Events ---
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection nvcData = new NameValueCollection();
            string sErrors = string.Empty;

            try
            {
                // Whitespace-only input also fails, so "   " is rejected rather than saved as an
                // empty name after trimming.
                if (string.IsNullOrEmpty(txtSiteName.Text) || string.IsNullOrWhiteSpace(txtSiteName.Text))
                {
                    sErrors += "Please enter a name for the Site.\r\n\r\n";
                    txtSiteName.BorderBrush = Brushes.Red;
                }
                else
                {
                    txtSiteName.BorderBrush = Brushes.Gray;
                }

                if (string.IsNullOrEmpty(txtSiteDescription.Text) || string.IsNullOrWhiteSpace(txtSiteDescription.Text))
                {
                    sErrors += "Please enter some description for the Site.\r\n\r\n";
                    txtSiteDescription.BorderBrush = Brushes.Red;
                }
                else
                {
                    txtSiteDescription.BorderBrush = Brushes.Gray;
                }

                // An empty error string means both checks passed; any message blocks the save.
                if (sErrors == string.Empty)
                {
                    nvcData.Add("txtSiteName", txtSiteName.Text.Trim());
                    nvcData.Add("txtSiteDescription", txtSiteDescription.Text.Trim());
                    
                    // This call is awaited before closing, so if it throws, the catch shows the
                    // error and the dialog stays open with the entered text.
                    await vmSites.fnSitesAddNew(nvcData);

                    this.Close();
                }
                else
                {
                    MessageBox.Show(sErrors, "Entry Error");
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Exception in Zodiac Pro Client, WinSiteAdd, [btnSave_Click()] --> " + Ex.Message);
            }
            finally
            {
                nvcData = null;
                sErrors = null;
            }
        }
        #endregion
    }
}
