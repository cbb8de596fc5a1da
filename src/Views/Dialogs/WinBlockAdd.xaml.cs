/*
 * Dialog for adding a Block under the site held in vmBlocks.SelectedSite, whose name it shows on
 * opening. Save checks that both name and description are given, outlines each blank field in red
 * and lists all problems in one message. Otherwise it passes the site number and trimmed text to
 * vmBlocks.fnBlocksAddNew and closes once that call completes.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Specialized;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WinBlockAdd.xaml
    /// </summary>
    public partial class WinBlockAdd : Window
    {
        public WinBlockAdd()
        {
            InitializeComponent();
            this.txtSiteName.Text = vmBlocks.SelectedSite.SiteName;
        }
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection nvcParam = new NameValueCollection();
            string sErrors = String.Empty;
            try
            {
                if (vmBlocks.SelectedSite == null)
                {
                    MessageBox.Show("Please select a Block first.", "Block Not Selected");
                    return;
                }
                // Empty or whitespace-only text counts as missing.
                if (string.IsNullOrEmpty(txtBlockName.Text) || string.IsNullOrWhiteSpace(txtBlockName.Text))
                {
                    sErrors = sErrors + "Please enter a name for the Block.\r\n\r\n";
                    this.txtBlockName.BorderBrush = Brushes.Red;
                }
                else
                {
                    this.txtBlockName.BorderBrush = Brushes.LightGray;
                }
                if (string.IsNullOrEmpty(txtBlockDescription.Text) || string.IsNullOrWhiteSpace(txtBlockDescription.Text))
                {
                    sErrors = sErrors + "Please enter some description for the Block.\r\n\r\n";
                    this.txtBlockDescription.BorderBrush = Brushes.Red;
                }
                else
                {
                    this.txtBlockDescription.BorderBrush = Brushes.Gray;
                }

                // Errors are gathered first so both fields are checked and marked before anything
                // is sent.
                if (sErrors == string.Empty)
                {
                    nvcParam.Add("txtAutoNumberSite", vmBlocks.SelectedSite.AutoNumberSite.ToString());
                    nvcParam.Add("txtBlockName", txtBlockName.Text.Trim());
                    nvcParam.Add("txtBlockDescription", txtBlockDescription.Text.Trim());
                    // The window closes only after this await returns; if it throws, the catch
                    // shows the message and the window stays open.
                    await vmBlocks.fnBlocksAddNew(nvcParam);

                    this.Close();
                }
                else
                {
                    MessageBox.Show(sErrors, "Entry Error");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception in Zodiac Client, WinBlockAdd, [btnSave_Click()] --> " + ex.Message);
            }
            finally
            {
                nvcParam = null;
                sErrors = null;
            }
        }
    }
}
