/*
 * Point's setters store a value and raise PropertyChanged through PointBase.OnPropertyChanged only
 * when the value really changes; handler exceptions are logged there rather than passed back to
 * the setter.
 */
namespace Zodiac.Models
{
    /// <summary>
    /// Point (NFC tag) of a block, with change notification. Fields start at their defaults until set.
    /// </summary>
    class Point : PointBase
    {
        private int _AutoNumberPoint;
        /// <summary>
        /// AutoNumberBlock is an int here, the same type as Block.AutoNumberBlock, so the two can
        /// be compared directly.
        /// </summary>
        private int _AutoNumberBlock;
        private string _PointName;
        private string _PointDescription;
        private string _PointImage;

        public int AutoNumberPoint
        {
            get { return _AutoNumberPoint; }
            set
            {
                // A setter that assigns the same number, for example 12 over 12, returns without
                // raising the event.
                if (_AutoNumberPoint != value)
                {
                    _AutoNumberPoint = value;
                    OnPropertyChanged("AutoNumberPoint");
                }
            }
        }

        public int AutoNumberBlock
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

        public string PointName
        {
            get { return _PointName; }
            set
            {
                // String comparison here is by content and case-sensitive, so changing "Gate" to
                // "gate" notifies, while assigning an equal string does not.
                if (_PointName != value)
                {
                    _PointName = value;
                    OnPropertyChanged("PointName");
                }
            }
        }

        public string PointDescription
        {
            get { return _PointDescription; }
            set
            {
                if (_PointDescription != value)
                {
                    _PointDescription = value;
                    OnPropertyChanged("PointDescription");
                }
            }
        }

        public string PointImage
        {
            get { return _PointImage; }
            set
            {
                if (_PointImage != value)
                {
                    _PointImage = value;
                    OnPropertyChanged("PointImage");
                }
            }
        }
    }
}
