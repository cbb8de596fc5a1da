/*
 * Bindable schedule record with six string properties; setters raise PropertyChanged through
 * ScheduleBase only on change. The five-argument constructor fills every property except
 * AutoNumberRota. That one stays null until a caller assigns it directly.
 */
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    class Schedule : ScheduleBase
    {
        private string _AutoNumberSchedule;
        private string _ScheduleName;
        private string _ScheduleDescription;
        /// <summary>
        /// The only link to a rota, held as the rota's number text; neither constructor sets it.
        /// </summary>
        private string _AutoNumberRota;
        private string _ClientID;
        /// <summary>
        /// Free text with no check against day names or numbers.
        /// </summary>
        private string _WeekDay;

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

        public string ScheduleName
        {
            get { return _ScheduleName; }
            set
            {
                if (_ScheduleName != value)
                {
                    _ScheduleName = value;
                    OnPropertyChanged("ScheduleName");
                }
            }
        }

        public string ScheduleDescription
        {
            get { return _ScheduleDescription; }
            set
            {
                if (_ScheduleDescription != value)
                {
                    _ScheduleDescription = value;
                    OnPropertyChanged("ScheduleDescription");
                }
            }
        }

        public string AutoNumberRota
        {
            get { return _AutoNumberRota; }
            set
            {
                if (_AutoNumberRota != value)
                {
                    _AutoNumberRota = value;
                    OnPropertyChanged("AutoNumberRota");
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

        public string WeekDay
        {
            get { return _WeekDay; }
            set
            {
                if (_WeekDay != value)
                {
                    _WeekDay = value;
                    OnPropertyChanged("WeekDay");
                }
            }
        }

        public Schedule()
        {
        }

        /// <summary>
        /// Argument order is number, name, description, client, weekday. Since all are strings, a
        /// misordered call compiles and stores values in the wrong properties.
        /// </summary>
        public Schedule(string sAutoNumberSchedule, string sScheduleName, string sScheduleDescription, string sClientID, string sWeekDay)
        {
            // Assigns through the setters, so change events are attempted, but no listener can be
            // attached while the constructor runs.
            AutoNumberSchedule = sAutoNumberSchedule;
            ScheduleName = sScheduleName;
            ScheduleDescription = sScheduleDescription;
            ClientID = sClientID;
            WeekDay = sWeekDay;
        }
    }
}
