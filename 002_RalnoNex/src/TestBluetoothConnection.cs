/*
 * Shows a connecting screen while the shared CommunicationManager connects to the Bluetooth device
 * whose address comes in the "Bluetooth Device Address" extra. OnCreate gets the adapter and
 * installs a handler on the main looper as the manager's MessageHandler. OnStart then calls
 * Connect. On STATE_CONNECTED the handler opens SetupHART and finishes this screen. On
 * STATE_CONNECTION_FAIL it disconnects, shows a toast and finishes. Back is blocked while an
 * attempt runs.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Hardware;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Bluetooth;

using SharpAndroidLogic;

using Java.Lang;

namespace RalnoNex {
	[Activity (
		 Label            = "TestBluetoothConnection",
		 Theme            = "@style/NoActionBar",
		 ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale
						  | Android.Content.PM.ConfigChanges.ScreenSize
						  | Android.Content.PM.ConfigChanges.Keyboard
						  | Android.Content.PM.ConfigChanges.KeyboardHidden)]

	public class TestBluetoothConnection : LocaleAdaptativeActivity {

		private const string TAG    = " --- TEST BLUETOOTH CONNECTION ---";
		private const bool   Debug  = true;
		
		public CommunicationManager mCommManager;
		public BluetoothAdapter 	mBluetoothAdapter;
		public TextView 			mTextConnectingBT;
		
		/// <summary>
		/// First Activity - OnCreate - UI startup
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate (savedInstanceState);

            // Obtained in OnCreate so it exists before OnStart uses it.
            mBluetoothAdapter = GetBluetoothAdapter();

			// Local bluetooth adapter bluetooth Service
			mCommManager = ((SharpApplication) Application).mCommunicationManager;

			// Handler
			mCommManager.MessageHandler = new TestBluetoothConnectionHandler(Looper.MainLooper, this);

			SetContentView(Resource.Layout.SetupBluetoothConnection);

			mTextConnectingBT = FindViewById<TextView>(Resource.Id.textConnectingBT);
		}

		/// <summary>
		/// Below Android 12 (API 31, S) the static DefaultAdapter is used; from S on, the adapter
		/// comes from the BluetoothManager system service, and the null-conditional gives null if
		/// that service is unavailable.
		/// </summary>
		BluetoothAdapter GetBluetoothAdapter() {
			if (Build.VERSION.SdkInt < BuildVersionCodes.S) { 
				return BluetoothAdapter.DefaultAdapter;
			}
			return (GetSystemService(BluetoothService) as BluetoothManager)?.Adapter;
		}

		/// <summary>
		/// Second UI method - > Gets device passed from setupHART and classic connect it
		/// </summary>
		protected override void OnStart() {
			base.OnStart();
			// OnStart runs each time the activity becomes visible again, so returning to it starts
			// another Connect call.
			AttemptConnection();
		}

		void AttemptConnection() {
			// The address must be a valid Bluetooth hardware address string, or GetRemoteDevice
			// throws.
			var address 		= 	Intent.GetStringExtra("Bluetooth Device Address");
			var chosenDevice 	= 	mBluetoothAdapter.GetRemoteDevice(address);

			// Starts/adds a new connect to ConnectionThread to BluetoothDevice
			mCommManager.Connect(chosenDevice);
		}

		/// <summary>
		/// base.OnBackPressed is not called, so Back only shows the toast and the screen stays.
		/// </summary>
		public override void OnBackPressed() {
			// Can't path back
			Toast.MakeText(this,
				Resource.String.txtConnectionAttemptishOngoing,
				ToastLength.Short).Show();
		}
		
		/// <summary>
		/// Handles messages from The CommunicationManager Connection State
		/// </summary>
		class TestBluetoothConnectionHandler : Handler {
			readonly TestBluetoothConnection _testConn;

			/// <summary>
			/// The main looper is passed in, so HandleMessage runs on the UI thread and can start
			/// activities and show toasts.
			/// </summary>
			public TestBluetoothConnectionHandler(Looper looper, TestBluetoothConnection testConn) : base(looper) {
				_testConn = testConn;
			}

			public override void HandleMessage(Message msg) {
				// What holds the MessageType, and for both cases below Arg1 carries a
				// ConnectionState.
				var messageType = (MessageType) msg.What;

				switch (messageType) {
					//  Message to receive connection state
					case MessageType.CONNECTION_STATE_CHANGE:
						Log.Info(TAG, "MESSAGE_STATE_CHANGE: " + msg.Arg1);
						var state = (ConnectionState) msg.Arg1;
                        
						switch (state) {
							case ConnectionState.STATE_CONNECTING:
								break;

							// Go to next activity
							case ConnectionState.STATE_CONNECTED:
								// SetupHART installs its own MessageHandler in its OnStart, so
								// connection messages then go to that screen.
								var StartConnHART = new Intent(_testConn, typeof(SetupHART));
								_testConn.StartActivity(StartConnHART);
								// Finishing removes this screen, so Back from SetupHART does not
								// return to it.
								_testConn.Finish();
								_testConn.OverridePendingTransition(
									Resource.Animation.animWaitEnterRight,
									Resource.Animation.animExitTopLeft);
								break;
						}
						break;

					case MessageType.CONNECTION_PROBLEM:
						Log.Info(TAG, "MESSAGE_CONNECTION_PROBLEM: " + msg.Arg1);
						var errState = (ConnectionState) msg.Arg1;
						// Only STATE_CONNECTION_FAIL closes the activity; any
						// other state in Arg1 is logged only.
						if (errState == ConnectionState.STATE_CONNECTION_FAIL) {
							// Disconnects before finishing, so the manager is not left mid-attempt
							// once this screen closes.
							_testConn.mCommManager.Disconnect();
                            Toast.MakeText(_testConn,
                                Resource.String.txtConnectionErrorTestBT,
                                ToastLength.Long).Show();
                            _testConn.Finish();
                            _testConn.OverridePendingTransition(
                                Resource.Animation.animWaitEnterLeft,
                                Resource.Animation.animExitTopRight);
                        } break;
                }
			}
		}
	}
}
