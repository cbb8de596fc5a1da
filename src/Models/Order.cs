/*
 * Holds an order's id, date, amounts, client, e-mail and a PayNowEnabled flag as bindable
 * properties. Each setter stores the value and raises PropertyChanged through OrderBase only when
 * the value differs. Money values are strings, so no arithmetic, rounding or currency formatting
 * happens here.
 */
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    class Order : OrderBase
    {
        /// <summary>
        /// Ids start as "0" and amounts as "0.00", so a bound view shows zeros rather than blanks
        /// before an order is loaded. ClientID and EmailAddress start empty, not null.
        /// </summary>
        private string _OrderID = "0";
        private string _OrderDate = "0";
        private string _PriceNet = "0.00";
        private string _Tax = "0.00";
        private string _BankCharges = "0.00";
        /// <summary>
        /// Not computed from PriceNet, Tax and BankCharges. Setting those leaves PriceGross, and
        /// any view of it, unchanged.
        /// </summary>
        private string _PriceGross = "0.00";
        private string _ClientID = "";
        private string _EmailAddress = "";
        /// <summary>
        /// Starts false and changes only when assigned; no other property here sets it.
        /// </summary>
        private bool _PayNowEnabled = false;

        public string OrderID
        {
            get { return _OrderID; }
            set
            {
                // Skipping equal values means PropertyChanged fires once per real change. For
                // example, assigning "0.00" over the default raises nothing.
                if (_OrderID != value)
                {
                    _OrderID = value;
                    // The name is a literal and must match the property name exactly. Otherwise,
                    // listeners that compare PropertyName will miss the change after a rename.
                    OnPropertyChanged("OrderID");
                }
            }
        }

        public string OrderDate
        {
            get { return _OrderDate; }
            set
            {
                if (_OrderDate != value)
                {
                    _OrderDate = value;
                    OnPropertyChanged("OrderDate");
                }
            }
        }

        public string PriceNet
        {
            get { return _PriceNet; }
            set
            {
                if (_PriceNet != value)
                {
                    _PriceNet = value;
                    OnPropertyChanged("PriceNet");
                }
            }
        }

        public string Tax
        {
            get { return _Tax; }
            set
            {
                if (_Tax != value)
                {
                    _Tax = value;
                    OnPropertyChanged("Tax");
                }
            }
        }

        public string BankCharges
        {
            get { return _BankCharges; }
            set
            {
                if (_BankCharges != value)
                {
                    _BankCharges = value;
                    OnPropertyChanged("BankCharges");
                }
            }
        }

        public string PriceGross
        {
            get { return _PriceGross; }
            set
            {
                if (_PriceGross != value)
                {
                    _PriceGross = value;
                    OnPropertyChanged("PriceGross");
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
        public string EmailAddress
        {
            get { return _EmailAddress; }
            set
            {
                if (_EmailAddress != value)
                {
                    _EmailAddress = value;
                    OnPropertyChanged("EmailAddress");
                }
            }
        }
        public bool PayNowEnabled
        {
            get { return _PayNowEnabled; }
            set
            {
                if (_PayNowEnabled != value)
                {
                    _PayNowEnabled = value;
                    OnPropertyChanged("PayNowEnabled");
                }
            }
        }
    }
}
