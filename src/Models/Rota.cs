/*
 * Bindable rota record with five string properties; each setter raises PropertyChanged through
 * RotaBase only when the value changes. The empty constructor leaves every field null. The other
 * constructor fills all five in a fixed order.
 */
using Microsoft.Win32;
using System.Runtime.ExceptionServices;
using System.Windows;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    class Rota : RotaBase
    {
        private string _AutoNumberRota;
        private string _RotaName;
        private string _RotaDescription;
        private string _ClientID;
        private string _Frequency;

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
        public string RotaName
        {
            get { return _RotaName; }
            set
            {
                if (_RotaName != value)
                {
                    _RotaName = value;
                    OnPropertyChanged("RotaName");
                }
            }
        }

        public string RotaDescription
        {
            get { return _RotaDescription; }
            set
            {
                if (_RotaDescription != value)
                {
                    _RotaDescription = value;
                    OnPropertyChanged("RotaDescription");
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

        /// <summary>
        /// Free text; nothing here checks it against a set of allowed values.
        /// </summary>
        public string Frequency
        {
            get { return _Frequency; }
            set
            {
                if (_Frequency != value)
                {
                    _Frequency = value;
                    OnPropertyChanged("Frequency");
                }
            }
        }

        public Rota()
        {
        }

        /// <summary>
        /// Argument order is number, name, description, client, frequency. All are strings, so
        /// swapped arguments compile without error and land in the wrong properties.
        /// </summary>
        public Rota(string sAutoNumberRota, string sRotaName, string sRotaDescription, string sClientID, string sFrequency)
        {
            // Assigns through the setters rather than the fields, so the equality checks and
            // OnPropertyChanged run. No handler can be attached during construction, so those
            // calls raise nothing seen outside.
            AutoNumberRota = sAutoNumberRota;
            RotaName = sRotaName;
            RotaDescription = sRotaDescription;
            ClientID = sClientID;
            Frequency = sFrequency;
        }
    }
}
