/*
 * Holds app-wide state for the Android application: a communication manager created at startup,
 * plus activation, trial and registration values kept in the default shared preferences. Trial
 * time counts down from a stored remaining budget, four hours by default, by charging the time
 * since boot that passes between reads. Reading TrialRemainingTimeInMs saves the reduced value,
 * and reading IsSharpTrialExpired recomputes and stores the expiry flag. OnCreate must run before
 * any preference-backed property is used, because the preferences and editor are assigned there.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using System;
using Java.Text;
using SharpAndroidLogic;

namespace RalnoNex
{
    [Application]
    public class SharpApplication : Application 
    {
        private const long TRIAL_TIME_HOURS = 4;
        private const long MS_IN_HOURS = 60 * 60 * 1000;
        /// <summary>
        /// 4 hours times 3,600,000 ms per hour gives a default budget of 14,400,000 ms.
        /// </summary>
        private const long DEFAULT_TRIAL_TIME_MS = TRIAL_TIME_HOURS * MS_IN_HOURS;
        private ISharedPreferences preferences;
        /// <summary>
        /// A single editor is reused by every setter, and each setter calls Apply right after its
        /// put.
        /// </summary>
        private ISharedPreferencesEditor preferencesEditor;

        public SharpAndroidLogic.CommunicationManager mCommunicationManager;
        /// <summary>
        /// Zero means no clock reading has been taken yet in this process, since the field starts
        /// at zero with each new instance.
        /// </summary>
        private long lastTimeSinceBoot;

        public long LastTimeSinceBootInMs
        {
            get
            {
                // With no earlier reading, the current clock is returned, so the first charge in a
                // process is about zero and time before it is never counted.
                if (lastTimeSinceBoot == 0)
                {
                    return SystemClock.ElapsedRealtime();
                }
                else
                {
                    return lastTimeSinceBoot;
                }
            }

            private set
            {
                this.lastTimeSinceBoot = value;
            }
        }

        public SharpApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Every preference-backed property dereferences these two fields, so using one before
            // this point throws a NullReferenceException.
            this.preferences = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(ApplicationContext);
            this.preferencesEditor = this.preferences.Edit();
            this.mCommunicationManager = new CommunicationManager();

        }
        #pragma warning disable 618
        [Obsolete]
        public char DecimalSeparator
        {
            get
            {
                // Gives the locale's decimal separator when its number format is a DecimalFormat,
                // for example ',' for a locale that writes 3,5, and falls back to '.' otherwise.
                return NumberFormat.GetInstance(Resources.Configuration.Locale) is DecimalFormat decimalFormat ? decimalFormat.DecimalFormatSymbols.DecimalSeparator : '.';
            }
        }
        #pragma warning restore 618

        /// <summary>
        /// Replaces every comma, so "3,14" becomes "3.14" and "1,234,5" becomes "1.234.5"; a null
        /// argument throws.
        /// </summary>
        public static string ConvertCommasToDots(string floatText)
        {
            return floatText.Replace(',','.');
        }

        /// <summary>
        /// Returns the milliseconds since the previous reading and moves the reading forward; for
        /// example, last 10,000 and now 25,000 returns 15,000 and stores 25,000, while a negative
        /// difference returns 0.
        /// </summary>
        private long GetAdditionalTrialTime()
        {
            var actualTimeSinceBootInMs = SystemClock.ElapsedRealtime();
            var additionalTimeInTrialMode = actualTimeSinceBootInMs - LastTimeSinceBootInMs;
            LastTimeSinceBootInMs = actualTimeSinceBootInMs;
            if(additionalTimeInTrialMode >= 0)
                return additionalTimeInTrialMode;
            else
                return 0;
        }

        public bool IsSharpActivated
        {
            get
            {
                return this.preferences.GetBoolean("SHARP ACTIVATION - ACTIVATION STATE", false);
            }
            set
            {
                this.preferencesEditor.PutBoolean("SHARP ACTIVATION - ACTIVATION STATE", value).Apply();
            }
        }
        public bool IsSharpTrialActivated
        {
            get
            {
                return this.preferences.GetBoolean("SHARP ACTIVATION - TRIAL ACTIVATION STATE", false);
            }
            set
            {
                this.preferencesEditor.PutBoolean("SHARP ACTIVATION - TRIAL ACTIVATION STATE", value).Apply();
            }
        }

        public long TrialRemainingTimeInMs
        { 
            get
            {
                // A budget that was never stored reads as the full default.
                var previousTrialRemainingTime = this.preferences.GetLong("SHARP ACTIVATION - TRIAL REMAINING TIME", DEFAULT_TRIAL_TIME_MS);

                // Once the budget is used up, 0 is returned without reading the clock or storing
                // anything.
                if(previousTrialRemainingTime <= 0)
                    return 0;

                // For example, a stored 14,400,000 with 600,000 elapsed saves and returns
                // 13,800,000; the last charge can go below zero, such as -5,000, which is saved
                // and returned once, after which reads return 0.
                var actualRemainingTrialTime = previousTrialRemainingTime - GetAdditionalTrialTime();
                TrialRemainingTimeInMs = actualRemainingTrialTime;
                return actualRemainingTrialTime;
            }

            private set
            {
                this.preferencesEditor.PutLong("SHARP ACTIVATION - TRIAL REMAINING TIME", value).Apply();
            }
        }
        public bool IsSharpTrialExpired
        {
            get
            {
                // Reading this property charges elapsed trial time and writes the flag, then reads
                // the flag back from preferences.
                IsSharpTrialExpired = TrialRemainingTimeInMs <= 0;
                return this.preferences.GetBoolean("SHARP ACTIVATION - TRIAL EXPIRATION STATE", false);
            }
            set
            {
                this.preferencesEditor.PutBoolean("SHARP ACTIVATION - TRIAL EXPIRATION STATE", value).Apply();
            }
        }
        /// <summary>
        /// Reads the stored expiry flag only, with no time charged and no recomputation.
        /// </summary>
        public bool QueryIsSharpTrialExpired
        {
            get
            {
                return this.preferences.GetBoolean("SHARP ACTIVATION - TRIAL EXPIRATION STATE", false);
            }
        }
        /// <summary>
        /// Registration values default to false or an empty string when nothing has been stored.
        /// </summary>
        public bool IsUserTrialRegistered
        {
            get
            {
                return this.preferences.GetBoolean("SHARP ACTIVATION - TRIAL REGISTERED", false);
            }
            set
            {
                this.preferencesEditor.PutBoolean("SHARP ACTIVATION - TRIAL REGISTERED", value).Apply();
            }
        }
        public string TrialRegistrationUsername
        {
            get
            {
                return this.preferences.GetString("SHARP ACTIVATION - USER NAME", "");
            }
            set
            {
                this.preferencesEditor.PutString("SHARP ACTIVATION - USER NAME", value).Apply();
            }
        }
        public string TrialRegistrationUserEmail
        {
            get
            {
                return this.preferences.GetString("SHARP ACTIVATION - USER EMAIL", "");
            }
            set
            {
                this.preferencesEditor.PutString("SHARP ACTIVATION - USER EMAIL", value).Apply();
            }
        }
        public string TrialRegistrationUserCompany
        {
            get
            {
                return this.preferences.GetString("SHARP ACTIVATION - USER COMPANY", "");
            }
            set
            {
                this.preferencesEditor.PutString("SHARP ACTIVATION - USER COMPANY", value).Apply();
            }
        }
        public string TrialRegistrationUserPhoneNumber
        {
            get
            {
                return this.preferences.GetString("SHARP ACTIVATION - USER PHONE NUMBER", "");
            }
            set
            {
                this.preferencesEditor.PutString("SHARP ACTIVATION - USER PHONE NUMBER", value).Apply();
            }
        }
        public string TrialRegistrationUserCountry
        {
            get
            {
                return this.preferences.GetString("SHARP ACTIVATION - USER COUNTRY", "");
            }
            set
            {
                this.preferencesEditor.PutString("SHARP ACTIVATION - USER COUNTRY", value).Apply();
            }
        }

        public int TrialRegistrationUserCountryIndex
        {
            get
            {
                // Defaults to 29 when no index has been stored.
                return this.preferences.GetInt("SHARP ACTIVATION - USER COUNTRY INDEX", 29);
            }
            set
            {
                this.preferencesEditor.PutInt("SHARP ACTIVATION - USER COUNTRY INDEX", value).Apply();
            }
        }

        public string TrialRegistrationUserCode
        {
            get
            {
                return this.preferences.GetString("SHARP ACTIVATION - USER CODE", "");
            }
            set
            {
                this.preferencesEditor.PutString("SHARP ACTIVATION - USER CODE", value).Apply();
            }
        }
    }
}
