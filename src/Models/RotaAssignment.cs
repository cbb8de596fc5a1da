/*
 * Bindable record linking a rota number to a user and that user's first and last names. Setters
 * raise PropertyChanged via RotaAssignmentBase only on change. There is only the default
 * constructor, so every field is null until assigned.
 */
using System.Windows;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    class RotaAssignment : RotaAssignmentBase
    {
        private string _AutoNumberRotaAssignment;
        private string _AutoNumberRota;
        private string _Username;
        private string _FirstName;
        private string _LastName;
        public string AutoNumberRotaAssignment
        {
            get { return _AutoNumberRotaAssignment; }
            set
            {
                if (_AutoNumberRotaAssignment != value)
                {
                    _AutoNumberRotaAssignment = value;
                    OnPropertyChanged("AutoNumberRotaAssignment");
                }
            }
        }

        /// <summary>
        /// Only the rota's number as text, not a Rota object, so a later change to that rota's
        /// other values is not reflected here.
        /// </summary>
        public string AutoNumberRota
        {
            get { return _AutoNumberRota; }
            set
            {
                if (_AutoNumberRota != value)
                {
                    _AutoNumberRota = value;
                    OnPropertyChanged("AutoNumberRota");
                }
            }
        }

        public string Username
        {
            get { return _Username; }
            set
            {
                if (_Username != value)
                {
                    _Username = value;
                    OnPropertyChanged("Username");
                }
            }
        }
        /// <summary>
        /// Stored copies of the names; nothing keeps them in step with Username if it is
        /// reassigned.
        /// </summary>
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
    }
}
