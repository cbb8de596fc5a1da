/*
 * Adds a schedule to the currently selected rota from a dialog. The constructor binds the week-day
 * drop-down to vmWeekDay.lisWeekDay. Loaded shows the rota's name and description and fetches the
 * week days when that shared list is empty. On click, the rota selection and three fields are
 * checked, and when all pass, the trimmed name and description, the chosen week day and the rota's
 * key are handed to vmSchedules.fnSchedulesAdd. Exceptions are logged to the console view model.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WinScheduleAdd.xaml
    /// </summary>
    public partial class WinScheduleAdd : Window
    {
        //**********************************************************************
        //* WinScheduleAdd Class Constructor
        //**********************************************************************
        public WinScheduleAdd()
        {
            try
            {
                //Instantiate WinScheduleAdd - initialize the control
                InitializeComponent();
                // The combo is bound to the shared list object itself, whereas the frequency
                // combos add their items one by one.
                comWeekDay.ItemsSource = vmWeekDay.lisWeekDay;
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleAdd, [WinScheduleAdd()] --> " + oEx.Message);
            }
        }

        private async void WinSchedule_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This requires a selected rota: if SelectedRota is null, this access throws and
                // the catch logs the exception, so the labels stay empty.
                lblRotaName.Content = vmRotas.SelectedRota.RotaName;
                lblRotaDescription.Text = vmRotas.SelectedRota.RotaDescription;

                //In case the Week Days are not loaded yet
                if (vmWeekDay.lisWeekDay.Count < 1)
                {
                    // The days are fetched only when the shared list has no entries, so an already
                    // loaded list is reused.
                    await vmWeekDay.fnWeekDaysGet();
                }
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleAdd [WinSchedule_Loaded()] --> " + oEx.Message);
            }
        }

        //**********************************************************************
        //* btnScheduleAdd_Click
        //**********************************************************************
        private async void btnScheduleAdd_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection postDataCollection = new NameValueCollection();
            // Each failed check appends its message and a blank line, so all missing fields are
            // listed together in one message box.
            string sValidationText = string.Empty;

            try
            {
                // Checked first because the rota's AutoNumberRota is sent below to link the new
                // schedule to that rota.
                if (vmRotas.SelectedRota == null)
                {
                    MessageBox.Show("Please select a Rota first.", "Selection Error");
                    return;
                }
                //Schedule Name is Required
                if (string.IsNullOrEmpty(txtScheduleName.Text) || string.IsNullOrWhiteSpace(txtScheduleName.Text))
                {
                    // A name of only whitespace fails IsNullOrWhiteSpace, so it is rejected like
                    // an empty one and the border turns red.
                    sValidationText += "Please enter a name for the Schedule." + "\r\n\r\n";
                    txtScheduleName.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtScheduleName.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                //Schedule Description is Required
                if (string.IsNullOrEmpty(txtScheduleDescription.Text) || string.IsNullOrWhiteSpace(txtScheduleDescription.Text))
                {
                    sValidationText += "Please enter some description for the Schedule." + "\r\n\r\n";
                    txtScheduleDescription.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtScheduleDescription.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                //Schedule Week Day is Required
                if (comWeekDay.SelectedIndex < 0)
                {
                    // Any selected week day passes; no day is preselected, so an untouched combo
                    // fails here.
                    sValidationText += "Please select Week Day for the Schedule." + "\r\n\r\n";
                    comWeekDay.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    comWeekDay.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                if (sValidationText == string.Empty)
                {
                    //Add the Values to the Post Data Collection
                    postDataCollection.Add("txtScheduleName", txtScheduleName.Text.Trim());
                    postDataCollection.Add("txtScheduleDescription", txtScheduleDescription.Text.Trim());
                    // SelectedValue is whatever the combo's value path yields for the chosen day,
                    // and ToString turns it into the sent text.
                    postDataCollection.Add("txtWeekDay", comWeekDay.SelectedValue.ToString());
                    // This key ties the new schedule to the rota whose name and description the
                    // labels show.
                    postDataCollection.Add("txtAutoNumberRota", vmRotas.SelectedRota.AutoNumberRota);

                    //Execute the Add Schedule
                    await vmSchedules.fnSchedulesAdd(postDataCollection);
                }
                else
                {
                    // Nothing is sent while any check fails; the red borders mark which fields to
                    // correct before clicking again.
                    MessageBox.Show(sValidationText, "Entry Error");
                }
            }
            catch (Exception oEx)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleAdd [btnScheduleAdd_Click()] --> " + oEx.Message);
            }
            finally
            {
                //Schedule local Variables
                postDataCollection = null;
                sValidationText = null;
            }
        }
    }
}
