/*
 * Shows and edits totalization data of an RP2001Gen2 HART device inside a tabbed ConfigureHART
 * activity. Buttons and a polling timer send device commands, each labelled with a tag string.
 * Replies come back through the activity's TotalizationSPTCommandReceived event, and
 * CommandReceived picks its case by that same tag, so a tag passed to a device call must match its
 * case label exactly. Each displayed value lives in a backing field whose property setter also
 * writes the matching view, which lets PopulateFields restore the screen after the views are
 * recreated. Monitoring polls the totalized value through a one-shot timer that re-arms itself
 * every four seconds while IsMonitoring is true, and it is stopped or restarted as this fragment's
 * tab is left or entered.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using SharpAndroidLogic;
using SharpAndroidLogic.HARTDevices;
using SharpAndroidLogic.InterpretedResponses;
using System;
using System.Globalization;
using System.Threading;
using EventHandler = System.EventHandler;

namespace RalnoNex.Fragments
{
    public class Frag_TotalizationSPT : Fragment
    {
        /// <summary>
        /// Log tag used by the monitoring and timer debug messages.
        /// </summary>
        private const string TAG = "++ FRAG_TOTALIZATION ++";
        /// <summary>
        /// Tab index of this fragment, compared with both positions of each TabChanged event; the
        /// parameterless constructor leaves it at 0.
        /// </summary>
        public int mPosition;
        public CommunicationManager mCommManager;
        public CommandInterpreter mCommandInterpreter;
        /// <summary>
        /// Set only in OnViewCreated when the interpreter's device is an RP2001Gen2; otherwise it
        /// stays null and the layout is hidden.
        /// </summary>
        public RP2001Gen2 mRP2001Gen2Device;

        private float? _totalizedValue;
        private string _totalizedValueUnits;

        /// <summary>
        /// The setter formats with three decimals in invariant culture, so 12.34567 shows as 12.346
        /// in any locale, and null shows a dashed placeholder. Like every display setter here it
        /// writes a view, so it may only run after RegisterViews has filled the view fields.
        /// </summary>
        public float? TotalizedValue
        {
            get { return _totalizedValue; }
            set
            {
                _totalizedValue = value;
                if (value != null)
                    mTxtTotalizedValue.Text = value.Value.ToString("0.000", CultureInfo.InvariantCulture);
                else mTxtTotalizedValue.Text = "-------";
            }
        }
        public string TotalizedValueUnits
        {
            get { return _totalizedValueUnits; }
            set
            {
                _totalizedValueUnits = value;
                mTxtTotalizedValueUnits.Text = value;
            }
        }

        private bool _isMonitoring;
        /// <summary>
        /// Stays true while polling is paused by leaving the tab, because StopMonitoring does not
        /// clear it; OnTabChanged relies on this to restart polling on return.
        /// </summary>
        public bool IsMonitoring
        {
            get { return _isMonitoring; }
            set { _isMonitoring = value; }
        }
        /// <summary>
        /// Delegate built once in OnCreate and handed to each new Timer.
        /// </summary>
        private TimerCallback _readTotalizedValue;
        private Timer _timer;
        /// <summary>
        /// Poll interval in seconds; it is multiplied by 1000 for the timer, giving 4000 ms.
        /// </summary>
        private const int _refreshRate = 4;

        /// <summary>
        /// Backs the last-update text of the mode section, which both the mode write and the reset
        /// replies report into.
        /// </summary>
        private string _lastUpdateTotalizationModeAndReset = "";
        public string LastUpdateTotalizationMode
        {
            get { return _lastUpdateTotalizationModeAndReset; }
            set
            {
                _lastUpdateTotalizationModeAndReset = value;
                mTxtLastUpdateTotalizationMode.Text = value;
            }
        }
        private string _warningsTotalizationModeAndReset = "";
        public string WarningsTotalizationMode
        {
            get { return _warningsTotalizationModeAndReset; }
            set
            {
                _warningsTotalizationModeAndReset = value;
                mTxtWarningsTotalizationMode.Text = value;
            }
        }

        private string _lastUpdateTotalizationOpts = "";
        public string LastUpdateTotalizationOpts
        {
            get { return _lastUpdateTotalizationOpts; }
            set
            {
                _lastUpdateTotalizationOpts = value;
                mTxtLastUpdateTotalizationOpts.Text = value;
            }
        }
        private string _warningsTotalizationOpts = "";
        public string WarningsTotalizationOpts
        {
            get { return _warningsTotalizationOpts; }
            set
            {
                _warningsTotalizationOpts = value;
                mTxtWarningsTotalizationOpts.Text = value;
            }
        }
        private string _totalizationMode = "";
        public string TotalizationMode
        {
            get { return _totalizationMode; }
            set
            {
                _totalizationMode = value;
                mTxtTotalizationMode.Text = value;
            }
        }

        /// <summary>
        /// The adapters map a spinner position to the byte code sent to the device; SetSpinners
        /// creates them.
        /// </summary>
        private ByteStringAdapter _totalizationModeAdapter;            
        private float? _maxFlow;
        private float? _increment;
        private string _flowOptUnits = "";
        private byte? _overFlowCount;
        private UnitsAdapter _flowUnitsAdapter;
        private ByteStringAdapter _resetModeAdapter;
        /// <summary>
        /// Uses four decimals in invariant culture, so 1.5 shows as 1.5000; null clears the view.
        /// </summary>
        public float? MaxFlow
        {
            get { return _maxFlow; }
            set
            {
                _maxFlow = value;
                mTxtMaxFlow.Text = value == null ? "" : value.Value.ToString("0.0000", CultureInfo.InvariantCulture);
            }
        }
        public float? Increment
        {
            get { return _increment; }
            set
            {
                _increment = value;
                mTxtIncrement.Text = value == null ? "" : value.Value.ToString("0.0000", CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Both unit labels get the text plus a per-second suffix, so a unit U shows as U/s; an
        /// empty string leaves both labels blank, with no suffix.
        /// </summary>
        public string FlowOptUnits
        {
            get { return _flowOptUnits; }
            set
            {
                _flowOptUnits = value;
                mTxtUnitsMaxFlow.Text = value;
                mTxtUnitsIncrement.Text = value;
                if (value != "") 
                { 
                    mTxtUnitsMaxFlow.Text += "/s";
                    mTxtUnitsIncrement.Text += "/s";
                }
            }
        }
        private string _resetMode = "";
        public string ResetMode
        {
            get { return _resetMode; }
            set
            {
                _resetMode = value;
                mTxtResetMode.Text = value;
            }
        }
        /// <summary>
        /// Shown as a plain decimal number; null clears the view.
        /// </summary>
        public byte? OverflowCount
        {
            get { return _overFlowCount; }
            set
            {
                _overFlowCount = value;
                mTxtOverflowCount.Text = value == null ? "" : value.Value.ToString();
            }
        }

        /// <summary>
        /// Labels the edit panel the same way FlowOptUnits labels the display, but it follows the
        /// flow-units spinner selection rather than a device reply.
        /// </summary>
        private string _newFlowOptUnits = "";
        public string NewFlowOptUnits
        {
            get { return _newFlowOptUnits; }
            set
            {
                _newFlowOptUnits = value;
                mTxtUnitsModifyMaxFlow.Text = value;
                mTxtUnitsModifyFlowIncrement.Text = value;
                if (value != "")
                {
                    mTxtUnitsModifyMaxFlow.Text += "/s";
                    mTxtUnitsModifyFlowIncrement.Text += "/s";
                }
            }
        }

        public LinearLayout mLylTotalization;
        public TextView mTxtTotalizedValue;
        public TextView mTxtTotalizedValueUnits;
        public TextView mTxtMonitoringTotalizationButton;
        public ImageButton mBtnToggleTotalizationMonitor;
        public TextView mTxtLastUpdateTotalizationMode;
        public TextView mTxtWarningsTotalizationMode;

        public Spinner mSpnTotalizationMode;
        public Button mBtnSendTotalizationMode;
        public Button mBtnResetTotalization;

        public RefreshButton mBtnRefreshTotalizationOpts;
        public TextView mTxtLastUpdateTotalizationOpts;
        public TextView mTxtWarningsTotalizationOpts;
        public TextView mTxtTotalizationMode;

        public TextView mTxtMaxFlow;
        public TextView mTxtIncrement;
        public TextView mTxtResetMode;
        public TextView mTxtOverflowCount;
        public ResizableTextView mTxtUnitsMaxFlow;
        public ResizableTextView mTxtUnitsIncrement;

        public Button mBtnModifyTotalizationOpts;
        public Button mBtnSendTotalizationOpts;
        public Button mBtnCancelTotalizationOpts;
        public CollapsableLayout mLyrModifyTotalizationOpts;
        public Spinner mSpnFlowUnits;
        public Spinner mSpnResetMode;
        public NotifyingEditText mNdtMaxFlow;
        public NotifyingEditText mNdtIncrement;
        public ResizableTextView mTxtUnitsModifyMaxFlow;
        public ResizableTextView mTxtUnitsModifyFlowIncrement;

        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_TotalizationSPT()
        {
        }

        public Frag_TotalizationSPT(int position) { mPosition = position; }
        /// <summary>
        /// Takes the communication manager from the application and the interpreter from the host
        /// activity, so the host must be a ConfigureHART. The handlers subscribed here are removed
        /// in OnDestroy.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
            mCommandInterpreter = ((ConfigureHART)Activity).mCommandInterpreter;
            ((ConfigureHART)Activity).TotalizationSPTCommandReceived += CommandReceived;
            ((ConfigureHART)Activity).TabChanged += OnTabChanged;
            _readTotalizedValue = ReadTotalizedValue;
        }

        /// <summary>
        /// Acts only while monitoring, and only when the change enters or leaves this tab. With
        /// mPosition 2, a change from 2 to 3 stops polling, 1 to 2 starts it, and 0 to 1 returns
        /// early. A change from 2 to 2 counts as entering the tab and starts a new timer.
        /// </summary>
        private void OnTabChanged(int currentPosition, int newPosition)
        {
            if (!IsMonitoring || (currentPosition != mPosition && newPosition != mPosition)) return;
            if (newPosition != mPosition)
            {
                Log.Debug(TAG, "+ STOP MONITORING +");
                StopMonitoring();
            }
            else
            {
                Log.Debug(TAG, "+ START MONITORING +");
                StartMonitoring();
            }
        }

        /// <summary>
        /// Dispatches each device reply by its tag. The stamp is taken once, so every field updated
        /// by one reply shares it. The escaped colons and slashes are literal, so under any culture
        /// the stamp reads hours:minutes:seconds, two spaces, then day/month/two-digit year.
        /// </summary>
        private void CommandReceived(DataField commandResponse)
        {

            string lastUpdate = DateTime.Now.ToString(@"HH\:mm\:ss  dd\/MM\/yy");
            switch (commandResponse.Tag)
            {
                // Reply to each poll sent by ReadTotalizedValue.
                case "TOTALIZATION SPT - TOTALIZATION - READ":
                    MeasurementResponse totalized = mRP2001Gen2Device?.InterpretTotalizedValue(commandResponse);
                    // A missing measure gives a null value, which the setter shows as the dashed
                    // placeholder.
                    TotalizedValue = totalized.Measure?.Value;
                    TotalizedValueUnits = totalized.Measure?.Units;
                    break;

                case "TOTALIZATION SPT - MODE - WRITE":
                    GenericResponse<string> mode = mRP2001Gen2Device?.InterpretTotalizationMode(commandResponse);
                    // Mode and reset replies write the shared last-update and warning views
                    // directly, not through the LastUpdateTotalizationMode and
                    // WarningsTotalizationMode properties.
                    mTxtLastUpdateTotalizationMode.Text = lastUpdate;
                    mTxtWarningsTotalizationMode.Text = mode.ResponseCode;
                    TotalizationMode = mode.Response;
                    break;

                // A reset reply updates only the stamp and the warning text; the totalized value
                // shown is refreshed only by a later totalization read.
                case "TOTALIZATION SPT - RESET - WRITE":
                    InterpretedResponse reset = mRP2001Gen2Device?.InterpretResetTotalization(commandResponse);
                    mTxtLastUpdateTotalizationMode.Text = lastUpdate;
                    mTxtWarningsTotalizationMode.Text = reset.ResponseCode;
                    break;

                case "TOTALIZATION SPT - CONFIGURATIONS - READ":
                    // Ends the spinning state that the refresh button's click started.
                    mBtnRefreshTotalizationOpts.StopRefresh();
                    TotalizationConfigResponse interpretedConfigs = mRP2001Gen2Device?.InterpretTotalizationConfiguration(commandResponse);

                    LastUpdateTotalizationOpts = lastUpdate;
                    WarningsTotalizationOpts = interpretedConfigs.ResponseCode;

                    TotalizationMode = interpretedConfigs.Mode;
                    FlowOptUnits = interpretedConfigs.Units;
                    MaxFlow = interpretedConfigs.MaxFlow;
                    Increment = interpretedConfigs.Increment;
                    ResetMode = interpretedConfigs.ResetMode;
                    OverflowCount = interpretedConfigs.OverflowCount;
                    break;

                // A write reply refreshes only the edited settings; the mode and the overflow
                // count keep their earlier values.
                case "TOTALIZATION SPT - CONFIGURATIONS - WRITE":
                    TotalizationConfigResponse writtenConfigs = mRP2001Gen2Device?.InterpretTotalizationConfiguration(commandResponse);

                    LastUpdateTotalizationOpts = lastUpdate;
                    WarningsTotalizationOpts = writtenConfigs.ResponseCode;

                    FlowOptUnits = writtenConfigs.Units;
                    MaxFlow = writtenConfigs.MaxFlow;
                    Increment = writtenConfigs.Increment;
                    ResetMode = writtenConfigs.ResetMode;
                    break;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflates without attaching, because the platform adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.Frag_TotalizationSPT, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // RegisterViews must run first, since every later step and every property setter
            // touches the view fields. With another device type the whole layout is hidden and
            // mRP2001Gen2Device stays null. The edit panel starts collapsed, and PopulateFields
            // pushes the retained backing values into the newly found views.
            base.OnViewCreated(view, savedInstanceState);

            RegisterViews();

            if (mCommandInterpreter.Device is RP2001Gen2) mRP2001Gen2Device = (RP2001Gen2)mCommandInterpreter.Device;
            else mLylTotalization.Visibility = ViewStates.Invisible;

            RegisterButtonClicks();
            mLyrModifyTotalizationOpts.Visibility = ViewStates.Gone;

            SetSpinners();
            PopulateFields();
            mLylTotalization.Click += ((ConfigureHART)Activity).HideKeyboard;
        }

        /// <summary>
        /// Looks up each view by id through the activity rather than through the fragment's own
        /// root view.
        /// </summary>
        private void RegisterViews()
        {
            mLylTotalization = Activity.FindViewById<LinearLayout>(Resource.Id.frag_totalizationSPT_main_lyr);
            mTxtTotalizedValue = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_totalizedValue_txt);
            mTxtTotalizedValueUnits = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_totalizedValueUnits_txt);
            mTxtMonitoringTotalizationButton = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_monitoringTotalizationButton_txt);
            mBtnToggleTotalizationMonitor = Activity.FindViewById<ImageButton>(Resource.Id.frag_totalizationSPT_toggleTotalizationMonitor_btn);
            mTxtLastUpdateTotalizationMode = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_lastUpdateTotalizationMode_txt);
            mTxtWarningsTotalizationMode = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_warningsTotalizationMode_txt);

            mSpnTotalizationMode = Activity.FindViewById<Spinner>(Resource.Id.frag_totalizationSPT_totalizationMode_spn);
            mBtnSendTotalizationMode = Activity.FindViewById<Button>(Resource.Id.frag_totalizationSPT_sendTotalizationMode_btn);
            mBtnResetTotalization = Activity.FindViewById<Button>(Resource.Id.frag_totalizationSPT_resetTotalization_btn);

            mBtnRefreshTotalizationOpts = Activity.FindViewById<RefreshButton>(Resource.Id.frag_totalizationSPT_refreshTotalizationOpts_btn);
            mTxtLastUpdateTotalizationOpts = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_lastUpdateTotalizationOpts_txt);
            mTxtWarningsTotalizationOpts = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_warningsTotalizationOpts_txt);
            mTxtMaxFlow = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_maxFlow_txt);
            mTxtTotalizationMode = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_totalizationMode_txt);
            mTxtUnitsMaxFlow = Activity.FindViewById<ResizableTextView>(Resource.Id.frag_totalizationSPT_unitsMaxFlow_txt);
            mTxtIncrement = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_increment_txt);
            mTxtUnitsIncrement = Activity.FindViewById<ResizableTextView>(Resource.Id.frag_totalizationSPT_unitsIncrement_txt);
            mTxtResetMode = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_resetMode_txt);
            mTxtOverflowCount = Activity.FindViewById<TextView>(Resource.Id.frag_totalizationSPT_overflowCount_txt);
            mBtnModifyTotalizationOpts = Activity.FindViewById<Button>(Resource.Id.frag_totalizationSPT_modifyTotalizationOpts_btn);

            mLyrModifyTotalizationOpts = Activity.FindViewById<CollapsableLayout>(Resource.Id.frag_totalizationSPT_modifyTotalizationOpts_lyt);
            mSpnFlowUnits = Activity.FindViewById<Spinner>(Resource.Id.frag_totalizationSPT_modifyFlowUnits_spn);
            mSpnResetMode = Activity.FindViewById<Spinner>(Resource.Id.frag_totalizationSPT_modifyResetMode_spn);
            mNdtMaxFlow = Activity.FindViewById<NotifyingEditText>(Resource.Id.frag_totalizationSPT_modifyMaxFlow_ndt);
            mNdtIncrement = Activity.FindViewById<NotifyingEditText>(Resource.Id.frag_totalizationSPT_modifyFlowIncrement_ndt);
            mTxtUnitsModifyMaxFlow = Activity.FindViewById<ResizableTextView>(Resource.Id.frag_totalizationSPT_modifyUnitsMaxFlow_txt);
            mTxtUnitsModifyFlowIncrement = Activity.FindViewById<ResizableTextView>(Resource.Id.frag_totalizationSPT_modifyUnitsIncrement_txt);
            mBtnSendTotalizationOpts = Activity.FindViewById<Button>(Resource.Id.frag_totalizationSPT_sendNewTotalizationOpts_btn);
            mBtnCancelTotalizationOpts = Activity.FindViewById<Button>(Resource.Id.frag_totalizationSPT_cancelTotalizationOpts_btn);
        }

        private void RegisterButtonClicks()
        {
            mBtnToggleTotalizationMonitor.Click += ToggleMonitor;

            // The adapter indexer turns the spinner position into the device's byte code; the
            // reply arrives tagged as a mode write.
            mBtnSendTotalizationMode.Click += (sender, e) =>
            {
                byte mode = _totalizationModeAdapter[mSpnTotalizationMode.SelectedItemPosition];
                mRP2001Gen2Device.WriteTotalizationMode(mode, "TOTALIZATION SPT - MODE - WRITE");
            };
            mBtnResetTotalization.Click += (sender, e) =>
            {
                mRP2001Gen2Device.ResetTotalization("TOTALIZATION SPT - RESET - WRITE");
            };

            // The refresh state shown here ends when the configuration read reply arrives in
            // CommandReceived.
            mBtnRefreshTotalizationOpts.Click += (sender, e) =>
            {
                mRP2001Gen2Device?.ReadTotalizationConfiguration("TOTALIZATION SPT - CONFIGURATIONS - READ");
                mBtnRefreshTotalizationOpts.Refresh();
            };

            // The same toggle both opens and closes the edit panel.
            mBtnModifyTotalizationOpts.Click += mLyrModifyTotalizationOpts.Toggle;
            // Max flow is checked first. When its parse fails, that field shows the error and the
            // increment is not examined. The write is sent only when both values parse, and then
            // the panel is toggled.
            mBtnSendTotalizationOpts.Click += (sender, e) =>
            {
                if (!StringParser.ParseToFloatSubstituteComma(mNdtMaxFlow.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float maxFlow))
                {
                    mNdtMaxFlow.SetError(GetText(Resource.String.error_emptyOrInvalidValue));
                    return;
                }
                mNdtMaxFlow.ClearError();
                if (!StringParser.ParseToFloatSubstituteComma(mNdtIncrement.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float increment))
                {
                    mNdtIncrement.SetError(GetText(Resource.String.error_emptyOrInvalidValue));
                    return;
                }
                mNdtIncrement.ClearError();
                // Selected positions become byte codes through the adapters built in SetSpinners.
                byte flowUnits = _flowUnitsAdapter[mSpnFlowUnits.SelectedItemPosition];
                byte resetMode = _resetModeAdapter[mSpnResetMode.SelectedItemPosition];

                mRP2001Gen2Device?.WriteTotalizationConfiguration(flowUnits, maxFlow, increment, resetMode, "TOTALIZATION SPT - CONFIGURATIONS - WRITE");
                mLyrModifyTotalizationOpts.Toggle();
            };
            // Clears both inputs and toggles the panel without sending anything.
            mBtnCancelTotalizationOpts.Click += (sender, e) =>
            {
                mNdtMaxFlow.ClearAll();
                mNdtIncrement.ClearAll();
                mLyrModifyTotalizationOpts.Toggle();
            };
        }

        /// <summary>
        /// Each selection in the flow-units spinner updates NewFlowOptUnits with the unit's text
        /// from the table, or a question mark when the code has no entry. The reset-mode and
        /// totalization-mode spinners use byte-keyed tables in the same way.
        /// </summary>
        private void SetSpinners()
        {
            _flowUnitsAdapter = new UnitsAdapter(Context, SharpAndroidLogic.CommonTables.EngineeringUnitsCodesMassAndVolume);
            mSpnFlowUnits.Adapter = _flowUnitsAdapter;
            mSpnFlowUnits.ItemSelected += (sender, e) =>
            {
                byte key = _flowUnitsAdapter[mSpnFlowUnits.SelectedItemPosition];
                NewFlowOptUnits = SharpAndroidLogic.CommonTables.EngineeringUnitsCodesMassAndVolume.ContainsKey(key) ? SharpAndroidLogic.CommonTables.EngineeringUnitsCodesMassAndVolume[key] : "?";
            };
            _resetModeAdapter = new ByteStringAdapter(Context, SharpAndroidLogic.CommonTables.SPTTotalizationResetCodes);
            mSpnResetMode.Adapter = _resetModeAdapter;
            _totalizationModeAdapter = new ByteStringAdapter(Context, SharpAndroidLogic.CommonTables.OnOff);
            mSpnTotalizationMode.Adapter = _totalizationModeAdapter;
        }

        /// <summary>
        /// Pushes each backing field through its setter, so that newly found views show the values
        /// this instance kept while its view was gone.
        /// </summary>
        private void PopulateFields()
        {
            TotalizedValue = _totalizedValue;
            TotalizedValueUnits = _totalizedValueUnits;

            LastUpdateTotalizationMode = _lastUpdateTotalizationModeAndReset;
            WarningsTotalizationMode = _warningsTotalizationModeAndReset;


            LastUpdateTotalizationOpts = _lastUpdateTotalizationOpts;
            WarningsTotalizationOpts = _warningsTotalizationOpts;

            TotalizationMode = _totalizationMode;
            MaxFlow = _maxFlow;
            Increment = _increment;
            FlowOptUnits = _flowOptUnits;
            ResetMode = _resetMode;
            OverflowCount = _overFlowCount;

            NewFlowOptUnits = _newFlowOptUnits;
        }

        /// <summary>
        /// Runs on a thread-pool thread, as callbacks of System.Threading.Timer do. When monitoring
        /// has been switched off, a pending callback disposes the timer instead of polling, which
        /// ends the chain.
        /// </summary>
        private void ReadTotalizedValue(object state)
        {
            if (IsMonitoring)
            {
                Log.Debug(TAG, "READ TOTALIZED VALUE");
                mRP2001Gen2Device.ReadTotalizedValue("TOTALIZATION SPT - TOTALIZATION - READ");
                // One-shot re-arm: due time 4000 ms, period Timeout.Infinite. If the timer was
                // already disposed by StopMonitoring, the chain ends here.
                try { _timer.Change(_refreshRate * 1000, Timeout.Infinite); }
                catch (ObjectDisposedException) { }
            }
            else
            {
                Log.Debug(TAG, "DISPOSE TIMER");
                _timer.Dispose();
            }
        }

        /// <summary>
        /// Flips the flag first, so StartMonitoring and StopMonitoring run with the new state.
        /// </summary>
        private void ToggleMonitor(object sender, EventArgs e)
        {
            IsMonitoring = !_isMonitoring;
            if (IsMonitoring) StartMonitoring();
            else StopMonitoring();
        }
        /// <summary>
        /// Shows the stop icon and label, then starts polling with an immediate first read.
        /// </summary>
        private void StartMonitoring()
        {
            mBtnToggleTotalizationMonitor?.SetImageResource(Resource.Drawable.dark_close_icon);
            mTxtMonitoringTotalizationButton.SetText(Resource.String.button_stop);
            SetupTimer();
            
        }
        /// <summary>
        /// Disposes the timer but leaves IsMonitoring unchanged, so OnTabChanged can restart
        /// polling when the tab is shown again.
        /// </summary>
        private void StopMonitoring()
        {
            mBtnToggleTotalizationMonitor?.SetImageResource(Resource.Drawable.dark_refresh_icon);
            mTxtMonitoringTotalizationButton.SetText(Resource.String.button_monitor);
            _timer?.Dispose();
        }

        private void SetupTimer()
        {
            Log.Debug(TAG, "++++++NEW TIMER:" + _refreshRate.ToString()+ "SECONDS");
            // Due time 0 fires the first read at once; period Timeout.Infinite makes the timer
            // one-shot, and ReadTotalizedValue schedules each next read itself. The field is
            // replaced without disposing any earlier timer.
            // Started only once _timer is set: the callback re-arms _timer and may run at once.
            _timer = new Timer(_readTotalizedValue, null, Timeout.Infinite, Timeout.Infinite);
            _timer.Change(0, Timeout.Infinite);
        }

        /// <summary>
        /// Releases the timer when the managed wrapper is disposed, before the base class cleans
        /// up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _timer?.Dispose();
            base.Dispose(disposing);
        }

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            ((ConfigureHART)Activity).TotalizationSPTCommandReceived -= CommandReceived;
            ((ConfigureHART)Activity).TabChanged -= OnTabChanged;
            // Stops polling as the fragment goes away, so the timer sends no further reads from
            // it.
            _timer?.Dispose();
            base.OnDestroy();
        }
    }
}
