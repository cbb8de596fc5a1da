using System.Runtime.CompilerServices;
using Zodiac;
using Zodiac.Code;
using Zodiac.Lib.Helpers;
using Zodiac.Lib.Interfaces;
using WinGeneral = System.Windows;

namespace Zodiac.ViewModels
{
    /// <summary>
    /// All three visibility properties raise a change notification only when the value actually
    /// changes.
    /// </summary>
    public class vmPageHomeViewModel : BasePageHome
    {
        #region Properties

        private WinGeneral.Visibility _LiveActivitiesVisibility = WinGeneral.Visibility.Collapsed;
        public WinGeneral.Visibility LiveActivitiesVisibility
        {
            get { return _LiveActivitiesVisibility; }
            set
            {
                if (_LiveActivitiesVisibility == value)
                {
                    return;
                }

                _LiveActivitiesVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has no initializer, so it starts as Visibility's default value, Visible, while
        /// StopSignalR and LiveActivitiesVisibility start Collapsed.
        /// </summary>
        private WinGeneral.Visibility _StartSignalR;
        public WinGeneral.Visibility StartSignalR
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

        private WinGeneral.Visibility _StopSignalR = WinGeneral.Visibility.Collapsed;
        public WinGeneral.Visibility StopSignalR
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
