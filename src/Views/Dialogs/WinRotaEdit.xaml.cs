/*
 * Edits the currently selected rota in a dialog. When it loads, it fills the frequency drop-down
 * from the shared rota view model, fetching that list first if it is empty, and then copies the
 * selected rota's name, description and frequency into the form. On save it checks the selection
 * again and validates the three fields. It then hands a name/value collection of the trimmed
 * entries plus the rota's key to vmRotas.fnRotasUpdate, closing the dialog once that call returns.
 * Both handlers rely on vmRotas.SelectedRota being set before the window opens, and exceptions are
 * logged to the console view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WinRotaEdit.xaml
    /// </summary>
    public partial class WinRotaEdit : Window
    {
        //**********************************************************************
        //* WinRotaEdit Class Constructor
        //**********************************************************************
        public WinRotaEdit()
        {
            try
            {
                //Instantiate WinRotaEdit - initialize the control
                InitializeComponent();
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotaEdit, [WinRotaEdit()] --> " + oEx.Message);
            }
        }

        //**********************************************************************
        //* btnRotaSave_Click
        //**********************************************************************
        private async void btnRotaSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection postDataCollection = new NameValueCollection();
            // Each failing check appends its message plus a blank line, so every problem is
            // reported together in one box; an empty string after all checks means the form is
            // valid.
            string sValidationText = string.Empty;

            try
            {
                // Guards the later read of SelectedRota.AutoNumberRota, which identifies the rota
                // the update applies to.
                if (vmRotas.SelectedRota == null)
                {
                    MessageBox.Show("Please select a Rota first.", "Selection Error");
                    return;
                }

                //Rota Name is Required
                if (string.IsNullOrEmpty(txtRotaName.Text) || string.IsNullOrWhiteSpace(txtRotaName.Text))
                {
                    // A name made only of spaces counts as missing, because IsNullOrWhiteSpace is
                    // true for "   ", so the message is added and the border turns red.
                    sValidationText += "Please enter a name for the Rota." + "\r\n\r\n";
                    txtRotaName.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    // Resetting to gray clears a red border left by an earlier failed attempt in
                    // the same dialog.
                    txtRotaName.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                //Rota Description is Required
                if (string.IsNullOrEmpty(txtRotaDescription.Text) || string.IsNullOrWhiteSpace(txtRotaDescription.Text))
                {
                    sValidationText += "Please enter some description for the Rota." + "\r\n\r\n";
                    txtRotaDescription.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtRotaDescription.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                //Rota Frequency is Required
                if (comFrequency.SelectedIndex < 0)
                {
                    // SelectedIndex is still -1 when Loaded found no item whose key matched the
                    // rota's stored frequency, so such a rota cannot be saved until a frequency is
                    // picked.
                    sValidationText += "Please select Frequency for the Rota." + "\r\n\r\n";
                    comFrequency.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    comFrequency.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                // Close only runs after the update call returns; if that call throws, the catch
                // logs it and the dialog stays open with the entered values.
                if (sValidationText == string.Empty)
                {
                    //Add the Values to the Post Data Collection
                    postDataCollection.Add("txtAutoNumberRota", vmRotas.SelectedRota.AutoNumberRota);
                    // Trimming happens only here, so validation ran on the untrimmed text, while "
                    // A  " is sent as "A".
                    postDataCollection.Add("txtRotaName", txtRotaName.Text.Trim());
                    postDataCollection.Add("txtRotaDescription", txtRotaDescription.Text.Trim());
                    // With SelectedValuePath set to Key, SelectedValue is the frequency string
                    // itself, because each item's key and displayed value are the same text.
                    postDataCollection.Add("txtFrequency", comFrequency.SelectedValue.ToString());

                    //Execute the Update Rota
                    await vmRotas.fnRotasUpdate(postDataCollection);

                    //Close Current Edit Rota
                    Close();
                }
                else
                {
                    MessageBox.Show(sValidationText, "Entry Error");
                }
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotaEdit [btnRotaSave_Click()] --> " + oEx.Message);
            }
            finally
            {
                //Rota local Variables
                postDataCollection = null;
                sValidationText = null;
            }
        }

        private async void WinRotaEdit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //Frequency Combo Box
                comFrequency.SelectedValuePath = "Key";
                comFrequency.DisplayMemberPath = "Value";

                //In case there are no Rota Frequencies yet
                if (vmRotas.lisRotaFrequency.Count < 1)
                {
                    // The list is fetched only when the shared list is empty, so later dialogs
                    // reuse the frequencies loaded by the first one.
                    await vmRotas.fnRotaFrequencyGet();
                }

                //Check if Rota Frequency availabel
                if (vmRotas.lisRotaFrequency.Count > 0)
                {
                    foreach (var oRotaFrequency in vmRotas.lisRotaFrequency)
                    {
                        // A frequency F becomes the pair (F, F), so the shown text and the posted
                        // value never differ.
                        KeyValuePair<string, string> oComboItem = new KeyValuePair<string, string>(oRotaFrequency, oRotaFrequency);
                        comFrequency.Items.Add(oComboItem);
                    }

                }

                //Check if Rota Available
                if (vmRotas.SelectedRota == null)
                {
                    // The frequency list is already filled at this point, but the name,
                    // description and frequency selection are left blank.
                    MessageBox.Show("Please select a Rota first.", "Rota Not Selected");
                    return;
                }

                //Populate Data
                txtRotaName.Text = vmRotas.SelectedRota?.RotaName;
                txtRotaDescription.Text = vmRotas.SelectedRota?.RotaDescription;

                //Select Rota Frequency
                for (int i = 0; i < comFrequency.Items.Count; i++)
                {
                    KeyValuePair<string, string> oComboItem = (KeyValuePair<string, string>)comFrequency.Items[i];
                    // Matching is an exact string comparison of the key with the rota's Frequency;
                    // if nothing matches, nothing is selected.
                    if (oComboItem.Key == vmRotas.SelectedRota?.Frequency)
                    {
                        comFrequency.SelectedIndex = i;
                    }
                }
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotaEdit [WinRotaEdit_Loaded()] --> " + oEx.Message);
            }
        }
    }
}
