/*
 * Block's setters store a new value only when it differs from the current one, and then raise
 * PropertyChanged through BlockBase.OnPropertyChanged, which logs any handler exception instead of
 * passing it on. Each setter passes its own property name as a literal, so bindings get the right
 * name.
 */
namespace Zodiac.Models
{
    /// <summary>
    /// Block of a site, with change notification. Fields start at their defaults until set.
    /// </summary>
    class Block : BlockBase
    {
        private int _AutoNumberSite;
        private int _AutoNumberBlock;
        private string _BlockName;
        private string _BlockDescription;
        private string _BlockImage;
        private bool _Edit;

        public int AutoNumberSite
        {
            get { return _AutoNumberSite; }
            set
            {
                // Setting 5 when the field already holds 5 skips both the store and the event, so
                // bindings are not refreshed for nothing.
                if (_AutoNumberSite != value)
                {
                    _AutoNumberSite = value;
                    // The literal must match the property name exactly; a renamed property with an
                    // old literal would leave its bindings stale.
                    OnPropertyChanged("AutoNumberSite");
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

        public string BlockName
        {
            get { return _BlockName; }
            set
            {
                // For strings the != test compares text, so assigning an equal string, even a
                // different instance, raises no notification, and assigning the same value twice
                // notifies once.
                if (_BlockName != value)
                {
                    _BlockName = value;
                    OnPropertyChanged("BlockName");
                }
            }
        }

        public string BlockDescription
        {
            get { return _BlockDescription; }
            set
            {
                if (_BlockDescription != value)
                {
                    _BlockDescription = value;
                    OnPropertyChanged("BlockDescription");
                }
            }
        }

        public string BlockImage
        {
            get { return _BlockImage; }
            set
            {
                if (_BlockImage != value)
                {
                    _BlockImage = value;
                    OnPropertyChanged("BlockImage");
                }
            }
        }

        public bool Edit
        {
            get { return _Edit; }
            set
            {
                if (_Edit != value)
                {
                    _Edit = value;
                    OnPropertyChanged("Edit");
                }
            }
        }
    }
}
