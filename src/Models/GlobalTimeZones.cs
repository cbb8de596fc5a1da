/*
 * Time zone entry keeping an offset and a display name as strings, with each change reported
 * through OnPropertyChanged from GlobalTimeZonesBase.
 */
using System.ComponentModel;

namespace Zodiac.Models
{
    class GlobalTimeZones : GlobalTimeZonesBase
    {
        #region RegionFields::
        private string _OffSet;
        private string _DisplayName;
        #endregion

        #region RegionConstructor::
        public GlobalTimeZones(){}
        /// <summary>
        /// Writes the fields directly, so building an instance raises no change notification.
        /// </summary>
        public GlobalTimeZones(string sOffSet , string sDisplayName)
        {
            _OffSet = sOffSet;
            _DisplayName = sDisplayName;
        }
        #endregion

        #region RegionPublicProperties::PUBLIC PROPERTIES
        public string OffSet
        {
            get { return _OffSet; }
            set
            {
                // Skipping equal values means assigning the same offset again, including null over
                // null, raises no notification.
                if (_OffSet == value)
                    return;
                _OffSet = value;
                OnPropertyChanged("OffSet");
            }
        }//end prop

        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                if (_DisplayName == value)
                    return;
                _DisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }//end prop
        #endregion
    }//end class
}//end namespace
