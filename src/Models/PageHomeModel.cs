/*
 * Page model carrying one visibility setting for the live activities area, with changes reported
 * through OnPropertyChanged inherited from BasePageHomeModel.
 */
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    public class PageHomeModel : BasePageHomeModel
    {
        #region RegionFieldsPublicProperties::FIELDS WITH PUBLIC PROPERTIES
        public System.Windows.Visibility LiveActivitiesVisibility
        {
            get { return _LiveActivitiesVisibility; }
            set
            {
                if (_LiveActivitiesVisibility == value)
                    return;
                _LiveActivitiesVisibility = value;
                OnPropertyChanged("LiveActivitiesVisibility");
            }
        }
        /// <summary>
        /// Starts as Collapsed, so the area stays hidden until something sets it to Visible or
        /// Hidden.
        /// </summary>
        private System.Windows.Visibility _LiveActivitiesVisibility = System.Windows.Visibility.Collapsed;
        #endregion

        #region RegionConstructor::CONSTRUCTOR
        public PageHomeModel(){}
        #endregion
    }
}
