/*
 * Edits the staff member held in vmStaffs.SelectedStaff. The constructor copies that record into
 * the form and fills the role and manager combo boxes through LoadRoles and LoadManagers. Each
 * combo item is a KeyValuePair whose Key is the value stored and sent, and whose Value is the text
 * shown. Save checks the required fields, packs them into a NameValueCollection under fixed keys
 * and passes it to vmStaffs.fnStaffUpdate. The window closes only when that call returns
 * "success". If no staff member is selected, the form stays blank.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Zodiac.Code;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinStaffEdit : Window
    {
        public WinStaffEdit()
        {
            try {
                InitializeComponent();
                // With no selection nothing is filled, so both combos stay empty and Save will
                // flag the role and account-disabled fields.
                if (vmStaffs.SelectedStaff != null) {
                    // The code treats index 0 of lisAccountDisabled as the disabled entry and
                    // index 1 as the enabled one, so that list's order matters.
                    comAccountDisabled.ItemsSource = vmStaffs.lisAccountDisabled;

                    txtUsername.Text = vmStaffs.SelectedStaff.Username;
                    txtPassword.Password = vmStaffs.SelectedStaff.Password;
                    txtFirstName.Text = vmStaffs.SelectedStaff.FirstName;
                    txtLastName.Text = vmStaffs.SelectedStaff.LastName;
                    txtDescription.Text = vmStaffs.SelectedStaff.Description;
                    // Only the exact text "Yes" ticks the box; any other value leaves it unticked.
                    if (vmStaffs.SelectedStaff.ChangePasswordNextLogin == "Yes") {
                        chkChangePasswordNextLogin.IsChecked = true;
                    }

                    if (vmStaffs.SelectedStaff.AccountDisabled == "Yes") {
                        comAccountDisabled.SelectedIndex = 0;
                    }
                    else {
                        comAccountDisabled.SelectedIndex = 1;
                    }

                    // Neither loader awaits anything, so both run to completion here even though
                    // their tasks are not awaited; their errors are shown by their own catch
                    // blocks.
                    this.LoadRoles(vmStaffs.SelectedStaff.Role);
                    this.LoadManagers(vmStaffs.SelectedStaff.Manager);
                }
            }
            catch (Exception ex) {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinStaffEdit, [WinStaffEdit()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Like the password dialog, every field is checked first so all faults are outlined and
        /// listed together.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection nvcParam = new NameValueCollection();

            string strInvalidEntries = string.Empty;
            
            try {

                if (string.IsNullOrEmpty(txtUsername.Text) || string.IsNullOrWhiteSpace(txtUsername.Text)) {
                    strInvalidEntries += "Please enter a Username for the Staff member.\r\n\r\n";
                    txtUsername.BorderBrush = Brushes.Red;
                }
                else {
                    txtUsername.BorderBrush = Brushes.Gray;
                }

                if (string.IsNullOrEmpty(txtPassword.Password) || string.IsNullOrWhiteSpace(txtPassword.Password)) {
                    strInvalidEntries += "Please enter Password for the Staff member.\r\n\r\n";
                    txtPassword.BorderBrush = Brushes.Red;
                }
                else {
                    txtPassword.BorderBrush = Brushes.Gray;
                }

                if (string.IsNullOrEmpty(txtFirstName.Text) || string.IsNullOrWhiteSpace(txtFirstName.Text)) {
                    strInvalidEntries += "Please enter First Name for the Staff member.\r\n\r\n";
                    txtFirstName.BorderBrush = Brushes.Red;
                }
                else {
                    txtFirstName.BorderBrush = Brushes.Gray;
                }

                if (string.IsNullOrEmpty(txtLastName.Text) || string.IsNullOrWhiteSpace(txtLastName.Text)) {
                    strInvalidEntries += "Please enter Last Name for the Staff member.\r\n\r\n";
                    txtLastName.BorderBrush = Brushes.Red;
                }
                else {
                    txtLastName.BorderBrush = Brushes.Gray;
                }

                if (string.IsNullOrEmpty(txtDescription.Text) || string.IsNullOrWhiteSpace(txtDescription.Text)) {
                    strInvalidEntries += "Please enter some description for the Staff member.\r\n\r\n";
                    txtDescription.BorderBrush = Brushes.Red;
                }
                else {
                    txtDescription.BorderBrush = Brushes.Gray;
                }

                // The "No Roles" placeholder is a plain string with no Key, so it counts as no role.
                if (comRole.SelectedIndex < 0 || comRole.SelectedValue == null) {
                    strInvalidEntries += "Please select a Role from the drop down list.\r\n\r\n";
                    comRole.BorderBrush = Brushes.Red;
                }
                else {
                    comRole.BorderBrush = Brushes.Gray;
                }

                // A selection is only required when the list exists; without a selected staff
                // member it has no items and this check fails.
                if (comAccountDisabled.SelectedIndex < 0) {
                    strInvalidEntries += "Please select Account Disabled or Not from the drop down list.\r\n\r\n";
                    comAccountDisabled.BorderBrush = Brushes.Red;
                }
                else {
                    comAccountDisabled.BorderBrush = Brushes.Gray;
                }

                if (strInvalidEntries == string.Empty) {
                    // The username is sent under "txtUsernameSelected". Text fields are trimmed,
                    // while the password is sent as typed.
                    nvcParam.Add("txtUsernameSelected", txtUsername.Text.Trim());
                    nvcParam.Add("txtUserPassword", txtPassword.Password);
                    nvcParam.Add("txtFirstName", txtFirstName.Text.Trim());
                    nvcParam.Add("txtLastName", txtLastName.Text.Trim());
                    nvcParam.Add("txtDescription", txtDescription.Text.Trim());
                    nvcParam.Add("txtRole", comRole.SelectedValue.ToString());
                    // The value sent is the ToString of whatever item of lisAccountDisabled is
                    // selected.
                    nvcParam.Add("txtAccountDisabled", comAccountDisabled.SelectedValue.ToString());
                    // No selected manager, including the "No Managers" placeholder, whose
                    // SelectedValue is null, is sent as a single space rather than an empty
                    // string.
                    if (comManager.SelectedValue == null) {
                        nvcParam.Add("txtManager", " ");
                    }
                    else {
                        nvcParam.Add("txtManager", comManager.SelectedValue.ToString());
                    }
                    if (chkChangePasswordNextLogin.IsChecked == true) {
                        nvcParam.Add("txtChangePasswordNextLogin", "Yes");
                    }
                    else {
                        nvcParam.Add("txtChangePasswordNextLogin", "No");
                    }

                    // On any other result the window stays open with the entries kept, so the user
                    // can correct them and save again.
                    if (await vmStaffs.fnStaffUpdate(nvcParam) == "success") {
                        this.Close();
                    }   
                }
                else {
                    MessageBox.Show(strInvalidEntries, "Entry Error");
                }
            }
            catch (Exception ex) {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, WinStaffEdit, [btnSave_Click()] --> " + ex.Message);
            }
            finally {
                nvcParam = null;
                strInvalidEntries = null;
            }
        }

        /// <summary>
        /// Adds one item per role name, with the name used as both Key and Value, and selects the
        /// item equal to sRole. For example, lisRoles ["Admin","Staff"] with sRole "Staff" selects
        /// the second item, whose SelectedValue is "Staff". With no match, SelectedIndex stays -1
        /// and Save asks for a role.
        /// </summary>
        private async Task LoadRoles(string sRole)
        {
            try {
                this.comRole.SelectedValuePath = "Key";
                this.comRole.DisplayMemberPath = "Value";

                if (vmStaffs.lisRoles.Count > 0) {
                    foreach (var sRoleName in vmStaffs.lisRoles) {
                        KeyValuePair<string, string> kvpThis = new KeyValuePair<string, string>(sRoleName, sRoleName);
                        this.comRole.Items.Add(kvpThis);
                        if (sRoleName == sRole) {
                            this.comRole.SelectedItem = kvpThis;
                        }
                    }
                }
                else {
                    // This plain string has no Key, so it can be shown but never passes the role
                    // check.
                    this.comRole.Items.Add("No Roles");
                }
            }
            catch (Exception ex) {
                // Unlike the constructor, errors here are shown in a message box rather than only
                // logged.
                MessageBox.Show("Exception in Zodiac, WinStaffEdit, [LoadRoles()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Keys items by Username and shows "FirstName LastName". For example, username "u1" with
        /// names Ann and Lee displays "Ann Lee" and sends "u1". The item whose Username equals
        /// sManager is preselected.
        /// </summary>
        private async Task LoadManagers(string sManager)
        {
            try {
                this.comManager.SelectedValuePath = "Key";
                this.comManager.DisplayMemberPath = "Value";

                if (vmStaffs.lisManagers.Count > 0) {
                    for (int i = 0; i < vmStaffs.lisManagers.Count; i++) {
                        KeyValuePair<string, string> kvpThis = new KeyValuePair<string, string>(vmStaffs.lisManagers[i].Username, vmStaffs.lisManagers[i].FirstName + " " + vmStaffs.lisManagers[i].LastName);
                        this.comManager.Items.Add(kvpThis);
                        if (vmStaffs.lisManagers[i].Username == sManager) {
                            this.comManager.SelectedItem = kvpThis;
                        }
                    }
                }
                else {
                    // Shown when the list is empty; choosing it still saves, with the manager sent
                    // as a space.
                    this.comManager.Items.Add("No Managers");
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Exception in Zodiac, WinStaffEdit, [LoadManagers()] --> " + ex.Message);
            }
        }
    }
}
