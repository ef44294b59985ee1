/*
 * Lets the user pick the app language, then routes to the next screen. Each of the two buttons
 * stores a language and country pair in LocaleSetter and applies it to this activity.
 * StartNextActivity then opens SetupConnection or AuthenticateSharp, depending on the activation
 * state.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace RalnoNex {

	[Activity(
		 Label               = "SetupLanguage",
		 Theme               = "@style/GeneralActionBar",
		 ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale
						  | Android.Content.PM.ConfigChanges.ScreenSize
						  | Android.Content.PM.ConfigChanges.Keyboard
						  | Android.Content.PM.ConfigChanges.KeyboardHidden)]

	public class SetupLanguage : LocaleAdaptativeActivity {

		public const string TAG = " --- SETUPLANGUAGE ---";
		
		ImageButton mBtnSelectPortugueseBR;
		ImageButton mBtnSelectEnglishUS;
		
        #region Activity methods
        protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);

			ActionBar.SetCustomView(Resource.Layout.ActionBarCentered);
			ActionBar.SetDisplayShowCustomEnabled(true);
			
			SetContentView(Resource.Layout.SetupLanguage);
			
			SetupButtons();
		}

		void SetupButtons() {
			mBtnSelectPortugueseBR = FindViewById<ImageButton>(Resource.Id.btnSelectPortugueseBR);
			mBtnSelectEnglishUS    = FindViewById<ImageButton>(Resource.Id.btnSelectEnglishUS);

			mBtnSelectPortugueseBR.Click += (sender, e) => SetLanguage("pt", "BR");
			// Both use two-letter country codes, which LocaleSetter receives exactly as written.
			mBtnSelectEnglishUS.Click    += (sender, e) => SetLanguage("en", "US");
		}
        #endregion

        /// <summary>
        /// The pair is assigned before the locale is applied to this context and before the next
        /// activity starts.
        /// </summary>
        void SetLanguage(string lang, string country) {
			LocaleSetter.Language = lang;
			LocaleSetter.Country = country;
        	LocaleSetter.SetContextLocaleToSavedLocale(this);
        	StartNextActivity();
        }

        void StartNextActivity() {

			#region Second activity - depends on user
			Intent ActivityChoice;

			// Assigned with an as cast, so it is null if the Application is not a
			// SharpApplication.
			var app = Application as SharpApplication;

			// Set activity to launch based on sharp activation state
			if (app.IsSharpActivated ||
				app.IsSharpTrialActivated && !app.QueryIsSharpTrialExpired) {
				ActivityChoice = new Intent (this, typeof (SetupConnection));
			} else {
        		ActivityChoice = new Intent(this, typeof (AuthenticateSharp)); 
			}

			// Launch next activity and finish
			StartActivity(ActivityChoice);
			// Finishing removes the language screen from the back stack.
			Finish();
			OverridePendingTransition(
				Resource.Animation.animWaitEnterRight,
				Resource.Animation.animExitTopLeft);
			#endregion
		}
    }

}
