/*
 * Holds a product order's ids, amounts, shipping charges and address, client and e-mail as
 * bindable strings. Each setter raises PropertyChanged through ProductOrderBase only when the
 * value really changes. It differs from Order by adding ShippingCharges and ShippingAddress and
 * having no pay-now flag. Amounts are text, so nothing here adds, rounds or formats them.
 */
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    class ProductOrder : ProductOrderBase
    {
        /// <summary>
        /// Ids start as "0" and amounts as "0.00", so a bound view shows zeros before any order is
        /// loaded. The three text fields at the end start empty rather than null.
        /// </summary>
        private string _OrderID = "0";
        private string _OrderDate = "0";
        private string _PriceNet = "0.00";
        private string _Tax = "0.00";
        /// <summary>
        /// Kept separate from BankCharges and not folded into PriceGross by this class.
        /// </summary>
        private string _ShippingCharges = "0.00";
        private string _BankCharges = "0.00";
        /// <summary>
        /// Stored as given. Changing PriceNet, Tax, ShippingCharges or BankCharges does not update
        /// it or raise a change for it.
        /// </summary>
        private string _PriceGross = "0.00";
        private string _ClientID = "";
        private string _EmailAddress = "";
        /// <summary>
        /// A single free-text value with no structure, so any line breaks or parts are whatever the
        /// caller stored.
        /// </summary>
        private string _ShippingAddress = "";

        public string OrderID
        {
            get { return _OrderID; }
            set
            {
                // Ordinal string comparison: "5.00" and "5.0" differ, so both assignments raise a
                // change even though the amounts match.
                if (_OrderID != value)
                {
                    _OrderID = value;
                    // The literal must equal the property name, or listeners filtering on
                    // PropertyName will not see this update.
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

        public string ShippingCharges
        {
            get { return _ShippingCharges; }
            set
            {
                if (_ShippingCharges != value)
                {
                    _ShippingCharges = value;
                    OnPropertyChanged("ShippingCharges");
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
        public string ShippingAddress
        {
            get { return _ShippingAddress; }
            set
            {
                if (_ShippingAddress != value)
                {
                    _ShippingAddress = value;
                    OnPropertyChanged("ShippingAddress");
                }
            }
        }
    }
}
