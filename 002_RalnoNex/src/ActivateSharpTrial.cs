using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;

namespace RalnoNex
{
    /// <summary>
    /// The activity handles keyboard, orientation and screen-size changes itself, so rotating the
    /// device does not recreate it and lose the typed key or an activation request that is still
    /// running.
    /// </summary>
    [Activity(Label = "ActivateSharpTrial",
              Theme ="@style/GeneralActionBar",
              ConfigurationChanges = ConfigChanges.KeyboardHidden
                                   | ConfigChanges.Orientation
                                   | ConfigChanges.ScreenSize
        )]
    public class ActivateSharpTrial : LocaleAdaptativeActivity
    {
        //---------------
        // Constants
        //---------------
        private const string TAG = "-- SHARP TRIAL ACTIVATION --";

        //-------------------
        // Attributes
        //-------------------
        private SharpApplication application;
        /// <summary>
        /// The handler performs the network request; the ValidationUser carries the product key and
        /// the device data sent with it.
        /// </summary>
        private ActivationTrialDBHandler _activationHandler;
        private ValidationUser _user;
        public LinearLayout mLylActivateSharpTrial;
        public LinearLayout mLylTrialActivationProgress;
        public TextView mTxtTrialUserEmail;
        public NotifyingEditText mNdtActivationTrialKey;
        public Button mBtnActivateTrialKey;
        public Button mBtnRedoRegistration;
        public Toast SharpTrialActivatedToast;

        //---------------
        // C. LifeCycle
        //---------------
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Base configurations (most important)
            base.OnCreate(savedInstanceState);

            // Set the custom view for the ActionBar
            ActionBar.SetCustomView(Resource.Layout.trial_activation_actionbar);
            ActionBar.SetDisplayShowCustomEnabled(true);

            // Get the global application
            application = Application as SharpApplication;

            // Create the ActivationDBHandler object that handles trial activation database calls
            _activationHandler = new ActivationTrialDBHandler();

            // Instance ValidationUser
            _user = new ValidationUser(this);

            // Set activity content
            SetContentView(Resource.Layout.activate_sharp_trial);

            // Register Views and their initial states
            RegisterViews();

            // Setup Views (connect them with their behaviours)
            SetupViews();
        }

        //------------
        // Methods
        //------------

        // 1- Register views
        private void RegisterViews()
        {
            mLylActivateSharpTrial = FindViewById<LinearLayout>(Resource.Id.lylActivateSharpTrial);
            mLylTrialActivationProgress = FindViewById<LinearLayout>(Resource.Id.lylTrialActivationProgress);
            mTxtTrialUserEmail = FindViewById<TextView>(Resource.Id.txtTrialUserEmail);
            mNdtActivationTrialKey = FindViewById<NotifyingEditText>(Resource.Id.ntxtActivationTrialKey);
            mBtnActivateTrialKey = FindViewById<Button>(Resource.Id.btnActivateTrialKey);
            mBtnRedoRegistration = FindViewById<Button>(Resource.Id.btnRedoRegistration);

            // Get the device SDK version to use the right Toast Constructor
            SetTrialActivationToast();
        }

        private void SetTrialActivationToast()
        {
            // Below API 30 the toast uses the custom layout; from API 30 the platform restricts
            // custom toast views, so a plain text toast is built instead.
            if (Build.VERSION.SdkInt < BuildVersionCodes.R)
            {
                SharpTrialActivatedToast = new Toast(this)
                {
                    Duration = ToastLength.Long
                };
                LayoutInflater inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);
                // A null parent is passed because a toast view has no parent when it is inflated.
                SharpTrialActivatedToast.View = inflater.Inflate(Resource.Layout.custom_toast_message, null);
            }
            else
            {
                SharpTrialActivatedToast = Toast.MakeText(this,Resource.String.sharpTrialActivated,ToastLength.Long);
            }
        }

        // 2- Setup views/register their events
        private void SetupViews()
        {
            // Hide keyboard program for clicking outside
            mLylActivateSharpTrial.Click += HideKeyboard;

            // User email
            mTxtTrialUserEmail.Text = application.TrialRegistrationUserEmail;

            // Activation Progress
            mLylTrialActivationProgress.Visibility = ViewStates.Gone;

            // Activation key by NotifyingEditText
            mNdtActivationTrialKey.mEdtText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagNoSuggestions;
            // Size is in scaled pixels, so it follows the user's font-size setting.
            mNdtActivationTrialKey.mEdtText.SetTextSize(ComplexUnitType.Sp,25);

            // Buttons
            mBtnActivateTrialKey.Click += (sender, e) => AttemptActivationAndProceed();

            // Redo registration
            mBtnRedoRegistration.Click += (sender, e) => ReturnToTrialRegistration();
        }

        // 3- Activate Trial :D
        private async void AttemptActivationAndProceed()
        {
            // Setup/Prepare views for activation attempt
            SetupActivationAttempt();

            // Set the product key to use with the ActivationTrialDBHandler
            _user.ProductKey = mNdtActivationTrialKey.Text;

            // Call the async ActivationTrialDBHandler instance to make the request for activation
            ActivationResult result = await _activationHandler.Activate(_user);

            // CLeanup after results
            FinalizeActivationAttempt();

            // Message to be displayed in the activation text box
            string messageToShow;

            // Only Activated returns early. Every other result falls through to SetError below, so
            // a new case must set messageToShow or return.
            switch (result)
            {
                // SUCCESS
                case ActivationResult.Activated:
                    // Clear any error that could be set before
                    mNdtActivationTrialKey.ClearError();

                    // Do proceeding...
                    ProceedActivation();
                    return;

                // ERRORS
                case ActivationResult.ConnectionError:
                    messageToShow = GetText(Resource.String.activationConnectionError);
                    break;

                case ActivationResult.ValidationError:
                    messageToShow = GetText(Resource.String.activationValidationError);
                    break;

                case ActivationResult.InvalidKey:
                    messageToShow = GetText(Resource.String.activationInvalidKey);
                    break;

                case ActivationResult.RepeatedKey:
                    messageToShow = GetText(Resource.String.activationRepeatedKey);
                    break;

                case ActivationResult.UpdateError:
                    // UpdateError shows the same text as ValidationError.
                    messageToShow = GetText(Resource.String.activationValidationError);
                    break;

                case ActivationResult.MACError:
                    messageToShow = GetText(Resource.String.activationMACError);
                    break;

                default:
                    // Any result not listed above, including UnkownError, gets the generic
                    // message.
                    messageToShow = GetText(Resource.String.activationUnkownError);
                    break;
            }

            // If the attempt was unsucessful, the error message is shown
            mNdtActivationTrialKey.SetError(messageToShow);
        }

        // 3.1- View setups to prepare for activation attempt
        private void SetupActivationAttempt()
        {
            // The button is hidden while the request runs, so a second tap cannot start a parallel
            // attempt.
            mLylTrialActivationProgress.Visibility = ViewStates.Visible;
            mBtnActivateTrialKey.Visibility = ViewStates.Gone;
        }

        //  3.2- View cleanups and states after activation attempt
        private void FinalizeActivationAttempt()
        {
            // The button is restored before the result is read, so the user can retry after any
            // failure.
            mLylTrialActivationProgress.Visibility = ViewStates.Gone;
            mBtnActivateTrialKey.Visibility = ViewStates.Visible;
        }

        //  3.3- Proceed to next activity after trial activation SUCCESS
        private void ProceedActivation()
        {
            // The toast, the stored flag and the navigation run in this order. Finish in
            // StartNextActivity ends this screen, so nothing after it should touch its views.
            Log.Debug(TAG, "Sharp activated! Storing state and starting next activity.");

            // Show sharpActivated toast
            SharpTrialActivatedToast?.Show();

            // Setup the IsSharpTrialActivated object state
            StoreActivationState();

            // Start next activity
            StartNextActivity();
        }

        //  3.4- Store the state from RegisterSharpTrial, so the user won't have to register every app execution
        private void StoreActivationState()
        {
            // The flag is set on the application object, so later screens see the trial as
            // activated without registering again.
            application.IsSharpTrialActivated = true;
        }

        //  3.5- Start activity approved
        private void StartNextActivity()
        {
            // ClearTask with NewTask makes SetupConnection the root of a fresh task, so Back
            // cannot lead to the authentication screens.
            Intent nextActivity = new Intent(this, typeof(SetupConnection));
            nextActivity.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(nextActivity);
            // The transition override must come after StartActivity and Finish to replace the
            // default animation.
            Finish();
            // Animations: https://stackoverflow.com/questions/5089224/how-to-disable-activitys-enterexit-animation-for-transition
            OverridePendingTransition(Resource.Animation.animACDCDecelerate, Resource.Animation.animACDCAccelerate);
        }

        // 4- Returns to trial registration
        private void ReturnToTrialRegistration()
        {
            // No task flags are set here, so this only swaps this screen for registration on the
            // current back stack.
            Intent registerSharpTrialIntent = new Intent(this, typeof(RegisterSharpTrial));
            StartActivity(registerSharpTrialIntent);
            Finish();
            // Animations: https://stackoverflow.com/questions/5089224/how-to-disable-activitys-enterexit-animation-for-transition
            OverridePendingTransition(Resource.Animation.animRightSlideIn, Resource.Animation.animLeftSlideOut);
        }
    }
}
