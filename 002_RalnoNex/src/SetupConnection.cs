/*
 * Connection chooser that opens the USB or Bluetooth setup screen. Each time the activity becomes
 * visible it checks SharpApplication. If the trial is both activated and expired, it shows a toast
 * and restarts the task at AuthenticateSharp.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Util;

namespace RalnoNex
{
    /// <summary>
    /// Unlike the registration screen, this one also handles locale changes itself, so a locale
    /// change does not recreate the activity.
    /// </summary>
    [Activity(Label = "SetupConnection", Theme = "@style/GeneralActionBar", ConfigurationChanges = ( ConfigChanges.KeyboardHidden | ConfigChanges.Locale | ConfigChanges.ScreenSize | ConfigChanges.Orientation ))]
    public class SetupConnection : LocaleAdaptativeActivity
    {
        public const string TAG = " --- SetupConnection ---";

        private ImageButton mBtnSelectUsbConnection;
        private ImageButton mBtnSelectBluetoothConnection;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.SetCustomView(Resource.Layout.action_bar_setup_connection);
            ActionBar.SetDisplayShowCustomEnabled(true);

            SetContentView(Resource.Layout.activity_setup_connection);
            SetupButtons();
        }

        /// <summary>
        /// OnStart also runs when returning from the setup screens, so the expiry check repeats on
        /// every return, not only at creation.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            var context = Application as SharpApplication;
            // Both flags must be true; RegisterSharpTrial sets both when the server reports that
            // the device has already used its trial.
            if (context.IsSharpTrialActivated && context.IsSharpTrialExpired)
            {
                ReturnToAuthenticationPage();
            }
        }

        private void ReturnToAuthenticationPage()
        {
            Toast.MakeText(this, Resource.String.trial_error_expired, ToastLength.Long).Show();
            var intent = new Intent(this, typeof(AuthenticateSharp));
            // ClearTask with NewTask empties the task, so Back cannot lead back to this screen or
            // the ones under it.
            intent.AddFlags((ActivityFlags.ClearTask | ActivityFlags.NewTask));
            StartActivity(intent);
            Finish();
            OverridePendingTransition(Resource.Animation.anim_open_right_in, Resource.Animation.anim_open_right_out);
        }
        private void SetupButtons()
        {
            mBtnSelectUsbConnection = (ImageButton)FindViewById(Resource.Id.btn_select_usb_connection);
            mBtnSelectBluetoothConnection = (ImageButton)FindViewById(Resource.Id.btn_select_bluetooth_connection);

            mBtnSelectUsbConnection.Click += delegate {
                StartUsbSetupActivity();
            };

            mBtnSelectBluetoothConnection.Click += delegate {
                StartBluetoothSetupActivity();
            };
        }

        private void StartUsbSetupActivity()
        {
            StartNextActivity(new Intent(this, typeof(SetupUsbConnection)));
        }

        private void StartBluetoothSetupActivity()
        {
            StartNextActivity(new Intent(this, typeof(SetupBluetoothConnection)));
        }

        /// <summary>
        /// This screen is not finished, so Back from either setup screen returns here; only
        /// ReturnToAuthenticationPage clears the task.
        /// </summary>
        private void StartNextActivity(Intent startNextActivityIntent)
        {
            StartActivity(startNextActivityIntent);
            OverridePendingTransition(Resource.Animation.anim_open_left_in, Resource.Animation.anim_open_left_out);
        }
    }
}
