/*
 * ScheduleDetail keeps every field, including the numeric keys, as a string, and each setter
 * raises PropertyChanged through ScheduleDetailBase only when the new text differs from the stored
 * text. The site, block and point each appear twice, as a key and as a name, and the class keeps
 * no link between the two: setting AutoNumberPoint leaves PointName as it was, so callers must
 * update both together.
 */
namespace Zodiac.Models
{
    /// <summary>
    /// One timed check of a schedule: which point is checked, when and how. All fields start null until set.
    /// </summary>
    class ScheduleDetail : ScheduleDetailBase
    {
        /// <summary>
        /// Site, Block and Point keep AutoNumberSite, AutoNumberBlock and AutoNumberPoint as int,
        /// but these keys are strings, so copying values between the models needs a conversion such
        /// as ToString or int.Parse.
        /// </summary>
        private string _AutoNumberScheduleDetail;
        private string _AutoNumberSchedule;
        private string _ActionTime;
        private string _AuthenticationType;
        private string _AutoNumberSite;
        private string _SiteName;
        private string _AutoNumberBlock;
        private string _BlockName;
        private string _AutoNumberPoint;
        private string _PointName;

        public string AutoNumberScheduleDetail
        {
            get { return _AutoNumberScheduleDetail; }
            set
            {
                if (_AutoNumberScheduleDetail != value)
                {
                    _AutoNumberScheduleDetail = value;
                    OnPropertyChanged("AutoNumberScheduleDetail");
                }
            }
        }

        public string AutoNumberSchedule
        {
            get { return _AutoNumberSchedule; }
            set
            {
                if (_AutoNumberSchedule != value)
                {
                    _AutoNumberSchedule = value;
                    OnPropertyChanged("AutoNumberSchedule");
                }
            }
        }

        /// <summary>
        /// If it holds zero-padded "HH:mm" text such as "08:15", ordinal string order matches time
        /// order: "09:30" sorts before "10:05".
        /// </summary>
        public string ActionTime
        {
            get { return _ActionTime; }
            set
            {
                if (_ActionTime != value)
                {
                    _ActionTime = value;
                    OnPropertyChanged("ActionTime");
                }
            }
        }

        /// <summary>
        /// AuthenticationType is compared as exact text like the rest, so a change in case alone
        /// counts as a change and raises the event.
        /// </summary>
        public string AuthenticationType
        {
            get { return _AuthenticationType; }
            set
            {
                if (_AuthenticationType != value)
                {
                    _AuthenticationType = value;
                    OnPropertyChanged("AuthenticationType");
                }
            }
        }

        public string AutoNumberSite
        {
            get { return _AutoNumberSite; }
            set
            {
                // The != test treats null and the empty string as different, so the first
                // assignment of "" to a fresh detail notifies.
                if (_AutoNumberSite != value)
                {
                    _AutoNumberSite = value;
                    OnPropertyChanged("AutoNumberSite");
                }
            }
        }

        public string SiteName
        {
            get { return _SiteName; }
            set
            {
                if (_SiteName != value)
                {
                    _SiteName = value;
                    OnPropertyChanged("SiteName");
                }
            }
        }

        public string AutoNumberBlock
        {
            get { return _AutoNumberBlock; }
            set
            {
                if (_AutoNumberBlock != value)
                {
                    _AutoNumberBlock = value;
                    OnPropertyChanged("AutoNumberBlock");
                }
            }
        }

        public string BlockName
        {
            get { return _BlockName; }
            set
            {
                if (_BlockName != value)
                {
                    _BlockName = value;
                    OnPropertyChanged("BlockName");
                }
            }
        }

        public string AutoNumberPoint
        {
            get { return _AutoNumberPoint; }
            set
            {
                if (_AutoNumberPoint != value)
                {
                    _AutoNumberPoint = value;
                    OnPropertyChanged("AutoNumberPoint");
                }
            }
        }

        public string PointName
        {
            get { return _PointName; }
            set
            {
                if (_PointName != value)
                {
                    _PointName = value;
                    OnPropertyChanged("PointName");
                }
            }
        }
    }
}
