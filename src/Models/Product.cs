/*
 * Catalogue product record whose seven fields are all strings, price and quantity included, each
 * exposed by a property that calls OnPropertyChanged from ProductBase only when the new value
 * differs. Numbers are kept as text, so parsing and formatting are left to whoever reads or writes
 * them.
 */
namespace Zodiac.Models
{
    class Product : ProductBase
    {
        #region RegionFieldsWithPublicProperties::FIELDS WITH PUBLIC PROPERTIES
        public string ProductID
        {
            get { return _ProductID; }
            set
            {
                // Comparison is ordinal string equality, so "1.50" and "1.5" count as different
                // values and switching between them raises a notification.
                if (_ProductID == value)
                    return;
                _ProductID = value;
                OnPropertyChanged("ProductID");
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

        /// <summary>
        /// Held as text with no format check; any string, including one that is not a number, is
        /// accepted.
        /// </summary>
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
        
        public string PictureName
        {
            get { return _PictureName; }
            set
            {
                if (_PictureName == value)
                    return;
                _PictureName = value;
                OnPropertyChanged("PictureName");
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

        /// <summary>
        /// Also text; nothing here keeps it numeric or positive.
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
        /// Field initializers run before the constructor, so a new product starts with empty text
        /// rather than null, a price of "0.00" and a quantity of "1", and raises no notification
        /// for these defaults.
        /// </summary>
        private string _ProductID = "";
        private string _ProductName = "";
        private string _ProductDescription = "";
        private string _Price = "0.00";
        private string _PictureName = "";
        private string _PictureURL = "";
        private string _Quantity = "1";
        #endregion
        #region RegionConstructor::Constructor
        public Product(){}
        #endregion
    }//end class
}//end namespace
