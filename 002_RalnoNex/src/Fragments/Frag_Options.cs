/*
 * Shows a HART device's options on one tab and lets the user read and change them: PV unit,
 * transfer function, alarm setting, display mode, write-protect mode, response preamble count, and
 * general actions such as reset and self-test. Button handlers send commands through the shared
 * CommandInterpreter or its Device, each tagged with a string. The activity hands replies back
 * through OptionsCommandReceived, and CommandReceived matches them by that same tag. Each reply is
 * written through string properties that update both a backing field and a TextView. OnViewCreated
 * must find the views before anything writes those properties, and PopulateFields replays the
 * backing fields into the new views.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SharpAndroidLogic;
using SharpAndroidLogic.HARTDevices;
using SharpAndroidLogic.InterpretedResponses;
using RalnoNex.Fragments;
using System;

namespace RalnoNex.Fragments
{
    /// <summary>
    /// Support-library fragment for the options tab of the ConfigureHART activity. It depends on
    /// that activity for the interpreter, for command replies and for hiding the keyboard, so it
    /// only works when hosted there.
    /// </summary>
    public class Frag_Options : Android.Support.V4.App.Fragment
    {
        private const string TAG = "++ FRAG_OPTIONS ++";

        #region Fields

        /// <summary>
        /// Tab position given to the position constructor; the fragment only stores it.
        /// </summary>
        public int mPosition;
        /// <summary>
        /// Taken from the application object in OnCreate; the fragment keeps it but sends all
        /// commands through mCommandInterpreter.
        /// </summary>
        public CommunicationManager mCommManager;
        /// <summary>
        /// The activity's interpreter, shared with the other tabs. Its Device decides which
        /// sections are shown, which spinner lists are built, and how alarm, display and protect
        /// commands are sent and decoded.
        /// </summary>
        public CommandInterpreter mCommandInterpreter;
        /// <summary>
        /// Each adapter holds a spinner's list and is indexed by the spinner's selected position to
        /// get the value to send. The display, protect and preamble adapters stay null unless the
        /// device supports those commands.
        /// </summary>
        private UnitsAdapter _pvUnitsAdapter;
        private ByteStringAdapter _alarmSettingAdapter;
        private ByteStringAdapter _TransferFunctionAdapter;
        private ByteStringAdapter _displayModeAdapter;
        private ByteStringAdapter _protectModeAdapter;
        private SequentialIntArrayAdapter _numPreamblesAdapter;

        #endregion

        #region Controls

        /// <summary>
        /// Section containers. CheckImplementations hides whole sections by setting these to Gone.
        /// </summary>
        public LinearLayout mLylOptionsTab;
        public LinearLayout mLylPVUnit;
        public LinearLayout mLylTransferFunction;
        public LinearLayout mLylAlarmSetting;
        public LinearLayout mLylDisplayMode;
        public LinearLayout mLylProtectMode;
        public LinearLayout mLylNumPreambles;

        /// <summary>
        /// Each editable option has the same set of controls: a refresh button that spins until its
        /// reply arrives, last-update, warnings and value text views, a Modify button that opens a
        /// collapsible form, a spinner, and Send and Cancel buttons.
        /// </summary>
        public RefreshButton mBtnRefreshPVUnits;
        public TextView mTxtLastUpdatePVUnits;
        public TextView mTxtWarningsPVUnits;
        public TextView mTxtPVUnits;
        public Button mBtnModifyPVUnits;
        public CollapsableLayout mLyrModifyPVUnits;
        public Spinner mSpnPVUnits;
        public Button mBtnSendPVUnits;
        public Button mBtnCancelPVUnits;

        public RefreshButton mBtnRefreshTransferFunction;
        public TextView mTxtLastUpdateTransferFunction;
        public TextView mTxtWarningsTransferFunction;
        public TextView mTxtTransferFunction;
        public Button mBtnModifyTransferFunction;
        public CollapsableLayout mLyrModifyTransferFunction;
        public Spinner mSpnTransferFunction;
        public Button mBtnSendTransferFunction;
        public Button mBtnCancelTransferFunction;

        public RefreshButton mBtnRefreshAlarmSetting;
        public TextView mTxtLastUpdateAlarmSetting;
        public TextView mTxtWarningsAlarmSetting;
        public TextView mTxtAlarmSetting;
        public Button mBtnModifyAlarmSetting;
        public CollapsableLayout mLyrModifyAlarmSetting;
        public Spinner mSpnAlarmSetting;
        public Button mBtnSendAlarmSetting;
        public Button mBtnCancelAlarmSetting;

        public RefreshButton mBtnRefreshDisplayMode;
        public TextView mTxtLastUpdateDisplayMode;
        public TextView mTxtWarningsDisplayMode;
        public TextView mTxtDisplayMode;
        public Button mBtnModifyDisplayMode;
        public CollapsableLayout mLyrModifyDisplayMode;
        public Spinner mSpnDisplayMode;
        public Button mBtnSendDisplayMode;
        public Button mBtnCancelDisplayMode;

        /// <summary>
        /// Protect mode and preamble count have no read or refresh controls, only a spinner and a
        /// Send button that are always shown.
        /// </summary>
        public TextView mTxtLastUpdateProtectMode;
        public TextView mTxtWarningsProtectMode;
        public Spinner mSpnProtectMode;
        public Button mBtnSendProtectMode;

        public TextView mTxtLastUpdateNumPreambles;
        public TextView mTxtWarningsNumPreambles;
        public Spinner mSpnNumPreambles;
        public Button mBtnSendNumPreambles;

        /// <summary>
        /// Shared status lines for the reset, diagnostic and reset-config-changed-flag actions,
        /// which have no value of their own to show.
        /// </summary>
        public TextView mTxtLastUpdateGeneralOptions;
        public TextView mTxtWarningsGeneralOptions;
        public Button mBtnResetDevice;
        public Button mBtnDiagnostic;
        public Button mBtnResetConfigChangeFlag;

        #endregion

        /// <summary>
        /// Each setter stores the string and copies it into its TextView straight away, so the
        /// TextView must have been found by RegisterViews before any setter runs. Getters return
        /// only the stored copy, which outlives the views.
        /// </summary>
        public string LastUpdatePVUnits { get { return _lastUpdatePVUnits; } set { _lastUpdatePVUnits = value; mTxtLastUpdatePVUnits.Text = value; } }
        public string WarningsPVUnits { get { return _warningsPVUnits; } set { _warningsPVUnits = value; mTxtWarningsPVUnits.Text = value; } }
        public string PVUnits { get { return _pvUnits; } set { _pvUnits = value; mTxtPVUnits.Text = value; } }

        public string LastUpdateAlarmSetting { get { return _lastUpdateAlarmSetting; } set { _lastUpdateAlarmSetting= value; mTxtLastUpdateAlarmSetting.Text = value; } }
        public string WarningsAlarmSetting { get { return _warningsAlarmSetting; } set { _warningsAlarmSetting = value; mTxtWarningsAlarmSetting.Text = value; } }
        public string AlarmSetting { get { return _alarmSetting; } set { _alarmSetting = value; mTxtAlarmSetting.Text = value; } }

        public string LastUpdateTransferFunction { get { return _lastUpdateTransferFunction; } set { _lastUpdateTransferFunction = value; mTxtLastUpdateTransferFunction.Text = value; } }
        public string WarningsTransferFunction { get { return _warningsTransferFunction; } set { _warningsTransferFunction = value; mTxtWarningsTransferFunction.Text = value; } }
        public string TransferFunction { get { return _transferFunction; } set { _transferFunction = value; mTxtTransferFunction.Text = value; } }

        public string LastUpdateDisplayMode { get { return _lastUpdateDisplayMode; } set { _lastUpdateDisplayMode = value; mTxtLastUpdateDisplayMode.Text = value; } }
        public string WarningsDisplayMode { get { return _warningsDisplayMode; } set { _warningsDisplayMode = value; mTxtWarningsDisplayMode.Text = value; } }
        public string DisplayMode { get { return _displayMode; } set { _displayMode = value; mTxtDisplayMode.Text = value; } }

        public string LastUpdateProtectMode { get { return _lastUpdateProtectMode; } set { _lastUpdateProtectMode = value; mTxtLastUpdateProtectMode.Text = value; } }
        public string WarningsProtectMode { get { return _warningsProtectMode; } set { _warningsProtectMode = value; mTxtWarningsProtectMode.Text = value; } }

        public string LastUpdateNumPreambles { get { return _lastUpdateNumPreambles; } set { _lastUpdateNumPreambles = value; mTxtLastUpdateNumPreambles.Text = value; } }
        public string WarningsNumPreambles { get { return _warningsNumPreambles; } set { _warningsNumPreambles = value; mTxtWarningsNumPreambles.Text = value; } }

        public string LastUpdateGeneralOptions { get { return _lastUpdateGeneralOptions; } set { _lastUpdateGeneralOptions = value; mTxtLastUpdateGeneralOptions.Text = value; } }
        public string WarningsGeneralOptions { get { return _warningsGeneralOptions; } set { _warningsGeneralOptions = value; mTxtWarningsGeneralOptions.Text = value; } }

        #region Backing Fields
        /// <summary>
        /// Start empty, so the first PopulateFields clears the views. Later values survive here
        /// when the view is destroyed and created again while the fragment object lives on.
        /// </summary>
        string _lastUpdatePVUnits = ""; string _warningsPVUnits = ""; string _pvUnits = "";
        string _lastUpdateAlarmSetting = ""; string _warningsAlarmSetting = ""; string _alarmSetting = "";
        string _lastUpdateTransferFunction = ""; string _warningsTransferFunction = ""; string _transferFunction = "";
        string _lastUpdateDisplayMode = ""; string _warningsDisplayMode = ""; string _displayMode = "";
        string _lastUpdateProtectMode = ""; string _warningsProtectMode = ""; 
        string _lastUpdateNumPreambles = ""; string _warningsNumPreambles = "";
        string _lastUpdateGeneralOptions = ""; string _warningsGeneralOptions = "";
        #endregion

        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_Options()
        {
        }

        /// <summary>
        /// Builds the fragment for a given tab position; the parameterless constructor leaves
        /// mPosition at 0.
        /// </summary>
        public Frag_Options(int position) : base()
        {
            mPosition = position;
        }

        #region Override Methods (Basic Fragment Lifecycles)

        /// <summary>
        /// Picks up the communication manager and the activity's interpreter, then subscribes to
        /// the activity's events. OnDestroy removes these same two handlers.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Assumes the activity's Application is a SharpApplication and the activity is a
            // ConfigureHART. The direct cast throws if not, and the 'as' casts give null, which
            // fails on first use.
            mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
            mCommandInterpreter = (Activity as ConfigureHART).mCommandInterpreter;
            (Activity as ConfigureHART).OptionsCommandReceived += CommandReceived;
            (Activity as ConfigureHART).TabChanged += OnTabChanged;
        }

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            (Activity as ConfigureHART).OptionsCommandReceived -= CommandReceived;
            (Activity as ConfigureHART).TabChanged -= OnTabChanged;
            base.OnDestroy();
        }

        private void OnTabChanged(int currentPosition, int newPosition)
        {
        }

        /// <summary>
        /// Handles every reply routed to this tab. Each case decodes the reply with the interpreter
        /// or device method that fits its tag, then sets the warnings text to the reply's response
        /// code, stamps the last-update time, and shows the decoded value where there is one. Read
        /// cases also stop the spinner on their refresh button.
        /// </summary>
        void CommandReceived(DataField commandResponse)
        {
            // Backslashes make the colons and slashes literal rather than culture-dependent
            // separators, so the stamp is always hours:minutes:seconds, two spaces, then
            // day/month/two-digit year.
            string lastUpdate = System.DateTime.Now.ToString("HH\\:mm\\:ss  dd\\/MM\\/yy");
            // Tags must match the strings the click handlers pass when sending, character for
            // character. A reply with any other tag falls through the switch and changes nothing.
            switch (commandResponse.Tag)
            {
                // A PV-unit read is decoded the same way as a write, so this case only stops the
                // refresh spinner and then jumps to the write case. Writes come from the Send
                // button and start no spinner, so that case leaves the spinner alone.
                case "ADJUST RANGE & OPTIONS - PV UNIT - READ":
                    mBtnRefreshPVUnits.StopRefresh();
                    goto case "ADJUST RANGE & OPTIONS - PV UNIT - WRITE";

                case "ADJUST RANGE & OPTIONS - PV UNIT - WRITE":
                    var pvUnitResponse = mCommandInterpreter.InterpretPVUnit(commandResponse);
                    WarningsPVUnits = pvUnitResponse.ResponseCode;
                    LastUpdatePVUnits = lastUpdate;
                    PVUnits = pvUnitResponse.Response;
                    break;

                // One device-info reply refreshes several sections at once: PV units and transfer
                // function always, and the alarm setting too unless the device is MST Series.
                // Either the transfer-function refresh button or, for other devices, the alarm
                // refresh button can trigger it.
                case "ADJUST RANGE & OPTIONS - DEVICE INFO - READ":
                    var deviceInfo = mCommandInterpreter.InterpretReadDeviceInfo(commandResponse);
                    WarningsPVUnits = deviceInfo.ResponseCode;
                    WarningsTransferFunction = deviceInfo.ResponseCode;
                    // MST Series devices read their alarm setting through their own command, so
                    // this reply must not overwrite the alarm fields or stop that button's spinner
                    // for them.
                    if (!(mCommandInterpreter.Device is MSTSeries))
                    {
                        WarningsAlarmSetting = deviceInfo.ResponseCode;
                        LastUpdateAlarmSetting = lastUpdate;
                        mBtnRefreshAlarmSetting.StopRefresh();

                        AlarmSetting = deviceInfo.AlarmSelection;
                    }
                    PVUnits = deviceInfo.PVUnits;
                    TransferFunction = deviceInfo.TransferFunction;

                    LastUpdatePVUnits = lastUpdate;
                    LastUpdateTransferFunction = lastUpdate;
                    mBtnRefreshTransferFunction.StopRefresh();
                    break;

                // Write replies update the shown value from the decoded response, so the text
                // shows what the device sent back rather than what was selected.
                case "OPTIONS - TRANSFER FUNCTION - WRITE":
                    var setTransferFunctionResponse = mCommandInterpreter.InterpretWriteTransferFunction(commandResponse);
                    WarningsTransferFunction = setTransferFunctionResponse.ResponseCode;
                    LastUpdateTransferFunction = lastUpdate;
                    TransferFunction = setTransferFunctionResponse.Response;
                    break;

                // Custom options related to the MST Series
                case "OPTIONS - ALARM SETTING - READ":
                    // This tag is only sent by the alarm refresh handler for MST Series devices.
                    // For any other device the reply is ignored and the refresh spinner is left
                    // running.
                    if (!(mCommandInterpreter.Device is MSTSeries)) return;
                    var alarmSettingResponse = (mCommandInterpreter.Device as MSTSeries).InterpretAlarmSetting(commandResponse);
                    WarningsAlarmSetting = alarmSettingResponse.ResponseCode;
                    LastUpdateAlarmSetting = lastUpdate;
                    mBtnRefreshAlarmSetting.StopRefresh();

                    AlarmSetting = alarmSettingResponse.Response;
                    break;

                case "OPTIONS - ALARM SETTING - WRITE":
                    // Unlike the read case, the write is decoded through the base Device type, so
                    // it works for whatever device class is connected.
                    alarmSettingResponse = mCommandInterpreter.Device.InterpretAlarmSetting(commandResponse);
                    WarningsAlarmSetting = alarmSettingResponse.ResponseCode;
                    LastUpdateAlarmSetting = lastUpdate;

                    AlarmSetting = alarmSettingResponse.Response;
                    break;


                // Same pattern as the PV-unit read: stop the spinner, then decode it as a write.
                case "OPTIONS - DISPLAY MODE - READ":
                    mBtnRefreshDisplayMode.StopRefresh();
                    goto case "OPTIONS - DISPLAY MODE - WRITE";

                case "OPTIONS - DISPLAY MODE - WRITE":
                    var displayModeResponse = mCommandInterpreter.Device.InterpretDisplayModeResponse(commandResponse);
                    WarningsDisplayMode = displayModeResponse.ResponseCode;
                    LastUpdateDisplayMode = lastUpdate;
                    DisplayMode = displayModeResponse.Response;
                    break;

                // Protect-mode and preamble writes update only the warnings and time stamp,
                // because these sections have no value text view.
                case "OPTIONS - PROTECT MODE - WRITE":
                    var protectModeResponse = mCommandInterpreter.Device.InterpretProtectModeResponse(commandResponse);
                    WarningsProtectMode = protectModeResponse.ResponseCode;
                    LastUpdateProtectMode = lastUpdate;
                    break;

                case "OPTIONS - NUMBER OF RESPONSE PREAMBLES - WRITE":
                    var numPreamblesResponse = mCommandInterpreter.InterpretNumResponsePreambles(commandResponse);
                    WarningsNumPreambles = numPreamblesResponse.ResponseCode;
                    LastUpdateNumPreambles = lastUpdate;
                    break;

                // Reset and self-test share the general status lines, so whichever reply came last
                // is the one shown.
                case "OPTIONS - RESET DEVICE - WRITE":
                    var resetDeviceResponse = mCommandInterpreter.InterpretResetDeviceResponse(commandResponse);
                    WarningsGeneralOptions = resetDeviceResponse.ResponseCode;
                    LastUpdateGeneralOptions = lastUpdate;
                    break;

                case "OPTIONS - DIAGNOSTIC - READ":
                    var selfTestResponse = mCommandInterpreter.InterpretSelfTest(commandResponse);
                    WarningsGeneralOptions = selfTestResponse.ResponseCode;
                    LastUpdateGeneralOptions = lastUpdate;
                    break;

                // The decoded result is not used here: only the time stamp changes, and the
                // general warnings text keeps its previous value.
                case "OPTIONS - RESET CONFIG CHANGED FLAG - WRITE":
                    mCommandInterpreter.InterpretResetConfigChangedFlag(commandResponse);
                    LastUpdateGeneralOptions = lastUpdate;
                    break;
            }
        }

        /// <summary>
        /// Passing false for attachToRoot inflates the layout without adding it to the container;
        /// the fragment manager adds the returned view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.frag_options, container, false);
        }

        /// <summary>
        /// The order matters. Views are found before handlers and visibility touch them,
        /// CheckImplementations runs before SetSpinners, and PopulateFields runs last so the
        /// property setters have their TextViews.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Register all the views
            RegisterViews();

            // Register all the on-click events
            RegisterButtonClicks();

            // Hide all the expanded form views
            HideCollapsableLayouts();

            // Handle disabled UI elements if the device doesn't implement a command
            CheckImplementations();

            // Populate all the dropdowns
            SetSpinners();

            // Set up existing state if applicable
            PopulateFields();

            // Hide keyboard if anything else touched
            mLylOptionsTab.Click += (Activity as ConfigureHART).HideKeyboard;
        }

        #endregion

        /// <summary>
        /// Looks every control up through the activity rather than the inflated fragment view, so
        /// these ids must be unique in the activity's whole hierarchy, and the fragment's view must
        /// already be in it.
        /// </summary>
        private void RegisterViews()
        {
            mLylOptionsTab = Activity.FindViewById<LinearLayout>(Resource.Id.lylOptionsTab);
            mLylPVUnit = Activity.FindViewById<LinearLayout>(Resource.Id.lylPVUnits);
            mLylTransferFunction = Activity.FindViewById<LinearLayout>(Resource.Id.lylTransferFunction);
            mLylAlarmSetting = Activity.FindViewById<LinearLayout>(Resource.Id.lylAlarmSetting);
            mLylDisplayMode = Activity.FindViewById<LinearLayout>(Resource.Id.lylDisplayMode);
            mLylProtectMode = Activity.FindViewById<LinearLayout>(Resource.Id.lylProtectMode);
            mLylNumPreambles = Activity.FindViewById<LinearLayout>(Resource.Id.lylNumPreambles);
            mBtnRefreshPVUnits = Activity.FindViewById<RefreshButton>(Resource.Id.btnRefreshPVUnits);
            mTxtLastUpdatePVUnits = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdatePVUnits);
            mTxtWarningsPVUnits = Activity.FindViewById<TextView>(Resource.Id.txtWarningsPVUnits);
            mTxtPVUnits = Activity.FindViewById<TextView>(Resource.Id.txtPVUnits);
            mBtnModifyPVUnits = Activity.FindViewById<Button>(Resource.Id.btnModifyPVUnits);
            mLyrModifyPVUnits = Activity.FindViewById<CollapsableLayout>(Resource.Id.lyrModifyPVUnits);
            mSpnPVUnits = Activity.FindViewById<Spinner>(Resource.Id.spnPVUnits);
            mBtnSendPVUnits = Activity.FindViewById<Button>(Resource.Id.btnSendPVUnits);
            mBtnCancelPVUnits = Activity.FindViewById<Button>(Resource.Id.btnCancelPVUnits);

            mBtnRefreshTransferFunction = Activity.FindViewById<RefreshButton>(Resource.Id.btnRefreshTransferFunction);
            mTxtLastUpdateTransferFunction = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateTransferFunction);
            mTxtWarningsTransferFunction = Activity.FindViewById<TextView>(Resource.Id.txtWarningsTransferFunction);
            mTxtTransferFunction = Activity.FindViewById<TextView>(Resource.Id.txtTransferFunction);
            mBtnModifyTransferFunction = Activity.FindViewById<Button>(Resource.Id.btnModifyTransferFunction);
            mLyrModifyTransferFunction = Activity.FindViewById<CollapsableLayout>(Resource.Id.lyrModifyTransferFunction);
            mSpnTransferFunction = Activity.FindViewById<Spinner>(Resource.Id.spnTransferFunction);
            mBtnSendTransferFunction = Activity.FindViewById<Button>(Resource.Id.btnSendTransferFunction);
            mBtnCancelTransferFunction = Activity.FindViewById<Button>(Resource.Id.btnCancelTransferFunction);

            mBtnRefreshAlarmSetting = Activity.FindViewById<RefreshButton>(Resource.Id.btnRefreshAlarmSetting);
            mTxtLastUpdateAlarmSetting = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateAlarmSetting);
            mTxtWarningsAlarmSetting = Activity.FindViewById<TextView>(Resource.Id.txtWarningsAlarmSetting);
            mTxtAlarmSetting = Activity.FindViewById<TextView>(Resource.Id.txtAlarmSetting);
            mBtnModifyAlarmSetting = Activity.FindViewById<Button>(Resource.Id.btnModifyAlarmSetting);
            mLyrModifyAlarmSetting = Activity.FindViewById<CollapsableLayout>(Resource.Id.lyrModifyAlarmSetting);
            mSpnAlarmSetting = Activity.FindViewById<Spinner>(Resource.Id.spnAlarmSetting);
            mBtnSendAlarmSetting = Activity.FindViewById<Button>(Resource.Id.btnSendAlarmSetting);
            mBtnCancelAlarmSetting = Activity.FindViewById<Button>(Resource.Id.btnCancelAlarmSetting);

            mBtnRefreshDisplayMode = Activity.FindViewById<RefreshButton>(Resource.Id.btnRefreshDisplayMode);
            mTxtLastUpdateDisplayMode = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateDisplayMode);
            mTxtWarningsDisplayMode = Activity.FindViewById<TextView>(Resource.Id.txtWarningsDisplayMode);
            mTxtDisplayMode = Activity.FindViewById<TextView>(Resource.Id.txtDisplayMode);
            mBtnModifyDisplayMode = Activity.FindViewById<Button>(Resource.Id.btnModifyDisplayMode);
            mLyrModifyDisplayMode = Activity.FindViewById<CollapsableLayout>(Resource.Id.lyrModifyDisplayMode);
            mSpnDisplayMode = Activity.FindViewById<Spinner>(Resource.Id.spnDisplayMode);
            mBtnSendDisplayMode = Activity.FindViewById<Button>(Resource.Id.btnSendDisplayMode);
            mBtnCancelDisplayMode = Activity.FindViewById<Button>(Resource.Id.btnCancelDisplayMode);

            mTxtLastUpdateProtectMode = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateProtectMode);
            mTxtWarningsProtectMode = Activity.FindViewById<TextView>(Resource.Id.txtWarningsProtectMode);
            mSpnProtectMode = Activity.FindViewById<Spinner>(Resource.Id.spnProtectMode);
            mBtnSendProtectMode = Activity.FindViewById<Button>(Resource.Id.btnSendProtectMode);

            mTxtLastUpdateNumPreambles = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateNumPreambles);
            mTxtWarningsNumPreambles = Activity.FindViewById<TextView>(Resource.Id.txtWarningsNumPreambles);
            mSpnNumPreambles = Activity.FindViewById<Spinner>(Resource.Id.spnNumPreambles);
            mBtnSendNumPreambles = Activity.FindViewById<Button>(Resource.Id.btnSendNumPreambles);

            mTxtLastUpdateGeneralOptions = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateGeneralOptions);
            mTxtWarningsGeneralOptions = Activity.FindViewById<TextView>(Resource.Id.txtWarningsGeneralOptions);
            mBtnResetDevice = Activity.FindViewById<Button>(Resource.Id.btnResetDevice);
            mBtnDiagnostic = Activity.FindViewById<Button>(Resource.Id.btnDiagnostic);
            mBtnResetConfigChangeFlag = Activity.FindViewById<Button>(Resource.Id.btnResetConfigChangeFlag);
        }

        /// <summary>
        /// Wires every button to a command. The Modify and Cancel buttons use the layout's Toggle
        /// directly as their click handler, so one click opens the form and the next closes it.
        /// </summary>
        private void RegisterButtonClicks()
        {
            // The command goes out first, then the spinner starts. CommandReceived stops it when
            // the tagged reply arrives, so a reply that never comes leaves it spinning.
            mBtnRefreshPVUnits.Click += (object sender, EventArgs e) =>
            {
                mCommandInterpreter.ReadPV("ADJUST RANGE & OPTIONS - PV UNIT - READ");
                mBtnRefreshPVUnits.Refresh();
            };
            mBtnModifyPVUnits.Click += mLyrModifyPVUnits.Toggle;
            mBtnSendPVUnits.Click += (object sender, EventArgs e) =>
            {
                // Sends the unit that the adapter holds at the spinner's current position, then
                // closes the form. The value text only changes once the write reply arrives.
                mCommandInterpreter.WritePVUnit(_pvUnitsAdapter[mSpnPVUnits.SelectedItemPosition], "ADJUST RANGE & OPTIONS - PV UNIT - WRITE");
                mLyrModifyPVUnits.Toggle();
            };
            mBtnCancelPVUnits.Click += mLyrModifyPVUnits.Toggle;

            mBtnRefreshTransferFunction.Click += (object sender, EventArgs e) =>
            {
                // The transfer function has no read of its own here; it comes from the device-info
                // read, which also refreshes PV units.
                mCommandInterpreter.ReadDeviceInfo("ADJUST RANGE & OPTIONS - DEVICE INFO - READ");
                mBtnRefreshTransferFunction.Refresh();
            };
            mBtnModifyTransferFunction.Click += mLyrModifyTransferFunction.Toggle;
            mBtnSendTransferFunction.Click += (object sender, EventArgs e) =>
            {
                mCommandInterpreter.WriteTransferFunction(_TransferFunctionAdapter[mSpnTransferFunction.SelectedItemPosition], "OPTIONS - TRANSFER FUNCTION - WRITE");
                mLyrModifyTransferFunction.Toggle();
            };
            mBtnCancelTransferFunction.Click += mLyrModifyTransferFunction.Toggle;

            // Handle MST Series alarm setting differently
            mBtnRefreshAlarmSetting.Click += (object sender, EventArgs e) =>
            {
                // MST Series devices use their own combined sensor display and alarm read. Every
                // other device gets its alarm selection from the device-info read, whose reply
                // stops this button's spinner in the device-info case.
                if (mCommandInterpreter.Device is MSTSeries)
                    (mCommandInterpreter.Device as MSTSeries).ReadSensorDisplayAndAlarm("OPTIONS - ALARM SETTING - READ");
                else
                    mCommandInterpreter.ReadDeviceInfo("ADJUST RANGE & OPTIONS - DEVICE INFO - READ");
                mBtnRefreshAlarmSetting.Refresh();
            };
            mBtnModifyAlarmSetting.Click += mLyrModifyAlarmSetting.Toggle;
            mBtnSendAlarmSetting.Click += (object sender, EventArgs e) =>
            {
                // Writes go through the device object for every device type, and the reply lands
                // in the alarm-setting write case.
                mCommandInterpreter.Device.WriteAlarmSetting(_alarmSettingAdapter[mSpnAlarmSetting.SelectedItemPosition], "OPTIONS - ALARM SETTING - WRITE");
                mLyrModifyAlarmSetting.Toggle();
            };
            mBtnCancelAlarmSetting.Click += mLyrModifyAlarmSetting.Toggle;

            mBtnRefreshDisplayMode.Click += (object sender, EventArgs e) =>
            {
                mCommandInterpreter.Device.ReadDisplayMode("OPTIONS - DISPLAY MODE - READ");
                mBtnRefreshDisplayMode.Refresh();
            };
            mBtnModifyDisplayMode.Click += mLyrModifyDisplayMode.Toggle;
            mBtnSendDisplayMode.Click += (object sender, EventArgs e) =>
            {
                mCommandInterpreter.Device.WriteDisplayMode(_displayModeAdapter[mSpnDisplayMode.SelectedItemPosition], "OPTIONS - DISPLAY MODE - WRITE");
                mLyrModifyDisplayMode.Toggle();
            };
            mBtnCancelDisplayMode.Click += mLyrModifyDisplayMode.Toggle;

            // Protect mode is sent straight from the spinner with no confirmation form. Its
            // adapter exists only when the device supports the write, and otherwise
            // CheckImplementations hides this section.
            mBtnSendProtectMode.Click += (object sender, EventArgs e) => mCommandInterpreter.Device.WriteProtectMode(_protectModeAdapter[mSpnProtectMode.SelectedItemPosition], "OPTIONS - PROTECT MODE - WRITE");

            // The adapter yields an int, which is narrowed to a byte for the command.
            mBtnSendNumPreambles.Click += (object sender, EventArgs e) => mCommandInterpreter.WriteNumResponsePreambles((byte)_numPreamblesAdapter[mSpnNumPreambles.SelectedItemPosition], "OPTIONS - NUMBER OF RESPONSE PREAMBLES - WRITE");

            // Each of these general actions sends only its tag, with no value from the form.
            mBtnResetDevice.Click += (object sender, EventArgs e) => mCommandInterpreter.ResetDevice("OPTIONS - RESET DEVICE - WRITE");

            mBtnDiagnostic.Click += (object sender, EventArgs e) => mCommandInterpreter.PerformSelfTest("OPTIONS - DIAGNOSTIC - READ");

            mBtnResetConfigChangeFlag.Click += (object sender, EventArgs e) => mCommandInterpreter.ResetConfigChangedFlag("OPTIONS - RESET CONFIG CHANGED FLAG - WRITE");
        }

        /// <summary>
        /// Starts each modify form hidden so that the first Toggle from a Modify button opens it.
        /// Protect mode and preamble count have no collapsible form to hide.
        /// </summary>
        private void HideCollapsableLayouts()
        {
            mLyrModifyPVUnits.Visibility = ViewStates.Gone;
            mLyrModifyTransferFunction.Visibility = ViewStates.Gone;
            mLyrModifyAlarmSetting.Visibility = ViewStates.Gone;
            mLyrModifyDisplayMode.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Shows or hides sections according to what the connected device reports it supports. The
        /// PV-unit section is removed for MST Series devices whatever their other flags say.
        /// </summary>
        private void CheckImplementations()
        {
            if (mCommandInterpreter.Device is MSTSeries)
                mLylPVUnit.Visibility = ViewStates.Gone;

            // Alarm setting stays readable on every device; only its Modify button depends on
            // write support.
            mBtnModifyAlarmSetting.Visibility = mCommandInterpreter.Device.ImplementsWriteAlarmSetting ? ViewStates.Visible : ViewStates.Gone;
            mLylDisplayMode.Visibility = mCommandInterpreter.Device.ImplementsSimpleDisplayMode ? ViewStates.Visible : ViewStates.Gone;
            mLylProtectMode.Visibility = mCommandInterpreter.Device.ImplementsWriteProtectMode ? ViewStates.Visible : ViewStates.Gone;
            mLylNumPreambles.Visibility = mCommandInterpreter.Device.ImplementsWriteNumPreambles ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Builds spinner lists. PV units come from the device's PV classification, and transfer
        /// function and alarm selection come from shared code tables. The remaining three are built
        /// only for devices that support them, matching the sections CheckImplementations leaves
        /// visible.
        /// </summary>
        private void SetSpinners()
        {
            _pvUnitsAdapter = new UnitsAdapter(Context, mCommandInterpreter.Device.PVClassification);
            mSpnPVUnits.Adapter = _pvUnitsAdapter;

            _TransferFunctionAdapter = new ByteStringAdapter(Context, CommonTables.TransferFunctionCodes);
            mSpnTransferFunction.Adapter = _TransferFunctionAdapter;

            _alarmSettingAdapter = new ByteStringAdapter(Context, CommonTables.AlarmSelectionCodes);
            mSpnAlarmSetting.Adapter = _alarmSettingAdapter;

            if (mCommandInterpreter.Device.ImplementsSimpleDisplayMode)
            {
                // Display-mode choices come from the device itself rather than the shared tables,
                // so each device class can offer its own list.
                _displayModeAdapter = new ByteStringAdapter(Context, mCommandInterpreter.Device.DisplayModeDictionary);
                mSpnDisplayMode.Adapter = _displayModeAdapter;
            }

            if (mCommandInterpreter.Device.ImplementsWriteProtectMode)
            {
                _protectModeAdapter = new ByteStringAdapter(Context, CommonTables.WriteProtectCodes);
                mSpnProtectMode.Adapter = _protectModeAdapter;
            }

            if (mCommandInterpreter.Device.ImplementsWriteNumPreambles)
            {
                // Preamble counts are a run of integers built from 5 and 20, each labelled with
                // the localized quantity string.
                _numPreamblesAdapter = new SequentialIntArrayAdapter(Context, 5, 20, GetString(Resource.String.Quantity_Preambles));
                mSpnNumPreambles.Adapter = _numPreamblesAdapter;
            }
        }

        /// <summary>
        /// Assigns each property its own backing field. This looks like a no-op, but it runs the
        /// setters again and pushes the saved strings into the newly found TextViews after the view
        /// is created again.
        /// </summary>
        private void PopulateFields()
        {
            LastUpdatePVUnits = _lastUpdatePVUnits; WarningsPVUnits = _warningsPVUnits; PVUnits = _pvUnits;
            LastUpdateAlarmSetting = _lastUpdateAlarmSetting; WarningsAlarmSetting = _warningsAlarmSetting; AlarmSetting = _alarmSetting;
            LastUpdateTransferFunction = _lastUpdateTransferFunction; WarningsTransferFunction = _warningsTransferFunction; TransferFunction = _transferFunction;
            LastUpdateDisplayMode = _lastUpdateDisplayMode; WarningsDisplayMode = _warningsDisplayMode; DisplayMode = _displayMode;
            LastUpdateProtectMode = _lastUpdateProtectMode; WarningsProtectMode = _warningsProtectMode;
            LastUpdateNumPreambles = _lastUpdateNumPreambles; WarningsNumPreambles = _warningsNumPreambles;
            LastUpdateGeneralOptions = _lastUpdateGeneralOptions; WarningsGeneralOptions = _warningsGeneralOptions;
        }
    }
}
