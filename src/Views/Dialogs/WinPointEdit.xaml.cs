/*
 * Edits the name and description of the point selected in vmPoints. The constructor copies the
 * selected site, block and point into the text boxes, and all three selections must be set or the
 * fields stay partly empty. The Save handler validates the two editable fields, sends them with
 * the point, site and block numbers through vmPoints.fnPointUpdate and closes the window when that
 * completes.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinPointEdit : Window
    {
        public WinPointEdit()
        {
            try
            {
                InitializeComponent();
                // Any null selection throws here; the message box reports it and the remaining
                // boxes stay empty, but the window still opens.
                txtSiteName.Text = vmPoints.SelectedSite.SiteName;
                txtBlockName.Text = vmPoints.SelectedBlock.BlockName;
                txtPointName.Text = vmPoints.SelectedPoint.PointName;
                txtPointDescription.Text = vmPoints.SelectedPoint.PointDescription;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception in Zodiac Client, WinPointEdit, [WinPointEdit()] --> " + ex.Message);
            }
        }

        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection nvcParam = new NameValueCollection();
            string strMessage = string.Empty;

            try
            {
                // Unlike the add dialog, this also needs SelectedPoint, because its
                // AutoNumberPoint identifies the point being updated.
                if (vmPoints.SelectedSite == null || vmPoints.SelectedBlock == null || vmPoints.SelectedPoint == null)
                {
                    MessageBox.Show("Please select a Site, a Block and a Point.", "Selection Error");
                    return;
                }

                // Validate input
                if (string.IsNullOrEmpty(txtPointName.Text) || string.IsNullOrWhiteSpace(txtPointName.Text))
                {
                    // Both fields are checked before anything is shown, so one box lists all
                    // problems; whitespace-only input counts as missing.
                    strMessage = strMessage + "Please enter a name for the Point.\r\n\r\n";
                    txtPointName.BorderBrush = Brushes.Red;
                }
                else
                {
                    // Gray resets a red border from an earlier failed Save.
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
                    // The point number is added alongside the site and block numbers that the add
                    // dialog also sends. The edited text is trimmed, and it cannot end up empty
                    // because whitespace-only input was rejected above.
                    nvcParam.Add("txtAutoNumberPoint", vmPoints.SelectedPoint.AutoNumberPoint.ToString());
                    nvcParam.Add("txtAutoNumberSite", vmPoints.SelectedSite.AutoNumberSite.ToString());
                    nvcParam.Add("txtAutoNumberBlock", vmPoints.SelectedBlock.AutoNumberBlock.ToString());
                    nvcParam.Add("txtPointName", txtPointName.Text.Trim());
                    nvcParam.Add("txtPointDescription", txtPointDescription.Text.Trim());

                    // The window closes only after the update completes; if it throws, the catch
                    // shows the error and the edits remain on screen.
                    await vmPoints.fnPointUpdate(nvcParam);

                    this.Close();
                }
                else
                {
                    MessageBox.Show(strMessage, "Entry Error");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception in Zodiac, WinPointEdit, [btnSave_Click()] --> " + ex.Message);
            }
            finally
            {
                nvcParam = null;
            }
        }
    }
}
