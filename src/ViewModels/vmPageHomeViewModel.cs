/*
 * View model state for the home page: three visibility flags a view can bind to, each raising a
 * change notice through the base class only when its value actually changes.
 */
using System.Runtime.CompilerServices;
using Zodiac;
using Zodiac.Code;
using Zodiac.Lib.Helpers;
using Zodiac.Lib.Interfaces;
using System.Windows;

namespace Zodiac.ViewModels
{
    public class vmPageHomeViewModel : BasePageHome
    {
        #region Properties

        private Visibility _LiveActivitiesVisibility = Visibility.Collapsed;
        public Visibility LiveActivitiesVisibility
        {
            get { return _LiveActivitiesVisibility; }
            set
            {
                // The guard skips redundant notices, so setting the current value again does not
                // refresh bindings.
                if (_LiveActivitiesVisibility == value)
                {
                    return;
                }

                _LiveActivitiesVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has no initializer, so it starts as default(Visibility), which is Visible, while
        /// StopSignalR starts Collapsed; at first StartSignalR is shown and StopSignalR hidden.
        /// </summary>
        private Visibility _StartSignalR;
        public Visibility StartSignalR
        {
            get { return _StartSignalR; }
            set
            {
                if (_StartSignalR == value)
                {
                    return;
                }

                _StartSignalR = value;
                OnPropertyChanged();
            }
        }

        private Visibility _StopSignalR = Visibility.Collapsed;
        public Visibility StopSignalR
        {
            get { return _StopSignalR; }
            set
            {
                if (_StopSignalR == value)
                {
                    return;
                }

                _StopSignalR = value;
                OnPropertyChanged();
            }
        }

        #endregion
    }
}
