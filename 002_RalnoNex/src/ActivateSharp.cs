/*
 * Lets the user enter a product key and activate the app against a server. A click on the activate
 * button shows the progress layout, hides the button, stores the typed key in the ValidationUser
 * and awaits ActivationDBHandler.Activate, then restores the button. A successful result shows a
 * toast, marks the application as fully activated and opens SetupConnection in a fresh task. Any
 * other result becomes an error message shown on the key field. OnCreate must set the layout
 * before RegisterViews, and RegisterViews must run before SetupViews, because the click handlers
 * attach to the views found there.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;

namespace RalnoNex {

	/// <summary>
	/// With these ConfigurationChanges flags Android does not recreate the activity on locale,
	/// screen size or keyboard changes, so the view fields and any pending activation await survive
	/// them.
	/// </summary>
	[Activity (Label               = "ActivateSharp", 
			   Theme               = "@style/GeneralActionBar",
			   ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale
								    | Android.Content.PM.ConfigChanges.ScreenSize
								    | Android.Content.PM.ConfigChanges.Keyboard
								    | Android.Content.PM.ConfigChanges.KeyboardHidden)]

	public class ActivateSharp : LocaleAdaptativeActivity {

		const string TAG = "-- SHARP ACTIVATION --";

		#region Fields

		/// <summary>
		/// Assigned with an as cast, so it is null if the running Application is not a
		/// SharpApplication; StoreActivationState writes the activation flags through it.
		/// </summary>
		SharpApplication    application;
		/// <summary>
		/// One handler instance is created in OnCreate and reused for every activation attempt.
		/// </summary>
		ActivationDBHandler _activationHandler;
		/// <summary>
		/// Created once with this activity as context; ProductKey is overwritten on each attempt.
		/// </summary>
		ValidationUser      _user;

		public LinearLayout    mLylActivateSharp;
		public LinearLayout    mLylActivationProgress;
		public NotifyingEditText     mNdtActivationKey;
		public Button               mBtnActivateKey;

		/// <summary>
		/// Built in SetActivationToast during OnCreate, so it already exists when ProceedActivation
		/// shows it.
		/// </summary>
		public Toast SharpActivatedToast;
		#endregion

		#region Activity methods

        protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);

			ActionBar.SetCustomView(Resource.Layout.ActionBarWithLogoAndVersion);
			ActionBar.SetDisplayShowCustomEnabled(true);
			
        	application        = Application as SharpApplication;
			_activationHandler = new ActivationDBHandler();
			_user              = new ValidationUser(this);

			SetContentView(Resource.Layout.ActivateCurrentUser);
			RegisterViews();
        	SetupViews();
		}

		void RegisterViews() {
			mLylActivateSharp       = FindViewById<LinearLayout>        (Resource.Id.lylActivateSharp);
			mLylActivationProgress  = FindViewById<LinearLayout>        (Resource.Id.lylActivationProgress);
			mNdtActivationKey       = FindViewById<NotifyingEditText>   (Resource.Id.ndtActivationKey);
			mBtnActivateKey         = FindViewById<Button>              (Resource.Id.btnActivateKey);

			SetActivationToast();
		}

        /// <summary>
        /// Below Android 11 (API 30, R) the toast gets an inflated custom layout; from R on it is
        /// created with MakeText from the string resource instead.
        /// </summary>
        void SetActivationToast () {
			// Add custom layout if API doesn't have it
			if (Build.VERSION.SdkInt < BuildVersionCodes.R) {

				// Create new toast with custom layout
				SharpActivatedToast = new Android.Widget.Toast(this) { Duration = Android.Widget.ToastLength.Long };			

				// Create toast layout
				LayoutInflater inflater = (LayoutInflater) GetSystemService (LayoutInflaterService);
				SharpActivatedToast.View = inflater.Inflate (Resource.Layout.SharpActivatedCustomToast, null);

			// API has it, use custom text with default background
			} else {
				SharpActivatedToast = Android.Widget.Toast
					.MakeText ( this, 
						Resource.String.toastSharpActivated, 
						Android.Widget.ToastLength.Long);
			}
		}

		void SetupViews() {

			// Setup hide keyboard listener
			mLylActivateSharp.Click += HideKeyboard;

			// Hide progress layout
			mLylActivationProgress.Visibility = ViewStates.Gone;
			
			// Setup EditText for text without suggestions, font size...
			mNdtActivationKey.mEdtText.InputType = Android.Text.InputTypes.ClassText
												 | Android.Text.InputTypes.TextFlagNoSuggestions;
			// Text size is given in sp, so 25 scales with the user's font size setting.
			mNdtActivationKey.mEdtText.SetTextSize(Android.Util.ComplexUnitType.Sp, 25);

			// Select activation button and start activation on server click
			mBtnActivateKey.Click += (sender, e) => AttemptActivationAndProceed();
		}
        #endregion

        /// <summary>
        /// The button is hidden for the whole await, so a second attempt cannot start until this
        /// one returns.
        /// </summary>
        async void AttemptActivationAndProceed() {
			SetupActivationAttempt();

			// Setup user and carry out query on server
			_user.ProductKey             = mNdtActivationKey.Text;
			// The continuation after the await resumes on the UI thread's synchronization context,
			// so the view updates that follow are made on the UI thread.
			ActivationResult activationResult = await _activationHandler.Activate(_user);

			// Runs before the result is examined, so every outcome, including success, hides the
			// progress layout and shows the button again.
			FinalizeActivationAttempt();

			// Every branch that does not return assigns error, so the SetError call below always
			// has a message.
			string error;
			// ValidationError and UpdateError share txtInvalidActivationKey, InvalidKey uses a
			// different string, and any value not listed falls to the generic message.
			switch (activationResult) {
				case ActivationResult.Activated:
					mNdtActivationKey.ClearError();
					// The return skips the SetError below, so a successful key leaves the field
					// without an error.
					ProceedActivation();
					return;
					
				case ActivationResult.ConnectionError:
					error = GetText(Resource.String.txtConnectToInternet);
					break;

				case ActivationResult.ValidationError:
					error = GetText(Resource.String.txtInvalidActivationKey);
					break;

				case ActivationResult.InvalidKey:
					error = GetText(Resource.String.txtActivationKeyInvalid);
					break;

				case ActivationResult.RepeatedKey:
					error = GetText(Resource.String.txtRepeatedActivationKey);
					break;

				case ActivationResult.UpdateError:
					error = GetText(Resource.String.txtInvalidActivationKey);
					break;

				case ActivationResult.MACError:
					error = GetText(Resource.String.txtMacAlreadyActivated);
					break;

				default:
					error = GetText(Resource.String.txtGenericProblem);
					break;
			}
			// Standard error case - if everything goes right, it wont show
			mNdtActivationKey.SetError(error);
		}

		#region Activation methods
		void SetupActivationAttempt() {
			mLylActivationProgress.Visibility = ViewStates.Visible;
			mBtnActivateKey.Visibility = ViewStates.Gone;
		}

		void FinalizeActivationAttempt() {
			mLylActivationProgress.Visibility = ViewStates.Gone;
			mBtnActivateKey.Visibility = ViewStates.Visible;
		}

		void ProceedActivation() {
			Log.Debug(TAG, "Sharp activated! Storing state and starting next activity.");

			SharpActivatedToast?.Show();

			#region Store activation and select activity

			StoreActivationState();
			StartNextActivity();
			#endregion
		}

		/// <summary>
		/// The trial flag is cleared as well, so the check in SetupLanguage.StartNextActivity
		/// passes on IsSharpActivated alone.
		/// </summary>
		void StoreActivationState() {
			application.IsSharpTrialActivated = false;
			application.IsSharpActivated = true;
		}

		void StartNextActivity() {
			
			#region Second activity - depends on user
			// ClearTask with NewTask empties the back stack, so Back from SetupConnection cannot
			// return to this screen.
			var ActivityChoice = new Intent (this, typeof (SetupConnection));
			ActivityChoice.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);

			// Launch next activity and finish
			StartActivity(ActivityChoice);
			Finish();
			// Called after StartActivity and Finish so these animations replace the default
			// transition.
			OverridePendingTransition(Resource.Animation.animWaitEnterRight,
									  Resource.Animation.animExitTopLeft);
			#endregion
		}
		#endregion
	}
}
