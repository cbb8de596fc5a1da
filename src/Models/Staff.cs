/*
 * Staff holds one account's fields, all as strings except the Edit flag, and each setter raises
 * PropertyChanged through StaffBase.OnPropertyChanged only when the value changes. Flags such as
 * ChangePasswordNextLogin and AccountDisabled are text, so their meaning depends on the exact
 * strings callers store, and comparison is case-sensitive. Paired fields such as Manager and
 * ManagerName are independent: the class never derives one from the other.
 */
namespace Zodiac.Models
{
    /// <summary>
    /// Staff account with change notification. Dates are kept as the display strings the view models build.
    /// </summary>
    class Staff : StaffBase
    {
        private string _Username;
        /// <summary>
        /// Password is stored and notified like every other field; this class neither transforms
        /// nor clears it.
        /// </summary>
        private string _Password;
        private string _ClientID;
        /// <summary>
        /// These flags are strings, so "True" and "true" are different values: setting one over the
        /// other raises PropertyChanged, and a test against one spelling misses the other.
        /// </summary>
        private string _ChangePasswordNextLogin;
        private string _FirstName;
        private string _LastName;
        private string _Role;
        /// <summary>
        /// Manager and ManagerName are set separately; changing Manager leaves ManagerName as it
        /// was, so a caller that changes one must set the other to keep them consistent.
        /// </summary>
        private string _Manager;
        private string _ManagerName;
        /// <summary>
        /// DateLastLogin and Expires are text, so comparing them orders by characters, not by date,
        /// unless the strings use a sortable layout.
        /// </summary>
        private string _DateLastLogin;
        private string _AccountDisabled;
        private string _Expires;
        private string _Description;
        private bool _Edit;

        public string Username
        {
            get { return _Username; }
            set
            {
                // The equality check lets a caller assign every field from a fresh record without
                // flooding bindings: only fields whose text differs raise an event.
                if (_Username != value)
                {
                    _Username = value;
                    // Each literal must equal the property name; WPF bindings match on it, and a
                    // mismatch leaves the bound control showing the old value.
                    OnPropertyChanged("Username");
                }
            }
        }

        public string Password
        {
            get { return _Password; }
            set
            {
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        public string ClientID
        {
            get { return _ClientID; }
            set
            {
                if (_ClientID != value)
                {
                    _ClientID = value;
                    OnPropertyChanged("ClientID");
                }
            }
        }

        public string ChangePasswordNextLogin
        {
            get { return _ChangePasswordNextLogin; }
            set
            {
                if (_ChangePasswordNextLogin != value)
                {
                    _ChangePasswordNextLogin = value;
                    OnPropertyChanged("ChangePasswordNextLogin");
                }
            }
        }

        public string FirstName
        {
            get { return _FirstName; }
            set
            {
                if (_FirstName != value)
                {
                    _FirstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        public string LastName
        {
            get { return _LastName; }
            set
            {
                if (_LastName != value)
                {
                    _LastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }

        public string Role
        {
            get { return _Role; }
            set
            {
                if (_Role != value)
                {
                    _Role = value;
                    OnPropertyChanged("Role");
                }
            }
        }

        public string Manager
        {
            get { return _Manager; }
            set
            {
                if (_Manager != value)
                {
                    _Manager = value;
                    OnPropertyChanged("Manager");
                }
            }
        }

        public string ManagerName
        {
            get { return _ManagerName; }
            set
            {
                if (_ManagerName != value)
                {
                    _ManagerName = value;
                    OnPropertyChanged("ManagerName");
                }
            }
        }

        public string DateLastLogin
        {
            get { return _DateLastLogin; }
            set
            {
                if (_DateLastLogin != value)
                {
                    _DateLastLogin = value;
                    OnPropertyChanged("DateLastLogin");
                }
            }
        }

        public string AccountDisabled
        {
            get { return _AccountDisabled; }
            set
            {
                if (_AccountDisabled != value)
                {
                    _AccountDisabled = value;
                    OnPropertyChanged("AccountDisabled");
                }
            }
        }

        public string Expires
        {
            get { return _Expires; }
            set
            {
                if (_Expires != value)
                {
                    _Expires = value;
                    OnPropertyChanged("Expires");
                }
            }
        }

        public string Description
        {
            get { return _Description; }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool Edit
        {
            get { return _Edit; }
            set
            {
                // Edit is the only bool, defaulting to false; set it to true twice and only the
                // first set notifies.
                if (_Edit != value)
                {
                    _Edit = value;
                    OnPropertyChanged("Edit");
                }
            }
        }
    }
}
