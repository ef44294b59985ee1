/*
 * Trial sign-up screen. It fills the form from values saved on SharpApplication. On the sign-up
 * button it builds a TrialRecord with a fresh key and device data, registers it through
 * TrialRecordDBWriter and has EmailConfirmationService send a confirmation email. Only when both
 * succeed does it save the entered data on the application and move to ActivateSharpTrial. The
 * steps run in order and stop at the first failure, which shows an error message and brings back
 * the button.
 */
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
    /// Listing keyboard, screen size and orientation changes means rotation does not recreate the
    /// activity, so typed text and a running attempt are kept.
    /// </summary>
    [Activity(Label = "RegisterSharpTrial", Theme = "@style/GeneralActionBar", ConfigurationChanges = ( ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize | ConfigChanges.Orientation))]
    public class RegisterSharpTrial : LocaleAdaptativeActivity
    {
        private const string TAG = "-- SHARP TRIAL REGISTRATION --";

        private SharpApplication application;
        private TrialRecordDBWriter _dbRecordWriter;
        private EmailConfirmationService _emailConfirmationService;

        private ValidationUser _user;
        private TrialRecord _trialRecord;
        private CountryArrayAdapter _countryArrayAdapter;

        public LinearLayout mLylRegisterSharpTrial;
        public LinearLayout mLylRegistrationStatus;
        public LinearLayout mLylRegistrationProgress;
        public EditText mEdtRegistrationInfoName;
        public EditText mEdtRegistrationPhoneNumber;
        public EditText mEdtRegistrationInfoEmail;
        public EditText mEdtRegistrationInfoCompany;
        public Spinner mSpnRegistrationCountry;
        public TextView mTxtRegistrationError;
        public Button mBtnSignUpForTrial;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.SetCustomView(Resource.Layout.action_bar_sharp_trial_registration);
            ActionBar.SetDisplayShowCustomEnabled(true);

            // Cast with as: if the application is not a SharpApplication this is null, and
            // SetupViews throws on its first use.
            application = Application as SharpApplication;
            _dbRecordWriter = new TrialRecordDBWriter();
            _emailConfirmationService = new EmailConfirmationService(this);
            _user = new ValidationUser(this);

            // The layout must be inflated before RegisterViews, because FindViewById only finds
            // views in the current content view.
            SetContentView(Resource.Layout.activity_trial_registration);

            RegisterViews();
            // The adapter has to be attached before SetupViews selects the saved country index,
            // which replaces the default chosen in SetSpinner.
            SetSpinner();

            SetupViews();
        }

        private void RegisterViews()
        {
            mLylRegisterSharpTrial = (LinearLayout)FindViewById(Resource.Id.lyl_register_sharp_trial);

            mLylRegistrationStatus = (LinearLayout)FindViewById(Resource.Id.lyl_sharp_registration_status);
            mLylRegistrationProgress = (LinearLayout)FindViewById(Resource.Id.lyl_sharp_registration_progress);

            mEdtRegistrationInfoName = (EditText)FindViewById(Resource.Id.edt_sharp_registration_info_name);
            mEdtRegistrationInfoEmail = (EditText)FindViewById(Resource.Id.edt_sharp_registration_info_email);
            mEdtRegistrationInfoCompany = (EditText)FindViewById(Resource.Id.edt_sharp_registration_info_company);
            mEdtRegistrationPhoneNumber = (EditText)FindViewById(Resource.Id.edt_sharp_registration_phone_number);
            mSpnRegistrationCountry = (Spinner)FindViewById(Resource.Id.spn_sharp_registration_country);

            mTxtRegistrationError = (TextView)FindViewById(Resource.Id.txt_sharp_registration_error);

            mBtnSignUpForTrial = (Button)FindViewById(Resource.Id.btn_sign_up_for_trial);
        }

        private void SetSpinner()
        {
            _countryArrayAdapter = new CountryArrayAdapter(this);
            mSpnRegistrationCountry.Adapter = _countryArrayAdapter;
            // Default position in CountryArrayAdapter; SetupViews overrides it right away with the
            // index saved on the application.
            mSpnRegistrationCountry.SetSelection(29);
        }

        private void SetupViews()
        {
            mEdtRegistrationInfoName.Text = application.TrialRegistrationUsername;
            mEdtRegistrationInfoEmail.Text = application.TrialRegistrationUserEmail;
            mEdtRegistrationInfoCompany.Text = application.TrialRegistrationUserCompany;
            mEdtRegistrationPhoneNumber.Text = application.TrialRegistrationUserPhoneNumber;
            mSpnRegistrationCountry.SetSelection(application.TrialRegistrationUserCountryIndex);

            mLylRegistrationProgress.Visibility = ViewStates.Gone;
            mTxtRegistrationError.Visibility = ViewStates.Gone;

            // Tapping the background layout dismisses the soft keyboard through the base class
            // handler.
            mLylRegisterSharpTrial.Click += HideKeyboard;
            mBtnSignUpForTrial.Click += delegate
            {
                AttemptSignUpAndProceed();
            };
        }

        /// <summary>
        /// This is async void, so nothing can observe its exceptions; the whole body sits in a try,
        /// and any throw, such as from the MAC lookup, ends in SetUnknownFailure.
        /// </summary>
        private async void AttemptSignUpAndProceed()
        {
            try
            {
                // Hiding the button prevents a second tap from starting a parallel attempt while
                // this one awaits the network.
                SetupSignUpAttempt();

                // A new key is generated on every attempt, so a retry after a failure registers
                // and emails a different code.
                _trialRecord = new TrialRecord
                {
                    UserName            = mEdtRegistrationInfoName.Text,
                    UserEmail           = mEdtRegistrationInfoEmail.Text,
                    UserCompany         = mEdtRegistrationInfoCompany.Text,
                    UserPhoneNumber     = mEdtRegistrationPhoneNumber.Text,
                    UserCountry         = _countryArrayAdapter[mSpnRegistrationCountry.SelectedItemPosition],
                    UserCountryIndex    = mSpnRegistrationCountry.SelectedItemPosition,
                    UserTrialCode        = KeyGenerator.GenerateKey(),
                    UserMacAddress      = _user.GetMacAddressFromSystem(),
                    UserDeviceInfo      = _user.GetInfo(),
                    UserAndroidVersion  = _user.AndroidVersion
                };

                // Any result other than Success stops the flow here, and no email is sent for a
                // record that was not written.
                var recordWriteResult = await _dbRecordWriter.WriteRecord(_trialRecord);
                if (recordWriteResult != WriteRecordResult.Success) {
                    SetRecordFailure(recordWriteResult);
                    return;
                }

                // A registration already accepted by the server is not saved locally when only the
                // email fails.
                if (!await SendConfirmationEmail(_trialRecord)) {
                    SetEmailFailure();
                    return;
                }

                // State is saved before navigating, so a later visit to this screen can refill the
                // form, and the trial code stays on the application.
                StoreRegistrationState(_trialRecord);
                ProceedToTrialActivation();
            }
            catch (System.Exception e)
            {
                Log.Debug(TAG, "Exception while attempting to sign up: " + e.Message);
                SetUnknownFailure();
            }
        }
        
        private void SetupSignUpAttempt()
        {
            mLylRegistrationProgress.Visibility = ViewStates.Visible;
            mTxtRegistrationError.Visibility = ViewStates.Gone;
            mBtnSignUpForTrial.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Maps each write result to a localized message, then restores the form controls through
        /// SetFailureUI.
        /// </summary>
        private void SetRecordFailure(WriteRecordResult recordResult)
        {
            string errorMessage;
            switch(recordResult)
            {
                case WriteRecordResult.DBException:
                    errorMessage = Resources.GetString (Resource.String.trial_error_database);
                    break;
                case WriteRecordResult.DBConnectionError:
                    errorMessage = Resources.GetString(Resource.String.trial_error_network);
                    break;
                case WriteRecordResult.AlreadyActivated:
                    // Both flags are set so that SetupConnection's OnStart check, which needs
                    // both, sends the user back to AuthenticateSharp.
                    application.IsSharpTrialActivated = true;
                    application.IsSharpTrialExpired = true;
                    errorMessage = Resources.GetString(Resource.String.trial_error_already_activated);
                    break;
                default:
                    errorMessage = Resources.GetString(Resource.String.trial_error_unkown);
                    break;
            }

            mTxtRegistrationError.Text = errorMessage;
            SetFailureUI();
        }

        private void SetEmailFailure()
        {
            mTxtRegistrationError.Text = Resources.GetString(Resource.String.trial_error_email);
            SetFailureUI();
        }
        private void SetUnknownFailure()
        {
            mTxtRegistrationError.Text = Resources.GetString(Resource.String.trial_error_unkown);
            SetFailureUI();
        }

        /// <summary>
        /// Reverses SetupSignUpAttempt: hides progress, shows the error text and brings back the
        /// button for a retry.
        /// </summary>
        private void SetFailureUI()
        {
            mLylRegistrationProgress.Visibility = ViewStates.Gone;
            mTxtRegistrationError.Visibility = ViewStates.Visible;
            mBtnSignUpForTrial.Visibility = ViewStates.Visible;
        }


        /// <summary>
        /// Any result other than Success, or any exception, becomes false, so the caller only needs
        /// to test a bool.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> SendConfirmationEmail(TrialRecord trialRecord)
        {
            try
            {
                // SetRecord must come first, because the service sends only the fields this call
                // sets.
                _emailConfirmationService.SetRecord(trialRecord); 
                var emailResult = await _emailConfirmationService.SendEmailConfirmation();
                return emailResult == SendEmailConfirmationResult.Success;
            } catch (System.Exception e)
            {
                Log.Debug(TAG, "ERROR sending confirmation email: " + e.Message);
                return false;
            }
        }

        private void ProceedToTrialActivation()
        {
            Log.Debug(TAG, "Sharp trial registered! Storing state and starting next activity.");
            // Marks the trial as registered on the shared application state before leaving this
            // screen.
            application.IsUserTrialRegistered = true;
            StartNextActivity();
        }
        
        private void StoreRegistrationState (TrialRecord trialRecord)
        {
            application.TrialRegistrationUsername = trialRecord.UserName;
            application.TrialRegistrationUserEmail = trialRecord.UserEmail;
            application.TrialRegistrationUserCompany = trialRecord.UserCompany;
            application.TrialRegistrationUserPhoneNumber = trialRecord.UserPhoneNumber;
            application.TrialRegistrationUserCountry = trialRecord.UserCountry;
            application.TrialRegistrationUserCountryIndex = trialRecord.UserCountryIndex;
            application.TrialRegistrationUserCode = trialRecord.UserTrialCode;
        }

        private void StartNextActivity()
        {
            var intentActivateSharpTrial = new Intent(this, typeof(ActivateSharpTrial));
            StartActivity(intentActivateSharpTrial);
            // Finish removes this screen from the back stack, so Back from ActivateSharpTrial does
            // not return to the form.
            Finish();
            OverridePendingTransition(Resource.Animation.anim_open_left_in, Resource.Animation.anim_open_left_out);
        }
    }
}
