/*
 * Holds one order line's values (ids, username, price, years, totals, VAT and bank charges) as
 * bindable strings. Setters store the value and raise PropertyChanged via OrderDetailBase only on
 * a real change. No value is calculated from another: Total, VATValue and TotalIncludeVAT stay
 * whatever was last assigned, so code that changes Price, Years or VATRate must set them too.
 */
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    class OrderDetail : OrderDetailBase
    {
        /// <summary>
        /// Unlike Order, these fields have no initializers, so each property reads null until
        /// assigned. Assigning null first therefore raises nothing, since null equals null.
        /// </summary>
        private string _AutoNumberOrderDetail;
        private string _OrderID;
        private string _Username;
        private string _Price;
        private string _Years;
        private string _Total;
        /// <summary>
        /// Plain text that nothing parses, so its format is whatever the caller supplies.
        /// </summary>
        private string _VATRate;
        private string _VATValue;
        private string _BankChargesNet;
        /// <summary>
        /// Held alongside Total and VATValue with no check that it equals their sum.
        /// </summary>
        private string _TotalIncludeVAT;


        public string AutoNumberOrderDetail
        {
            get { return _AutoNumberOrderDetail; }
            set
            {
                // Ordinal string comparison, so "10" and "10.00" count as different and do raise a
                // change.
                if (_AutoNumberOrderDetail != value)
                {
                    _AutoNumberOrderDetail = value;
                    // This name literal must track the property name for listeners that filter on
                    // PropertyName.
                    OnPropertyChanged("AutoNumberOrderDetail");
                }
            }
        }
        
        /// <summary>
        /// Plain text with no reference to an Order object, so a line is matched to its order by
        /// comparing this string.
        /// </summary>
        public string OrderID
        {
            get { return _OrderID; }
            set
            {
                if (_OrderID != value)
                {
                    _OrderID = value;
                    OnPropertyChanged("OrderID");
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
        public string Price
        {
            get { return _Price; }
            set
            {
                if (_Price != value)
                {
                    _Price = value;
                    OnPropertyChanged("Price");
                }
            }
        }

        public string Years
        {
            get { return _Years; }
            set
            {
                if (_Years != value)
                {
                    _Years = value;
                    OnPropertyChanged("Years");
                }
            }
        }
        public string Total
        {
            get { return _Total; }
            set
            {
                if (_Total != value)
                {
                    _Total = value;
                    OnPropertyChanged("Total");
                }
            }
        }
        public string VATRate
        {
            get { return _VATRate; }
            set
            {
                if (_VATRate != value)
                {
                    _VATRate = value;
                    OnPropertyChanged("VATRate");
                }
            }
        }
        public string VATValue
        {
            get { return _VATValue; }
            set
            {
                if (_VATValue != value)
                {
                    _VATValue = value;
                    OnPropertyChanged("VATValue");
                }
            }
        }
        public string BankChargesNet
        {
            get { return _BankChargesNet; }
            set
            {
                if (_BankChargesNet != value)
                {
                    _BankChargesNet = value;
                    OnPropertyChanged("BankChargesNet");
                }
            }
        }
        public string TotalIncludeVAT
        {
            get { return _TotalIncludeVAT; }
            set
            {
                if (_TotalIncludeVAT != value)
                {
                    _TotalIncludeVAT = value;
                    OnPropertyChanged("TotalIncludeVAT");
                }
            }
        }
    }
}
