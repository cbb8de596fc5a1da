/*
 * Gathers a name and description for a new point under the site and block selected in vmPoints and
 * passes them to vmPoints.fnPointsAddNew. The constructor only displays the selected site and
 * block names. The Save handler rechecks the selection, validates both fields, builds a
 * NameValueCollection and closes the window once the add has finished.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinPointAddNew : Window
    {
        public WinPointAddNew()
        {
            try
            {
                InitializeComponent();
                // A null selection throws here; the error is shown in a message box, and the
                // dialog opens with the name boxes left blank.
                txtSiteName.Text = vmPoints.SelectedSite.SiteName;
                txtBlockName.Text = vmPoints.SelectedBlock.BlockName;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception in Zodiac Client, WinPointAddNew, [WinPointAddNew()] --> " + ex.Message);
            }
        }

        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection nvcParam = new NameValueCollection();
            string strMessage = string.Empty;

            try
            {
                // Guards the SelectedSite and SelectedBlock reads below, since the constructor's
                // failure does not prevent the dialog from opening.
                if (vmPoints.SelectedSite == null || vmPoints.SelectedBlock == null)
                {
                    MessageBox.Show("Please select a Site and a Block first.", "Selection Error");
                    return;
                }

                // Validate input
                if (string.IsNullOrEmpty(txtPointName.Text) || string.IsNullOrWhiteSpace(txtPointName.Text))
                {
                    // Both fields are validated before anything is shown, so each problem is
                    // listed in one message box. Whitespace-only text counts as missing.
                    strMessage = strMessage + "Please enter a name for the Point.\r\n\r\n";
                    txtPointName.BorderBrush = Brushes.Red;
                }
                else
                {
                    // Gray clears a red border left by an earlier failed Save.
                    txtPointName.BorderBrush = Brushes.Gray;
                }

                if (string.IsNullOrEmpty(txtPointDescription.Text) || string.IsNullOrWhiteSpace(txtPointDescription.Text))
                {
                    strMessage = strMessage + "Please enter some description for the Point.\r\n\r\n";
                    txtPointDescription.BorderBrush = Brushes.Red;
                }
                else
                {
                    txtPointDescription.BorderBrush = Brushes.Gray;
                }

                if (strMessage == string.Empty)
                {
                    nvcParam.Add("txtAutoNumberSite", vmPoints.SelectedSite.AutoNumberSite.ToString());
                    nvcParam.Add("txtAutoNumberBlock", vmPoints.SelectedBlock.AutoNumberBlock.ToString());
                    // Trimming happens after validation; whitespace-only text was rejected, so the
                    // sent value is never empty.
                    nvcParam.Add("txtPointName", txtPointName.Text.Trim());
                    nvcParam.Add("txtPointDescription", txtPointDescription.Text.Trim());

                    // The close waits on the add; if it throws, the catch reports it and the
                    // window stays open so the user can retry.
                    await vmPoints.fnPointsAddNew(nvcParam);

                    this.Close();
                }
                else
                {
                    MessageBox.Show(strMessage, "Entry Error");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception in Zodiac Pro Client, WinPointAddNew, [btnSave_Click()] --> " + ex.Message);
            }
            finally
            {
                nvcParam = null;
                strMessage = null;
            }
        }
    }
}
