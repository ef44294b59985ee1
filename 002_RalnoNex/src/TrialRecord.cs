/*
 * Plain data holder for one trial registration: RegisterSharpTrial fills it, TrialRecordDBWriter
 * posts its fields and EmailConfirmationService reads the name, email and code.
 */
namespace RalnoNex
{
    public class TrialRecord
    {
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string UserCompany { get; set; }
        public string UserPhoneNumber { get; set; }
        public string UserCountry { get; set; }
        /// <summary>
        /// Spinner position of the chosen country, kept so the form can reselect the same entry
        /// later.
        /// </summary>
        public int UserCountryIndex { get; set; }
        public string UserTrialCode { get; set; }
        public string UserMacAddress { get; set; }
        public string UserDeviceInfo { get; set; }
        public string UserAndroidVersion { get; set; }
    }
}
