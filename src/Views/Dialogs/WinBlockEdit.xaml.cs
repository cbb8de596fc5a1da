/*
 * Lets the user change the name and description of the block selected in vmBlocks. The constructor
 * fills the text boxes from vmBlocks.SelectedSite and SelectedBlock. The Save handler validates
 * the two editable fields, packs them with the site and block numbers into a NameValueCollection,
 * awaits vmBlocks.fnBlockUpdate and then closes the window.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinBlockEdit : Window
    {
        public WinBlockEdit()
        {
            try
            {
                InitializeComponent();
                // If either selection is null, this throws and the error goes only to vmConsole,
                // yet the dialog still opens with whatever was filled before the throw.
                txtSiteName.Text = vmBlocks.SelectedSite.SiteName;
                txtBlockName.Text = vmBlocks.SelectedBlock.BlockName;
                txtBlockDescription.Text = vmBlocks.SelectedBlock.BlockDescription;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinBlockEdit, [WinBlockEdit()] --> " + ex.Message);
            }
        }

        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection nvcParam = new NameValueCollection();
            string strMessage = string.Empty;

            try
            {
                // The constructor's failure does not stop the dialog from opening, so the
                // selection is checked here; without this check the AutoNumber reads below would
                // throw.
                if (vmBlocks.SelectedSite == null || vmBlocks.SelectedBlock == null)
                {
                    MessageBox.Show("Please select a Site and a Block first.", "Error");
                    return;
                }

                // Validate input
                if (string.IsNullOrEmpty(txtBlockName.Text) || string.IsNullOrWhiteSpace(txtBlockName.Text))
                {
                    // Both fields are checked before any message is shown, so a single box lists
                    // every problem: with both blank the user sees two paragraphs.
                    strMessage = strMessage + "Please enter a name for the Block.\r\n\r\n";
                    txtBlockName.BorderBrush = Brushes.Red;
                }
                else
                {
                    // Gray resets a red border left by an earlier failed Save once the field is
                    // fixed.
                    txtBlockName.BorderBrush = Brushes.Gray;
                }

                if (string.IsNullOrEmpty(txtBlockDescription.Text) || string.IsNullOrWhiteSpace(txtBlockDescription.Text))
                {
                    strMessage = strMessage + "Please enter some description for the Block.\r\n\r\n";
                    txtBlockDescription.BorderBrush = Brushes.Red;
                }
                else
                {
                    txtBlockDescription.BorderBrush = Brushes.Gray;
                }

                if (strMessage == string.Empty)
                {
                    nvcParam.Add("txtAutoNumberSite", vmBlocks.SelectedSite.AutoNumberSite.ToString());
                    nvcParam.Add("txtAutoNumberBlock", vmBlocks.SelectedBlock.AutoNumberBlock.ToString());
                    // Whitespace-only input was rejected above, so the trimmed value sent is never
                    // empty.
                    nvcParam.Add("txtBlockName", txtBlockName.Text.Trim());
                    nvcParam.Add("txtBlockDescription", txtBlockDescription.Text.Trim());

                    // The window closes only after the update completes; if it throws, the catch
                    // shows the error and the dialog stays open with the input intact.
                    await vmBlocks.fnBlockUpdate(nvcParam);

                    this.Close();
                }
                else
                {
                    MessageBox.Show(strMessage, "Entry Error");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception in Zodiac, BlockEdit, [btnSave_Click()] --> " + ex.Message);
            }
            finally
            {
                nvcParam = null;
                strMessage = null;
            }
        }
    }
}
