using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;

using Newtonsoft.Json;

using SharpAndroidLogic;

namespace RalnoNex {
	/// <summary>
	/// The activity handles these configuration changes itself instead of being recreated, so an
	/// ongoing address query and the handler registered on the shared communication manager survive
	/// a rotation or locale change.
	/// </summary>
	[Activity (
		 Label            = "SetupHART",
		 Theme            = "@style/GeneralActionBar",
		 ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale
						  | Android.Content.PM.ConfigChanges.Orientation
						  | Android.Content.PM.ConfigChanges.ScreenSize
						  | Android.Content.PM.ConfigChanges.Keyboard
						  | Android.Content.PM.ConfigChanges.KeyboardHidden)]

	public class SetupHART : LocaleAdaptativeActivity {

		private const string TAG 	= "--- SETUP HART ---";
		private const bool Debug 	= true;

		#region Fields, button and views

		// Max value that a HART device can assumes as its address
		const byte _maxAddressIndex               = 63;

		// Address info list adapter
		AddressArrayAdapter _shortAddressArrayAdapter; 

		// Receives USB detached intents
		UsbDeviceDetachedReceiver _usbDetachedReceiver;

		// Selected short address in the ListView
		byte 		_shortAddress;

		// Variable to control query states
		bool 		_isQuerying;
		/// <summary>
		/// Counts answered and unanswered address queries; it is incremented by both the response
		/// and the no-response paths and reset only in QueryFinished.
		/// </summary>
		public int 	QueryCount;

		// Comm manager object - controls data flow between HART 
		public CommunicationManager mCommManager;

		public LinearLayout 		mLylSetupHART;
		public TextView 			mTxtConnectedTo;
		public TextView 			mTxtQueryProgress;
		public ListView				mLsvShortAddress;
		public Button 				mBtnQueryShortAddress;
		public Button 				mBtnResetOptions;
		public ProgressBar 			mPbrQueryShortAddresses;
		public ImageButton 			mBtnShowAdvancedOpt;
		public ImageButton			mBtnConnectHART;
		public ImageButton			mBtnTagConnectHART;
		public ImageButton			mBtnLongTagConnectHART;
		public RelativeLayout 		mLyrAdvancedOpt;
		public EditText 			mEdtTag;
		public EditText 			mEdtLongTag;

		// Spinners and its adapters
		SequentialIntArrayAdapter 	_numberOfRetriesArrayAdapter;
		SequentialIntArrayAdapter 	_numberOfPreamblesArrayAdapter;
		ByteStringAdapter 			_masterTypeAdapter;

		public Spinner 				mSpnNumberOfRetries;
		public Spinner 				mSpnNumberOfPreambles;
		public Spinner				mSpnMasterType;

        #endregion

        #region On create and start

        protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			Log.Debug(TAG, "SetupHART.OnCreate");

			ActionBar.SetCustomView(Resource.Layout.ActionBarWithLogo);
			ActionBar.SetDisplayShowCustomEnabled(true);

			SetContentView(Resource.Layout.SetupHARTPortrait);
			RegisterViews();

			RegisterButtonClicks();
			SetupViews();
			SetSpinners();

			// Set communication manager
			mCommManager = ((SharpApplication)Application).mCommunicationManager;

			// Set address array adapter and setup list item clicks
			_shortAddressArrayAdapter = new AddressArrayAdapter(this, _maxAddressIndex);
			// The adapter holds one entry per short address from 0 to the maximum index, so list
			// positions map to the addresses shown.
			mLsvShortAddress.Adapter  = _shortAddressArrayAdapter;
			// Position 0 is checked at start to match the default value of _shortAddress, which is
			// 0 until an item is clicked.
			mLsvShortAddress.SetItemChecked(0, true);

			mLsvShortAddress.ItemClick += (obj, e) =>
				{
					// The address is read from the adapter entry instead of using the position
					// directly, so the list order does not need to match the address value.
					_shortAddress 
						= _shortAddressArrayAdapter.AddressInfo[e.Position].ShortAddress;
					Log.Debug(TAG, "ShortAddress set to: " + _shortAddress);
				};
		}

		protected override void OnStart() {
			base.OnStart();

			// Receivers are registered in OnStart and unregistered in OnStop, so a detach
			// broadcast is only handled while the activity is visible.
			RegisterBroadcastReceivers();

			// Set message handler
			mCommManager.MessageHandler = new SetupHartHandler(this);

			// Fill TextView with connection info
			mTxtConnectedTo.SetText(Resource.String.txtConnectedTo);
			// Appends the modem description after the localized label, which is reset first so the
			// text is not appended twice when OnStart runs again.
			mTxtConnectedTo.Text += "  " + mCommManager.ModemDescription;
		}

		void RegisterBroadcastReceivers() {
			_usbDetachedReceiver 
				= new UsbDeviceDetachedReceiver(this);

			this.RegisterReceiver(_usbDetachedReceiver, 
								  new IntentFilter("android.hardware.usb.action.USB_DEVICE_DETACHED"));
		}

		public override void OnBackPressed() {
			base.OnBackPressed();

			// Disconnect and close and return to the setupConnAct
			mCommManager.Disconnect();
			Finish();
			OverridePendingTransition(Resource.Animation.animWaitEnterLeft, 
									  Resource.Animation.animExitTopRight);
		}

		#region Register and setup views

		void RegisterViews() {

			mLylSetupHART 			= FindViewById<LinearLayout>	(Resource.Id.lylSetupHART);
			mTxtConnectedTo 		= FindViewById<TextView> 		(Resource.Id.txtConnectedTo);
			mLsvShortAddress 		= FindViewById<ListView> 		(Resource.Id.lsvShortAddress);
			mPbrQueryShortAddresses = FindViewById<ProgressBar>		(Resource.Id.pbrQueryShortAddresses);
			mTxtQueryProgress 		= FindViewById<TextView>		(Resource.Id.txtQueryProgress);
			mBtnQueryShortAddress 	= FindViewById<Button>			(Resource.Id.btnQueryShortAddress);
			mBtnConnectHART 		= FindViewById<ImageButton>		(Resource.Id.btnConnectHART);
			mEdtTag					= FindViewById<EditText>		(Resource.Id.edtTag);
			mBtnTagConnectHART		= FindViewById<ImageButton>		(Resource.Id.btnTagConnectHART);
			mEdtLongTag				= FindViewById<EditText>		(Resource.Id.edtLongTag);
			mBtnLongTagConnectHART	= FindViewById<ImageButton>		(Resource.Id.btnLongTagConnectHART);

			mBtnShowAdvancedOpt 	= FindViewById<ImageButton>		(Resource.Id.btnShowAdvancedOptions);
			mLyrAdvancedOpt 		= FindViewById<RelativeLayout>	(Resource.Id.lyaAdvancedOptions);

			mSpnNumberOfRetries 	= FindViewById<Spinner>			(Resource.Id.spnNumberOfRetries);
			mSpnNumberOfPreambles 	= FindViewById<Spinner>			(Resource.Id.spnNumberOfPreambles);
			mSpnMasterType 			= FindViewById<Spinner>			(Resource.Id.spnMasterType);
			mBtnResetOptions 		= FindViewById<Button>			(Resource.Id.btnResetOptions);
		}

		void RegisterButtonClicks() {

			mBtnQueryShortAddress.Click 		+= QueryShortAddressAsync;
			mBtnShowAdvancedOpt.Click 			+= ToggleAdvancedOptionsVisibility;

			mBtnConnectHART.Click 				+= ConnectHARTAsync;
			mBtnTagConnectHART.Click 			+= ConnectTagHARTAsync;
			mBtnLongTagConnectHART.Click 		+= ConnectLongTagHARTAsync;

			// Position 0 is the default for each spinner: 2 retries, 10 preambles, and the first
			// master type entry.
			mBtnResetOptions.Click 				+= (obj, e) => {
														mSpnNumberOfRetries.SetSelection(0);
														mSpnNumberOfPreambles.SetSelection(0);
														mSpnMasterType.SetSelection(0);
													};
		}

		void SetupViews() {

			// Hide progress bar and its label at start;
			mPbrQueryShortAddresses.Visibility = ViewStates.Gone;
			mTxtQueryProgress.Visibility 	   = ViewStates.Gone;

			// Hide advanced options at start
			mLyrAdvancedOpt.Visibility = ViewStates.Gone;
		}

        void SetSpinners() {
        	// Offers retry counts 2 through 5 and preamble lengths 10 through 20; each selection
        	// writes straight into the communication manager.
        	_numberOfRetriesArrayAdapter  = new SequentialIntArrayAdapter(
                                                this, 2, 5, Resource.String.txtTimes);
			_numberOfPreamblesArrayAdapter = new SequentialIntArrayAdapter(
                                                this, 10, 20, Resource.String.txtBytes);
			_masterTypeAdapter  		  = new ByteStringAdapter(this, CommonTables.MasterType);

			mSpnNumberOfRetries.Adapter   = _numberOfRetriesArrayAdapter;
			mSpnNumberOfPreambles.Adapter = _numberOfPreamblesArrayAdapter;
			mSpnMasterType.Adapter   	  = _masterTypeAdapter;

			mSpnNumberOfRetries.ItemSelected 	+= (obj, e) =>
														{
															Log.Debug(TAG, "Retries set to: " + 
																	  _numberOfRetriesArrayAdapter.Nums[e.Position]);
															mCommManager.MaxNumberOfRetries
																= _numberOfRetriesArrayAdapter.Nums[e.Position];
														};
			mSpnNumberOfPreambles.ItemSelected  += (obj, e) =>
														{
															Log.Debug(TAG, "Preambles set to: " + 
																	  _numberOfPreamblesArrayAdapter.Nums[e.Position]);
															mCommManager.PreambleLength
																= _numberOfPreamblesArrayAdapter.Nums[e.Position];
														};
			mSpnMasterType.ItemSelected 		+= (obj, e) =>
														{
															Log.Debug(TAG, "Master type set to: " + 
																	  _masterTypeAdapter.CodesDictionary[_masterTypeAdapter[e.Position]]);
															// Any master type code other than 0 is treated as
															// primary master; code 0 means secondary.
															mCommManager.IsPrimaryMaster
																= (_masterTypeAdapter[e.Position] != 0);
														};
        }
        #endregion

        #endregion

        #region Management and Commands

        /// <summary>
        /// Method that shows or hide the advanced options
        /// </summary>
        void ToggleAdvancedOptionsVisibility(object obj, EventArgs args) {

			// If the advanced options are visible, collapse the layout
			if (mLyrAdvancedOpt.Visibility == ViewStates.Visible) {
				ExtensionAnimations.Collapse(mLyrAdvancedOpt);
				mBtnShowAdvancedOpt.SetImageResource(Resource.Drawable.ic_chevron_down);
			}
			// Otherwise, expand it
			else {
				ExtensionAnimations.Expand(mLyrAdvancedOpt);
				mBtnShowAdvancedOpt.SetImageResource(Resource.Drawable.ic_chevron_up);
			}
		}

		/// <summary>
		/// The same button starts and stops the scan; _isQuerying decides which action a click
		/// triggers.
		/// </summary>
		async void QueryShortAddressAsync(object sender, EventArgs e) {

			// Commands short address 0 to 63
			if (!_isQuerying) {

				// Set query variables to true
				_isQuerying = true;
				// Clears the results of a previous scan before the new commands are queued.
				_shortAddressArrayAdapter.ResetAll();

				// Show progress bar
				mTxtQueryProgress.Text = QueryCount + " " +
										 GetString(Resource.String.txtOf) +
										 " " + _maxAddressIndex;
				mTxtQueryProgress.Visibility = ViewStates.Visible;
				mPbrQueryShortAddresses.Visibility = ViewStates.Visible;

				// Change text to Stop
				mBtnQueryShortAddress.SetText(Resource.String.txtStop);

				// The loop variable is a byte, and the bound of 63 keeps i <= _maxAddressIndex from
				// wrapping around; a bound of 255 would make the loop endless.
				for (byte i = 0; i <= _maxAddressIndex; i++) {
					// Command 0 is queued for every address without waiting. The address is passed
					// as the tag string so that each reply or timeout can be matched back to its
					// address.
					mCommManager.SendZeroCommandAsync(i, i.ToString());
				}

			// Terminates query
			} else {
				await QueryFinished();
				// A second stop after QueryFinished clears any commands that were queued during
				// the one-second delay.
				mCommManager.Stop();
			}
		}

		/// <summary>
		/// This method is called from three places: the stop button, the reply or timeout for
		/// address 63, and the connect buttons.
		/// </summary>
		public async Task QueryFinished() {

			// Stop and clear any pending commands
			mCommManager.Stop();

			// For UI purposes, wait 1000 ms
			await Task.Delay(1000);

			// Hide and update views and variables
			QueryCount = 0;
			mTxtQueryProgress.Visibility 		= ViewStates.Gone;
			mPbrQueryShortAddresses.Visibility 	= ViewStates.Gone;
			mBtnQueryShortAddress.SetText(Resource.String.txtQuery);
			_isQuerying    						= false;
		}

		/// <summary>
		/// Method to handle command received
		/// </summary>
		/// <param name="data">Data.</param>
		public async void CommandReceivedAsync(DataField data) {

			// Only command 0 replies belong to the address scan; all other commands are ignored
			// here.
			if (data.Command == 0) {
				// Parsing errors from a tag that is not numeric, or a reply with too few data
				// bytes, are swallowed so that one bad reply does not interrupt the scan; the
				// reply for the last address still finishes it.
				var addr = -1;
				try {

					// Always update the query progress and data at list
					mTxtQueryProgress.Text = QueryCount++ + " " +
											 GetString(Resource.String.txtOf) +
											 " " + _maxAddressIndex;
					addr = int.Parse(data.Tag);
					// Data[1] of the command 0 reply is what the adapter stores for this address.
					_shortAddressArrayAdapter.Update(addr, data.Data[1]);
				} catch {
				}

				// This is due to a bug in Android that, randomly, 
				// doesn't show the last being updated
				if (addr == _maxAddressIndex) {
					await QueryFinished();
				}
			}
		}

		public async void NoResponseAsync(int address) {

			// Always update the query progress even without a response
			mTxtQueryProgress.Text = QueryCount++ + " " +
									 GetString(Resource.String.txtOf) +
									 " " + _maxAddressIndex;

			// This is due to a bug in Android that, randomly, 
			// doesn't show the last being updated
			if (address == _maxAddressIndex) {
				await QueryFinished();
			}
		}

		/// <summary>
		/// Method that sets the HART connection command,
		/// the selected short address and launches TestHART Activity
		/// </summary>
		async void ConnectHARTAsync(object sender, EventArgs e) {

			// Terminates query if still running
			if (_isQuerying) {
				await QueryFinished();
			}

			// Setup Intent to connect with chosen short address
			var StartConnHART = new Intent(this, typeof(TestHART));
			// Connection command 0 connects by short address, 11 connects by tag and 21 connects
			// by long tag; TestHART reads these extras by their key strings.
			StartConnHART.PutExtra("Hart Connection Command", 	(int)HARTCommandType.CommandZero);
			// Sent as sbyte, so the receiving side must read the extra with a signed byte getter.
			// Values 0 to 63 fit without a sign change.
			StartConnHART.PutExtra("Hart Short Address", 		(sbyte) _shortAddress);
			StartActivity(StartConnHART);
			OverridePendingTransition(	Resource.Animation.animEnterRight,
                                        Resource.Animation.animWaitExitRight);
		}

		async void ConnectTagHARTAsync(object sender, EventArgs e) {

			// Terminates query if still running
			if (_isQuerying) {
				await QueryFinished();
			}

			// Setup Intent to connect with tag
			var StartConnHART = new Intent(this, typeof(TestHART));
			StartConnHART.PutExtra("Hart Connection Command", 	(int)HARTCommandType.CommandEleven);
			// The tag is upper-cased before it is sent, while the long tag below is passed exactly
			// as typed.
			StartConnHART.PutExtra("Hart Tag", 					mEdtTag.Text.ToUpperInvariant());
			StartActivity(StartConnHART);
			OverridePendingTransition(	Resource.Animation.animEnterRight,
                                        Resource.Animation.animWaitExitRight);
		}

		async void ConnectLongTagHARTAsync(object sender, EventArgs e) {

			// Terminates query if still running
			if (_isQuerying) {
				await QueryFinished();
			}

			// Setup Intent to connect with long tag
			var StartConnHART = new Intent(this, typeof(TestHART));
			StartConnHART.PutExtra("Hart Connection Command", 		(int)HARTCommandType.CommandTwentyOne);
			StartConnHART.PutExtra("Hart Long Tag", 				mEdtLongTag.Text);
			StartActivity(StartConnHART);
			OverridePendingTransition(	Resource.Animation.animEnterRight,
                                        Resource.Animation.animWaitExitRight);
		}
        #endregion

        #region On stop
        protected override void OnStop() {
			base.OnStop();
			// Unregister receivers
			UnregisterBroadcastReceivers();
		}

		void UnregisterBroadcastReceivers() {
			if (_usbDetachedReceiver != null) {
				try {
					// Unregistering twice, or unregistering a receiver that was never registered,
					// throws an exception, so that case is ignored.
					UnregisterReceiver(_usbDetachedReceiver);
				} catch (Exception) { }
			}
		}

        #endregion

        /// <summary>
        /// Handler to handle comm manager messages
        /// </summary>
        class SetupHartHandler : Handler {
			private readonly SetupHART _setupHart;

			public SetupHartHandler(SetupHART setupHart) 
                : base(Looper.MainLooper) {
				_setupHart = setupHart;
			}

			public override void HandleMessage(Message msg) {
				var messageType = (MessageType)msg.What;

				switch (messageType) {

					case MessageType.COMMAND_RECEIVED:
						// Get response string and create object to be used in acts
						var jsonRes 
							= msg.Data.GetString("response_command");
						
						// The response is serialized as JSON under the "response_command" key. A
						// null or malformed string makes this call throw, which would crash on the
						// main thread.
						var data 
							= JsonConvert.DeserializeObject<DataField>(jsonRes);
                        
						_setupHart.CommandReceivedAsync(data);
						break;

					// Error no response - receiving new errors
					case MessageType.HART_COMMUNICATION_ERROR:

						// Timeout exception in 743 modem
						Log.Info(TAG, "CONNECTION_PROBLEM");

						// This address is the one that wasn't responding
						if (!Int32.TryParse(msg.Data.GetString("error_source"), 
                                            out var addr)) {
							Log.Debug(TAG, "NO RESPONSE WITH NO ADDRESS - NOT COMMAND 0");
							break;
						}

						// Update variables and views
						_setupHart.NoResponseAsync(addr);
						Log.Debug(TAG, "NO RESPONSE ADDRESS: " + addr);
						break;

					// Error no connection - should disconnect and terminate
					case MessageType.CONNECTION_PROBLEM:

						Log.Info(TAG, "MESSAGE_CONNECTION_PROBLEM: " + msg.Arg1);
						var errState = (ConnectionState) msg.Arg1;

						// Only errors and lost connections close the activity; other states in
						// this message are logged only.
						if (errState == ConnectionState.STATE_CONNECTION_FAIL ||
							errState == ConnectionState.STATE_CONNECTION_LOST) {

							// Disconnect and close and return to the setupConnAct
							_setupHart.mCommManager.Disconnect();
							Toast.MakeText(_setupHart,
										   Resource.String.txtConnectionErrorSetupHART,
										   ToastLength.Long).Show();
							_setupHart.Finish();
							_setupHart.OverridePendingTransition(
								Resource.Animation.animWaitEnterLeft,
								Resource.Animation.animExitTopRight);
						}

						break;

					case MessageType.CONNECTION_STATE_CHANGE:
						// Log message to debug
						Log.Info(TAG, "MESSAGE_STATE_CHANGE: " + msg.Arg1);
						var state = (ConnectionState) msg.Arg1;

						// No connection state needs action here; the states are listed only so
						// they are recognized.
						switch (state) {
							case ConnectionState.STATE_CONNECTED:
							case ConnectionState.STATE_CONNECTING:
								break;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Broadcast receiver that handles USB detached calls. Due to inherent issues with the USB standard and 
		/// Android's multithreaded system, there are times where the state of RalnoNex's connection might change
		/// without the Handler being able to handle it itself.
		/// This BroadcastReceiver ensures that the Activity is destroyed and the connection is correctly closed when the USB-serial
		/// converter gets detached.
		/// </summary>
		private class UsbDeviceDetachedReceiver : BroadcastReceiver {

			private readonly SetupHART _setupHart;

			public UsbDeviceDetachedReceiver(SetupHART activity) {
				_setupHart = activity;
			}

			public override void OnReceive(Context context, Intent intent) {
				// A USB detach does not affect a Bluetooth connection, so the broadcast is ignored
				// in that case.
				if (_setupHart.mCommManager.CommunicationType == CommunicationType.Bluetooth) {
					return;
				}

				// Disconnect and close and return to the setupConnAct
				_setupHart.mCommManager.Disconnect();
				Toast.MakeText(_setupHart,
							   Resource.String.txtConnectionErrorSetupHART,
							   ToastLength.Long).Show();
				_setupHart.Finish();
				_setupHart.OverridePendingTransition(
					Resource.Animation.animWaitEnterLeft,
					Resource.Animation.animExitTopRight);
			}
		}
	}
}
