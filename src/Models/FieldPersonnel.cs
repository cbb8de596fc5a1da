/*
 * Holds a staff member's username and display name in private fields behind pass-through
 * properties; it has no base class and its setters raise no change notification.
 */
namespace Zodiac.Models
{
    class FieldPersonnel
    {
        #region RegionFields::
        private string _StaffUsername;
        private string _StaffDisplayName;
        #endregion

        #region RegionConstructor::
        public FieldPersonnel(){}
        /// <summary>
        /// Sets the backing fields directly; the parameterless constructor leaves both null.
        /// </summary>
        public FieldPersonnel(string sStaffUsername,string sStaffDisplayName)
        {
            _StaffUsername = sStaffUsername;
            _StaffDisplayName = sStaffDisplayName;
        }
        #endregion

        #region RegionPublicProperties::
        public string StaffUsername
        {
            get {return _StaffUsername ; }
            set
            {
                _StaffUsername  = value;
            }
        }//end prop

        public string StaffDisplayName
        {
            get {return _StaffDisplayName ; }
            set
            {
                _StaffDisplayName  = value;
            }
        }//end prop
        #endregion
    }//end class
}//end namespace
