/*
 * Creates a new staff member. The constructor binds the account-disabled options and fills the
 * role and manager combo boxes from the shared lists in the staff view model, as key/value pairs
 * whose key becomes the selected value. Typing in the username box enables or disables Save,
 * rejecting an empty name and offering to replace '@'. Save validates every required field, builds
 * a NameValueCollection and awaits the staff view model's add call. The dialog closes only when
 * that call returns "success"; any other returned text is logged to the console view model.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinStaffAddNew : Window
    {
        public WinStaffAddNew()
        {
            try
            {
                InitializeComponent();
                comAccountDisabled.ItemsSource = vmStaffs.lisAccountDisabled;
                // LoadRoles and LoadManagers contain no await, so although they are not awaited
                // they run to completion before the constructor returns.
                LoadRoles();
                // An empty manager username preselects nothing unless some manager's Username is
                // itself empty.
                LoadManagers("");
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinStaffAddNew, [WinStaffAddNew()] --> " + ex.Message);
            }
        }
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection newStaffDetailsAdd = new NameValueCollection();
            string strReturn = "";
            string sEntryErrors = string.Empty;
            try
            {
                // Every check appends its message and colours its border, so one message box
                // reports all missing fields. A field that passes is reset to gray after an
                // earlier failed attempt.
                if (string.IsNullOrEmpty(txtUsername.Text) || string.IsNullOrWhiteSpace(txtUsername.Text))
                {
                    sEntryErrors += "Please enter a Username for the Staff member.\r\n\r\n";
                    txtUsername.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtUsername.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                // A PasswordBox exposes its text through Password, not Text.
                if (string.IsNullOrEmpty(txtPassword.Password) || string.IsNullOrWhiteSpace(txtPassword.Password))
                {
                    sEntryErrors += "Please enter Password for the Staff member.\r\n\r\n";
                    txtPassword.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtPassword.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                if (string.IsNullOrEmpty(txtFirstName.Text) || string.IsNullOrWhiteSpace(txtFirstName.Text))
                {
                    sEntryErrors += "Please enter First Name for the Staff member.\r\n\r\n";
                    txtFirstName.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtFirstName.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                if (string.IsNullOrEmpty(txtLastName.Text) || string.IsNullOrWhiteSpace(txtLastName.Text))
                {
                    sEntryErrors += "Please enter Last Name for the Staff member.\r\n\r\n";
                    txtLastName.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtLastName.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                if (string.IsNullOrEmpty(txtDescription.Text) || string.IsNullOrWhiteSpace(txtDescription.Text))
                {
                    sEntryErrors += "Please enter some description for the Staff member.\r\n\r\n";
                    txtDescription.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    txtDescription.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                // The manager is not validated, so a staff member may be saved without one. The
                // "No Roles" placeholder is a plain string with no Key, so it counts as no role.
                if (comRole.SelectedIndex < 0 || comRole.SelectedValue == null)
                {
                    sEntryErrors += "Please select a Role from the drop down list.\r\n\r\n";
                    comRole.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    comRole.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                // The account-disabled options come from the shared list, and its selected value
                // is sent as text.
                if (comAccountDisabled.SelectedIndex < 0)
                {
                    sEntryErrors += "Please select Account Disabled or Not from the drop down list.\r\n\r\n";
                    comAccountDisabled.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    comAccountDisabled.BorderBrush = System.Windows.Media.Brushes.Gray;
                }
                if (sEntryErrors == string.Empty)
                {
                    newStaffDetailsAdd.Add("txtUsernameSelected", txtUsername.Text.Trim());
                    // The password is sent as typed, as the login sends it, so leading and trailing
                    // spaces are kept.
                    newStaffDetailsAdd.Add("txtUserPassword", txtPassword.Password);
                    newStaffDetailsAdd.Add("txtFirstName", txtFirstName.Text.Trim());
                    newStaffDetailsAdd.Add("txtLastName", txtLastName.Text.Trim());
                    newStaffDetailsAdd.Add("txtDescription", txtDescription.Text.Trim());
                    newStaffDetailsAdd.Add("txtRole", comRole.SelectedValue.ToString());
                    newStaffDetailsAdd.Add("txtAccountDisabled", comAccountDisabled.SelectedValue.ToString());
                    // When no manager is chosen, a single space is sent in place of a manager
                    // username.
                    if (comManager.SelectedValue == null)
                    {
                        newStaffDetailsAdd.Add("txtManager", " ");
                    }
                    else
                    {
                        newStaffDetailsAdd.Add("txtManager", comManager.SelectedValue.ToString());
                    }
                    // IsChecked is a nullable bool, so an unchecked or indeterminate box both send
                    // "No".
                    if (chkChangePasswordNextLogin.IsChecked == true)
                    {
                        newStaffDetailsAdd.Add("txtChangePasswordNextLogin", "Yes");
                    }
                    else
                    {
                        newStaffDetailsAdd.Add("txtChangePasswordNextLogin", "No");
                    }

                    // The reply must equal "success" exactly. Any other text is logged and the
                    // dialog stays open so the entries can be changed and saved again.
                    strReturn = await vmStaffs.fnStaffAddNew(newStaffDetailsAdd);
                    if (strReturn == "success")
                    { 
                        Close();
                    }
                    else
                    {
                        vmConsole.fnConsoleMessageAdd(strReturn);
                    }
                }
                else
                {
                    MessageBox.Show(sEntryErrors, "Entry Error");
                }

            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, WinStaffAddNew, [btnSave_Click()] --> " + ex.Message);
            }
            finally
            {
                newStaffDetailsAdd = null;
                sEntryErrors= null;
            }
        }
        private async Task LoadRoles()
        {
            try
            {
                // With SelectedValuePath set to Key, SelectedValue yields the pair's key. Here key
                // and value are the same role string, so the text shown is also the text sent.
                comRole.SelectedValuePath = "Key";
                comRole.DisplayMemberPath = "Value";
                if (vmStaffs.lisRoles.Count > 0)
                {
                    foreach (string sRole in vmStaffs.lisRoles)
                    {
                        KeyValuePair<string, string> role = new KeyValuePair<string, string>(sRole, sRole);
                        comRole.Items.Add(role);
                    }
                }
                else
                {
                    // The placeholder keeps the list from being empty when no roles are loaded.
                    comRole.Items.Add("No Roles");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception in Zodiac, WinStaffAddNew, [LoadRoles()] --> " + ex.Message);
            }
        }
        private async Task LoadManagers(string sManager)
        {
            try
            {
                // Here the key is the manager's username and the value is the displayed full name,
                // so the name is shown but the username is sent.
                comManager.SelectedValuePath = "Key";
                comManager.DisplayMemberPath = "Value";
                if (vmStaffs.lisManagers.Count > 0)
                {
                    for (int i = 0; i < vmStaffs.lisManagers.Count; i++)
                    {
                        // For example, a manager with Username "u1", FirstName "A" and LastName
                        // "B" shows as "A B", and picking it sends "u1".
                        KeyValuePair<string, string> kvpManager = new KeyValuePair<string, string>(vmStaffs.lisManagers[i].Username, vmStaffs.lisManagers[i].FirstName + " " + vmStaffs.lisManagers[i].LastName);

                        comManager.Items.Add(kvpManager);

                        // The pair just added is selected when its username matches the argument;
                        // if several match, the last one remains selected.
                        if (vmStaffs.lisManagers[i].Username == sManager)
                        {
                            comManager.SelectedItem = kvpManager;
                        }
                    }
                }
                else
                {
                    // This plain-string placeholder has no Key, so choosing it leaves
                    // SelectedValue unset.
                    comManager.Items.Add("No Managers");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception in Zodiac, WinStaffAddNew, [LoadManagers()] --> " + ex.Message);
            }
        }
        /// <summary>
        /// This handler runs on every change to the text, including changes made in code, so Save
        /// is re-enabled or disabled as the user types.
        /// </summary>
        private void txtUsername_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                // Clearing the box shows a prompt and disables Save until text is entered again.
                if (string.IsNullOrEmpty(txtUsername.Text))
                {
                    MessageBox.Show("Please enter a username", "Invalid Entry");
                    btnSave.IsEnabled = false;
                }
                else
                {
                    if (txtUsername.Text.Contains(("@")))
                    {
                        // The suggested name replaces every '@' with '.', so "a@b" is offered as
                        // "a.b".
                        if (MessageBox.Show("Invalid character '@' in username.We have generated this username \r\n\r\n'" + txtUsername.Text.Replace("@", ".") + "'. "
                                                        + "\r\n\r\nWould you like to use this username?", "Invalid Entry", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            // Setting Text raises this handler again. The new text has no '@', so
                            // that second pass takes the plain branch and also enables Save.
                            txtUsername.Text = txtUsername.Text.Replace("@", ".");
                            btnSave.IsEnabled = true;
                        }
                        else
                        {
                            // Declining leaves the '@' in place, and Save stays disabled until the
                            // text is edited.
                            btnSave.IsEnabled = false;
                        }
                    }
                    else
                    {
                        btnSave.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the message boxes or text replacement are logged to the console view
                // model, and Save keeps its last enabled state.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinStaffAddNew, [txtUsername_TextChanged()] --> " + ex.Message);
            }
        }
    }
}
