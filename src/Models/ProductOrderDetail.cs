/*
 * One line of an order: identifiers, price, quantity, totals with VAT, and product name,
 * description and picture for display, all held as strings. Each property stores its value and
 * calls OnPropertyChanged from ProductOrderDetailBase only when the value changes. No property is
 * derived from another, so Total, VATValue and TotalIncludeVAT stay as set even after Price,
 * Quantity or VATRate change, and whoever fills the record must set each one.
 */
namespace Zodiac.Models
{
    class ProductOrderDetail : ProductOrderDetailBase
    {
        #region RegionPublicProperties::
        /// <summary>
        /// Stored as text like every other field here; nothing checks that it is numeric or unique.
        /// </summary>
        public string AutoNumberOrderDetail
        {
            get { return _AutoNumberOrderDetail; }
            set
            {
                if (_AutoNumberOrderDetail == value)
                    return;
                _AutoNumberOrderDetail = value;
                OnPropertyChanged("AutoNumberOrderDetail");
            }
        }
        public string OrderID
        {
            get { return _OrderID; }
            set
            {
                if (_OrderID == value)
                    return;
                _OrderID = value;
                OnPropertyChanged("OrderID");
            }
        }
        public string ProductID
        {
            get { return _ProductID; }
            set
            {
                if (_ProductID == value)
                    return;
                _ProductID = value;
                OnPropertyChanged("ProductID");
            }
        }

        public string Price
        {
            get { return _Price; }
            set
            {
                if (_Price == value)
                    return;
                _Price = value;
                OnPropertyChanged("Price");
            }
        }

        /// <summary>
        /// Text, not a number; "0" or "-1" is accepted as given.
        /// </summary>
        public string Quantity
        {
            get { return _Quantity; }
            set
            {
                if (_Quantity == value)
                    return;
                _Quantity = value;
                OnPropertyChanged("Quantity");
            }
        }

        /// <summary>
        /// Not computed here: for a price of "10.00" and a quantity of "3" the caller must assign
        /// "30.00" itself, and a later change to Quantity leaves this value as it was.
        /// </summary>
        public string Total
        {
            get { return _Total; }
            set
            {
                if (_Total == value)
                    return;
                _Total = value;
                OnPropertyChanged("Total");
            }
        }

        /// <summary>
        /// Kept apart from VATValue with no link between them, so editing one leaves the other
        /// untouched.
        /// </summary>
        public string VATRate
        {
            get { return _VATRate; }
            set
            {
                if (_VATRate == value)
                    return;
                _VATRate = value;
                OnPropertyChanged("VATRate");
            }
        }

        public string VATValue
        {
            get { return _VATValue; }
            set
            {
                if (_VATValue == value)
                    return;
                _VATValue = value;
                OnPropertyChanged("VATValue");
            }
        }

        /// <summary>
        /// Likewise independent of Total and VATValue; no check keeps it equal to their sum.
        /// </summary>
        public string TotalIncludeVAT
        {
            get { return _TotalIncludeVAT; }
            set
            {
                if (_TotalIncludeVAT == value)
                    return;
                _TotalIncludeVAT = value;
                OnPropertyChanged("TotalIncludeVAT");
            }
        }

        public string PictureURL
        {
            get { return _PictureURL; }
            set
            {
                if (_PictureURL == value)
                    return;
                _PictureURL = value;
                OnPropertyChanged("PictureURL");
            }
        }
        
        public string ProductName
        {
            get { return _ProductName; }
            set
            {
                if (_ProductName == value)
                    return;
                _ProductName = value;
                OnPropertyChanged("ProductName");
            }
        }

        public string ProductDescription
        {
            get { return _ProductDescription; }
            set
            {
                if (_ProductDescription == value)
                    return;
                _ProductDescription = value;
                OnPropertyChanged("ProductDescription");
            }
        }
        #endregion
        #region RegionFields::
        /// <summary>
        /// These fields have no initializer and start as null, so a new record holds null for ids,
        /// amounts and picture until they are assigned.
        /// </summary>
        private string _AutoNumberOrderDetail;
        private string _OrderID;
        private string _ProductID;
        private string _Price;
        private string _Quantity;
        private string _Total;
        private string _VATRate;
        private string _VATValue;
        private string _TotalIncludeVAT;
        private string _PictureURL;
        /// <summary>
        /// Start as empty text rather than null, unlike the fields above.
        /// </summary>
        private string _ProductName = "";
        private string _ProductDescription = "";
        #endregion

        #region RegionConstructor::
        public ProductOrderDetail(){}
        #endregion
    }//end class
}//end namespace
