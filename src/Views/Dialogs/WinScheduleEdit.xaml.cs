/*
 * Edits the schedule currently selected in the shared schedules view model, within the rota
 * selected in the rotas view model. The constructor binds the weekday combo box to the shared
 * weekday list. The Loaded handler fetches that list if it is empty, then copies the selected
 * schedule's name, description and weekday into the controls. The Save handler validates the form
 * and sends the values as a NameValueCollection to the schedules view model, awaiting the update
 * before the dialog closes. Exceptions are reported to the console view model rather than thrown.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinScheduleEdit : Window
    {
        public WinScheduleEdit()
        {
            try
            {
                InitializeComponent();
                // The combo box is given the shared weekday list itself; that list may still be
                // empty here, because Loaded fetches it only when it has no entries.
                comWeekDay.ItemsSource = vmWeekDay.lisWeekDay;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleEdit, [WinScheduleEdit()] --> " + ex.Message);

            }
        }
        private async void WinScheduleEdit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The weekday list is fetched only when empty, so later openings of the dialog
                // reuse the entries already loaded.
                if (vmWeekDay.lisWeekDay.Count < 1)
                {
                    await vmWeekDay.fnWeekDaysGet();
                }
                // With no selected schedule the fields stay blank; Save then refuses with a
                // selection message.
                if (vmSchedules.SelectedSchedule != null)
                {
                    txtScheduleName.Text = vmSchedules.SelectedSchedule.ScheduleName;
                    txtScheduleDescription.Text = vmSchedules.SelectedSchedule.ScheduleDescription;

                    // The match is by string equality, and the list's own entry is selected. If no
                    // entry matches, nothing is selected and Save will ask for a weekday; if
                    // several match, the last one wins.
                    foreach (string sWeekDay in vmWeekDay.lisWeekDay)
                    {
                        if (sWeekDay == vmSchedules.SelectedSchedule.WeekDay)
                        {
                            comWeekDay.SelectedItem = sWeekDay;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleEdit [WinScheduleEdit_Loaded()] --> " + ex.Message);
            }
        }
        private async void btnScheduleSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection scheduleEditDetails = new NameValueCollection();
            string sEntryErrors = string.Empty;
            try
            {
                // This check returns before any validation, so no border colours change when the
                // rota or schedule is missing.
                if (vmRotas.SelectedRota == null || vmSchedules.SelectedSchedule == null)
                {
                    MessageBox.Show("Please select a Rota and select a Schedule.", "Selection Error");
                    return;
                }
                // Each check appends its message instead of stopping, so one message box lists
                // every problem. For example, a blank name and no weekday give two messages, each
                // followed by a blank line. Passing fields are reset to gray, which clears the red
                // left by an earlier attempt.
                if (string.IsNullOrEmpty(txtScheduleName.Text) || string.IsNullOrWhiteSpace(txtScheduleName.Text))
                {
                    sEntryErrors += "Please enter a name for the Schedule.\r\n\r\n";
                    txtScheduleName.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtScheduleName.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                if (string.IsNullOrEmpty(txtScheduleDescription.Text) || string.IsNullOrWhiteSpace(txtScheduleDescription.Text))
                {
                    sEntryErrors += "Please enter some description for the Schedule.\r\n\r\n";
                    txtScheduleDescription.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtScheduleDescription.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                if (comWeekDay.SelectedIndex < 0)
                {
                    sEntryErrors += "Please select Week Day for the Schedule.\r\n\r\n";
                    comWeekDay.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    comWeekDay.BorderBrush = System.Windows.Media.Brushes.Gray;
                }

                // An empty error string means every check passed.
                if (sEntryErrors == string.Empty)
                {
                    scheduleEditDetails.Add("txtAutoNumberSchedule", vmSchedules.SelectedSchedule.AutoNumberSchedule);
                    scheduleEditDetails.Add("txtScheduleName", txtScheduleName.Text.Trim());
                    scheduleEditDetails.Add("txtScheduleDescription", txtScheduleDescription.Text.Trim());
                    // SelectedValue is the chosen weekday string from the list, so its text is
                    // sent as is.
                    scheduleEditDetails.Add("txtWeekDay", comWeekDay.SelectedValue.ToString());
                    scheduleEditDetails.Add("txtAutoNumberRota", vmRotas.SelectedRota.AutoNumberRota);
                    await vmSchedules.fnSchedulesUpdate(scheduleEditDetails);
                    // If the update throws, the catch logs it and this Close is skipped, so the
                    // dialog stays open.
                    Close();

                }
                else
                {
                    MessageBox.Show(sEntryErrors, "Entry Error");
                }

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinScheduleEdit [btnScheduleSave_Click()] --> " + ex.Message);
            }
            finally
            {
                scheduleEditDetails = null;
                sEntryErrors = null;
            }
        }
    }
}
