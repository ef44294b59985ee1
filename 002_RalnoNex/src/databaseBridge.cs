/*
 * Defines values shared by other code: a byte-sized result code for writing a record, a two-member
 * numeric kind, and a static class of string constants. The constants name activation state
 * entries and per-screen device operations, each ending in READ or WRITE. Nothing here holds state
 * or runs logic, so any behaviour comes from the code that uses these values.
 */
using Android.Content;
using Android.OS;
using Android.Database.Sqlite;

namespace RalnoNex
{
    /// <summary>
    /// Because the underlying type is byte, values run from 0 to 255. Members without a value are
    /// numbered in order: Success 0, DBConnectionError 1, InvalidRecord 2, DBException 3,
    /// AlreadyActivated 4. Inserting a member among these shifts the numbers of the members after
    /// it, which changes any byte already stored or passed around.
    /// </summary>
    public enum WriteRecordResult : byte
    {
        /// <summary>
        /// Being 0, Success is also default(WriteRecordResult), so an unassigned field of this type
        /// reads as Success rather than as an error.
        /// </summary>
        Success,
        DBConnectionError,
        InvalidRecord,
        DBException,
        AlreadyActivated,
        /// <summary>
        /// Pinned to 255, this stays fixed however many members are added above it, leaving 5 to
        /// 254 free. Casting a byte that matches no member gives an unnamed value without throwing,
        /// so callers comparing results should not assume one of the named members.
        /// </summary>
        UnkwownError = 255
    }

    /// <summary>
    /// Inside namespace RalnoNex, this name hides System.ValueType, so code here that means the
    /// framework type must write System.ValueType in full.
    /// </summary>
    public enum ValueType
    {
        FLOAT,
        INT
    }

    /// <summary>
    /// Being const, each string is copied into every assembly that uses it at compile time, so
    /// changing a value takes effect elsewhere only after those assemblies are rebuilt. Code
    /// matching on these strings depends on their exact text, including spaces and hyphens.
    /// </summary>
    public static class SourceKeys
    {
        #region ACTIVATION
        /// <summary>
        /// Every value in this group starts with the same "SHARP ACTIVATION - " prefix followed by
        /// the item it names.
        /// </summary>
        public const string IS_ACTIVATED = "SHARP ACTIVATION - ACTIVATION STATE";
        public const string IS_TRIAL_ACTIVATED = "SHARP ACTIVATION - TRIAL ACTIVATION STATE";
        public const string IS_TRIAL_EXPIRED = "SHARP ACTIVATION - TRIAL EXPIRATION STATE";
        public const string IS_USER_TRIAL_REGISTERED = "SHARP ACTIVATION - TRIAL REGISTERED";
        public const string TRIAL_USER_NAME = "SHARP ACTIVATION - USER NAME";
        public const string TRIAL_USER_EMAIL = "SHARP ACTIVATION - USER EMAIL";
        public const string TRIAL_USER_COMPANY = "SHARP ACTIVATION - USER COMPANY";
        public const string TRIAL_USER_PHONE_NUMBER = "SHARP ACTIVATION - USER PHONE NUMBER";
        public const string TRIAL_USER_COUNTRY = "SHARP ACTIVATION - USER COUNTRY";
        public const string TRIAL_USER_COUNTRY_INDEX = "SHARP ACTIVATION - USER COUNTRY INDEX";
        public const string TRIAL_USER_CODE = "SHARP ACTIVATION - USER CODE";
        public const string TRIAL_REMAINING_TIME = "SHARP ACTIVATION - TRIAL REMAINING TIME";
        #endregion

        #region VARIABLE CLASS
        /// <summary>
        /// Values follow the shape "screen - item - direction", with READ or WRITE as the last
        /// part.
        /// </summary>
        public const string CONFIG_VAR_CLASS_READ = "CONFIG - VARIABLE CLASS - READ";
        public const string INFO_MESSAGE_READ = "INFO - MESSAGE - READ";
        public const string INFO_MESSAGE_WRITE = "INFO - MESSAGE - WRITE";
        public const string INFO_TAG_READ = "INFO - OTHER INFO - READ";
        public const string INFO_TAG_WRITE = "INFO - OTHER INFO - WRITE";
        public const string INFO_LONG_TAG_READ = "INFO - LONG TAG - READ";
        public const string INFO_LONG_TAG_WRITE = "INFO - LONG TAG - WRITE";
        public const string INFO_SHORT_ADDRESS_READ = "INFO - SHORT ADDRESS - READ";
        public const string INFO_SHORT_ADDRESS_WRITE = "INFO - SHORT ADDRESS - WRITE";
        public const string INFO_ASSEMBLY_NUM_READ = "INFO - ASSEMBLY NUMBER - READ";
        public const string INFO_ASSEMBLY_NUM_WRITE = "INFO - ASSEMBLY NUMBER - WRITE";

        /// <summary>
        /// Screen names joined by "&amp;" mark one operation that is listed under two screens, such
        /// as transducer info used by both info and range adjustment.
        /// </summary>
        public const string TRANSDUCER_INFO_READ = "INFO & ADJUST RANGE - TRANSDUCER INFO - READ";
        public const string MONITORING_PV_READ = "MONITORING - PV - READ";
        public const string CURRENT_READ = "MONITORING & ADJUST CURRENT - CURRENT - READ";
        public const string MONITORING_PV_UNIT_WRITE = "MONITORING - PV UNIT - WRITE";

        public const string MONITORING_DYN_READ = "DYNAMIC MONITORING - DYNAMIC VARS & CURRENT - READ";
        public const string MONITORING_DYN_DEVICE_READ = "DYNAMIC MONITORING - DEVICE VAR - READ";

        public const string DEVICE_INFO_READ = "ADJUST RANGE & OPTIONS - DEVICE INFO - READ";

        public const string ADJRANGE_RANGE_WRITE = "ADJUST RANGE - DEVICE - INFO - WRITE";
        public const string PV_UNIT_READ = "ADJUST RANGE & OPTIONS - PV UNIT - READ";
        public const string PV_UNIT_WRITE = "ADJUST RANGE & OPTIONS - PV UNIT - WRITE";
        public const string ADJRANGE_DAMPING_READ = "ADJUST RANGE - DAMPING - READ";
        public const string ADJRANGE_DAMPING_WRITE = "ADJUST RANGE - DAMPING - WRITE";
        public const string ADJRANGE_ZERO_WRITE = "ADJUST RANGE - ZERO - WRITE";
        public const string ADJRANGE_SPAN_WRITE = "ADJUST RANGE - SPAN - WRITE";
        public const string ADJRANGE_PV_ZERO_WRITE = "ADJUST RANGE - SET PV ZERO - WRITE";
        /// <summary>
        /// These four names carry no direction suffix, but each value still ends in WRITE.
        /// </summary>
        public const string ADJCURR_CURRENT_FIX = "ADJUST CURRENT - CURRENT FIX - WRITE";
        public const string ADJCURR_CURRENT_EXIT = "ADJUST CURRENT - CURRENT EXIT - WRITE";
        public const string ADJCURR_CURRENT_MAX_TRIM = "ADJUST CURRENT - CURRENT TRIM MAX - WRITE";
        public const string ADJCURR_CURRENT_MIN_TRIM = "ADJUST CURRENT - CURRENT TRIM MIN - WRITE";

        public const string OPTIONS_TRANSFER_FUNCTION_WRITE = "OPTIONS - TRANSFER FUNCTION - WRITE";
        public const string OPTIONS_ALARM_SETTING_READ = "OPTIONS - ALARM SETTING - READ";
        public const string OPTIONS_ALARM_SETTING_WRITE = "OPTIONS - ALARM SETTING - WRITE";
        public const string OPTIONS_DISPLAY_MODE_READ = "OPTIONS - DISPLAY MODE - READ";
        public const string OPTIONS_DISPLAY_MODE_WRITE = "OPTIONS - DISPLAY MODE - WRITE";
        public const string OPTIONS_PROTECT_MODE_WRITE = "OPTIONS - PROTECT MODE - WRITE";
        public const string OPTIONS_NUM_PREAMBLES_WRITE = "OPTIONS - NUMBER OF RESPONSE PREAMBLES - WRITE";
        /// <summary>
        /// OPTIONS_DIAGNOSTIC is the one name in this block without a suffix whose value ends in
        /// READ rather than WRITE.
        /// </summary>
        public const string OPTIONS_RESET_DEVICE = "OPTIONS - RESET DEVICE - WRITE";
        public const string OPTIONS_DIAGNOSTIC = "OPTIONS - DIAGNOSTIC - READ";
        public const string OPTIONS_RESET_CONFIG_CHANGED = "OPTIONS - RESET CONFIG CHANGED FLAG - WRITE";

        public const string ADJPRESS_POINTS_READ = "ADJUST PRESSURE - TRIM POINTS - READ";
        public const string ADJPRESS_MIN_TRIM = "ADJUST PRESSURE - TRIM PRESSURE MIN - WRITE";
        public const string ADJPRESS_MAX_TRIM = "ADJUST PRESSURE - TRIM PRESSURE MAX - WRITE";

        public const string SETUPMST_SENSOR_INFO_READ = "SETUP MST SENSOR - SENSOR INFO - READ";
        public const string SETUPMST_SENSOR_INFO_WRITE = "SETUP MST SENSOR - SENSOR INFO - WRITE";

        public const string LINEARIZATIONSPT_OPTIONS_READ = "LINEARIZATION SPT - OPTIONS - READ";
        public const string LINEARIZATIONSPT_OPTIONS_WRITE = "LINEARIZATION SPT - OPTIONS - WRITE";
        public const string LINEARIZATIONSPT_POINTS_READ = "LINEARIZATION SPT - POINTS - READ";
        public const string LINEARIZATIONSPT_POINTS_WRITE = "LINEARIZATION SPT - POINTS - WRITE";

        public const string TABLESPT_OPTIONS_READ = "TABLE SPT - OPTIONS - READ";
        public const string TABLESPT_OPTIONS_WRITE = "TABLE SPT - OPTIONS - WRITE";
        public const string TABLESPT_POINTS_READ = "TABLE SPT - POINTS - READ";
        public const string TABLESPT_POINTS_WRITE = "TABLE SPT - POINTS - WRITE";

        /// <summary>
        /// The totalization group has separate READ and WRITE entries for its configuration, while
        /// mode and reset appear only as WRITE.
        /// </summary>
        public const string TOTALIZATIONSPT_READ_TOTALIZATION = "TOTALIZATION SPT - TOTALIZATION - READ";
        public const string TOTALIZATIONSPT_MODE_WRITE = "TOTALIZATION SPT - MODE - WRITE";
        public const string TOTALIZATIONSPT_RESET_WRITE = "TOTALIZATION SPT - RESET - WRITE";
        public const string TOTALIZATIONSPT_CONFIG_READ = "TOTALIZATION SPT - CONFIGURATIONS - READ";
        public const string TOTALIZATIONSPT_CONFIG_WRITE = "TOTALIZATION SPT - CONFIGURATIONS - WRITE";

        public const string USER_UNITS_OPTIONS_READ = "USER UNITS - OPTIONS - READ";
        public const string USER_UNITS_OPTIONS_WRITE = "USER UNITS - OPTIONS - WRITE";

        public const string DISPLAYSPT_OPTIONS_READ = "DISPLAY SPT - OPTIONS - READ";
        public const string DISPLAYSPT_OPTIONS_WRITE = "DISPLAY SPT - OPTIONS - WRITE";
        #endregion
    }
}
