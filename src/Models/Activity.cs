/*
 * Holds one flat record of eleven string values: several auto-number identifiers, each with a
 * matching name, plus user, authentication type and two date-time texts. It has no change
 * notification. Each setter skips the store when the new string equals the old one, and otherwise
 * stores it without raising anything. A data binding therefore gets no signal when a value is
 * assigned later from code. Every field starts as null, and nothing here parses, trims or
 * validates a value, so format rules must be kept by whoever fills the object.
 */
using System.Collections.Generic;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    // MUST retain this class not for use in List Boxes
    class Activity
    {
        /// <summary>
        /// No initializers, so a property that is never assigned reads as null rather than an empty
        /// string. Code that concatenates or compares these values should expect null.
        /// </summary>
        private string _AutoNumberStaffPatrol;
        private string _Username;
        private string _AuthenticationType;
        private string _AutoNumberSite;
        private string _SiteName;
        private string _AutoNumberBlock;
        private string _BlockName;
        private string _AutoNumberPoint;
        private string _PointName;
        private string _DateTimeInserted;
        private string _DateTimePhone;

        /// <summary>
        /// Every property below follows the same pattern: the getter returns the backing field
        /// unchanged, and the setter compares with == before storing.
        /// </summary>
        public string AutoNumberStaffPatrol
        {
            get
            {
                return this._AutoNumberStaffPatrol;
            }
            set
            {
                // String == compares contents ordinally, so an equal string (or null over null)
                // leaves the field untouched. Because no event follows, this check only skips a
                // redundant store.
                if (this._AutoNumberStaffPatrol == value)
                {
                    return;
                }
                this._AutoNumberStaffPatrol = value;
            }
        }
        
        public string Username
        {
            get
            {
                return this._Username;
            }
            set
            {
                if (this._Username == value)
                {
                    return;
                }
                this._Username = value;
            }
        }

        public string AuthenticationType
        {
            get
            {
                return this._AuthenticationType;
            }
            set
            {
                if (this._AuthenticationType == value)
                {
                    return;
                }
                this._AuthenticationType = value;
            }
        }

        public string AutoNumberSite
        {
            get
            {
                return this._AutoNumberSite;
            }
            set
            {
                if (this._AutoNumberSite == value)
                {
                    return;
                }
                this._AutoNumberSite = value;
            }
        }
        
        public string SiteName
        {
            get
            {
                return this._SiteName;
            }
            set
            {
                if (this._SiteName == value)
                {
                    return;
                }
                this._SiteName = value;
            }
        }

        public string AutoNumberBlock
        {
            get
            {
                return this._AutoNumberBlock;
            }
            set
            {
                if (this._AutoNumberBlock == value)
                {
                    return;
                }
                this._AutoNumberBlock = value;
            }
        }

        public string BlockName
        {
            get
            {
                return this._BlockName;
            }
            set
            {
                if (this._BlockName == value)
                {
                    return;
                }
                this._BlockName = value;
            }
        }

        public string AutoNumberPoint
        {
            get
            {
                return this._AutoNumberPoint;
            }
            set
            {
                if (this._AutoNumberPoint == value)
                {
                    return;
                }
                this._AutoNumberPoint = value;
            }
        }
        
        public string PointName
        {
            get
            {
                return this._PointName;
            }
            set
            {
                if (this._PointName == value)
                {
                    return;
                }
                this._PointName = value;
            }
        }
        /// <summary>
        /// Kept as text rather than DateTime, so no time-zone or culture conversion happens here.
        /// The string comes back exactly as it was set.
        /// </summary>
        public string DateTimeInserted
        {
            get
            {
                return this._DateTimeInserted;
            }
            set
            {
                if (this._DateTimeInserted == value)
                {
                    return;
                }
                this._DateTimeInserted = value;
            }
        }

        /// <summary>
        /// Stored apart from DateTimeInserted and never compared with it here, so no ordering
        /// between the two is enforced.
        /// </summary>
        public string DateTimePhone
        {
            get
            {
                return this._DateTimePhone;
            }
            set
            {
                if (this._DateTimePhone == value)
                {
                    return;
                }
                this._DateTimePhone = value;
            }
        }      
    }
}
