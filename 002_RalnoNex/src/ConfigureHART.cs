/*
 * Hosts a tabbed screen for configuring a HART device over an existing connection: a view pager
 * holds one page per tab, and a horizontal strip of tab buttons selects pages when they gain
 * focus. Device responses arrive as messages on the main looper, are rebuilt into DataField
 * objects and are fanned out by tag substring to per-tab events that page code can subscribe to.
 * While a trial is activated, a self-rescheduling timer refreshes a countdown. The activity leaves
 * for the authentication screen when the trial expires, and for the connection setup screen when
 * the connection is lost or a USB device is detached during a USB session.
 */
using System;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using SharpAndroidLogic;
using SharpAndroidLogic.HARTDevices;

namespace RalnoNex
{
    /// <summary>
    /// Declaring orientation, screen size and keyboard changes keeps Android from recreating the
    /// activity on rotation; OnConfigurationChanged then only recomputes the tab widths.
    /// </summary>
    [Activity(Label = "ConfigureHART", Theme = "@style/ConfigHartActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ConfigureHART : FragmentActivity
    {
        private const string TAG = "--- CONFIGURE HART ---";
        private const bool Debug = true;
        /// <summary>
        /// Delay in ms before each countdown refresh; the timer is one-shot and is re-armed with
        /// this value on every tick.
        /// </summary>
        readonly int _expirationRefreshRateInMs = 1000;

        private SharpApplication application;
        /// <summary>
        /// Page index last reported through OnTabChanged; it starts at 0, the Info page that
        /// OnStart selects.
        /// </summary>
        private int _currentPosition = new int();
        private UsbDeviceDetachedReceiver _usbDetachedReceiver;
        private System.Threading.Timer _timerUpdateExpiration;
        private System.Threading.TimerCallback _updateExpiration;
        /// <summary>
        /// Screen width in pixels, set by AdjustTabsWidth; a third of it is both each tab's width
        /// and the scroll step of the Previous and Next buttons.
        /// </summary>
        int mWidth;

        public CommunicationManager mCommManager;
        public CommandInterpreter mCommandInterpreter;
        public InputMethodManager mInputManager;
        /// <summary>
        /// Raw bytes passed in through the intent extra "Command Zero Result"; they are handed
        /// unchanged to the CommandInterpreter constructor.
        /// </summary>
        public byte[] CommandZeroData;
        public Toast CommandSentToast;

        private PagerAdapter _pagerAdapter;
        public LinearLayout mLylTrialRemainingTime;
        public LinearLayout mLlInfo;
        public LinearLayout mLlMonitoring;
        public LinearLayout mLlDynamicMonitoring;
        public LinearLayout mLlAdjustRange;
        public LinearLayout mLlAdjustCurr;
        public LinearLayout mLlOptions;
        public LinearLayout mLlAdjustPressure;
        public LinearLayout mLlSetupMSTSensor;
        public LinearLayout mLlLinearizationSPT;
        public LinearLayout mLlTransferTableSPT;
        public LinearLayout mLlTotalizationSPT;
        public LinearLayout mLlUserUnitsSPT;
        public LinearLayout mLlDisplaySPT;
        public LinearLayout mLlPrevious;
        public LinearLayout mLlNext;
        public ResponsiveHorizontalScrollView mHsvActionBar;
        public ViewPager mPager;
        public TextView mTxtTrialRemainingTime;

        /// <summary>
        /// Each event is raised by OnCommandReceived when an incoming DataField's tag contains the
        /// matching keyword, so a subscriber receives both normal responses and communication
        /// errors carrying that tag.
        /// </summary>
        public event Action<DataField> InfoCommandReceived;
        public event Action<DataField> MonitoringCommandReceived;
        public event Action<DataField> DynamicMonitoringCommandReceived;
        public event Action<DataField> AdjustRangeCommandReceived;
        public event Action<DataField> AdjustCurrCommandReceived;
        public event Action<DataField> OptionsCommandReceived;
        public event Action<DataField> AdjustPressureCommandReceived;
        public event Action<DataField> SetupMSTSensorCommandReceived;
        public event Action<DataField> LinearizationSPTCommandReceived;
        public event Action<DataField> TableSPTCommandReceived;
        public event Action<DataField> TotalizationSPTCommandReceived;
        public event Action<DataField> UserUnitCommandReceived;
        public event Action<DataField> DisplaySPTCommandReceived;

        /// <summary>
        /// Raised with the previous and the newly selected page index, before _currentPosition is
        /// updated.
        /// </summary>
        public event Action<int, int> TabChanged;

        /// <summary>
        /// Order matters here: the CommandInterpreter must exist before SetViewPager and
        /// SetMenuButtonsVisibility read its Device, and RegisterViews must look up the views
        /// before any later step uses the view fields.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ActionBar.SetCustomView(Resource.Layout.actionbar_configureHart);
            ActionBar.SetDisplayShowCustomEnabled(true);
            SetContentView(Resource.Layout.ConfigureHART);
            application = Application as SharpApplication;
            mCommManager = application.mCommunicationManager;
            // A missing extra yields null here, which is passed on to the interpreter as is.
            CommandZeroData = Intent.GetByteArrayExtra("Command Zero Result");
            mCommandInterpreter = new CommandInterpreter(mCommManager, CommandZeroData, this);
            mInputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            RegisterViews();
            SetViewPager();
            // The countdown strip is shown only while a trial is activated; otherwise it is Gone
            // and takes no layout space.
            mLylTrialRemainingTime.Visibility = application.IsSharpTrialActivated == true ? ViewStates.Visible : ViewStates.Gone;
            SetMenuButtonsVisibility();
            SetCommandSendToast();
            SetTabClickEvents();
            SetTimer();
            AdjustTabsWidth();
            mLlPrevious.Click += LlPrevious_Click;
            mLlNext.Click += LlNext_Click;
        }

        /// <summary>
        /// Posted to the UI thread by UpdateExpiration once the trial has expired. It disconnects,
        /// then starts the authentication activity with NewTask and ClearTask so the existing task
        /// is cleared and Back cannot return here, and finishes this activity.
        /// </summary>
        private void ReturnToAuthenticationPage()
        {
            mCommManager.Disconnect();
            Toast.MakeText(this, Resource.String.trial_expired, ToastLength.Long).Show();

            var  connectIntent = new Intent(this, typeof(AuthenticateSharp));
            connectIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(connectIntent);
            Finish();
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        /// <summary>
        /// Subscribers receive the old position first, and only then is the new one stored: moving
        /// from page 0 to page 3 raises (0, 3) and leaves _currentPosition at 3.
        /// </summary>
        private void OnTabChanged(int currentPostion, int newPosition)
        {
            TabChanged?.Invoke(currentPostion, newPosition);
            _currentPosition = newPosition;
        }

        private void SetViewPager()
        {
            _pagerAdapter = new PagerAdapter(SupportFragmentManager, mCommandInterpreter.Device.Tag);
            mPager.Adapter = _pagerAdapter;
            // On every page change the tab strip scrolls to the matching tab, any open keyboard is
            // closed so it does not stay over the new page, and TabChanged is raised.
            mPager.PageSelected += delegate (object o, ViewPager.PageSelectedEventArgs e)
            {
                mHsvActionBar.ScrollToTab(e.Position);
                HideKeyboard();

                OnTabChanged(_currentPosition, e.Position);
            };
        }

        private void RegisterViews()
        {
            mPager = FindViewById<ViewPager>(Resource.Id.pager);
            mHsvActionBar = FindViewById<ResponsiveHorizontalScrollView>(Resource.Id.hsv_ActionBar);
            mLylTrialRemainingTime = FindViewById<LinearLayout>(Resource.Id.lyl_Trial_Remaining_Time);
            mTxtTrialRemainingTime = FindViewById<TextView>(Resource.Id.txt_trial_remaining_time);

            mLlInfo = FindViewById<LinearLayout>(Resource.Id.ll_Info);
            mLlMonitoring = FindViewById<LinearLayout>(Resource.Id.ll_Monitoring);
            mLlDynamicMonitoring = FindViewById<LinearLayout>(Resource.Id.ll_Dynamic_Monitoring);
            mLlAdjustRange = FindViewById<LinearLayout>(Resource.Id.ll_Adjust_Range);
            mLlAdjustCurr = FindViewById<LinearLayout>(Resource.Id.ll_Adjust_Curr);
            mLlOptions = FindViewById<LinearLayout>(Resource.Id.ll_Options);
            mLlAdjustPressure = FindViewById<LinearLayout>(Resource.Id.ll_Adjust_Pressure);
            mLlSetupMSTSensor = FindViewById<LinearLayout>(Resource.Id.ll_Setup_MST_Sensor);
            mLlLinearizationSPT = FindViewById<LinearLayout>(Resource.Id.ll_Linearization_SPT);
            mLlTransferTableSPT = FindViewById<LinearLayout>(Resource.Id.ll_Transfer_Table_SPT);
            mLlDisplaySPT = FindViewById<LinearLayout>(Resource.Id.ll_Display_SPT);
            mLlUserUnitsSPT = FindViewById<LinearLayout>(Resource.Id.ll_User_Units_SPT);
            mLlTotalizationSPT = FindViewById<LinearLayout>(Resource.Id.ll_Totalization_SPT);
            mLlPrevious = FindViewById<LinearLayout>(Resource.Id.ll_Previous);
            mLlNext = FindViewById<LinearLayout>(Resource.Id.ll_Next);
        }

        /// <summary>
        /// Only tabs that fit the connected device model are shown: MST sensor setup for MSTSeries,
        /// pressure adjustment for RP2000, totalization for RP2001Gen2 and the four SPT tabs for
        /// RP2000Gen2. Hidden tabs are Gone, so they take no width in the strip.
        /// </summary>
        private void SetMenuButtonsVisibility()
        {
            mLlSetupMSTSensor.Visibility = mCommandInterpreter.Device is MSTSeries ? ViewStates.Visible : ViewStates.Gone;
            mLlAdjustPressure.Visibility = mCommandInterpreter.Device is RP2000 ? ViewStates.Visible : ViewStates.Gone;
            mLlTotalizationSPT.Visibility = mCommandInterpreter.Device is RP2001Gen2 ? ViewStates.Visible : ViewStates.Gone;
            mLlLinearizationSPT.Visibility = mLlTransferTableSPT.Visibility = mLlDisplaySPT.Visibility = mLlUserUnitsSPT.Visibility =  mCommandInterpreter.Device is RP2000Gen2 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Tabs switch pages when they gain focus rather than on click, so OnStart's RequestFocus
        /// on the Info tab also selects page 0. Each tab maps to a fixed pager index.
        /// </summary>
        private void SetTabClickEvents()
        {
            mLlInfo.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if(e.HasFocus)
                {
                    Log.Debug(TAG, "mLlInfo.FocusChange");
                    mPager.SetCurrentItem(0,true);
                } 
            };
            mLlMonitoring.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if(e.HasFocus)
                {
                    Log.Debug(TAG, "mLlMonitoring.FocusChange");
                    mPager.SetCurrentItem(1, true);
                } 
            };
            mLlDynamicMonitoring.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if(e.HasFocus)
                {
                    Log.Debug(TAG, "mLlDynamicMonitoring.FocusChange");
                    mPager.SetCurrentItem(2, true);
                } 
            };
            mLlAdjustRange.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if (e.HasFocus)
                {
                    Log.Debug(TAG, "mLlRange.FocusChange");
                    mPager.SetCurrentItem(3, true);
                }
            };
            mLlAdjustCurr.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if (e.HasFocus)
                {
                    Log.Debug(TAG, "mLlCurrent.FocusChange");
                    mPager.SetCurrentItem(4, true);
                }
            };
            mLlOptions.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if(e.HasFocus)
                {
                    Log.Debug(TAG, "mLlOptions.FocusChange");
                    mPager.SetCurrentItem(5, true);
                } 
            };
            // Adjust pressure and MST sensor setup both select page 6; SetMenuButtonsVisibility
            // shows the first only for RP2000 devices and the second only for MSTSeries devices.
            mLlAdjustPressure.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if(e.HasFocus)
                {
                    Log.Debug(TAG, "mLlAdjustPressure.FocusChange");
                    mPager.SetCurrentItem(6, true);
                } 
            };
            mLlSetupMSTSensor.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if(e.HasFocus)
                {
                    Log.Debug(TAG, "mLlSetupMSTSensor.FocusChange");
                    mPager.SetCurrentItem(6, true);
                } 
            };
            mLlLinearizationSPT.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if (e.HasFocus)
                {
                    Log.Debug(TAG, "mLlLinearizationSPT.FocusChange");
                    mPager.SetCurrentItem(7, true);
                }
            };
            mLlTransferTableSPT.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if (e.HasFocus)
                {
                    Log.Debug(TAG, "mLlTransferTableSPT.FocusChange");
                    mPager.SetCurrentItem(8, true);
                }
            };
            mLlDisplaySPT.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if (e.HasFocus)
                {
                    Log.Debug(TAG, "mLlDisplaySPT.FocusChange");
                    mPager.SetCurrentItem(9, true);
                }
            };
            mLlUserUnitsSPT.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if (e.HasFocus)
                {
                    Log.Debug(TAG, "mLlUserUnitsSPT.FocusChange");
                    mPager.SetCurrentItem(10, true);
                }
            };
            mLlTotalizationSPT.FocusChange += delegate (object obj, View.FocusChangeEventArgs e)
            {
                if (e.HasFocus)
                {
                    Log.Debug(TAG, "mLlTotalizationSPT.FocusChange");
                    mPager.SetCurrentItem(11, true);
                }
            };
        }

        /// <summary>
        /// Below API 30 the toast uses the custom toast_layout view, shown briefly. From API 30 on,
        /// custom toast views are deprecated for apps, so a plain text toast with the command_sent
        /// string and a long duration is used instead.
        /// </summary>
        private void SetCommandSendToast()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.R)
            {
                CommandSentToast = new Toast(this) { Duration = ToastLength.Short };
                var inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);
                CommandSentToast.View = inflater.Inflate(Resource.Layout.toast_layout, null);
            }
            else
                CommandSentToast = Toast.MakeText(this, Resource.String.command_sent, ToastLength.Long);
        }

        /// <summary>
        /// The timer is created only when a trial is activated. It fires once after 1000 ms, since
        /// a period of -1 disables repetition, and UpdateExpiration re-arms it on each tick.
        /// </summary>
        public void SetTimer()
        {
            if (application.IsSharpTrialActivated)
            {
                _updateExpiration = new System.Threading.TimerCallback(UpdateExpiration);
                _timerUpdateExpiration = new System.Threading.Timer(_updateExpiration,
                    null, _expirationRefreshRateInMs, -1);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the text change is posted to the UI thread. For
        /// example, 3,723,000 ms remaining is formatted as "01:02:03".
        /// </summary>
        private void UpdateExpiration(object state)
        {
            Log.Debug(TAG, "+ UPDATE EXPIRATION + ");
            if (application.IsSharpTrialActivated)
            {
                if (mTxtTrialRemainingTime != null)
                {
                    var remainingTime = TimeSpan.FromMilliseconds(application.TrialRemainingTimeInMs).
                        ToString(@"hh\:mm\:ss");
                    RunOnUiThread(() =>
                    {
                        mTxtTrialRemainingTime.Text = remainingTime;
                    });
                }
                // The timer is re-armed before the expiry check; when the trial has expired it is
                // disposed right after.
                _timerUpdateExpiration.Change(_expirationRefreshRateInMs, -1);

                // Navigation back to authentication starts an activity and shows a toast, so it is
                // posted to the UI thread.
                if (application.IsSharpTrialExpired)
                {
                    _timerUpdateExpiration.Dispose();
                    RunOnUiThread(() =>
                    {
                        ReturnToAuthenticationPage();
                    });
                }
            }
            else
            {
                // Once the trial is no longer activated, the timer is disposed without being
                // re-armed, which ends the countdown.
                Log.Debug(TAG, "DISPOSE EXPIRATION TIMER");
                _timerUpdateExpiration.Dispose();
                return;
            }

        }

        /// <summary>
        /// A fresh handler is assigned on every start so that communication messages reach this
        /// activity. The Info page is selected and its tab focused, then the variable
        /// classification read is sent with the tag that InterpretCommand compares exactly.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            RegisterBroadcastReceivers();
            mCommManager.MessageHandler = new ConfigureHartHandler(this);
            Log.Debug(TAG, "mLlInfo.FocusChange");
            mPager.SetCurrentItem(0, true);
            mLlInfo.RequestFocus();
            mCommandInterpreter.ReadVariableClassification("CONFIG - VARIABLE CLASS - READ");
        }

        private void RegisterBroadcastReceivers()
        {
            // A new receiver is created on every start and replaces the field; OnStop unregisters
            // the one currently held.
            _usbDetachedReceiver = new UsbDeviceDetachedReceiver(this);
            RegisterReceiver(_usbDetachedReceiver, new IntentFilter("android.hardware.usb.action.USB_DEVICE_DETACHED"));
        }

        /// <summary>
        /// Routing is by substring, so one DataField can raise several events. A tag containing
        /// "DYNAMIC MONITORING" also contains "MONITORING" and raises both monitoring events, while
        /// "CONFIG - VARIABLE CLASS - READ" reaches only InterpretCommand.
        /// </summary>
        protected virtual void OnCommandReceived(DataField command)
        {
            Log.Debug(TAG, "ConfigureHART.OnCommandReceived: " + command.Data?.ToString() + "Source: " + command.Tag);
            if (command.Tag.Contains("CONFIG"))
                InterpretCommand(command);
            if (command.Tag.Contains("INFO"))
                InfoCommandReceived?.Invoke(command);
            if (command.Tag.Contains("MONITORING"))
                MonitoringCommandReceived?.Invoke(command);
            if (command.Tag.Contains("DYNAMIC MONITORING"))
                DynamicMonitoringCommandReceived?.Invoke(command);
            if (command.Tag.Contains("ADJUST RANGE"))
                AdjustRangeCommandReceived?.Invoke(command);
            if (command.Tag.Contains("ADJUST CURRENT"))
                AdjustCurrCommandReceived?.Invoke(command);
            if (command.Tag.Contains("OPTIONS"))
                OptionsCommandReceived?.Invoke(command);
            if (command.Tag.Contains("ADJUST PRESSURE"))
                AdjustPressureCommandReceived?.Invoke(command);
            if (command.Tag.Contains("SETUP MST SENSOR"))
                SetupMSTSensorCommandReceived?.Invoke(command);
            if (command.Tag.Contains("LINEARIZATION SPT"))
                LinearizationSPTCommandReceived?.Invoke(command);
            if (command.Tag.Contains("TABLE SPT"))
                TableSPTCommandReceived?.Invoke(command);
            if (command.Tag.Contains("TOTALIZATION SPT"))
                TotalizationSPTCommandReceived?.Invoke(command);
            if (command.Tag.Contains("USER UNITS"))
                UserUnitCommandReceived?.Invoke(command);
            if (command.Tag.Contains("DISPLAY SPT"))
                DisplaySPTCommandReceived?.Invoke(command);
        }

        /// <summary>
        /// Acts only on the exact variable classification tag. A null interpretation is ignored,
        /// and MSTSeries and RP2000 devices keep their classifications unchanged; for any other
        /// device, the PV, SV, TV and QV classifications are copied onto the device.
        /// </summary>
        public void InterpretCommand(DataField command)
        {
            if (command.Tag == "CONFIG - VARIABLE CLASS - READ")
            {
                var variableClasses = mCommandInterpreter.InterpretVariableClassification(command);
                if (variableClasses == null)
                    return;
                if (mCommandInterpreter.Device is MSTSeries || mCommandInterpreter.Device is RP2000)
                    return;
                mCommandInterpreter.Device.PVClassification = variableClasses.PVClassification;
                mCommandInterpreter.Device.SVClassification = variableClasses.SVClassification;
                mCommandInterpreter.Device.TVClassification = variableClasses.TVClassification;
                mCommandInterpreter.Device.QVClassification = variableClasses.QVClassification;
            }
        }

        /// <summary>
        /// Wraps the base context in the saved locale before the activity attaches, so resources
        /// and strings load in that locale.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(LocaleSetter.SetContextLocaleToSavedLocale(@base));
        }

        /// <summary>
        /// Because of ConfigurationChanges, rotation arrives here instead of recreating the
        /// activity, so the tab widths are recomputed for the new screen width.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            AdjustTabsWidth();
        }

        /// <summary>
        /// From API 30 the width comes from the maximum window bounds, and on earlier versions from
        /// the default display's metrics. Each tab gets a third of that width, so 1080 px gives 360
        /// px tabs and three tabs fit on screen. One LayoutParams instance is shared by all
        /// thirteen tabs.
        /// </summary>
        private void AdjustTabsWidth()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
                mWidth = WindowManager.MaximumWindowMetrics.Bounds.Width();
            else
            {
                var displayMetrics = new Android.Util.DisplayMetrics();
                WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
                mWidth = displayMetrics.WidthPixels;
            }
            var layoutParams = new LinearLayout.LayoutParams(mWidth / 3, ViewGroup.LayoutParams.MatchParent);

            var tabs = new LinearLayout[]
            {
                mLlInfo,
                mLlMonitoring,
                mLlDynamicMonitoring,
                mLlAdjustRange,
                mLlAdjustCurr,
                mLlOptions,
                mLlAdjustPressure,
                mLlSetupMSTSensor,
                mLlLinearizationSPT,
                mLlTransferTableSPT,
                mLlTotalizationSPT,
                mLlUserUnitsSPT,
                mLlDisplaySPT
            };
            foreach (LinearLayout tab in tabs)
                tab.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Scrolls the strip forward by one tab width; at the end it wraps back to the start.
        /// </summary>
        private void LlNext_Click(object sender, EventArgs e)
        {
            if (!mHsvActionBar.IsAtEnd)
            {
                mHsvActionBar.SmoothScrollBy(mWidth / 3, 0);
                Log.Debug("Main", "Scroll Position: " + mHsvActionBar.ScrollX.ToString());
            }
            else
            {
                mHsvActionBar.ScrollToStart(0);
                Log.Debug("Main", "mHsvActionBar.ScrollToStart");
            }
        }

        /// <summary>
        /// Scrolls the strip back by one tab width; at the start it wraps around to the end.
        /// </summary>
        private void LlPrevious_Click(object sender, EventArgs e)
        {
            if (!mHsvActionBar.IsAtStart)
            {
                mHsvActionBar.SmoothScrollBy(-mWidth / 3, 0);
                Log.Debug("Main", "Scroll Position: " + mHsvActionBar.ScrollX.ToString());
            }
            else
            {
                mHsvActionBar.ScrollToEnd(0);
                Log.Debug("Main", "mHsvActionBar.ScrollToEnd");
            }
        }

        /// <summary>
        /// Parameterless overload for direct calls such as the page-change handler; the
        /// two-argument form matches the EventHandler signature, so it can be attached to events
        /// directly.
        /// </summary>
        public void HideKeyboard()
        {
            HideKeyboard(null, null);
        }

        public void HideKeyboard(object sender, EventArgs e)
        {
            // No flags hides the keyboard unconditionally. With no focused view the token is null.
            mInputManager?.HideSoftInputFromWindow(CurrentFocus?.WindowToken, HideSoftInputFlags.None);
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Registered in OnStart, so unregistered in OnStop.
            UnregisterBroadcastReceivers();
        }

        /// <summary>
        /// The null check covers the case where the field has not been set yet.
        /// </summary>
        private void UnregisterBroadcastReceivers()
        {
            var receiver = _usbDetachedReceiver;
            if (receiver != null)
                UnregisterReceiver(receiver);
        }

        /// <summary>
        /// The timer exists only if a trial was activated when it was set up, hence the
        /// null-conditional. UpdateExpiration may already have disposed it, and disposing a timer
        /// twice is allowed.
        /// </summary>
        protected override void OnDestroy()
        {
            _timerUpdateExpiration?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Bound to the main looper, so HandleMessage and everything it calls, including the
        /// per-tab events, run on the UI thread. msg.What carries the MessageType, and Arg1 carries
        /// the error code or the connection state.
        /// </summary>
        private class ConfigureHartHandler : Handler
        {
            private readonly ConfigureHART _configHart;

            public ConfigureHartHandler(ConfigureHART configHart) : base (Looper.MainLooper)
            {
                _configHart = configHart;
            }

            public override void HandleMessage(Message msg)
            {
                var messageType = (MessageType)msg.What;
                switch (messageType)
                {
                    case MessageType.COMMAND_RECEIVED:
                        // Responses arrive as JSON under "response_command" in the message bundle
                        // and are rebuilt into a DataField.
                        var readCommand = Newtonsoft.Json.JsonConvert.DeserializeObject<DataField>(msg.Data.GetString("response_command"));
                        _configHart.OnCommandReceived(readCommand);
                        break;

                    case MessageType.HART_COMMUNICATION_ERROR:
                        Log.Info(TAG, "HART_COMMUNICATION_ERROR");
                        // Errors become a DataField flagged with HasCommunicationError whose tag
                        // is the "error_source" string, so OnCommandReceived routes them by that
                        // tag just as it routes responses.
                        DataField communicationError = new DataField();
                        communicationError.HasCommunicationError = true;
                        communicationError.Tag = msg.Data.GetString("error_source");

                        var commErrorType = (HARTErrorType)msg.Arg1;
                        // Maps known error codes to themselves; any other Arg1 value becomes
                        // UNKNOWN_EXCEPTION instead of an unnamed enum value.
                        communicationError.CommunicationErrorType = commErrorType switch
                        {
                            HARTErrorType.CHECKSUM_ERROR => HARTErrorType.CHECKSUM_ERROR,
                            HARTErrorType.NO_RESPONSE => HARTErrorType.NO_RESPONSE,
                            HARTErrorType.COMMUNICATION_STATUS_ERROR => HARTErrorType.COMMUNICATION_STATUS_ERROR,
                            HARTErrorType.IO_EXCEPTION => HARTErrorType.IO_EXCEPTION,
                            _ => HARTErrorType.UNKNOWN_EXCEPTION,
                        };
                        _configHart.OnCommandReceived(communicationError);
                        break;

                    // Connection state changes are only logged; every case here does nothing.
                    case MessageType.CONNECTION_STATE_CHANGE:
                        Log.Info(TAG, "MESSAGE_STATE_CHANGE: " + msg.Arg1);
                        var connectionState = (ConnectionState)msg.Arg1;
                        switch (connectionState)
                        {
                            case ConnectionState.STATE_CONNECTED: break;
                            case ConnectionState.STATE_CONNECTING: break;
                            case ConnectionState.STATE_CONNECTION_LOST:
                                break;
                        }
                        break;

                    case MessageType.CONNECTION_PROBLEM:
                        Log.Info(TAG, "MESSAGE_CONNECTION_PROBLEM: " + msg.Arg1);
                        var state = (ConnectionState)msg.Arg1;
                        // Only STATE_CONNECTION_LOST leads to action: disconnecting, showing the
                        // problem toast and clearing the task into the connection setup screen.
                        // Other non-connected states are only logged.
                        if (state != ConnectionState.STATE_CONNECTED)
                        {
                            if (state == ConnectionState.STATE_CONNECTION_LOST)
                            {
                                _configHart.mCommManager.Disconnect();
                                Toast.MakeText(_configHart, Resource.String.app_connection_problem, ToastLength.Short).Show();
                                var connectIntent = new Intent(_configHart.ApplicationContext, typeof(SetupConnection));
                                connectIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                                _configHart.StartActivity(connectIntent);
                                _configHart.Finish();
                                _configHart.OverridePendingTransition(Resource.Animation.slide_in_left,
                                    Resource.Animation.slide_out_right);
                            }
                         }
                        break;
                }
            }
        }

        /// <summary>
        /// Listens for USB detach broadcasts while the activity is started. A detach is ignored
        /// unless the current link is USB; otherwise it follows the same
        /// disconnect-and-return-to-setup path as a lost connection.
        /// </summary>
        private class UsbDeviceDetachedReceiver : BroadcastReceiver
        {
            private readonly ConfigureHART _configHart;

            public UsbDeviceDetachedReceiver(ConfigureHART activity)
            {
                _configHart = activity;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                if (_configHart.mCommManager.CommunicationType != CommunicationType.USB)
                    return;

                _configHart.mCommManager.Disconnect();
                Toast.MakeText(_configHart, Resource.String.app_connection_problem, ToastLength.Short).Show();
                var connectIntent = new Intent(_configHart.ApplicationContext, typeof(SetupConnection));
                connectIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                _configHart.StartActivity(connectIntent);
                _configHart.Finish();
                _configHart.OverridePendingTransition(Resource.Animation.slide_in_left,
                    Resource.Animation.slide_out_right);
            }
        }
    }
}
