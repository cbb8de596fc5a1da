/*
 * Plain holder pairing an authentication type value with its description; its properties raise no
 * change notification.
 */
namespace Zodiac.Models
{
    class AuthenticationType
    {
        #region RegionAutomaticProperties::
        public string AuthenticationTypeValue { get; set; }
        public string AuthenticationTypeDescription { get; set; }
        #endregion
        
        public AuthenticationType(){}
        /// <summary>
        /// Copies both arguments as given; null or empty values are stored unchanged, with no
        /// checking.
        /// </summary>
        public AuthenticationType(string sAuthencationType,string sAuthencationTypeDescription)
        {
            this.AuthenticationTypeValue = sAuthencationType;
            this.AuthenticationTypeDescription = sAuthencationTypeDescription;
        }
    }//end class
}//end namespace
