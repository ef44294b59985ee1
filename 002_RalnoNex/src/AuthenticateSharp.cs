using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;

namespace RalnoNex
{
    /// <summary>
    /// Entry screen for choosing a trial or a product-key activation. It handles configuration
    /// changes itself, so it is not recreated on rotation.
    /// </summary>
    [Activity(Label = "AuthenticateSharp",
              Theme ="@style/GeneralActionBar",
              ConfigurationChanges = ConfigChanges.KeyboardHidden
                                   | ConfigChanges.Orientation
                                   | ConfigChanges.ScreenSize)]
    public class AuthenticateSharp : LocaleAdaptativeActivity
    {
        //------------
        // Types
        //------------
        public enum TypeOfAuthentication : byte
        {
            /// <summary>
            /// Selects which flow StartNextActivity opens.
            /// </summary>
            Trial,
            Activation
        }

        //-------------------
        // Attributes
        //-------------------
        SharpApplication application;

        public LinearLayout mLylAuthenticateSharp;
        public LinearLayout mLylTrialOptionExpired;
        public LinearLayout mLylGoToTrialRegistration;
        public Button mBtnGoToActivation;
        public Button mBtnGoToTrialRegistration;

        //---------------
        // C. LifeCycle
        //---------------
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Base configurations (mandatory step)
            base.OnCreate(savedInstanceState);

            // Set the custom view for the ActionBar
            ActionBar.SetCustomView(Resource.Layout.authenticate_sharp_actionbar);
            ActionBar.SetDisplayShowCustomEnabled(true);

            // Content view
            SetContentView(Resource.Layout.authenticate_sharp);

            // Get the application instance (We are using the properties IsSharpTrialActivated and QueryIsSharpTrialExpired)
            application = Application as SharpApplication;

            // Select items and setup states
            RegisterViews();

            // Setup Views (CONNECT them with their behaviours)
            SetupViewEvents();
        }

        //------------
        // Methods
        //------------

        // 1- Register views
        private void RegisterViews()
        {
            mLylAuthenticateSharp = FindViewById<LinearLayout>(Resource.Id.lylAuthenticateSharp);
            mLylTrialOptionExpired = FindViewById<LinearLayout>(Resource.Id.lylTrialOptionExpired);
            mLylGoToTrialRegistration = FindViewById<LinearLayout>(Resource.Id.lylGoToTrialRegistration);
            mBtnGoToTrialRegistration = FindViewById<Button>(Resource.Id.btnGoToTrialRegistration);
            mBtnGoToActivation = FindViewById<Button>(Resource.Id.btnGoToActivation);
        }

        // 2- Setup views/register their events
        private void SetupViewEvents()
        {
            // Hide keyboard program for clicking outside
            mLylAuthenticateSharp.Click += HideKeyboard;

            // Buttons
            mBtnGoToTrialRegistration.Click += (sender, e) => StartNextActivity(TypeOfAuthentication.Trial);
            // Both buttons share one dispatcher; the enum value picks the target.
            mBtnGoToActivation.Click += (sender, e) => StartNextActivity(TypeOfAuthentication.Activation);
        }

        // Event OnStart
        protected override void OnStart()
        {
            // The visibility is chosen in OnStart rather than OnCreate, so the expiry check runs
            // again whenever the screen returns to the foreground.
            base.OnStart();

            // If it's not expired we should see the authentication options, otherwise the message asking to purchase
            if (application.QueryIsSharpTrialExpired)
            {
                // Once expired, only the purchase message shows and the trial route is hidden.
                mLylGoToTrialRegistration.Visibility = ViewStates.Gone;
                mLylTrialOptionExpired.Visibility = ViewStates.Visible;
            }
            else
            {
                mLylGoToTrialRegistration.Visibility = ViewStates.Visible;
                mLylTrialOptionExpired.Visibility = ViewStates.Gone;
            }
        }

        // Calls the associated activity
        private void StartNextActivity(TypeOfAuthentication typeAuth)
        {
            // Declare it just before set its value at the switch statement
            Type toBeStarted;

            switch (typeAuth)
            {
                // A user who is already registered skips straight to key entry.
                case TypeOfAuthentication.Trial:
                    // Verify if the user is already registered
                    if (application.IsUserTrialRegistered)
                        toBeStarted =  typeof(ActivateSharpTrial);
                    else
                        toBeStarted = typeof(RegisterSharpTrial);
                    break;

                case TypeOfAuthentication.Activation:
                    toBeStarted = typeof(ActivateSharp);
                    break;

                default:
                    // An unmatched value yields null, and nothing is started.
                    toBeStarted = null;
                    break;
            }

            if (toBeStarted == null)
                return;

            // This screen is not finished, so Back from the next screen returns here.
            Intent started = new Intent(this, toBeStarted);
            StartActivity(started);

            // Animations: https://stackoverflow.com/questions/5089224/how-to-disable-activitys-enterexit-animation-for-transition
            OverridePendingTransition(Resource.Animation.animACDCDecelerate, Resource.Animation.animACDCAccelerate);
        }
    }
}
