/*
 * Collects a new rota's name, description and frequency in a dialog and hands them to the rota
 * view model to create it. On load, the frequency drop-down is filled from
 * vmRotas.lisRotaFrequency, which is fetched first when that shared list is empty. On click the
 * form is validated, and if every field passes, a name/value collection of the trimmed entries
 * goes to vmRotas.fnRotasAdd. No existing rota is needed and no rota key is sent. Exceptions in
 * any handler are written to the console view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WinRotasAdd.xaml
    /// </summary>
    public partial class WinRotasAdd : Window
    {
        //**********************************************************************
        //* WinRotaAdd Class Constructor
        //**********************************************************************
        public WinRotasAdd()
        {
            try
            {
                //Instantiate WinRotasAdd - initialize the control
                InitializeComponent();
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotasAdd, [WinRotasAdd()] --> " + oEx.Message);
            }
        }

        //**********************************************************************
        //* btnRotaAdd_Click
        //**********************************************************************
        private async void btnRotaAdd_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection postDataCollection = new NameValueCollection();
            // Accumulates one message per failed check, each followed by a blank line, so a form
            // missing both name and frequency shows two messages in one box.
            string sValidationText = string.Empty;

            try
            {
                //Rota Name is Required
                if (string.IsNullOrEmpty(txtRotaName.Text) || string.IsNullOrWhiteSpace(txtRotaName.Text))
                {
                    // IsNullOrWhiteSpace also catches text made only of spaces or tabs, so such a
                    // name is rejected and its border turns red.
                    sValidationText += "Please enter a name for the Rota." + "\r\n\r\n";
                    txtRotaName.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    // Gray replaces any red border left by an earlier failed click.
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
                    // Nothing is preselected on load, so the user must pick a frequency before
                    // this check passes.
                    sValidationText += "Please select Frequency for the Rota." + "\r\n\r\n";
                    comFrequency.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    comFrequency.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                if (sValidationText == string.Empty)
                {
                    //Add the Values to the Post Data Collection
                    postDataCollection.Add("txtRotaName", txtRotaName.Text.Trim());
                    postDataCollection.Add("txtRotaDescription", txtRotaDescription.Text.Trim());
                    // SelectedValue reads the pair's Key, which is the same frequency text that is
                    // displayed.
                    postDataCollection.Add("txtFrequency", comFrequency.SelectedValue.ToString());

                    //Execute the Add Rota
                    await vmRotas.fnRotasAdd(postDataCollection);
                }
                else
                {
                    // Nothing is sent when any check fails; the user corrects the red-bordered
                    // fields and clicks again.
                    MessageBox.Show(sValidationText, "Entry Error");
                }
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotasAdd [btnRotaAdd_Click()] --> " + oEx.Message);
            }
            finally
            {
                //Rota local Variables
                postDataCollection = null;
                sValidationText = null;
            }
        }

        private async void WinRotasAdd_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //Frequency Combo Box
                comFrequency.SelectedValuePath = "Key";
                comFrequency.DisplayMemberPath = "Value";

                // The list is fetched only when the shared list is empty, so later dialogs reuse
                // the frequencies already loaded.
                if (vmRotas.lisRotaFrequency.Count < 1)
                {
                    await vmRotas.fnRotaFrequencyGet();
                }

                if (vmRotas.lisRotaFrequency.Count > 0)
                {
                    foreach(var oRotaFrequency in vmRotas.lisRotaFrequency)
                    {
                        // Each frequency F becomes the pair (F, F), matching the Key/Value paths
                        // set above.
                        KeyValuePair<string, string> oComboItem = new KeyValuePair<string, string>(oRotaFrequency, oRotaFrequency);
                        comFrequency.Items.Add(oComboItem);
                    }
                    
                }

                
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinRotasAdd [WinRotasAdd_Loaded()] --> " + oEx.Message);
            }
        }
    }
}
