/*
 * Site's setters raise PropertyChanged through SiteBase.OnPropertyChanged only when the stored
 * value actually changes, so bindings on a list of sites refresh only the fields that moved;
 * handler exceptions are logged there, not thrown back.
 */
namespace Zodiac.Models
{
    /// <summary>
    /// Site with change notification. Fields start at their defaults until set.
    /// </summary>
    class Site : SiteBase
    {
        private int _AutoNumberSite;
        /// <summary>
        /// ClientID is a string while AutoNumberSite is an int; Staff also keeps ClientID as a
        /// string.
        /// </summary>
        private string _ClientID;
        private string _SiteName;
        private string _SiteDescription;
        private string _SiteImage;
        private bool _Edit;

        public int AutoNumberSite
        {
            get { return _AutoNumberSite; }
            set
            {
                // The comparison before the store means assigning the same number, say 3 and then
                // 3 again, raises one event, not two.
                if (_AutoNumberSite != value)
                {
                    _AutoNumberSite = value;
                    OnPropertyChanged("AutoNumberSite");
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

        public string SiteName
        {
            get { return _SiteName; }
            set
            {
                // String != compares content ordinally, so two equal names from different sources
                // do not notify, but "North" over "north" does.
                if (_SiteName != value)
                {
                    _SiteName = value;
                    OnPropertyChanged("SiteName");
                }
            }
        }

        public string SiteDescription
        {
            get { return _SiteDescription; }
            set
            {
                if (_SiteDescription != value)
                {
                    _SiteDescription = value;
                    OnPropertyChanged("SiteDescription");
                }
            }
        }

        public string SiteImage
        {
            get { return _SiteImage; }
            set
            {
                if (_SiteImage != value)
                {
                    _SiteImage = value;
                    OnPropertyChanged("SiteImage");
                }
            }
        }

        public bool Edit
        {
            get { return _Edit; }
            set
            {
                // Edit raises an event on each flip between false and true, and nothing when set
                // to its current value.
                if (_Edit != value)
                {
                    _Edit = value;
                    OnPropertyChanged("Edit");
                }
            }
        }
    }
}
